// The host's part, and no more: adds the plugin as BepInEx does, then builds the start menu and a
// few of the game's objects and calls the game methods that the patches hook, as the game would.
using System;
using BetterUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// Waking Main binds the config, loads the link icons and applies every patch, so it has to come
// before any hooked method below runs.
new GameObject("BepInEx_Manager").AddComponent<Main>();
// Its Awake sets ZNet.instance; the net time of 100000 seconds is the now that each timer below is
// set back from.
new GameObject("ZNet").AddComponent<ZNet>().SetNetTime(100000);
// In this host Localize swaps each $token that has an entry and leaves any other token as written.
Localization.instance.AddWord("KEY_Use", "E");
Localization.instance.AddWord("KEY_AltPlace", "L. Shift");
foreach (var (token, word) in new[] { ("hud_tameness", "Приручение"), ("hud_tamehungry", "Голоден"), ("piece_use", "Использовать"),
           ("inventory_pickup", "Подобрать"), ("inventory_slash", "Режущий"), ("item_quality", "Качество"), ("item_durability", "Прочность"),
           ("item_weight", "Вес") })
  Localization.instance.AddWord(token, word);

// The start menu, woken once its scene objects are in place.
var menuObject = new GameObject("FejdStartup");
// Kept inactive while its fields are filled, so its wake-up runs only at SetActive(true) below,
// with the menu objects already in place.
menuObject.SetActive(false);
var menu = menuObject.AddComponent<FejdStartup>();
menu.m_mainMenu = new GameObject("MainMenu");
new GameObject("MenuList").transform.SetParent(menu.m_mainMenu.transform);
menu.m_moddedText = new GameObject("ModdedText");
menu.m_moddedText.AddComponent<Text>();
menu.m_versionLabel = new GameObject("Version").AddComponent<TextMeshProUGUI>();
menu.m_crossplayServerToggle = new GameObject("Crossplay").AddComponent<Toggle>();
menu.m_crossplayServerToggle.isOn = true;
menuObject.SetActive(true);
menu.SetupGui();
menu.Update();

Console.WriteLine("== Start menu ==");
Console.WriteLine(menu.m_versionLabel.text);
Console.WriteLine(menu.m_moddedText.GetComponent<Text>().text);
Console.WriteLine("Crossplay: " + (menu.m_crossplayServerToggle.isOn ? "on" : "off"));
foreach (var link in new[] { "vkButton", "discordButton", "ytButton" }) {
  Utils.FindChild(menu.m_versionLabel.transform, link).GetComponentInChildren<Button>().onClick.Invoke();
  Console.WriteLine(link + " -> " + Application.lastOpenedURL);
}
var panel = Utils.FindChild(menu.m_mainMenu.transform, "AttentionPanel");
Console.WriteLine(panel == null ? "No attention panel" : "Attention: " + Utils.FindChild(panel, "HeaderText").GetComponent<Text>().text);

// The ZNetView goes on first, so NetObject's Awake finds it and its ZDO already exists when the
// fields below are set.
T Spawn<T>(string name) where T : Component {
  var go = new GameObject(name);
  go.AddComponent<ZNetView>();
  return go.AddComponent<T>();
}
var now = ZNet.instance.GetTime();

Console.WriteLine("\n== Hover texts ==");
var boar = Spawn<Character>("Boar");
boar.m_name = "Кабан";
var tameable = boar.gameObject.AddComponent<Tameable>();
// 600 of the 1800 s taming time left gives tameness 100 × (1 − 600/1800) = 66; with no feeding
// time stored the boar is also hungry.
tameable.m_nview.GetZDO().Set("TameTimeLeft", 600f);
Console.WriteLine(boar.GetHoverText());

var trap = Spawn<Trap>("piece_trap");
trap.m_name = "Ловушка";
// Triggered 20 s ago against a 60 s rearm cooldown: 100000 − 20 + 60 > 100000, so the trap is
// still cooling down.
trap.m_nview.GetZDO().Set("triggered", (float)ZNet.instance.GetTimeSeconds() - 20f);
Console.WriteLine(trap.GetHoverText());

var cart = Spawn<WearNTear>("Cart").gameObject;
cart.GetComponent<ZNetView>().GetZDO().Set("health", 640f);
cart.GetComponent<WearNTear>().m_health = 1000f;
var vagon = cart.AddComponent<Vagon>();
vagon.m_name = "Телега";
Console.WriteLine(vagon.GetHoverText());

var bush = Spawn<Pickable>("RaspberryBush");
bush.m_overrideName = "Малина";
bush.m_picked = true;
bush.m_respawnTimeMinutes = 300;
// Picked 15000 s ago with an 18000 s (300 min) respawn, so 3000 s remain.
bush.m_nview.GetZDO().Set("picked_time", now.AddSeconds(-15000).Ticks);
Console.WriteLine(bush.GetHoverText());

var plant = Spawn<Plant>("sapling_carrot");
plant.m_name = "Росток моркови";
plant.m_growTime = 4000f;
// Planted 2500 s ago of 4000 s growth: TimeSincePlanted gives 2500, leaving 1500.
plant.m_nview.GetZDO().Set("plantTime", now.AddSeconds(-2500).Ticks);
Console.WriteLine(plant.GetHoverText());

var drop = Spawn<ItemDrop>("SwordIron");
drop.m_itemData.m_shared.m_name = "Железный меч";
drop.m_itemData.m_quality = 3;
drop.m_itemData.m_stack = 2;
Console.WriteLine(drop.GetHoverText());

var bed = Spawn<Bed>("bed");
bed.m_nview.GetZDO().Set("ownerName", "Рагнар");
Console.WriteLine(bed.GetHoverText());

Console.WriteLine("\n== Tooltip ==");
var sword = drop.m_itemData;
sword.m_shared.m_description = "Острый железный меч";
sword.m_shared.m_itemType = ItemDrop.ItemData.ItemType.OneHandedWeapon;
sword.m_shared.m_maxQuality = 4;
sword.m_shared.m_useDurability = true;
// At quality 3 GetDamage adds the per-level slash twice: 55 + 6 × 2 = 67; GetMaxDurability(3) is
// likewise 100 + 50 × 2 = 200 against the current 100.
sword.m_shared.m_damages.m_slash = 55f;
sword.m_shared.m_damagesPerLevel.m_slash = 6f;
Console.WriteLine(ItemDrop.ItemData.GetTooltip(sword, 3, false, 0f));
