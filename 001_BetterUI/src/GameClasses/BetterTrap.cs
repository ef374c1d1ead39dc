/*
 * Replaces a trap's hover text with its name, its armed state, the remaining rearm time while it
 * cools down, and a rearm prompt when it is neither armed nor cooling down.
 */
using HarmonyLib;

using Jotunn.Managers;
using UnityEngine;

namespace BetterUI.GameClasses {
    public static class BetterTrap {
        [HarmonyPatch(typeof(Trap), "GetHoverText")]
        public static class Trap_GetHoverText_Prefix {
            /// <summary>
            /// Returning false makes Harmony skip the original GetHoverText, so only this text is
            /// shown.
            /// </summary>
            public static bool Prefix(Trap __instance, ref string __result) {
                __result = PatchTrap(__instance);
                return false;
            }
        }
        public static string PatchTrap(Trap trap) {

            string text = "";
            if (!trap.m_nview.IsValid()) {
                return text;
            }

            text += trap.m_name;

            if (trap.IsArmed()) {
                text += " ($piece_trap_armed)";
            }

            if(trap.IsCoolingDown()) {
                text += "\nПерезарядка: <color=lightblue>" + Helpers.TimeString(trap.GetRearmTime()) + "</color>";
            }

            if (!trap.IsCoolingDown() && !trap.IsArmed()) {
                text += "\n" + OnHoverText.useKey + " Перезарядить";
            }

            return Localization.instance.Localize(text);
        }

        /// <summary>
        /// Seconds until rearm are the cooldown plus the server time stored under "triggered",
        /// minus the current time. For example, 60 + 1000 − 1030 = 30.
        /// </summary>
        public static float GetRearmTime(this Trap trap) {
            return trap.m_rearmCooldown + trap.m_nview.GetZDO().GetFloat("triggered", 0f) - (float)ZNet.instance.GetTimeSeconds();
        }
    }
}
