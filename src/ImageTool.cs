/*
 * Turns textures, image bytes and image files into sprites, and resamples textures to a given
 * size. Every sprite covers the whole texture with its pivot at the centre, and the loaders return
 * null instead of throwing when there is nothing to decode.
 */
using System.IO;
using UnityEngine;

public static class ImageTool
{
    #region 图片转精灵
    public static Sprite CreatSprite(Texture2D tex)
    {
        return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
    }

    public static Sprite CreatSprite(byte[] bytes, TextureFormat format)
    {
        Texture2D tex = new Texture2D(1, 1, format, false);
        // Null bytes or bytes LoadImage can't decode give null; a successful LoadImage resizes the
        // 1×1 texture to the image.
        return bytes != null && tex.LoadImage(bytes) ? CreatSprite(tex) : null;
    }
    #endregion

    #region 按路径加载
    /// <summary>
    /// 读取图片文件，文件不存在或无法解码时返回null
    /// </summary>
    public static Texture2D LoadTexture2DByPath(string path, bool readable)
    {
        if (!File.Exists(path)) return null;
        Texture2D tex = new Texture2D(1, 1, TextureFormat.RGBA32, false);
        // The second LoadImage argument marks the texture non-readable when readable is false,
        // which frees its CPU copy; LoadSpritByPath uses that form.
        return tex.LoadImage(File.ReadAllBytes(path), !readable) ? tex : null;
    }

    public static Sprite LoadSpritByPath(string path)
    {
        Texture2D tex = LoadTexture2DByPath(path, false);
        return tex == null ? null : CreatSprite(tex);
    }
    #endregion

    #region 缩放
    public static Sprite LoadSpritSelfZoomByPath(Texture2D tex, int width, int height)
    {
        // The short form stretches to the exact size with bilinear sampling and no mipmaps.
        return LoadSpritSelfZoomByPath(tex, width, height, false, true, false);
    }

    /// <summary>
    /// 缩放到width*height；keepRatio保持比例放入其中，smooth双线性取样，mipmap生成多级纹理
    /// </summary>
    public static Sprite LoadSpritSelfZoomByPath(Texture2D tex, int width, int height, bool keepRatio, bool smooth, bool mipmap)
    {
        if (keepRatio)
        {
            // The scale that fits both sides is chosen: 400×200 into 100×100 gives s = 0.25 and a
            // 100×50 result. Max(1, …) keeps a very thin image from reaching zero.
            float s = Mathf.Min(width / (float)tex.width, height / (float)tex.height);
            width = Mathf.Max(1, Mathf.RoundToInt(tex.width * s));
            height = Mathf.Max(1, Mathf.RoundToInt(tex.height * s));
        }
        Texture2D t = new Texture2D(width, height, TextureFormat.RGBA32, mipmap);
        Color[] colors = new Color[width * height];
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                // Each target pixel samples the source at its centre. Shrinking 400 wide to 100, x
                // = 0 gives u = 0.005, which reads source column 2 without smoothing. GetPixel and
                // GetPixelBilinear need a readable source texture.
                float u = (x + 0.5f) / width, v = (y + 0.5f) / height;
                colors[y * width + x] = smooth ? tex.GetPixelBilinear(u, v) : tex.GetPixel((int)(u * tex.width), (int)(v * tex.height));
            }
        }
        t.SetPixels(colors);
        // Apply(mipmap) also rebuilds the smaller levels when the texture was created with
        // mipmaps.
        t.Apply(mipmap);
        return CreatSprite(t);
    }
    #endregion
}
