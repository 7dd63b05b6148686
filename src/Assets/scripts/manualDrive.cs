/*
 * Maps keyboard keys, on-screen controls and optional phone tilt to carScript's throttle, brake,
 * reverse and steering. Update polls keys every frame: held keys are forwarded repeatedly and
 * released keys as off calls. The public methods serve as entry points that take a bool, where
 * true means pressed. The steering flags let two separate steer buttons share one center command.
 */
using UnityEngine;
using UnityEngine.UI;

public class manualDrive : MonoBehaviour
{
    carScript carScript;

    public bool switchCarScriptChecks = false;

    public bool phoneAccelInput = false;
    [Range(0, 1)] public float maxFromCarTorque;

    participant thisPart;

    bool steeringRight = false;
    bool steeringLeft = false;

    public bool cantMove;

    // Start is called before the first frame update
    void Awake()
    {
        carScript = GetComponent<carScript>();

        if (phoneAccelInput == true)
        {
            // This is set here as well as in Update so that tilt steering owns the wheel from the
            // first frame.
            carScript.overrideSteering = true;
        }

        thisPart = GetComponent<participant>();

        InvokeRepeating("slowUpdate", 0.1f, 0.1f);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKey(KeyCode.W))
            accelerate();
        if (Input.GetKeyUp(KeyCode.W))
            accelerate(false);

        if (Input.GetKey(KeyCode.A))
            steerLeft();
        if (Input.GetKey(KeyCode.D))
            steerRight();

        if (Input.GetKeyUp(KeyCode.A) || Input.GetKeyUp(KeyCode.D))
            steerCenter();

        if (Input.GetKey(KeyCode.S))
            brake();
        if (Input.GetKeyUp(KeyCode.S))
            brake(false);

        // Pressing Q calls reverse(false), and releasing Z calls reverse(true).
        if (Input.GetKeyDown(KeyCode.Q))
            reverse(false);
        if (Input.GetKeyUp(KeyCode.Z))
            reverse();

        if (phoneAccelInput == true)
        {
            carScript.overrideSteering = true;
            // Tilt x is scaled by 90, so a phone tilted to x = 0.5 asks carScript for a steer
            // value of 45.
            carScript.steer(Input.acceleration.x * 90f);
        }
        else
        {
            carScript.overrideSteering = false;
        }
    }

    void slowUpdate() { }

    public void accelerate(bool input = true)
    {
        if (input == true)
        {
            // Held throttle passes maxFromCarTorque, a 0 to 1 share set in the inspector, rather
            // than a plain on flag.
            carScript.accelerate(maxFromCarTorque);
        }
        else
        {
            carScript.accelerate(false);
        }
    }

    public void brake(bool input = true)
    {
        carScript.brake(input);
    }

    public void reverse(bool input = true)
    {
        carScript.reverse(input);
    }

    public void steerRight(bool input = true)
    {
        if (input == true)
        {
            carScript.steer(steeringDirection.right);
            steeringRight = true;
        }
        else
        {
            // Releasing right centers the wheel only when left is not still held, so letting go of
            // one button doesn't cancel the other.
            if (steeringLeft == false)
            {
                steerCenter();
            }
            steeringRight = false;
        }
    }

    public void steerLeft(bool input = true)
    {
        if (input == true)
        {
            carScript.steer(steeringDirection.left);
            steeringLeft = true;
        }
        else
        {
            if (steeringRight == false)
            {
                steerCenter();
            }
            steeringLeft = false;
        }
    }

    public void steerCenter()
    {
        carScript.steer(steeringDirection.center);
    }
}
