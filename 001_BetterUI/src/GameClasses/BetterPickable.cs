/*
 * A postfix on Pickable.GetHoverText rewrites the hover text of pickables whose object name
 * contains one of five plant words. While such a pickable is picked, it shows the time left until
 * respawn, coloured by the fraction remaining. Otherwise, and for every other pickable, it shows
 * the name with the pick and pick-all hints. Elapsed time is the ZNet time minus the picked_time
 * stored on the object's ZDO.
 */
using BetterUI.Patches;
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BetterUI.GameClasses
{
    [HarmonyPatch]
    internal static class BetterPickable
    {
        [HarmonyPostfix]
        [HarmonyPatch(typeof(Pickable), nameof(Pickable.GetHoverText))]
        public static void GetHoverText(Pickable __instance, ref string __result)
        {
            PatchPickable(__instance, ref __result);
        }
        public static void PatchPickable(Pickable pickable, ref string hoverText)
        {
            // Without a ZDO there is no stored pick time, so the game's own hover text is kept.
            if(pickable.m_nview.GetZDO() == null) {
                return;
            }
            string cols = "";
            // Same word list as IsPlant, tested inline. Matching ignores case and looks for
            // substrings, so any name containing "bush" qualifies.
            if (pickable.name.ToLower().Contains("bush") || pickable.name.ToLower().Contains("dandelion") ||
                pickable.name.ToLower().Contains("mushroom") || pickable.name.ToLower().Contains("thistle") ||
                pickable.name.ToLower().Contains("carrot"))
            {
                if (pickable.m_picked)
                {
                    // Minutes are turned into seconds to compare with TotalSeconds; for example,
                    // 300 minutes becomes 18000 s.
                    float growTime = pickable.m_respawnTimeMinutes * 60;
                    // picked_time is read as DateTime ticks, defaulting to 0. A missing value
                    // means a huge elapsed span, a negative time left, and so the pick hints.
                    DateTime dateTime = new(pickable.m_nview.GetZDO().GetLong("picked_time", 0L));
                    TimeSpan currentTimeDifference = ZNet.instance.GetTime() - dateTime;
                    double timeLeft = growTime - currentTimeDifference.TotalSeconds;
                    cols = FormatTimeString(growTime, timeLeft);
                    hoverText = Localization.instance.Localize(pickable.GetHoverName() + cols);
                    return;
                }
            }
            // Reached for unpicked plants and for every pickable outside the word list.
            cols += $"\n{OnHoverText.useKey} Собрать\n{OnHoverText.useKeyAll} Собрать всё";
            hoverText = Localization.instance.Localize(pickable.GetHoverName() + cols);
        }
        public static bool IsPlant(this Pickable pickable)
        {
            return new List<string>
            {
                "bush",
                "dandelion",
                "mushroom",
                "thistle",
                "carrot"
            }.Any(e => pickable.name.ToLower().Contains(e));
        }
        /// <summary>
        /// a is the fraction of growth time still to wait. At 0.75 or more it is red, then orange,
        /// yellow and green down to 0, and cyan below 0. For example, 18000 s of growth with 3000 s
        /// left gives a ≈ 0.17, which is green. Once timeRemaining is 0 or less, the colour is
        /// dropped and the pick hints are returned instead.
        /// </summary>
        public static string FormatTimeString(float growthTime, double timeRemaining)
        {
            double a = timeRemaining / growthTime;

            string color = "red";
            if (a < 0)
            {
                color = "cyan";
            }
            else if (a < 0.25)
            {
                color = "green";
            }
            else if (a < 0.5)
            {
                color = "yellow";
            }
            else if (a < 0.75)
            {
                color = "orange";
            }
            string response = timeRemaining > 0 ? $"\n<color={color}>{Helpers.TimeString(timeRemaining)}</color>" : $"\n{OnHoverText.useKey} Собрать\n{OnHoverText.useKeyAll} Собрать всё";
            return Localization.instance.Localize(response);
        }
    }
}
