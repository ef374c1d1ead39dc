/*
 * After SkillsDialog.Setup, the dialog is made active. SkillUI.UpdateDialog reworks it for the
 * given player only when Main.customSkillUI is on.
 */
using BetterUI.Patches;
using HarmonyLib;

namespace BetterUI.GameClasses
{
    [HarmonyPatch]
    public static class BetterSkillsDialog
    {
        [HarmonyPostfix]
        [HarmonyPatch(typeof(SkillsDialog), nameof(SkillsDialog.Setup))]
        private static void ChangeGUI(ref SkillsDialog __instance, ref Player player)
        {
            // Activation comes before the config check, so the dialog is shown even when the
            // custom UI is off.
            __instance.gameObject.SetActive(true);
            if (!Main.customSkillUI.Value)
                return;
            SkillUI.UpdateDialog(__instance, player);
        }
    }
}
