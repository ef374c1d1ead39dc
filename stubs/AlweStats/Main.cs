// Stand-in for the AlweStats plugin's access (licence) state. It always refuses: no key, setting,
// date or test makes it answer allowed.
namespace AlweStats;

public static class Main {
  public static readonly bool isAllowed = false;
  public static readonly int daysRemaining = 0;
}
