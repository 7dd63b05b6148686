using UnityEngine;
using UnityEngine.UI;

public class uiSwitch : MonoBehaviour
{
    public Button onButton;
    public Button offButton;
    bool value;
    // Start is called before the first frame update
    void Start()
    {
        setValue(value);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public bool getValue()
    {
        return value;
    }
    /// <summary>
    /// Only the button that would change the state stays clickable; true disables onButton.
    /// </summary>
    public void setValue(bool input)
    {
        value = input;
        onButton.interactable = !input;
        offButton.interactable = input;
    }
}
