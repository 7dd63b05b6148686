/*
 * Trigger zone of a pickup point in a city that tells the dispatcher when a truck enters or
 * leaves. Wheel colliders are skipped. Only trucks without cargo are reported on entry, while exit
 * is reported for any truck.
 */
using UnityEngine;

public class porch : MonoBehaviour, anyPorch
{
    public cargo cargoInPorch;
    public city city;
    bool offeringAtTheMoment;
    dispatcher dispatcher;

    // Start is called before the first frame update
    void Start()
    {
        dispatcher = GameObject.Find("GAME").GetComponent<dispatcher>();
        // The parent city found in Start replaces any value set in the inspector.
        city = GetComponentInParent<city>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter(Collider other)
    {
        participant localPart;
        UnityEngine.WheelCollider localWheel;
        try
        {
            localPart = other.gameObject.GetComponentInParent<participant>();
        }
        catch
        {
            localPart = null;
        }

        try
        {
            localWheel = other.GetComponent<UnityEngine.WheelCollider>();
        }
        catch
        {
            localWheel = null;
        }

        // Only a truck's body collider counts, and a truck that already carries cargo is ignored
        // here.
        if (localPart != null && localWheel == null && localPart.cargo == null)
        {
            dispatcher.onEnteredPorch(localPart, this);
        }
    }
    private void OnTriggerExit(Collider other)
    {
        participant localPart;
        UnityEngine.WheelCollider localWheel;
        try
        {
            localPart = other.gameObject.GetComponentInParent<participant>();
        }
        catch
        {
            localPart = null;
        }

        try
        {
            localWheel = other.GetComponent<UnityEngine.WheelCollider>();
        }
        catch
        {
            localWheel = null;
        }

        // There is no cargo check here, so a truck that loaded cargo inside still reports leaving.
        if (localPart != null && localWheel == null)
        {
            dispatcher.onLeftPorch(localPart, this);
        }
    }
}
