using TMPro;

namespace BetterUI.Patches;

internal static class SkillUI {
  // Setup builds one row per skill, in the order of the player's skill list.
  public static void UpdateDialog(SkillsDialog dialog, Player player) {
    var skills = player.GetSkills().GetSkillList();
    for (var i = 0; i < skills.Count && i < dialog.m_elements.Count; i++) {
      var levelText = Utils.FindChild(dialog.m_elements[i].transform, "leveltext").GetComponent<TMP_Text>();
      levelText.text = $"{(int)skills[i].m_level} ({skills[i].GetLevelPercentage() * 100f:0}%)";
    }
  }
}
