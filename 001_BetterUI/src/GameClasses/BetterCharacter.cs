/*
 * Replaces the game's hover text for characters with a richer tooltip that has Russian labels. A
 * Harmony prefix skips the original GetHoverText and returns the string from PatchCharacter.
 * PatchCharacter hands off to an RRRNpcs Friendly component, the summon text or the boss text when
 * those apply. Otherwise it builds lines for taming, lifetime, breeding, growth, follow target,
 * food, damage, saddle and milking. GetDamageTooltip averages damage over a humanoid's items, and
 * GetDamageTypesTooltip formats the result; text holding $ tokens is localized before it is
 * returned.
 */
using HarmonyLib;
using System;
using System.Text;
using UnityEngine;

using Jotunn.Managers;


namespace BetterUI.GameClasses {
    internal static class BetterCharacter {
        /// <summary>
        /// Key hints are fixed rich-text literals in bold yellow and are not read from any binding;
        /// they prefix the action lines below.
        /// </summary>
        public static readonly string useKey = "[<color=yellow><b>E</b></color>]";
        public static readonly string useKeyAll = "[<color=yellow><b>L. Shift + E</b></color>]";
        public static readonly string milkKey = "[<b><color=yellow>L. Сtrl + E</color></b>]";
        public static readonly string commandKey = "[<b><color=yellow>T</color></b>]";


        [HarmonyPatch(typeof(Character), "GetHoverText")]
        public static class Character_GetHoverText_Prefix {
            /// <summary>
            /// Returning false makes Harmony skip the original GetHoverText, so the __result set
            /// here is all the game shows.
            /// </summary>
            public static bool Prefix(Character __instance, ref string __result) {
                __result = PatchCharacter(__instance);
                return false;
            }
        }

        public static string PatchCharacter(Character character) {
            // An invalid network view yields empty text, and this check comes before every ZDO
            // read below.
            if (!character.m_nview.IsValid()) {
                return "";
            }

            // Order of precedence: a Friendly component wins, then summons, then any object whose
            // name contains "_Friendly", which gets the shorter boss text. Everything else falls
            // through to the generic builder.
            RRRNpcs.Friendly friendly = character.gameObject.GetComponent<RRRNpcs.Friendly>();
            if (friendly is not null) {
                return friendly.GetHoverText();
            }

            if(Helpers.IsSummon(character)) {
                return GetSummonHoverText(character);
            } else if (character.name.Contains("_Friendly")) {
                return GetBossHoverText(character);
            }


            // The name starts the first line with no break, so the passive or neutral suffix and
            // the status in parentheses join it on that line.
            StringBuilder stringBuilder = new StringBuilder(256);
            stringBuilder.Append(Helpers.Localize(character.m_name));

            Tameable tameable = character.GetComponent<Tameable>();
            MonsterAI monsterAI = character.GetComponent<MonsterAI>();
            CharacterTimedDestruction timedDestruction = character.GetComponent<CharacterTimedDestruction>();
            Procreation procreation = character.gameObject.GetComponent<Procreation>();
            Growup growup = character.GetComponent<Growup>();

            Humanoid humanoid = character.GetComponent<Humanoid>();


            if (tameable != null) {
                if (character.IsTamed()) {
                    // The "passive" ZDO flag, which defaults to false, picks the Passive label;
                    // otherwise the label is Neutral.
                    if (character.m_nview.GetZDO().GetBool("passive", false)) {
                        stringBuilder.Append(" (Пассивный)");
                    }
                    else {
                        stringBuilder.Append(" (Нейтральный)");
                    }
                    stringBuilder.AppendLine(" (" + Helpers.Localize(tameable.GetStatusString()) + ")");
                    
                }
                else {
                    // Taming progress is 1 minus the clamped share of time remaining. For example,
                    // a taming time of 1800 s with 1350 s left gives 1 − 0.75 = 0.25, shown as
                    // 25.0%. A remaining time at or above the taming time clamps to 1, which gives
                    // 0 and the wild line.
                    float ratio = 1f - Mathf.Clamp01(tameable.GetRemainingTime() / tameable.m_tamingTime);

                    if(ratio <= 0f) {
                        stringBuilder.AppendLine(" ( $hud_wild, " + tameable.GetStatusString() + " )");
                    } else {
                        stringBuilder.AppendLine(string.Format("<color=green>$hud_tameness</color>: {0:0.0}% ({1})", ratio * 100f, Helpers.TimeString(tameable.GetRemainingTime())));
                        stringBuilder.AppendLine("<color=orange>" + tameable.GetStatusString() + "</color>");
                    }
                    
                }  
            }

            if (timedDestruction != null) {
                // Spawn time is stored as DateTime ticks under "spawn_time". Lifetime left is the
                // maximum timeout minus the seconds since spawn, for example 300 − 120 = 180.
                DateTime now = ZNet.instance.GetTime();
                DateTime spawnTime = new DateTime(character.m_nview.GetZDO().GetLong("spawn_time", 0));
                var playTime = now - spawnTime;

                var remainingTime = timedDestruction.m_timeoutMax - (int)playTime.TotalSeconds;
                stringBuilder.AppendLine("Время жизни: <color=orange>" + Helpers.TimeString(remainingTime) + "</color>");
            }
                

            // Breeding lines appear only for tamed, breedable creatures that are not timed to
            // vanish.
            if (character.IsTamed() && tameable != null && procreation != null && timedDestruction == null) {
                // The love counter shows only when the creature can breed now and has at least one
                // love point.
                if (procreation.ReadyForProcreation() && character.m_nview.GetZDO().GetInt("lovePoints", 0) > 0) {
                    stringBuilder.AppendLine(string.Format("Любовь: <color=orange>{0} / {1}</color>", character.m_nview.GetZDO().GetInt("lovePoints", 0), procreation.m_requiredLovePoints));
                }

                stringBuilder.AppendLine(string.Format("Макс особей: <color=orange>{0}</color>", procreation.m_maxCreatures));

                if(procreation.IsPregnant()) {
                    stringBuilder.AppendLine("Беременность: <color=orange>" + Helpers.TimeString(Helpers.GetPregnancyRemainingTime(character)) + "</color>");
                }
            }

            if (growup != null) {
                float remainingTime = Helpers.GetGrowUpRemainingTime(growup);
                stringBuilder.AppendLine("Повзрослеет через: <color=orange>" + Helpers.TimeString(remainingTime) + "</color>");
            }

            if (monsterAI != null) {
                // The follow target's Player component supplies the name that is shown.
                var followTarget = monsterAI.GetFollowTarget();

                if (followTarget != null) {
                    var name = followTarget.GetComponent<Player>().GetPlayerName();
                    stringBuilder.AppendLine("Следует за: <color=orange>" + name + "</color>");
                }
            }

            if (tameable != null && character.IsTamed()) {
                // A hungry creature shows 0 of 100 without reading the feeding time.
                if (tameable.IsHungry()) {
                    stringBuilder.AppendLine("Еда: <color=orange>0 / 100</color>");

                } else {
                    // Food left is the unexpired share of the fed duration, truncated to an
                    // integer. For example, a feeding 150 s ago with a 600 s duration gives (1 −
                    // 0.25) × 100 = 75.
                    DateTime ateTime = new DateTime(tameable.m_nview.GetZDO().GetLong("TameLastFeeding", 0));
                    float seconds = (float)(ZNet.instance.GetTime() - ateTime).TotalSeconds;
                    float foodPercents = (int)((1f - seconds / tameable.m_fedDuration) * 100f);
                    stringBuilder.AppendLine(string.Format("Еда: <color=orange>{0} / 100</color>", foodPercents));
                }

                // The average damage of the creature's items is added for every tamed creature,
                // before the saddle checks.
                stringBuilder.AppendLine(GetDamageTooltip(humanoid));

                if (tameable.HaveSaddle()) {
                    // While the creature is ridden, the whole tooltip is dropped and an empty
                    // string is returned, which discards the lines built so far.
                    if (tameable.HaveRider()) {
                        return "";
                    }

                    Sadle saddle = tameable.m_saddle;

                    // The stamina regeneration shown depends on hunger: it is either the saddle's
                    // hungry rate or its normal rate.
                    if(tameable.IsHungry()) {
                        stringBuilder.AppendLine(string.Format("Выносливость: <color=yellow>{0}/сек</color>", saddle.m_staminaRegenHungry));
                    } else {
                        stringBuilder.AppendLine(string.Format("Выносливость: <color=yellow>{0}/сек</color>", saddle.m_staminaRegen));
                    }

                    stringBuilder.AppendLine(useKey + " Сесть");
                    

                } else {
                    // Without a saddle, the prompts are pet and rename instead of mount.
                    stringBuilder.AppendLine(useKey + " Приласкать");
                    stringBuilder.AppendLine(useKeyAll + " Переименовать");
                }

                stringBuilder.AppendLine(commandKey + " Дать команду");


                // Milking info needs both "Lox" in the object name and a Valharvest MilkLox
                // component, which the pattern binds to milkLox.
                if (tameable.gameObject.name.Contains("Lox") && tameable.gameObject.GetComponent<Valharvest.MilkLox>() is Valharvest.MilkLox milkLox) {
                    int milkLevel = milkLox.GetMilkLevel();
                    int maxMilkLevel = milkLox.GetMaxMilkLevel();
                    float milkCooldown = milkLox.GetSecPerMilk();
                    stringBuilder.AppendLine(milkKey + " Подоить");
                    stringBuilder.AppendLine($"(Молоко {milkLevel} / {maxMilkLevel})");

                    // Time to the next milk unit is the per-unit cooldown minus the sum of the
                    // progress stored under "product" and the time since the last update. For
                    // example, 600 − (400 + 50) = 150 s.
                    float passedTime = milkLox.nview.GetZDO().GetFloat("product") + milkLox.GetTimeSinceLastUpdate();
                    float remainingTime = milkCooldown - passedTime;
                    stringBuilder.AppendLine(Helpers.TimeString(remainingTime));
                }
            }

            // Localizing once at the end resolves the $ tokens added above, such as $hud_wild and
            // $hud_tameness.
            return Helpers.Localize(stringBuilder.ToString());
        }


        /// <summary>
        /// Builds shorter text for objects whose names contain "_Friendly": the raw name and, for
        /// tamed ones, the passive or neutral state, the follow target and the control prompts.
        /// Each piece is localized when it is appended, and the whole text is localized again at
        /// the end.
        /// </summary>
        public static string GetBossHoverText(Character character) {
            Tameable tameable = character.GetComponent<Tameable>();
            MonsterAI monsterAI = character.GetComponent<MonsterAI>();

            string text = character.m_name;

            if (character.IsTamed()) {

                if (character.m_nview.GetZDO().GetBool("passive", false)) {
                    text += " (Пассивный)";
                } else {
                    text += " (Нейтральный)";
                }

                var followTarget = monsterAI.GetFollowTarget();

                if (followTarget != null) {
                    var name = followTarget.GetComponent<Player>().GetPlayerName();
                    text += Localization.instance.Localize("\nСледует за: <color=orange>" + name + "</color>");
                }

                if (tameable.HaveSaddle()) {
                    if (tameable.HaveRider()) {
                        // A ridden mount gets empty text here as well.
                        return "";
                    }

                    text += Localization.instance.Localize("\n" + useKey + " Сесть");
                } else {
                    text += Localization.instance.Localize("\n" + useKey + " $hud_pet");
                    text += Localization.instance.Localize("\n" + useKeyAll + " $hud_rename");
                }

                text += Localization.instance.Localize("\n" + commandKey + " Дать команду");
            }

            return Localization.instance.Localize(text);
        }


        /// <summary>
        /// Builds text for summons: the localized name, the follow target if there is one, and the
        /// command prompt.
        /// </summary>
        public static string GetSummonHoverText(Character character) {
            StringBuilder stringBuilder = new StringBuilder(256);
            stringBuilder.AppendLine(Helpers.Localize(character.m_name));
            var followTarget = character.GetComponent<MonsterAI>().GetFollowTarget();

            if(followTarget != null) {
                var name = followTarget.GetComponent<Player>().GetPlayerName();
                stringBuilder.AppendLine("Следует за: <color=orange>" + name + "</color>");
            }

            stringBuilder.AppendLine(commandKey + " Дать команду");

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Averages damage over every default item and every item of every random set, counting
        /// each item once. It sums their damages and passes 1/count as the multiplier. For example,
        /// slash values of 10 and 20 across two items give 30 × 0.5 = 15.
        /// </summary>
        public static string GetDamageTooltip(Humanoid humanoid) {
            HitData.DamageTypes damageTypes = default(HitData.DamageTypes);
            float itemCount = 0f;

            for (int i = 0; i < humanoid.m_randomSets.Length; i++) {
                Humanoid.ItemSet itemSet = humanoid.m_randomSets[i];
                for (int j = 0; j < itemSet.m_items.Length; j++) {
                    ItemDrop.ItemData itemData = itemSet.m_items[j].GetComponent<ItemDrop>().m_itemData;
                    damageTypes.Add(itemData.m_shared.m_damages, 1);
                    itemCount++;
                }
            }
            for (int k = 0; k < humanoid.m_defaultItems.Length; k++) {
                ItemDrop.ItemData itemData = humanoid.m_defaultItems[k].GetComponent<ItemDrop>().m_itemData;
                damageTypes.Add(itemData.m_shared.m_damages, 1);
                itemCount++;
            }

            return GetDamageTypesTooltip(damageTypes, 1f / itemCount);
        }

        /// <summary>
        /// Writes the damage header, then one line per nonzero damage type in a fixed order, with
        /// each value scaled by the multiplier and rounded by Helpers.Round. Zero types are left
        /// out, so input with no damage leaves only the header.
        /// </summary>
        public static string GetDamageTypesTooltip(HitData.DamageTypes damageTypes, float multiplier) {
            StringBuilder stringBuilder = new StringBuilder(256);
            stringBuilder.AppendLine("Урон:");
            if (damageTypes.m_damage != 0f) {
                stringBuilder.AppendLine(" $inventory_damage: <color=lightblue>" + Helpers.Round(damageTypes.m_damage * multiplier) + "</color>");
            }

            if (damageTypes.m_blunt != 0f) {
                stringBuilder.AppendLine(" $inventory_blunt: <color=lightblue>" + Helpers.Round(damageTypes.m_blunt * multiplier) + "</color>");
            }

            if (damageTypes.m_slash != 0f) {
                stringBuilder.AppendLine(" $inventory_slash: <color=lightblue>" + Helpers.Round(damageTypes.m_slash * multiplier) + "</color>");
            }

            if (damageTypes.m_pierce != 0f) {
                stringBuilder.AppendLine(" $inventory_pierce: <color=lightblue>" + Helpers.Round(damageTypes.m_pierce * multiplier) + "</color>");
            }

            if (damageTypes.m_fire != 0f) {
                stringBuilder.AppendLine(" $inventory_fire: <color=lightblue>" + Helpers.Round(damageTypes.m_fire * multiplier) + "</color>");
            }

            if (damageTypes.m_frost != 0f) {
                stringBuilder.AppendLine(" $inventory_frost: <color=lightblue>" + Helpers.Round(damageTypes.m_frost * multiplier) + "</color>");
            }

            if (damageTypes.m_lightning != 0f) {
                stringBuilder.AppendLine(" $inventory_lightning: <color=lightblue>" + Helpers.Round(damageTypes.m_lightning * multiplier) + "</color>");
            }

            if (damageTypes.m_poison != 0f) {
                stringBuilder.AppendLine(" $inventory_poison: <color=lightblue>" + Helpers.Round(damageTypes.m_poison * multiplier) + "</color>");
            }

            if (damageTypes.m_spirit != 0f) {
                stringBuilder.AppendLine(" $inventory_spirit: <color=lightblue>" + Helpers.Round(damageTypes.m_spirit * multiplier) + "</color>");
            }

            return Helpers.Localize(stringBuilder.ToString());
        }
    }
}
