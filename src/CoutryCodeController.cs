/*
 * Opens the country-code picker prefab and remembers which Text to fill and whether to keep the
 * plus sign. A choice writes the chosen text there and closes the picker, and cancel closes it
 * without writing.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 国家码选择，选中后写入"国家 国家码"
/// </summary>
public class CoutryCodeController : MonoBehaviour
{
    private Text CoutryCodeText;
    private bool IsPlus;

    public static void OpenCoutryCode(Text _CoutryCodeText, bool _IsPlus)
    {
        GameObject Obj = Instantiate(Resources.Load("CoutryCodeController")) as GameObject;
        Obj.name = "CoutryCodeController";
        CoutryCodeController Controller = Obj.GetComponent<CoutryCodeController>();
        Controller.CoutryCodeText = _CoutryCodeText;
        Controller.IsPlus = _IsPlus;
    }

    public void SelectCoutry(Text Coutry)
    {
        // When IsPlus is false, every "+" in the chosen text is removed before it is written.
        CoutryCodeText.text = IsPlus ? Coutry.text : Coutry.text.Replace("+", string.Empty);
        Destroy(gameObject);
    }

    public void Canel_Click()
    {
        Destroy(gameObject);
    }
}
