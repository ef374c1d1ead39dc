/*
 * After Humanoid.UpdateEquipment, every inventory item with an equip status effect has that
 * effect's level set. The level comes from the item's quality and the local player's skill in the
 * item's skill type.
 */
using BetterUI.GameClasses;
using HarmonyLib;

namespace BetterUI.GameClasses
{
    internal static class BetterHumanoid
    {
        [HarmonyPatch(typeof(Humanoid), nameof(Humanoid.UpdateEquipment))]
        public static class Humanoid_UpdateEquipment_Postfix
        {
            public static void Postfix(Player __instance)
            {
                if (__instance.IsPlayer())
                {
                    foreach (ItemDrop.ItemData itemData in __instance.GetInventory().GetAllItems())
                    {
                        if (itemData.m_shared.m_equipStatusEffect != null)
                        {
                            // The skill is read from the local player for every item, and each
                            // item's own quality is passed alongside it.
                            float skillLevel = Player.m_localPlayer.GetSkillLevel(itemData.m_shared.m_skillType);
                            itemData.m_shared.m_equipStatusEffect.SetLevel(itemData.m_quality, skillLevel);
                        }
                    }
                }
            }
        }
    }
}
