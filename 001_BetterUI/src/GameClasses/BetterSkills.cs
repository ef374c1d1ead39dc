/*
 * After each Skills.RaiseSkill call, the raised skill and the same factor are passed to
 * XPNotification.Show.
 */
using BetterUI.Patches;
using HarmonyLib;

namespace BetterUI.GameClasses
{
    [HarmonyPatch]
    public static class BetterSkills
    {
        [HarmonyPostfix]
        [HarmonyPatch(typeof(Skills), nameof(Skills.RaiseSkill))]
        private static void Notification(Skills __instance, Skills.SkillType skillType, float factor = 1.0f)
        {
            // Raises of SkillType.None are ignored and produce no notification.
            if (skillType == Skills.SkillType.None)
                return;
            XPNotification.Show(__instance.GetSkill(skillType), factor);
        }
    }
}
