/*
 * Runs delivery races. It tracks which warehouse porches the player's car is inside, offers that
 * porch's cargo, and on start picks AI rivals, gives them and the player the same cargo, and ranks
 * everyone once a second by distance to the destination. Entering a porch selects a tentative
 * cargo, startRivalry locks it in, and reaching the destination city's zero porch either pays the
 * player and ends the race or halves the reward when a rival arrives first. Race state is saved
 * through dispatcherSerialized, which stores rivals and city by GameObject name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class dispatcher : MonoBehaviour
{
    #region varables
    /// <summary>
    /// Maximum distance from the player's car for chooseRivalsByDistance to pick a participant;
    /// also the radius of the editor gizmo circle.
    /// </summary>
    public float participantsSearchRadius;
    public Color color;
    [Header("Working process:")]
    public bool rivalry = false;
    /// <summary>
    /// The cargo on offer or being raced for; null means none, and startRivalry does nothing
    /// without it.
    /// </summary>
    public cargo cargo = null;
    public GameObject cargosDynamicsFolder;
    GameObject playerCar;
    GameObject citiesObject;
    city[] allexistingCities;
    GameObject participantsObject;
    participant[] allExistingParticipants;
    main main;
    [SerializeField]
    public List<participant> rivals;
    navigator navigator;
    /// <summary>
    /// Porches the player's car is currently inside; the offer is hidden only when the last one is
    /// left, so overlapping porches don't cancel each other.
    /// </summary>
    public List<anyPorch> visitingPorches = new List<anyPorch>();
    public city currentCity;
    [Header("Debug:")]
    public bool OUT = false; //debugging 
    UI ui;
    player player;
    /// <summary>
    /// Reward for the current race: set in startRivalry, halved for each rival that arrives first,
    /// scaled by cargo wholeness when paid.
    /// </summary>
    public float moneyToGive = 0;
    #endregion
    #region scenario functions
    // Start is called before the first frame update
    void Start()
    {
        main = GameObject.Find("GAME").GetComponent<main>();
        citiesObject = main.citiesObject;
        allexistingCities = citiesObject.GetComponentsInChildren<city>();
        participantsObject = main.participantsObject;
        allExistingParticipants = participantsObject.GetComponentsInChildren<participant>();
        playerCar = main.playerCar;
        ui = main.UIObject.GetComponent<UI>();
        // lateStart runs 0.1 s later, after the Start methods of the scene's other objects, before
        // cargos are spread and AI paths computed.
        Invoke("lateStart", .1f);
        navigator = GetComponent<navigator>();
        player = main.playerObject.GetComponent<player>();
    }
    void lateStart()
    {
        spreadCargos();
        // AI participants begin driving here only when the game does not open on the menu.
        if (!UI.showMenuAtStart)
        {
            foreach(participant p in allExistingParticipants)
                p.GetComponent<AIDrive>().findPath();
        }
    }
    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Plus) || Input.GetKeyDown(KeyCode.KeypadPlus))
        {
            if (cargo != null) startRivalry();
        }
    }
    public void tryStartingRivalry()
    {
        if (cargo != null) startRivalry();
    }
    void showRivalryInfo()
    {
        string mes = "On rivalry:\n";
        string buffer = string.Empty;
        List<participant> all = new List<participant>();

        foreach(participant p in rivals)
        {
            if(p.onRivalry)
                all.Add(p);
        }
        all.Add(playerCar.GetComponent<participant>());

        // Ranks the player and the rivals still racing by straight-line distance to the
        // destination, nearest first; the list is rebuilt on every call because InvokeRepeating
        // runs this once a second.
        all.Sort(delegate (participant x, participant y)
        {
            return Vector3.Distance(x.gameObject.GetComponent<carScript>().carTransform.position,
            cargo.destination.transform.position).CompareTo(
            Vector3.Distance(y.gameObject.GetComponent<carScript>().carTransform.position,
            cargo.destination.transform.position));
        });
        for (int i = 0; i < all.Count; i++)
        {
            mes += ((i + 1) + ". " + all[i].gameObject.name + '\n');
            // The player's index plus one and the field size go to the position display, e.g.
            // second of four shows 2 and 4.
            if(all[i].gameObject == main.playerCar)
                ui.positionMessage((i+1).ToString(), all.Count.ToString());
        }


        ui.rivalryMessage(mes);
    }
    public void onEnteredZeroPorch(participant car, zeroPorch por)
    {
        // Counts as a delivery only during a race, for a racing car carrying this exact cargo, at
        // the porch of the cargo's destination city.
        if (cargo != null && rivalry && car.cargo == cargo && cargo.destination == por.city && car.onRivalry)
        {
            if (car.gameObject == main.playerCar)
            {
                ui.rivalryMessage("Player delivered cargo");
                stopRivalry();
            }
            else
            {
                ui.rivalryMessage("Cargo delivered by " + car.gameObject.name);
                ui.showTopMes("Ваш конкурент только что прибыл. Поторапливайтесь");
                // Each rival that arrives first halves the player's reward: 100 becomes 50, then
                // 25 after a second rival.
                moneyToGive /= 2;
                removeFromRivalry(car);
            }
        }
    }

    public void onEnteredPorch(participant car, porch por)
    {
        if (car.gameObject == main.playerCar)
        {
            // Recorded here because chooseRivalsByDistance routes from currentCity.
            visitingPorches.Add(por);
            currentCity = por.city;
            ui.rivalryMessage("Player asks for " + por.cargoInPorch.cargoName + " to " + por.cargoInPorch.destination.cityName);

            // During a race the raced cargo stays locked; otherwise standing at a porch makes its
            // cargo the one the next startRivalry uses.
            if (!rivalry)
                cargo = por.cargoInPorch;
            ui.showCargoOffer(por.cargoInPorch);
        }
    }
    public void onLeftPorch(participant car, porch por)
    {
        if (car.gameObject == main.playerCar)
        {
            visitingPorches.Remove(por);
            if (visitingPorches.Count == 0)
            {
                ui.rivalryMessage("Player left warehouse");
                ui.hideCargoOffer();
                Debug.Log("left " + por);
                // Leaving every porch drops the tentative cargo unless a race already owns it.
                if (!rivalry)
                    cargo = null;
            }
        }
    }
    /// <summary>
    /// Unlike onLeftPorch, leaving a zero porch never clears the cargo.
    /// </summary>
    public void onLeftZeroPorch(participant car, zeroPorch por)
    {
        if (car.gameObject == main.playerCar)
        {
            visitingPorches.Remove(por);
            if (visitingPorches.Count == 0)
            {
                ui.rivalryMessage("Player left warehouse");
                ui.hideCargoOffer();
                Debug.Log("left " + por);
            }
        }
    }

    public void startRivalry()
    {
        // Won't start without a cargo and won't restart a race already running.
        if (cargo == null || rivalry) return;
        rivalry = true;

        // Route-and-radius selection comes first; if it yields nobody, the nearest
        // cargo.numberOfRivals participants are taken instead.
        if (chooseRivalsByDistance() == 0)
        {
            chooseRivalsByNumber();
        }

        if (OUT) Debug.Log("Take part:");

        if (OUT)
            foreach (participant p in rivals)
                Debug.Log(p.gameObject.name + ": " + Vector3.Distance(p.gameObject.GetComponent<carScript>().carTransform.position, playerCar.GetComponent<carScript>().carTransform.position));

        foreach (participant p in rivals)
            p.startRivalry(cargo);
        playerCar.GetComponent<participant>().startRivalry(cargo);

        // Reward = prize per ton × player capacity × cargo density, e.g. 10 × 5 × 2 = 100.
        moneyToGive = cargo.prizeForTon * playerCar.GetComponent<participant>().capacity * cargo.density;
        ui.cargoMessage(cargo);
        InvokeRepeating("showRivalryInfo", 1, 1);
    }
    int chooseRivalsByDistance()
    {//returns number of participants 
        // Starts from every participant found in the scene.
        List<participant> allAvailable = new List<participant>();
        for (int i = 0; i < allExistingParticipants.Length; i++)
        {
            allAvailable.Add(allExistingParticipants[i]);
        }
        Debug.Log("Existing participants:");
        foreach (participant p in allAvailable)
        {
            Debug.Log(p);
        }

        if (allAvailable.Count == 0)
        {
            Debug.Log("No participants found!");
            return 0;
        }

        allAvailable.Sort(
        delegate (participant x, participant y)
        {
            return Vector3.Distance(x.gameObject.GetComponent<carScript>().carTransform.position, playerCar.GetComponent<carScript>().carTransform.position).CompareTo(
            Vector3.Distance(y.gameObject.GetComponent<carScript>().carTransform.position, playerCar.GetComponent<carScript>().carTransform.position));
        }
        );

        Debug.Log("Sorted participants:");
        foreach (participant p in allAvailable)
        {
            Debug.Log(p + Vector3.Distance(p.gameObject.GetComponent<carScript>().carTransform.position, playerCar.GetComponent<carScript>().carTransform.position).ToString());
        }

        rivals = new List<participant>();
        // Route from the city of the porch the player last entered to the destination city, so
        // currentCity must already be set.
        path[] routeToDestination = navigator.findRouteTo(currentCity.driveway, cargo.destination.driveway);
        Debug.Log("Route to destination:");
        foreach(path p in routeToDestination)
        {
            Debug.Log(p);
        }

        Debug.Log("Choosing only on the ways:");
        foreach (participant p in allAvailable)
        {
            Debug.Log(p + " is on " + p.GetComponent<AIDrive>().path);
            bool isOnTheWay = false;
            // A participant is on the way when its AIDrive is currently on any path segment of
            // that route.
            foreach(path onTheWay in routeToDestination)
            {
                if (p.GetComponent<AIDrive>().path == onTheWay)
                {
                    isOnTheWay = true;
                    Debug.Log("is on the way");
                }
            }
            // Both conditions must hold: on the route and closer to the player's car than
            // participantsSearchRadius.
            if (isOnTheWay && Vector3.Distance(p.gameObject.GetComponent<carScript>().carTransform.position, playerCar.GetComponent<carScript>().carTransform.position) < participantsSearchRadius)
                rivals.Add(p);
        }

        return rivals.Count;
    }
    void chooseRivalsByNumber()
    {
        rivals = new List<participant>();
        for (int i = 0; i < allExistingParticipants.Length; i++)
        {
            rivals.Add(allExistingParticipants[i]);
        }

        if (rivals.Count == 0)
        {
            Debug.Log("No participants found!");
            return;
        }

        rivals.Sort(
        delegate (participant x, participant y)
        {
            return Vector3.Distance(x.gameObject.GetComponent<carScript>().carTransform.position, playerCar.GetComponent<carScript>().carTransform.position).CompareTo(
            Vector3.Distance(y.gameObject.GetComponent<carScript>().carTransform.position, playerCar.GetComponent<carScript>().carTransform.position));
        }
        );

        if (OUT)
            foreach (participant p in rivals)
                Debug.Log(p.gameObject.name + ": " + Vector3.Distance(p.gameObject.GetComponent<carScript>().carTransform.position, playerCar.GetComponent<carScript>().carTransform.position));

        // After the ascending sort, reversing puts the farthest first, so RemoveRange drops the
        // farthest ones, and the second reverse restores nearest-first order. For example, 6
        // participants and numberOfRivals 2 keeps the 2 nearest.
        rivals.Reverse();
        rivals.RemoveRange(0, allExistingParticipants.Length - cargo.numberOfRivals);
        rivals.Reverse();
    }

    public void spreadCargos()
    {
        //respawn dynamic cargos
        cargo[] allAddedCargos = cargosDynamicsFolder.GetComponentsInChildren<cargo>();
        // Spawned cargo objects under the dynamic folder are destroyed only when more than one is
        // present; each city then spreads its own cargos.
        if (allAddedCargos.Length > 1)
        {
            foreach (cargo c in allAddedCargos)
            {
                Destroy(c.gameObject);
            }
        }
        else
        {
            Debug.Log("no created cargos");
        }

        foreach (city c in allexistingCities)
        {
            c.spreadCargos();
        }
    }

    
    public void stopRivalry()
    {
        Debug.Log("giving player " + moneyToGive);
        // Payment is scaled by the player's cargo wholeness in percent: 50 at 80 % wholeness pays
        // 40.
        moneyToGive *= playerCar.GetComponent<participant>().cargoWholeness / 100f;
        player.money += moneyToGive;
        // removeFromRivalry only stops each participant; the list itself is cleared afterwards.
        foreach (participant p in rivals)
        {
            removeFromRivalry(p);
        }
        playerCar.GetComponent<participant>().stopRivalry();
        rivals.Clear();
        rivalry = false;
        // Clearing the cargo and the race flag before respawning cargos and saving means the saved
        // state holds no race.
        cargo = null;
        spreadCargos();
        CancelInvoke("showRivalryInfo");
        ui.cargoMessage(false);
        ui.positionMessage(string.Empty, string.Empty);
        main.GetComponent<saveAndLoad>().saveGame();
        ui.showTopMes("Плата за доставку: $" + moneyToGive + ". Игра сохранена");
    }
    public void removeFromRivalry(participant part)
    {
        if (rivals.Contains(part))
        {
            part.stopRivalry();
        }
    }
    /// <summary>
    /// Draws a circle of radius participantsSearchRadius around the player's car in 120 segments of
    /// 3 degrees each.
    /// </summary>
    public void OnDrawGizmosSelected()
    {
        try
        {
            Vector3 area = main.playerCar.GetComponent<carScript>().carTransform.position;
            int sectorsCount = 120;
            for (int i = 0; i < sectorsCount; i++)
            {
                Vector3 a = new Vector3(participantsSearchRadius, 0, 0);
                Vector3 b = new Vector3(participantsSearchRadius, 0, 0);

                a = Quaternion.Euler(0, 360 / sectorsCount * i, 0) * a + area;
                b = Quaternion.Euler(0, 360 / sectorsCount * (i + 1), 0) * b + area;

                Gizmos.color = color;

                Gizmos.DrawLine(a, b);
            }
        }
        catch
        {
            // main is assigned only in Start, so outside Play mode the block above throws and the
            // circle is centred using the main component on this same object.
            Vector3 area = GetComponent<main>().playerCar.GetComponent<carScript>().transform.position;
            int sectorsCount = 120;
            for (int i = 0; i < sectorsCount; i++)
            {
                Vector3 a = new Vector3(participantsSearchRadius, 0, 0);
                Vector3 b = new Vector3(participantsSearchRadius, 0, 0);

                a = Quaternion.Euler(0, 360 / sectorsCount * i, 0) * a + area;
                b = Quaternion.Euler(0, 360 / sectorsCount * (i + 1), 0) * b + area;

                Gizmos.color = color;

                Gizmos.DrawLine(a, b);
            }
        }
    }
    #endregion
    #region serialization
    public dispatcherSerialized getSerialized()
    {
        dispatcherSerialized output = new dispatcherSerialized(this);
        return output;
    }
    /// <summary>
    /// Restores race state from names. Rivals and city are looked up with GameObject.Find, which
    /// returns the first object with that name, so the names must be unique in the scene.
    /// </summary>
    public void setFromSerialized(dispatcherSerialized input, cargoSerialized cargoSerialized = null)
    {
        rivalry = input.rivalry;
        rivals = new List<participant>();
        foreach(string s in input.rivals)
        {
            rivals.Add(GameObject.Find(s).GetComponent<participant>());
        }
        if(!string.IsNullOrEmpty(input.currentCity))
            currentCity = GameObject.Find(input.currentCity).GetComponent<city>();
        else currentCity = null;
        moneyToGive = input.moneyToGive;


        if (cargoSerialized != null)
        {//cargo is not a delievered cargo, not player's
            // A fresh cargo object is built from the saved data, kept across scene loads and
            // parented to the dynamic cargo folder, and the once-a-second ranking restarts.
            GameObject newCargo = new GameObject();
            DontDestroyOnLoad(newCargo);
            newCargo.AddComponent<cargo>();
            newCargo.GetComponent<cargo>().setFromSerialized(cargoSerialized);
            newCargo.transform.SetParent(cargosDynamicsFolder.transform);
            cargo = newCargo.GetComponent<cargo>();
            ui.cargoMessage(cargo);
            InvokeRepeating("showRivalryInfo", 1, 1);
        }

    }
    #endregion
}
/// <summary>
/// Snapshot of the dispatcher for saving, with rivals and current city stored as GameObject names;
/// the empty constructor lets a serializer create it before filling fields.
/// </summary>
[Serializable]
public class dispatcherSerialized
{
    public bool rivalry = false;
    public List<string> rivals;
    public string currentCity;
    public float moneyToGive = 0;

    public dispatcherSerialized()
    {
    }
    public dispatcherSerialized(dispatcher input)
    {
        rivalry = input.rivalry;
        rivals = new List<string>();
        foreach(participant p in input.rivals)
        {
            rivals.Add(p.gameObject.name);
        }
        // A null city is stored as null, which setFromSerialized treats like an empty name.
        if(input.currentCity!=null)
            currentCity = input.currentCity.gameObject.name;
        else currentCity = null;
        moneyToGive = input.moneyToGive;
    }
}
