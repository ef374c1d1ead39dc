/*
 * Adds extra progress bars under a character's HUD label: each bar clones a game GuiBar and a copy
 * of the HUD's name text, places them by a slot number, and files the text in a table keyed by the
 * HudData so later calls can find it. Setup must run before Update for the same HudData, because
 * Update finds the bar by its name among the label parent's children and reads the text back from
 * textCache. The base Bar turns GetCurrentValue and GetMaxValue into a percentage and a fullness
 * test, and subclasses override these to read shield, stamina, eitr, taming, growth or pregnancy
 * data. CommonBar subclasses show or hide themselves through IsShowing, while ConfigurableBar
 * subclasses gate visibility on two BepInEx config entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace BetterUI
{
    /// <summary>
    /// Subclasses fill name, color, fontSize and textCache, either in a constructor or at the start
    /// of Setup. textCache must be assigned before Setup or Destroy uses it, or those calls throw a
    /// NullReferenceException.
    /// </summary>
    public class Bar
    {
        /// <summary>
        /// Used as the GameObject name of the cloned bar, and looked up again by Update, so both
        /// must see the same value.
        /// </summary>
        public String name;
        public Color color;
        public int fontSize;
        public bool displayInPercentage;
        /// <summary>
        /// Weakly keyed by HudData, so an entry does not by itself keep the HUD data alive. Several
        /// bar classes are handed the same shared table: both eitr bars use one, and both player
        /// stamina bars use another. For a given HudData, each table holds at most one text.
        /// </summary>
        public System.Runtime.CompilerServices.ConditionalWeakTable<EnemyHud.HudData, TextMeshProUGUI> textCache;

        public virtual void Setup(int number, EnemyHud.HudData hudData) { }
        public virtual void Update(int number, EnemyHud.HudData hudData) { }
        /// <summary>
        /// Only drops the cached text entry; the cloned bar and text GameObjects are left in place
        /// by this method.
        /// </summary>
        public virtual void Destroy(EnemyHud.HudData hudData)
        {
            textCache.Remove(hudData);
        }
        public virtual float GetMaxValue(EnemyHud.HudData hudData) { return 0; }
        public virtual float GetCurrentValue(EnemyHud.HudData hudData) { return 0; }
        /// <summary>
        /// Current over max, capped at 1. For example 30 of 120 gives 0.25, and 150 of 120 gives 1.
        /// A positive current with a max of 0 divides to +Infinity, which the cap also turns into
        /// 1. Values below 0 are not clamped.
        /// </summary>
        public virtual float GetPercentage(EnemyHud.HudData hudData)
        {
            return Mathf.Min((GetCurrentValue(hudData) / GetMaxValue(hudData)), 1);
        }
        /// <summary>
        /// Uses exact float equality, so 99.99 of 100 does not count as full.
        /// </summary>
        public bool IsFull(EnemyHud.HudData hudData)
        {
            return GetCurrentValue(hudData) == GetMaxValue(hudData);
        }
        public virtual bool IsShowing(EnemyHud.HudData hudData) { return false; }
    }

    /// <summary>
    /// Sets its fields in Setup rather than a constructor, so name stays null until Setup has run;
    /// Update relies on that name.
    /// </summary>
    class BossShieldBar : CommonBar
    {

        public override void Setup(int number, EnemyHud.HudData hudData)
        {
            name = "bossShield";
            color = Color.gray;
            fontSize = 15;
            textCache = GameClasses.BetterEnemyHud._BossShieldTextCache;

            // Uses the HUD's own health bar as the template and parents the clone beside the name
            // label, wider and taller than the common bars.
            GuiBar shieldBar = UnityEngine.Object.Instantiate(hudData.m_healthFast, hudData.m_name.transform.parent);
            shieldBar.name = name;
            shieldBar.m_bar.sizeDelta = new Vector2(150f, 20f);
            shieldBar.m_bar.anchoredPosition = new Vector2(0f, 28f);
            shieldBar.gameObject.layer = 10;
            shieldBar.SetColor(color);

            TextMeshProUGUI shieldText = UnityEngine.Object.Instantiate(hudData.m_name, shieldBar.transform.parent);
            shieldText.rectTransform.anchoredPosition = new Vector2(0f, 28f);
            shieldText.color = Color.white;
            shieldText.fontSize = fontSize;
            // Removes the outline from the copied name text. Unity's Object.Destroy takes effect
            // at the end of the frame, not immediately.
            UnityEngine.Object.Destroy(shieldText.GetComponent<UnityEngine.UI.Outline>());

            // ConditionalWeakTable.Add throws on a key that is already present, so any earlier
            // entry is removed first. The old text object is only dropped from the table and is
            // not destroyed.
            if (textCache.TryGetValue(hudData, out TextMeshProUGUI _))
            {
                textCache.Remove(hudData);
            }
            textCache.Add(hudData, shieldText);
        }

        public override void Update(int number, EnemyHud.HudData hudData)
        {
            // Needs a child with this name under the label's parent, which Setup creates.
            GuiBar bar = Utils.FindChild(hudData.m_name.transform.parent, name).GetComponent<GuiBar>();
            if (this.IsShowing(hudData))
            {
                var percentage = GetPercentage(hudData);
                // Width scales from the full 150; for example 0.4 gives 60. Height keeps whatever
                // Setup set (20).
                bar.m_bar.sizeDelta = new Vector2(150f * percentage, bar.m_bar.sizeDelta.y);
                // Update moves the bar to (225, 26) and the text to y 26, so the positions from
                // Setup last only until the first Update.
                bar.m_bar.anchoredPosition = new Vector2(225f, 26f);
                bar.gameObject.SetActive(true);

                if (textCache.TryGetValue(hudData, out TextMeshProUGUI text))
                {
                    text.rectTransform.anchoredPosition = new Vector2(0f, 26f);
                    if (displayInPercentage)
                    {
                        // TextMeshPro rich text. For example 0.4 with size 15 gives
                        // "<size=15>40.0%</size>".
                        text.text = string.Format("<size={0}>{1:0.0}%</size>", fontSize, 100 * percentage);
                    }
                    else
                    {
                        text.text = string.Format("<size={0}>{1}/{2}</size>", fontSize, Helpers.ToInt(GetCurrentValue(hudData)), Helpers.ToInt(GetMaxValue(hudData)));
                    }
                    text.gameObject.SetActive(true);
                }
            }
            else
            {
                // When the bar is not showing, both the bar and its cached text are hidden; a
                // missing cache entry leaves only the bar hidden.
                bar.gameObject.SetActive(false);
                if (textCache.TryGetValue(hudData, out TextMeshProUGUI text))
                {
                    text.gameObject.SetActive(false);
                }
              
            }
        }
        /// <summary>
        /// Update calls IsShowing first, so on that path the shield is read only when HaveShield
        /// was true.
        /// </summary>
        public override float GetCurrentValue(EnemyHud.HudData hudData)
        {
            return EnhancedBosses.Helpers.GetShield(hudData.m_character, "Shield").GetCurrentHP();
        }
        public override float GetMaxValue(EnemyHud.HudData hudData)
        {
            return EnhancedBosses.Helpers.GetShield(hudData.m_character, "Shield").GetMaxHP();
        }
        public override bool IsShowing(EnemyHud.HudData hudData)
        {
            return EnhancedBosses.Helpers.HaveShield(hudData.m_character);
        }
    }

    /// <summary>
    /// Clones the HUD stamina bar at 100 by 15 and stacks bars by slot number: y = 6 - 15 * number,
    /// so slot 0 sits at 6 and slot 2 at -24. The text sits at x 0 on the same row, while the bar
    /// sits at x 150.
    /// </summary>
    class CommonBar : Bar
    {
        public override void Setup(int number, EnemyHud.HudData hudData)
        {
            GuiBar bar = UnityEngine.Object.Instantiate(Hud.instance.m_staminaBar2Fast, hudData.m_name.transform.parent);
            bar.name = name;
            bar.m_bar.sizeDelta = new Vector2(100f, 15f);
            bar.m_bar.anchoredPosition = new Vector2(150f, 6 - 15 * (float)number);
            bar.gameObject.layer = 10;
            bar.SetColor(color);

            TextMeshProUGUI progressText = UnityEngine.Object.Instantiate(hudData.m_name, bar.transform.parent);
            progressText.rectTransform.anchoredPosition = new Vector2(0f, 6 - 15 * (float)number);
            progressText.color = Color.white;
            progressText.fontSize = fontSize;
            UnityEngine.Object.Destroy(progressText.GetComponent<UnityEngine.UI.Outline>());

            if (textCache.TryGetValue(hudData, out TextMeshProUGUI _))
            {
                textCache.Remove(hudData);
            }
            textCache.Add(hudData, progressText);

        }

        /// <summary>
        /// Recomputes the same slot position every call, so a changed number moves the bar and text
        /// on the next Update.
        /// </summary>
        public override void Update(int number, EnemyHud.HudData hudData)
        {
            GuiBar bar = Utils.FindChild(hudData.m_name.transform.parent, name).GetComponent<GuiBar>();
            if (this.IsShowing(hudData))
            {
                var percentage = GetPercentage(hudData);
                bar.m_bar.sizeDelta = new Vector2(100f * percentage, bar.m_bar.sizeDelta.y);
                bar.m_bar.anchoredPosition = new Vector2(150f, 6 - 15 * (float)number);
                bar.gameObject.SetActive(true);

        
                if (textCache.TryGetValue(hudData, out TextMeshProUGUI text))
                {
                    text.rectTransform.anchoredPosition = new Vector2(0f, 6 - 15 * (float)number);
                    if (displayInPercentage)
                    {
                        text.text = string.Format("<size={0}>{1:0.0}%</size>", fontSize, 100 * percentage);
                    }
                    else
                    {
                        text.text = string.Format("<size={0}>{1}/{2}</size>", fontSize, Helpers.ToInt(GetCurrentValue(hudData)), Helpers.ToInt(GetMaxValue(hudData)));
                    }
                    text.gameObject.SetActive(true);
                }
            }
            else
            {
                bar.gameObject.SetActive(false);
                if (textCache.TryGetValue(hudData, out TextMeshProUGUI text))
                {
                    text.gameObject.SetActive(false);
                }
            }
        }
    }
    /// <summary>
    /// Has no Setup of its own, so every concrete subclass supplies one. Rows go 15 apart, with the
    /// bar at y 35 - 15 * number and the text 20 higher. For example, slot 1 puts the bar at 20 and
    /// the text at 40.
    /// </summary>
    class ConfigurableBar : Bar
    {
        public BepInEx.Configuration.ConfigEntry<Boolean> showConfig;
        public BepInEx.Configuration.ConfigEntry<Boolean> hideWhenFullConfig;

        public override void Update(int number, EnemyHud.HudData hudData)
        {
            // These values feed only the text. GetPercentage reads current and max again for the
            // bar width.
            float value = GetCurrentValue(hudData);
            float max = GetMaxValue(hudData);
            float percentage = GetPercentage(hudData);

            GuiBar bar = Utils.FindChild(hudData.m_name.transform.parent, name).GetComponent<GuiBar>();
            bar.m_bar.sizeDelta = new Vector2(100f * percentage, 15);
            bar.m_bar.anchoredPosition = new Vector2(150f, (-15 * (float)number) + 35f);
            // Hides the bar when its config is off. With hide-when-full on, the bar is also hidden
            // when the capped percentage is exactly 1, which includes current above max. IsFull
            // would report false in that case.
            bar.gameObject.SetActive(showConfig.Value && (hideWhenFullConfig.Value ? percentage != 1f : true));

            if (textCache.TryGetValue(hudData, out TextMeshProUGUI text))
            {
                // Values under 1 keep one decimal, so 0.5 of 100 shows "0.5/100". Larger values
                // are rounded to whole numbers, so 57.6 of 100 shows "58/100".
                if (value < 1f)
                {
                    text.text = string.Format("<size={0}>{1:0.0}/{2:0}</size>", fontSize, value, max);
                }
                else
                {
                    text.text = string.Format("<size={0}>{1:0}/{2:0}</size>", fontSize, value, max);
                }
                text.rectTransform.anchoredPosition = new Vector2(0f, (-15 * (float)number) + 55f);
                text.gameObject.SetActive(showConfig.Value && (hideWhenFullConfig.Value ? percentage != 1f : true));
            }
        }
        /// <summary>
        /// Uses IsFull with exact equality, while Update above tests the capped percentage instead.
        /// Update does not call this method.
        /// </summary>
        public override bool IsShowing(EnemyHud.HudData hudData)
        {
            return showConfig.Value && (hideWhenFullConfig.Value ? !IsFull(hudData) : true);
      
        }
    }

    /// <summary>
    /// Reads eitr from the character's ZDO keys "maxEitr" and "eitr", with 0 when a key is absent.
    /// It shares its text table with PlayerEitrBar, so if both are set up on one HudData, the
    /// second Setup replaces the first's entry.
    /// </summary>
    class LocalPlayerEitrBar : ConfigurableBar
    {
        public LocalPlayerEitrBar()
        {
            name = "localPlayerEitr";
            color = Color.blue;
            fontSize = 12;
            showConfig = Main.showLocalPlayerManaBar;
            hideWhenFullConfig = Main.hideLocalPlayerManaBarIfFull;
            textCache = GameClasses.BetterEnemyHud._PlayerEitrTextCache;
        }

        public override void Setup(int number, EnemyHud.HudData hudData)
        {
            // Needs Hud.instance to exist, because the HUD's eitr bar is the template.
            GuiBar bar = UnityEngine.Object.Instantiate(Hud.instance.m_eitrBarFast, hudData.m_name.transform.parent);
            bar.name = name;
            bar.m_bar.sizeDelta = new Vector2(100f, 15f);
            bar.m_bar.anchoredPosition = new Vector2(150f, (-15 * (float)number) + 35f);
            bar.gameObject.layer = 10;
            bar.SetColor(color);

            TextMeshProUGUI progressText = UnityEngine.Object.Instantiate(hudData.m_name, bar.transform.parent);
            progressText.rectTransform.anchoredPosition = new Vector2(0f, (-15 * (float)number) + 55f);
            progressText.color = Color.white;
            progressText.fontSize = fontSize;
            UnityEngine.Object.Destroy(progressText.GetComponent<UnityEngine.UI.Outline>());

            if (textCache.TryGetValue(hudData, out TextMeshProUGUI _))
            {
                textCache.Remove(hudData);
            }
            textCache.Add(hudData, progressText);
        }

        public override float GetMaxValue(EnemyHud.HudData hudData)
        {
            return hudData.m_character.m_nview.GetZDO().GetFloat("maxEitr", 0f);
        }

        public override float GetCurrentValue(EnemyHud.HudData hudData)
        {
            return hudData.m_character.m_nview.GetZDO().GetFloat("eitr", 0f);
        }
    }

    /// <summary>
    /// Reads stamina from the ZDO keys "maxStamina" and "stamina", with 0 when a key is absent. It
    /// shares its text table with PlayerStaminaBar.
    /// </summary>
    class LocalPlayerStaminaBar : ConfigurableBar
    {
        public LocalPlayerStaminaBar()
        {
            name = "localPlayerStamina";
            color = Color.yellow;
            fontSize = 12;
            showConfig = Main.showLocalPlayerStaminaBar;
            hideWhenFullConfig = Main.hideLocalPlayerStaminaBarIfFull;
            textCache = GameClasses.BetterEnemyHud._PlayerStaminaTextCache;
        }

        public override void Setup(int number, EnemyHud.HudData hudData)
        {
            GuiBar bar = UnityEngine.Object.Instantiate(Hud.instance.m_staminaBar2Fast, hudData.m_name.transform.parent);
            bar.name = name;
            bar.m_bar.sizeDelta = new Vector2(100f, 15f);
            // Placed at x 0 here, but ConfigurableBar.Update moves it to x 150 on every call.
            bar.m_bar.anchoredPosition = new Vector2(0f, (-15 * (float)number) + 35f);
            bar.gameObject.layer = 10;
            bar.SetColor(color);

            TextMeshProUGUI progressText = UnityEngine.Object.Instantiate(hudData.m_name, bar.transform.parent);
            progressText.rectTransform.anchoredPosition = new Vector2(0f, (-15 * (float)number) + 55f);
            progressText.color = Color.white;
            progressText.fontSize = fontSize;
            UnityEngine.Object.Destroy(progressText.GetComponent<UnityEngine.UI.Outline>());

            if (textCache.TryGetValue(hudData, out TextMeshProUGUI _))
            {
                textCache.Remove(hudData);
            }
            textCache.Add(hudData, progressText);
        }

        public override float GetMaxValue(EnemyHud.HudData hudData)
        {
            return hudData.m_character.m_nview.GetZDO().GetFloat("maxStamina", 0f);
        }

        public override float GetCurrentValue(EnemyHud.HudData hudData)
        {
            return hudData.m_character.m_nview.GetZDO().GetFloat("stamina", 0f);
        }
    }

    /// <summary>
    /// Overrides GetPercentage directly and leaves current and max at the base 0. Percentage
    /// display is on, so the text never uses those zeros.
    /// </summary>
    class NpcGrowUpBar : CommonBar
    {
        public NpcGrowUpBar()
        {
            name = "npcGrowUp";
            fontSize = 12;
            color = Color.magenta;
            displayInPercentage = true;
            textCache = GameClasses.BetterEnemyHud._NPCGrowupTextCache;
        }
        /// <summary>
        /// For this bar, both the bar width and the text come only from the Helpers growth
        /// percentage.
        /// </summary>
        public override float GetPercentage(EnemyHud.HudData hudData)
        {
            return Helpers.GetGrowUpPercentage(hudData.m_character);
        }

        public override bool IsShowing(EnemyHud.HudData hudData)
        {
            return hudData.m_character.GetComponent<Growup>() != null;
        }
    }

    /// <summary>
    /// Checks run in order: tamed first, then a Procreation component, then pregnancy. Any failed
    /// check hides the bar.
    /// </summary>
    class NpcProcreationBar : CommonBar
    {
        public NpcProcreationBar()
        {
            name = "npcProcreation";
            fontSize = 12;
            color = Color.magenta;
            textCache = GameClasses.BetterEnemyHud._NPCProcreationTextCache;
            displayInPercentage = true;
        }
        public override float GetPercentage(EnemyHud.HudData hudData)
        {
            return Helpers.GetPregnancyPercentage(hudData.m_character);
        }

        public override bool IsShowing(EnemyHud.HudData hudData)
        {
            if (!hudData.m_character.IsTamed())
                return false;

            Procreation component = hudData.m_character.GetComponent<Procreation>();
            if (component == null)
                return false;

            return component.IsPregnant();
        }
    }

    /// <summary>
    /// Reads the same "Shield" source as BossShieldBar, but uses the smaller CommonBar layout and
    /// its own text table.
    /// </summary>
    class NpcShieldBar : CommonBar
    {
        public NpcShieldBar()
        {
            name = "npcShield";
            color = Color.gray;
            fontSize = 12;
            textCache = GameClasses.BetterEnemyHud._NPCShieldTextCache;
        }
        public override float GetCurrentValue(EnemyHud.HudData hudData)
        {
            return EnhancedBosses.Helpers.GetShield(hudData.m_character, "Shield").GetCurrentHP();
        }
        public override float GetMaxValue(EnemyHud.HudData hudData)
        {
            return EnhancedBosses.Helpers.GetShield(hudData.m_character, "Shield").GetMaxHP();
        }
        public override bool IsShowing(EnemyHud.HudData hudData)
        {
            return EnhancedBosses.Helpers.HaveShield(hudData.m_character);
        }
    }

    /// <summary>
    /// Shows the saddle's stamina for tamed characters. CommonBar.Update reads the values only
    /// after IsShowing has confirmed a Tameable with a saddle.
    /// </summary>
    class NpcStaminaBar : CommonBar
    {
        public NpcStaminaBar()
        {
            name = "npcStamina";
            fontSize = 12;
            color = Color.yellow;
            textCache = GameClasses.BetterEnemyHud._NPCStaminaTextCache;
        }
        public override float GetCurrentValue(EnemyHud.HudData hudData)
        {
            return hudData.m_character.GetComponent<Tameable>().m_saddle.GetStamina();
        }
        public override float GetMaxValue(EnemyHud.HudData hudData)
        {
            return hudData.m_character.GetComponent<Tameable>().m_saddle.GetMaxStamina();
        }
        public override bool IsShowing(EnemyHud.HudData hudData)
        {
            if (!hudData.m_character.IsTamed())
                return false;

            Tameable component = hudData.m_character.GetComponent<Tameable>();
            if (component == null)
                return false;

            return component.HaveSaddle();
        }
    }

    /// <summary>
    /// Fills its fields in Setup, like BossShieldBar. In Setup it spaces slots 10 apart (y = 1 - 10
    /// * number), but the inherited CommonBar.Update resets them to 6 - 15 * number. For example,
    /// slot 2 starts at -19 and moves to -24 on the first Update.
    /// </summary>
    class NpcTameBar : CommonBar
    {
        public override void Setup(int number, EnemyHud.HudData hudData)
        {
            name = "npcTame";
            color = Color.magenta;
            fontSize = 12;
            textCache = GameClasses.BetterEnemyHud._NPCTameTextCache;
            displayInPercentage = true;

            GuiBar bar = UnityEngine.Object.Instantiate(Hud.instance.m_staminaBar2Fast, hudData.m_name.transform.parent);
            bar.name = name;
            bar.m_bar.sizeDelta = new Vector2(100f, 15f);
            bar.m_bar.anchoredPosition = new Vector2(150f, -10 * (float)number + 1f);
            bar.gameObject.layer = 10;
            bar.SetColor(color);

            TextMeshProUGUI progressText = UnityEngine.Object.Instantiate(hudData.m_name, bar.transform.parent);
            progressText.rectTransform.anchoredPosition = new Vector2(0f, -10 * (float)number + 1f);
            progressText.color = Color.white;
            progressText.fontSize = fontSize;
            UnityEngine.Object.Destroy(progressText.GetComponent<UnityEngine.UI.Outline>());

            if (textCache.TryGetValue(hudData, out TextMeshProUGUI _))
            {
                textCache.Remove(hudData);
            }
            textCache.Add(hudData, progressText);
        }
        public override float GetMaxValue(EnemyHud.HudData hudData)
        {
            return hudData.m_character.GetComponent<Tameable>().m_tamingTime;
        }
        /// <summary>
        /// Elapsed taming time. For example, a taming time of 1800 with 1350 remaining gives 450,
        /// which is 25%.
        /// </summary>
        public override float GetCurrentValue(EnemyHud.HudData hudData)
        {
            Tameable component = hudData.m_character.GetComponent<Tameable>();
            return component.m_tamingTime - component.GetRemainingTime();
        }
        /// <summary>
        /// Shown only for characters that are not yet tamed, have a Tameable, and have tameness
        /// above 0.
        /// </summary>
        public override bool IsShowing(EnemyHud.HudData hudData)
        {
            if (hudData.m_character.IsTamed())
                return false;

            Tameable component = hudData.m_character.GetComponent<Tameable>();
            if (component == null)
                return false;

            return component.GetTameness() > 0;
        }
    }

    /// <summary>
    /// Same layout and ZDO keys as LocalPlayerEitrBar, but controlled by the non-local mana config
    /// entries.
    /// </summary>
    class PlayerEitrBar : ConfigurableBar
    {
        public PlayerEitrBar()
        {
            name = "playerEitr";
            color = Color.blue;
            fontSize = 12;
            showConfig = Main.showPlayerManaBar;
            hideWhenFullConfig = Main.hidePlayerManaBarIfFull;
            textCache = GameClasses.BetterEnemyHud._PlayerEitrTextCache;
        }
        public override void Setup(int number, EnemyHud.HudData hudData)
        {
            GuiBar bar = UnityEngine.Object.Instantiate(Hud.instance.m_eitrBarFast, hudData.m_name.transform.parent);
            bar.name = name;
            bar.m_bar.sizeDelta = new Vector2(100f, 15f);
            bar.m_bar.anchoredPosition = new Vector2(150f, (-15 * (float)number) + 35f);
            bar.gameObject.layer = 10;
            bar.SetColor(color);

            TextMeshProUGUI progressText = UnityEngine.Object.Instantiate(hudData.m_name, bar.transform.parent);
            progressText.rectTransform.anchoredPosition = new Vector2(0f, (-15 * (float)number) + 55f);
            progressText.color = Color.white;
            progressText.fontSize = fontSize;
            UnityEngine.Object.Destroy(progressText.GetComponent<UnityEngine.UI.Outline>());

            if (textCache.TryGetValue(hudData, out TextMeshProUGUI _))
            {
                textCache.Remove(hudData);
            }
            textCache.Add(hudData, progressText);
        }

        public override float GetMaxValue(EnemyHud.HudData hudData)
        {
            return hudData.m_character.m_nview.GetZDO().GetFloat("maxEitr", 0f);
        }

        public override float GetCurrentValue(EnemyHud.HudData hudData)
        {
            return hudData.m_character.m_nview.GetZDO().GetFloat("eitr", 0f);
        }
    }

    /// <summary>
    /// Same layout as LocalPlayerStaminaBar, except that it turns off the clone's m_smoothDrain.
    /// Its current value comes through ZDOVars.s_stamina, while its max uses the "maxStamina" key.
    /// </summary>
    class PlayerStaminaBar : ConfigurableBar
    {
        public PlayerStaminaBar()
        {
            name = "playerStamina";
            color = Color.yellow;
            fontSize = 12;
            showConfig = Main.showPlayerStaminaBar;
            hideWhenFullConfig = Main.hidePlayerStaminaBarIfFull;
            textCache = GameClasses.BetterEnemyHud._PlayerStaminaTextCache;
        }
        public override void Setup(int number, EnemyHud.HudData hudData)
        {
            GuiBar bar = UnityEngine.Object.Instantiate(Hud.instance.m_staminaBar2Fast, hudData.m_name.transform.parent);
            bar.name = name;
            bar.m_bar.sizeDelta = new Vector2(100f, 15f);
            bar.m_bar.anchoredPosition = new Vector2(0f, (-15 * (float)number) + 35f);
            bar.gameObject.layer = 10;
            bar.m_smoothDrain = false;
            bar.SetColor(color);

            TextMeshProUGUI progressText = UnityEngine.Object.Instantiate(hudData.m_name, bar.transform.parent);
            progressText.rectTransform.anchoredPosition = new Vector2(0f, (-15 * (float)number) + 55f);
            progressText.color = Color.white;
            progressText.fontSize = fontSize;
            UnityEngine.Object.Destroy(progressText.GetComponent<UnityEngine.UI.Outline>());

            if (textCache.TryGetValue(hudData, out TextMeshProUGUI _))
            {
                textCache.Remove(hudData);
            }
            textCache.Add(hudData, progressText);
        }

        public override float GetMaxValue(EnemyHud.HudData hudData)
        {
            return hudData.m_character.m_nview.GetZDO().GetFloat("maxStamina", 0f);
        }

        public override float GetCurrentValue(EnemyHud.HudData hudData)
        {
            return hudData.m_character.m_nview.GetZDO().GetFloat(ZDOVars.s_stamina, 0f);
        }
    }
}
