using UnityEngine;

public class deleteLater : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// One-way switch. Once W hands the car to manualDrive, this component disables itself and
		// stops checking.
		if (Input.GetKeyDown(KeyCode.W)) {
			switchToManual();
			this.enabled = false;
		}
	}

	public void switchToManual() {
		GetComponent<AIDrive>().enabled = false;
		// Releases the brakes so a braking state left by AIDrive does not carry over.
		GetComponent<carScript>().brake(false);
		GetComponent<manualDrive>().enabled = true;
	}

}
