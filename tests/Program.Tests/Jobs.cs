/*
 * Plays each feature end to end through the running game: menus, driving, HUD, cargo offers,
 * races, delivery, damage, stations, towing, drowning, save and load, settings, pause, minimap, AI
 * traffic, traffic lights, cameras, music and the tunnel. Every test inherits a freshly started
 * game from Game and stays at the start menu unless it calls Play or AtPorchWithCargo. Tests act
 * through Host and Input, then read the scene back by object name. Money starts at 3000, and each
 * cost is checked as a difference from that.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One test a job of the design, played through the world as the game joins it.
public class Jobs : Game
{
    [Fact]
    public void Start_shows_the_start_menu_paused_and_offers_load_once_saved()
    {
        // A new game opens paused on the start menu, and Load stays disabled because the
        // constructor removed any save.
        Assert.True(Shown("startMenu"));
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("Грузовики 0.1", Text("startVersion"));
        Assert.False(Any("startMenuLoadButton").GetComponent<Button>().interactable);

        // After F1 and a restart, the Load button becomes usable.
        Host.Tap(KeyCode.F1);
        Host.Start();
        Assert.True(Any("startMenuLoadButton").GetComponent<Button>().interactable);

        Play();
        Assert.False(Shown("startMenu"));
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void Drive_keys_take_over_from_the_autopilot_and_work_the_wheels_and_lights()
    {
        Play();
        // The truck starts on autopilot, and the first W tap hands control to manualDrive.
        Assert.True(Truck.GetComponent<AIDrive>().enabled);
        Host.Tap(KeyCode.W);
        Assert.False(Truck.GetComponent<AIDrive>().enabled);
        Assert.True(Truck.GetComponent<manualDrive>().enabled);

        // Press holds W down through the wait until Release, so motor torque can build up.
        Input.Press(KeyCode.W);
        Host.Wait(0.5f);
        Assert.True(Wheel(Truck, "wheelRL").motorTorque > 0);
        Input.Release(KeyCode.W);
        Input.Press(KeyCode.S);
        Host.Wait(0.1f);
        // Braking with S sets the rear wheel's brake torque to exactly 35 and lights the brake
        // lamps.
        Assert.Equal(35, Wheel(Truck, "wheelRR").brakeTorque);
        Assert.True(Light(Truck, "brakeLights").activeSelf);
        Input.Release(KeyCode.S);
        Input.Press(KeyCode.A);
        Host.Wait(0.2f);
        Assert.True(Wheel(Truck, "wheelFL").steerAngle < -5);
        // Left steering gives a negative angle and right steering a positive one. The wait between
        // them keeps the two presses apart.
        Input.Release(KeyCode.A);
        Host.Wait(0.2f);
        Input.Press(KeyCode.D);
        Host.Wait(0.2f);
        Assert.True(Wheel(Truck, "wheelFR").steerAngle > 5);
        Input.Release(KeyCode.D);

        // Z selects reverse, after which W gives negative motor torque. Q leaves reverse and turns
        // off the reverse lights.
        Host.Tap(KeyCode.Z);
        Host.Wait(0.1f);
        Assert.True(Light(Truck, "reverseLights").activeSelf);
        Input.Press(KeyCode.W);
        Host.Wait(1.5f);
        Assert.True(Wheel(Truck, "wheelRL").motorTorque < 0);
        Input.Release(KeyCode.W);
        Host.Tap(KeyCode.Q);
        Host.Wait(0.1f);
        Assert.False(Light(Truck, "reverseLights").activeSelf);
    }

    [Fact]
    public void Speed_and_fuel_show_on_the_HUD_and_an_empty_tank_stops_the_truck_with_hazard_lights()
    {
        Play();
        // At (3, -3) the HUD reads a speed of 50. After 0.2 s the fuel is below 99.5 and the HUD
        // shows it rounded, so 99.4 shows as 99.
        Host.Drive(3, -3);
        Assert.Equal("50", Text("speed"));
        Host.Wait(0.2f);
        Assert.True(Part.fuel < 99.5f);
        Assert.Equal(Mathf.Round(Part.fuel).ToString(), Text("fuel"));

        // With only 0.2 fuel the truck cannot reach z = 10. Drive reports false, the truck stays
        // short of z = 0, the HUD shows 0 and both blinkers come on within a second.
        Part.fuel = 0.2f;
        Assert.False(Host.Drive(3, 10));
        Assert.True(At(Truck).z < 0);
        Assert.Equal("0", Text("fuel"));
        Assert.True(WaitFor(() => Light(Truck, "leftBlinker").activeSelf && Light(Truck, "rightBlinker").activeSelf, 1));
    }

    [Fact]
    public void A_porch_offers_its_cargo_scrolls_a_long_name_and_hides_the_offer_on_leaving()
    {
        AtPorchWithCargo();
        // The offer derives mass as volume × 1.5 and the maximum prize as mass × 12. A volume of
        // 45.67 gives 68.505 and 822.06, compared as float strings.
        cargo offered = Get<porch>("A-porch").cargoInPorch;
        Assert.Equal("Стройматериалы", offered.cargoName);
        Assert.True(Shown("order"));
        Assert.Equal("Бологое", Text("cargoOfferDestination"));
        Assert.Equal((45.67f * 1.5f).ToString(), Text("cargoOfferMass"));
        Assert.Equal((45.67f * 1.5f * 12f).ToString(), Text("cargoOfferMaxPrize"));
        Assert.Equal("45.67", Text("cargoOfferVolume"));
        Assert.Equal("20", Text("cargoOfferFragility"));
        // The name field shows a moving slice of the name. First it is a space and seven letters,
        // and 1.1 s later the slice has moved on by one letter.
        string first = Text("cargoOfferName");
        Host.Wait(1.1f);
        Assert.Equal(" Стройма", first);
        Assert.Equal("Стройм", Text("cargoOfferName").Substring(0, 6));

        // Driving on to z = -3 leaves the porch and hides the offer.
        Host.Drive(0, -3);
        Assert.False(Shown("order"));
    }

    [Fact]
    public void A_race_takes_the_near_rivals_on_the_route_routes_them_shows_the_standings_and_starts_once()
    {
        AtPorchWithCargo();
        // KeypadPlus starts the race. The rivals are sorted by name here because their order is
        // not fixed.
        Host.Tap(KeyCode.KeypadPlus);
        Assert.True(Dispatcher.rivalry);
        Assert.Equal(new[] { "ZIL-1", "ZIL-3" }, Dispatcher.rivals.Select(r => r.name).OrderBy(n => n));
        AIDrive zil1 = Get<AIDrive>("ZIL-1");
        Assert.True(Get<participant>("ZIL-1").onRivalry);
        // A chosen rival stops roaming and follows A-B then B-entry, while ZIL-2 is not taken.
        Assert.False(zil1.randomRoads);
        Assert.Equal(new[] { "A-B", "B-entry" }, zil1.paths.Select(p => p.name));
        Assert.False(Get<participant>("ZIL-2").onRivalry);

        // After 1.1 s the standings read place 3 of 3.
        Host.Wait(1.1f);
        Assert.Equal("3", Text("rivalPosition"));
        Assert.Equal("из", Text("rivalIZ"));
        Assert.True(Shown("rivalIZ"));
        Assert.Equal("3", Text("rivalQuantity"));

        // A second KeypadPlus after the hit leaves wholeness at the 80 that the hit left, so the
        // race does not start over.
        Host.Hit("ZIL-3", 2);
        Host.Tap(KeyCode.KeypadPlus);
        Assert.Equal(80, Part.cargoWholeness);
    }

    [Fact]
    public void Delivery_pays_the_prize_by_wholeness_halved_when_a_rival_came_first_then_saves_and_offers_anew()
    {
        AtPorchWithCargo();
        cargo taken = Get<porch>("A-porch").cargoInPorch;
        // The race is started through the dispatcher method directly, and then one hit harms the
        // cargo.
        Host.Click("GAME", "tryStartingRivalry");
        Host.Hit("ZIL-3", 2);
        // The expected payout is the full prize, halved, then scaled by wholeness. After one hit
        // wholeness is 80, so the payout is 0.4 of the full prize.
        float prize = taken.prizeForTon * Part.capacity * taken.density;
        prize /= 2;
        prize *= Part.cargoWholeness / 100f;

        // Driving to (30, 0) delivers: money grows by the payout to two decimals, the race ends
        // and the game saves. The porch offers a new cargo, and the old one is destroyed, which
        // Unity's == null reports.
        Assert.True(Host.Drive(30, 0));
        Assert.Equal(3000 + prize, Money, 2);
        Assert.StartsWith("Плата за доставку: $" + prize, Text("topMessageText"));
        Assert.False(Dispatcher.rivalry);
        Assert.True(PlayerPrefs.HasKey("savedOnce"));
        Assert.NotSame(taken, Get<porch>("A-porch").cargoInPorch);
        Assert.True(taken == null);
    }

    [Fact]
    public void Collisions_harm_the_truck_and_the_cargo_above_the_threshold()
    {
        AtPorchWithCargo();
        Host.Tap(KeyCode.KeypadPlus);
        // A hit of strength 0.5 does no harm. A hit of strength 2 takes 10 health and 20 cargo
        // wholeness, and the HUD shows both after 0.3 s.
        Host.Hit("ZIL-3", 0.5f);
        Assert.Equal(100, Part.health);
        Host.Hit("ZIL-3", 2);
        Assert.Equal(90, Part.health);
        Assert.Equal(80, Part.cargoWholeness);
        Host.Wait(0.3f);
        Assert.Equal("90", Text("health"));
        Assert.Equal("80", Text("cargoWholeness"));
    }

    [Fact]
    public void Gas_station_refuels_for_money_and_says_when_money_is_short()
    {
        Play();
        // At the gas station (6, 4), filling to 100 costs 30, taking 3000 to 2970. The truck then
        // leaves for (6, 2) and returns with only 5, which is refused, leaving fuel and money
        // unchanged.
        Host.Drive(6, 4);
        Assert.Equal(100, Part.fuel);
        Assert.Equal(2970, Money);
        Assert.Equal("Плата за заправку: $30", Text("topMessageText"));

        Host.Drive(6, 2);
        GameObject.Find("Player").GetComponent<player>().money = 5;
        Host.Drive(6, 4);
        Assert.Equal("Недостаточно денег для заправки", Text("topMessageText"));
        Assert.Equal(5, Money);
        Assert.True(Part.fuel < 100);
    }

    [Fact]
    public void Repair_station_repairs_and_upgrades_within_their_limits_and_hides_on_leaving()
    {
        Play();
        Host.Hit("ZIL-3", 2);
        // At the repair station (6, -3), repair costs 50 and the upgrade 1000, so 3000 becomes
        // 2950 and then 1950. After each purchase the offer text changes, and the repair button
        // hides.
        Host.Drive(6, -3);
        Assert.True(Shown("service"));
        Assert.Equal("Отремонтировать грузовик до 100% за 50?", Text("serviceRepairText"));
        Assert.Equal("Улучшить работу двигателя до 100% за 1000?", Text("serviceUpgradeText"));

        Host.Click("UI", "serviceRepair");
        Assert.Equal(100, Part.health);
        Assert.Equal(2950, Money);
        Assert.Equal("Грузовик не нуждается в ремонте", Text("serviceRepairText"));
        Assert.False(Shown("serviceRepairButton"));
        Assert.Equal("Ваш грузовик отремонтирован", Text("topMessageText"));

        Host.Click("UI", "serviceUpgrade");
        Assert.Equal(1, Truck.GetComponent<manualDrive>().maxFromCarTorque);
        Assert.Equal(1950, Money);
        Assert.Equal("Двигатель работает на максимальной мощности", Text("serviceUpgradeText"));

        Host.Drive(6, -2);
        Assert.False(Shown("service"));
    }

    [Fact]
    public void Tow_truck_puts_the_truck_on_the_nearest_road_for_a_charge_or_fails_without_money()
    {
        Play();
        Host.Hit("ZIL-3", 2);
        // Off the road at (-3, -3), the tow puts the truck at the origin, refills fuel, repairs it
        // and charges 1000.
        Host.Drive(-3, -3);
        Host.Click("UI", "call911");
        Assert.Equal("Мы поставим вас на дорогу, дольем немного топлива и сделаем несложный ремонт за $1000", Text("dialogueMenuText"));
        Host.Click("UI", "onDialogueYes");
        Assert.True(At(Truck).magnitude < 1e-4f);
        Assert.Equal(2000, Money);
        Assert.Equal(100, Part.health);
        Assert.Equal(100, Part.fuel);
        Assert.Equal("Плата за вызов: 1000", Text("topMessageText"));

        // At 1000 a call, the remaining 2000 pays for two calls. Money ends at 0 and the fail menu
        // shows.
        for (int i = 0; i < 3; i++)
        {
            Host.Click("UI", "call911");
            Host.Click("UI", "onDialogueYes");
        }
        Assert.True(Shown("failMenu"));
        Assert.Equal("У вас не осталось денег", Text("failMenuText"));
        Assert.Equal(0, Money);
    }

    [Fact]
    public void The_lake_drowns_the_truck()
    {
        Play();
        // Drive reports false when the truck sinks in the lake at (-6, -6), and the fail menu
        // pauses the game.
        Assert.False(Host.Drive(-6, -6));
        Assert.True(Shown("failMenu"));
        Assert.Equal("Грузовик утонул", Text("failMenuText"));
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void Save_and_load_bring_back_money_cargo_race_and_every_truck_with_its_route()
    {
        AtPorchWithCargo();
        Host.Tap(KeyCode.KeypadPlus);
        // The save holds the porch position, money of 3000, the race and ZIL-1's place. Refuelling
        // afterwards spends 30, and F2 brings all of it back, with the dispatcher and ZIL-1
        // sharing one cargo object.
        Host.Wait(2);
        Host.Click("UI", "saveGame");
        Assert.Equal("Сохранить игру?", Text("dialogueMenuText"));
        Host.Click("UI", "onDialogueYes");
        Assert.Equal("Игра сохранена", Text("topMessageText"));
        Vector3 zil1 = At(GameObject.Find("ZIL-1"));

        Host.Drive(6, 4);
        Host.Wait(3);
        Assert.Equal(2970, Money);

        Host.Tap(KeyCode.F2);
        Assert.Equal(3000, Money);
        Assert.True(Vector3.Distance(new Vector3(0, 0, -1.5f), At(Truck)) < 1e-3f);
        Assert.True(Vector3.Distance(zil1, At(GameObject.Find("ZIL-1"))) < 0.05f);
        Assert.True(Dispatcher.rivalry);
        Assert.Equal("Стройматериалы", Dispatcher.cargo.cargoName);
        Assert.True(Get<participant>("ZIL-1").onRivalry);
        Assert.Same(Dispatcher.cargo, Get<participant>("ZIL-1").cargo);
        Assert.Equal(new[] { "A-B", "B-entry" }, Get<AIDrive>("ZIL-1").paths.Select(p => p.name));

        // Loading through the start menu after a restart also restores the race, so delivering
        // still pays.
        Host.Start();
        Host.Click("UI", "loadGame");
        Host.Drive(30, 0);
        Assert.True(Money > 3000);
    }

    [Fact]
    public void Settings_show_current_values_apply_and_save_revert_and_load_at_start()
    {
        Host.Click("UI", "showSettingsMenu");
        // The defaults are 20 for camera range and 150 for steering, and the music-on button is
        // disabled at the start.
        Assert.Equal("20", Text("settingsCameraRangeValue"));
        Assert.Equal("150", Text("settingsSteeringIncValue"));
        Assert.False(Any("settingsMusicOn").GetComponent<Button>().interactable);

        // Pressing the slider with the mouse at x = 90 sets 50, and revert restores 20. Hiding
        // with true applies the values to the camera and music.
        Input.mousePosition = new Vector3(90, 0, 0);
        Host.Click("settingsCameraRange", "onSilderPressed");
        Host.Click("settingsMusic", "setValue", "false");
        Assert.Equal("50", Text("settingsCameraRangeValue"));
        Host.Click("UI", "revertSettingsMenu");
        Assert.Equal("20", Text("settingsCameraRangeValue"));
        Host.Click("settingsCameraRange", "onSilderPressed");
        Host.Click("settingsMusic", "setValue", "false");
        Host.Click("UI", "hideSettingsMenu", "true");
        Assert.Equal(50, GameObject.Find("GAME").GetComponent<main>().playerInnerCamera.farClipPlane);
        Assert.False(GameObject.Find("GAME").GetComponent<main>().music);

        // After a restart, the saved settings are read back into both cameras and the menu.
        Host.Start();
        main main = GameObject.Find("GAME").GetComponent<main>();
        Assert.Equal(50, main.playerInnerCamera.farClipPlane);
        Assert.Equal(50, main.playerOuterCamera.farClipPlane);
        Assert.False(main.music);
        Host.Click("UI", "showSettingsMenu");
        Assert.Equal("50", Text("settingsCameraRangeValue"));
    }

    [Fact]
    public void Pause_resume_restart_and_exit_go_through_their_menus_and_dialogues()
    {
        Play();
        Host.Wait(0.5f);
        // Escape pauses and shows the pause menu, and Play resumes at normal speed.
        Host.Tap(KeyCode.Escape);
        Assert.True(Shown("pauseMenu"));
        Assert.Equal(0, Time.timeScale);
        Host.Tap(KeyCode.F1);
        Play();
        Assert.Equal(1, Time.timeScale);

        GameObject before = GameObject.Find("GAME");
        // Restart needs confirmation. Afterwards the old GAME object is destroyed, and the new
        // game runs without the start menu, saying the last save can still be loaded.
        Host.Click("UI", "restartGame");
        Assert.Equal("Перезапустить игру?", Text("dialogueMenuText"));
        Host.Click("UI", "onDialogueYes");
        Host.Wait(0.5f);
        Assert.True(before == null);
        Assert.False(Shown("startMenu"));
        Assert.Equal(1, Time.timeScale);
        Assert.Equal("(вы все еще можете загрузить последнее сохранение)", Text("topMessageText"));

        // Exit asks about saving first, and quitting is requested only after the yes.
        Host.Click("UI", "exitGame");
        Assert.Equal("Сохранить игру перед выходом?", Text("dialogueMenuText"));
        Assert.False(Application.quitRequested);
        Host.Click("UI", "onDialogueYes");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void Minimap_draws_icons_blinks_the_destination_cycles_with_tab_and_draws_the_path()
    {
        AtPorchWithCargo();
        Host.Wait(1);
        Transform icons = Any("Icons").transform;
        // GetComponentsInChildren includes the Icons object itself, so one is subtracted along
        // with two more, leaving 8 icons.
        Assert.Equal(8, icons.GetComponentsInChildren<Transform>().Length - 1 - 2);
        Assert.Contains("Арзамас", icons.GetComponentsInChildren<Text>().Select(t => t.text));

        Host.Tap(KeyCode.KeypadPlus);
        // Over four one-second samples, the destination icon must appear in some and be missing in
        // others.
        bool selected = false, plain = false;
        for (int second = 0; second < 4; second++)
        {
            Host.Wait(1);
            bool now = icons.GetComponentsInChildren<Transform>().Any(t => t.name == "selectedCityIcon(Clone)");
            selected |= now;
            plain |= !now;
        }
        Assert.True(selected && plain);

        // Tab cycles the minimap from full, to hidden, to fragment.
        Host.Tap(KeyCode.Tab);
        Assert.True(Shown("minimapFullObject") && !Shown("minimapFragmentObject"));
        Host.Tap(KeyCode.Tab);
        Assert.False(Shown("minimapFullObject") || Shown("minimapFragmentObject"));
        Host.Tap(KeyCode.Tab);
        Assert.True(Shown("minimapFragmentObject"));

        // During the race the path line has two points, the second at (2, 0, 0).
        LineRenderer line = Any("MapPath").GetComponent<LineRenderer>();
        Assert.Equal(2, line.positionCount);
        Assert.Equal(new Vector3(2, 0, 0), line.GetPosition(1));
    }

    [Fact]
    public void AI_stops_at_the_red_stopper_goes_on_green_and_runs_the_red_when_crazy()
    {
        Play();
        // From (11, -1), ZIL-3 must brake at the red stopper within 13 s, with no motor torque.
        Host.Drive(11, -1);
        GameObject zil3 = GameObject.Find("ZIL-3");
        Assert.True(WaitFor(() => Wheel(zil3, "wheelRL").brakeTorque > 0, 13));
        Assert.Equal(0, Wheel(zil3, "wheelRL").motorTorque);
        Assert.True(Any("Stopper").activeInHierarchy);

        // When let through, it drives without braking, then brakes again at the next red.
        Assert.True(WaitFor(() => Wheel(zil3, "wheelRL").motorTorque > 0, 7));
        Assert.Equal(0, Wheel(zil3, "wheelRL").brakeTorque);
        Assert.True(WaitFor(() => Wheel(zil3, "wheelRL").brakeTorque > 0, 7));
        Assert.True(Any("Stopper").activeInHierarchy);

        // Once the stopper is down, craziness 3 keeps ZIL-3 driving through the next red. A second
        // after the stopper returns, it has motor torque and no brake.
        Assert.True(WaitFor(() => !Any("Stopper").activeInHierarchy, 7));
        zil3.GetComponent<AIDrive>().setCraziness(3);
        Assert.True(WaitFor(() => Any("Stopper").activeInHierarchy, 7));
        Host.Wait(1);
        Assert.Equal(0, Wheel(zil3, "wheelRL").brakeTorque);
        Assert.True(Wheel(zil3, "wheelRL").motorTorque > 0);
    }

    [Fact]
    public void AI_drives_its_route_virtually_when_far_hides_far_tiles_and_turns_at_random_with_blinkers()
    {
        Play();
        Host.Drive(11, -1);
        GameObject zil1 = GameObject.Find("ZIL-1");
        AIDrive ai1 = zil1.GetComponent<AIDrive>();
        // With the truck at (11, -1), ZIL-1 moves virtually, and the far tile is hidden.
        Assert.True(ai1.virtualMovement);
        Assert.False(Shown("Tile-far"));
        Assert.True(Shown("Tile-near"));
        Vector3 left = At(zil1);
        // The loop records ZIL-1's last virtual position. When real driving resumes on B-A, the
        // car must be within 0.05 of that position.
        Assert.True(WaitFor(() => { if (!ai1.virtualMovement) return true; left = At(zil1); return false; }, 60));
        Assert.Equal("B-A", ai1.path.name);
        Assert.True(Vector3.Distance(left, At(zil1)) < 0.05f);

        // Near the origin, any traffic car that has chosen its next road must blink left for A-B
        // or right for A-B-long within a second.
        Host.Drive(-7, -1);
        GameObject turning = null;
        Assert.True(WaitFor(() => (turning = Any("TrafficDynamic").GetComponentsInChildren<AIDrive>()
            .Select(a => a.gameObject).FirstOrDefault(g => At(g).magnitude < 0.1f && g.GetComponent<AIDrive>().decidedWhereToTurn)) != null, 60));
        AIDrive ai = turning.GetComponent<AIDrive>();
        Assert.Contains(ai.nextPath.name, new[] { "A-B", "A-B-long" });
        string blinker = ai.nextPath.name == "A-B" ? "leftBlinker" : "rightBlinker";
        Assert.True(WaitFor(() => Light(turning, blinker).activeSelf, 1));
    }

    [Fact]
    public void Traffic_light_goes_street_yellow_avenue_and_back()
    {
        Play();
        Assert.True(Shown("Street") && !Shown("Avenue") && !Shown("Yellow"));
        // From the cumulative waits, yellow joins the street light by 5.2 s, the avenue alone is
        // lit by 6.3 s, and the street again by 12.5 s.
        Host.Wait(5.2f);
        Assert.True(Shown("Yellow") && Shown("Street"));
        Host.Wait(1.1f);
        Assert.True(Shown("Avenue") && !Shown("Street") && !Shown("Yellow"));
        Host.Wait(6.2f);
        Assert.True(Shown("Street") && !Shown("Avenue"));
    }

    [Fact]
    public void Traffic_spawns_around_the_truck_from_the_prefab_and_is_cleaned_up_when_far()
    {
        Play();
        Host.Wait(5.5f);
        // After 5.5 s a traffic car is cloned under TrafficDynamic while the template stays
        // inactive. Its body is parented to the clone, and it is between 6.04 and 8.34 from the
        // truck.
        GameObject car = Any("TrafficDynamic").transform.Find("TrafficCar(Clone)").gameObject;
        Assert.Same(car.transform, car.GetComponent<carScript>().bodyBase.transform.parent);
        Assert.False(GameObject.Find("GAME").GetComponent<main>().trafficObject.activeSelf);
        float distance = Vector3.Distance(At(car), At(Truck));
        Assert.InRange(distance, 8.34f - 2.3f, 8.34f);

        // Driving away to (-2, -6) destroys that car within 0.1 s.
        Host.Drive(-2, -6);
        Host.Wait(0.1f);
        Assert.True(car == null);
    }

    [Fact]
    public void Cameras_switch_turn_with_a_drag_and_ease_back_the_sky_turns_and_settings_scroll()
    {
        Play();
        // V toggles between the outer and inner cameras.
        Host.Tap(KeyCode.V);
        Assert.True(Shown("OuterCamera") && !Shown("InnerCamera"));
        Host.Tap(KeyCode.V);
        Assert.True(Shown("InnerCamera") && !Shown("OuterCamera"));

        Input.mousePosition = Vector3.zero;
        Host.Click("InnerCamera", "Begin");
        // A drag to x = -300 gives an inner yaw of 10 degrees, and after release it eases back
        // near zero within 3 s.
        Input.mousePosition = new Vector3(-300, 50, 0);
        Host.Wait(0.1f);
        Assert.Equal(10, Any("InnerYaw").transform.localRotation.eulerAngles.y, 1);
        Host.Click("InnerCamera", "End");
        Host.Wait(3);
        Assert.True(Any("InnerYaw").transform.localRotation.y < 0.01f);
        Host.Tap(KeyCode.V);
        Input.mousePosition = Vector3.zero;
        Host.Click("OuterCamera", "Begin");
        // On the outer camera, a drag to x = 1000 gives 57.3 degrees and also turns the sky.
        Input.mousePosition = new Vector3(1000, 0, 0);
        Host.Wait(0.1f);
        Assert.Equal(57.3f, Any("OuterYaw").transform.localRotation.eulerAngles.y, 1);
        Host.Click("OuterCamera", "End");
        Assert.True(Any("Sky").transform.rotation.eulerAngles.z > 1);

        Host.Click("UI", "showSettingsMenu");
        Host.Wait(0.5f);
        Transform content = Any("settingsContent").transform;
        // The settings list starts between -60 and -40, and dragging up by 500 stops it at 0.
        Assert.InRange(content.localPosition.y, -60, -40);
        Input.mousePosition = Vector3.zero;
        Host.Click("settingsContent", "Begin");
        Input.mousePosition = new Vector3(0, 500, 0);
        Host.Wait(0.1f);
        Assert.Equal(0, content.localPosition.y);
    }

    [Fact]
    public void Music_plays_a_random_track_then_the_next_and_is_muted_by_settings()
    {
        Play();
        AudioSource audio = GameObject.Find("Music").GetComponent<AudioSource>();
        // A track starts within 3.5 s and stops after its clip length, and the next one starts
        // within 3 s. With music off, nothing plays for 10 s.
        Host.Wait(3.5f);
        Assert.True(audio.isPlaying);
        Host.Wait(audio.clip.length);
        Assert.False(audio.isPlaying);
        Host.Wait(3);
        Assert.True(audio.isPlaying);

        Host.Click("UI", "showSettingsMenu");
        Host.Click("settingsMusic", "setValue", "false");
        Host.Click("UI", "hideSettingsMenu", "true");
        Host.Wait(10);
        Assert.False(audio.isPlaying);
    }

    [Fact]
    public void Touching_the_tunnel_hides_and_shows_world_parts()
    {
        Play();
        Host.Hit("Tunnel", 1);
        // Touching the tunnel turns off every renderer in the near tile, inactive ones included,
        // while the far tile's renderers stay on.
        Assert.All(Any("Tile-near").GetComponentsInChildren<MeshRenderer>(true), r => Assert.False(r.enabled));
        Assert.All(Any("Tile-far").GetComponentsInChildren<MeshRenderer>(true), r => Assert.True(r.enabled));
    }
}
