/*
 * Forwards a button click to ButtonOnClick subscribers, passing the clicked Button; with no
 * subscribers it does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonClick : MonoBehaviour {

    public delegate void ButtonClickEventHandler(Button Btn);
    public event ButtonClickEventHandler ButtonOnClick;

    public void Button_Click(UnityEngine.UI.Button Btn)
    {
        if (ButtonOnClick != null)
        {
            ButtonOnClick(Btn);
        }
    }
}
