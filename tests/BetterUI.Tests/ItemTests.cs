/*
 * Checks the item tooltips the mod writes, the tooltip window that sizes itself to its text, and
 * the marks it puts on inventory slots. Sword gives one fixed item for the tooltip and grid tests:
 * quality 3 of 4, 150 durability, and slash damage of 55 plus 6 per level. Tooltip builds the
 * tooltip object tree by hand, and Grid places the sword in an inventory cell at column 2, row 1.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace BetterUI.Tests;

public class ItemTests : HostTest {
  private static ItemDrop.ItemData Sword() {
    var sword = new ItemDrop.ItemData { m_quality = 3, m_durability = 150f };
    sword.m_shared.m_description = "Острый меч";
    sword.m_shared.m_itemType = ItemDrop.ItemData.ItemType.OneHandedWeapon;
    sword.m_shared.m_maxQuality = 4;
    sword.m_shared.m_useDurability = true;
    sword.m_shared.m_damages.m_slash = 55f;
    sword.m_shared.m_damagesPerLevel.m_slash = 6f;
    return sword;
  }

  [Fact]
  public void TooltipShowsQualityDurabilityAndDamageAtThatQuality() {
    // At quality 3 the slash is 55 + 6 × 2 = 67.0, and the maximum durability is 200.
    var tooltip = ItemDrop.ItemData.GetTooltip(Sword(), 3, false, 0f);
    Assert.StartsWith("Острый меч\n", tooltip);
    Assert.Contains("$item_quality: <color=orange>3/4</color>", tooltip);
    Assert.Contains("$item_durability: <color=orange>150/200</color>", tooltip);
    Assert.Contains("$inventory_slash: <color=lightblue>67.0</color>", tooltip);
  }

  [Fact]
  public void CraftingTooltipShowsOnlyMaxDurability() {
    // The crafting view shows only the maximum durability, which at quality 4 is 250, 50 more than
    // at quality 3.
    Assert.Contains("$item_durability: <color=orange>250</color>", ItemDrop.ItemData.GetTooltip(Sword(), 4, true, 0f));
  }

  [Fact]
  public void FoodTooltipShowsFoodValuesAndCooking() {
    var meat = new ItemDrop.ItemData();
    meat.m_shared.m_name = "$item_meat";
    meat.m_shared.m_itemType = ItemDrop.ItemData.ItemType.Consumable;
    meat.m_shared.m_food = 30f;
    meat.m_shared.m_foodBurnTime = 1200f;
    var from = new GameObject("meat").AddComponent<ItemDrop>();
    from.m_itemData = meat;
    // Registering a conversion from this meat is what adds the cooking line. The list is global,
    // so the finally block empties it for later tests.
    Valharvest.Main.itemConversions.Add(new Valharvest.ItemConversion { m_from = from });
    try {
      var tooltip = ItemDrop.ItemData.GetTooltip(meat, 1, false, 0f);
      Assert.Contains("$item_food_health: <color=#ff8080ff>30.0</color>", tooltip);
      // 1200 seconds of burn time are written as 20м 00с.
      Assert.Contains("$item_food_duration: <color=orange>20м 00с</color>", tooltip);
      Assert.Contains("Можно приготовить", tooltip);
      Assert.DoesNotContain("$item_quality", tooltip);
    } finally {
      Valharvest.Main.itemConversions.Clear();
    }
  }

  [Fact]
  public void SetItemTooltipCountsPiecesTheLocalPlayerWears() {
    var player = LocalPlayer();
    var pieces = Enumerable.Range(0, 3).Select(_ => new ItemDrop.ItemData()).ToList();
    pieces.ForEach(piece => { piece.m_shared.m_setName = "troll leather"; piece.m_shared.m_setSize = 3; });
    // Two of the three set pieces are worn, which gives 2/3, and the set name is shown
    // title-cased.
    pieces[0].m_equipped = pieces[1].m_equipped = true;
    player.GetInventory().m_inventory.AddRange(pieces);
    Assert.Contains("Комплект: <color=orange>Troll Leather</color> (2/3)", ItemDrop.ItemData.GetTooltip(pieces[2], 1, false, 0f));
  }

  private static UITooltip Tooltip(string text) {
    UITooltip.m_tooltip = new GameObject("Tooltip");
    // Each part gets a Text component. Bkg comes first, so it is the child 0 that the tests below
    // read.
    foreach (var name in new[] { "Bkg", "Text", "Topic" }) {
      var child = new GameObject(name);
      child.AddComponent<UnityEngine.UI.Text>();
      child.transform.SetParent(UITooltip.m_tooltip.transform);
    }
    var tooltip = new GameObject("Item").AddComponent<UITooltip>();
    tooltip.m_topic = "Меч";
    tooltip.m_text = text;
    return tooltip;
  }

  [Fact]
  public void TooltipWindowFitsItsLongestLine() {
    Tooltip("short\nlonger line").UpdateTextElements();
    // The text width follows the longer of the two lines, not the first one, and the background is
    // wider than both text and topic.
    Assert.Equal(66f, ((RectTransform)Utils.FindChild(UITooltip.m_tooltip.transform, "Text")).sizeDelta.x);
    Assert.Equal(45f, ((RectTransform)Utils.FindChild(UITooltip.m_tooltip.transform, "Topic")).sizeDelta.x);
    Assert.Equal(91f, ((RectTransform)UITooltip.m_tooltip.transform.GetChild(0)).sizeDelta.x);
  }

  [Fact]
  public void TooltipOfMoreThanFiftyLinesIsReplaced() {
    // Fifty-one lines are one more than the fifty lines that a tooltip may hold before it is
    // replaced.
    var tooltip = Tooltip(string.Join("\n", Enumerable.Repeat("x", 51)));
    tooltip.UpdateTextElements();
    Assert.Equal("Текст не поместился (см описание в меню для крафта)", Utils.FindChild(UITooltip.m_tooltip.transform, "Text").GetComponent<UnityEngine.UI.Text>().text);
  }

  private static (InventoryGrid grid, ItemDrop.ItemData item) Grid(float durability) {
    var grid = new GameObject("Grid").AddComponent<InventoryGrid>();
    grid.m_inventory = new Inventory();
    var item = Sword();
    item.m_durability = durability;
    item.m_gridPos = new Vector2i(2, 1);
    grid.m_inventory.m_inventory.Add(item);
    return (grid, item);
  }

  [Fact]
  public void InventorySlotGetsScaledIconDurabilityColourAndStars() {
    Main.iconScaleSize.Value = 1.5f;
    var (grid, _) = Grid(100f);
    grid.UpdateGui(null, null);
    grid.UpdateGui(null, null);

    var slot = grid.GetElement(2, 1, 8);
    Assert.Equal(new Vector3(1.5f, 1.5f, 1.5f), slot.m_icon.transform.localScale);
    // At quality 3, 100 of the 200 maximum is half durability, which shows as a yellow bar.
    Assert.Equal(Color.yellow, slot.m_durability.m_bar.GetComponent<UnityEngine.UI.Image>().color);
    Assert.Equal("★★★", slot.m_quality.text);
  }

  [Fact]
  public void InventoryColoursWholeItemGreenAndLeavesBrokenOne() {
    var (grid, item) = Grid(200f);
    grid.UpdateGui(null, null);
    var bar = grid.GetElement(2, 1, 8).m_durability.m_bar.GetComponent<UnityEngine.UI.Image>();
    Assert.Equal(Color.green, bar.color);

    item.m_durability = 0f;
    // At zero durability the bar keeps the green it got at full durability.
    grid.UpdateGui(null, null);
    Assert.Equal(Color.green, bar.color);
  }

  [Fact]
  public void InventoryWithBothMarksOffLeavesSlotsAlone() {
    Main.showDurabilityColor.Value = false;
    Main.showItemStars.Value = false;
    Main.iconScaleSize.Value = 1.5f;
    var (grid, _) = Grid(125f);
    grid.UpdateGui(null, null);
    var slot = grid.GetElement(2, 1, 8);
    // With both marks off, the 1.5 icon scale is not applied and the quality stays a plain number.
    Assert.Equal(Vector3.one, slot.m_icon.transform.localScale);
    Assert.Equal("3", slot.m_quality.text);
  }
}
