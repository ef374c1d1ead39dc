/*
 * Overwrites a cart's hover text after the game builds it, showing current and maximum health, the
 * character it is attached to if any, and the use prompt.
 */
using HarmonyLib;
using System;
using UnityEngine;

namespace BetterUI.GameClasses {
    internal static class BetterVagon {
        [HarmonyPatch(typeof(Vagon), "GetHoverText")]
        public static class Vagon_GetHoverText_Postfix {
            public static void Postfix(Vagon __instance, ref string __result) {
                __result = PatchVagon(__instance);
            }
        }

        public static string PatchVagon(Vagon vagon) {
            var str = "";

            WearNTear wearNTear = vagon.GetComponent<WearNTear>();

            // Convert.ToInt32 rounds to the nearest integer, with halves going to even. For
            // example, 412.5 becomes 412 and is shown as "name (412/1000)" when the WearNTear
            // maximum is 1000.
            int health = Convert.ToInt32(vagon.GetComponent<ZNetView>().GetZDO().GetFloat("health", 0f));
            str += string.Format("{0} ({1}/{2})\n", vagon.m_name, health, wearNTear.m_health);

            Character attachedCharacter = vagon.GetAttachedCharacter();
            if (attachedCharacter is not null) {
                str = str + "Прикреплена к: <color=orange>" + attachedCharacter.GetHoverName() + "</color>\n";
            }

            str += OnHoverText.useKey + " $piece_use\n";

            return Helpers.Localize(str);
        }

        /// <summary>
        /// The (bool)cart cast uses Unity's check that the object still exists. The character is
        /// taken from the body that the attach joint is connected to.
        /// </summary>
        private static Character GetAttachedCharacter(this Vagon cart) {
            if ((bool)cart && cart.IsAttached()) {
                return cart.m_attachJoin.connectedBody.gameObject.GetComponent<Character>();
            }
            return null;
        }
    }
}
