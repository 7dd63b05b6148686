/*
 * Toggles scenery when the player's car touches this object's collider. Every MeshRenderer under
 * the hideOnEnter objects is disabled, and every one under showOnEnter is enabled, so a volume can
 * swap which world parts are drawn.
 */
using UnityEngine;

public class deleteworldparts : MonoBehaviour
{
    public GameObject[] showOnEnter;
    public GameObject[] hideOnEnter;

    GameObject playerCar;
    // Start is called before the first frame update
    void Start()
    {
        // Resolved once from the main component on the object named GAME, because the collision
        // check compares against it.
        playerCar = GameObject.Find("GAME").GetComponent<main>().playerCar;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Compares carScript components, so a hit on any child collider of the player car counts.
        if (collision.gameObject.GetComponentInParent<carScript>() == playerCar.GetComponent<carScript>())
        {
            foreach(GameObject g in hideOnEnter)
            {
                // An error on one entry is swallowed so the remaining entries are still processed.
                try
                {
                    if (g.GetComponent<MeshRenderer>()) g.GetComponent<MeshRenderer>().enabled = false;
                    MeshRenderer[] r = g.GetComponentsInChildren<MeshRenderer>();
                    foreach(MeshRenderer rr in r)
                    {
                        rr.enabled = false;
                    }
                }
                catch { }
            }
            foreach(GameObject g in showOnEnter)
            {
                try
                {
                    if (g.GetComponent<MeshRenderer>()) g.GetComponent<MeshRenderer>().enabled = true;
                    MeshRenderer[] r = g.GetComponentsInChildren<MeshRenderer>();
                    foreach (MeshRenderer rr in r)
                    {
                        rr.enabled = true;
                    }
                }
                catch { }
            }
        }
    }
}
