/*
 * Keeps a truck's health, fuel and cargo, and saves and restores its state together with the
 * AIDrive and manualDrive on the same object. Start attaches a collisionDetector to the body base
 * so that hard hits come back as harm calls. On the player car speedAndFuel burns fuel once a
 * second, and Update stops manual driving while fuel is empty or health is under 20. startRivalry
 * and stopRivalry bind and release a cargo, along with its route, weight and AI craziness. Scene
 * paths are saved by GameObject name and found again with GameObject.Find.
 */
using UnityEngine;

public class participant : MonoBehaviour
{

    private GameObject bodyBase;


    public bool onRivalry = false; //Отслеживает, призвали ли грузовик.

    public cargo cargo = null; //ссылка на груз, который везёт игрок.

    public float capacity = 45.67f; //Грузоподъёмность

    public int health = 100;    // текущая "прочность" грузовика

    public float fuel = 100f;   // текущее количество топлива

    /// <summary>
    /// Stays -1 until startRivalry sets it to 100; harm only scales it while a cargo is set.
    /// </summary>
    public int cargoWholeness = -1;

    /// <summary>
    /// Copied into the collision detector once in Start, so later changes do not reach it; the same
    /// holds for OUT.
    /// </summary>
    [Range(0, 1)]
    public float hitThreshold = 0.7f; //Выше какой скорости высчитание отталкивания, при котором будет приниматься во внимание столкновение, и отниматься прочность.
    [Range(0, 1)]
    public float harmRate = 0.9f; //Насколько грузовик теряет прочность в столкновениях.

    [Header("Debug:")]
    public bool OUT = false; //Если true, то пишет больше отладочных сообщений в лог.

    //Hidden
    private main main;
    private UI ui;
    private float speed;
    private carScript carScript;
    private manualDrive manualDrive;
    private dispatcher dispatcher;

    // Start is called before the first frame update
    void Start()
    {
        bodyBase = GetComponent<carScript>().bodyBase;
 
        // A new detector is added on every Start, and assignVars runs right away, before the
        // detector's own Start.
        collisionDetector col = bodyBase.AddComponent<collisionDetector>(); //создаётся компонент столкновений.
        col.assignVars(this, hitThreshold, OUT); //И ему передаётся ссылка на этот компонент, порог, и OUT.

        main = GameObject.Find("GAME").GetComponent<main>();
        ui = main.UIObject.GetComponent<UI>();

        dispatcher = main.GetComponent<dispatcher>();

        this.carScript = GetComponent<carScript>();

        // Only the player's car burns fuel: the first tick comes after one second, then one every
        // second.
        if (main.playerCar == this.gameObject)
            InvokeRepeating(nameof(speedAndFuel), 1, 1);
        // GetComponent returns null when no manualDrive is attached, and Update then skips the
        // manual-drive branch for such cars.
        try
        {
            this.manualDrive = GetComponent<manualDrive>();
        }
        catch
        {
            this.manualDrive = null;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Checked every frame, so raising fuel above 0 and health to 20 or more releases the truck
        // on the next frame; health 19, for example, keeps it stopped with both blinkers on.
        if (fuel <= 0 || health < 20)
        {
            if (manualDrive)
            {
                manualDrive.cantMove = true;
                manualDrive.accelerate(false);
            }
            carScript.blink(blinkerSide.both);
        }
        else
        {
            if (manualDrive)
                manualDrive.cantMove = false;
            carScript.blink(blinkerSide.none);
        }
     

    }

    private void speedAndFuel()
    {
        speed = carScript.speed; //физика переместилась в carScript
        // Fuel falls by 0.3 per unit of speed each second: at speed 20 a tick takes 6, and the
        // result is clamped at 0.
        fuel = fuel - speed * 0.3f;

        if (fuel < 0)
            fuel = 0;
    }

    //Отнимает у грузовика прочность.
    public void harm()
    {
        // Each hit keeps harmRate of the health, truncated to int: with 0.9, 100 becomes 90, then
        // 81, then 72.
        health = (int)(harmRate * health);

        if (cargo != null)
            cargoWholeness = (int)(cargoWholeness * (1f - cargo.fragility * 0.01f));
    }

    public void startRivalry(cargo inputCargo)
    {
        onRivalry = true; //Предупреждает остальные функции о том, что на грузовик назначен объект. Для того, чтобы если этот объект кончился, он мог возвращать обычный маршрут, а так же для сериализации.

        cargoWholeness = 100; //В начале заказа целостность груза полная.

        // The int overload of Random.Range excludes the upper bound, so craziness becomes 0, 1 or
        // 2.
        GetComponent<AIDrive>().setCraziness(Random.Range(0, 3));

        cargo = inputCargo;

        GetComponent<navigator>().setRoute(inputCargo.destination);

        // Added weight is density times capacity, truncated: density 2 gives 91 from 91.34.
        carScript.addWeight((int)(cargo.density * this.capacity));
    }

    /// <summary>
    /// Undoes startRivalry, except for cargoWholeness, which keeps its last value.
    /// </summary>
    public void stopRivalry()
    {
        GetComponent<AIDrive>().setCraziness(0);

        onRivalry = false;

        cargo = null;

        GetComponent<navigator>().dropRoute();

        carScript.resetWeight();
    }


    /*
     *  Сериализация и десериализация
     * 
     * Функция getSerialized отдаёт сериализованный компонент participant у объекта, от которого она вызываться. 
     * ВКЛЮЧАЕТ participant, carScript, AIDrive, manualDrive
     * Поля должны соответстовать конструктору класса participantSerialized чуть ниже.
     * 
     * Функция setFromSerialized берёт сериализованный объект, который ей вводят, и записывает его поля в свой participant.
     */

    public participantSerialized getSerialized()
    {
        participantSerialized returnedValue = new participantSerialized(this);
        return returnedValue;
    }


    public void setFromSerialized(participantSerialized input)
    {
        carScript.enabled = true;

        carScript.carTransform.position = input.cs_position;
        carScript.carTransform.rotation = input.cs_rotation;


        this.health = input.part_health;
        this.fuel = input.part_fuel;
        this.onRivalry = input.part_onRivalry;

        // The cargo itself is not saved; a restored truck on rivalry takes the dispatcher's
        // current cargo, and otherwise it carries none.
        if (dispatcher.cargo != null && onRivalry == true)
        {
            cargo = dispatcher.cargo;
        }
        else
        {
            cargo = null;
        }

        
        this.cargoWholeness = input.part_cargoWholeness;


        // Weight is reset before it is added again, so loading a save twice does not stack it.
        carScript.resetWeight();

        if (cargo != null)
        {
            carScript.addWeight((int)(cargo.density * this.capacity));
        }

        AIDrive grandfatherAI = GetComponent<AIDrive>();

        if (grandfatherAI)
        {
            grandfatherAI.deserialized = true;

            // Paths are found by their saved GameObject names, so those names must match active
            // objects in the scene; GameObject.Find returns null otherwise.
            grandfatherAI.path = GameObject.Find(input.ai_path_name).GetComponent<path>();
            grandfatherAI.randomRoads = input.ai_randomRoads;

            grandfatherAI.nodeIndex = input.ai_nodeIndex;
            grandfatherAI.nodePosition = input.ai_nodePosition;
            grandfatherAI.numberOfNodes = input.ai_numberOfNodes;

            // The array is rebuilt to the saved length and filled in saved order, so currentPath
            // indexes the same path as before.
            grandfatherAI.paths = new path[input.ai_paths_names.Length];

            if (OUT)
                Debug.Log("Deser:");
            for (int i = 0; i < input.ai_paths_names.Length; i++)
            {
                grandfatherAI.paths[i] = GameObject.Find(input.ai_paths_names[i]).GetComponent<path>();
            }
            grandfatherAI.currentPath = input.ai_currentPath;

            if (input.ai_virtualMovement)
                grandfatherAI.setVirtual();
            else
                grandfatherAI.dropVirtual();

            grandfatherAI.decidedWhereToTurn = input.ai_decidedWhereToTurn;
            // When no next path was saved, the current nextPath is left as it is.
            if (input.ai_nextPath_name != null)
            {
                grandfatherAI.nextPath = GameObject.Find(input.ai_nextPath_name).GetComponent<path>();
            }
            grandfatherAI.setCraziness(input.ai_craziness);

            // Overtaking is not part of the save and always restarts switched off, with no target
            // lane.
            grandfatherAI.overtaking = false;
            grandfatherAI.nextlane = -1;
        }

        manualDrive grandfatherMD = GetComponent<manualDrive>();
        if (grandfatherMD)
        {
            grandfatherMD.maxFromCarTorque = input.md_maxFromCarTorque;
            grandfatherMD.cantMove = input.md_cantMove;
            if (grandfatherMD.cantMove)
            {
                carScript.blink(blinkerSide.both);
            }
            else
            {
                carScript.blink(blinkerSide.none);
            }
        }
    }

}

/// <summary>
/// Flat snapshot used by getSerialized and setFromSerialized. The prefixes mark where each field
/// comes from: cs_ carScript, part_ participant, ai_ AIDrive, md_ manualDrive. The empty
/// constructor lets serializers create an instance.
/// </summary>
[System.Serializable]
public class participantSerialized
{
    public Vector3 cs_position;
    public Quaternion cs_rotation;

    public int part_health;
    public float part_fuel;
    public bool part_onRivalry;
    public int part_cargoWholeness;


    /// <summary>
    /// Сериализованные поля AIDrive
    /// </summary>
    public string ai_path_name;
    public bool ai_randomRoads;
    public int ai_craziness;
    public int ai_nodeIndex;
    public Vector3 ai_nodePosition;

    public int ai_numberOfNodes;
    public string[] ai_paths_names;
    public int ai_currentPath;
    public bool ai_virtualMovement;

    public bool ai_decidedWhereToTurn;
    public string ai_nextPath_name;

    public float md_maxFromCarTorque;
    public bool md_cantMove;

    public participantSerialized()
    {

    }

    public participantSerialized(participant input)
    {


        Transform cs_Transform = input.gameObject.GetComponent<carScript>().carTransform;
        cs_position = cs_Transform.position;
        cs_rotation = cs_Transform.rotation;

        part_health = input.health;
        part_fuel = input.fuel;
        part_onRivalry = input.onRivalry;
        part_cargoWholeness = input.cargoWholeness;

        AIDrive grandfatherAI = input.GetComponent<AIDrive>();
        if (grandfatherAI)
        {
            // Only names are kept, so paths need unique names to be found again on load.
            ai_path_name = grandfatherAI.path.gameObject.name;
            ai_randomRoads = grandfatherAI.randomRoads;
            Debug.Log("serializing " + input.gameObject.name + "'s craziness: " + grandfatherAI.craziness);
            ai_craziness = grandfatherAI.craziness;
            ai_nodeIndex = grandfatherAI.nodeIndex;
            ai_nodePosition = grandfatherAI.nodePosition;
            ai_numberOfNodes = grandfatherAI.numberOfNodes;
            ai_paths_names = new string[grandfatherAI.paths.Length];
            if (input.OUT)
                Debug.Log("Seri:");
            for (int i = 0; i < grandfatherAI.paths.Length; i++)
            {
                ai_paths_names[i] = grandfatherAI.paths[i].gameObject.name;
                if (input.OUT)
                    Debug.Log(ai_paths_names[i]);
            }
            ai_currentPath = grandfatherAI.currentPath;
            ai_virtualMovement = grandfatherAI.virtualMovement;

            ai_decidedWhereToTurn = grandfatherAI.decidedWhereToTurn;
            if (grandfatherAI.nextPath != null)
                ai_nextPath_name = grandfatherAI.nextPath.gameObject.name;
            else {
                ai_nextPath_name = null;
            }
        }

        // Without a manualDrive, the md_ fields keep their defaults, 0 and false.
        manualDrive grandfatherMD = input.GetComponent<manualDrive>();
        if (grandfatherMD)
        {
            md_maxFromCarTorque = grandfatherMD.maxFromCarTorque;
            md_cantMove = grandfatherMD.cantMove;
        }
    }
}
