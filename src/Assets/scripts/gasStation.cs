/*
 * Charges the player for fuel when the player's car drives into this trigger. OnTriggerEnter
 * accepts only a collider whose parent participant is the player car and which is not a wheel
 * collider, and then onEnteredStation fills the tank as far as the player's money allows. Start
 * must have cached the game references before any trigger fires.
 */
using UnityEngine;

public class gasStation : MonoBehaviour
{
    public float refuelPercentPrice;

    main main;
    player player;
    GameObject playerCar;
    participant playerParticipant;
    UI ui;

    int possibleRefuelPercent;
    float refuelCost;

    void OnTriggerEnter(Collider other)
    {
        participant otherParticipant;
        WheelCollider otherWheel;
        bool isParticipant = false;
        try
        {
            // A collider with no participant above it makes the next line throw, and the catch
            // treats that as not a participant.
            otherParticipant = other.gameObject.GetComponentInParent<participant>();
            if (otherParticipant.gameObject == playerCar)
                isParticipant = true;
        }
        catch
        {
            otherParticipant = null;
            isParticipant = false;
        }
        try
        {
            otherWheel = other.GetComponent<WheelCollider>();
        }
        catch
        {
            otherWheel = null;
        }
        // Wheel colliders are skipped so that only the car body counts as an entry, not each
        // wheel.
        if (isParticipant == true && otherWheel == null)
        {
            onEnteredStation();
        }
        else
        {
            Debug.Log("Gas Station: not a participant");
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        main = GameObject.Find("GAME").GetComponent<main>();
        playerCar = main.playerCar;
        player = main.playerObject.GetComponent<player>();
        ui = main.UIObject.GetComponent<UI>();
        playerParticipant = main.playerCar.gameObject.GetComponent<participant>();
    }

    void onEnteredStation()
    {
        if (Mathf.Round(playerParticipant.fuel) == 100)
        {
                ui.showTopMes("Бак полный");
        }
        else
        {
            if (player.money < refuelPercentPrice)
            {
                ui.showTopMes("Недостаточно денег для заправки");
            }
            else
            {
                // Only whole percents are bought. With money 37, price 5 and fuel 82.4,
                // floor(37/5)=7 is set against 100-82=18, giving 7. That costs 35 and leaves fuel
                // at 89 and money at 2.
                possibleRefuelPercent = (int)Mathf.Min(Mathf.Floor(player.money / refuelPercentPrice), 100 - Mathf.Round(playerParticipant.fuel));
                refuelCost = possibleRefuelPercent * refuelPercentPrice;
                playerParticipant.fuel = Mathf.Round(playerParticipant.fuel) + possibleRefuelPercent;
                player.money -= refuelCost;
                ui.showTopMes("Плата за заправку: $" + refuelCost);
            }
            
        }
    }
}
