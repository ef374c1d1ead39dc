/*
 * After Bed.GetHoverText, the bed's hover text is rebuilt by OnHoverText.PatchBed.
 */
using HarmonyLib;

namespace BetterUI.GameClasses
{
    public static class BetterBed
    {
        [HarmonyPatch(typeof(Bed), nameof(Bed.GetHoverText))]
        public static class Bed_GetHoverText_Postfix
        {
            public static void Postfix(Bed __instance, ref string __result)
            {
                __result = OnHoverText.PatchBed(__instance, ref __result);
            }
        }
    }
}
