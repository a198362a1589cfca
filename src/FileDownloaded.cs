/*
 * Brings the brand's local files up to the server version and then enters PeiDeng. When
 * version.txt differs from the given version, it shows the login screen's download window and
 * fetches the file list for this brand and platform. It then downloads each file that is missing
 * or whose MD5 differs, moving the progress bar as it goes, and writes the new version only after
 * every file succeeds. Any failure hides the window and shows a message without changing scenes.
 * IsDown marks a running download.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Xml;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 品牌文件下载：对比版本，下载缺失或改动的文件，然后进入PeiDeng场景
/// </summary>
public class FileDownloaded : MonoBehaviour
{
    public enum AppPlatform { Ios, Android }

    public static FileDownloaded Init;

    private bool IsDown = false;

    void Awake()
    {
        if (Init == null)
        {
            Init = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    public string GetPlatform()
    {
        // The App_Type value's name in lower case is sent as the platform, so Ios becomes "ios".
        return GlobeClass.App_Type.ToString().ToLower();
    }

    public bool GetDownState()
    {
        return IsDown;
    }

    public void TestingFiles(string Version)
    {
        // While a download is running, further calls are ignored.
        if (!IsDown)
        {
            StartCoroutine(IDownFiles(Version));
        }
    }

    #region 下载
    IEnumerator IDownFiles(string Version)
    {
        string Brand = UserDataHelper.Brand;
        string BrandPath = GlobeClass.GetBrand_FilePath();
        string VersionPath = BrandPath + "/version.txt";
        // The comparison is exact text; a missing version file always triggers a check.
        if (!File.Exists(VersionPath) || File.ReadAllText(VersionPath) != Version)
        {
            IsDown = true;
            UguiWaitingBox.Close();
            LoginController.Init.DownLoadWindows.SetActive(true);
            ImageSlider Progress = LoginController.Init.DownLoadProgress;
            // 0/0 shows an empty bar, because SetValue guards against a zero maximum.
            Progress.SetValue(0, 0);
            WWWForm Form = new WWWForm();
            Form.AddField("a", "filelist");
            Form.AddField("brandid", Brand);
            Form.AddField("type", GetPlatform());
            WWW ListObject = new WWW(GlobeClass.NetworkApi, Form);
            yield return ListObject;
            // A request error or an unreadable list both give null, and both lead to DownFail.
            List<string> Files = string.IsNullOrEmpty(ListObject.error) ? GetChangedFiles(ListObject.text, BrandPath) : null;
            if (Files == null)
            {
                DownFail();
                yield break;
            }
            for (int i = 0; i < Files.Count; i++)
            {
                // The bar shows files already finished: with 3 files it reads 0/3, 1/3 and 2/3,
                // then 3/3 after the loop.
                Progress.SetValue(i, Files.Count);
                WWW FileObject = new WWW(GlobeClass.NetworkUrl + "/files/" + Brand + "/" + Files[i]);
                yield return FileObject;
                if (!string.IsNullOrEmpty(FileObject.error))
                {
                    DownFail();
                    yield break;
                }
                // List paths are relative to the brand folder, and the same relative path is used
                // under files/Brand on the server.
                string FilePath = BrandPath + "/" + Files[i];
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllBytes(FilePath, FileObject.bytes);
            }
            Progress.SetValue(Files.Count, Files.Count);
            // The version is written last, so an interrupted run starts over next time; files
            // already saved then match their MD5 and are skipped.
            File.WriteAllText(VersionPath, Version);
            IsDown = false;
        }
        if (DownSceneController.Init == null)
        {
            // DownSceneController's Awake registers the new instance as Init and keeps it, so the
            // scene download runs once alongside PeiDeng.
            new GameObject("DownSceneController").AddComponent<DownSceneController>();
        }
        SceneManager.LoadScene("PeiDeng");
    }

    List<string> GetChangedFiles(string Xml, string BrandPath)
    {
        try
        {
            XmlDocument XD = new XmlDocument();
            XD.LoadXml(Xml);
            List<string> Files = new List<string>();
            foreach (XmlNode Node in XD.SelectNodes("note/file"))
            {
                string FilePath = Node.Attributes["path"].Value;
                // Both sides are lower-case hex, so the server's MD5 may come in either case.
                if (!File.Exists(BrandPath + "/" + FilePath) || GetFileMD5(BrandPath + "/" + FilePath) != Node.Attributes["md5"].Value.ToLower())
                {
                    Files.Add(FilePath);
                }
            }
            return Files;
        }
        catch
        {
            // Bad XML or a missing attribute makes the whole list null rather than a partial list.
            return null;
        }
    }

    string GetFileMD5(string FilePath)
    {
        using (MD5 md5 = MD5.Create())
        {
            // BitConverter gives "AB-12-…"; removing the dashes and lowering gives the
            // 32-character form the list uses.
            return BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes(FilePath))).Replace("-", string.Empty).ToLower();
        }
    }

    void DownFail()
    {
        // Clearing IsDown lets TestingFiles start again.
        IsDown = false;
        LoginController.Init.DownLoadWindows.SetActive(false);
        UguiMessageBox.Show("提示", "文件下载失败，请重试");
    }
    #endregion
}
