/*
 * Forwards every value change of the attached Toggle, on or off, as a ValueChange event carrying
 * that Toggle.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Toggle值改变时带上该Toggle发出事件
/// </summary>
[RequireComponent(typeof(Toggle))]
public class ToggleValueChange : MonoBehaviour
{
    public delegate void ValueChangeEventHandler(Toggle Tog);
    public event ValueChangeEventHandler ValueChange;

    void Awake()
    {
        Toggle tog = GetComponent<Toggle>();
        tog.onValueChanged.AddListener(isOn =>
        {
            // With no subscribers the change is dropped.
            if (ValueChange != null)
            {
                ValueChange(tog);
            }
        });
    }
}
