using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the host for the tests: a fresh engine, data folder and server stand-in, and what a scene holds.</summary>
public static class Host
{
    static BrandServer server;
    public static string Data, ServerData;

    /// <summary>Resets the engine and the scripts' static state; starts a new server stand-in with an empty data folder.</summary>
    public static void Start(bool withServer = true)
    {
        Engine.Reset();
        Program.RegisterScenes();
        server?.Stop();
        server = null;
        string root = Path.Combine(Path.GetTempPath(), "lighttest", Guid.NewGuid().ToString("N"));
        Data = Path.Combine(root, "client");
        ServerData = Path.Combine(root, "server");
        Application.persistentDataPath = Data;
        int port = BrandServer.FreePort();
        if (withServer) server = BrandServer.Start(port, ServerData);
        GlobeClass.NetworkUrl = "http://127.0.0.1:" + port;
        GlobeClass.NetworkApi = GlobeClass.NetworkUrl + "/front/?m=interface";
        GlobeClass.ProductMenuNodes = null;
        GlobeClass.ProductDictionary = null;
        GlobeClass.SceneTypeNodes = null;
        GlobeClass.ChamferZFList = null;
        GlobeClass.HXLayout = null;
        GlobeClass.LayoutMoves = null;
        GlobeClass.SceneClicks = new Hashtable();
        GlobeClass.HideSceneName = GlobeClass.UnLoadSceneName = string.Empty;
        GlobeClass.OpenSceneName = "JXKT110";
        MainController.IsLoadModeAdditive = false;
        ProductController.ProductId = PlanController.ReductionPlanPath = string.Empty;
        UserDataHelper.User_Name = UserDataHelper.Brand = UserDataHelper.Brand_Name = UserDataHelper.Role = UserDataHelper.Permissions = string.Empty;
        LoginController.DeviceId = string.Empty;
        ElicitIce.ImagePicker.PickedPicture = null;
        DeviceCamera.FramePath = null;
        ShareSheet.LastText = ShareSheet.LastUrl = ShareSheet.LastImagePath = null;
    }

    /// <summary>A logged-in user of the sample brand, its files in place as FileDownloaded leaves them.</summary>
    public static void SignIn(string user = "tester", string role = "1")
    {
        UserDataHelper.User_Name = user;
        UserDataHelper.Brand = BrandServer.BrandId;
        UserDataHelper.Brand_Name = "示例灯饰";
        UserDataHelper.Role = role;
        UserDataHelper.Permissions = "111103";
        UserDataHelper.Loginway = "1";
        UserDataHelper.ExpirationTime = DateTime.Now.Date.AddDays(30);
        string brand = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "brand");
        Copy(Path.Combine(brand, BrandServer.BrandId), GlobeClass.GetBrand_FilePath());
        Copy(Path.Combine(brand, "scene"), GlobeClass.GetScene_Path());
        DataHelper.CreateAllSceneDataBase();
        XmlDocument scenes = new XmlDocument();
        scenes.Load(Path.Combine(brand, "scene", BrandServer.BrandId + ".xml"));
        foreach (XmlNode n in scenes.SelectSingleNode("note").ChildNodes)
            DataHelper.SetScene(n.Attributes["id"].Value, n.Attributes["number"].Value, n.Attributes["src"].Value);
        UserDataHelper.CreatUserSceneDataBase();
        GlobeClass.SetProductMenuAndContent();
    }

    /// <summary>USER's account on the server stand-in, with ATTRIBUTES and valid for 30 days, and the RECORDS beside it; the server restarts on them.</summary>
    public static void Account(string user = "tester", string attributes = "role='1'", string records = "")
    {
        server.Stop();
        File.WriteAllText(Path.Combine(ServerData, "data.xml"), "<data><user name='" + user + "' brand='" + BrandServer.BrandId + "' " + attributes +
            " expiration='" + DateTime.Now.AddDays(30).ToString("yyyy-MM-dd") + "'/>" + records + "</data>");
        server = BrandServer.Start(new Uri(GlobeClass.NetworkUrl).Port, ServerData);
    }

    /// <summary>The server stand-in's file NAME, read without blocking its writes to it.</summary>
    public static string ServerFile(string name)
    {
        using (var s = new FileStream(Path.Combine(ServerData, name), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        using (var r = new StreamReader(s)) return r.ReadToEnd();
    }

    static void Copy(string from, string to)
    {
        foreach (string f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string t = Path.Combine(to, f.Substring(from.Length + 1));
            Directory.CreateDirectory(Path.GetDirectoryName(t));
            File.Copy(f, t, true);
        }
    }

    /// <summary>Loads scene NAME as the player builds it from Scenes/NAME.xml, runs two frames, returns its root of that name.</summary>
    public static GameObject Scene(string name, LoadSceneMode mode = LoadSceneMode.Single)
    {
        SceneManager.RegisterScene(name, () => Program.Build(name));
        SceneManager.LoadScene(name, mode);
        Engine.Frames(2);
        return GameObject.Find(name);
    }

    /// <summary>PeiDeng, then DIY over it as the floating button's scene choice opens it with scene 1; returns DIY's root.</summary>
    public static GameObject Diy()
    {
        Scene("PeiDeng");
        Click(GameObject.Find("FloatingController"), "Button");
        Click(GameObject.Find("SceneViewer"), "Panel/List/1");
        Engine.Frames(2);
        return GameObject.Find("DIY");
    }

    public static void Until(Func<bool> done, int frames = 3000)
    {
        Assert.True(Engine.RunUntil(done, frames), "timed out; shown: " + string.Join("|", Texts()));
    }

    /// <summary>The texts of every active Text in the loaded scenes.</summary>
    public static string[] Texts()
    {
        return UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.gameObject.activeInHierarchy).Select(t => t.text).ToArray();
    }

    public static bool Shows(string text)
    {
        return Texts().Any(t => t != null && t.Contains(text));
    }

    /// <summary>Waits until a message box shows TEXT, then presses its OK button.</summary>
    public static void Confirm(string text)
    {
        Until(() => Shows(text));
        GameObject.Find("UguiMessageBox").transform.Find("Panel/Ok").GetComponent<Button>().onClick.Invoke();
        Engine.Frame();
    }

    public static void Click(GameObject root, string path)
    {
        Transform t = root.transform.Find(path);
        Assert.True(t != null, "no " + path);
        Toggle toggle = t.GetComponent<Toggle>();
        if (toggle != null) toggle.isOn = true;
        else t.GetComponent<Button>().onClick.Invoke();
        Engine.Frame();
    }

    public static void Type(GameObject root, string path, string text)
    {
        InputField field = root.transform.Find(path).GetComponent<InputField>();
        field.text = text;
        field.onEndEdit.Invoke(text);
    }
}
