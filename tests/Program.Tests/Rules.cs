/*
 * Checks single rules behind the jobs: route choice, picking rivals, hazard lights at low health,
 * what a save keeps of an offered cargo, refused repair and refuelling, harm without cargo and
 * loading without a save.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The rules that the jobs rest on, each once.
public class Rules : Game
{
    [Fact]
    public void Navigator_takes_the_shorter_of_two_routes_and_none_when_the_roads_are_broken()
    {
        navigator n = GameObject.Find("GAME").GetComponent<navigator>();
        path from = Get<path>("A-exit"), to = Get<path>("B-entry");
        // A-B is the shorter road. With it broken the route takes A-B-long, and with both broken
        // the list is empty.
        Assert.Equal(new[] { "A-exit", "A-B", "B-entry" }, n.findRouteTo(from, to).Select(p => p.name));
        Get<path>("A-B").broken = true;
        Assert.Equal(new[] { "A-exit", "A-B-long", "B-entry" }, n.findRouteTo(from, to).Select(p => p.name));
        Get<path>("A-B-long").broken = true;
        Assert.Empty(n.findRouteTo(from, to));
    }

    [Fact]
    public void Rivals_are_the_nearest_by_number_when_none_is_on_the_route_nearby()
    {
        // A search radius of 1, set before reaching the porch, leaves only ZIL-3 as a rival.
        Dispatcher.participantsSearchRadius = 1;
        AtPorchWithCargo();
        Host.Tap(KeyCode.KeypadPlus);
        Assert.Equal(new[] { "ZIL-3" }, Dispatcher.rivals.Select(r => r.name));
        Assert.True(Get<participant>("ZIL-3").onRivalry);
    }

    [Fact]
    public void Trucks_broken_under_20_on_autopilot_or_AI_show_hazard_lights()
    {
        Play();
        // Fourteen hits bring both the truck and ZIL-3 below 20 health, and each must show both
        // blinkers within a second.
        for (int i = 0; i < 14; i++)
            Host.Hit("ZIL-3", 2);
        Assert.True(Part.health < 20 && Get<participant>("ZIL-3").health < 20);
        foreach (GameObject car in new[] { Truck, GameObject.Find("ZIL-3") })
            Assert.True(WaitFor(() => Light(car, "leftBlinker").activeSelf && Light(car, "rightBlinker").activeSelf, 1));
    }

    [Fact]
    public void A_cargo_offered_when_saved_keeps_its_prize_and_number_of_rivals_after_loading()
    {
        Dispatcher.participantsSearchRadius = 1;
        AtPorchWithCargo();
        cargo offered = Get<porch>("A-porch").cargoInPorch;
        // With no hits and no halving, the payout is the full prize. F1 and F2 run before the race
        // starts, and the loaded offer keeps this prize and one rival.
        float prize = offered.prizeForTon * Part.capacity * offered.density;
        Host.Tap(KeyCode.F1);
        Host.Tap(KeyCode.F2);
        Host.Tap(KeyCode.KeypadPlus);
        Assert.Equal(new[] { "ZIL-3" }, Dispatcher.rivals.Select(r => r.name));
        Assert.Equal(prize, Dispatcher.moneyToGive);

        Assert.True(Host.Drive(30, 0));
        Assert.Equal(3000 + prize, Money, 2);
    }

    [Fact]
    public void Repair_is_not_offered_at_full_health_nor_without_money()
    {
        Play();
        Host.Drive(6, -3);
        // At full health repair is not offered, and with money at 0 neither repair nor the upgrade
        // can be bought.
        Assert.Equal("Грузовик не нуждается в ремонте", Text("serviceRepairText"));
        Assert.False(Shown("serviceRepairButton"));

        Host.Drive(6, -2);
        Host.Hit("ZIL-3", 2);
        GameObject.Find("Player").GetComponent<player>().money = 0;
        Host.Drive(6, -3);
        Assert.Equal("У вас недостаточно денег для ремонта", Text("serviceRepairText"));
        Assert.Equal("У вас недостаточно денег для улучшений", Text("serviceUpgradeText"));
        Assert.False(Shown("serviceRepairButton") || Shown("serviceUpgradeButton"));
    }

    [Fact]
    public void A_full_tank_is_not_refuelled()
    {
        Play();
        Host.Drive(6, 4);
        // Stepping out to (6, 3.4) and back to the pump finds a full tank, so there is no charge
        // and money stays 2970.
        Host.Drive(6, 3.4f);
        Host.Drive(6, 4);
        Assert.Equal("Бак полный", Text("topMessageText"));
        Assert.Equal(2970, Money);
    }

    [Fact]
    public void Harm_without_cargo_touches_only_the_truck()
    {
        Play();
        Host.Hit("ZIL-3", 2);
        // Without cargo, wholeness stays -1 while health drops to 90.
        Assert.Equal(90, Part.health);
        Assert.Equal(-1, Part.cargoWholeness);
    }

    [Fact]
    public void Loading_with_no_save_changes_nothing()
    {
        Play();
        Host.Tap(KeyCode.F3);
        Host.Drive(3, -3);
        Host.Tap(KeyCode.F2);
        // After F3, F2 leaves the truck at (3, 0, -3) and money at 3000, and no savedOnce key
        // exists.
        Assert.True(Vector3.Distance(new Vector3(3, 0, -3), At(Truck)) < 1e-3f);
        Assert.Equal(3000, Money);
        Assert.False(PlayerPrefs.HasKey("savedOnce"));
    }
}
