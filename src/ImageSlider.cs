/*
 * Shows a download count as a fill amount and a "done/total" label.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 下载进度条
/// </summary>
public class ImageSlider : MonoBehaviour
{
    public Image Fill;
    public Text Label;

    public void SetValue(int Value, int MaxValue)
    {
        // A zero maximum gives an empty bar instead of a division by zero; 2 of 4 gives 0.5 and
        // the label "2/4".
        Fill.fillAmount = MaxValue > 0 ? (float)Value / MaxValue : 0;
        Label.text = Value + "/" + MaxValue;
    }
}
