/*
 * Pans two nested pivots from a mouse drag made between Begin and End, with yaw on secondParent
 * and pitch on thirdParent, and eases both back to rest once the drag ends.
 */
using UnityEngine;

public class innerCameraRotation : MonoBehaviour {
    [SerializeField] float easeSpeed = 0.05f;

    public GameObject secondParent;
    public GameObject thirdParent;

    Quaternion q;

    bool isPanning;

    Vector2 start;
    Vector2 now;

    public float xSpeed = -0.001f;
    public float ySpeed = 0.001f;

    public float xMin = -10f;
    public float xMax = 10f;
    public float yMin = -6f;
    public float yMax = 7f;

    // Use this for initialization
    void Start () {
    }
	
	// Update is called once per frame
	void Update () {
		if (isPanning)
        {
            // This is the offset in pixels from where the drag began, not the movement in one
            // frame, so the angle follows the total drag.
            now = (Vector2)Input.mousePosition - start;

            // The scaled drag is treated as radians and clamped to the degree limits converted to
            // radians, then turned back to degrees. With xSpeed -0.001, a 3000-pixel drag gives
            // -3, which is clamped to -10 degrees.
            q = Quaternion.Euler(0, Mathf.Max(Mathf.Min(now.x * xSpeed, xMax * Mathf.Deg2Rad), xMin * Mathf.Deg2Rad) * Mathf.Rad2Deg, 0);
            secondParent.transform.localRotation = q;

            q = Quaternion.Euler(Mathf.Max(Mathf.Min(now.y * ySpeed, yMax * Mathf.Deg2Rad), yMin * Mathf.Deg2Rad) * Mathf.Rad2Deg, 0, 0);
            thirdParent.transform.localRotation = q;
        }
        else
        {
            q = secondParent.transform.localRotation;
            // Shrinking only x, y and z by easeSpeed each frame pulls the rotation toward
            // identity, 5% of the way per frame at the default.
            q.x = q.x * (1f - easeSpeed);
            q.y = q.y * (1f - easeSpeed);
            q.z = q.z * (1f - easeSpeed);
            secondParent.transform.localRotation = q;

            q = thirdParent.transform.localRotation;
            q.x = q.x * (1f - easeSpeed);
            q.y = q.y * (1f - easeSpeed);
            q.z = q.z * (1f - easeSpeed);
            thirdParent.transform.localRotation = q;
        }
    }

    public void Begin ()
    {
        isPanning = true;
        start = Input.mousePosition;
    }

    public void End()
    {
        isPanning = false;
    }
}
