/*
 * Checks the start menu changes: the plugin's start-up state, the version line and link buttons,
 * the exit panel that blocks the menu when a check fails, the access text, the crossplay default
 * and the Russian plural picker. Menu builds a FejdStartup with just the parts the mod touches.
 */
using System.Linq;
using BepInEx;
using BepInEx.Bootstrap;
using BetterUI.GameClasses;
using HarmonyLib;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BetterUI.Tests;

public class StartMenuTests : HostTest {
  private static FejdStartup Menu() {
    var go = new GameObject("FejdStartup");
    // The object stays inactive until all fields are set, so the toggle is already on when
    // activation wakes the menu, which AwakeTurnsCrossplayOff depends on.
    go.SetActive(false);
    var menu = go.AddComponent<FejdStartup>();
    menu.m_mainMenu = new GameObject("MainMenu");
    new GameObject("MenuList").transform.SetParent(menu.m_mainMenu.transform);
    menu.m_moddedText = new GameObject("ModdedText");
    menu.m_moddedText.AddComponent<Text>();
    menu.m_versionLabel = new GameObject("Version").AddComponent<TextMeshProUGUI>();
    menu.m_crossplayServerToggle = new GameObject("Crossplay").AddComponent<Toggle>();
    menu.m_crossplayServerToggle.isOn = true;
    go.SetActive(true);
    return menu;
  }

  private static bool MenuListShown(FejdStartup menu) => menu.m_mainMenu.transform.Find("MenuList").gameObject.activeSelf;

  [Fact]
  public void PluginStartBindsConfigLoadsSpritesAndPatches() {
    Assert.True(Main.showItemStars.Value);
    Assert.Equal(1f, Main.iconScaleSize.Value);
    Assert.All(new[] { Main.VKSprite, Main.DiscordSprite, Main.YoutubeSprite }, sprite => Assert.Equal(1, sprite.texture.width));
    var patched = Harmony.GetAllPatchedMethods().Select(m => m.DeclaringType.Name + "." + m.Name).ToList();
    Assert.Contains("Bed.GetHoverText", patched);
    Assert.Contains("EnemyHud.UpdateHuds", patched);
    // The test expects exactly 18 patched methods, so adding or removing a patch changes this
    // count.
    Assert.Equal(18, patched.Count);
  }

  [Fact]
  public void SetupGuiAddsVersionLineAndLinkButtons() {
    var menu = Menu();
    menu.SetupGui();

    Assert.StartsWith("Version 0.217.14\n<size=8><color=#ffff00ff>", menu.m_versionLabel.text);
    var discord = Utils.FindChild(menu.m_versionLabel.transform, "discordButton").GetComponentInChildren<Button>();
    Assert.Same(Main.DiscordSprite, discord.image.sprite);
    // Invoking onClick records the opened address on the stubbed Application, where the assert
    // below reads it.
    discord.onClick.Invoke();
    Assert.Equal("https://modpack-site.example/", Application.lastOpenedURL);
    Assert.Null(menu.m_mainMenu.transform.Find("AttentionPanel"));
    Assert.True(MenuListShown(menu));
  }

  [Theory]
  [InlineData(true, true, "0.216.9", "Замечен Epic Loot")]
  [InlineData(false, true, "0.216.9", "Замечен Vulkan")]
  [InlineData(false, false, "0.216.9", "Неподходящая версия игры")]
  public void FirstFailingCheckBlocksMenuWithExitPanel(bool epicLoot, bool vulkan, string version, string header) {
    // The first row fails all three checks and the second fails two, so the headers show the order
    // of the checks: the plugin check first, then the graphics device check, then the version
    // check.
    if (epicLoot) Chainloader.PluginInfos["randyknapp.mods.epicloot"] = new PluginInfo();
    if (vulkan) SystemInfo.graphicsDeviceType = UnityEngine.Rendering.GraphicsDeviceType.Vulkan;
    global::Version.s_installed = version;
    var menu = Menu();
    menu.SetupGui();

    Assert.False(MenuListShown(menu));
    var panel = Assert.Single(Enumerable.Range(0, menu.m_mainMenu.transform.childCount).Select(menu.m_mainMenu.transform.GetChild),
      child => child.name == "AttentionPanel");
    Assert.Equal(header, Utils.FindChild(panel, "HeaderText").GetComponent<Text>().text);
    // Clicking Exit must request that the application quit.
    Utils.FindChild(panel, "ExitButton").GetComponent<Button>().onClick.Invoke();
    Assert.True(Application.quitRequested);
  }

  [Fact]
  public void UpdateShowsAccessRefused() {
    var menu = Menu();
    menu.Update();
    Assert.Equal("Нет доступа к сборке!", menu.m_moddedText.GetComponent<Text>().text);
  }

  [Fact]
  public void AwakeTurnsCrossplayOff() {
    Assert.False(Menu().m_crossplayServerToggle.isOn);
  }

  [Theory]
  [InlineData(1, "день")]
  [InlineData(21, "день")]
  [InlineData(23, "дня")]
  [InlineData(0, "дней")]
  [InlineData(112, "дней")]
  public void GenerateTakesRussianPluralForm(int number, string expected) {
    // 1 and 21 take the singular and 23 takes the few form. 0 and 112 take the many form, since
    // numbers ending in 11 to 14 take it whatever their last digit.
    Assert.Equal(expected, BetterFejdStartup.Generate(number, "день", "дня", "дней"));
  }
}
