/*
 * Orbit camera rig that follows body. The root copies body's position each frame and eases its
 * rotation toward body's. A drag between Begin and End yaws secondParent and pitches thirdParent,
 * and both ease back to rest after release.
 */
using UnityEngine;

public class outerCameraRotation : MonoBehaviour {
    [SerializeField] GameObject body;
    [SerializeField] float easeSpeed = 0.05f;

    public GameObject secondParent;
    public GameObject thirdParent;

    Quaternion q;

    bool isPanning;

    Vector2 start;
    Vector2 now;

    public float xSpeed = 0.5f;
    public float ySpeed = 0.5f;

    public float yMin = -10f;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        transform.position = body.transform.position;
        if (isPanning)
        {
            now = (Vector2)Input.mousePosition - start;

            // Yaw is not clamped. The scaled drag is read as radians, so at xSpeed 0.5 a 10-pixel
            // drag turns 5 radians, about 286 degrees.
            q = Quaternion.Euler(0, now.x * xSpeed * Mathf.Rad2Deg, 0);
            secondParent.transform.localRotation = q;

            // Pitch has only a lower limit, yMin degrees. The upward drag is negated, so dragging
            // the mouse up tilts toward that limit.
            q = Quaternion.Euler(Mathf.Max(now.y * -ySpeed, yMin * Mathf.Deg2Rad) * Mathf.Rad2Deg, 0, 0);
            thirdParent.transform.localRotation = q;
        }
        else
        {
            q = secondParent.transform.localRotation;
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
        q = transform.rotation;
        // Each component moves easeSpeed of the way toward body's rotation per frame: at 0.05, a
        // gap of 0.4 closes by 0.02.
        q.x = q.x - (q.x - body.transform.rotation.x) * easeSpeed;
        q.y = q.y - (q.y - body.transform.rotation.y) * easeSpeed;
        q.z = q.z - (q.z - body.transform.rotation.z) * easeSpeed;
        q.w = q.w - (q.w - body.transform.rotation.w) * easeSpeed;
        transform.rotation = q;
    }

    public void Begin()
    {
        isPanning = true;
        start = Input.mousePosition;
    }

    public void End()
    {
        isPanning = false;
    }
}
