/*
 * Shows a message from the UguiNoticeBox prefab and destroys it after ShowTime seconds.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UguiNoticeBox : MonoBehaviour
{
    public Text Message;

    public float ShowTime = 2;

    public static void Show(String message)
    {
        GameObject box = Instantiate(Resources.Load("UguiNoticeBox")) as GameObject;
        box.name = "UguiNoticeBox";
        UguiNoticeBox nb = box.GetComponent<UguiNoticeBox>();
        nb.Message.text = message;
        // ShowTime is read from the new instance, so the prefab's value, 2 by default, applies.
        nb.Invoke("Close", nb.ShowTime);
    }

    void Close()
    {
        Destroy(gameObject);
    }
}
