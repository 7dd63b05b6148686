using UnityEngine;

public class sky_turn : MonoBehaviour
{
    public float speed;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Spins about local z at speed degrees per second, independent of frame rate.
        transform.Rotate(new Vector3(0, 0, speed * Time.deltaTime));
    }
}
