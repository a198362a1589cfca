/*
 * Checks a server for a newer app version at startup and after resuming from a pause of over an
 * hour, then shows a notice whose OK button opens the download link and quits. IGetServerVersion
 * posts the request, stores the version and link, asks NeedUpdate, and either shows the notice at
 * once or hands off to IWaitingMessage. IsStart keeps pause handling off until the first check
 * ends.
 */
using System;
using System.Xml;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AppUpdate : MonoBehaviour
{
    public static AppUpdate Init;
    /// <summary>
    /// Set once the first check ends, even when it fails; pause events are ignored before that.
    /// </summary>
    bool IsStart;
    String Url = string.Empty;
    String serverVersion = string.Empty;

    /// <summary>
    /// Defaults to DateTime.MinValue, so a resume with no recorded pause triggers a check.
    /// </summary>
    DateTime PauseTime;
    void Awake()
    {
        // Turns Unity logging off globally, so the Debug.Log calls here print nothing.
        Debug.logger.logEnabled = false;
        if (Init == null)
        {
            Init = this;
            DontDestroyOnLoad(gameObject);
        }
    }
    void Start()
    {
        StartCoroutine(IGetServerVersion());
    }
    IEnumerator IGetServerVersion()
    {
        yield return null;

        WWWForm message = new WWWForm();
        // Expects an XML reply whose note/xml node carries version and link attributes.
        message.AddField("a", "version_ncheck");
        message.AddField("type", GetAppPlatform());

        WWW NetworkObject = new WWW(GlobeClass.NetworkApi, message);
        yield return NetworkObject;
        bool IsMessage = false;
        if (string.IsNullOrEmpty(NetworkObject.error))
        {
            Debug.Log(NetworkObject.text);
            // A missing node or attribute, or a non-numeric version part, throws here and is
            // ignored.
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(NetworkObject.text);
                XmlNode node = doc.SelectSingleNode("note/xml");
                serverVersion = node.Attributes["version"].Value;
                Url = node.Attributes["link"].Value;

                if (NeedUpdate(serverVersion))
                {
                    // Shows the notice now only if no waiting box or message box is up and no
                    // download is running; otherwise IsMessage stays false and polling takes over
                    // below.
                    if (UguiWaitingBox.WaitingBox == null && !UguiMessageBox.IsShow)
                    {
                        if (FileDownloaded.Init == null)
                        {
                            IsMessage = true;
                            UguiMessageBox.Show("提示", "检测到可用的版本更新，请更新\n最新版本" + serverVersion, UguiMessageButtonStyle.Ok, (Ubtn) =>
                            {
                                Application.OpenURL(Url);
                                Application.Quit();
                            });
                        }
                        else if (!FileDownloaded.Init.GetDownState())
                        {
                            IsMessage = true;
                            UguiMessageBox.Show("提示", "检测到可用的版本更新，请更新\n最新版本" + serverVersion, UguiMessageButtonStyle.Ok, (Ubtn) =>
                            {
                                Application.OpenURL(Url);
                                Application.Quit();
                            });
                        }

                    }

                    if (!IsMessage)
                    {
                        StartCoroutine(IWaitingMessage());
                    }
                }
            }
            catch
            {

            }
        }
        IsStart = true;
    }

    /// <summary>
    /// Polls every two seconds and shows the notice once nothing else is on screen and no download
    /// is in progress.
    /// </summary>
    IEnumerator IWaitingMessage()
    {
        bool Message = false;
        yield return new WaitForSeconds(2);
        while (!Message)
        {
            if (UguiWaitingBox.WaitingBox == null && !UguiMessageBox.IsShow && (FileDownloaded.Init == null || !FileDownloaded.Init.GetDownState()))
            {
                Message = true;
                UguiMessageBox.Show("提示", "检测到可用的版本更新，请更新\n最新版本" + serverVersion, UguiMessageButtonStyle.Ok, (Ubtn) =>
                {
                    Application.OpenURL(Url);
                    Application.Quit();
                });
            }
            Debug.Log("WaitingMessage");
            yield return new WaitForSeconds(2);
        }
    }

    string GetAppPlatform()
    {

        return "android";
    }

    /// <summary>
    /// Compares numeric parts left to right, and the first difference decides. App 1.2 against
    /// server 1.3 gives true. App 1.2.0 against server 1.2 gives false once the server runs out of
    /// parts. App 1.2 against server 1.2.1 gives true, since server parts remain and the last one
    /// is non-empty.
    /// </summary>
    bool NeedUpdate(String ServerVersion)
    {
        string[] ServerParts = ServerVersion.Split('.');
        string[] AppParts = GlobeClass.AppVersion.Split('.');
        int i = 0;
        for (; i < AppParts.Length; i++)  //对号，
        {
            if (i > ServerParts.Length - 1)
            {
                return false;
            }
            if (int.Parse(AppParts[i]) < int.Parse(ServerParts[i]))
                return true;
            else if (int.Parse(AppParts[i]) > int.Parse(ServerParts[i]))
                return false;
        }
        if (i < ServerParts.Length && !string.IsNullOrEmpty(ServerParts[ServerParts.Length - 1]))
            return true;
        return false;
    }

    void OnApplicationPause(bool pauseStatus)
    {
        Debug.Log("OnapplicationPause:" + pauseStatus + ":" + IsStart);
        if (IsStart)
        {
            Debug.Log("OnapplicationPause:" + pauseStatus);
            if (pauseStatus == false)
            {
                // Re-checks only after a pause longer than an hour, so a 65-minute pause does and
                // a 30-minute one does not.
                if (DateTime.Now.AddHours(-1) > PauseTime)
                {
                    StartCoroutine(IGetServerVersion());
                }
            }
            else
            {
                PauseTime = DateTime.Now;
            }
        }
    }


}
