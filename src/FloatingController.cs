/*
 * Keeps one floating button alive across scene loads. It is created from its prefab on first Show,
 * shown and hidden by the static methods, and on click it asks MenuController to select PeiDeng.
 */
using UnityEngine;

/// <summary>
/// 悬浮按钮：跨场景保留，点击进入配灯场景选择
/// </summary>
public class FloatingController : MonoBehaviour
{
    private static GameObject Floating;

    public static void Show()
    {
        // Unity's null check also catches a destroyed object, so the button is recreated then.
        if (Floating == null)
        {
            Floating = Instantiate(Resources.Load("FloatingController")) as GameObject;
            Floating.name = "FloatingController";
            DontDestroyOnLoad(Floating);
        }
        Floating.SetActive(true);
    }

    public static void Hide()
    {
        if (Floating != null)
        {
            Floating.SetActive(false);
        }
    }

    public void Floating_Click()
    {
        MenuController.Init.SelectPeiDeng();
    }
}
