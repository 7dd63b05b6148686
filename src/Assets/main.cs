/*
 * Holds the scene's shared references, which other components fetch from the GAME object; it also
 * opens the pause menu on Escape and pauses or resumes by setting Time.timeScale to 0 or 1.
 */
using UnityEngine;

public class main : MonoBehaviour
{
    public GameObject environmentObject;
    public GameObject participantsObject;
    public GameObject playerObject;
    public GameObject playerCar;
    public GameObject trafficObject;
    public GameObject pathsObject;
    public GameObject citiesObject;
    public GameObject UIObject;
    public GameObject repairsObject;
    public GameObject gasStationsObject;
    public Camera playerInnerCamera;
    public Camera playerOuterCamera;
    
    public musicPlayer musicPlayer;
    public string versionName = string.Empty;
    public string versionShortName = string.Empty;
    public bool music = true;
    void Awake()
    {
        // The traffic container is hidden in Awake, before any Start runs.
        trafficObject.SetActive(false);
    }
    private void Start()
    {
        
    }
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            GameObject.Find("UI").GetComponent<UI>().showPauseMenu(true);
        }
    }
    /// <summary>
    /// Passing true, or nothing, freezes all time-scaled updates.
    /// </summary>
    public void pause(bool input = true)
    {
        if (input)
            Time.timeScale = 0;
        else Time.timeScale = 1;
    }
}
