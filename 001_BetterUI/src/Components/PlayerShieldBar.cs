/*
 * Sets up the player's shield bar, a gray bar with 12-point text named "playerShield". Its
 * visibility settings and per-HUD text cache come from the caller.
 */
using BepInEx.Configuration;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;

namespace BetterUI.Components {
    internal class PlayerShieldBar : ConfigurableBar {
        public PlayerShieldBar(ref ConfigEntry<bool> showConfig, ref ConfigEntry<bool> hideWhenFull, ref ConditionalWeakTable<EnemyHud.HudData, TextMeshProUGUI> textCache) : base() {
            this.name = "playerShield";
            this.color = Color.gray;
            this.fontSize = 12;

            this.showConfig = showConfig;
            this.hideWhenFullConfig = hideWhenFull;
            // The cache is a ConditionalWeakTable keyed by HUD data, so an entry goes away once
            // its HUD data is collected.
            this.textCache = textCache;
        }
    }
}
