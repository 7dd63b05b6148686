// The engine's remaining part: starts the world, runs the frame loop and plays what is typed, one command a line.
using System;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

// What a player does, as the commands and the tests do it.
public static class Host
{
    /// <summary>
    /// Units per second: each pulling step of Engine.fixedStep 0.02 moves the body at most 0.5 ×
    /// 0.02 = 0.01, so three units take 300 steps.
    /// </summary>
    public const float driveSpeed = 0.5f;

    /// <summary>
    /// This is read anew on each use, so it follows the current playerCar. With no active GAME
    /// object, Find gives null and the read throws.
    /// </summary>
    public static GameObject truck => GameObject.Find("GAME").GetComponent<main>().playerCar;

    public static void Start()
    {
        World.Load();
        Engine.Step();
    }

    /// <summary>
    /// Run rounds seconds / 0.02 to a whole number of steps: wait 1 runs 50 steps, and a wait below
    /// 0.01 runs none.
    /// </summary>
    public static void Wait(float seconds) => Engine.Run(seconds);

    public static void Tap(KeyCode key)
    {
        Input.Press(key);
        // The Step between press and release lets scripts see the key held for one step; without
        // it, no step would see the key at all.
        Engine.Step();
        Input.Release(key);
        Engine.Step();
    }

    // Holds W and carries the truck towards (x, z), only in steps where its torque wheels pull and don't brake.
    // Gives up after two seconds without moving. True when the truck got there.
    public static bool Drive(float x, float z)
    {
        Input.Press(KeyCode.W);
        Vector3 target = new Vector3(x, 0, z);
        // Counts steps in a row without movement; 100 × 0.02 is the two seconds after which Drive
        // gives up.
        int still = 0;
        bool reached = false;
        while (still < 100 && !Application.quitRequested)
        {
            Transform body = truck.GetComponent<carScript>().carTransform;
            Vector3 way = target - body.position;
            // Height is dropped, so arrival and heading use the ground plane alone and
            // LookRotation keeps the body level.
            way.y = 0;
            if (way.magnitude < 1e-4f) { reached = true; break; }
            // Stopped time or no pulling wheel means no move, and the step counts toward giving
            // up.
            if (Time.timeScale > 0 && pulling(truck))
            {
                body.rotation = Quaternion.LookRotation(way);
                // Clamped to what remains, so the last step lands on the target: with 0.004 left
                // it moves 0.004, not 0.01.
                body.position += way.normalized * Mathf.Min(driveSpeed * Engine.fixedStep, way.magnitude);
                still = 0;
            }
            else still++;
            Engine.Step();
        }
        // W is released on every way out, and one more Step lets scripts see it go up.
        Input.Release(KeyCode.W);
        Engine.Step();
        return reached;
    }

    static bool pulling(GameObject car)
    {
        foreach (WheelCollider w in car.GetComponentsInChildren<WheelCollider>())
            if (w.motorTorque != 0 && w.brakeTorque == 0) return true;
        return false;
    }

    // The truck's body and the named object (a truck's body, when it names a truck) collide at that speed.
    public static void Hit(string name, float speed)
    {
        GameObject body = truck.GetComponent<carScript>().bodyBase;
        GameObject other = GameObject.Find(name) ?? throw new ArgumentException("nothing active is named " + name);
        // A truck found by name is swapped for its bodyBase, so two trucks collide body to body.
        if (other.GetComponent<carScript>()) other = other.GetComponent<carScript>().bodyBase;
        // Each Collision names the other side, and the opposite x velocities model a head-on
        // meeting at the given speed.
        Collision toBody = new Collision { gameObject = other, collider = other.GetComponent<Collider>(), relativeVelocity = new Vector3(speed, 0, 0) };
        Collision toOther = new Collision { gameObject = body, collider = body.GetComponent<Collider>(), relativeVelocity = new Vector3(-speed, 0, 0) };
        body.SendMessage("OnCollisionEnter", toBody);
        other.SendMessage("OnCollisionEnter", toOther);
        // Enter, Step, Exit, Step: the contact lasts one step and reaches only scripts on the two
        // objects themselves.
        Engine.Step();
        body.SendMessage("OnCollisionExit", toBody);
        other.SendMessage("OnCollisionExit", toOther);
        Engine.Step();
    }

    // A UI button: calls that public method of a component of the named (active) object.
    public static void Click(string name, string method, string argument = null)
    {
        GameObject g = GameObject.Find(name) ?? throw new ArgumentException("nothing active is named " + name);
        foreach (MonoBehaviour m in g.GetComponents<MonoBehaviour>())
            foreach (MethodInfo mi in m.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                ParameterInfo[] ps = mi.GetParameters();
                // Skips methods with another name or with two or more parameters. It also skips a
                // parameterless method when an argument was given, and a required parameter when
                // none was.
                if (mi.Name != method || ps.Length > 1 || (ps.Length == 0 && argument != null) || (ps.Length == 1 && argument == null && !ps[0].IsOptional))
                    continue;
                object[] args = ps.Length == 0 ? null : new[] { argument == null ? ps[0].DefaultValue : convert(argument, ps[0].ParameterType) };
                // Text that does not convert gives null, so this overload is passed over and a
                // later one of the same name may still match.
                if (args != null && args[0] == null && argument != null) continue;
                // Only the first match runs. Its own exception arrives wrapped, and Main prints
                // the inner one.
                mi.Invoke(m, args);
                Engine.Step();
                return;
            }
        throw new ArgumentException(name + " has no button " + method + (argument == null ? string.Empty : " " + argument));
    }

    static object convert(string argument, Type type)
    {
        // Enum names go through Enum.Parse and everything else through the invariant culture; any
        // failure returns null for Click to skip.
        try { return type.IsEnum ? Enum.Parse(type, argument) : Convert.ChangeType(argument, type, CultureInfo.InvariantCulture); }
        catch (Exception) { return null; }
    }

    // Every active text under UI, the active buttons, then the truck.
    public static string Show()
    {
        StringBuilder s = new StringBuilder();
        GameObject ui = GameObject.Find("UI");
        foreach (Text t in ui.GetComponentsInChildren<Text>())
            s.AppendLine(t.name + ": " + t.text.Replace("\n", " / "));
        foreach (Button b in ui.GetComponentsInChildren<Button>())
            s.AppendLine(b.name + ": " + (b.interactable ? "on" : "off"));
        carScript car = truck.GetComponent<carScript>();
        participant p = truck.GetComponent<participant>();
        WheelCollider[] wheels = truck.GetComponentsInChildren<WheelCollider>();
        Transform body = car.carTransform;
        // wheels[3] and wheels[0] follow hierarchy order, so the truck needs at least four
        // WheelColliders, plus both blinkers under its body.
        s.AppendLine(string.Format(CultureInfo.InvariantCulture,
            "truck: at ({0:F2}, {1:F2}), fuel {2:F1}, health {3}, motor {4:F1}, brake {5:F1}, steer {6:F1}, blinkers {7}{8}, time x{9}",
            body.position.x, body.position.z, p.fuel, p.health, wheels[3].motorTorque, wheels[3].brakeTorque, wheels[0].steerAngle,
            body.Find("leftBlinker").gameObject.activeSelf ? "<" : "-", body.Find("rightBlinker").gameObject.activeSelf ? ">" : "-", Time.timeScale));
        return s.ToString();
    }
}

public static class Program
{
    public static void Main()
    {
        Host.Start();
        Console.Write(Host.Show());
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            // Runs of spaces collapse and there is no quoting, so hit and click cannot take a name
            // that contains a space.
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) continue;
            if (w[0] == "quit") break;
            try { run(w); }
            catch (Exception e) { Console.WriteLine("? " + (e.InnerException ?? e).Message); }
        }
    }

    static void run(string[] w)
    {
        switch (w[0])
        {
            case "wait": Host.Wait(number(w[1])); break;
            // press, release, mouse and tilt change input without a Step; scripts see the change
            // at the next command that steps.
            case "press": Input.Press(key(w[1])); break;
            case "release": Input.Release(key(w[1])); break;
            case "tap": Host.Tap(key(w[1])); break;
            case "mouse": Input.mousePosition = new Vector3(number(w[1]), number(w[2]), 0); break;
            case "tilt": Input.acceleration = new Vector3(number(w[1]), 0, 0); break;
            case "drive": Console.WriteLine(Host.Drive(number(w[1]), number(w[2])) ? "arrived" : "stuck"); break;
            case "hit": Host.Hit(w[1], number(w[2])); break;
            case "click": Host.Click(w[1], w[2], w.Length > 3 ? w[3] : null); break;
            case "show": Console.Write(Host.Show()); break;
            default: Console.WriteLine("? commands: wait S, press K, release K, tap K, mouse X Y, tilt X, drive X Z, hit NAME SPEED, click NAME METHOD [ARG], show, quit"); break;
        }
    }

    static float number(string s) => float.Parse(s, CultureInfo.InvariantCulture);
    static KeyCode key(string s) => (KeyCode)Enum.Parse(typeof(KeyCode), s);
}
