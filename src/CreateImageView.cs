/*
 * Creat shows the code image and title in a view, then a coroutine builds a new texture: a white
 * canvas with a border on all sides and an extra band at the bottom, with the code pasted above
 * that band. The view is destroyed before the texture is handed to the callback.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 二维码图片：二维码加白边和下方标题区合成一张图片返回
/// </summary>
public class CreateImageView : MonoBehaviour
{
    public RawImage QRImage;
    public Text Title;

    public static void Creat(Texture2D QRTexture, string title, UnityAction<Texture2D> CallBack)
    {
        GameObject Obj = Instantiate(Resources.Load("CreateImageView")) as GameObject;
        Obj.name = "CreateImageView";
        CreateImageView View = Obj.GetComponent<CreateImageView>();
        View.QRImage.texture = QRTexture;
        View.Title.text = title;
        View.StartCoroutine(View.ICreat(QRTexture, CallBack));
    }

    IEnumerator ICreat(Texture2D QR, UnityAction<Texture2D> CallBack)
    {
        // The coroutine waits for the end of the frame so the view has been drawn once before it
        // is torn down.
        yield return new WaitForEndOfFrame();
        // Both margins scale with the code width: a 256×256 code gives a border of 32 and a band
        // of 64, for a 320×384 result.
        int w = QR.width, h = QR.height, border = w / 8, caption = w / 4;
        Texture2D Tex = new Texture2D(w + border * 2, h + border * 2 + caption, TextureFormat.RGB24, false);
        Color[] Colors = new Color[Tex.width * Tex.height];
        for (int i = 0; i < Colors.Length; i++)
        {
            Colors[i] = Color.white;
        }
        Tex.SetPixels(Colors);
        // Texture rows count from the bottom, so a y offset of border + caption leaves the band
        // and one border under the code and only a border above it.
        Tex.SetPixels(border, border + caption, w, h, QR.GetPixels());
        Tex.Apply();
        Destroy(gameObject);
        CallBack(Tex);
    }
}
