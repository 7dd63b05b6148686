using UnityEngine;

public class player : MonoBehaviour
{

    /*
    *  Поля связей с другими объектами
    */

    //Связь с grandfatherObject
    private main main;

    //Связь с графическим интерфейсом User Interface
    private UI ui;

    /*
    * Поля связей с дочерними объектами
    *  (НЕТ)
    */

    //Связь с participant
    participant playerParticipant = null;


    /*
     *  Подключаемые поля
     */

    /// <summary>
    /// Переменная, отвечающая за количество денег у игрока
    /// </summary>
    public float money = 1;

    /// <summary>
    /// Переменная, отвечающая за стоимость вызова эвакуатора
    /// </summary>
    public int call911Charge = 1000;

    /// <summary>
    /// Переменная, отвечающая за эвакуатор, и добавляющая очков топлива
    /// </summary>
    public float call911AddsFuel = 10f;

    /// <summary>
    /// Переменная, отвечающая за эвакуатор, и добавляющая очков здоровья
    /// </summary>
    public int call911AddsHealth = 10;




    /*
     *  Функции игры
     */

    // Start is called before the first frame update
    void Start()
    {
        main = GameObject.Find("GAME").GetComponent<main>();

        ui = main.UIObject.GetComponent<UI>();

        playerParticipant = main.playerCar.GetComponent<participant>();



    }

    /// <summary>
    /// Функция, вызывающаяся кнопкой на экране.
    /// 
    /// Она проверяет, достаточно ли денег у игрока, чтобы заплатить за вызов эвакуатора, и если достаточно, вызывает 
    /// функцию spawnTraffic::returnPlayerOnRoad();
    /// </summary>
    /// <returns> true/false в зависимости от того, получилось ли пополнить.
    /// </returns>
    public bool call911()
    {
        // Money starts at 1 against a charge of 1000, so the call fails until the player has
        // earned enough.
        if (money >= call911Charge)
        {
            main.GetComponent<spawnTraffic>().returnPlayerOnRoad();

            // Both gains are capped at 100, so fuel 95 plus 10 gives 100.
            playerParticipant.fuel += call911AddsFuel;
            if (playerParticipant.fuel > 100)
                playerParticipant.fuel = 100;

            playerParticipant.health += call911AddsHealth;
            if (playerParticipant.health > 100)
                playerParticipant.health = 100;

            money -= call911Charge;

            // Unlocked at once, but participant.Update locks the car again next frame if health is
            // still under 20. For example, health 5 plus 10 gives 15.
            playerParticipant.GetComponent<manualDrive>().cantMove = false;
            playerParticipant.GetComponent<carScript>().blink(blinkerSide.none);

            ui.showTopMes("Плата за вызов: " + call911Charge);

            return true;
        }
        return false;
    }

    //Сериализация и десериализация

    public playerSerialized getSerialized()
    {
        playerSerialized returnedValue = new playerSerialized(this);
        return returnedValue;
    }


    /// <summary>
    /// Only money is restored here, and the car's state comes back through participant.
    /// </summary>
    public void setFromSerialized(playerSerialized input)
    {
        this.money = input.money;
    }

}

[System.Serializable]
public class playerSerialized
{
    /// <summary>
    /// Сериализованное поле player::money
    /// </summary>
    public float money;
    public playerSerialized()
    {

    }

    public playerSerialized(player input)
    {
        money = input.money;
    }
}
