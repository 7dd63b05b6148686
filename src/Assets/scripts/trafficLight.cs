/*
 * Runs a two-way light cycle: street objects for streetTime seconds, yellow objects for
 * yellowLightTime, avenue objects for avenueTime, yellow again, then back to street. The yellow
 * objects switch on over whichever set is green, and the green sets swap only when the yellow
 * interval ends. timer counts scaled game time, so the cycle halts while timeScale is 0.
 */
using UnityEngine;

public class trafficLight : MonoBehaviour {

    public int streetTime;
    public int avenueTime;
    public int yellowLightTime;
    public GameObject streetObjects;
    public GameObject avenueObjects;
    public GameObject yellowLightObjects;

    private float timer;
    bool basicTimeGoing = true;
    bool streetGoing = true;

    void Start () {
        streetGoing = true;
        basicTimeGoing = true;
        streetObjects.SetActive(true);
        avenueObjects.SetActive(false);
        yellowLightObjects.SetActive(false);
    }
    
    void Update () {
        if (basicTimeGoing) {
            if (streetGoing) {
                // The strict comparison switches on the first frame past the limit: with
                // streetTime 10 and 0.3 s frames, the switch happens once timer reaches about
                // 10.2.
                if (timer > streetTime) {
                    timer = 0;
                    basicTimeGoing = false;
                    yellowLightObjects.SetActive(true);
                } else {
                    timer = timer + Time.deltaTime;
                }
            } else {
                if (timer > avenueTime) {
                    timer = 0;
                    basicTimeGoing = false;
                    yellowLightObjects.SetActive(true);
                } else {
                    timer = timer + Time.deltaTime;
                }
            }            
        } else {
            if (timer > yellowLightTime) {
                timer = 0;
                yellowLightObjects.SetActive(false);
                if (streetGoing) {
                    streetGoing = false;
                    streetObjects.SetActive(false);
                    avenueObjects.SetActive(true);
                    basicTimeGoing = true;
                } else {
                    streetGoing = true;
                    streetObjects.SetActive(true);
                    avenueObjects.SetActive(false);
                    basicTimeGoing = true;
                }
            } else {
                timer = timer + Time.deltaTime;
            }
        }
    }
}
