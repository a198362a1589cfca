// Stands in for the device camera (WebCamTexture): its frame is the picture file named by FramePath.
using System.IO;
using UnityEngine;

public static class DeviceCamera
{
    public static string FramePath;

    /// <summary>The current frame, or null when no picture file is set.</summary>
    public static Texture2D GetFrame()
    {
        if (string.IsNullOrEmpty(FramePath) || !File.Exists(FramePath)) return null;
        Texture2D tex = new Texture2D(1, 1, TextureFormat.RGBA32, false);
        return tex.LoadImage(File.ReadAllBytes(FramePath), false) ? tex : null;
    }
}
