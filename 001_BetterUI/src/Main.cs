/*
 * The BepInEx plugin's entry point. On wake it binds every setting under its config section with a
 * default and a description, loads the three link icons from the assets folder beside the plugin's
 * assembly, and then applies all Harmony patches of this assembly. Settings and sprites are static
 * so that patch code reads them without a plugin reference; they hold null until Awake has run.
 */
using System.IO;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using Jotunn.Utils;
using UnityEngine;

namespace BetterUI;

[BepInPlugin(GUID, "BetterUI", "1.0.0")]
public class Main : BaseUnityPlugin {
  /// <summary>
  /// Also names the Harmony instance that applies the patches.
  /// </summary>
  public const string GUID = "betterui";

  public static ConfigEntry<bool> showPlayerStaminaBar;
  public static ConfigEntry<bool> hidePlayerStaminaBarIfFull;
  public static ConfigEntry<bool> showPlayerManaBar;
  public static ConfigEntry<bool> hidePlayerManaBarIfFull;
  public static ConfigEntry<bool> showLocalPlayerStaminaBar;
  public static ConfigEntry<bool> hideLocalPlayerStaminaBarIfFull;
  public static ConfigEntry<bool> showLocalPlayerManaBar;
  public static ConfigEntry<bool> hideLocalPlayerManaBarIfFull;
  public static ConfigEntry<bool> showDurabilityColor;
  public static ConfigEntry<bool> showItemStars;
  public static ConfigEntry<float> iconScaleSize;
  public static ConfigEntry<bool> customSkillUI;

  public static Sprite VKSprite;
  public static Sprite DiscordSprite;
  public static Sprite YoutubeSprite;

  private void Awake() {
    showPlayerStaminaBar = Config.Bind("EnemyHud", "showPlayerStaminaBar", true, "Полоса выносливости других игроков");
    hidePlayerStaminaBarIfFull = Config.Bind("EnemyHud", "hidePlayerStaminaBarIfFull", true, "Скрывать полную полосу выносливости других игроков");
    showPlayerManaBar = Config.Bind("EnemyHud", "showPlayerManaBar", true, "Полоса эйтра других игроков");
    hidePlayerManaBarIfFull = Config.Bind("EnemyHud", "hidePlayerManaBarIfFull", true, "Скрывать полную полосу эйтра других игроков");
    showLocalPlayerStaminaBar = Config.Bind("EnemyHud", "showLocalPlayerStaminaBar", true, "Своя полоса выносливости");
    hideLocalPlayerStaminaBarIfFull = Config.Bind("EnemyHud", "hideLocalPlayerStaminaBarIfFull", true, "Скрывать свою полную полосу выносливости");
    showLocalPlayerManaBar = Config.Bind("EnemyHud", "showLocalPlayerManaBar", true, "Своя полоса эйтра");
    hideLocalPlayerManaBarIfFull = Config.Bind("EnemyHud", "hideLocalPlayerManaBarIfFull", true, "Скрывать свою полную полосу эйтра");
    showDurabilityColor = Config.Bind("Inventory", "showDurabilityColor", true, "Цвет полосы прочности");
    showItemStars = Config.Bind("Inventory", "showItemStars", true, "Звёзды качества предметов");
    iconScaleSize = Config.Bind("Inventory", "iconScaleSize", 1f, "Масштаб иконок предметов");
    customSkillUI = Config.Bind("Skills", "customSkillUI", true, "Прогресс навыков в окне навыков");

    // Found from the assembly's own location, not the working folder, so the icons load wherever
    // the plugin is installed.
    var assets = Path.Combine(Path.GetDirectoryName(typeof(Main).Assembly.Location), "assets");
    VKSprite = AssetUtils.LoadSpriteFromFile(Path.Combine(assets, "vk.png"));
    DiscordSprite = AssetUtils.LoadSpriteFromFile(Path.Combine(assets, "discord.png"));
    YoutubeSprite = AssetUtils.LoadSpriteFromFile(Path.Combine(assets, "youtube.png"));

    // Done last, so any patched method that runs already finds the settings and sprites set.
    new Harmony(GUID).PatchAll();
  }
}
