/*
 * Renders text as a QR code into a new RGBA32 texture without mipmaps, black modules on white.
 */
using System.Collections.Generic;
using UnityEngine;
using ZXing;
using ZXing.QrCode;

public static class QRTool
{
    /// <summary>
    /// 生成二维码，margin为是否留白边
    /// </summary>
    public static Texture2D CreatQRTextureForString(string text, bool margin)
    {
        // True gives a 4-module quiet zone, false none.
        return CreatQRTextureForString(text, margin ? 4 : 0);
    }

    /// <summary>
    /// 生成256*256二维码，margin为白边宽度（模块数）
    /// </summary>
    public static Texture2D CreatQRTextureForString(string text, int margin)
    {
        var hints = new Dictionary<EncodeHintType, object> { { EncodeHintType.MARGIN, margin }, { EncodeHintType.CHARACTER_SET, "UTF-8" } };
        ZXing.Common.BitMatrix matrix = new QRCodeWriter().encode(text, BarcodeFormat.QR_CODE, 256, 256, hints);
        // The size comes from the matrix rather than from the requested 256.
        int w = matrix.Width, h = matrix.Height;
        Color32[] pixels = new Color32[w * h];
        for (int y = 0; y < h; y++)
        {
            for (int x = 0; x < w; x++)
            {
                // Texture rows start at the bottom and matrix rows at the top, so texture row y
                // reads matrix row h-1-y; with h 256, row 0 takes matrix row 255.
                byte c = matrix[x, h - 1 - y] ? (byte)0 : (byte)255;
                pixels[y * w + x] = new Color32(c, c, c, 255);
            }
        }
        Texture2D tex = new Texture2D(w, h, TextureFormat.RGBA32, false);
        tex.SetPixels32(pixels);
        tex.Apply();
        return tex;
    }
}
