using TMPro;

namespace BetterUI.Patches;

internal static class Stars {
  private const string star = "★";

  public static string HoverText(int quality) {
    return Helpers.Repeat(star, quality);
  }

  // The slot's quality label shows the stars in place of the number.
  public static void Draw(InventoryGrid.Element element, int quality) {
    TMP_Text label = element.m_quality;
    label.text = HoverText(quality);
    label.gameObject.SetActive(true);
  }
}
