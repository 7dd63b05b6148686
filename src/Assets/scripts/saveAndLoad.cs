/*
 * Persists settings and game state in PlayerPrefs, storing the game state as XML strings through
 * the Serialize and Deserialize extension methods below. Awake caches main, the dispatcher, the
 * player and the participants under main.participantsObject, so these must exist when this
 * component wakes. Saves write the keys player, currentCargo and dispatcher, plus one key per
 * participant named after its GameObject; loads read the same keys and skip any that are absent.
 * F1 saves, F2 loads and F3 wipes all stored prefs.
 */
using UnityEngine;

public class saveAndLoad : MonoBehaviour {
	main main;
	dispatcher dispatcher;
	participant[] allExistingParticipants;
	player player;

	void Awake () {
		main = GetComponent<main>();
		// Gathered once; participants added later under this object are not saved or loaded.
		allExistingParticipants = main.participantsObject.GetComponentsInChildren<participant>();
		dispatcher = GetComponent<dispatcher>();
		player = main.playerObject.GetComponent<player>();
	}
	
	void Update () {
		if (Input.GetKeyDown(KeyCode.F1)) {
			saveGame();
		}
		if (Input.GetKeyDown(KeyCode.F2)) {
			loadGame();
		}
		if (Input.GetKeyDown(KeyCode.F3)) {
			// DeleteAll also removes settings and savedOnce, so the Load buttons are disabled the
			// next time a menu is shown.
			PlayerPrefs.DeleteAll();
		}
	}

	public void saveSettings() {
		// settingsSaved marks that the other keys exist, and loadSettings checks it before
		// reading; booleans are stored as 1 or 0.
		PlayerPrefs.SetInt("settingsSaved", 1);
		if (main.music == true) {
			PlayerPrefs.SetInt("music", 1);
		} else {
			PlayerPrefs.SetInt("music", 0);
		}
		if (main.playerCar.GetComponent<manualDrive>().phoneAccelInput == true) {
			PlayerPrefs.SetInt("accel", 1);
		} else {
			PlayerPrefs.SetInt("accel", 0);
		}
		PlayerPrefs.SetFloat("cameraRange", main.playerInnerCamera.farClipPlane);
		PlayerPrefs.SetFloat("compSteering", main.playerCar.GetComponent<carScript>().compensationalSteering);
		PlayerPrefs.SetFloat("steeringInc", main.playerCar.GetComponent<carScript>().steeringInc);
		PlayerPrefs.SetFloat("steeringDec", main.playerCar.GetComponent<carScript>().steeringDec);
	}

	public void loadSettings () {
		if (PlayerPrefs.HasKey("settingsSaved")) {
			int integer;
			integer = PlayerPrefs.GetInt("music");
			// Any value other than 1 reads as false.
			if (integer == 1) {
				main.music = true;
			} else {
				main.music = false;
			}
			integer = PlayerPrefs.GetInt("accel");
			if (integer == 1) {
				main.playerCar.GetComponent<manualDrive>().phoneAccelInput = true;
			} else {
				main.playerCar.GetComponent<manualDrive>().phoneAccelInput = false;
			}
			// One stored range feeds both cameras.
			main.playerInnerCamera.farClipPlane = PlayerPrefs.GetFloat("cameraRange");
			main.playerOuterCamera.farClipPlane = PlayerPrefs.GetFloat("cameraRange");
			main.playerCar.GetComponent<carScript>().compensationalSteering = PlayerPrefs.GetFloat("compSteering");
			main.playerCar.GetComponent<carScript>().steeringInc = PlayerPrefs.GetFloat("steeringInc");
			main.playerCar.GetComponent<carScript>().steeringDec = PlayerPrefs.GetFloat("steeringDec");
		}
	}

	public void saveGame () {
		// savedOnce enables the Load buttons in the UI menus.
		PlayerPrefs.SetInt("savedOnce", 1);
		playerSerialized playerToSave = player.getSerialized();
		PlayerPrefs.SetString("player", playerToSave.Serialize());
		if (dispatcher.cargo != null) {
			cargoSerialized cargoToSave = dispatcher.cargo.getSerialized();
			PlayerPrefs.SetString("currentCargo", cargoToSave.Serialize());
		} else {
			// Removing the old key keeps a later load from restoring cargo that is no longer
			// carried.
			if (PlayerPrefs.HasKey("currentCargo")) {
				PlayerPrefs.DeleteKey("currentCargo");
			}
		}
		dispatcherSerialized dispatcherToSave = dispatcher.getSerialized();
		PlayerPrefs.SetString("dispatcher", dispatcherToSave.Serialize());
		participantSerialized playerCarToSave = main.playerCar.GetComponent<participant>().getSerialized();
		// Participants are keyed by GameObject name, so two with the same name share and overwrite
		// one entry.
		PlayerPrefs.SetString(main.playerCar.name, playerCarToSave.Serialize());

		foreach (participant p in allExistingParticipants) {
			participantSerialized currentToSave = p.getSerialized();
			PlayerPrefs.SetString(p.gameObject.name, currentToSave.Serialize());
			if (p.OUT) {
				Debug.Log(currentToSave.Serialize());
			}
		}
	}

	public void loadGame () {
		playerSerialized loadedPlayer = null;
		if (PlayerPrefs.HasKey("player")) {
			loadedPlayer = PlayerPrefs.GetString("player").Deserialize<playerSerialized>();
			player.setFromSerialized(loadedPlayer);
		}
		cargoSerialized loadedCargo = null;
		// Cargo is read before the dispatcher because dispatcher.setFromSerialized receives it; it
		// stays null when none was saved.
		if (PlayerPrefs.HasKey("currentCargo")) {
			loadedCargo = PlayerPrefs.GetString("currentCargo").Deserialize<cargoSerialized>();
		}
		if (PlayerPrefs.HasKey("dispatcher")) {
			dispatcherSerialized loadedDispatcher = PlayerPrefs.GetString("dispatcher").Deserialize<dispatcherSerialized>();
			dispatcher.setFromSerialized(loadedDispatcher, loadedCargo);
		}
		// Traffic is respawned before participant states are restored.
		main.GetComponent<spawnTraffic>().cleanAllAndSpawnAgain();
		participant playerCar = main.playerCar.GetComponent<participant>();
		if (PlayerPrefs.HasKey(main.playerCar.name)) {
			participantSerialized playerParticipant = PlayerPrefs.GetString(main.playerCar.name).Deserialize<participantSerialized>();
	        playerCar.setFromSerialized(playerParticipant);
		}
		else {
			Debug.Log("no saves for the player car");
		}
		foreach (participant p in allExistingParticipants) {
			if (PlayerPrefs.HasKey(p.gameObject.name)) {
				Debug.Log("des-ing " + p.gameObject.name);
				participantSerialized currentParticipant = PlayerPrefs.GetString(p.gameObject.name).Deserialize<participantSerialized>();
				p.setFromSerialized(currentParticipant);
				if (p.OUT) {
					Debug.Log(PlayerPrefs.GetString(p.gameObject.name));
				}
			}
			else {
				Debug.Log("cannot load " + p.gameObject.name + "'s state");
			}
		}
	}

}

public static class saveAndLoadHelper
{
	/// <summary>
	/// Builds an XmlSerializer for T on each call and writes into a StringWriter, whose UTF-16
	/// encoding is stated in the XML declaration; the text is logged before it is returned.
	/// </summary>
	public static string Serialize<T>(this T toSerialize)
	{
		System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
		System.IO.StringWriter textWriter = new System.IO.StringWriter();
		xmlSerializer.Serialize(textWriter, toSerialize);
		Debug.Log("Serizzle: " + textWriter.ToString());
		return textWriter.ToString();
	}

	/// <summary>
	/// Reverses Serialize; XmlSerializer throws InvalidOperationException when the text is not
	/// valid XML for T.
	/// </summary>
	public static T Deserialize<T>(this string toDeserialize)
	{
		Debug.Log("Deserizzle: " + toDeserialize);
		System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
		System.IO.StringReader textReader = new System.IO.StringReader(toDeserialize);
		return (T)xmlSerializer.Deserialize(textReader);
	}
}
