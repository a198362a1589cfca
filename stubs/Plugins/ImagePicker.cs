// Stand-in for the ElicitIce ImagePicker plug-in (the device's photo album and camera, and saving into the album).
using System;
using System.IO;
using UnityEngine;

namespace ElicitIce
{
    public class ImagePickerData
    {
        public string loadImage, fileName;
        public bool bestFit, showCamera, useDefault, removeReceived;
        public int maxWidth, maxHeight;
    }

    public class ImagePicker : MonoBehaviour
    {
        // Set by the host or a test: the picture file the user picks (or shoots); null means the user cancels.
        public static string PickedPicture;

        Action<string> pending;
        string result;

        public string GetSavePath() => Application.persistentDataPath + "/Gallery";
        public string GetExternalDir() => Application.persistentDataPath + "/External";

        public bool SaveImage(byte[] bytes, string name)
        {
            try
            {
                Directory.CreateDirectory(GetSavePath());
                File.WriteAllBytes(GetSavePath() + "/" + name + ".jpg", bytes);
                return true;
            }
            catch (Exception) { return false; }
        }

        public bool SaveImage(string path, string name)
        {
            try { return File.Exists(path) && SaveImage(File.ReadAllBytes(path), name); }
            catch (Exception) { return false; }
        }

        // The answer comes a frame later, as the device's does; a camera shot lands in GetExternalDir().
        public void StartImagePicker(ImagePickerData data, GameObject receiver, Action<string> callback)
        {
            result = PickedPicture;
            if (data.showCamera && File.Exists(result))
            {
                Directory.CreateDirectory(GetExternalDir());
                string shot = GetExternalDir() + "/" + Path.GetFileName(result);
                File.Copy(result, shot, true);
                result = shot;
            }
            pending = callback;
        }

        void Update()
        {
            if (pending == null) return;
            var c = pending;
            pending = null;
            c(result);
        }
    }
}
