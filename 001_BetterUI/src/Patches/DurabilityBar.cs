using UnityEngine;

namespace BetterUI.Patches;

internal static class DurabilityBar {
  // Red when worn out, yellow at half, green when whole.
  public static void UpdateColor(InventoryGrid.Element element, float percentage) {
    Color color = percentage < 0.5f
      ? Color.Lerp(Color.red, Color.yellow, percentage * 2f)
      : Color.Lerp(Color.yellow, Color.green, (percentage - 0.5f) * 2f);
    element.m_durability.SetColor(color);
  }
}
