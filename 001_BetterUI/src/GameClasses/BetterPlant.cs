/*
 * A prefix on Plant.GetHoverText replaces the hover text of healthy plants that have a ZDO with
 * their name and remaining grow time, and skips the game method. Any other plant keeps the game's
 * text. Time left is GetGrowTime minus TimeSincePlanted, coloured as in BetterPickable, except
 * that the last quarter uses a lime hex colour.
 */
using BetterUI.Patches;
using HarmonyLib;

namespace BetterUI.GameClasses
{
    [HarmonyPatch]
    internal static class BetterPlant
    {
        public static bool PatchPlant(Plant plant, ref string hoverText)
        {
            // Plants that are not healthy, or that have no ZDO, fall through to the original
            // method.
            if (plant.m_status == Plant.Status.Healthy && plant.m_nview.GetZDO() != null)
            {
                double timeLeft = plant.GetGrowTime() - plant.TimeSincePlanted();
                hoverText = Localization.instance.Localize(plant.m_name) + FormatTimeString(plant.GetGrowTime(), timeLeft);
                // Returning false makes Harmony skip the game's GetHoverText, so the text set here
                // is what gets shown.
                return false;
            }
            return true; //run out dated harvest
        }
        public static string FormatTimeString(float growthTime, double timeRemaining)
        {
            // For example, 4000 s of growth with 1500 s left gives a = 0.375, which is yellow; the
            // 0.25/0.5/0.75 thresholds match BetterPickable.
            double a = timeRemaining / growthTime;

            string color = "red";
            if (a < 0)
            {
                color = "cyan";
            }
            else if (a < 0.25)
            {
                color = "#bfff00";
            }
            else if (a < 0.5)
            {
                color = "yellow";
            }
            else if (a < 0.75)
            {
                color = "orange";
            }
            // Once growth is done, the timer is replaced by the same pick hints used for ready
            // pickables.
            string response = timeRemaining > 0 ? $"\n<color={color}>{Helpers.TimeString(timeRemaining)}</color>" : $"\n{OnHoverText.useKey} Собрать\n{OnHoverText.useKeyAll} Собрать всё";
            return Localization.instance.Localize(response);
        }

        [HarmonyPatch(typeof(Plant), nameof(Plant.GetHoverText))]
        public static class Plant_GetHoverText_Prefix
        {
            private static bool Prefix(Plant __instance, ref string __result) => BetterPlant.PatchPlant(__instance, ref __result);
        }
    }
}
