/*
 * Declares a bar that inherits everything from CommonBar; its constructor adds nothing.
 */
using BepInEx.Configuration;
using TMPro;
using UnityEngine;

namespace BetterUI.Components {
    internal class HealthBar : CommonBar {
        public HealthBar() {

        }
    }
}
