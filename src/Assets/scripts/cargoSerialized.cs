/*
 * Plain data copy of a cargo for saving: the same fields, with the destination city replaced by
 * its game object name, or null when there is none, so cargo.setFromSerialized can look it up
 * again.
 */
using UnityEngine;

public class cargoSerialized {
	
	public string cargoName;
	public int fragility;
	public float density;
	public float prizeForTon;
	public int numberOfRivals;
	public string destination_name;
	public bool  offeringAtTheMoment; /*if there's currently a dialogue opened, in which player can choose this cargo*/
	
	public cargoSerialized() {
		
	}
	
	public cargoSerialized(cargo input) {
		
		cargoName = input.cargoName;
		fragility = input.fragility;
		density = input.density;
		prizeForTon = input.prizeForTon;
		numberOfRivals = input.numberOfRivals;
		if (input.destination != null) {
			destination_name = input.destination.gameObject.name;
		} else {
			destination_name = null;
		}
		offeringAtTheMoment = input.offeringAtTheMoment;
		
	}

}
