// Stand-in for BepInEx (plugin base class, configuration, chainloader, paths), Jotunn (logger, GUI
// manager, asset loading) and the other mods BetterUI calls (EnhancedBosses, RRRNpcs, Valharvest).
// The installed plugins and the plugins folder are set by the player's machine, so they are settable.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace BepInEx {
  /// <summary>
  /// Plugin metadata, configuration and the other mods' helpers live here as in-memory objects.
  /// ConfigFile keys its entries by section and key. The GUI helpers create an object and then set
  /// its parent, anchors, position and size in one shared placement step.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class)]
  public class BepInPlugin : Attribute {
    public string GUID, Name, Version;
    public BepInPlugin(string guid, string name, string version) { GUID = guid; Name = name; Version = version; }
  }

  public class PluginInfo {
    public BepInPlugin Metadata;
  }

  public static class Paths {
    public static string PluginPath = Path.Combine(AppContext.BaseDirectory, "BepInEx", "plugins");
  }

  public class BaseUnityPlugin : MonoBehaviour {
    public Configuration.ConfigFile Config { get; } = new();
  }
}

namespace BepInEx.Bootstrap {
  public static class Chainloader {
    public static readonly Dictionary<string, PluginInfo> PluginInfos = new();
  }
}

namespace BepInEx.Configuration {
  public class ConfigEntry<T> {
    public T DefaultValue;
    public T Value;
    public string Description;
  }

  public class ConfigFile {
    private readonly Dictionary<string, object> m_entries = new();

    /// <summary>
    /// Entries are kept only in memory. BepInEx's ConfigFile also reads them from a .cfg file and
    /// saves them to it.
    /// </summary>
    public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) {
      if (!m_entries.TryGetValue(section + "." + key, out object entry))
        m_entries[section + "." + key] = entry = new ConfigEntry<T> { DefaultValue = defaultValue, Value = defaultValue, Description = description };
      return (ConfigEntry<T>)entry;
    }
  }
}

namespace Jotunn {
  public static class Logger {
    public static void LogWarning(object data) => Console.Error.WriteLine("[Warning] " + data);
  }
}

namespace Jotunn.Entities {
  public class CustomItem {
    public ItemDrop ItemDrop;
  }
}

namespace Jotunn.Utils {
  public static class AssetUtils {
    // Reads a PNG file; its size comes from the file's IHDR header. Null when the file is missing.
    public static Sprite LoadSpriteFromFile(string path) {
      if (!File.Exists(path)) return null;
      byte[] png = File.ReadAllBytes(path);
      int width = (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19];
      int height = (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23];
      return new Sprite { name = Path.GetFileNameWithoutExtension(path), texture = new Texture2D(width, height) };
    }
  }
}

namespace Jotunn.Managers {
  public class GUIManager {
    public static GUIManager Instance { get; } = new();
    public Font AveriaSerifBold { get; } = new("AveriaSerifLibre-Bold");
    public Color ValheimOrange { get; } = new(1f, 0.631f, 0.235f);

    private static GameObject Place(GameObject element, Transform parent, Vector2 anchorMin, Vector2 anchorMax, Vector2 position, float width, float height) {
      element.transform.SetParent(parent, false);
      var rect = element.GetComponent<RectTransform>() ?? element.AddComponent<RectTransform>();
      rect.anchorMin = anchorMin;
      rect.anchorMax = anchorMax;
      rect.anchoredPosition = position;
      rect.sizeDelta = new Vector2(width, height);
      return element;
    }

    /// <summary>
    /// The draggable argument is ignored here. Jotunn adds a drag handler to the panel when it is
    /// true.
    /// </summary>
    public GameObject CreateWoodpanel(Transform parent, Vector2 anchorMin, Vector2 anchorMax, Vector2 position, float width = 0f, float height = 0f, bool draggable = true) {
      var panel = new GameObject("Woodpanel");
      panel.AddComponent<Image>();
      return Place(panel, parent, anchorMin, anchorMax, position, width, height);
    }

    /// <summary>
    /// The addContentSizeFitter argument is ignored here. Jotunn adds a ContentSizeFitter when it
    /// is true.
    /// </summary>
    public GameObject CreateText(string text, Transform parent, Vector2 anchorMin, Vector2 anchorMax, Vector2 position, Font font, int fontSize, Color color,
      bool outline, Color outlineColor, float width, float height, bool addContentSizeFitter) {
      var label = new GameObject("Text");
      Text component = label.AddComponent<Text>();
      component.text = text;
      component.font = font;
      component.fontSize = fontSize;
      component.color = color;
      if (outline) label.AddComponent<Outline>().effectColor = outlineColor;
      return Place(label, parent, anchorMin, anchorMax, position, width, height);
    }

    public GameObject CreateButton(string text, Transform parent, Vector2 anchorMin, Vector2 anchorMax, Vector2 position, float width = 0f, float height = 0f) {
      GameObject button = DefaultControls.CreateButton(new DefaultControls.Resources());
      button.GetComponentInChildren<Text>().text = text;
      return Place(button, parent, anchorMin, anchorMax, position, width, height);
    }
  }
}

namespace EnhancedBosses {
  public class Shield : StatusEffect {
    public float m_currentHP, m_maxHP;
    public float GetCurrentHP() => m_currentHP;
    public float GetMaxHP() => m_maxHP;
  }

  public static class Helpers {
    public static Shield GetShield(Character character, string name) =>
      character.GetSEMan().GetStatusEffects().OfType<Shield>().FirstOrDefault(shield => shield.name == name);
    public static bool HaveShield(Character character) => GetShield(character, "Shield") != null;
  }
}

namespace RRRNpcs {
  public class Friendly : MonoBehaviour {
    public string GetHoverText() => Localization.instance.Localize(GetComponent<Character>().m_name);
  }
}

namespace Valharvest {
  public class ItemConversion {
    public ItemDrop m_from, m_to;
  }

  public static class Main {
    public static readonly List<ItemConversion> itemConversions = new();
  }

  public class MilkLox : MonoBehaviour {
    public ZNetView nview;
    public int m_maxMilk = 4;
    public float m_secPerMilk = 600f;

    private void Awake() { nview = GetComponent<ZNetView>(); }

    public int GetMilkLevel() => nview.GetZDO().GetInt("milk");
    public int GetMaxMilkLevel() => m_maxMilk;
    public float GetSecPerMilk() => m_secPerMilk;
    public float GetTimeSinceLastUpdate() =>
      (float)(ZNet.instance.GetTime() - new DateTime(nview.GetZDO().GetLong("lastTime", ZNet.instance.GetTime().Ticks))).TotalSeconds;
  }
}
