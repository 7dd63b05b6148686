/*
 * Keeps AI traffic around the player's car. Path nodes in a ring between spawnMaxRadius -
 * spawnRadiusWideness and spawnMaxRadius are spawn candidates, and a random car template is cloned
 * at one every spawnInterval seconds while fewer than maxTrafficNumber cars exist. cleanFarCars
 * removes cars that leave the outer circle or tip over inside the ring. A start-up mode grows the
 * radius over several frames so the whole area fills, not just the ring, and returnPlayerOnRoad
 * moves the player's car to the nearest path node.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class spawnTraffic : MonoBehaviour
{
    /// <summary>
    /// Seconds between spawn attempts; spawnTimer is compared against it.
    /// </summary>
    public int spawnInterval = 5; //for one second
    public int maxTrafficNumber = 7; //max cars in radius

    /// <summary>
    /// With the defaults, the spawn ring runs from 8.34 - 2.3 = 6.04 to 8.34 units from the
    /// player's car.
    /// </summary>
    public float spawnMaxRadius = 8.34f;
    public float spawnRadiusWideness = 2.3f;
    public float minSpawnDistance = 0.2f;

    [Header("Spawn around at Start:")]
    public bool spawnAroundAtStart = false;
    public int attempts = 5;
    /// <summary>
    /// Counts down the per-frame start-up spawns; at zero the real radius is restored.
    /// </summary>
    private int attemptsCounter = 0;

    [Header("Order and beauty:")]
    public GameObject dynamicTrafficFolder = null;

    [Header("Debug:")]
    public bool OUT = false;
    public bool drawGizmos = false;

    List<GameObject> trafficCarTypes = new List<GameObject>();
    List<GameObject> trafficCarsExisting = new List<GameObject>();

    path[] allExistingPaths;
    GameObject pathsObject;
    float spawnTimer = 0;

    /// <summary>
    /// Holds spawnMaxRadius while the start-up fill temporarily shrinks and grows it.
    /// </summary>
    float rememberedRadiusForStartSpawn;
    float startSpawningRadiusD;

    // Start is called before the first frame update
    main main;
    Transform areaCenterTransform;
    carScript playerCar;
    player player;
    void Start()
    {
        main = GetComponent<main>();
        areaCenterTransform = main.playerObject.GetComponentInChildren<carScript>().carTransform;
        playerCar = main.playerCar.GetComponent<carScript>();
        player = main.playerObject.GetComponent<player>();
        // Active carScript children of the traffic container are the templates spawnNew clones.
        carScript[] cars = main.trafficObject.GetComponentsInChildren<carScript>(false);
        foreach (carScript c in cars)
        {
            trafficCarTypes.Add(c.gameObject);
        }
        pathsObject = main.pathsObject;
        allExistingPaths = pathsObject.GetComponentsInChildren<path>(false);

        if (spawnAroundAtStart)
        {
            cleanAllAndSpawnAgain_build();
        }
        // Setting the counter here keeps it equal to attempts whether or not the start-up fill was
        // triggered.
        attemptsCounter = attempts;
    }

    // Update is called once per frame
    void Update()
    {
        // Start-up fill: each frame the radius grows by one step and a car is spawned anywhere
        // inside it, not only in the ring.
        if (spawnAroundAtStart)
        {
            if (attemptsCounter <= 0)
            {
                spawnAroundAtStart = false;
                spawnMaxRadius = rememberedRadiusForStartSpawn;
            }
            else
            {
                spawnMaxRadius += startSpawningRadiusD;
                spawnNew(false);
                attemptsCounter--;
            }
        }

        // Regular spawning makes at most one attempt per interval, and only while fewer than
        // maxTrafficNumber cars are tracked.
        if (spawnTimer > spawnInterval)
        {
            spawnTimer = 0;
            
            if (trafficCarsExisting.Count < maxTrafficNumber)
                spawnNew();
        }
        else
            spawnTimer += Time.deltaTime;

        // Runs every frame and removes at most one car per call.
        cleanFarCars();

        if (OUT)
        {
            Debug.Log(trafficCarsExisting.Count);
        }
    }

    void spawnNew(bool onlyBeyondDashedLine = true)
    {
        // Only paths with at least one node in the outer ring are candidates, even when the node
        // is later picked from the whole disc.
        List<path> buffer = new List<path>();
        foreach (path p in allExistingPaths)
        {

            int n = findFarthestNodeIndex(p);
            if (n != -1)
            {
                buffer.Add(p);
            }
        }
        if (buffer.Count > 0)
        {
            int i = UnityEngine.Random.Range(0, buffer.Count);
            path spawnPath = buffer[i];

            int nodeIndex;

            if (onlyBeyondDashedLine)
                nodeIndex = findFarthestNodeIndex(spawnPath);
            else nodeIndex = findFarthestNodeIndex(spawnPath, false);

            // The farthest node in range is used, so new cars appear near the edge of the area.
            Vector3 spawningPosition = spawnPath.getNodePosition(nodeIndex);
            Quaternion spawningOrientation = spawnPath.getOrientationInNode(nodeIndex);

            // Any tracked car nearer than minSpawnDistance to the spawn point vetoes the spawn.
            bool tooClose = false;
            foreach (GameObject g in trafficCarsExisting)
            {
                if(Vector3.Distance(g.GetComponent<carScript>().carTransform.position, spawningPosition) < minSpawnDistance)
                {
                    tooClose = true;
                }
            }

            spawningPosition.y += 0.03f; //to reduce fears
            // The point is lifted slightly and tested with a small sphere; any collider there also
            // vetoes the spawn.
            Collider[] col = Physics.OverlapSphere(spawningPosition, 0.03f);
            if (col.Length == 0 && !tooClose)
            {
                Debug.DrawRay(spawningPosition, transform.up);
                i = UnityEngine.Random.Range(0, trafficCarTypes.Count);
                GameObject g = Instantiate(trafficCarTypes[i], spawningPosition, spawningOrientation);
                // Clones are parented to dynamicTrafficFolder and tracked; the count limit and
                // cleanup both use this list.
                g.transform.SetParent(dynamicTrafficFolder.transform);
                trafficCarsExisting.Add(g);
            }
        }
    }
    
    
    /// <summary>
    /// Destroys all tracked cars now and, one second later, starts the start-up fill again.
    /// </summary>
    public void cleanAllAndSpawnAgain()
    {
        foreach (GameObject g in trafficCarsExisting)
        {
            Destroy(g);
        }
        trafficCarsExisting.Clear();
        Invoke("cleanAllAndSpawnAgain_build", 1f);
    }
    void cleanAllAndSpawnAgain_build()
    {
        rememberedRadiusForStartSpawn = spawnMaxRadius;
        // Defaults traced: remembered radius 8.34, step (8.34 - 2.3) / 5 = 1.208; the radius
        // starts at 2.3 and after five frames reaches 8.34.
        startSpawningRadiusD = (spawnMaxRadius - spawnRadiusWideness)/attempts;
        spawnMaxRadius = spawnRadiusWideness;
        spawnAroundAtStart = true;
        attemptsCounter = attempts;
    }
    void cleanFarCars()
    {
        foreach (GameObject g in trafficCarsExisting)
        {
            float buffer = Vector3.Distance(areaCenterTransform.position, g.GetComponent<carScript>().carTransform.position);
            // Beyond the outer circle a car is always removed.
            if (buffer > spawnMaxRadius)
            {
                trafficCarsExisting.Remove(g);
                Destroy(g);
                // Breaking right after Remove is needed because the list being enumerated was just
                // changed; the next car is checked on a later frame.
                break;
            }
            Quaternion euler = g.GetComponent<carScript>().carTransform.rotation;
            // A car is kept here when its roll is within 40° of level and its pitch within 20°
            // either way; any other tilt falls through to the ring check.
            if (!(euler.eulerAngles.z > 40 && euler.eulerAngles.z < 320))
            {
                if (!(euler.eulerAngles.x > 20))
                    continue;
                if (!(euler.eulerAngles.x < 340))
                    continue;
            }

            // A tipped car is removed only once it is in the ring, outside the inner circle.
            if (buffer > spawnMaxRadius - spawnRadiusWideness)
            {
                trafficCarsExisting.Remove(g);
                Destroy(g);
                break;
            }
        }
    }
    
    public void OnDrawGizmosSelected()
    {
        // Draws the outer circle in 12° segments, the inner circle as 6° dashes, and a small
        // sphere at each path's farthest ring node.
        if (drawGizmos)
        {
            try
            {
                int sectorsCount = 30;
                for (int i = 0; i < sectorsCount; i++)
                {
                    Vector3 a = new Vector3(spawnMaxRadius, 0, 0);
                    Vector3 b = new Vector3(spawnMaxRadius, 0, 0);
                    a = Quaternion.Euler(0, 360 / sectorsCount * i, 0) * a + areaCenterTransform.position;
                    b = Quaternion.Euler(0, 360 / sectorsCount * (i + 1), 0) * b + areaCenterTransform.position;
                    Gizmos.DrawLine(a, b);
                    a = new Vector3(spawnMaxRadius - spawnRadiusWideness, 0, 0);
                    b = new Vector3(spawnMaxRadius - spawnRadiusWideness, 0, 0);
                    a = Quaternion.Euler(0, 360 / sectorsCount * i, 0) * a + areaCenterTransform.position;
                    b = Quaternion.Euler(0, 360 / sectorsCount * (i + 0.5f), 0) * b + areaCenterTransform.position;
                    Gizmos.DrawLine(a, b);



                    foreach (path p in allExistingPaths)
                    {
                        int nodeIndex = findFarthestNodeIndex(p);
                        if (nodeIndex != -1)
                        {
                            Gizmos.DrawWireSphere(p.getNodePosition(nodeIndex), 0.04f);
                        }
                    }
                }
            }
            catch
            {
                // When Start has not run, as outside Play mode, the fallback re-reads paths and
                // centres on the player car found through main on this object.
                allExistingPaths = GetComponent<main>().pathsObject.GetComponentsInChildren<path>(false);
                int sectorsCount = 30;
                for (int i = 0; i < sectorsCount; i++)
                {
                    Vector3 a = new Vector3(spawnMaxRadius, 0, 0);
                    Vector3 b = new Vector3(spawnMaxRadius, 0, 0);
                    a = Quaternion.Euler(0, 360 / sectorsCount * i, 0) * a + GetComponent<main>().playerCar.GetComponent<carScript>().transform.position;
                    b = Quaternion.Euler(0, 360 / sectorsCount * (i + 1), 0) * b + GetComponent<main>().playerCar.GetComponent<carScript>().transform.position;
                    Gizmos.DrawLine(a, b);
                    a = new Vector3(spawnMaxRadius - spawnRadiusWideness, 0, 0);
                    b = new Vector3(spawnMaxRadius - spawnRadiusWideness, 0, 0);
                    a = Quaternion.Euler(0, 360 / sectorsCount * i, 0) * a + GetComponent<main>().playerCar.GetComponent<carScript>().transform.position;
                    b = Quaternion.Euler(0, 360 / sectorsCount * (i + 0.5f), 0) * b + GetComponent<main>().playerCar.GetComponent<carScript>().transform.position;
                    Gizmos.DrawLine(a, b);



                    foreach (path p in allExistingPaths)
                    {
                        int nodeIndex = findFarthestNodeIndex(p);
                        if (nodeIndex != -1)
                        {
                            Gizmos.DrawWireSphere(p.getNodePosition(nodeIndex), 0.04f);
                        }
                    }
                }

            }
        }
    }

    int findFarthestNodeIndex(path inputPath, bool onlyBeyondDashedLine = true)
    {
        try
        {
            // Starts at distance 0 with index -1, so -1 comes back when no node lies in the
            // allowed range.
            float maxDistance = 0;
            int farthestNodeIndex = -1;
            for (int i = 0; i < inputPath.count(); i++)
            {
                float distance = Vector3.Distance(areaCenterTransform.position, inputPath.getNodePosition(i));
                // With onlyBeyondDashedLine the node must be in the ring, otherwise anywhere
                // inside spawnMaxRadius. With the defaults, a node 7 units away passes in both
                // modes, but one 3 units away passes only in the second.
                if ((onlyBeyondDashedLine && distance < spawnMaxRadius && distance > spawnMaxRadius - spawnRadiusWideness) ||
                    (!onlyBeyondDashedLine && distance < spawnMaxRadius))
                {
                    if (distance > maxDistance)
                    {
                        maxDistance = distance;
                        farthestNodeIndex = i;
                    }
                }
            }

            return farthestNodeIndex;
        }
        catch
        {
            // Fallback that reads node positions from the path's child transforms and centres on
            // the player car via main.
            Transform[] allNodes = inputPath.GetComponentsInChildren<Transform>();
            float maxDistance = 0;
            int farthestNodeIndex = -1;

            for (int i = 0; i < allNodes.Length; i++)
            {
                if (allNodes[i] != inputPath.transform)
                {
                    float distance = Vector3.Distance(GetComponent<main>().playerCar.GetComponent<carScript>().transform.position, allNodes[i].position);
                    if ((distance < spawnMaxRadius && distance > spawnMaxRadius - spawnRadiusWideness && onlyBeyondDashedLine) ||
                        (distance < spawnMaxRadius && !onlyBeyondDashedLine))
                    {
                        if (distance > maxDistance)
                        {
                            maxDistance = distance;
                            // Subtracting one offsets the path's own Transform, which
                            // GetComponentsInChildren also returns and the loop skips.
                            farthestNodeIndex = i-1;
                        }
                    }
                }
            }

            return farthestNodeIndex;
        }
    }
    


    
    public void returnPlayerOnRoad()
    {
        Vector3 playerPos = playerCar.carTransform.position;
        // -1 marks that no path has been checked yet, so the first path's closest node is always
        // taken.
        float minDistance = -1;
        path foundPath = new path();
        int foundNode = 0;
        foreach (path p in allExistingPaths)
        {
            float distanceToClosest;
            int nodeIndex = p.findClosest(playerPos, out distanceToClosest);
            if (distanceToClosest < minDistance || minDistance == -1)
            {
                minDistance = distanceToClosest;
                foundPath = p;
                foundNode = nodeIndex;
            }
        }
        if (OUT)
            Debug.Log("Chosen:" + foundPath + " #" + foundNode + ": " + minDistance);
        
        // The car is placed exactly on the chosen node and turned to that node's orientation.
        playerCar.carTransform.position = foundPath.getNodePosition(foundNode);
        playerCar.carTransform.rotation = foundPath.getOrientationInNode(foundNode);
    }
}
