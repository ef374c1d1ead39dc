/*
 * Tells the local player, top left, a skill's localized name, whole level, progress percent and
 * raise factor, e.g. x1.5.
 */
namespace BetterUI.Patches;

internal static class XPNotification {
  public static void Show(Skills.Skill skill, float factor) {
    var skillName = ("$skill_" + skill.m_info.m_skill.ToString().ToLower()).Localize();
    var text = $"{skillName}: ур. {(int)skill.m_level} ({skill.GetLevelPercentage() * 100f:0}%) <color=yellow>x{factor:0.##}</color>";
    Player.m_localPlayer.Message(MessageHud.MessageType.TopLeft, text);
  }
}
