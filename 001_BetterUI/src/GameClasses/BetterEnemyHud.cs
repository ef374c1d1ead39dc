/*
 * Drives the extra bars of Bar.cs on the enemy HUD. When the game builds a HUD for a character,
 * each bar of that character's kind is set up at its place in the list; after each HUD update the
 * same bars are updated, and the bars of a HUD that the game dropped let go of its text.
 */
using HarmonyLib;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TMPro;

namespace BetterUI.GameClasses
{
    [HarmonyPatch]
    public static class BetterEnemyHud
    {
        public static ConditionalWeakTable<EnemyHud.HudData, TextMeshProUGUI> _BossShieldTextCache = new();
        public static ConditionalWeakTable<EnemyHud.HudData, TextMeshProUGUI> _PlayerEitrTextCache = new();
        public static ConditionalWeakTable<EnemyHud.HudData, TextMeshProUGUI> _PlayerStaminaTextCache = new();
        public static ConditionalWeakTable<EnemyHud.HudData, TextMeshProUGUI> _NPCGrowupTextCache = new();
        public static ConditionalWeakTable<EnemyHud.HudData, TextMeshProUGUI> _NPCProcreationTextCache = new();
        public static ConditionalWeakTable<EnemyHud.HudData, TextMeshProUGUI> _NPCShieldTextCache = new();
        public static ConditionalWeakTable<EnemyHud.HudData, TextMeshProUGUI> _NPCStaminaTextCache = new();
        public static ConditionalWeakTable<EnemyHud.HudData, TextMeshProUGUI> _NPCTameTextCache = new();

        // Made on first use, once Main has bound the config that their constructors read.
        private static List<Bar> localPlayerBars, playerBars, bossBars, npcBars;

        private static List<Bar> GetBars(Character character)
        {
            if (character == Player.m_localPlayer)
                return localPlayerBars ??= new List<Bar> { new LocalPlayerStaminaBar(), new LocalPlayerEitrBar() };
            if (character.IsPlayer())
                return playerBars ??= new List<Bar> { new PlayerStaminaBar(), new PlayerEitrBar() };
            if (character.IsBoss())
                return bossBars ??= new List<Bar> { new BossShieldBar() };
            return npcBars ??= new List<Bar> { new NpcTameBar(), new NpcStaminaBar(), new NpcShieldBar(), new NpcGrowUpBar(), new NpcProcreationBar() };
        }

        [HarmonyPatch(typeof(EnemyHud), nameof(EnemyHud.ShowHud))]
        public static class EnemyHud_ShowHud_Patch
        {
            // ShowHud returns at once for a character that already has a HUD.
            public static void Prefix(EnemyHud __instance, Character c, out bool __state)
            {
                __state = __instance.m_huds.ContainsKey(c);
            }

            public static void Postfix(EnemyHud __instance, Character c, bool __state)
            {
                if (__state || !__instance.m_huds.TryGetValue(c, out EnemyHud.HudData hudData))
                    return;
                List<Bar> bars = GetBars(c);
                for (int i = 0; i < bars.Count; i++)
                    bars[i].Setup(i, hudData);
            }
        }

        [HarmonyPatch(typeof(EnemyHud), nameof(EnemyHud.UpdateHuds))]
        public static class EnemyHud_UpdateHuds_Patch
        {
            public static void Prefix(EnemyHud __instance, out List<EnemyHud.HudData> __state)
            {
                __state = __instance.m_huds.Values.ToList();
            }

            public static void Postfix(EnemyHud __instance, List<EnemyHud.HudData> __state)
            {
                foreach (EnemyHud.HudData hudData in __state)
                {
                    List<Bar> bars = GetBars(hudData.m_character);
                    bool dropped = !__instance.m_huds.ContainsValue(hudData);
                    for (int i = 0; i < bars.Count; i++)
                    {
                        if (dropped)
                            bars[i].Destroy(hudData);
                        else
                            bars[i].Update(i, hudData);
                    }
                }
            }
        }
    }
}
