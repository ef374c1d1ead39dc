/*
 * A postfix on InventoryGrid.UpdateGui decorates each occupied slot after the game has drawn the
 * grid. It enlarges the icon, tints it by durability and draws quality stars, each behind its own
 * switch in Main.
 */
using BetterUI.Patches;
using HarmonyLib;
using Jotunn.Managers;
using Jotunn.Utils;
using System.Linq;
using UnityEngine;

namespace BetterUI.GameClasses
{
    [HarmonyPatch]
    public static class BetterInventoryGrid
    {
        [HarmonyPostfix]
        [HarmonyPatch(typeof(InventoryGrid), nameof(InventoryGrid.UpdateGui))]
        private static void PatchInventory(ref InventoryGrid __instance, ref Player player, ItemDrop.ItemData dragItem)
        {
            // When both marks are off the method returns before any icon is touched, so the icon
            // scale setting then has no effect either.
            if (!Main.showDurabilityColor.Value && !Main.showItemStars.Value) return;
            foreach (ItemDrop.ItemData itemData in __instance.m_inventory.GetAllItems())
            {
                InventoryGrid.Element element = __instance.GetElement(itemData.m_gridPos.x, itemData.m_gridPos.y, __instance.m_inventory.GetWidth());
                // Scales only while the icon is still exactly at one, so repeated UpdateGui calls
                // do not compound the factor. The 0.1 floor stops a zero or negative setting from
                // collapsing or mirroring the icon.
                if (element.m_icon.transform.localScale == Vector3.one) element.m_icon.transform.localScale *= Mathf.Max(Main.iconScaleSize.Value, 0.1f);

                // Items at zero durability get no colour update.
                if (itemData.m_shared.m_useDurability && itemData.m_durability > 0.0f && Main.showDurabilityColor.Value)
                    DurabilityBar.UpdateColor(element, itemData.GetDurabilityPercentage());
                if (itemData.m_shared.m_maxQuality > 1 && Main.showItemStars.Value)
                    Stars.Draw(element, itemData.m_quality);
            }
        }
    }
}
