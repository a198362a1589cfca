/*
 * Reports the logged-in user to the server on a fixed interval, using one instance kept across
 * scene loads. StartHeartBeat restarts the loop. A reply beginning with "-1" returns to Login,
 * clears memory, shows the server's message and stops the loop. Network errors are ignored and the
 * loop keeps going.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 心跳：定时向服务器报告，账号在其他设备登录时回到登录界面
/// </summary>
public class HeartBeatController : MonoBehaviour
{
    public static HeartBeatController Init;

    public static string LoginDeviceId = string.Empty;

    public float Interval = 60;

    void Awake()
    {
        if (Init == null)
        {
            Init = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    public void StartHeartBeat()
    {
        // The loop is started by name so that stopping by name finds it; a restart therefore never
        // leaves two loops running.
        StopCoroutine("IHeartBeat");
        StartCoroutine("IHeartBeat");
    }

    IEnumerator IHeartBeat()
    {
        while (true)
        {
            // The wait comes first, so the first report goes out one interval after start (60 s by
            // default).
            yield return new WaitForSeconds(Interval);
            WWWForm Form = new WWWForm();
            Form.AddField("a", "heartbeat");
            Form.AddField("username", UserDataHelper.User_Name);
            Form.AddField("advid", LoginDeviceId);
            WWW NetworkObject = new WWW(GlobeClass.NetworkApi, Form);
            yield return NetworkObject;
            if (string.IsNullOrEmpty(NetworkObject.error))
            {
                // The reply is split on '*', so "-1*text" gives the code "-1" and the message
                // "text"; a -1 reply needs that second part.
                string[] Result = NetworkObject.text.Split('*');
                if (Result[0] == "-1")
                {
                    SceneManager.LoadScene("Login");
                    GlobeClass.ClearMemory();
                    // One frame passes so that the Login scene has loaded before the message box
                    // opens in it.
                    yield return null;
                    UguiMessageBox.Show("提示", Result[1]);
                    yield break;
                }
            }
        }
    }
}
