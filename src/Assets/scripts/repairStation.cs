/*
 * Service zone that offers the player's truck a health repair and an engine torque upgrade, each
 * priced per percent. When the player's car enters, the largest affordable percent and its cost
 * are computed and shown in the service menu; leaving hides the menu. repair and upgrade spend the
 * cost stored by the last computation, apply the percent, then recompute to refresh the menu.
 * Every reference comes from the main component on the GAME object in Start.
 */
using UnityEngine;


public class repairStation : MonoBehaviour
{
    /// <summary>
    /// Price of one percent of health.
    /// </summary>
    public float repairPercentPrice;

    /// <summary>
    /// Price of one percent of maxFromCarTorque, where a value of 1 counts as 100 percent.
    /// </summary>
    public float upgradePercentPrice;

    main main;

    GameObject playerCar;
    participant playerParticipant;
    manualDrive playerManualDrive;
    player player;
    UI ui;

    /// <summary>
    /// -1 when health or torque is already full.
    /// </summary>
    private int possibleRepairPercent; //Процент, который можно отремонтировать.
    private int possibleUpgradePercent; //Процент, который можно улучшить.

    float repairCost; //Цена, за которую можно отремонтировать, на текущий момент
    float upgradeCost; //Цена, за которую можно улучшить, на текущий момент

    private void OnTriggerEnter(UnityEngine.Collider other)
    {
        participant localPart; //Честное название, чтобы не было конфликта с полем.
        UnityEngine.WheelCollider localWheel;

        bool canRepair = false;

        try
        {
            // For a collider with no participant above it, localPart is null and reading
            // gameObject throws, so the catch leaves canRepair false.
            localPart = other.gameObject.GetComponentInParent<participant>();
            if(localPart.gameObject == playerCar)
            {
                canRepair = true;
            }
        }
        catch
        {
            localPart = null;
            canRepair = false;
        }

        try
        {
            localWheel = other.GetComponent<UnityEngine.WheelCollider>();
        }
        catch
        {
            localWheel = null;
        }


        // Only the player's own car, reached through a body collider rather than a wheel, opens
        // the menu.
        if (canRepair && localWheel == null)
        {
            onEnteredStation();
        }
        else
        {
            Debug.Log("STO: not a participant");
        }

    }

    private void OnTriggerExit(Collider other)
    {
        participant localPart; //Честное название, чтобы не было конфликта с полем.
        UnityEngine.WheelCollider localWheel;

        bool isPlayer = false;

        try
        {
            localPart = other.gameObject.GetComponentInParent<participant>();
            if (localPart.gameObject == playerCar)
            {
                isPlayer = true;
            }
        }
        catch
        {
            localPart = null;
            isPlayer = false;
        }

        try
        {
            localWheel = other.GetComponent<UnityEngine.WheelCollider>();
        }
        catch
        {
            localWheel = null;
        }

        if (isPlayer && localWheel == null)
        {
            onLeftStation();
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        main = GameObject.Find("GAME").GetComponent<main>();

        playerCar = GameObject.Find("GAME").GetComponent<main>().playerCar;

        this.player = GameObject.Find("GAME").GetComponent<main>().playerObject.GetComponent<player>();

        ui = GameObject.Find("GAME").GetComponent<main>().UIObject.GetComponent<UI>();

        playerParticipant = GameObject.Find("GAME").GetComponent<main>().playerCar.gameObject.GetComponent<participant>();

        playerManualDrive = GameObject.Find("GAME").GetComponent<main>().playerCar.gameObject.GetComponent<manualDrive>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void onEnteredStation()
    {
        // Example: money 500, price 10 and health 70 give min(50, 30), so 30 percent for 300.
        if (playerParticipant.health == 100)
            possibleRepairPercent = -1;
        else
            //Процент, не больше 100, который можно исходя из цены этого сервиса (которая указывается в этом файле спереди), и из денег игрока.
            possibleRepairPercent = (int)Mathf.Min(Mathf.Floor(player.money / repairPercentPrice), 100 - playerParticipant.health);


        // Torque is compared as a rounded percent so that float error does not hide a full engine:
        // 0.85 gives 85, which caps the upgrade at 15 percent.
        if(Mathf.Round(playerManualDrive.maxFromCarTorque * 100) == 100)
            possibleUpgradePercent = -1;
        else
            possibleUpgradePercent = (int)Mathf.Min(Mathf.Floor(player.money / upgradePercentPrice), Mathf.Round(100 - playerManualDrive.maxFromCarTorque * 100));


        // Cached here and charged later by repair and upgrade.
        repairCost = possibleRepairPercent * repairPercentPrice;
        upgradeCost = possibleUpgradePercent * upgradePercentPrice;

        ui.showServiceMenu(this, possibleRepairPercent, repairCost, possibleUpgradePercent, upgradeCost);

    }

    void onLeftStation()
    {
        ui.hideServiceMenu();
    }

    public void repair()
    {
        player.money -= repairCost;
        // Capped at 100, even though the percent was already limited to the missing health.
        playerParticipant.health = Mathf.Min(playerParticipant.health + possibleRepairPercent, 100);
        onEnteredStation();
        ui.showTopMes("Ваш грузовик отремонтирован");
    }

    public void upgrade()
    {
        this.player.money -= upgradeCost;
        // The percent is turned back into a fraction, and the result is capped at 1.
        playerManualDrive.maxFromCarTorque = Mathf.Min(playerManualDrive.maxFromCarTorque + possibleUpgradePercent / 100f, 1);
        Debug.Log("проходит" + possibleUpgradePercent / 100f);
        onEnteredStation();
        ui.showTopMes("Мощность двигателя увеличена");
    }
}
