/*
 * Builds an item's tooltip from its shared data: description, quality, durability, weight and
 * value, then one stat line picked by item type, then food values, set progress and a cookable
 * note, each number wrapped in a colour tag. The $ labels stay in the text and the whole of it is
 * localized once at the end.
 */
using System.Text;
using BetterUI.GameClasses;

namespace BetterUI.Patches;

internal static class BetterTooltip {
  public static string Create(ItemDrop.ItemData item, int qualityLevel, bool crafting) {
    var shared = item.m_shared;
    var text = new StringBuilder(256);
    text.AppendLine(shared.m_description);
    text.AppendLine();

    // Only items that can be upgraded show quality, such as 3/4.
    if (shared.m_maxQuality > 1)
      text.AppendLine($"$item_quality: <color=orange>{qualityLevel}/{shared.m_maxQuality}</color>");
    if (shared.m_useDurability) {
      // With 100 base and 50 per level, quality 3 gives 200; crafting shows only that maximum,
      // otherwise current over maximum, e.g. 100/200.
      var maxDurability = item.GetMaxDurability(qualityLevel).ToInt();
      text.AppendLine(crafting
        ? $"$item_durability: <color=orange>{maxDurability}</color>"
        : $"$item_durability: <color=orange>{item.m_durability.ToInt()}/{maxDurability}</color>");
    }
    text.AppendLine($"$item_weight: <color=orange>{item.GetWeight().Round()}</color>");
    if (shared.m_value > 0)
      text.AppendLine($"$item_value: <color=orange>{shared.m_value}</color>");

    // Other types get no stat line; weapons, bows and torches list damage at the given quality,
    // armour pieces their armour, shields their block power.
    switch (shared.m_itemType) {
      case ItemDrop.ItemData.ItemType.OneHandedWeapon:
      case ItemDrop.ItemData.ItemType.TwoHandedWeapon:
      case ItemDrop.ItemData.ItemType.TwoHandedWeaponLeft:
      case ItemDrop.ItemData.ItemType.Bow:
      case ItemDrop.ItemData.ItemType.Torch:
        text.Append(BetterCharacter.GetDamageTypesTooltip(item.GetDamage(qualityLevel), 1f));
        break;
      case ItemDrop.ItemData.ItemType.Helmet:
      case ItemDrop.ItemData.ItemType.Chest:
      case ItemDrop.ItemData.ItemType.Legs:
      case ItemDrop.ItemData.ItemType.Shoulder:
        text.AppendLine($"$item_armor: <color=orange>{item.GetArmor(qualityLevel).Round()}</color>");
        break;
      case ItemDrop.ItemData.ItemType.Shield:
        text.AppendLine($"$item_blockpower: <color=orange>{item.GetBlockPower(qualityLevel).Round()}</color>");
        break;
    }

    if (item.IsFood()) {
      text.AppendLine($"$item_food_health: <color=#ff8080ff>{shared.m_food.Round()}</color>");
      text.AppendLine($"$item_food_stamina: <color=#ffff80ff>{shared.m_foodStamina.Round()}</color>");
      if (shared.m_foodEitr > 0f)
        text.AppendLine($"$item_food_eitr: <color=#9090ffff>{shared.m_foodEitr.Round()}</color>");
      text.AppendLine($"$item_food_duration: <color=orange>{shared.m_foodBurnTime.TimeString()}</color>");
      text.AppendLine($"$item_food_regen: <color=orange>{shared.m_foodRegen.Round()} хп/тик</color>");
    }

    if (item.IsSetItem()) {
      // Counts the local player's worn pieces of this item's set, so two of a three-piece set show
      // (2/3).
      var equipped = Player.m_localPlayer.GetEquippedSetPieces(shared.m_setName).Count;
      text.AppendLine($"Комплект: <color=orange>{Helpers.GetSetDisplayName(item)}</color> ({equipped}/{shared.m_setSize})");
    }

    if (item.IsCookable())
      text.AppendLine("<color=yellow>Можно приготовить</color>");

    return text.ToString().Localize();
  }
}
