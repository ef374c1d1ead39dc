/*
 * Checks the hover text the mod builds for creatures, traps, carts, pickables, plants, dropped
 * items and beds. Most tests spawn a bare object, write the values the game keeps in its ZDO, call
 * GetHoverText and compare the result whole or in part. Times are written relative to the net time
 * fixed in HostTest, so the elapsed and remaining seconds, and the colours and time strings
 * derived from them, come out the same on every run. A few tests call the time formatters
 * directly.
 */
using System.Linq;
using BetterUI.GameClasses;
using UnityEngine;
using Xunit;

namespace BetterUI.Tests;

public class HoverTextTests : HostTest {
  [Fact]
  public void CreatureShowsTamenessAndTimeLeft() {
    var boar = Spawn<Character>("Boar");
    boar.m_name = "Кабан";
    boar.gameObject.AddComponent<Tameable>().m_nview.GetZDO().Set("TameTimeLeft", 600f);
    // With 600 seconds of taming left, the time shows as 10м 00с next to the tameness percentage.
    Assert.Contains("<color=green>$hud_tameness</color>: 66.7% (10м 00с)", boar.GetHoverText());
  }

  [Fact]
  public void TamedCreatureShowsFoodAndAverageDamageOfItsItems() {
    var wolf = Spawn<Humanoid>("Wolf");
    wolf.m_nview.GetZDO().Set("tamed", true);
    wolf.m_nview.GetZDO().Set("TameLastFeeding", Now.AddSeconds(-150).Ticks);
    wolf.gameObject.AddComponent<Tameable>();
    // Two default items with 20 and 40 blunt damage give the average of 30.0 that is asserted
    // below.
    wolf.m_defaultItems = new[] { 20f, 40f }.Select(blunt => {
      var bite = new GameObject("bite").AddComponent<ItemDrop>();
      bite.m_itemData.m_shared.m_damages.m_blunt = blunt;
      return bite.gameObject;
    }).ToArray();

    var text = wolf.GetHoverText();
    Assert.Contains("(Нейтральный)", text);
    Assert.Contains("Еда: <color=orange>75 / 100</color>", text);
    Assert.Contains("$inventory_blunt: <color=lightblue>30.0</color>", text);
  }

  [Theory]
  [InlineData("Lox", true)]
  [InlineData("Lox_Calf", false)]
  public void TamedLoxOffersMilkingOnlyWhenItCanBeMilked(string name, bool milkable) {
    var lox = Spawn<Humanoid>(name);
    lox.m_nview.GetZDO().Set("tamed", true);
    lox.gameObject.AddComponent<Tameable>();
    // Only the MilkLox component decides the milking hint, so the Lox_Calf row, which lacks it,
    // must show none.
    if (milkable) lox.gameObject.AddComponent<Valharvest.MilkLox>();
    Assert.Equal(milkable, lox.GetHoverText().Contains("Подоить"));
  }

  [Theory]
  [InlineData(1, 600f, " ($piece_trap_armed)")]
  [InlineData(0, 20f, "\nПерезарядка: <color=lightblue>40.0с</color>")]
  [InlineData(0, 600f, "\n[<color=yellow><b>$KEY_Use</b></color>] Перезарядить")]
  public void TrapShowsArmedCooldownOrRearm(int state, float secondsSinceTriggered, string expected) {
    var trap = Spawn<Trap>("piece_trap");
    trap.m_name = "Ловушка";
    trap.m_nview.GetZDO().Set("state", state);
    // The trigger time is written as net seconds minus the elapsed time. Twenty seconds after
    // triggering, 40.0с is left, which fits a 60-second cooldown; after 600 seconds the rearm hint
    // shows instead.
    trap.m_nview.GetZDO().Set("triggered", (float)ZNet.instance.GetTimeSeconds() - secondsSinceTriggered);
    Assert.Equal("Ловушка" + expected, trap.GetHoverText());
  }

  [Fact]
  public void CartShowsHealthAndWhoPullsIt() {
    var cart = Spawn<WearNTear>("Cart");
    cart.m_health = 1000f;
    cart.GetComponent<ZNetView>().GetZDO().Set("health", 640f);
    var vagon = cart.gameObject.AddComponent<Vagon>();
    vagon.m_name = "Телега";
    var lox = Spawn<Character>("Lox");
    lox.m_name = "Лось";
    // The lox is tied to the cart only through the joint's connected body, and the expected text
    // names it from there.
    vagon.m_attachJoin = cart.gameObject.AddComponent<ConfigurableJoint>();
    vagon.m_attachJoin.connectedBody = lox.gameObject.AddComponent<Rigidbody>();

    Assert.Equal("Телега (640/1000)\nПрикреплена к: <color=orange>Лось</color>\n[<color=yellow><b>$KEY_Use</b></color>] $piece_use\n", vagon.GetHoverText());
  }

  [Fact]
  public void PickedBushShowsRespawnTime() {
    var bush = Spawn<Pickable>("RaspberryBush");
    bush.m_overrideName = "Малина";
    bush.m_picked = true;
    bush.m_respawnTimeMinutes = 300;
    // 300 respawn minutes are 18000 seconds, so a bush picked 15000 seconds ago has 3000 left,
    // shown as 50м 00с in green.
    bush.m_nview.GetZDO().Set("picked_time", Now.AddSeconds(-15000).Ticks);
    Assert.Equal("Малина\n<color=green>50м 00с</color>", bush.GetHoverText());
  }

  [Fact]
  public void OtherPickableShowsPickHints() {
    var stone = Spawn<Pickable>("Pickable_Stone");
    stone.m_overrideName = "Камень";
    stone.m_picked = true;
    Assert.Equal($"Камень\n{OnHoverText.useKey} Собрать\n{OnHoverText.useKeyAll} Собрать всё", stone.GetHoverText());
  }

  [Theory]
  [InlineData(15000, "red")]
  [InlineData(10000, "orange")]
  [InlineData(5000, "yellow")]
  [InlineData(3000, "green")]
  public void RespawnTimeColourFollowsFractionLeft(double timeLeft, string colour) {
    // Out of 18000 seconds, the rows leave about 83%, 56%, 28% and 17% of the time, and the colour
    // runs from red through orange and yellow to green.
    Assert.StartsWith($"\n<color={colour}>", BetterPickable.FormatTimeString(18000f, timeLeft));
  }

  [Fact]
  public void RespawnTimeOverGivesPickHints() {
    // A negative time left gives the pick hints in place of a timer.
    Assert.Equal($"\n{OnHoverText.useKey} Собрать\n{OnHoverText.useKeyAll} Собрать всё", BetterPickable.FormatTimeString(18000f, -1));
  }

  [Fact]
  public void HealthyPlantShowsGrowTime() {
    var plant = Spawn<Plant>("sapling_carrot");
    plant.m_name = "Морковь";
    plant.m_growTime = 4000f;
    // With a 4000-second grow time, 2500 seconds elapsed leaves 1500 (25м 00с, yellow), and 3500
    // elapsed leaves 500 (08м 20с, a yellow-green).
    plant.m_nview.GetZDO().Set("plantTime", Now.AddSeconds(-2500).Ticks);
    Assert.Equal("Морковь\n<color=yellow>25м 00с</color>", plant.GetHoverText());

    plant.m_nview.GetZDO().Set("plantTime", Now.AddSeconds(-3500).Ticks);
    Assert.Equal("Морковь\n<color=#bfff00>08м 20с</color>", plant.GetHoverText());
  }

  [Fact]
  public void UnhealthyPlantKeepsGameText() {
    var plant = Spawn<Plant>("sapling_carrot");
    plant.m_name = "$item_carrot";
    plant.m_status = Plant.Status.NoSun;
    Localization.instance.AddWord("item_carrot", "Морковка");
    Assert.Equal("Морковка", plant.GetHoverText());
  }

  [Theory]
  [InlineData(3, 5, "Меч (<color=yellow>★★★</color>)  x5\n")]
  [InlineData(1, 1, "Меч\n")]
  public void DroppedItemShowsStarsAndStack(int quality, int stack, string expected) {
    var drop = Spawn<ItemDrop>("SwordIron");
    drop.m_itemData.m_shared.m_name = "Меч";
    drop.m_itemData.m_quality = quality;
    drop.m_itemData.m_stack = stack;
    Assert.Equal(expected + "[<color=yellow><b>$KEY_Use</b></color>] $inventory_pickup", drop.GetHoverText());
  }

  [Fact]
  public void BedShowsOwnerAndSleepWhenItIsTheSpawnBed() {
    var player = LocalPlayer();
    player.m_playerID = 7;
    var bed = Spawn<Bed>("bed");
    // A bed with no owner stored reads as unclaimed. Once its owner id matches the local player's
    // and it is that player's spawn bed, the owner line and the sleep hint appear.
    Assert.Contains("$piece_bed_unclaimed", bed.GetHoverText());

    bed.m_nview.GetZDO().Set("ownerName", "Рагнар");
    bed.m_nview.GetZDO().Set("owner", 7L);
    player.m_spawnBed = bed;
    Assert.Equal($"Кровать\nВладелец: <color=orange>Рагнар</color>\n{OnHoverText.useKey} $piece_bed_sleep", bed.GetHoverText());
  }

  [Theory]
  [InlineData(3725f, "01ч 02м 05с")]
  [InlineData(125f, "02м 05с")]
  [InlineData(42.5f, "42.5с")]
  public void TimeStringHasThreeForms(float seconds, string expected) {
    // 3725 seconds are 1 hour, 2 minutes and 5 seconds; 125 seconds drop the hours, and 42.5
    // seconds keep their decimal.
    Assert.Equal(expected, seconds.TimeString());
  }
}
