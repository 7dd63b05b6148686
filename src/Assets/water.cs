/*
 * Shows a fail menu when the player's truck enters this trigger. Start fetches the main component
 * on the object named GAME and caches the player car and UI, which OnTriggerEnter then uses.
 */
using UnityEngine;

public class water : MonoBehaviour
{
    GameObject playerCar;
    main main;
    player player;
    participant playerParticipant;
    UI ui;
    // Start is called before the first frame update
    void Start()
    {
        main = GameObject.Find("GAME").GetComponent<main>();
        playerCar = main.playerCar;
        player = main.playerObject.GetComponent<player>();
        ui = main.UIObject.GetComponent<UI>();
        playerParticipant = main.playerCar.gameObject.GetComponent<participant>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    private void OnTriggerEnter(Collider other)
    {
        participant p;
        bool isPlayer = false;
        // Any failure, such as no participant among the collider's parents, counts as not the
        // player.
        try { p = other.gameObject.GetComponentInParent<participant>(); if (p.gameObject == playerCar) isPlayer = true; } catch { p = null; isPlayer = false; }
        Debug.Log(name + ": trigger entered");
        if (isPlayer)
        {
            ui.showFailMenu("Грузовик утонул");
        }
    }
}
