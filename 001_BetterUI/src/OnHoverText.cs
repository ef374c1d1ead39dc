/*
 * Holds hover-prompt strings that mix Unity rich-text color and bold tags with $-tokens for the
 * game's localization. It also has helpers that build bed hover text and classify pickables by
 * prefab name.
 */
using System.Collections.Generic;
using System.Linq;

namespace BetterUI;

internal static class OnHoverText {
  public static readonly string useKey = "[<color=yellow><b>$KEY_Use</b></color>]";

  public static readonly string useKeyAll = "[<color=yellow><b>$KEY_AltPlace + $KEY_Use</b></color>]";

  // quickstack 
  public static readonly string quickStackKey = "[<color=yellow><b>Ё</b></color>]";
  public static readonly string _cookItem = "[<color=yellow><b>$KEY_Use</b></color>] Положить хлеб";
  public static string _giveItem = "[<color=yellow><b>1-8</b></color>]";

  public static readonly string smelterRoof = "<color=yellow>$piece_smelter_reqroof</color>";

  public static string GetPrefabName(string name) {
    // Cuts at the first '(' or space, so "RaspberryBush(Clone)" gives "RaspberryBush" and "Bush 1"
    // gives "Bush".
    var endPosition = name.IndexOfAny(new[] { '(', ' ' });
    return endPosition >= 0 ? name.Substring(0, endPosition) : name;
  }

  /// <summary>
  /// Writes unlocalized text into hoverText and returns the localized copy. When the bed's ZDO is
  /// invalid, it returns an empty string and leaves hoverText untouched.
  /// </summary>
  public static string PatchBed(Bed bed, ref string hoverText) {
    if (!bed.m_nview.GetZDO().IsValid())
      return "";
    hoverText = "Кровать\n";
    var owner = bed.GetOwnerName();

    if (owner == "")
      hoverText = hoverText + "$piece_bed_unclaimed\n" + useKey + " $piece_bed_claim\n";
    else
      hoverText = hoverText + "Владелец: <color=orange>" + owner + "</color>\n";

    // The sleep prompt is added only for the player's own bed that is also the current spawn
    // point.
    if (bed.IsMine() && bed.IsCurrent()) hoverText = hoverText + useKey + " $piece_bed_sleep";
    return Localization.instance.Localize(hoverText);
  }



  public static bool IsBush(Pickable pickable) {
    var prefabName = pickable.name;
    var pickableBushes = new List<string> {
      "RaspberryBush",
      "BlueberryBush",
      "apple_tree",
    };

    // Substring match, so clone-suffixed names such as "apple_tree(Clone)" still count as bushes.
    return pickableBushes.Any(e => prefabName.Contains(e));
  }
}
