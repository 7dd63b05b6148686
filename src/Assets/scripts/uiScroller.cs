/*
 * Scrolls a panel vertically between minY and maxY. It starts at maxY and slides down at
 * initialSpeed in unscaled time, so it also moves while the game is paused, until the first drag.
 * Begin and End bracket a drag that follows the mouse's vertical offset, clamped to that range.
 */
using UnityEngine;

public class uiScroller : MonoBehaviour {
    bool isPanning;
    Vector2 start,now,posStart,posNow;
    bool oncePanned;
    public float initialSpeed;
    public float minY, maxY;
    public void Start()
    {
        oncePanned = false;
        gameObject.transform.localPosition = new Vector2(gameObject.transform.localPosition.x, maxY);
    }

    void Update()
    {
        if (!oncePanned)
        {
            if (transform.localPosition.y > minY)
            {
                transform.Translate(new Vector2(0, - initialSpeed * Time.unscaledDeltaTime));
            }
        }
        if (isPanning)
        {
            now = (Vector2)Input.mousePosition - start;
            transform.localPosition = new Vector2(posStart.x,Mathf.Max(minY, Mathf.Min(maxY,new Vector2(0, now.y + posStart.y).y)));
        }
    }

    public void Begin()
    {
        oncePanned = true;
        isPanning = true;
        start = Input.mousePosition;
        posStart = new Vector2(transform.localPosition.x, transform.localPosition.y);
    }
    public void End()
    {
        isPanning = false;
    }
}
