/*
 * Provides stateless extension and static helpers that read game objects for UI display. They
 * cover item component lookups through drop prefabs, taming, pregnancy and growth progress as 0..1
 * fractions or remaining seconds, equipped set-piece queries, and time strings with Russian unit
 * suffixes. They also log damage values and child transforms at warning level. The progress
 * helpers read synced object data and ZNet.instance time on each call, so they only make sense
 * once the object and the network instance exist.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using BepInEx;
using BepInEx.Bootstrap;
using Jotunn.Entities;
using UnityEngine;

namespace BetterUI;

internal static class Helpers {
  /// <summary>
  /// Returns default (null for component types) when the item or its drop prefab is missing. The
  /// bool cast uses Unity's object truthiness, so a destroyed prefab also counts as missing.
  /// </summary>
  public static T GetComponent<T>(this ItemDrop.ItemData item) {
    if (item == null || !(bool)item.m_dropPrefab)
      return default;
    return item.m_dropPrefab.GetComponent<T>();
  }

  /// <summary>
  /// Scans every loaded Font asset on each call, including assets not in a scene, for an exact name
  /// match, and returns null if none match.
  /// </summary>
  public static Font GetFont(string fontName = "AveriaSansLibre-Bold") {
    return Resources.FindObjectsOfTypeAll<Font>().FirstOrDefault(f => f.name == fontName);
  }

  /// <summary>
  /// Presizes the builder to the final length and inserts count copies at once, e.g. ("ab", 3)
  /// gives "ababab"; a count of 0 gives an empty string.
  /// </summary>
  public static string Repeat(string value, int count) {
    return new StringBuilder(value.Length * count)
      .Insert(0, value, count)
      .ToString();
  }

  public static void PrintChildren(GameObject gameObject) {
    for (var i = 0; i < gameObject.transform.childCount; i++) Jotunn.Logger.LogWarning("For loop: " + gameObject.transform.GetChild(i));
  }

  public static void PrintChildren(this Transform transform) {
    Jotunn.Logger.LogWarning("Children count: " + transform.childCount);

    for (var i = 0; i < transform.childCount; i++) Jotunn.Logger.LogWarning("For loop: " + transform.GetChild(i));

    Jotunn.Logger.LogWarning("\n\n");
  }

  /// <summary>
  /// Rebuilds current eitr from max and fraction, e.g. max 80 at 0.25 gives 20.
  /// </summary>
  public static float GetEitr(this Character character) {
    return character.GetMaxEitr() * character.GetEitrPercentage();
  }

  public static async void Test() {
    var isUnltExisting =
      Chainloader.PluginInfos.ContainsKey("com.sinai.unityexplorer");

    var path = Path.Combine(Paths.PluginPath, "AlweStats", "AlweStats.dll");
    var pageCheckSum = string.Empty;
    using (var fileStream = File.OpenRead(path)) {
      using var sha1 = new SHA1Managed();
      pageCheckSum = BitConverter.ToString(sha1.ComputeHash(fileStream)).Replace("-", string.Empty);
    }

    if (pageCheckSum != "3A23B313D44ED45265EF5C8726BD7258C7F416A3"
       ) return;
  }

  /// <summary>
  /// Needs a Tameable component. Progress is one minus the clamped remaining share, e.g. 300 of
  /// 1200 seconds remaining gives 1 - 0.25 = 0.75.
  /// </summary>
  public static float GetTamenessPercentage(this Character character) {
    var tameable = character.GetComponent<Tameable>();
    return 1f - Mathf.Clamp01(tameable.GetRemainingTime() / tameable.m_tamingTime);
  }

  public static float GetPregnancyPercentage(this Character character) {
    var procreation = character.GetComponent<Procreation>();
    // The "pregnant" value is read as ticks. The default 0 gives DateTime.MinValue, so for a
    // creature with no stored value the elapsed time is huge and the result clamps to 1.
    var dateTime = new DateTime(procreation.m_nview.GetZDO().GetLong("pregnant", 0L));
    return Mathf.Clamp01((float)(ZNet.instance.GetTime() - dateTime).TotalSeconds /
                         procreation.m_pregnancyDuration);
  }

  public static double GetPregnancyRemainingTime(this Character character) {
    var procreation = character.GetComponent<Procreation>();
    var dateTime = new DateTime(procreation.m_nview.GetZDO().GetLong("pregnant", 0L));
    // Remaining is duration minus elapsed, floored at 0, e.g. duration 60 and elapsed 45 gives 15
    // seconds.
    var remainingTime = procreation.m_pregnancyDuration -
              (float)(ZNet.instance.GetTime() - dateTime).TotalSeconds;
    return Mathf.Max(0.0f, remainingTime);
  }

  public static float GetGrowUpRemainingTime(this Growup growup) {
    // Unlike the percentage helpers, this does not check m_baseAI for null before reading spawn
    // time.
    var remainingTime = growup.m_growTime - (float)growup.m_baseAI.GetTimeSinceSpawned().TotalSeconds;
    return Mathf.Max(0.0f, remainingTime);
  }

  public static float GetGrowUpPercentage(this Character character) {
    var growup = character.GetComponent<Growup>();
    // Without a base AI there is no spawn time, so progress reports 0.
    if (growup.m_baseAI == null) return 0f;
    // Example: 1500 seconds since spawn with a grow time of 3000 gives 0.5, and the result is
    // clamped to 0..1.
    var progress = growup.m_baseAI.GetTimeSinceSpawned().TotalSeconds / growup.m_growTime;
    return Mathf.Clamp01((float)progress);
  }

  public static float GetGrowUpPercentage(this Growup growup) {
    if (growup.m_baseAI == null) return 0f;
    // This overload is not clamped, so 4500 seconds against 3000 returns 1.5.
    var progress = growup.m_baseAI.GetTimeSinceSpawned().TotalSeconds / growup.m_growTime;
    return (float)progress;
  }

  public static int ToInt(this float value) {
    // Convert.ToInt32 rounds to the nearest integer with ties to even, so 2.5 gives 2 and 3.5
    // gives 4. Values outside the int range throw OverflowException.
    return Convert.ToInt32(value);
  }


  public static bool IsSetItem(this ItemDrop.ItemData itemData) {
    return !string.IsNullOrEmpty(itemData.m_shared.m_setName);
  }

  public static List<ItemDrop.ItemData> GetEquippedSetPieces(this Player player, string setName) {
    // Keeps only equipped items whose set name matches exactly, so case differences exclude an
    // item.
    return player.GetInventory().GetEquippedItems().Where(x => IsPartOfSet(x, setName))
      .ToList();
  }

  public static bool IsPartOfSet(this ItemDrop.ItemData itemData, string setName) {
    return itemData.m_shared.m_setName == setName;
  }

  public static string GetSetDisplayName(ItemDrop.ItemData item) {
    // Title-cases with en-US rules regardless of the current culture, e.g. "troll" gives "Troll".
    // ToTitleCase leaves words that are all uppercase unchanged.
    var textInfo = new CultureInfo("en-US", false).TextInfo;
    return textInfo.ToTitleCase(item.m_shared.m_setName);
  }

  public static bool IsSetItemEquipped(List<ItemDrop.ItemData> currentSetEquipped, string setItemName) {
    // Compares the item name token, not the set name, and is true on the first match.
    return currentSetEquipped.Find(x => x.m_shared.m_name == setItemName) != null;
  }

  public static bool IsArmor(this ItemDrop item) {
    return item.m_itemData.m_shared.m_armor > 0.0;
  }

  public static bool HasShield(this Character character) {
    // Any active status effect whose object name contains "Shield" (case-sensitive substring)
    // counts.
    return character.GetSEMan().GetStatusEffects()
      .Any(effect => effect.name.Contains("Shield"));
  }

  public static string Localize(this string text) {
    return Localization.instance.Localize(text);
  }

  public static Character GetCharacterByZDOID(ZDOID cid) {
    // Linear scan over all characters; returns null when no ZDOID matches.
    foreach (var character in Character.GetAllCharacters()) {
      if (character.GetZDOID().Equals(cid)) return character;
    }

    return null;
  }

  public static string TimeString(this float seconds) {
    // The format is chosen by the largest nonzero component. Days are dropped because Hours is
    // only the hour component, so 90000 seconds (one day and one hour) shows as "01ч 00м 00с". 125
    // seconds gives "02м 05с", and 7.5 seconds gives "7.5с".
    var time = TimeSpan.FromSeconds(seconds);

    if (time.Hours > 0) {
      return $"{time.Hours:D2}ч {time.Minutes:D2}м {time.Seconds:D2}с";
    }

    if (time.Minutes > 0) {
      return $"{time.Minutes:D2}м {time.Seconds:D2}с";
    }

    return $"{time.TotalSeconds:0.0}с";
  }

  public static string TimeString(this double seconds) {
    return TimeString((float)seconds);
  }

  public static string TimeString(double val1, double val2) {
    // Returns the raw difference through double's default ToString, with no time formatting.
    return (val1 - val2).ToString();
  }

  public static bool IsSummon(this Character character) {
    return character.GetSEMan().HaveStatusEffect("SE_VL_Summon");
  }

  public static void PrintDamages(this Aoe aoe) {
    aoe.m_damage.PrintDamages();
  }

  public static void PrintDamages(this CustomItem item) {
    item.ItemDrop.m_itemData.PrintDamages();
  }

  public static void PrintDamages(this ItemDrop.ItemData item) {
    item.m_shared.PrintDamages();
  }

  /// <summary>
  /// Logs the item name and its base damages, then the per-level damages only when requested, and
  /// closes with blank lines to separate entries.
  /// </summary>
  public static void PrintDamages(this ItemDrop.ItemData.SharedData shared, bool showDamagesPerLevel = false) {
    Jotunn.Logger.LogWarning(shared.m_name + " урон");
    shared.m_damages.PrintDamages();

    if (showDamagesPerLevel) {
      Jotunn.Logger.LogWarning("Урон за уровень");
      shared.m_damagesPerLevel.PrintDamages();
    }


    Jotunn.Logger.LogWarning("\n\n\n");
  }

  public static void PrintDamages(this HitData.DamageTypes damageTypes) {
    // Only nonzero damage types are logged, so an item with no damage prints nothing here.
    if (damageTypes.m_blunt != 0.0)
      Jotunn.Logger.LogWarning($"Blunt: {damageTypes.m_blunt}");
    if (damageTypes.m_chop != 0.0)
      Jotunn.Logger.LogWarning($"Chop: {damageTypes.m_chop}");
    if (damageTypes.m_damage != 0.0)
      Jotunn.Logger.LogWarning($"Damage: {damageTypes.m_damage}");
    if (damageTypes.m_fire != 0.0)
      Jotunn.Logger.LogWarning($"Fire: {damageTypes.m_fire}");
    if (damageTypes.m_frost != 0.0)
      Jotunn.Logger.LogWarning($"Frost: {damageTypes.m_frost}");
    if (damageTypes.m_lightning != 0.0)
      Jotunn.Logger.LogWarning($"Lightning: {damageTypes.m_lightning}");
    if (damageTypes.m_pickaxe != 0.0)
      Jotunn.Logger.LogWarning($"Pickaxe: {damageTypes.m_pickaxe}");
    if (damageTypes.m_pierce != 0.0)
      Jotunn.Logger.LogWarning($"Pierce: {damageTypes.m_pierce}");
    if (damageTypes.m_poison != 0.0)
      Jotunn.Logger.LogWarning($"Poison: {damageTypes.m_poison}");
    if (damageTypes.m_slash != 0.0)
      Jotunn.Logger.LogWarning($"Slash: {damageTypes.m_slash}");
    if (damageTypes.m_spirit != 0.0)
      Jotunn.Logger.LogWarning($"Spirit: {damageTypes.m_spirit}");
  }

  public static string Round(this float value) {
    // N1 follows the current culture, giving one decimal with group separators, e.g. 1234.56 gives
    // "1,234.6" under en-US.
    return $"{value:N1}";
  }

  public static bool IsFood(this ItemDrop.ItemData item) {
    // Counts as food only when it is a consumable that restores health or stamina, so other
    // consumables such as potions with neither value are excluded.
    return item.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Consumable &&
           (item.m_shared.m_food > 0.0 || item.m_shared.m_foodStamina > 0.0);
  }

  public static bool IsConsumable(this ItemDrop item) {
    if (item == null)
      return false;

    return item.m_itemData.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Consumable;
  }


  public static bool IsCookable(this ItemDrop.ItemData item) {
    // Matches conversions by source item name; entries with no source item yield null and do not
    // match a named item.
    return Valharvest.Main.itemConversions.Any(x => x.m_from?.m_itemData.m_shared.m_name == item.m_shared.m_name);
  }
}
