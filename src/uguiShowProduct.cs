/*
 * Opens the uguiShowProduct prefab with text and an image, either a given sprite or one downloaded
 * from a URL, and closes on Close.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 大图显示：图片和说明文字，点击关闭
/// </summary>
public class uguiShowProduct : MonoBehaviour
{
    public Image ShowImage;
    public Text ShowText;

    static uguiShowProduct Creat(string text)
    {
        GameObject Obj = Instantiate(Resources.Load("uguiShowProduct")) as GameObject;
        Obj.name = "uguiShowProduct";
        uguiShowProduct View = Obj.GetComponent<uguiShowProduct>();
        View.ShowText.text = text;
        return View;
    }

    public static void Show(string url, string text)
    {
        uguiShowProduct View = Creat(text);
        // The coroutine runs on the new instance, so destroying the box stops the download wait.
        View.StartCoroutine(View.ILoadImage(url));
    }

    public static void Show(Sprite sprite, string text)
    {
        Creat(text).ShowImage.sprite = sprite;
    }

    IEnumerator ILoadImage(string url)
    {
        WWW LoadTexture = new WWW(url);
        yield return LoadTexture;
        // A failed download shows a message and closes the box; until the load ends, the image
        // stays as the prefab left it.
        if (string.IsNullOrEmpty(LoadTexture.error))
        {
            ShowImage.sprite = ImageTool.CreatSprite(LoadTexture.texture);
        }
        else
        {
            UguiMessageBox.Show("提示", "图片加载失败");
            Close();
        }
    }

    public void Close()
    {
        Destroy(gameObject);
    }
}
