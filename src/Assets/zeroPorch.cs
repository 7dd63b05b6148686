/*
 * Reports participants entering and leaving this porch to the dispatcher on the GAME object. Real
 * vehicles report through the trigger callbacks, while AI drivers can report arrival through
 * onVirtualReach. Start also replaces any city set in the inspector with the one found in the
 * parents.
 */
using UnityEngine;

public class zeroPorch : MonoBehaviour, anyPorch
{
    public city city;
    dispatcher dispatcher;
    // Start is called before the first frame update
    void Start()
    {
        dispatcher= GameObject.Find("GAME").GetComponent<dispatcher>();
        city = GetComponentInParent<city>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void onVirtualReach(AIDrive who)
    {
        // The participant is looked up on the AIDrive's own object, not its parents.
        participant par = who.GetComponent<participant>();
        dispatcher.onEnteredZeroPorch(par, this);
    }

    private void OnTriggerEnter(Collider other)
    {
        participant par;
        try { par = other.gameObject.GetComponentInParent<participant>(); }catch{ par = null; }
        WheelCollider wheel;
        // Wheel colliders are ignored, so a vehicle's wheels don't trigger reports of their own.
        try { wheel = other.GetComponent<WheelCollider>(); } catch { wheel = null; }
        if (par != null && wheel == null)
        {
            dispatcher.onEnteredZeroPorch(par, this);
        }
        else
        {
            Debug.Log("not a participant");
        }
    }
    private void OnTriggerExit(Collider other)
    {
        participant par;
        try { par = other.gameObject.GetComponentInParent<participant>(); } catch { par = null; }
        WheelCollider wheel;
        try { wheel = other.GetComponent<WheelCollider>(); } catch { wheel = null; }
        if (par != null && wheel == null)
        {
            dispatcher.onLeftZeroPorch(par, this);
        }
    }
}
