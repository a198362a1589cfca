using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>Plays the host for the login scene: settings, scene "Login", the frame loop and typed commands.</summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Console.InputEncoding = Console.OutputEncoding = new UTF8Encoding(false);
        GlobeClass.NetworkUrl = "http://" + (Environment.GetEnvironmentVariable("BRAND_SERVER") ?? "127.0.0.1:8080");
        GlobeClass.NetworkApi = GlobeClass.NetworkUrl + "/front/?m=interface";
        Application.persistentDataPath = Path.GetFullPath(args.Length > 0 ? args[0] : "data");
        SceneManager.RegisterScene("Login", () => Build("Login"));
        SceneManager.LoadScene("Login");
        var commands = new ConcurrentQueue<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Enqueue(line);
            commands.Enqueue("quit");
        }) { IsBackground = true }.Start();
        while (!Application.quitRequested)
        {
            Engine.Frame();
            Thread.Sleep(20);
            while (commands.TryDequeue(out string command))
            {
                try { Run(command.Trim()); }
                catch (Exception e) { Console.WriteLine("error: " + e.Message); }
            }
        }
    }

    /// <summary>Builds scene NAME from Resources Scenes/NAME: its root starts inactive, each child becomes a root of the scene.</summary>
    public static void Build(string name)
    {
        Transform scene = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Scenes/" + name))).transform;
        while (scene.childCount > 0) scene.GetChild(0).SetParent(null);
        UnityEngine.Object.Destroy(scene.gameObject);
    }

    static void Run(string command)
    {
        string[] w = command.Split(new[] { ' ' }, 3);
        switch (w[0])
        {
            case "show":
                foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
                {
                    string state = Describe(t);
                    if (state != null) Console.WriteLine(PathOf(t) + "  " + state);
                }
                Console.WriteLine("-- scene " + SceneManager.GetActiveScene().name);
                break;
            case "type":
                InputField field = Find(w[1]).GetComponent<InputField>();
                string text = w.Length > 2 ? w[2] : string.Empty;
                field.text = text;
                field.onEndEdit.Invoke(text);
                break;
            case "click":
                GameObject target = Find(w[1]);
                if (target.GetComponent<Toggle>() != null) target.GetComponent<Toggle>().isOn = true;
                else target.GetComponent<Button>().OnPointerClick(null);
                break;
            case "quit":
                Application.Quit();
                break;
            case "":
                break;
            default:
                Console.WriteLine("commands: show | type PATH TEXT | click PATH | quit");
                break;
        }
    }

    static GameObject Find(string path)
    {
        GameObject go = GameObject.Find("/" + path);
        if (go == null) throw new Exception("no active object " + path);
        return go;
    }

    static string Describe(Transform t)
    {
        if (t.GetComponent<Text>() != null) return "\"" + t.GetComponent<Text>().text.Replace("\n", "\\n") + "\"";
        if (t.GetComponent<InputField>() != null) return "[input] " + t.GetComponent<InputField>().text;
        if (t.GetComponent<Toggle>() != null) return t.GetComponent<Toggle>().isOn ? "[x]" : "[ ]";
        if (t.GetComponent<Button>() != null) return t.GetComponent<Button>().interactable ? "[button]" : "[button, disabled]";
        return null;
    }

    static string PathOf(Transform t)
    {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }
}
