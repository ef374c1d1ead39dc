/*
 * Two prefixes replace the game's item text. The hover text of a dropped item is rebuilt from its
 * name, quality stars and stack size. Every ItemData tooltip is delegated to BetterTooltip.Create.
 * Both prefixes return false, so the original methods never run.
 */
using BetterUI.Patches;
using HarmonyLib;
using System;

namespace BetterUI.GameClasses
{
    public static class BetterItemDrop
    {
        [HarmonyPatch(typeof(ItemDrop), nameof(ItemDrop.GetHoverText))]
        public static class ItemDrop_GetHoverText_Prefix
        {
            public static bool Prefix(ref ItemDrop __instance, ref string __result)
            {
                string text = __instance.m_itemData.m_shared.m_name;
                // Quality 1 shows no stars and a single item shows no count. For example, quality
                // 3 with a stack of 5 yields the name, the stars in parentheses, then x5.
                if (__instance.m_itemData.m_quality > 1) text += " (<color=yellow>" + Stars.HoverText(__instance.m_itemData.m_quality) + "</color>) ";
                if (__instance.m_itemData.m_stack > 1) text += " x" + __instance.m_itemData.m_stack.ToString();
                // The whole string, the shared name included, goes through Localize, so all its $
                // tokens are resolved in one pass.
                __result = Localization.instance.Localize(text + "\n[<color=yellow><b>$KEY_Use</b></color>] $inventory_pickup");
                return false;
            }
        }

        /// <summary>
        /// The Type array selects the four-parameter GetTooltip overload. The prefix matches the
        /// float parameter by type but does not take it.
        /// </summary>
        [HarmonyPatch(typeof(ItemDrop.ItemData), nameof(ItemDrop.ItemData.GetTooltip), new Type[]
        {
            typeof(ItemDrop.ItemData),
            typeof(int),
            typeof(bool),
            typeof(float)
        })]
        public static class ItemDropItemData_GetTooltip_Prefix
        {
            public static bool Prefix(ItemDrop.ItemData item, int qualityLevel, bool crafting, ref string __result)
            {
                __result = BetterTooltip.Create(item, qualityLevel, crafting);
                return false;
            }
        }
    }
}
