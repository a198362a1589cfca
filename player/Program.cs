/*
 * Runs the app's scripts as a console program driven by typed commands. Main reads the server
 * address from the environment and the data folder from the first argument, registers the three
 * scenes and loads Login. A background thread feeds console lines into a concurrent queue, and the
 * main thread alternates one Engine.Frame call with draining that queue through Run. Run inspects
 * the live hierarchy (show) or drives controls by hierarchy path (type, click, drag). Find
 * resolves the paths that PathOf prints, so output from show can be pasted back as input.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>Plays the host: settings, the scenes Login, PeiDeng and DIY, the frame loop and typed commands.</summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // UTF8Encoding(false) writes no byte order mark, so the first output line carries no extra
        // bytes; this also lets the Chinese UI text pass through unchanged.
        Console.InputEncoding = Console.OutputEncoding = new UTF8Encoding(false);
        // The variable holds host and port only, because the scheme is always prefixed here; when
        // it is unset a local default is used.
        GlobeClass.NetworkUrl = "http://" + (Environment.GetEnvironmentVariable("BRAND_SERVER") ?? "127.0.0.1:8080");
        GlobeClass.NetworkApi = GlobeClass.NetworkUrl + "/front/?m=interface";
        // A relative folder, including the default "data", is resolved against the current
        // directory once and then stays fixed.
        Application.persistentDataPath = Path.GetFullPath(args.Length > 0 ? args[0] : "data");
        // Scenes must be registered before the first LoadScene, since each is built on demand from
        // its registered builder.
        RegisterScenes();
        SceneManager.LoadScene("Login");
        var commands = new ConcurrentQueue<string>();
        // Console.ReadLine blocks, so it runs on its own thread and the frame loop keeps running
        // while nothing is typed.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Enqueue(line);
            // When input ends (a closed pipe or end of a script file), a final quit is queued so
            // the loop stops instead of idling. IsBackground keeps this thread from holding the
            // process open.
            commands.Enqueue("quit");
        }) { IsBackground = true }.Start();
        while (!Application.quitRequested)
        {
            // Each iteration runs one frame and then sleeps 20 ms, so the loop runs at most about
            // 50 times a second.
            Engine.Frame();
            Thread.Sleep(20);
            // Commands run on the main thread between frames, and every queued line is handled
            // before the next frame.
            while (commands.TryDequeue(out string command))
            {
                // A failing command prints its message and the loop goes on. For example, "click
                // Foo" with no active root Foo prints "error: no active object Foo".
                try { Run(command.Trim()); }
                catch (Exception e) { Console.WriteLine("error: " + e.Message); }
            }
        }
    }

    /// <summary>Every scene that the scripts load by name, each built from Resources Scenes/NAME.</summary>
    public static void RegisterScenes()
    {
        // C# gives each foreach iteration its own name variable, so each lambda builds its own
        // scene rather than the last one.
        foreach (string name in new[] { "Login", "PeiDeng", "DIY" }) SceneManager.RegisterScene(name, () => Build(name));
    }

    /// <summary>Builds scene NAME from Resources Scenes/NAME: its root starts inactive, each child becomes a root of the scene.</summary>
    public static void Build(string name)
    {
        // The prefab root is only a container: its children are moved to the top level and the
        // root is destroyed. GetChild(0) is read each time because SetParent(null) removes that
        // child and shifts the next one to index 0.
        Transform scene = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Scenes/" + name))).transform;
        while (scene.childCount > 0) scene.GetChild(0).SetParent(null);
        UnityEngine.Object.Destroy(scene.gameObject);
    }

    static void Run(string command)
    {
        // The command is split into at most three parts, so in "type PATH TEXT" the text keeps its
        // spaces, while a path can't contain one.
        string[] w = command.Split(new[] { ' ' }, 3);
        switch (w[0])
        {
            case "show":
                // Only objects that Describe recognises are printed, one per line, as
                // "Canvas/Panel/Label  "text"".
                foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
                {
                    string state = Describe(t);
                    if (state != null) Console.WriteLine(PathOf(t) + "  " + state);
                }
                if (Application.lastOpenedURL != null) Console.WriteLine("-- opened " + Application.lastOpenedURL);
                if (ShareSheet.LastImagePath != null || ShareSheet.LastUrl != null) Console.WriteLine("-- shared " + string.Join(" | ", ShareSheet.LastText, ShareSheet.LastUrl, ShareSheet.LastImagePath));
                Console.WriteLine("-- scene " + SceneManager.GetActiveScene().name);
                break;
            case "type":
                GameObject control = Find(w[1]);
                string text = w.Length > 2 ? w[2] : string.Empty;
                // A slider takes precedence over an input field on the same object. The invariant
                // culture makes "0.5" parse the same on any locale.
                if (control.GetComponent<Slider>() != null)
                {
                    control.GetComponent<Slider>().value = float.Parse(text, CultureInfo.InvariantCulture);
                    break;
                }
                InputField field = control.GetComponent<InputField>();
                // Setting the text alone doesn't run end-of-edit listeners, so onEndEdit is
                // invoked by hand to act like a user finishing the edit.
                field.text = text;
                field.onEndEdit.Invoke(text);
                break;
            case "click":
                // Execute returns false when the object has no pointer click handler, which is
                // reported rather than thrown.
                if (!ExecuteEvents.Execute(Find(w[1]), new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler))
                    Console.WriteLine("nothing to click at " + w[1]);
                break;
            case "drag":
                // For "drag PATH X Y", the third part holds "X Y" and is split again.
                string[] xy = w[2].Split(' ');
                Drag(Find(w[1]), new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture)));
                break;
            case "camera":
                DeviceCamera.FramePath = Path.GetFullPath(w[1]);
                break;
            case "quit":
                Application.Quit();
                break;
            // A blank line (after trimming) does nothing and doesn't print the usage text.
            case "":
                break;
            default:
                Console.WriteLine("commands: show | type PATH TEXT | click PATH | drag PATH X Y | camera FILE | quit");
                break;
        }
    }

    /// <summary>Presses on TARGET (the pointer enters it), drags to the screen point TO and releases there.</summary>
    public static void Drag(GameObject target, Vector2 to)
    {
        // The world position is cast to Vector2, dropping z. From (100, 200) to (300, 250), delta
        // is (200, 50).
        Vector2 from = target.transform.position;
        PointerEventData e = new PointerEventData(EventSystem.current) { position = from, delta = to - from, pointerPress = target, eligibleForClick = true };
        // Input.mousePosition is moved along with the event, so handlers that read the mouse
        // instead of the event see the same point.
        Input.mousePosition = from;
        // Handlers get enter, begin drag, drag and end drag in that order, all on the same event
        // object, whose position is moved to the target before drag.
        ExecuteEvents.Execute(target, e, ExecuteEvents.pointerEnterHandler);
        ExecuteEvents.Execute(target, e, ExecuteEvents.beginDragHandler);
        e.position = Input.mousePosition = to;
        ExecuteEvents.Execute(target, e, ExecuteEvents.dragHandler);
        ExecuteEvents.Execute(target, e, ExecuteEvents.endDragHandler);
    }

    static GameObject Find(string path)
    {
        // The leading slash makes GameObject.Find match from a scene root only, and it finds
        // active objects only, so an inactive control fails here.
        GameObject go = GameObject.Find("/" + path);
        if (go == null) throw new Exception("no active object " + path);
        return go;
    }

    static string Describe(Transform t)
    {
        // The first matching component decides the label. A light (ModeBase) shows its position
        // and x scale, and an object with both Slider and Text reports as a slider.
        if (t.GetComponent<ModeBase>() != null) return "[light] " + t.position + " x" + t.localScale.x;
        if (t.GetComponent<RawImage>() != null && t.GetComponent<RawImage>().texture != null) return "[picture] " + t.GetComponent<RawImage>().texture.name;
        if (t.GetComponent<Slider>() != null) return "[slider] " + t.GetComponent<Slider>().value;
        // Newlines are escaped so each object stays on one output line.
        if (t.GetComponent<Text>() != null) return "\"" + t.GetComponent<Text>().text.Replace("\n", "\\n") + "\"";
        if (t.GetComponent<InputField>() != null) return "[input] " + t.GetComponent<InputField>().text;
        if (t.GetComponent<Toggle>() != null) return t.GetComponent<Toggle>().isOn ? "[x]" : "[ ]";
        if (t.GetComponent<Button>() != null) return t.GetComponent<Button>().interactable ? "[button]" : "[button, disabled]";
        return null;
    }

    static string PathOf(Transform t)
    {
        // Names are joined root first, giving the same slash-separated form that Find accepts.
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }
}
