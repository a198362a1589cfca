/*
 * Creates a message box from the UguiMessageBox prefab with a title, a message and either Ok or Ok
 * and Cancel, after closing any waiting box. A button click destroys the box and reports which
 * button was pressed.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public enum UguiMessageButtonStyle { Ok, OkAndCanel }

public enum UguiMessageButton { Ok, Canel }

public class UguiMessageBox : MonoBehaviour
{
    public Text Title;
    public Text Message;
    public GameObject CanelBtn;

    private UnityAction<UguiMessageButton> CallBack;

    /// <summary>
    /// True while any active UguiMessageBox exists in the loaded scenes.
    /// </summary>
    public static bool IsShow { get { return FindObjectOfType<UguiMessageBox>() != null; } }

    #region 显示
    public static void Show(String title, String message)
    {
        Show(title, message, UguiMessageButtonStyle.Ok, null);
    }

    public static void Show(String title, String message, UguiMessageButtonStyle style)
    {
        Show(title, message, style, null);
    }

    public static void Show(String title, String message, UguiMessageButtonStyle style, UnityAction<UguiMessageButton> _CallBack)
    {
        UguiWaitingBox.Close();
        GameObject box = Instantiate(Resources.Load("UguiMessageBox")) as GameObject;
        box.name = "UguiMessageBox";
        UguiMessageBox mb = box.GetComponent<UguiMessageBox>();
        mb.Title.text = title;
        mb.Message.text = message;
        mb.CanelBtn.SetActive(style == UguiMessageButtonStyle.OkAndCanel);
        mb.CallBack = _CallBack;
    }
    #endregion

    #region 按钮
    /// <summary>
    /// Btn is cast to UguiMessageButton: 0 is Ok, 1 is Canel.
    /// </summary>
    public void Button_Click(int Btn)
    {
        Destroy(gameObject);
        if (CallBack != null)
        {
            UnityAction<UguiMessageButton> action = CallBack;
            // Cleared before the call, so a second click before the deferred Destroy takes effect
            // does not run the callback again.
            CallBack = null;
            action((UguiMessageButton)Btn);
        }
    }
    #endregion
}
