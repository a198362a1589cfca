/*
 * Asks for an image code before the server will send an SMS code. The two Show overloads target
 * either a country code with a phone number or a user name, and both go through Creat, which
 * stores the callback and loads the first image. RefreshCode gives each image a fresh GUID id, and
 * OK sends that id with the typed code. A reply of "1*ID" closes the view and passes ID to the
 * callback. Other replies show a message and load a new image, while a network error keeps the
 * current one.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 图片验证码：输入正确后请服务器发送短信验证码，返回验证码Id
/// </summary>
public class ImageCodeView : MonoBehaviour
{
    public RawImage CodeImage;
    public InputField CodeInputField;

    private string CodeId = string.Empty;
    private string CoutryCode = string.Empty;
    private string PhoneNumber = string.Empty;
    private string UserName = string.Empty;
    private UnityAction<string> CallBack;

    #region 显示
    public static void Show(string coutryCode, string phoneNumber, UnityAction<string> _CallBack)
    {
        ImageCodeView View = Creat(_CallBack);
        // These are set after Creat has already requested the image, which is fine because that
        // request only uses the id.
        View.CoutryCode = coutryCode;
        View.PhoneNumber = phoneNumber;
    }

    public static void Show(string userName, UnityAction<string> _CallBack)
    {
        Creat(_CallBack).UserName = userName;
    }

    static ImageCodeView Creat(UnityAction<string> _CallBack)
    {
        GameObject Obj = Instantiate(Resources.Load("ImageCodeView")) as GameObject;
        Obj.name = "ImageCodeView";
        ImageCodeView View = Obj.GetComponent<ImageCodeView>();
        View.CallBack = _CallBack;
        View.RefreshCode();
        return View;
    }
    #endregion

    #region 图片验证码
    public void RefreshCode()
    {
        // "N" formats the GUID as 32 hex digits without hyphens.
        CodeId = Guid.NewGuid().ToString("N");
        CodeInputField.text = string.Empty;
        // Clearing the input keeps an answer typed for the old image from being sent with the new
        // id.
        StartCoroutine(IGetCodeImage(CodeId));
    }

    IEnumerator IGetCodeImage(string Id)
    {
        WWWForm Form = new WWWForm();
        Form.AddField("a", "imagecode");
        Form.AddField("codeid", Id);
        WWW NetworkObject = new WWW(GlobeClass.NetworkApi, Form);
        yield return NetworkObject;
        // A reply is used only if its id is still current, so an older image arriving late after a
        // second refresh is dropped.
        if (Id == CodeId && string.IsNullOrEmpty(NetworkObject.error))
        {
            CodeImage.texture = NetworkObject.texture;
        }
    }
    #endregion

    #region 按钮
    public void Ok_Click()
    {
        if (CodeInputField.text == string.Empty)
        {
            UguiMessageBox.Show("提示", "请输入图片验证码");
            return;
        }
        WWWForm Form = new WWWForm();
        Form.AddField("a", "sendsms");
        Form.AddField("codeid", CodeId);
        Form.AddField("imagecode", CodeInputField.text);
        // A non-empty UserName selects the name form; the phone overload leaves it empty.
        if (UserName != string.Empty)
        {
            Form.AddField("name", UserName);
        }
        else
        {
            Form.AddField("coutrycode", CoutryCode);
            Form.AddField("tel", PhoneNumber);
        }
        UguiWaitingBox.Show("发送验证码...", new WWW(GlobeClass.NetworkApi, Form), (WWWResult) =>
        {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                string[] Result = WWWResult.text.Split('*');
                if (Result[0] == "1")
                {
                    // The view is destroyed before the callback runs, so the callback can open a
                    // new view without meeting this one.
                    Destroy(gameObject);
                    CallBack(Result[1]);
                    return;
                }
                // A "-1" reply carries the server's own message in its second part; any other code
                // shows a general failure.
                UguiMessageBox.Show("提示", Result[0] == "-1" ? Result[1] : "发送失败，请重试");
                // A rejected attempt gets a new image and id, so the same answer can't be sent
                // twice.
                RefreshCode();
            }
            else
            {
                UguiMessageBox.Show("提示", "网络错误，请重试");
            }
        });
    }

    public void Canel_Click()
    {
        Destroy(gameObject);
    }
    #endregion
}
