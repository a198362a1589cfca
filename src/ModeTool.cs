/*
 * Builds a lamp model object from bluec, bluecs or png data, given either as a file path or as
 * bytes already loaded. Both overloads instantiate the LightMode prefab under the given parent and
 * decode the data with PressData.DescSerialization. They then fill the ModeBase plans,
 * DefaultImage and PlanIndex, and set the Image sprite and size from the preview picture. The
 * ModeBase builds its lights later, in its own Start. Any decode failure destroys the clone and
 * preview texture and returns null, so callers must check for null.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

/// <summary>
/// 描述：根据文件路径创建物体的工具
/// </summary>
public class ModeTool : MonoBehaviour {

    /// <summary>
    /// Selects how the bytes overload parses its input. MainController chooses the value from the
    /// file extension.
    /// </summary>
    public enum ModeType
    {
        bluec,
        bluecs,
        png
    }
    /// <summary>
    /// 通过Mode文件创建光源模型
    /// </summary>
    /// <param name="GOName"></param>
    /// <param name="FilePath"></param>
    public static GameObject  CreatModeObject(string GOName, string FilePath, Vector3 localposition, Vector3 scale, Transform ParentTransform, int PlanIndex = 0)
    {
        // Only the path's extension, compared case-insensitively, selects the format. An unknown
        // extension still returns an object, with a blank 1×1 preview and no plans.
        FileInfo file = new FileInfo(FilePath);
        GameObject ObjClone = (GameObject)GameObject.Instantiate(Resources.Load("LightMode"));
        ObjClone.name = GOName;
        ObjClone.transform.SetParent(ParentTransform, false);
        ObjClone.transform.localPosition =localposition;
        ObjClone.transform.localScale = scale;
        // A 1×1 placeholder that LoadImage resizes to the real picture. It stays 1×1 when nothing
        // is loaded into it.
        Texture2D TexturePng = new Texture2D(1, 1, TextureFormat.RGBA32, false);
        byte[] DefaultImage = null;
        //判断文件是bluec还是bluecs
        if (file.Extension.ToLower() == ".bluec")
        {
            try
            {
                MySaveFile savefile = PressData.DescSerialization<MySaveFile>(File.ReadAllBytes(FilePath));
                DefaultImage = savefile.Image;
                
                //加载预览图片
                TexturePng.LoadImage(savefile.Image, true);
                List<LightPlanInformation> Plans = new List<LightPlanInformation>();
                // A bluec file carries one XML, wrapped as a single plan with no plan image, so
                // index 0 is the only plan it has.
                Plans.Add(new LightPlanInformation("默认方案", savefile.Xml, null));
                ObjClone.GetComponent<ModeBase>().ModePlans = Plans;
            }
            catch
            {
                Destroy(ObjClone);
                Destroy(TexturePng);
                UguiMessageBox.Show("提示", "文件不可用");
                return null;
            }

        }
        else if (file.Extension.ToLower() == ".bluecs")
        {
            try
            {
                MySaveFiles saveFiles = PressData.DescSerialization<MySaveFiles>(File.ReadAllBytes(FilePath));

               
                DefaultImage = saveFiles.Image;
                if (saveFiles.Plans.Count > 0)
                {
                    // The preview is the chosen plan's image when it has one, and the file's main
                    // image otherwise. PlanIndex must be within Plans.
                    if (saveFiles.Plans[PlanIndex].PlanImage.Length>0)
                    {
                        TexturePng.LoadImage(saveFiles.Plans[PlanIndex].PlanImage, true);
                    }
                    else
                    {
                    TexturePng.LoadImage(saveFiles.Image, true);
                    }
                    ObjClone.GetComponent<ModeBase>().ModePlans = saveFiles.Plans;
                }
                else
                {
                    // A bluecs file with no plans is rejected without a message, unlike a decode
                    // failure.
                    Destroy(ObjClone);
                    Destroy(TexturePng);
                    
                    return null;
                }
            }
            catch
            {
                Destroy(ObjClone);
                Destroy(TexturePng);
                UguiMessageBox.Show("提示", "文件不可用");
                return null;
            }
        }
        else if(file.Extension.ToLower()==".png")
        {
            // A png serves as both preview and off-state image, and gets no plans.
            DefaultImage=File.ReadAllBytes(FilePath);
            TexturePng.LoadImage(DefaultImage, true);
        }
        ObjClone.GetComponent<ModeBase>().DefaultImage = DefaultImage;
        ObjClone.GetComponent<ModeBase>().PlanIndex = PlanIndex;
        ObjClone.GetComponent<UnityEngine.UI.Image>().sprite = ImageTool.CreatSprite(TexturePng);
        // The object is sized at half the picture's pixel size. For example, 400×300 becomes
        // 200×150.
        ObjClone.GetComponent<RectTransform>().sizeDelta = new Vector2(TexturePng.width / 2f, TexturePng.height / 2f);
        return ObjClone;
    }

    /// <summary>
    /// 根据文件路径创建物体
    /// </summary>
    /// <param name="bytes"></param>
    /// <param name="type"></param>
    /// <param name="GOName"></param>
    /// <param name="position"></param>
    /// <param name="scale"></param>
    /// <param name="ParentTransform"></param>
    /// <param name="PlanIndex"></param>
    /// <returns></returns>
    public static GameObject CreatModeObject(byte[] bytes, ModeType type, string GOName, Vector3 position, Vector3 scale, Transform ParentTransform,int PlanIndex = 0)
    {
        // Same steps as the path overload, except that the format comes from type, the data from
        // bytes, and position is local to ParentTransform.
        GameObject ObjClone = (GameObject)GameObject.Instantiate(Resources.Load("LightMode"));
        ObjClone.name = GOName;
        ObjClone.transform.SetParent(ParentTransform, false);
        ObjClone.transform.localPosition = position;
        ObjClone.transform.localScale = scale;
        Texture2D TexturePng = new Texture2D(1, 1, TextureFormat.RGBA32, false);
        byte[] DefaultImage = null;
        if (type == ModeType.bluec)
        {
            try
            {
               MySaveFile savefile=PressData.DescSerialization<MySaveFile>(bytes);
               

                DefaultImage = savefile.Image;
                //加载预览图片
                TexturePng.LoadImage(savefile.Image, true);
                List<LightPlanInformation> Plans = new List<LightPlanInformation>();
                Plans.Add(new LightPlanInformation("默认方案", savefile.Xml, null));
                ObjClone.GetComponent<ModeBase>().ModePlans = Plans;
            }
            catch
            {
                Destroy(ObjClone);
                Destroy(TexturePng);
                UguiMessageBox.Show("提示", "文件不可用");
                return null;
            }

        }
        else if (type == ModeType.bluecs)
        {
            try
            {
               
                  MySaveFiles saveFiles=PressData.DescSerialization<MySaveFiles>(bytes);
                DefaultImage = saveFiles.Image;
                if (saveFiles.Plans.Count > 0)
                {
                    if (saveFiles.Plans[PlanIndex].PlanImage.Length > 0)
                    {
                        TexturePng.LoadImage(saveFiles.Plans[PlanIndex].PlanImage, true);
                    }
                    else
                    {
                        TexturePng.LoadImage(saveFiles.Image, true);
                    }
                    ObjClone.GetComponent<ModeBase>().ModePlans = saveFiles.Plans;
                }
                else
                {
                    Destroy(ObjClone);
                    Destroy(TexturePng);
                    return null;
                }
            }
            catch
            {
                Destroy(ObjClone);
                Destroy(TexturePng);
                UguiMessageBox.Show("提示", "文件不可用");
                return null;
            }
        }
        else if (type == ModeType.png)
        {
            DefaultImage = bytes;
            // The png bytes are kept as DefaultImage, which ModeBase later decodes again when the
            // light is switched off.
            TexturePng.LoadImage(DefaultImage, true);
        }
        ObjClone.GetComponent<ModeBase>().DefaultImage = DefaultImage;
        ObjClone.GetComponent<ModeBase>().PlanIndex = PlanIndex;
        ObjClone.GetComponent<UnityEngine.UI.Image>().sprite = ImageTool.CreatSprite(TexturePng);
        ObjClone.GetComponent<RectTransform>().sizeDelta = new Vector2(TexturePng.width / 2f, TexturePng.height / 2f);
        return ObjClone;
    }
}
