/*
 * Base for the game tests: each test gets a freshly started game with its own temporary save file
 * and a fixed random seed. Its error output is captured, so Dispose fails the test on any line
 * that starts with "Exception in". Helpers find scene objects and car parts by name, and WaitFor
 * steps the engine until a condition holds.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game anew, as a player does, with its own save file; a script's exception fails it.
public abstract class Game : IDisposable
{
    readonly string prefs = Path.GetTempFileName();
    readonly TextWriter error = Console.Error;
    readonly StringWriter log = new StringWriter();

    protected Game()
    {
        // The temp file is deleted at once, so the test begins with no save and the path serves
        // only as a unique name.
        File.Delete(prefs);
        PlayerPrefs.path = prefs;
        UI.showMenuAtStart = true;
        UnityEngine.Random.InitState(2);
        // Error output is redirected before Host.Start, so exceptions thrown during start are
        // caught too.
        Console.SetError(log);
        Host.Start();
    }

    public void Dispose()
    {
        // Error output is restored and the file is removed before the assertion, so a failing test
        // leaves neither behind.
        Console.SetError(error);
        File.Delete(prefs);
        Assert.Empty(log.ToString().Split('\n').Where(line => line.StartsWith("Exception in")));
    }

    protected static void Play() => Host.Click("UI", "hideAllMenus");

    protected static GameObject Truck => Host.truck;
    protected static participant Part => Truck.GetComponent<participant>();
    protected static float Money => GameObject.Find("Player").GetComponent<player>().money;
    protected static dispatcher Dispatcher => GameObject.Find("GAME").GetComponent<dispatcher>();
    protected static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();

    // Anything in the scene, shown or not.
    protected static GameObject Any(string name)
    {
        // Inactive objects are found through each root's children. The first match in this root
        // order wins, and null comes back when nothing matches, so Shown and Text then throw.
        foreach (string root in new[] { "UI", "Environment", "Light", "Player", "Minimap", "GAME" })
            foreach (Transform t in GameObject.Find(root).GetComponentsInChildren<Transform>(true))
                if (t.name == name) return t.gameObject;
        return null;
    }

    protected static bool Shown(string name) => Any(name).activeInHierarchy;
    protected static string Text(string name) => Any(name).GetComponent<Text>().text;
    protected static Vector3 At(GameObject car) => car.GetComponent<carScript>().carTransform.position;
    protected static WheelCollider Wheel(GameObject car, string name) => car.GetComponent<carScript>().bodyBase.transform.Find(name).GetComponent<WheelCollider>();
    protected static GameObject Light(GameObject car, string name) => car.GetComponent<carScript>().bodyBase.transform.Find(name).gameObject;

    protected static void AtPorchWithCargo()
    {
        Play();
        Host.Drive(0, -1.5f);
    }

    // Runs up to that many seconds, step by step, until the condition holds.
    protected static bool WaitFor(Func<bool> condition, float seconds)
    {
        // The condition is checked before every step and once more after the last, so n steps give
        // n + 1 checks.
        for (int i = 0; i < seconds / Engine.fixedStep; i++)
        {
            if (condition()) return true;
            Engine.Step();
        }
        return condition();
    }
}
