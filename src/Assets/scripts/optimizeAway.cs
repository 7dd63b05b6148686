/*
 * Culls the world around the player each frame. Environment parts whose bounding sphere lies
 * wholly beyond cleanRadius are deactivated, and AI participants farther away than cleanRadius are
 * switched to their virtual mode. Start caches the parts and participants once from the main
 * component on the same object. OnDrawGizmosSelected draws the radius as a circle around the
 * player car.
 */
using UnityEngine;

public class optimizeAway : MonoBehaviour
{
    public float cleanRadius;
    public Color color;

    GameObject environmentObject;
    GameObject participantsObject;

    /// <summary>
    /// Every object under environmentObject that had an active SphereCollider at Start; the sphere
    /// marks its extent for culling.
    /// </summary>
    GameObject[] allExistingWorldParts;
    GameObject[] allExistingParticipants;

    main main;

    // Start is called before the first frame update
    void Start()
    {
        main = GetComponent<main>();
        environmentObject = main.environmentObject;
        participantsObject = main.participantsObject;

        // Inactive children are excluded, so parts hidden at Start are never tracked. Parts this
        // script hides later stay in the array and can be shown again.
        SphereCollider[] tempWorldParts = environmentObject.GetComponentsInChildren<SphereCollider>(false);
        allExistingWorldParts = new GameObject[tempWorldParts.Length];
        for (int i = 0; i < tempWorldParts.Length; ++i)
            allExistingWorldParts[i] = tempWorldParts[i].gameObject;

        participant[] tempParticipants = participantsObject.GetComponentsInChildren<participant>(false);
        allExistingParticipants = new GameObject[tempParticipants.Length];
        for (int i = 0; i < tempParticipants.Length; ++i)
            allExistingParticipants[i] = tempParticipants[i].gameObject;
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 playerPos = main.playerCar.GetComponent<carScript>().carTransform.position;
        foreach (GameObject i in allExistingWorldParts)
        {
            // The sphere center is converted to world space, so an offset collider is measured
            // from its real middle.
            float hypotenuse = Vector3.Distance(i.transform.TransformPoint(i.GetComponent<SphereCollider>().center), playerPos);
            // Subtracting the radius measures to the sphere's edge. A center 250 away with radius
            // 60 is 190 away, so with cleanRadius 200 it stays active.
            float actualDistance = hypotenuse - i.GetComponent<SphereCollider>().radius;
            if (actualDistance > cleanRadius)
            {
                i.SetActive(false);
            }
            else
            {
                i.SetActive(true);
            }
        }
        foreach (GameObject i in allExistingParticipants)
        {
            // Participants are measured from their car transform to the player with no radius, so
            // an AI car switches to virtual once it is farther than cleanRadius.
            float actualDistance = Vector3.Distance(i.GetComponent<carScript>().carTransform.position, playerPos);
            if (actualDistance > cleanRadius)
            {
                i.GetComponent<AIDrive>().setVirtual();
            }
            else
            {
                i.GetComponent<AIDrive>().dropVirtual();
            }
        }
    }

    public void OnDrawGizmosSelected()
    {
        try
        {
            Vector3 playerPos = main.playerCar.GetComponent<carScript>().carTransform.position;
            // 120 segments of 3 degrees each close the circle.
            float sectorsCount = 120;
            for (float i = 0; i < sectorsCount; ++i)
            {
                Vector3 source = new Vector3(cleanRadius, 0, 0);
                Vector3 dest = new Vector3(cleanRadius, 0, 0);
                source = Quaternion.Euler(0, 360 / sectorsCount * i, 0) * source;
                dest = Quaternion.Euler(0, 360 / sectorsCount * (i + 1), 0) * dest;
                source += playerPos;
                dest += playerPos;
                Gizmos.color = color;
                Gizmos.DrawLine(source, dest);
            }
        }
        catch
        {
            // main is set only in Start. When the first branch throws, for example before Start
            // has run, the player position is read through the main component directly, using
            // carScript's own transform.
            Vector3 playerPos = GetComponent<main>().playerCar.GetComponent<carScript>().transform.position;
            float sectorsCount = 120;
            for (float i = 0; i < sectorsCount; ++i)
            {
                Vector3 source = new Vector3(cleanRadius, 0, 0);
                Vector3 dest = new Vector3(cleanRadius, 0, 0);
                source = Quaternion.Euler(0, 360 / sectorsCount * i, 0) * source;
                dest = Quaternion.Euler(0, 360 / sectorsCount * (i + 1), 0) * dest;
                source += playerPos;
                dest += playerPos;
                Gizmos.color = color;
                Gizmos.DrawLine(source, dest);
            }
        }
    }
}
