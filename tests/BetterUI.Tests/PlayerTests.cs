/*
 * Checks the player-side changes: the notification on a skill raise, the level text in the skills
 * dialog, the levels given to equipment status effects, and the bars the enemy HUD adds for
 * players, bosses and tameable creatures. HudOf and OtherPlayer set up a character's HUD, and the
 * bar texts are read back through the per-HUD caches in BetterEnemyHud.
 */
using System.Linq;
using BetterUI.GameClasses;
using TMPro;
using UnityEngine;
using Xunit;

namespace BetterUI.Tests;

public class PlayerTests : HostTest {
  [Fact]
  public void SkillRaiseShowsXpNotification() {
    var player = LocalPlayer();
    MessageHud.instance.m_messages.Clear();
    player.GetSkills().RaiseSkill(Skills.SkillType.Swords, 1f);
    // A raise of 1 at level 0 shows 50% progress and a multiplier of x1.
    Assert.Equal("TopLeft: $skill_swords: ур. 0 (50%) <color=yellow>x1</color>", Assert.Single(MessageHud.instance.m_messages));

    player.GetSkills().RaiseSkill(Skills.SkillType.None, 1f);
    // Raising SkillType.None must add no second message.
    Assert.Single(MessageHud.instance.m_messages);
  }

  private static string LevelText(bool customSkillUI) {
    Main.customSkillUI.Value = customSkillUI;
    var player = LocalPlayer();
    var swords = player.GetSkills().GetSkill(Skills.SkillType.Swords);
    swords.m_level = 23;
    swords.m_accumulator = 21.6f;
    var dialog = new GameObject("SkillsDialog").AddComponent<SkillsDialog>();
    // The dialog starts inactive so the test can check that Setup turns it on.
    dialog.gameObject.SetActive(false);
    dialog.Setup(player);
    Assert.True(dialog.gameObject.activeSelf);
    return Utils.FindChild(dialog.m_elements[0].transform, "leveltext").GetComponent<TMP_Text>().text;
  }

  [Fact]
  public void SkillsDialogShowsProgressToNextLevel() {
    Assert.Equal("23 (45%)", LevelText(true));
  }

  [Fact]
  public void SkillsDialogKeepsGameTextWhenCustomUiIsOff() {
    Assert.Equal("23", LevelText(false));
  }

  [Fact]
  public void EquipmentUpdateSetsStatusEffectLevels() {
    var player = LocalPlayer();
    player.GetSkills().GetSkill(Skills.SkillType.Axes).m_level = 10;
    var cape = new ItemDrop.ItemData { m_quality = 2 };
    cape.m_shared.m_skillType = Skills.SkillType.Axes;
    cape.m_shared.m_equipStatusEffect = new StatusEffect();
    // The cape is only placed in the inventory. Its quality of 2 and the level 10 Axes skill come
    // out as the status effect's item and skill levels.
    player.GetInventory().m_inventory.Add(cape);

    player.UpdateEquipment(0.1f);
    Assert.Equal(2, cape.m_shared.m_equipStatusEffect.m_itemLevel);
    Assert.Equal(10f, cape.m_shared.m_equipStatusEffect.m_skillLevel);
  }

  private static EnemyHud.HudData HudOf(Character character) {
    // ShowHud runs twice, so the single playerStamina child asserted later shows that the bars are
    // not added twice for one character.
    EnemyHud.instance.ShowHud(character, false);
    EnemyHud.instance.ShowHud(character, false);
    EnemyHud.instance.UpdateHuds(Player.m_localPlayer, null, 0.1f);
    return EnemyHud.instance.m_huds[character];
  }

  private static Player OtherPlayer(float stamina) {
    var other = Spawn<Player>("OtherPlayer");
    other.m_nview.GetZDO().Set("stamina", stamina);
    other.m_nview.GetZDO().Set("maxStamina", 100f);
    return other;
  }

  [Fact]
  public void EnemyHudShowsAnotherPlayersStaminaAndLetsGoWhenDropped() {
    var other = OtherPlayer(50f);
    var hud = HudOf(other);

    var bar = Utils.FindChild(hud.m_gui.transform, "playerStamina");
    Assert.Single(Enumerable.Range(0, hud.m_gui.transform.childCount), i => hud.m_gui.transform.GetChild(i).name == "playerStamina");
    Assert.True(bar.gameObject.activeSelf);
    // Stamina of 50 out of 100 gives a bar width of 50, drawn on a bar of its own rather than the
    // Hud's stamina bar.
    Assert.Equal(50f, bar.GetComponent<GuiBar>().m_bar.sizeDelta.x);
    Assert.NotSame(Hud.instance.m_staminaBar2Fast.m_bar, bar.GetComponent<GuiBar>().m_bar);
    Assert.True(BetterEnemyHud._PlayerStaminaTextCache.TryGetValue(hud, out var text));
    Assert.Equal("<size=12>50/100</size>", text.text);

    Object.Destroy(other.gameObject);
    // After the character is destroyed, the next update drops its HUD from the text cache.
    EnemyHud.instance.UpdateHuds(null, null, 0.1f);
    Assert.False(BetterEnemyHud._PlayerStaminaTextCache.TryGetValue(hud, out _));
  }

  [Theory]
  [InlineData(true, false)]
  [InlineData(false, true)]
  public void FullBarIsHiddenOnlyUnderHideWhenFull(bool hideWhenFull, bool shown) {
    Main.hidePlayerStaminaBarIfFull.Value = hideWhenFull;
    var hud = HudOf(OtherPlayer(100f));
    // A full bar, 100 out of 100, is hidden only when the hide-when-full setting is on.
    Assert.Equal(shown, Utils.FindChild(hud.m_gui.transform, "playerStamina").gameObject.activeSelf);
  }

  [Fact]
  public void EachKindOfCharacterGetsItsBars() {
    var local = LocalPlayer();
    local.m_nview.GetZDO().Set("eitr", 30f);
    local.m_nview.GetZDO().Set("maxEitr", 60f);
    Assert.True(Utils.FindChild(HudOf(local).m_gui.transform, "localPlayerEitr").gameObject.activeSelf);

    var boss = Spawn<Character>("Eikthyr");
    boss.m_boss = true;
    boss.GetSEMan().GetStatusEffects().Add(new EnhancedBosses.Shield { name = "Shield", m_currentHP = 300f, m_maxHP = 1000f });
    BetterEnemyHud._BossShieldTextCache.TryGetValue(HudOf(boss), out var shield);
    Assert.Equal("<size=15>300/1000</size>", shield.text);

    var boar = Spawn<Character>("Boar");
    boar.gameObject.AddComponent<Tameable>().m_nview.GetZDO().Set("TameTimeLeft", 900f);
    var hud = HudOf(boar);
    BetterEnemyHud._NPCTameTextCache.TryGetValue(hud, out var tame);
    // With 900 seconds of taming left the creature shows 50.0%, and its npcStamina bar stays
    // hidden.
    Assert.Equal("<size=12>50.0%</size>", tame.text);
    Assert.False(Utils.FindChild(hud.m_gui.transform, "npcStamina").gameObject.activeSelf);
  }
}
