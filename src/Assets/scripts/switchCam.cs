/*
 * Switches between an inner and an outer driver camera by activating one rig parent and
 * deactivating the other. Start applies the choice from the inspector, and the V key or
 * switchCamera toggles it.
 */
using UnityEngine;

public class switchCam : MonoBehaviour
{

    public enum driverCameraTypes {Inner, Outer };
    public driverCameraTypes driverCamera;
    public GameObject outerCameraParent;
    public GameObject innerCameraParent;

    void Start()
    {
        switch (driverCamera)
        {
            case driverCameraTypes.Outer: innerCameraParent.SetActive(false); outerCameraParent.SetActive(true); break;
            case driverCameraTypes.Inner: innerCameraParent.SetActive(true); outerCameraParent.SetActive(false); break;
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.V))
        { switchCamera(); }
    }

    public void switchCamera()
    {
        switch (driverCamera)
        {
            // Each toggle updates driverCamera and both parents together, keeping them in step.
            case driverCameraTypes.Inner: driverCamera = driverCameraTypes.Outer; innerCameraParent.SetActive(false); outerCameraParent.SetActive(true); break;
            case driverCameraTypes.Outer: driverCamera = driverCameraTypes.Inner; innerCameraParent.SetActive(true); outerCameraParent.SetActive(false); break;
        }
    }

}
