/*
 * Hands its inspector-set message to callers through the trafficRegulator interface.
 */
using UnityEngine;

public class stopper_try1 : MonoBehaviour , trafficRegulator {

	public trafficRegulatorMessages message;
	
	public trafficRegulatorMessages getMessage () {
		return message;
	}

	void Start () {
	}
	
	void Update () {
	}
}
