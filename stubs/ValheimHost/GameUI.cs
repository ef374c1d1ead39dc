// Stand-in for the game's interface classes (global namespace): bars, HUDs, the inventory grid, the
// skills dialog, the tooltip and the start menu. They build their own plain object trees in code
// where the game has prefabs; their patched methods have plain bodies and are not inlined.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each class builds its visible parts as plain GameObject trees in code. GuiBar.Create nests an
/// Image object under a named holder. Hud and EnemyHud set the static instance in Awake. EnemyHud
/// keeps one entry per character and drops entries whose character tests false. InventoryGrid grows
/// its slot list to width times height and indexes it row by row. SkillsDialog destroys its rows
/// and rebuilds them on each Setup.
/// </summary>
public class GuiBar : MonoBehaviour {
  public RectTransform m_bar;
  public bool m_smoothDrain = true;
  public float m_value = 1f;

  public static GuiBar Create(string name, Transform parent) {
    var bar = new GameObject("bar");
    bar.AddComponent<Image>();
    var holder = new GameObject(name);
    holder.AddComponent<RectTransform>();
    bar.transform.SetParent(holder.transform, false);
    holder.transform.SetParent(parent, false);
    GuiBar gui = holder.AddComponent<GuiBar>();
    gui.m_bar = (RectTransform)bar.transform;
    return gui;
  }

  public void SetValue(float value) => m_value = value;
  public void SetColor(Color color) => m_bar.GetComponent<Image>().color = color;
}

public class Hud : MonoBehaviour {
  public static Hud instance;
  public GuiBar m_staminaBar2Fast, m_eitrBarFast;

  private void Awake() {
    instance = this;
    m_staminaBar2Fast = GuiBar.Create("StaminaFast", transform);
    m_eitrBarFast = GuiBar.Create("EitrFast", transform);
  }
}

public class EnemyHud : MonoBehaviour {
  public class HudData {
    public Character m_character;
    public GameObject m_gui;
    public GuiBar m_healthFast;
    public TextMeshProUGUI m_name;
  }

  public static EnemyHud instance;
  public readonly Dictionary<Character, HudData> m_huds = new();

  private void Awake() { instance = this; }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void ShowHud(Character c, bool isMount) {
    if (m_huds.ContainsKey(c)) return;
    var gui = new GameObject("EnemyHud");
    gui.transform.SetParent(transform, false);
    var label = new GameObject("Name");
    label.transform.SetParent(gui.transform, false);
    var hud = new HudData { m_character = c, m_gui = gui, m_name = label.AddComponent<TextMeshProUGUI>() };
    label.AddComponent<Outline>();
    hud.m_name.text = c.GetHoverName();
    hud.m_healthFast = GuiBar.Create("Health", gui.transform);
    m_huds.Add(c, hud);
  }

  // Drops the HUDs of characters that are gone.
  [MethodImpl(MethodImplOptions.NoInlining)]
  public void UpdateHuds(Player player, Sadle mountSaddle, float dt) {
    foreach (KeyValuePair<Character, HudData> pair in m_huds.Where(pair => !pair.Key).ToList()) {
      Destroy(pair.Value.m_gui);
      m_huds.Remove(pair.Key);
    }
  }
}

public class InventoryGrid : MonoBehaviour {
  public class Element {
    public Vector2i m_pos;
    public GameObject m_go;
    public Image m_icon;
    public GuiBar m_durability;
    public TMP_Text m_quality;
    public bool m_used;
  }

  public Inventory m_inventory;
  public readonly List<Element> m_elements = new();

  public Element GetElement(int x, int y, int width) => m_elements[y * width + x];

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void UpdateGui(Player player, ItemDrop.ItemData dragItem) {
    int width = m_inventory.GetWidth();
    while (m_elements.Count < width * m_inventory.GetHeight()) {
      var slot = new GameObject("Element");
      slot.transform.SetParent(transform, false);
      var icon = new GameObject("icon");
      icon.transform.SetParent(slot.transform, false);
      var quality = new GameObject("quality");
      quality.transform.SetParent(slot.transform, false);
      m_elements.Add(new Element {
        m_pos = new Vector2i(m_elements.Count % width, m_elements.Count / width), m_go = slot, m_icon = icon.AddComponent<Image>(),
        m_durability = GuiBar.Create("durability", slot.transform), m_quality = quality.AddComponent<TextMeshProUGUI>()
      });
    }
    m_elements.ForEach(element => element.m_used = false);
    foreach (ItemDrop.ItemData item in m_inventory.GetAllItems()) {
      Element element = GetElement(item.m_gridPos.x, item.m_gridPos.y, width);
      element.m_used = true;
      element.m_durability.gameObject.SetActive(item.m_shared.m_useDurability && item.GetDurabilityPercentage() < 1f);
      element.m_durability.SetValue(item.GetDurabilityPercentage());
      element.m_quality.gameObject.SetActive(item.m_shared.m_maxQuality > 1);
      element.m_quality.text = item.m_quality.ToString();
    }
  }
}

public class SkillsDialog : MonoBehaviour {
  public readonly List<GameObject> m_elements = new();

  // One row per skill of the player, each with a name and a level text.
  [MethodImpl(MethodImplOptions.NoInlining)]
  public void Setup(Player player) {
    m_elements.ForEach(Destroy);
    m_elements.Clear();
    foreach (Skills.Skill skill in player.GetSkills().GetSkillList()) {
      var row = new GameObject("SkillElement");
      row.transform.SetParent(transform, false);
      foreach ((string name, string text) in new[] { ("name", "$skill_" + skill.m_info.m_skill.ToString().ToLower()), ("leveltext", ((int)skill.m_level).ToString()) }) {
        var label = new GameObject(name);
        label.transform.SetParent(row.transform, false);
        label.AddComponent<TextMeshProUGUI>().text = Localization.instance.Localize(text);
      }
      m_elements.Add(row);
    }
  }
}

public class UITooltip : MonoBehaviour {
  public static GameObject m_tooltip;
  public string m_text = "", m_topic = "";

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void UpdateTextElements() {
    if (m_tooltip == null) return;
    Utils.FindChild(m_tooltip.transform, "Text").GetComponent<Text>().text = Localization.instance.Localize(m_text);
    Utils.FindChild(m_tooltip.transform, "Topic").GetComponent<Text>().text = Localization.instance.Localize(m_topic);
  }
}

public class World {
  public string m_seedName = "";
}

public class FejdStartup : MonoBehaviour {
  public static FejdStartup instance;
  public GameObject m_mainMenu, m_moddedText, m_worldListPanel;
  public TextMeshProUGUI m_versionLabel;
  public Toggle m_crossplayServerToggle;
  public World m_world;

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void Awake() { instance = this; }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void SetupGui() => m_versionLabel.text = "Version " + Version.GetVersionString();

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void Update() => m_moddedText.SetActive(true);

  public void SetToggleState(Toggle toggle, bool state) => toggle.isOn = state;
  public void OnAbort() => Application.Quit();
}
