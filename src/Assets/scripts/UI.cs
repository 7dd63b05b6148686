/*
 * Drives the in-game HUD and the menu panels, and other scripts call it to show messages, cargo
 * offers and station services. Start caches the player's components from the main object on "GAME"
 * and hides the panels. It then either opens the start menu or shows a save hint, and lateStart
 * later applies the stored music setting. Update samples the frame rate each frame, while
 * slowUpdate, repeated every 0.2 s, copies health, speed, fuel, money and cargo state into labels.
 * Menus pause the game with Time.timeScale = 0 and hideAllMenus resumes it. Confirmation dialogues
 * store yes and no callbacks in two delegate fields before showing the shared dialogue panel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UI : MonoBehaviour {
	/// <summary>
	/// Debug labels looked up by object name in Start; they stay null if the lookup fails, and
	/// slowUpdate only writes info when it was found.
	/// </summary>
	UnityEngine.UI.Text info;
	UnityEngine.UI.Text HPFP;
	UnityEngine.UI.Text CRGInfo;
	string tRivalry;
	string tHealth;
    string tCargo;
	string tCargoWholeness = "-1";
    string tSpeed;
    string tFuel;
    string tPosition;
    string tmoney;
	

    /// <summary>
    /// fps is the latest frame's rate; fps_sum and fps_num hold the running total and frame count
    /// since Start, from which fps_av is the whole-run average.
    /// </summary>
    float fps;
    float fps_av;
    long fps_sum = 0;
    int fps_num = 0;
	/// <summary>
	/// Static, so it survives SceneManager.LoadScene; goonRestartGame clears it so the reloaded
	/// scene skips the start menu.
	/// </summary>
	public static bool showMenuAtStart = true;
    
    [Header("Header:")] 
    public Text rivalPosition;
    public Text rivalQuantity;
    public Text rivalIZ; //этот и следующий - просто текст разделитель в info контейнере.
    public Text cargoGRUZ;
    public Text cargoWholeness;
    public Text health;
    public Text speed;
    public Text fuel;
    public Text money;
    
    [Header("Minimap:")] 
    public GameObject minimapFragmentObject;
    public GameObject minimapFullObject;

    [Header("Top message:")] 
    public GameObject topMessageBack;
    public Text topMessageText;

    [Header("Cargo Offer Menu:")] 
    public GameObject order;
    public Text cargoOfferName;
    public Text cargoOfferDestination;
    public Text cargoOfferMaxPrize;
    public Text cargoOfferMass;
    public Text cargoOfferVolume;
    public Text cargoOfferFragility;

    [Header("Service Menu:")] 
    public GameObject service;
    public Text serviceRepairText;
    public GameObject serviceRepairButton;
    public Text serviceUpgradeText;
    public GameObject serviceUpgradeButton;

    [Header("Start menu:")] 
    public GameObject startMenu;
    public Button startMenuLoadButton;

    [Header("Pause menu:")] 
    public GameObject pauseMenu;
    public Button pauseMenuLoadButton;

    [Header("Fail menu:")] 
    public GameObject failMenu;
    public Button failMenuLoadButton;
    public Text failMenuText;

    [Header("Dialogue menu:")] 
    public GameObject dialogueMenu;
    public Text dialogueMenuText;
    /// <summary>
    /// Callbacks run by onDialogueYes and onDialogueNo; exitGame, restartGame, saveGame and call911
    /// assign both before opening the dialogue, so one of them must run before a dialogue button is
    /// pressed.
    /// </summary>
    delegate void dialogueAction();
    dialogueAction dialogueYesAction;
    dialogueAction dialogueNoAction;

    [Header("Settings menu:")] 
    public GameObject settingsMenu;
    public uiSlider settingsCameraRange;
    public uiSlider settingsCompensationalSteering;
    public uiSlider settingsSteeringInc;
    public uiSlider settingsSteeringDec;
    public uiSwitch settingsMusic;
    public uiSwitch settingsAccel;

    [Header("Version labels:")] 
    public Text[] fullVersionLabels;
    participant playerParticipant;
    manualDrive playerManualDrive;
	carScript playerCar;
	cargo cargo;
    player player;
	main main;
    repairStation visitedStation;
    saveAndLoad saveAndLoad;
    musicPlayer musicPlayer;

    /// <summary>
    /// Both start true and are cleared by lateStart, and slowUpdate also clears doNotOfferSaving on
    /// each tick. While set, exitGame quits without asking to save, restartGame reloads without
    /// confirming, and closing settings returns to the start menu; showFailMenu sets them again.
    /// </summary>
    bool doNotOfferSaving = true;
    bool doNotDemandRestartConfirm = true;

	void Start () {
        // The lookups are wrapped so that a scene without these objects still runs the rest of
        // Start.
        try {
            info = GameObject.Find ("info").GetComponent<UnityEngine.UI.Text> ();
            HPFP = GameObject.Find ("HPFP").GetComponent<UnityEngine.UI.Text> ();
            CRGInfo = GameObject.Find ("CRGInfo").GetComponent<UnityEngine.UI.Text> ();
        } catch {
            
        }
        hideCargoOffer();
        // Starts slowUpdate after 1 s and repeats it every 0.2 s.
        InvokeRepeating("slowUpdate", 1, 0.2f);
		// main supplies the player car, player object, music player and version strings used
		// throughout this class.
		main = GameObject.Find ("GAME").GetComponent<main> ();
		playerCar = main.playerCar.GetComponent<carScript> ();
		hideCargoOffer ();
        // Rival and cargo-integrity labels stay hidden until positionMessage receives a non-empty
        // position.
        rivalPosition.text = string.Empty;
        rivalQuantity.text = string.Empty;
        rivalIZ.gameObject.SetActive(false);
        cargoGRUZ.gameObject.SetActive(false);
        cargoWholeness.gameObject.SetActive(false);
        topMessageBack.SetActive(false);
        service.SetActive(false);
        player = main.playerObject.GetComponent<player>();
        playerParticipant = main.playerCar.GetComponent<participant>();
        playerManualDrive = main.playerCar.gameObject.GetComponent<manualDrive>();
        saveAndLoad = main.GetComponent<saveAndLoad>();
        // Applied now so that cameras and steering take the stored values; lateStart loads them
        // again before acting on main.music.
        saveAndLoad.loadSettings();
        musicPlayer = main.musicPlayer;

        foreach (Text t in fullVersionLabels) {
            if (t) {
                t.text = main.versionName;
            }
        }
        // hideAllMenus also resets Time.timeScale to 1, so only the start menu opened next can
        // pause the game here.
        hideAllMenus();

        // showMenuAtStart is false only after goonRestartGame; the hint is then shown instead if
        // savedOnce exists, which saveAndLoad.saveGame writes.
        if (showMenuAtStart) {
            showStartMenu();
        } else {
            if (PlayerPrefs.HasKey("savedOnce")) {
                showTopMes("(вы все еще можете загрузить последнее сохранение)");
            }
        }

        // Deferred by 0.2 s; until it runs, the save offer and restart confirmation stay
        // suppressed.
        Invoke("lateStart", 0.2f);
    }

    void lateStart () {
        saveAndLoad.loadSettings();
        if (main.music == false) {
            musicPlayer.stop();
        } else {
            musicPlayer.begin();
        }
        doNotOfferSaving = false;
        doNotDemandRestartConfirm = false;
    }
	
	void Update () {
        // Uses unscaled time so the counter keeps reading while menus set timeScale to 0; for
        // example, a 0.02 s frame gives 50.
        fps = Mathf.Round(1.0f / Time.unscaledDeltaTime);
        fps_num++;
        fps_sum += (int) fps;
        // Average over all frames since Start: frames of 50 and 70 give a sum of 120, a count of 2
        // and fps_av 60.
        fps_av = Mathf.Round((float)fps_sum / fps_num);
		if (Input.GetKeyDown(KeyCode.Tab)) {
			switchMiniMap();
		}
    }

    void slowUpdate ()
    {
        if (info) {
            string output = "fps: " + fps + ", av: " + fps_av + "\n" + main.versionShortName;
            info.text = output;
            foreach (Text t in fullVersionLabels)
            {
                if (t)
                {
                    t.text = main.versionName;
                }
            }
        }
        health.text = Mathf.Round(playerParticipant.health).ToString();
        // speed is scaled by 100 for display, so 0.42 shows as 42.
        speed.text = Mathf.Round(playerCar.speed * 100).ToString();
        fuel.text = Mathf.Round(playerParticipant.fuel).ToString();
        // From 100000 upward the amount is shown in thousands with a suffix: 123456 becomes 123
        // followed by the suffix.
        if (player.money < 100000) {
            money.text = Mathf.Floor(player.money).ToString();
        } else {
            money.text = Mathf.Floor(player.money / 1000).ToString() + "к";
        }
        // Wholeness is shown only while the player participant carries cargo.
        if (playerParticipant.cargo != null) {
            cargoWholeness.text = playerParticipant.cargoWholeness.ToString();
        } else {
            cargoWholeness.text = string.Empty;
        }

        // Re-enables the save offer on each tick, and stops the music again whenever main.music is
        // off.
        doNotOfferSaving = false;
        if (main.music == false) {
            musicPlayer.stop();
        }
    }

    /// <summary>
    /// Fills the order panel for a load sized to the player's capacity; for example, capacity 10,
    /// density 2 and prizeForTon 5 show mass 20, volume 10 and maximum prize 100.
    /// </summary>
    public void showCargoOffer(cargo offeredCargo) {
		order.SetActive (true);
        cargoOfferName.text = offeredCargo.cargoName;
        // Names over 8 characters scroll in an 8-character window; the running scroller is stopped
        // first so an earlier offer's coroutine does not keep overwriting the new name.
        if (offeredCargo.cargoName.Length > 8)
        {
            StopCoroutine("scrollOfferName");
            StartCoroutine("scrollOfferName");
        }
        else
        {
            StopCoroutine("scrollOfferName");
        }
        cargoOfferDestination.text = offeredCargo.destination.cityName;
        cargoOfferMass.text = (playerCar.GetComponent<participant>().capacity * offeredCargo.density).ToString();
		cargoOfferMaxPrize.text = (playerCar.GetComponent<participant>().capacity * offeredCargo.density * offeredCargo.prizeForTon).ToString();
		cargoOfferVolume.text = playerCar.GetComponent<participant>().capacity.ToString();
        cargoOfferFragility.text = offeredCargo.fragility.ToString();
	}

	/// <summary>
	/// Stopping the scroller keeps it from writing into the hidden label.
	/// </summary>
	public void hideCargoOffer () {
        StopCoroutine("scrollOfferName");
        order.SetActive(false);
    }

    /// <summary>
    /// Stores the station for the repair and upgrade buttons. A percent of 0 means too little money
    /// and -1 means nothing to do, and either value hides the matching button.
    /// </summary>
    public void showServiceMenu (repairStation station, int possibleRepairPercent, float repairCost, int possibleUpgradePercent, float upgradeCost) {
        visitedStation = station;
        service.SetActive(true);
        if (possibleRepairPercent == 0) {
            serviceRepairText.text = "У вас недостаточно денег для ремонта";
            serviceRepairButton.SetActive(false);
        } else if (possibleRepairPercent == -1) {
            serviceRepairText.text = "Грузовик не нуждается в ремонте";
            serviceRepairButton.SetActive(false);
        } else {
            // Target health is capped at 100: health 70 with 50 possible shows 100, while health
            // 40 with 30 possible shows 70.
            serviceRepairText.text = "Отремонтировать грузовик до " + Mathf.Min(possibleRepairPercent + playerParticipant.health, 100) + "% за " + repairCost + "?";
            serviceRepairButton.SetActive(true);
        }
        if (possibleUpgradePercent == 0) {
            serviceUpgradeText.text = "У вас недостаточно денег для улучшений";
            serviceUpgradeButton.SetActive(false);
        } else if (possibleUpgradePercent == -1) {
            serviceUpgradeText.text = "Двигатель работает на максимальной мощности";
            serviceUpgradeButton.SetActive(false);
        } else {
            // The current engine level is maxFromCarTorque as a fraction, so 0.6 with 20 possible
            // shows 80, and the result is capped at 100.
            serviceUpgradeText.text = "Улучшить работу двигателя до " + Mathf.Min(possibleUpgradePercent + (playerManualDrive.maxFromCarTorque * 100), 100) + "% за " + upgradeCost + "?";
            serviceUpgradeButton.SetActive(true);
        }
    }

    public void hideServiceMenu () {
        service.SetActive(false);
    }

    /// <summary>
    /// Needs showServiceMenu to have set visitedStation first.
    /// </summary>
    public void serviceRepair () {
        visitedStation.repair();
    }

    public void serviceUpgrade () {
        visitedStation.upgrade();
    }

    /// <summary>
    /// Cancelling the pending hide gives the newest message a full 3 s, so an earlier timer cannot
    /// cut it short.
    /// </summary>
    public void showTopMes (string input) {
        topMessageBack.SetActive(true);
        topMessageText.text = input;
        CancelInvoke ("hideTopMes");
        Invoke ("hideTopMes", 3f);
    }

    void hideTopMes() {
        topMessageBack.SetActive(false);
    }

    /// <summary>
    /// Slides an 8-character window over the name, padded with one space on each side, and advances
    /// one character per second of scaled game time, so the scroll halts while timeScale is 0.
    /// </summary>
    IEnumerator scrollOfferName()
    {
        float i = 0;
        string text = " " + cargoOfferName.text + " ";
        int st = 0;
        // The first window replaces the full name at once, because StartCoroutine runs this code
        // up to the first yield.
        cargoOfferName.text = text.Substring(st, 8);
        while (true)
        {
            do
            {
                i += Time.deltaTime;
                yield return null;
            } while (i < 1);
            i = 0;
            st++;
            cargoOfferName.text = text.Substring(st, 8);
            // After the last window st becomes -1, so the next increment restarts at 0: a 9-letter
            // name pads to 11 characters and gives windows starting at 0 to 3 before it wraps.
            if (text.Length == st + 8)
            {
                st = -1;
            }
        }
    }

    public void rivalryMessage (string str) {
		tRivalry = str;
	}

	/// <summary>
	/// An empty position hides the separator and cargo labels; both branches still write the texts,
	/// so an empty call also clears them.
	/// </summary>
	public void positionMessage (string position, string quantity) {
        if (position != string.Empty) {
            rivalIZ.gameObject.SetActive(true);
            cargoGRUZ.gameObject.SetActive(true);
            cargoWholeness.gameObject.SetActive(true);
            rivalPosition.text = position;
            rivalQuantity.text = quantity;
        } else {
            rivalIZ.gameObject.SetActive(false);
            cargoGRUZ.gameObject.SetActive(false);
            cargoWholeness.gameObject.SetActive(false);
            rivalPosition.text = position;
            rivalQuantity.text = quantity;
        }
	}

	public void cargoMessage (cargo input) {
		cargo = input;
	}

	public void cargoMessage (bool input) {
		if (input == false) {
			cargo = null;
		}
	}

    /// <summary>
    /// Cycles from fragment to full to none and back to fragment; the Tab key in Update calls it.
    /// </summary>
    public void switchMiniMap() {
        if (minimapFragmentObject.active == true) {
            minimapFragmentObject.SetActive(false);
            minimapFullObject.SetActive(true);
        } else if (minimapFullObject.active == true) {
            minimapFragmentObject.SetActive(false);
            minimapFullObject.SetActive(false);
        } else {
            minimapFragmentObject.SetActive(true);
            minimapFullObject.SetActive(false);
        }
    }

    /// <summary>
    /// false only hides the start menu and leaves timeScale alone; true pauses the game and enables
    /// Load only when savedOnce exists.
    /// </summary>
    public void showStartMenu(bool input = true) {
        if (input) {
            startMenu.SetActive(true);
            Time.timeScale = 0;
            pauseMenu.SetActive(false);
            if (PlayerPrefs.HasKey("savedOnce")) {
                startMenuLoadButton.interactable = true;
            } else {
                startMenuLoadButton.interactable = false;
            }
        } else {
            startMenu.SetActive(false);
        }
    }

    /// <summary>
    /// Hiding the pause menu with false does not resume time; hideAllMenus does that.
    /// </summary>
    public void showPauseMenu(bool input = true) {
        if (input) {
            Time.timeScale = 0;
            pauseMenu.SetActive(true);
            if (PlayerPrefs.HasKey("savedOnce")) {
                pauseMenuLoadButton.interactable = true;
            } else {
                pauseMenuLoadButton.interactable = false;
            }
        } else {
            pauseMenu.SetActive(false);
        }
    }

    /// <summary>
    /// Sets both suppress flags so that exit quits without offering a save and restart reloads
    /// without confirming.
    /// </summary>
    public void showFailMenu(string message) {
        doNotOfferSaving = true;
        doNotDemandRestartConfirm = true;
        Time.timeScale = 0;
        failMenu.SetActive(true);
        failMenuText.text = message;
        if (PlayerPrefs.HasKey("savedOnce")) {
            failMenuLoadButton.interactable = true;
        } else {
            failMenuLoadButton.interactable = false;
        }
    }

    /// <summary>
    /// Copies the live values into the widgets, so closing without apply leaves the game untouched.
    /// </summary>
    public void showSettingsMenu() {
        startMenu.SetActive(false);
        settingsMenu.SetActive(true);
        uiScroller scroll = settingsMenu.GetComponentsInChildren<uiScroller>()[0];
        settingsMusic.setValue(main.music);
        settingsAccel.setValue(main.playerCar.GetComponent<manualDrive>().phoneAccelInput);
        settingsCameraRange.value = main.playerInnerCamera.farClipPlane;
        settingsCameraRange.setup();
        settingsCompensationalSteering.value = main.playerCar.GetComponent<carScript>().compensationalSteering;
        settingsCompensationalSteering.setup();
        settingsSteeringInc.value = main.playerCar.GetComponent<carScript>().steeringInc;
        settingsSteeringInc.setup();
        settingsSteeringDec.value = main.playerCar.GetComponent<carScript>().steeringDec;
        settingsSteeringDec.setup();
    }

    /// <summary>
    /// With apply true, the widget values go to music, input, both cameras and steering, and
    /// saveSettings then persists them; otherwise they are discarded.
    /// </summary>
    public void hideSettingsMenu(bool apply = false) {
        if (apply) {
            main.music = settingsMusic.getValue();
            if (main.music == false) {
                musicPlayer.stop();
            } else {
                // begin is called only when nothing is playing.
                if (!musicPlayer.ifPlaying()){
                    musicPlayer.begin();
                }
            }
            main.playerCar.GetComponent<manualDrive>().phoneAccelInput = settingsAccel.getValue();
            main.playerInnerCamera.farClipPlane = settingsCameraRange.value;
            main.playerOuterCamera.farClipPlane = settingsCameraRange.value;
            main.playerCar.GetComponent<carScript>().compensationalSteering = settingsCompensationalSteering.value;
            main.playerCar.GetComponent<carScript>().steeringInc = settingsSteeringInc.value;
            main.playerCar.GetComponent<carScript>().steeringDec = settingsSteeringDec.value;
            saveAndLoad.saveSettings();
        }
        // While saving is not yet offered, which is before lateStart or after a fail, control
        // returns to the start menu; otherwise all menus close and time resumes.
        if (doNotOfferSaving == true) {
            startMenu.SetActive(true);
        } else {
            hideAllMenus();
        }
        settingsMenu.SetActive(false);
    }

    /// <summary>
    /// Resets only the widgets to defaults; the game changes only if hideSettingsMenu is then
    /// called with apply true.
    /// </summary>
    public void revertSettingsMenu() {
        settingsMusic.setValue(true);
        settingsAccel.setValue(false);
        settingsCameraRange.value = 20;
        settingsCameraRange.setup();
        settingsCompensationalSteering.value = 0.5f;
        settingsCompensationalSteering.setup();
        settingsSteeringInc.value = 150;
        settingsSteeringInc.setup();
        settingsSteeringDec.value = 500;
        settingsSteeringDec.setup();
    }

    public void showDialogueMenu(string message) {
        Time.timeScale = 0;
        dialogueMenu.SetActive(true);
        dialogueMenuText.text = message;
    }

    public void onDialogueYes() {
        dialogueYesAction();
    }
  
    public void onDialogueNo() {
        dialogueNoAction();
    }

    /// <summary>
    /// Asks whether to save only when saving is offered; otherwise it quits directly.
    /// </summary>
    public void exitGame() {
        if (doNotOfferSaving == false) {
            dialogueYesAction = goonExitGameAndSave;
            dialogueNoAction = goonExitGameWithoutSave;
            showDialogueMenu("Сохранить игру перед выходом?");
        } else {
            goonExitGameWithoutSave();
        }
        
    }

    void goonExitGameWithoutSave() {
        Application.Quit();
    }

    void goonExitGameAndSave() {
        saveAndLoad.saveGame();
        Application.Quit();
    }

    void goonSaveGame () {
        saveAndLoad.saveGame();
        hideAllMenus();
        showTopMes("Игра сохранена");
    }

    /// <summary>
    /// Reloads scene 0, and the cleared static flag makes the new UI skip the start menu.
    /// </summary>
    void goonRestartGame() {
        showMenuAtStart = false;
        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Also serves as the No action of several dialogues, and it resumes time by setting timeScale
    /// to 1.
    /// </summary>
    public void hideAllMenus() {
        pauseMenu.SetActive(false);
        startMenu.SetActive(false);
        failMenu.SetActive(false);
        dialogueMenu.SetActive(false);
        settingsMenu.SetActive(false);
        Time.timeScale = 1;
    }
    
    /// <summary>
    /// Confirms first unless doNotDemandRestartConfirm is set, as it is during start-up and after a
    /// fail.
    /// </summary>
    public void restartGame(){
        if (doNotDemandRestartConfirm == false) {
            dialogueYesAction = goonRestartGame;
            dialogueNoAction = hideAllMenus;
            showDialogueMenu("Перезапустить игру?");
        } else {
            goonRestartGame();
        }
    }

    public void saveGame() {
        dialogueYesAction = goonSaveGame;
        dialogueNoAction = hideAllMenus;
        showDialogueMenu("Сохранить игру?");
    }

    /// <summary>
    /// Loads without confirmation, then closes the menus and resumes time.
    /// </summary>
    public void loadGame() {
        saveAndLoad.loadGame();
        hideAllMenus();
        showTopMes("Игра загружена");
    }

    public void call911() {
        dialogueYesAction = goonCall911;
        dialogueNoAction = hideAllMenus;
        showDialogueMenu("Мы поставим вас на дорогу, дольем немного топлива и сделаем несложный ремонт за $" + player.call911Charge);
    }

    /// <summary>
    /// When player.call911 returns false the fail menu opens, which pauses the game again.
    /// </summary>
    void goonCall911() {
        if (player.call911() == true) {
            hideAllMenus();
        } else {
            showFailMenu("У вас не осталось денег");
        }
    }
}
