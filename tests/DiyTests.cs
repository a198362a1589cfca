/*
 * Drives the DIY lamp-placement scene. Each test first calls Start, which signs in with an
 * account, resets ProductDrag.gi and keeps the DIY root in diy. The helpers find objects by path
 * under that root. Placed products become ModeBase children of Lights; the tests check their
 * lights, scale and plans, the Lishi history files, and the usage counters the server keeps in
 * data.xml. Used reads those counters back, and Host.Until polls until they arrive.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class DiyTests
{
    /// <summary>
    /// Set only by Start; every helper below needs it.
    /// </summary>
    GameObject diy;
    Transform Lights => diy.transform.Find("Lights");
    ModeBase Mode(int i) => Lights.GetChild(i).GetComponent<ModeBase>();
    Button Btn(string p) => diy.transform.Find("UI/Adjust/" + p).GetComponent<Button>();
    T Get<T>(string p) => diy.transform.Find(p).GetComponent<T>();
    /// <summary>
    /// Lines of Lishi&lt;t&gt;.txt, so "Light" reads LishiLight.txt; the tests expect the newest
    /// line first.
    /// </summary>
    static string[] Lishi(string t) => File.ReadAllLines(GlobeClass.GetUser_FilePath() + "/Lishi" + t + ".txt");
    /// <summary>
    /// A pointer event at the current mouse position carrying the given delta.
    /// </summary>
    static PointerEventData Ev(Vector2 delta) => new PointerEventData(EventSystem.current) { position = Input.mousePosition, delta = delta };

    void Start()
    {
        Host.Start();
        Host.SignIn();
        Host.Account();
        // Placed products are named <id>*<number>. The numbers count up from this reset, which
        // gives 101*0, 102*1, 103*2.
        ProductDrag.gi = 0;
        diy = Host.Diy();
    }

    GameObject Tile(string id)
    {
        // Waits for the tile to exist, since the list fills over frames.
        Host.Until(() => diy.transform.Find("UI/Product/Scroll/List/" + id) != null);
        return diy.transform.Find("UI/Product/Scroll/List/" + id).gameObject;
    }

    // As the player's drag command: press on G, drag to X,Y, release.
    static void Drag(GameObject g, float x, float y)
    {
        Program.Drag(g, new Vector2(x, y));
        Engine.Frame();
    }

    /// <summary>
    /// Opens series 12 in XiLie1 and then 13 in XiLie2, the only route the tests use to reach
    /// product 103.
    /// </summary>
    void Series13()
    {
        Host.Click(diy, "UI/Product/XiLie1/List/12");
        Host.Click(diy, "UI/Product/XiLie2/List/13");
    }

    ModeBase Place(string id)
    {
        // Takes the last child of Lights as the product just dropped.
        Drag(Tile(id), 100, 300);
        return Mode(Lights.childCount - 1);
    }

    void Open(ModeBase m)
    {
        ExecuteEvents.Execute(m.gameObject, Ev(Vector2.zero), ExecuteEvents.pointerClickHandler);
    }

    /// <summary>
    /// The server's addproductuse keeps its count under id brandid/id, so product 101 of brand 1 is
    /// "1/101". A missing or partly written file fails to parse and counts as false, so the poll
    /// keeps going.
    /// </summary>
    static bool Used(string id, int n)
    {
        try { return XDocument.Parse(Host.ServerFile("data.xml")).Root.Elements("use").Any(e => (string)e.Attribute("id") == id && (int)e.Attribute("num") == n); }
        catch { return false; }
    }

    [Fact]
    public void StartBackHelpShare()
    {
        Start();
        // PeiDeng has one root; it stays loaded but hidden while DIY is active.
        GameObject floor = SceneManager.GetSceneByName("PeiDeng").GetRootGameObjects().Single();
        Assert.Equal("JXKT110", Get<RawImage>("Back").texture.name);
        Assert.False(floor.activeSelf);
        Assert.Null(GameObject.Find("FloatingController"));
        Assert.Equal(0.5f, RenderSettings.ambientSkyColor.r);
        Assert.Equal("DIY", SceneManager.GetActiveScene().name);
        string help = GlobeClass.GetBrand_FilePath() + "/help/DIYHelp";
        Directory.CreateDirectory(help);
        // Help only opens once DIYHelp holds a picture, so one is copied in first.
        File.Copy(GlobeClass.GetScene_Path() + "/JXKT110.jpg", help + "/1.jpg");
        Host.Click(diy, "UI/Buttons/Help");
        Assert.NotNull(GameObject.Find("HelpController"));
        Host.Click(diy, "UI/Buttons/Share");
        Engine.Frame();
        Assert.True(File.Exists(ShareSheet.LastImagePath));
        Assert.True(diy.transform.Find("UI").gameObject.activeSelf);
        Host.Click(diy, "UI/Buttons/Back");
        Assert.True(floor.activeSelf);
        Assert.Equal("PeiDeng", SceneManager.GetActiveScene().name);
        // Back unloads DIY and shows PeiDeng and FloatingController again.
        Assert.Null(GameObject.Find("DIY"));
        Assert.NotNull(GameObject.Find("FloatingController"));
    }

    [Fact]
    public void ProductList()
    {
        Start();
        Host.Until(() => Tile("101").transform.Find("MainPanel/ProductImage").GetComponent<Image>().sprite != null);
        Assert.Equal(new[] { "吸顶灯", "吊灯" }, diy.transform.Find("UI/Product/XiLie1/List").Cast<Transform>().Select(t => t.Find("Label").GetComponent<Text>().text));
        Assert.Equal("XD-101", Get<Text>("UI/Product/Scroll/List/101/MainPanel/ProductName").text);
        Series13();
        Tile("103");
        Assert.Equal(1, diy.transform.Find("UI/Product/Scroll/List").childCount);
        Host.Click(diy, "UI/Product/XiLie2/Back");
        Assert.True(diy.transform.Find("UI/Product/XiLie1").gameObject.activeSelf);
        // Searching "xd" after leaving the series gives two tiles.
        Host.Type(diy, "UI/Product/Search", "xd");
        Host.Click(diy, "UI/Product/Find");
        Tile("102");
        Assert.Equal(2, diy.transform.Find("UI/Product/Scroll/List").childCount);
        Get<Button>("UI/Product/Find").onClick.Invoke();
        Host.Type(diy, "UI/Product/Search", "dd");
        Host.Click(diy, "UI/Product/Find");
        // Three frames are allowed before the list is read, with no poll.
        Engine.Frames(3);
        Assert.Equal(new[] { "103" }, diy.transform.Find("UI/Product/Scroll/List").Cast<Transform>().Select(t => t.name));
        Host.Click(diy, "UI/Product/Close");
        Host.Until(() => !diy.transform.Find("UI/Product").gameObject.activeSelf);
        Host.Click(diy, "UI/Buttons/Product");
        Host.Until(() => diy.transform.Find("UI/Product").gameObject.activeSelf);
    }

    [Fact]
    public void DragPlacesProductsInThreeFormats()
    {
        Start();
        Drag(Tile("101"), 100, 300);
        Drag(Tile("102"), 150, 250);
        Series13();
        Drag(Tile("103"), 50, 350);
        Assert.Equal(new[] { "101*0", "102*1", "103*2" }, Lights.Cast<Transform>().Select(t => t.name));
        // The product lands exactly where it was dropped.
        Assert.Equal(new Vector3(150, 250), Lights.GetChild(1).position);
        // The three products carry one, no and two lights.
        Assert.Equal(new[] { 1, 0, 2 }, Lights.Cast<Transform>().Select(t => t.GetComponent<ModeBase>().Lights.Count));
        Assert.Equal("3", Get<Text>("UI/LightSum").text);
        // History lists the newest first. All three products reach their server count of 1.
        Assert.Equal(new[] { "103", "102", "101" }, Lishi("Light"));
        Host.Until(() => Used("1/101", 1) && Used("1/102", 1) && Used("1/103", 1));
    }

    [Fact]
    public void AdjustProduct()
    {
        Start();
        Series13();
        ModeBase m = Place("103");
        Open(m);
        Assert.True(diy.transform.Find("UI/Adjust").gameObject.activeSelf);
        // 103 opens on its first plan, 暖光.
        Assert.Equal("暖光", Get<Text>("UI/Adjust/Plan/Name").text);
        Host.Click(diy, "UI/Adjust/Intensity/Minus");
        Host.Click(diy, "UI/Adjust/Range/Minus");
        Host.Click(diy, "UI/Adjust/Size/Add");
        Get<Slider>("UI/Adjust/Rotation").value = 90;
        // One Minus on intensity gives 1.9. One Minus on range gives 24 and puts light 1 at local
        // z −240. One Add on size gives scale 1.05, and the rotation slider sets z rotation
        // directly.
        Assert.Equal(1.9f, m.Lights[0].intensity, 3);
        Assert.Equal(24, m.Lights[1].range);
        Assert.Equal(-240, m.Lights[1].transform.localPosition.z);
        Assert.Equal(1.05f, m.transform.localScale.x, 3);
        Assert.Equal(90, m.transform.rotation.eulerAngles.z, 3);
        Get<Toggle>("UI/Adjust/Open").isOn = false;
        // Turning the Open toggle off clears IsOpenLight and disables the light.
        Assert.False(m.IsOpenLight || m.Lights[0].enabled);
        Host.Click(diy, "UI/Adjust/Delete");
        // Delete only happens after the confirmation.
        Host.Confirm("您确定要删除当前产品吗？");
        Assert.Equal(0, Lights.childCount);
        Assert.False(diy.transform.Find("UI/Adjust").gameObject.activeSelf);
    }

    [Fact]
    public void AmbientSlider()
    {
        Start();
        GameObject a = diy.transform.Find("UI/Ambient").gameObject;
        // The percentage label shows only between beginDrag and endDrag. A slider value of 0.9
        // shows as 90% and becomes the ambient colour's green channel.
        ExecuteEvents.Execute(a, Ev(new Vector2(1, 0)), ExecuteEvents.beginDragHandler);
        a.GetComponent<Slider>().value = 0.9f;
        Assert.True(Host.Shows("90%"));
        Assert.Equal(0.9f, RenderSettings.ambientSkyColor.g);
        ExecuteEvents.Execute(a, Ev(new Vector2(1, 0)), ExecuteEvents.endDragHandler);
        Assert.False(Host.Shows("90%"));
    }

    [Fact]
    public void SceneLibraryChangesBackground()
    {
        Start();
        Host.Click(diy, "UI/Buttons/SceneKu");
        // The label shows the server's sceneuse count, which is "0" when the scene has no use
        // record yet.
        Assert.True(Host.Shows("JXWS120  使用0次"));
        GameObject.Find("SceneViewer").transform.Find("Panel/List/2").GetComponent<Button>().onClick.Invoke();
        Assert.Equal("JXWS120", Get<RawImage>("Back").texture.name);
        Assert.Equal("2", MainController.SceneId);
        Assert.Equal(new[] { "2" }, Lishi("Scene"));
    }

    /// <summary>
    /// Writes a QR frame and presses the QR button. It then waits for the viewer to close and
    /// allows two more frames.
    /// </summary>
    void Scan(string text)
    {
        DeviceCamera.FramePath = Path.Combine(Host.Data, "qr.png");
        File.WriteAllBytes(DeviceCamera.FramePath, QRTool.CreatQRTextureForString(text, true).EncodeToPNG());
        Host.Click(diy, "UI/Buttons/QR");
        Host.Until(() => GameObject.Find("QRViewer") == null);
        Engine.Frames(2);
    }

    [Fact]
    public void QrCodeAddsProduct()
    {
        Start();
        string url = GlobeClass.NetworkUrl + "/front/?a=product&id=";
        Scan(url + "101&brandid=1");
        Scan(url + "101&brandid=1");
        // Removing 103 from ProductDictionary means it has to be fetched again, so the wait also
        // covers the waiting box.
        GlobeClass.ProductDictionary.Remove("103");
        Scan(url + "103&brandid=1");
        Host.Until(() => Lights.childCount == 3 && GameObject.Find("WaitingBoxCanvas") == null, 300);
        Assert.Equal(new[] { "101", "101", "103" }, Lights.Cast<Transform>().Select(t => t.name.Split('*')[0]));
        Assert.Equal(2, Mode(2).ModePlans.Count);
        // Two scans of 101 leave one history line, and the scanned 103 adds none; the server count
        // for 101 reaches 2.
        Assert.Equal(new[] { "101" }, Lishi("Light"));
        Host.Until(() => Used("1/101", 2));
    }

    [Fact]
    public void QrCodeBranches()
    {
        Start();
        Scan("http://example.org/x");
        // A URL outside the brand's product form is opened as a plain link.
        Assert.Equal("http://example.org/x", Application.lastOpenedURL);
        Scan(GlobeClass.NetworkUrl + "/front/?a=product&id=999&brandid=1");
        // An unknown id raises two confirmations in this order and places nothing.
        Host.Confirm("下载文件失败，文件可能不存在");
        Host.Confirm("找不到对应产品");
        Assert.Equal(0, Lights.childCount);
    }

    [Fact]
    public void HistoryWindow()
    {
        Start();
        Place("101");
        // With one placed product and one old scene, the history list has two entries.
        LishiController.Init.AddOldScene("2");
        Host.Click(diy, "UI/Buttons/Lishi");
        Host.Until(() => diy.transform.Find("UI/Lishi/List").childCount == 2);
        Host.Click(diy, "UI/Lishi/List/101");
        Host.Until(() => !diy.transform.Find("UI/Lishi").gameObject.activeSelf);
        Assert.Equal("101*1", Lights.GetChild(1).name);
        // A product picked from history is added at local zero, named with the next number.
        Assert.Equal(Vector3.zero, Lights.GetChild(1).localPosition);
        Host.Click(diy, "UI/Buttons/Lishi");
        Host.Until(() => diy.transform.Find("UI/Lishi/List").childCount == 2);
        Host.Click(diy, "UI/Lishi/List/scene2");
        Assert.Equal("JXWS120", Get<RawImage>("Back").texture.name);
        Host.Until(() => Used("1/101", 2));
    }

    [Fact]
    public void MoveZoomClick()
    {
        Start();
        ModeBase m = Place("102");
        GameObject g = m.gameObject;
        ExecuteEvents.Execute(g, Ev(Vector2.zero), ExecuteEvents.pointerEnterHandler);
        Assert.True(g.transform.Find("Rect").gameObject.activeSelf);
        Input.mousePosition = new Vector2(600, 500);
        // Dragging moves the product to the mouse position, not by the delta.
        ExecuteEvents.Execute(g, Ev(new Vector2(0, 1)), ExecuteEvents.dragHandler);
        Assert.Equal(new Vector3(600, 500), g.transform.position);
        // One scroll step raises scale by 0.05, from 1 to 1.05.
        Input.SetAxis("Mouse ScrollWheel", 1);
        Engine.Frame();
        Input.SetAxis("Mouse ScrollWheel", 0);
        Assert.Equal(1.05f, m.Scale, 3);
        GameObject size = g.transform.Find("Rect/Size").gameObject;
        // The size handle grows by 0.05 for the delta (1, -1). The deltas (1, 1) and (-1, 0) each
        // shrink it by 0.05, so 1.1 returns to 1.
        ExecuteEvents.Execute(size, Ev(new Vector2(1, -1)), ExecuteEvents.dragHandler);
        Assert.Equal(1.1f, m.Scale, 3);
        ExecuteEvents.Execute(size, Ev(new Vector2(1, 1)), ExecuteEvents.dragHandler);
        ExecuteEvents.Execute(size, Ev(new Vector2(-1, 0)), ExecuteEvents.dragHandler);
        Assert.Equal(1f, m.Scale, 3);
        ExecuteEvents.Execute(g, Ev(Vector2.zero), ExecuteEvents.pointerExitHandler);
        Assert.False(g.transform.Find("Rect").gameObject.activeSelf);
        // Product 102 carries no lights, and it answers a click with the delete confirmation.
        Open(m);
        Host.Confirm("您确定要删除当前产品吗？");
        Assert.Equal(0, Lights.childCount);
    }

    [Fact]
    public void AdjustBoundsAndButtonStates()
    {
        Start();
        ModeBase m = Place("101");
        Open(m);
        Assert.True(Btn("Range/Add").interactable);
        // Product 101 has one plan, so both plan buttons start disabled.
        Assert.False(Btn("Plan/Pro").interactable || Btn("Plan/Next").interactable);
        foreach (var p in new[] { "Intensity/Add", "Intensity/Minus", "Range/Minus", "Range/Add", "Size/Add", "Size/Minus" })
        {
            // Seventy clicks are enough to reach each bound. The button at its bound disables
            // itself and enables the opposite one.
            for (int i = 0; i < 70; i++) Host.Click(diy, "UI/Adjust/" + p);
            Assert.False(Btn(p).interactable);
            Assert.True(Btn(p.Split('/')[0] + (p.EndsWith("Add") ? "/Minus" : "/Add")).interactable);
            // Bounds traced here: intensity 2 at the top and 0 at the bottom, range 0 at the
            // bottom, scale 2 at the top.
            if (p == "Intensity/Add") Assert.Equal(2, m.Intensity, 3);
            if (p == "Range/Minus") Assert.Equal(0, m.Range);
            if (p == "Size/Add") Assert.Equal(2, m.Scale, 3);
        }
        Assert.Equal(0, m.Intensity, 3);
        Assert.Equal(30, m.Lights[0].range);
        // After 70 size Minus clicks, scale stops between 0.2 and 0.25.
        Assert.InRange(m.Scale, 0.2f, 0.25f);
        Open(m);
        // Reopening keeps Range/Add disabled, because range is still at its top.
        Assert.False(Btn("Range/Add").interactable);
    }

    [Fact]
    public void PlanChange()
    {
        Start();
        Series13();
        ModeBase m = Place("103");
        Open(m);
        Host.Click(diy, "UI/Adjust/Plan/Pro");
        // Pro on the first plan keeps index 0.
        Assert.Equal(0, m.PlanIndex);
        Get<Toggle>("UI/Adjust/Open").isOn = false;
        Host.Click(diy, "UI/Adjust/Plan/Next");
        Host.Click(diy, "UI/Adjust/Plan/Next");
        Assert.Equal("冷光", Get<Text>("UI/Adjust/Plan/Name").text);
        // Changing plan turns the light back on. Plan 1, 冷光, has one light with intensity 1.2 and
        // range 15, and Next stops at the last plan.
        Assert.True(m.PlanIndex == 1 && m.IsOpenLight && m.Lights.Single().enabled);
        Assert.True(Btn("Plan/Pro").interactable && !Btn("Plan/Next").interactable);
        Assert.Equal(1.2f, m.Intensity, 3);
        Assert.Equal(15, m.Range);
        Assert.True(Btn("Intensity/Add").interactable && Btn("Range/Add").interactable);
        Host.Click(diy, "UI/Adjust/Plan/Pro");
        // Going back to plan 0 restores two lights and leaves Intensity/Add disabled.
        Assert.Equal(2, m.Lights.Count);
        Assert.False(Btn("Intensity/Add").interactable);
    }

    [Fact]
    public void AmbientSwitchesLightsOffAndRestores()
    {
        Start();
        ModeBase a = Place("101"), png = Place("102"), off = Place("101");
        off.IsOpenLight = false;
        Slider s = Get<Slider>("UI/Ambient");
        s.value = 1;
        // Ambient at 1 turns off every placed product, including 102, which has no lights.
        Assert.False(a.IsOpenLight || a.Lights[0].enabled || png.IsOpenLight);
        s.value = 0.5f;
        // Ambient at 0.5 restores only those that were on before, so the one switched off by hand
        // stays off.
        Assert.True(a.IsOpenLight && a.Lights[0].enabled && png.IsOpenLight);
        Assert.False(off.IsOpenLight);
    }

    [Fact]
    public void DragDirectionDecidesPlaceOrScroll()
    {
        Start();
        GameObject t = Tile("101");
        RectTransform list = Get<RectTransform>("UI/Product/Scroll/List");
        Engine.Frame();
        // A drag that is mostly vertical scrolls the list and places nothing.
        Drag(t, t.transform.position.x + 1, t.transform.position.y + 40);
        Assert.Equal(0, Lights.childCount);
        Assert.NotEqual(0, list.anchoredPosition.y);
        var e = Ev(new Vector2(5, 1));
        e.pointerPress = t;
        // A mostly horizontal begin (5, 1) creates the drag icon. Ending the drag removes the icon
        // and places one product, even though the end delta is vertical.
        ExecuteEvents.Execute(t, e, ExecuteEvents.beginDragHandler);
        Assert.NotNull(GameObject.Find("icon"));
        e.delta = new Vector2(0, 1);
        ExecuteEvents.Execute(t, e, ExecuteEvents.endDragHandler);
        Engine.Frame();
        Assert.Null(GameObject.Find("icon"));
        Assert.Equal(1, Lights.childCount);
    }
}
