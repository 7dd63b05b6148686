/*
 * At Start a city collects its cargo prototypes from cityCargosObject's children and every city
 * under main's citiesObject. spreadCargos, which needs Start to have run, gives each porch a clone
 * of a different random prototype, sends it to a random other city and parents it under the
 * dispatcher's cargo folder.
 */
using UnityEngine;
using System.Collections.Generic;

public class city : MonoBehaviour {

	public string cityName;
    public path driveway;
    public zeroPorch zeroPorch;
    public porch[] porches;

	public GameObject cityCargosObject;
	GameObject cargosDynamicObject;

	dispatcher dispatcher;

	cargo[] possibleCargos;
	city[] allExistingCities;

	public city() {

	}

	void Start () {
		possibleCargos = cityCargosObject.GetComponentsInChildren<cargo>();
		allExistingCities = GameObject.Find("GAME").GetComponent<main>().citiesObject.GetComponentsInChildren<city>();

		dispatcher = GameObject.Find("GAME").GetComponent<dispatcher>();
		cargosDynamicObject = dispatcher.cargosDynamicsFolder;
	}
	
	void Update () {
	
	}

	public void spreadCargos() {
		
		List<int> usedPorches = new List<int>();
		
		foreach (porch onePorch in porches) {
			
			//GENERATING CARGO:
			int rnd;
			do {
				// Redraws until it finds an unused prototype index, so there must be at least as
				// many prototypes as porches.
				rnd = Random.Range(0, possibleCargos.Length);
			} while (usedPorches.Contains(rnd));
			usedPorches.Add(rnd);
			
			GameObject spawnedCargo = Instantiate(possibleCargos[rnd].gameObject);
			
			//generating cargo destination
			do {
				// Redraws while it picks this city, so at least two cities are needed.
				rnd = Random.Range(0, allExistingCities.Length);
			} while (allExistingCities[rnd] == this);
			
			city anotherCity = allExistingCities[rnd];
			
			spawnedCargo.GetComponent<cargo>().destination = anotherCity;
			
			//POSITIONING CARGO:
			
			spawnedCargo.transform.SetParent(cargosDynamicObject.transform);
			
			onePorch.cargoInPorch = spawnedCargo.GetComponent<cargo>();
		}
		
	}


}
