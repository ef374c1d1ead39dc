// Stand-in for the game's own classes (global namespace): the members BetterUI reads and the
// methods it patches. Every patched method has a plain body of its own and is not inlined, so the
// patch is what runs. Values come from the objects' fields and their ZDO, never a fixed answer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class StringExtensionMethods {
  // FNV-1a over the characters: the same name always gives the same key.
  public static int GetStableHashCode(this string text) {
    // FNV-1a here, not the game's own string hash, so a name gets a different key than in the
    // game, though always the same one.
    uint hash = 2166136261;
    foreach (char c in text) hash = (hash ^ c) * 16777619;
    return (int)hash;
  }
}

public static class ZDOVars {
  public static readonly int s_stamina = "stamina".GetStableHashCode();
}

public readonly record struct ZDOID(long UserID, uint ID) {
  public static readonly ZDOID None = new(0, 0);
  public bool IsNone() => this == None;
}

public class ZDO {
  public ZDOID m_uid;
  private readonly Dictionary<int, object> m_values = new();

  public ZDO(ZDOID uid) { m_uid = uid; }

  public bool IsValid() => !m_uid.IsNone();
  public void Set(string name, float value) => m_values[name.GetStableHashCode()] = value;
  public void Set(string name, long value) => m_values[name.GetStableHashCode()] = value;
  public void Set(string name, int value) => m_values[name.GetStableHashCode()] = value;
  public void Set(string name, bool value) => m_values[name.GetStableHashCode()] = value;
  public void Set(string name, string value) => m_values[name.GetStableHashCode()] = value;

  /// <summary>
  /// One table for all value types: a later Set of another type under the same name replaces the
  /// value, and a getter of the wrong type gives its default, whereas the game keeps each type in a
  /// store of its own.
  /// </summary>
  private T Get<T>(int hash, T defaultValue) => m_values.TryGetValue(hash, out object value) && value is T typed ? typed : defaultValue;
  public float GetFloat(int hash, float defaultValue = 0f) => Get(hash, defaultValue);
  public float GetFloat(string name, float defaultValue = 0f) => Get(name.GetStableHashCode(), defaultValue);
  public long GetLong(string name, long defaultValue = 0L) => Get(name.GetStableHashCode(), defaultValue);
  public int GetInt(string name, int defaultValue = 0) => Get(name.GetStableHashCode(), defaultValue);
  public bool GetBool(string name, bool defaultValue = false) => Get(name.GetStableHashCode(), defaultValue);
  public string GetString(string name, string defaultValue = "") => Get(name.GetStableHashCode(), defaultValue);
}

public class ZNetView : MonoBehaviour {
  private static uint s_nextID;
  private ZDO m_zdo;

  private void Awake() { m_zdo = new ZDO(new ZDOID(1, ++s_nextID)); }

  public ZDO GetZDO() => m_zdo;
  public bool IsValid() => m_zdo != null && m_zdo.IsValid();
}

// A networked object of the game: finds its ZNetView when it wakes.
public class NetObject : MonoBehaviour {
  public ZNetView m_nview;
  protected virtual void Awake() { m_nview = GetComponent<ZNetView>(); }
}

public class ZNet : MonoBehaviour {
  public static ZNet instance;
  private double m_netTime;

  private void Awake() { instance = this; }

  public void SetNetTime(double time) => m_netTime = time;
  public DateTime GetTime() => new((long)(m_netTime * TimeSpan.TicksPerSecond));
  public double GetTimeSeconds() => m_netTime;
}

public class Localization {
  public static readonly Localization instance = new();
  private readonly Dictionary<string, string> m_translations = new();

  public void AddWord(string key, string value) => m_translations[key] = value;

  public string Localize(string text) =>
    Regex.Replace(text, @"\$(\w+)", match => m_translations.TryGetValue(match.Groups[1].Value, out string word) ? word : match.Value);
}

// The game's version; which version is installed is set by the player's machine.
public static class Version {
  public static string s_installed = "0.217.14";
  public static string GetVersionString() => s_installed;
}

public static class Utils {
  public static Transform FindChild(Transform parent, string name) {
    for (int i = 0; i < parent.childCount; i++) {
      Transform child = parent.GetChild(i);
      if (child.name == name) return child;
      Transform found = FindChild(child, name);
      if (found != null) return found;
    }
    return null;
  }
}

public struct Vector2i {
  public int x, y;
  public Vector2i(int x, int y) { this.x = x; this.y = y; }
}

public class HitData {
  public struct DamageTypes {
    public float m_damage, m_blunt, m_slash, m_pierce, m_chop, m_pickaxe, m_fire, m_frost, m_lightning, m_poison, m_spirit;

    public void Add(DamageTypes other, int multiplier = 1) {
      m_damage += other.m_damage * multiplier; m_blunt += other.m_blunt * multiplier; m_slash += other.m_slash * multiplier;
      m_pierce += other.m_pierce * multiplier; m_chop += other.m_chop * multiplier; m_pickaxe += other.m_pickaxe * multiplier;
      m_fire += other.m_fire * multiplier; m_frost += other.m_frost * multiplier; m_lightning += other.m_lightning * multiplier;
      m_poison += other.m_poison * multiplier; m_spirit += other.m_spirit * multiplier;
    }
  }
}

public class Aoe : MonoBehaviour {
  public HitData.DamageTypes m_damage;
}

public class StatusEffect : ScriptableObject {
  public int m_itemLevel;
  public float m_skillLevel;
  public virtual void SetLevel(int itemLevel, float skillLevel) { m_itemLevel = itemLevel; m_skillLevel = skillLevel; }
}

public class SEMan {
  public readonly List<StatusEffect> m_statusEffects = new();
  public List<StatusEffect> GetStatusEffects() => m_statusEffects;
  public bool HaveStatusEffect(string name) => m_statusEffects.Any(effect => effect.name == name);
}

public class Character : NetObject {
  private static readonly List<Character> s_characters = new();
  public string m_name = "";
  public bool m_boss;
  private readonly SEMan m_seman = new();

  protected override void Awake() {
    base.Awake();
    s_characters.Add(this);
  }

  public static List<Character> GetAllCharacters() => s_characters.Where(c => (bool)c).ToList();
  public ZDOID GetZDOID() => m_nview.GetZDO().m_uid;
  public SEMan GetSEMan() => m_seman;
  public bool IsTamed() => m_nview.GetZDO().GetBool("tamed");
  public bool IsBoss() => m_boss;
  public virtual bool IsPlayer() => false;
  public virtual float GetMaxEitr() => 0f;
  public virtual float GetEitrPercentage() => 0f;
  public virtual string GetHoverName() => Localization.instance.Localize(m_name);

  [MethodImpl(MethodImplOptions.NoInlining)]
  public virtual string GetHoverText() => Localization.instance.Localize(m_name);
}

public class Humanoid : Character {
  public class ItemSet {
    public GameObject[] m_items = Array.Empty<GameObject>();
  }

  public ItemSet[] m_randomSets = Array.Empty<ItemSet>();
  public GameObject[] m_defaultItems = Array.Empty<GameObject>();
  public Inventory m_inventory = new();

  public Inventory GetInventory() => m_inventory;

  // Wearing wears equipped items down over time.
  [MethodImpl(MethodImplOptions.NoInlining)]
  public void UpdateEquipment(float dt) {
    foreach (ItemDrop.ItemData item in m_inventory.GetEquippedItems().Where(i => i.m_shared.m_useDurability))
      item.m_durability = Mathf.Max(0f, item.m_durability - dt);
  }
}

public class Player : Humanoid {
  public static Player m_localPlayer;
  public string m_playerName = "";
  public long m_playerID;
  public float m_eitr, m_maxEitr;
  public Bed m_spawnBed;
  private readonly Skills m_skills = new();

  public override bool IsPlayer() => true;
  public override float GetMaxEitr() => m_maxEitr;
  public override float GetEitrPercentage() => m_maxEitr > 0f ? m_eitr / m_maxEitr : 0f;
  public string GetPlayerName() => m_playerName;
  public long GetPlayerID() => m_playerID;
  public Skills GetSkills() => m_skills;
  public float GetSkillLevel(Skills.SkillType skillType) => m_skills.GetSkill(skillType).m_level;
  public void Message(MessageHud.MessageType type, string message) => MessageHud.instance.ShowMessage(type, message);
}

public class MessageHud {
  public enum MessageType { TopLeft = 1, Center = 2 }
  public static readonly MessageHud instance = new();
  public readonly List<string> m_messages = new();
  /// <summary>
  /// Only records the localized line, prefixed with its type, in m_messages, where the game shows
  /// it on screen.
  /// </summary>
  public void ShowMessage(MessageType type, string text) => m_messages.Add(type + ": " + Localization.instance.Localize(text));
}

public class Inventory {
  public int m_width = 8, m_height = 4;
  public readonly List<ItemDrop.ItemData> m_inventory = new();
  public List<ItemDrop.ItemData> GetAllItems() => m_inventory;
  public List<ItemDrop.ItemData> GetEquippedItems() => m_inventory.Where(item => item.m_equipped).ToList();
  public int GetWidth() => m_width;
  public int GetHeight() => m_height;
}

public class ItemDrop : NetObject {
  public ItemData m_itemData = new();

  public class ItemData {
    public enum ItemType { None, Material, Consumable, OneHandedWeapon, Bow, Shield, Helmet, Chest, Ammo, Legs, Hands, Trophy, TwoHandedWeapon, Torch, Misc, Shoulder, Utility, Tool, TwoHandedWeaponLeft }

    public class SharedData {
      public string m_name = "", m_description = "", m_setName = "";
      public int m_setSize;
      public ItemType m_itemType = ItemType.Material;
      public int m_maxQuality = 1, m_value;
      public float m_weight = 1f;
      public bool m_useDurability;
      public float m_maxDurability = 100f, m_durabilityPerLevel = 50f;
      public float m_armor, m_armorPerLevel, m_blockPower, m_blockPowerPerLevel;
      public HitData.DamageTypes m_damages, m_damagesPerLevel;
      public float m_food, m_foodStamina, m_foodEitr, m_foodBurnTime, m_foodRegen;
      public StatusEffect m_equipStatusEffect;
      public Skills.SkillType m_skillType = Skills.SkillType.Swords;
    }

    public SharedData m_shared = new();
    public int m_stack = 1, m_quality = 1;
    public float m_durability = 100f;
    public bool m_equipped;
    public Vector2i m_gridPos;
    public GameObject m_dropPrefab;

    public float GetMaxDurability(int quality) => m_shared.m_maxDurability + Math.Max(0, quality - 1) * m_shared.m_durabilityPerLevel;
    public float GetDurabilityPercentage() => Mathf.Clamp01(m_durability / GetMaxDurability(m_quality));
    public float GetArmor(int quality) => m_shared.m_armor + Math.Max(0, quality - 1) * m_shared.m_armorPerLevel;
    public float GetBlockPower(int quality) => m_shared.m_blockPower + Math.Max(0, quality - 1) * m_shared.m_blockPowerPerLevel;
    public float GetWeight() => m_shared.m_weight * m_stack;

    public HitData.DamageTypes GetDamage(int quality) {
      HitData.DamageTypes damages = m_shared.m_damages;
      damages.Add(m_shared.m_damagesPerLevel, Math.Max(0, quality - 1));
      return damages;
    }

    /// <summary>
    /// Gives only the localized description, where the game's own GetTooltip builds the full text
    /// of the item's stats.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetTooltip(ItemData item, int qualityLevel, bool crafting, float worldLevel) =>
      Localization.instance.Localize(item.m_shared.m_description);
  }

  /// <summary>
  /// Only the localized item name; the game's hover text also adds quality, stack size and the
  /// pick-up prompt.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  public string GetHoverText() => Localization.instance.Localize(m_itemData.m_shared.m_name);
}

public class Tameable : NetObject {
  public float m_tamingTime = 1800f, m_fedDuration = 600f;
  public Sadle m_saddle;

  public float GetRemainingTime() => m_nview.GetZDO().GetFloat("TameTimeLeft", m_tamingTime);
  public int GetTameness() => (int)(100f * (1f - Mathf.Clamp01(GetRemainingTime() / m_tamingTime)));
  public bool IsHungry() => (ZNet.instance.GetTime() - new DateTime(m_nview.GetZDO().GetLong("TameLastFeeding"))).TotalSeconds > m_fedDuration;
  public string GetStatusString() => IsHungry() ? "$hud_tamehungry" : "$hud_tamehappy";
  public bool HaveSaddle() => m_saddle != null;
  public bool HaveRider() => m_saddle != null && m_saddle.HaveValidUser();
}

public class Sadle : NetObject {
  public float m_maxStamina = 100f, m_staminaRegen = 2f, m_staminaRegenHungry = 1f;
  public float GetStamina() => m_nview.GetZDO().GetFloat(ZDOVars.s_stamina, m_maxStamina);
  public float GetMaxStamina() => m_maxStamina;
  public bool HaveValidUser() => m_nview.GetZDO().GetLong("user") != 0L;
}

public class Procreation : NetObject {
  public float m_pregnancyDuration = 60f;
  public int m_requiredLovePoints = 4, m_maxCreatures = 4;
  public bool IsPregnant() => m_nview.GetZDO().GetLong("pregnant") != 0L;
  public bool ReadyForProcreation() => GetComponent<Character>().IsTamed() && !IsPregnant() && !GetComponent<Tameable>().IsHungry();
}

public class BaseAI : NetObject {
  public TimeSpan GetTimeSinceSpawned() => ZNet.instance.GetTime() - new DateTime(m_nview.GetZDO().GetLong("spawntime"));
}

public class MonsterAI : BaseAI {
  public GameObject m_follow;
  public GameObject GetFollowTarget() => m_follow;
}

public class Growup : MonoBehaviour {
  public float m_growTime = 60f;
  public BaseAI m_baseAI;
  private void Awake() { m_baseAI = GetComponent<BaseAI>(); }
}

public class CharacterTimedDestruction : MonoBehaviour {
  public float m_timeoutMax = 60f;
}

public class Trap : NetObject {
  public string m_name = "";
  public float m_rearmCooldown = 60f;
  public bool IsArmed() => m_nview.GetZDO().GetInt("state") == 1;
  public bool IsCoolingDown() => m_nview.GetZDO().GetFloat("triggered") + m_rearmCooldown > ZNet.instance.GetTimeSeconds();

  [MethodImpl(MethodImplOptions.NoInlining)]
  public string GetHoverText() => Localization.instance.Localize(m_name);
}

public class WearNTear : MonoBehaviour {
  public float m_health = 100f;
}

public class Vagon : MonoBehaviour {
  public string m_name = "";
  public ConfigurableJoint m_attachJoin;
  public bool IsAttached() => m_attachJoin != null && m_attachJoin.connectedBody != null;

  [MethodImpl(MethodImplOptions.NoInlining)]
  public string GetHoverText() => Localization.instance.Localize(m_name);
}

public class Pickable : NetObject {
  public string m_overrideName = "";
  public bool m_picked;
  public float m_respawnTimeMinutes;
  public string GetHoverName() => Localization.instance.Localize(m_overrideName);

  [MethodImpl(MethodImplOptions.NoInlining)]
  public string GetHoverText() => GetHoverName();
}

public class Plant : NetObject {
  public enum Status { Healthy, NoSun, NotCultivated, WrongBiome, NoSpace }
  public string m_name = "";
  public float m_growTime = 10f;
  public Status m_status;

  public float GetGrowTime() => m_growTime;
  public double TimeSincePlanted() => (ZNet.instance.GetTime() - new DateTime(m_nview.GetZDO().GetLong("plantTime", ZNet.instance.GetTime().Ticks))).TotalSeconds;

  [MethodImpl(MethodImplOptions.NoInlining)]
  public string GetHoverText() => Localization.instance.Localize(m_name);
}

public class Bed : NetObject {
  public string GetOwnerName() => m_nview.GetZDO().GetString("ownerName");
  public bool IsMine() => Player.m_localPlayer != null && m_nview.GetZDO().GetLong("owner") == Player.m_localPlayer.GetPlayerID();
  public bool IsCurrent() => IsMine() && Player.m_localPlayer.m_spawnBed == this;

  /// <summary>
  /// Only the localized bed name; the game's also shows the owner and the sleep or spawn-point
  /// prompts.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  public string GetHoverText() => Localization.instance.Localize("$piece_bed");
}

public class Skills {
  public enum SkillType { None, Swords, Knives, Clubs, Polearms, Spears, Blocking, Axes, Bows, Run = 102, Jump = 100 }

  public class SkillDef {
    public SkillType m_skill;
    public float m_increseStep = 1f;
  }

  public class Skill {
    public SkillDef m_info;
    public float m_level, m_accumulator;

    /// <summary>
    /// Grows linearly, (level + 1) × 2, so level 10 needs 22; the game's requirement grows faster
    /// than linearly with the level.
    /// </summary>
    public float GetNextLevelRequirement() => (m_level + 1f) * 2f;
    public float GetLevelPercentage() => m_level >= 100f ? 0f : Mathf.Clamp01(m_accumulator / GetNextLevelRequirement());

    public bool Raise(float factor) {
      if (m_level >= 100f) return false;
      m_accumulator += m_info.m_increseStep * factor;
      if (m_accumulator < GetNextLevelRequirement()) return false;
      m_accumulator = 0f;
      m_level++;
      return true;
    }
  }

  private readonly Dictionary<SkillType, Skill> m_skillData = new();

  public Skill GetSkill(SkillType skillType) {
    if (!m_skillData.TryGetValue(skillType, out Skill skill))
      m_skillData[skillType] = skill = new Skill { m_info = new SkillDef { m_skill = skillType } };
    return skill;
  }

  public List<Skill> GetSkillList() => m_skillData.Values.ToList();

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void RaiseSkill(SkillType skillType, float factor = 1f) {
    if (skillType != SkillType.None) GetSkill(skillType).Raise(factor);
  }
}
