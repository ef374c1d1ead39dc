/*
 * Gives every test class one base that sets up the host: a static field creates the plugin
 * component once per run, and each test's constructor rebuilds the ZNet, Hud and EnemyHud objects
 * and puts global flags and the plugin's settings back to fixed values. Every test shares this
 * static state, so parallel test runs are turned off for the whole assembly.
 */
using System;
using BepInEx.Bootstrap;
using BetterUI;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BetterUI.Tests;

// The host's part: the plugin is added once per run, as BepInEx does; each test starts from the
// machine's usual state.
public abstract class HostTest {
  private static readonly Main plugin = new GameObject("BepInEx_Manager").AddComponent<Main>();

  protected HostTest() {
    _ = plugin;
    new GameObject("ZNet").AddComponent<ZNet>().SetNetTime(100000);
    new GameObject("Hud").AddComponent<Hud>();
    new GameObject("EnemyHud").AddComponent<EnemyHud>();
    Chainloader.PluginInfos.Clear();
    SystemInfo.graphicsDeviceType = UnityEngine.Rendering.GraphicsDeviceType.Direct3D11;
    global::Version.s_installed = "0.217.14";
    Application.lastOpenedURL = null;
    Application.quitRequested = false;
    Player.m_localPlayer = null;
    // This loop resets only the bool ConfigEntry fields, so the float icon scale needs its own
    // reset below.
    foreach (var field in typeof(Main).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
      if (field.GetValue(null) is BepInEx.Configuration.ConfigEntry<bool> entry) entry.Value = entry.DefaultValue;
    Main.iconScaleSize.Value = Main.iconScaleSize.DefaultValue;
  }

  protected static DateTime Now => ZNet.instance.GetTime();

  protected static T Spawn<T>(string name) where T : Component {
    var go = new GameObject(name);
    go.AddComponent<ZNetView>();
    return go.AddComponent<T>();
  }

  protected static Player LocalPlayer() {
    Player.m_localPlayer = Spawn<Player>("Player");
    return Player.m_localPlayer;
  }
}
