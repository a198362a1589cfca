/*
 * Repeatedly grabs a camera frame, shows it in CameraImage and tries to decode a QR code from it.
 * On the first success it closes itself and passes the text to the callback. Canel or destroying
 * the object ends the scan, because the coroutine stops with its MonoBehaviour.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ZXing;

/// <summary>
/// 扫描二维码：读取摄像头画面，识别后返回其文字
/// </summary>
public class QRViewer : MonoBehaviour
{
    public RawImage CameraImage;
    /// <summary>
    /// Seconds to wait between decode attempts.
    /// </summary>
    public float ScanSpeed = 0.2f;
    private UnityAction<string> CallBack;

    public static void Show(UnityAction<string> _CallBack)
    {
        GameObject Obj = Instantiate(Resources.Load("QRViewer")) as GameObject;
        Obj.name = "QRViewer";
        Obj.GetComponent<QRViewer>().CallBack = _CallBack;
    }

    void Start()
    {
        StartCoroutine(IScan());
    }

    IEnumerator IScan()
    {
        BarcodeReaderGeneric Reader = new BarcodeReaderGeneric();
        while (true)
        {
            Texture2D Frame = DeviceCamera.GetFrame();
            // With no frame yet, it just waits and tries again.
            if (Frame != null)
            {
                CameraImage.texture = Frame;
                int w = Frame.width, h = Frame.height;
                Color32[] Pixels = Frame.GetPixels32();
                byte[] RGB = new byte[w * h * 3];
                // 纹理自下而上，图像自上而下
                for (int i = 0; i < Pixels.Length; i++)
                {
                    // Row i / w of the bottom-up texture goes to row h-1-i/w, three bytes per
                    // pixel; for w 4 and h 3, pixel 0 lands at byte (2*4+0)*3 = 24.
                    int j = ((h - 1 - i / w) * w + i % w) * 3;
                    RGB[j] = Pixels[i].r;
                    RGB[j + 1] = Pixels[i].g;
                    RGB[j + 2] = Pixels[i].b;
                }
                Result QRResult = Reader.Decode(RGB, w, h, RGBLuminanceSource.BitmapFormat.RGB24);
                if (QRResult != null)
                {
                    Destroy(gameObject);
                    CallBack(QRResult.Text);
                    yield break;
                }
            }
            yield return new WaitForSeconds(ScanSpeed);
        }
    }

    public void Canel()
    {
        Destroy(gameObject);
    }
}
