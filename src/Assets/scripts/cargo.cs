/*
 * Holds one kind of load as a component: name, fragility, density, price per ton, rival count and,
 * once spawned, a destination city. getSerialized and setFromSerialized convert it to and from
 * cargoSerialized, which keeps the destination only as its game object name.
 */
using UnityEngine;



public class cargo : MonoBehaviour {

	[Header("Prototype:")]
	public string cargoName;
	public int fragility; /*0 (almost) = can't be damaged; 10 (almost) = will be always damaged*/
	public float density; /*in g/dm^3*/
	public float prizeForTon;
	public int numberOfRivals;

	[Header("Cargo (better not change):")]
	public city destination;

	dispatcher dispatcher;
	main main;

	[HideInInspector] public bool offeringAtTheMoment; /*if there's currently a dialogue opened, in which player can choose this cargo*/

	public cargo() {

	}

	public cargo(cargo original, city city, int maxTime, float volume) {

		cargoName = original.cargoName;
		fragility = original.fragility;
		density = original.density;
		prizeForTon = original.prizeForTon;
		
	}

	void Start() {
		main = GameObject.Find("GAME").GetComponent<main>();
		dispatcher = GameObject.Find("GAME").GetComponent<dispatcher>();
	}
	
	public cargoSerialized getSerialized() {
		cargoSerialized oneSerialized = new cargoSerialized(this);
		return oneSerialized;
	}

	public void setFromSerialized(cargoSerialized input) {
		
		// Fetched here as well because a restored cargo may not have run Start yet, and the
		// destination lookup below needs main.
		main = GameObject.Find("GAME").GetComponent<main>();
		
		cargoName = input.cargoName;
		fragility = input.fragility;
		density = input.density;
		prizeForTon = input.prizeForTon;
		numberOfRivals = input.numberOfRivals;
		
		if (input.destination_name != null) {
			// The saved name must match a direct child of citiesObject, since Find with a plain
			// name searches only direct children.
			destination = (main.citiesObject.transform.Find(input.destination_name)).GetComponent<city>();
		} else {
			destination = null;
		}

		offeringAtTheMoment = input.offeringAtTheMoment;

	}

}
