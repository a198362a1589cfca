/*
 * Downloads the scene images listed for the current brand and records each scene in the local
 * database. One instance is kept across scene loads as Init; it starts working in Start, and
 * images already on disk are only recorded, not fetched again.
 */
using System.Collections;
using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// 下载品牌的场景图片，并记录到本地数据库
/// </summary>
public class DownSceneController : MonoBehaviour
{
    public static DownSceneController Init;

    void Awake()
    {
        // Only the first instance is stored and kept alive across loads.
        if (Init == null)
        {
            Init = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    void Start()
    {
        StartCoroutine(IDownScene());
    }

    IEnumerator IDownScene()
    {
        WWWForm Form = new WWWForm();
        Form.AddField("a", "scenelist");
        Form.AddField("brandid", UserDataHelper.Brand);
        WWW ListObject = new WWW(GlobeClass.NetworkApi, Form);
        yield return ListObject;
        // If the list request fails, the coroutine ends without recording anything.
        if (!string.IsNullOrEmpty(ListObject.error))
        {
            yield break;
        }
        XmlDocument XD = new XmlDocument();
        XD.LoadXml(ListObject.text);
        foreach (XmlNode Node in XD.SelectNodes("note/scene"))
        {
            string Src = Node.Attributes["src"].Value;
            string ImagePath = GlobeClass.GetApp_FilePath() + "/" + Src;
            // Only whether the file exists is checked, so an existing image is never fetched
            // again.
            if (!File.Exists(ImagePath))
            {
                WWW ImageObject = new WWW(GlobeClass.NetworkUrl + "/files/" + Src);
                yield return ImageObject;
                if (!string.IsNullOrEmpty(ImageObject.error))
                {
                    // A failed image is skipped and its scene left unrecorded, so it is retried on
                    // the next run.
                    continue;
                }
                // The src value may contain subfolders, so the folder is created before writing.
                Directory.CreateDirectory(Path.GetDirectoryName(ImagePath));
                File.WriteAllBytes(ImagePath, ImageObject.bytes);
            }
            // The scene's image path is stored relative to the app folder, exactly as the server
            // sent it.
            DataHelper.SetScene(Node.Attributes["id"].Value, Node.Attributes["number"].Value, Src);
        }
    }
}
