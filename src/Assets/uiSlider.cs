/*
 * Links a slider handle's horizontal position on a scroll line to a value between minValue and
 * maxValue. The text shows that value rounded to figuresAfterPoint decimals. setup, run from
 * Start, derives the handle's travel limits, places the handle and writes the text.
 * onSilderPressed clamps the mouse x into those limits and converts it back to value.
 */
using UnityEngine;
using UnityEngine.UI;

public class uiSlider : MonoBehaviour
{
    public GameObject slider;
    public GameObject scrollLine;
    public Text text;
    public float sliderMinX;
    public float sliderMaxX;
    public float minValue;
    public float maxValue;
    public float value; //без вызова onSilderPressed изменится только визуально
    public float figuresAfterPoint;
    Vector3 now;
    // Start is called before the first frame update
    void Start()
    {
        setup();
    }
    public void setup()
    {
        // The limits keep the whole handle on the line: a line centred at 0 and 200 wide with a
        // 20-wide handle gives -90 to 90.
        sliderMinX = scrollLine.transform.localPosition.x - scrollLine.GetComponent<RectTransform>().sizeDelta.x / 2 + slider.GetComponent<RectTransform>().sizeDelta.x / 2;
        sliderMaxX = scrollLine.transform.localPosition.x + scrollLine.GetComponent<RectTransform>().sizeDelta.x / 2 - slider.GetComponent<RectTransform>().sizeDelta.x / 2;
        Vector3 e = slider.transform.position;
        e.x = transform.position.x + valueToMap();
        slider.transform.position = e;
        // Rounds to figuresAfterPoint decimals, e.g. 3.14159 with 2 gives Round(314.159)/100 =
        // 3.14.
        text.text = (Mathf.Round(value * Mathf.Pow(10f, figuresAfterPoint)) / Mathf.Pow(10, figuresAfterPoint)).ToString();
    }

    // Update is called once per frame
    public void Update()
    {
        text.text = (Mathf.Round(value * Mathf.Pow(10f, figuresAfterPoint)) / Mathf.Pow(10, figuresAfterPoint)).ToString();
    }
    public void onSilderPressed()
    {
        now.x = Mathf.Min(Mathf.Max(sliderMinX ,Input.mousePosition.x - transform.position.x), sliderMaxX);
        now.y = slider.transform.localPosition.y;
        now.z = slider.transform.localPosition.z;
        // now.x must be set first, since mapToValue reads it.
        value = mapToValue();
        slider.transform.localPosition = now;
        Debug.Log(value);
    }
    float mapToValue()
    {
        // With limits -90..90 and values 0..10, now.x 0 gives 90/180*10 + 0 = 5.
        return (now.x - sliderMinX)/(sliderMaxX - sliderMinX)*(maxValue - minValue) + minValue;
    }
    float valueToMap()
    {
        return (value - minValue) / (maxValue - minValue) * (sliderMaxX - sliderMinX) + sliderMinX;
    }
}
