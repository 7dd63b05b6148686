/*
 * Draws a top-down minimap by re-spawning icon copies once a second for the scene's participants,
 * cities, repair stations and gas stations, and keeps the map camera above the player. Start
 * gathers all these objects once from containers on the main component, so objects added later, or
 * inactive at that moment, never get icons. slowUpdate removes the previous icons and calls the
 * draw methods, each of which clones a template icon and records it in allDrawnIcons, and then
 * moves the camera. Update only advances the timer that makes the destination city blink.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class miniMap : MonoBehaviour
{
    public GameObject playerIcon;
    public GameObject truckIcon;
    public GameObject rivalIcon;
    public GameObject cityIcon;
    public GameObject selectedCityIcon;
    public GameObject repairIcon;
    public GameObject gasStationIcon;
    public Camera mapCamera;
    public Canvas canvas;
    [Header("Order and beauty:")]
    public GameObject iconsSourceFolder;
    public GameObject dynamicIconsFolder;
    public GameObject canvasDynamic;

    main main;

    /// <summary>
    /// Holds every icon spawned by the draw methods; the next slowUpdate destroys them all before
    /// drawing again.
    /// </summary>
    List<GameObject> allDrawnIcons;
    GameObject[] allExistingParticipants;
    city[] allExistingCities;
    carScript playerCar;
    repairStation[] allExistingRepairs;
    gasStation[] allExistingGasStations;
    dispatcher dispatcher;

    /// <summary>
    /// Seconds since the selected city last showed its plain icon. Update adds frame time to it,
    /// and drawSelectedCity resets it.
    /// </summary>
    float cityBlinkTimer;

    // Start is called before the first frame update
    void Start()
    {
        main = GameObject.Find("GAME").GetComponent<main>();
        allDrawnIcons = new List<GameObject>();
        // Passing false excludes inactive children, so only participants that are active at Start
        // are tracked.
        participant[] tempParticipants = main.participantsObject.GetComponentsInChildren<participant>(false);
        allExistingParticipants = new GameObject[tempParticipants.Length];
        for (int i = 0; i < tempParticipants.Length; ++i)
            allExistingParticipants[i] = tempParticipants[i].gameObject;
        allExistingCities = main.citiesObject.GetComponentsInChildren<city>(false);
        allExistingRepairs = main.repairsObject.GetComponentsInChildren<repairStation>(false);
        allExistingGasStations = main.gasStationsObject.GetComponentsInChildren<gasStation>(false);
        playerCar = main.playerCar.GetComponent<carScript>();
        dispatcher = GameObject.Find("GAME").GetComponent<dispatcher>();

        // Redraws once per second, starting one second after Start.
        InvokeRepeating("slowUpdate", 1f, 1f);

        // Hides the template icons so that only the clones placed under dynamicIconsFolder appear.
        iconsSourceFolder.SetActive(false);
    }

    void slowUpdate()
    {
        {
            // Destroy removes each old icon at the end of the frame rather than at once.
            foreach (GameObject i in allDrawnIcons)
            {
                Destroy(i);
            }

            List<GameObject> allDrawnIconsUpd = new List<GameObject>();
            foreach (GameObject i in allDrawnIcons)
            {
                if (i != null)
                    allDrawnIconsUpd.Add(i);
            }
            allDrawnIcons = allDrawnIconsUpd;

            foreach (GameObject i in allExistingParticipants)
            {
                // Participants in a rivalry get the rival icon and all others get the truck icon;
                // the player's own icon is drawn next, with its heading.
                if (i.GetComponent<participant>().onRivalry == true)
                    drawRival(i.GetComponent<carScript>().carTransform.position);
                else
                    drawTruck(i.GetComponent<carScript>().carTransform.position);
            }
            drawPlayer(playerCar.carTransform.position, playerCar.carTransform.rotation);

            foreach (city i in allExistingCities)
            {
                // The destination city is highlighted only during a rivalry; otherwise every city
                // gets the plain icon.
                if (dispatcher.rivalry == true)
                {
                    if (dispatcher.cargo.destination == i)
                    {
                        drawSelectedCity(i);
                    }
                    else
                    {
                        drawCity(i);
                    }
                }
                else
                {
                    drawCity(i);
                }
            }

            foreach (repairStation i in allExistingRepairs)
            {
                drawRepair(i.gameObject.transform.position);
            }

            foreach (gasStation i in allExistingGasStations)
            {
                drawGasStation(i.gameObject.transform.position);
            }
        }
        // Moves the map camera over the player horizontally while keeping the camera's own height.
        Vector3 CorrectPosition = playerCar.carTransform.position;
        CorrectPosition.y = mapCamera.transform.position.y;
        mapCamera.transform.position = CorrectPosition;
    }

    public void Update()
    {
        cityBlinkTimer += Time.deltaTime;
    }

    /// <summary>
    /// Unlike the other draw methods, the player icon takes the car's rotation so it shows heading,
    /// and its height is based on the truck template.
    /// </summary>
    public void drawPlayer(Vector3 position, Quaternion rotation)
    {
        {
            Vector3 ProcessedPosition = position;
            // Icon height is the template's height minus the object's height: a template at 50 and
            // a car at 2 gives 48.
            ProcessedPosition.y = truckIcon.transform.position.y - ProcessedPosition.y;
            GameObject icon = Instantiate(playerIcon, ProcessedPosition, rotation);
            allDrawnIcons.Add(icon);
            icon.transform.SetParent(dynamicIconsFolder.transform);
        }
    }

    public void drawTruck(Vector3 position)
    {
        {
            Vector3 ProcessedPosition = position;
            ProcessedPosition.y = truckIcon.transform.position.y - ProcessedPosition.y;
            Quaternion rotation = truckIcon.transform.rotation;
            GameObject icon = Instantiate(truckIcon, ProcessedPosition, rotation);
            allDrawnIcons.Add(icon);
            icon.transform.SetParent(dynamicIconsFolder.transform);
        }
    }

    public void drawRival(Vector3 position)
    {
        {
            Vector3 ProcessedPosition = position;
            ProcessedPosition.y = rivalIcon.transform.position.y - ProcessedPosition.y;
            Quaternion rotation = rivalIcon.transform.rotation;
            GameObject icon = Instantiate(rivalIcon, ProcessedPosition, rotation);
            allDrawnIcons.Add(icon);
            icon.transform.SetParent(dynamicIconsFolder.transform);
        }
    }

    public void drawRepair(Vector3 position)
    {
        {
            Vector3 ProcessedPosition = position;
            ProcessedPosition.y = repairIcon.transform.position.y - ProcessedPosition.y;
            Quaternion rotation = repairIcon.transform.rotation;
            GameObject icon = Instantiate(repairIcon, ProcessedPosition, rotation);
            allDrawnIcons.Add(icon);
            icon.transform.SetParent(dynamicIconsFolder.transform);
        }
    }

    public void drawGasStation(Vector3 position)
    {
        {
            Vector3 ProcessedPosition = position;
            ProcessedPosition.y = gasStationIcon.transform.position.y - ProcessedPosition.y;
            Quaternion rotation = gasStationIcon.transform.rotation;
            GameObject icon = Instantiate(gasStationIcon, ProcessedPosition, rotation);
            allDrawnIcons.Add(icon);
            icon.transform.SetParent(dynamicIconsFolder.transform);
        }
    }

    public void drawCity(city city)
    {
        {
            Vector3 ProcessedPosition = city.transform.position;
            ProcessedPosition.y = cityIcon.transform.position.y - ProcessedPosition.y;
            Quaternion rotation = cityIcon.transform.rotation;
            GameObject icon = Instantiate(cityIcon, ProcessedPosition, rotation);
            allDrawnIcons.Add(icon);
            icon.transform.SetParent(dynamicIconsFolder.transform);

            // Labels the city icon with the city's name, so the template must have a Text child.
            icon.GetComponentInChildren<Text>().text = city.cityName;
        }
    }

    public void drawSelectedCity(city city)
    {
        {
            Vector3 ProcessedPosition = city.transform.position;
            ProcessedPosition.y = selectedCityIcon.transform.position.y - ProcessedPosition.y;
            // The rotation is taken from the plain city template for both variants.
            Quaternion rotation = cityIcon.transform.rotation;
            // With redraws about one second apart, the timer reads near 1 on one tick and near 2
            // on the next. The highlighted and plain icons therefore roughly alternate each
            // second, and the tick that shows the plain icon resets the timer.
            if (cityBlinkTimer < 1.9)
            {
                GameObject icon = Instantiate(selectedCityIcon, ProcessedPosition, rotation);
                allDrawnIcons.Add(icon);
                icon.transform.SetParent(dynamicIconsFolder.transform);
                icon.GetComponentInChildren<Text>().text = city.cityName;
            }
            else
            {
                cityBlinkTimer = 0;
                GameObject icon = Instantiate(cityIcon, ProcessedPosition, rotation);
                allDrawnIcons.Add(icon);
                icon.transform.SetParent(dynamicIconsFolder.transform);
                icon.GetComponentInChildren<Text>().text = city.cityName;
            }
        }
    }
}
