/*
 * Controls scene ambient light from a slider, turning each value into an equal grey
 * RenderSettings.ambientSkyColor and storing it in the static Intensity. Going above 0.95 switches
 * off every product light in ModePanel that was on and remembers them. Returning to 0.95 or below
 * turns exactly those back on, so lights the user had already switched off stay off. A percentage
 * label is shown only while the slider is dragged.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class AmbientController : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    //光效滑动条的元素
    public GameObject AmbientShow;
    //场景放置产品的panel
    public Transform ModePanel;
    public Slider AmbientSlider;
    public static AmbientController Init;
    //记录环境模式调整前，关闭灯光的灯光，这些灯光在调整后不会开启。
    List<ModeBase> CloseLights = new List<ModeBase>();

    /// <summary>
    /// True while lights are held off for high ambient, so each switch-off and each restore runs
    /// once per crossing of 0.95.
    /// </summary>
    private bool IsClose = false;
    void Awake()
    {
        // Only the first instance registers as Init; later ones are not stored in the static.
        if (Init == null)
        {
            Init = this;
        }
    }

    //第一次按下的时候显示当前环境亮度的数字
    public void OnBeginDrag(PointerEventData eventData)
    {
        AmbientShow.SetActive(true);
    }

    public void OnDrag(PointerEventData eventData)
    {

    }

    //停止滑动的时候关游环境亮度的数字。
    public void OnEndDrag(PointerEventData eventData)
    {
        AmbientShow.SetActive(false);
    }

    public static float Intensity = 0.9f;

    public void SetAmbientIntensity(float intensity, bool UpdateUI)
    {

        if (UpdateUI)
        {
            AmbientSlider.value = intensity;
        }

        if (intensity >0.95f)
        {
            if (!IsClose)
            {
                // Every child of ModePanel must carry a ModeBase, since the result is used without
                // a null check.
                for (int i = 0; i < ModePanel.childCount; i++)
                {
                    ModeBase mb = ModePanel.GetChild(i).GetComponent<ModeBase>();

                    if (mb.IsOpenLight)
                    {
                        CloseLights.Add(mb);
                        mb.IsOpenLight = false;
                        mb.SetOpenLight();
                    }
                }
                IsClose = true;
            }
        }
        else
        {
            if (IsClose)
            {
                for (int i = 0; i < CloseLights.Count; i++)
                {
                    ModeBase mb = CloseLights[i];
                    mb.IsOpenLight = true;
                    mb.SetOpenLight();
                }
                CloseLights.Clear();
                IsClose = false;
            }
        }
        RenderSettings.ambientSkyColor = new Color(intensity, intensity, intensity, 1);//变亮

        Intensity = intensity;
    }
    // 滑动条滑动便显示的数字
    public void Slider_ValueChange(Slider Sld)
    {
        SetAmbientIntensity(Sld.value, false);
        // Label shows the value as a whole percentage, e.g. 0.9 shows "90%".
        AmbientShow.transform.FindChild("Text").GetComponent<Text>().text = (Sld.value * 100).ToString("0") + "%";
    }
}
