/*
 * Integration tests drive shared helpers and UI components through a headless Host and Engine,
 * then check results on real files, scenes and components. Host.Start boots the app (passing false
 * appears to skip a network-dependent start, since only the waiting-box test, which calls the live
 * API, uses the default). Host.Scene loads the "Parts" test scene, and Engine.Frame or
 * Engine.Frames advances Unity updates. Some tests break a data file or pick a bad image, then
 * restore state so later tests still see good files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class SharedTests
{
    [Fact]
    public void GlobeLoadsBrandFiles()
    {
        // SignIn has to follow Start, because the product menu nodes checked next exist only after
        // sign-in.
        Host.Start(false);
        Host.SignIn();
        Assert.Equal("13", GlobeClass.ProductMenuNodes[2].Attributes["tid"].Value);
        string xml = GlobeClass.GetXml_Path() + "/products_content.xml", good = File.ReadAllText(xml);
        // Dropping the title attribute of product XD-102 makes the content file invalid.
        // SetProductMenuAndContent then leaves ProductDictionary null instead of building a
        // partial dictionary.
        File.WriteAllText(xml, good.Replace(" title=\"XD-102\"", ""));
        GlobeClass.ProductDictionary = null;
        GlobeClass.SetProductMenuAndContent();
        Assert.Null(GlobeClass.ProductDictionary);
        // The good XML is written back before the reload, so the file stays intact for later
        // tests.
        File.WriteAllText(xml, good);
        GlobeClass.SetProductMenuAndContent();
        Assert.Equal(3, GlobeClass.ProductDictionary.Count);
        // Product file paths are read after ResetProductContent, so that call fills in the
        // per-product File_Path, accessory and effect lists.
        GlobeClass.ResetProductContent();
        ProductData p = GlobeClass.ProductDictionary["101"];
        Assert.Equal(Host.Data + "/Files/1/uploadfile/XD-101.bluec", p.File_Path);
        Assert.Equal("LED光源", ((PeiJian)p.PeiJianList[0]).Name);
        Assert.Equal(2, GlobeClass.ProductDictionary["103"].XiaoGuoList.Count);
        GlobeClass.LoadChamferZFData();
        Assert.Equal(GlobeClass.GetZF_Path() + "/ZF-1_b.jpg", GlobeClass.ChamferZFList[0].BigImage);
        GlobeClass.GetHXLayout();
        Assert.Equal(2, ((XmlNode)GlobeClass.HXLayout["1"]).ChildNodes.Count);
        GlobeClass.GetLayoutMove();
        Assert.Equal(new Vector3(-160, 80, 0), GlobeClass.LayoutMoves[0].MoveList[1].Position);
        GlobeClass.GetSceneType();
        Assert.Equal("卧室", GlobeClass.SceneTypeNodes[1].Attributes["title"].Value);
        // Role "5" makes GetProduct_Path point at the user's own folder instead of a brand folder.
        UserDataHelper.Role = "5";
        Assert.Equal(Host.Data + "/Files/user/tester", GlobeClass.GetProduct_Path());
        // The expected value is the standard MD5 digest of "abc" in lowercase hex.
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", GlobeClass.MD5Encrypt("abc"));
    }

    [Fact]
    public void DesRoundTripAndFailure()
    {
        // DES needs an 8-byte key, and "CHANGEME" is exactly 8 ASCII bytes, so this round trip
        // works even with non-ASCII input.
        string e = GlobeClass.EncryptDES("密码abc", "CHANGEME");
        Assert.NotEqual("密码abc", e);
        Assert.Equal("密码abc", GlobeClass.DecryptDES(e, "CHANGEME"));
        // A key shorter than 8 bytes makes encryption fail, and EncryptDES then returns its input
        // unchanged instead of throwing.
        Assert.Equal("x", GlobeClass.EncryptDES("x", "short"));
        // Text that is not valid ciphertext likewise comes back unchanged from DecryptDES.
        Assert.Equal("not des", GlobeClass.DecryptDES("not des", "CHANGEME"));
    }

    [Fact]
    public void UrlParameter()
    {
        string url = "http://h/front/?a=Product&brandid=1&id=101";
        Assert.Equal("101", GlobeClass.GetUrlParameter(url, "id"));
        Assert.Equal("1", GlobeClass.GetUrlParameter(url, "brandid"));
        Assert.Equal("Product", GlobeClass.GetUrlParameter(url, "a"));
        // A parameter missing from the query string yields an empty string, not null.
        Assert.Equal("", GlobeClass.GetUrlParameter(url, "type"));
    }

    [Fact]
    public void UnixTime()
    {
        // 86400 seconds is one day, so the result is midnight of 2 January 1970 UTC, shown in
        // local time.
        Assert.Equal(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc).ToLocalTime(), GlobeClass.UnixToDateTime("86400"));
        Assert.Equal("1500000000", GlobeClass.DateTimeToUnix(GlobeClass.UnixToDateTime("1500000000")));
        // A non-numeric timestamp yields DateTime.MinValue, not an exception.
        Assert.Equal(DateTime.MinValue, GlobeClass.UnixToDateTime("x"));
    }

    [Fact]
    public void VectorAndColourText()
    {
        Vector3 v = new Vector3(1.5f, -2, 0.25f);
        // Vector text in "0.000" format, for example "(1.500, -2.000, 0.250)", must parse back to
        // the exact vector.
        Assert.Equal(v, GlobeClass.StringToVector3(v.ToString("0.000")));
        Assert.Equal(new Vector2(800, 600), GlobeClass.StringToVector2(new Vector2(800, 600).ToString("0.000")));
        Color c = new Color(1, 0.5f, 0.25f, 1);
        Assert.Equal(c, GlobeClass.StringToColor(c.ToString()));
    }

    [Fact]
    public void ImageViewerSavesAndPicks()
    {
        Host.Start(false);
        // The source picture is loaded from the test output folder, not from Host.Data.
        string pic = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "brand/1/uploadfile/XD-101_s.png");
        Assert.True(ImageViewer.SaveImage(File.ReadAllBytes(pic), "a"));
        // Saving raw bytes shows a message that contains the gallery folder path.
        Assert.True(Host.Shows(Host.Data + "/Gallery"));
        ImageViewer.SaveImage(pic, "b");
        Assert.True(Host.Shows("保存成功") && File.Exists(Host.Data + "/Gallery/b.jpg"));
        Texture2D got = null;
        ElicitIce.ImagePicker.PickedPicture = pic;
        ImageViewer.GetImageForPhoto(t => got = t, null);
        // The picker callback runs asynchronously, so the test waits until a texture arrives.
        Host.Until(() => got != null);
        got = null;
        ImageViewer.GetImageForCamera(t => got = t);
        Host.Until(() => got != null);
        // The camera path must not leave a copy of the picked file in the External folder.
        Assert.False(File.Exists(Host.Data + "/External/XD-101_s.png"));
        ElicitIce.ImagePicker.PickedPicture = null;
        ImageViewer.GetImageForPhoto(t => { }, null);
        // With no picked picture, the failure prompt appears and the callback receives nothing.
        Host.Confirm("获取图片失败");
        // Appending "x" names a file that does not exist, which triggers the save-failure prompt.
        ImageViewer.SaveImage(pic + "x", "c");
        Host.Confirm("保存失败");
    }

    [Fact]
    public void JsonHelperArrays()
    {
        string j = JPush.JsonHelper.ToJson(new[] { "a", "b" });
        // JsonHelper wraps a bare array in an object with an Items field, so it can go through a
        // serializer that only accepts objects.
        Assert.Equal("{\"Items\":[\"a\",\"b\"]}", j);
        Assert.Equal(new[] { "a", "b" }, JPush.JsonHelper.FromJson<string>(j));
        Assert.Equal("{\"Items\":[1,2]}", JPush.JsonHelper.ToJson(new List<int> { 1, 2 }));
        // Pretty-printed output (the true flag) must still parse back to the same array.
        Assert.Equal(new[] { 1, 2 }, JPush.JsonHelper.FromJson<int>(JPush.JsonHelper.ToJson(new[] { 1, 2 }, true)));
        Assert.Equal("x", JPush.JsonHelper.FromJson<MySaveFile>(JPush.JsonHelper.ToJson(new[] { new MySaveFile { Image = new byte[] { 7 }, Xml = "x" } }))[0].Xml);
    }

    [Fact]
    public void WaitingBoxWaitsAndCloses()
    {
        Host.Start();
        WWWForm form = new WWWForm();
        form.AddField("a", "xieyi");
        string got = null;
        UguiWaitingBox.Show("加载中...", new WWW(GlobeClass.NetworkApi, form), w => got = w.text);
        Assert.True(Host.Shows("加载中..."));
        // The request goes to the live NetworkApi, so the test waits for a non-empty reply.
        Host.Until(() => got != null);
        Assert.NotEmpty(got);
        var calls = new List<string>();
        WWW first = new WWW(GlobeClass.NetworkApi, form), second = new WWW(GlobeClass.NetworkApi, form);
        UguiWaitingBox.Show("加载中...", first, w => calls.Add("1" + (w == first)));
        UguiWaitingBox.Show("加载中...", second, w => calls.Add("2" + (w == second)));
        Host.Until(() => calls.Count == 2);
        Engine.Frames(2);
        // Both callbacks must each receive their own WWW even when the boxes overlap. They are
        // sorted because the two requests may finish in either order.
        Assert.Equal(new[] { "1True", "2True" }, calls.OrderBy(c => c));
        bool closed = false;
        UguiWaitingBox.Show("下载中...", new WWW("http://127.0.0.1:1/none"), w => { }, () => closed = true);
        GameObject box = UguiWaitingBox.WaitingBox, close = box.transform.Find("Panel/Close").gameObject;
        // After 1490 frames the close button is still hidden. It becomes clickable only in the
        // next 20 frames, which sets the minimum wait before a stuck download can be cancelled.
        Engine.Frames(1490);
        Assert.False(close.activeSelf);
        Engine.Frames(20);
        Host.Click(box, "Panel/Close");
        // Clicking Close runs the close callback and destroys the box, so the Unity reference
        // compares equal to null.
        Assert.True(closed && box == null);
    }

    /// <summary>
    /// Sends one drag event. It sets either an absolute pointer position or, when delta is true, a
    /// relative movement, because some handlers read only one of the two.
    /// </summary>
    static void Drag(Transform t, float x, float y, bool delta = false)
    {
        var e = new PointerEventData(null);
        if (delta) e.delta = new Vector2(x, y); else e.position = new Vector2(x, y);
        ExecuteEvents.Execute(t.gameObject, e, ExecuteEvents.dragHandler);
    }

    [Fact]
    public void SmallComponentsWork()
    {
        Host.Start(false);
        GameObject root = Host.Scene("Parts");
        Func<string, Transform> T = root.transform.Find;
        // The Tag rect is 10 wider than its layout preferred width (48 against 38).
        Assert.Equal(48, T("Tag").GetComponent<RectTransform>().sizeDelta.x);
        Assert.Equal(38, T("Tag").GetComponent<LayoutElement>().preferredWidth);
        // Vertical text puts a line break between the characters.
        Assert.Equal("灯\n饰", T("Vert").GetComponent<Text>().text);
        Button btn = T("Btn").GetComponent<Button>(), got = null;
        T("Btn").GetComponent<ButtonClick>().ButtonOnClick += b => got = b;
        Host.Click(root, "Btn");
        Assert.Same(btn, got);
        Image img = T("Btn").GetComponent<Image>();
        ExecuteEvents.Execute(btn.gameObject, new PointerEventData(null), ExecuteEvents.pointerEnterHandler);
        Assert.Equal(Color.green, img.color);
        btn.interactable = false;
        Engine.Frame();
        // A disabled button shows black, even while the pointer is still over it.
        Assert.Equal(Color.black, img.color);
        ExecuteEvents.Execute(btn.gameObject, new PointerEventData(null), ExecuteEvents.pointerExitHandler);
        btn.interactable = true;
        Engine.Frame();
        Assert.Equal(Color.white, img.color);
        // A Button with ColorAnim but no Image must handle enter and exit events without throwing.
        GameObject bare = new GameObject("Bare", typeof(Button), typeof(ColorAnim));
        Engine.Frame();
        ExecuteEvents.Execute(bare, new PointerEventData(null), ExecuteEvents.pointerEnterHandler);
        ExecuteEvents.Execute(bare, new PointerEventData(null), ExecuteEvents.pointerExitHandler);
        NavigationBase nav = T("Nav").GetComponent<NavigationBase>();
        nav.Right = Sprite.Create(null, default, default);
        nav.SetType(NavigationBase.NavigationType.Right);
        Assert.Same(nav.Right, T("Nav").GetComponent<Image>().sprite);
        Material[] mats = T("Zhuan").GetComponent<MeshRenderer>().materials;
        ConventionMode conv = T("Zhuan").GetComponent<ConventionMode>();
        Texture2D tex = new Texture2D(1, 1);
        conv.SetTexture(tex);
        conv.SetZhuanfengcolor(Color.green);
        // SetTexture affects only material 0, and SetZhuanfengcolor affects only material 1.
        Assert.True(mats[0].mainTexture == tex && mats[1].mainTexture == null);
        Assert.True(mats[1].color == Color.green && mats[0].color == Color.white);
        conv.NoZhuanFeng = true;
        // With NoZhuanFeng set, SetZhuanfengcolor does nothing, so material 1 keeps green.
        conv.SetZhuanfengcolor(Color.black);
        Assert.Equal(Color.green, mats[1].color);
    }

    [Fact]
    public void DragPointerAndMouseComponents()
    {
        Host.Start(false);
        GameObject root = Host.Scene("Parts");
        Transform win = root.transform.Find("Win");
        ExecuteEvents.Execute(win.gameObject, new PointerEventData(null) { position = new Vector2(512, 384) }, ExecuteEvents.pointerDownHandler);
        // Pressing on the window moves it to the last sibling, so it draws on top.
        Assert.Same(win, root.transform.GetChild(root.transform.childCount - 1));
        Drag(win, 612, 384);
        // Positions are taken relative to the centre at 512: 612 minus 512 gives 100.
        Assert.Equal(100, win.localPosition.x);
        Drag(win, 2000, 0);
        // Dragging to (2000, 0) would give a raw x of 1488, but the window is clamped to (412,
        // -334) to keep it on screen.
        Assert.Equal(new Vector3(412, -334, 0), win.localPosition);
        Input.mousePosition = new Vector3(512, 384);
        Assert.True(IPointerOverUI.Instance.IsPointerOverUIObject());
        Input.mousePosition = new Vector3(5, 5);
        Assert.False(IPointerOverUI.Instance.IsPointerOverUIObject());
        Assert.True(IPointerOverUI.Instance.IsPointerOverUIObject(root.GetComponent<Canvas>(), new Vector2(512, 384)));
        Input.SetMouseButton(0, true);
        Engine.Frame();
        // On the first frame with the button held there is no earlier position, so both moves are
        // 0.
        Assert.Equal(0, MouseMoveClass.MoveX() + MouseMoveClass.MoveY());
        Input.mousePosition = new Vector3(55, -15);
        Engine.Frame();
        // Moving from (5, 5) to (55, -15) is a delta of (50, -20), reported as (5, -2), a tenth of
        // the pixel delta.
        Assert.Equal(5, MouseMoveClass.MoveX(), 3);
        Assert.Equal(-2, MouseMoveClass.MoveY(), 3);
        GameObject m = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("LightMode"), root.transform);
        m.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 200);
        Engine.Frame();
        ExecuteEvents.Execute(m, new PointerEventData(null), ExecuteEvents.pointerEnterHandler);
        Engine.Frame();
        Transform size = m.transform.Find("Rect/Size");
        // Hovering sizes the Rect/Size handle to a height of 120 for a 400 by 200 element.
        Assert.Equal(120, size.GetComponent<RectTransform>().sizeDelta.y, 3);
        Drag(size, -3, 0, true);
        // A drag delta of -3 scales the element down to 0.95, and the next drag of (3, -1) brings
        // it back to 1.
        Assert.Equal(0.95f, m.transform.localScale.x, 3);
        Drag(size, 3, -1, true);
        Assert.Equal(1, m.transform.localScale.x, 3);
    }
}
