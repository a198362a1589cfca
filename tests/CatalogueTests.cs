/*
 * Runs the PeiDeng catalogue scene from end to end and checks what the user would see. Most tests
 * call Open, then wait through Tiles until the paged product grid settles on an exact list of tile
 * names. After that they drive clicks, typing and camera frames, and check texts, toggles, local
 * files and the server's data.xml. The sample brand supplies products 101 to 103, and the expected
 * tile lists depend on that data. The two favourite tests differ only in whether Host.Account runs
 * before signing in, and the server's answer changes with it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class CatalogueTests
{
    /// <summary>
    /// Shared setup: Host.Start, then Host.SignIn, then the PeiDeng scene. The returned root is the
    /// base for every relative path the tests click.
    /// </summary>
    static GameObject Open()
    {
        Host.Start();
        Host.SignIn();
        return Host.Scene("PeiDeng");
    }

    /// <summary>
    /// Polls until the Block overlay is hidden and the active children of Panel/Page/List carry
    /// exactly these names, in this order. Inactive pooled tiles are ignored, so only what is shown
    /// counts; SequenceEqual makes both order and count matter.
    /// </summary>
    static void Tiles(GameObject p, params string[] ids)
    {
        Host.Until(() => !p.transform.Find("Panel/Page/Block").gameObject.activeSelf && p.transform.Find("Panel/Page/List").Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name).SequenceEqual(ids));
    }

    [Fact]
    public void SeriesTreeFillsPagedGrid()
    {
        GameObject p = Open();
        Tiles(p, "101", "102");
        // Opening the filter shows the first series, where 吊灯 is listed but 水晶吊灯 is not yet. It
        // appears only after node 12 is opened and 13 chosen, and then the grid narrows to 103.
        Host.Click(p, "Panel/Filter");
        Assert.True(Host.Shows("编号：XD-101") && Host.Shows("吊灯") && !Host.Shows("水晶吊灯"));
        Host.Click(p, "FilterPanel/Tree/12");
        Host.Click(p, "FilterPanel/Tree/13");
        Tiles(p, "103");
        Assert.True(Host.Shows("水晶吊灯"));
        Engine.Frames(15);
        Host.Click(p, "FilterBlocker");
        Host.Until(() => !p.transform.Find("FilterPanel").gameObject.activeSelf);
    }

    [Fact]
    public void SearchByNameAndByQRCode()
    {
        GameObject p = Open();
        // The QR button reads its frame from FramePath. The PNG written here encodes the same
        // product URL form that the server's product action answers, with id 102 and brand 1.
        DeviceCamera.FramePath = Host.Data + "/qr.png";
        File.WriteAllBytes(DeviceCamera.FramePath, QRTool.CreatQRTextureForString(GlobeClass.NetworkUrl + "/front/?a=product&id=102&brandid=1", true).EncodeToPNG());
        Host.Click(p, "Panel/QR");
        Tiles(p, "102");
        // A scan fills the search box with the product number and closes the viewer.
        Assert.Equal("XD-102", p.transform.Find("Panel/Search").GetComponent<InputField>().text);
        Assert.Null(GameObject.Find("QRViewer"));
    }

    [Fact]
    public void DetailShowsPicturesQRAndBigPicture()
    {
        GameObject p = Open();
        Tiles(p, "101", "102");
        Host.Click(p, "Panel/Page/List/101");
        // Opening a tile hides the grid Panel. The picture buttons then come in the order product,
        // effect pictures, accessory pictures.
        Transform c = p.transform.Find("Content"), list = c.Find("ButtonList/Viewport/List");
        Host.Until(() => c.Find("Image").gameObject.activeSelf);
        Assert.False(p.transform.Find("Panel").gameObject.activeSelf);
        Assert.Equal(new[] { "product", "xiaoguo0", "peijian0" }, list.Cast<Transform>().Select(t => t.name));
        Assert.True(Host.Shows("吸顶灯") && Host.Shows("500×500mm") && c.Find("ButtonList").GetComponent<ScrollRect>().horizontal);
        Assert.Equal(256, c.Find("QrCodeImage").GetComponent<RawImage>().texture.width);
        Assert.NotNull(c.Find("Image").GetComponent<Image>().sprite);
        // Choosing an accessory picture turns the product toggle off, so only one picture button
        // is on at a time.
        Host.Click(p, "Content/ButtonList/Viewport/List/peijian0");
        Assert.False(list.Find("product").GetComponent<Toggle>().isOn);
        // The big-picture view shows the selected accessory's number and size, not the lamp's.
        Host.Click(p, "Content/Image");
        Assert.Equal("产品编号：LED光源        产品尺寸：24W", GameObject.Find("uguiShowProduct").GetComponent<uguiShowProduct>().ShowText.text);
        Host.Click(p, "Content/Back");
        Assert.True(p.transform.Find("Panel").gameObject.activeSelf && !c.gameObject.activeSelf);
    }

    [Fact]
    public void FavouriteGoesToFileAndServerAndFilters()
    {
        Host.Start();
        // Host.Account runs before signing in.
        // FavouritesFileIsReadOnceEachAndUnfavouriteLeavesTheView skips it, and there the server
        // answers 用户不存在 to the same tap.
        Host.Account();
        Host.SignIn();
        GameObject p = Host.Scene("PeiDeng");
        Tiles(p, "101", "102");
        // Tap fires the pointer click handler on the Collection toggle itself.
        Tap(p, "Panel/Page/List/102/Collection");
        // The exact string depends on the attribute order the server's Add writes (user, brand,
        // product) and on XmlDocument's " />" formatting.
        Host.Until(() => Host.ServerFile("data.xml").Contains("<favorite user=\"tester\" brand=\"1\" product=\"102\" />"));
        Host.Until(() => Host.Shows("收藏成功"));
        Assert.Contains("<xml id=\"102\" />", File.ReadAllText(GlobeClass.GetUserProduct_Path() + "/ProductCollection.xml"));
        Host.Click(p, "Panel/Favourites");
        Tiles(p, "102");
        // Unticking the Favourites toggle brings back the full grid.
        p.transform.Find("Panel/Favourites").GetComponent<Toggle>().isOn = false;
        Tiles(p, "101", "102");
    }

    [Fact]
    public void ShareAndSaveQRPicture()
    {
        GameObject p = Open();
        Tiles(p, "101", "102");
        Host.Click(p, "Panel/Page/List/102");
        Host.Until(() => Host.Shows("400×400mm"));
        Host.Click(p, "Content/Share");
        // Share gets the brand name, the product's web URL and the small image named
        // <number>_s.png.
        Assert.Equal(new[] { "示例灯饰", GlobeClass.NetworkUrl + "/front/?a=product&id=102&brandid=1", GlobeClass.GetProduct_Path() + "/XD-102_s.png" }, new[] { ShareSheet.LastText, ShareSheet.LastUrl, ShareSheet.LastImagePath });
        Host.Click(p, "Content/SaveQR");
        Host.Until(() => Host.Shows("二维码保存成功"));
        Texture2D t = new Texture2D(1, 1);
        // The saved QR picture must decode as an image that is taller than it is wide.
        Assert.True(t.LoadImage(File.ReadAllBytes(Host.Data + "/Gallery/XD-102.jpg")) && t.height > t.width);
    }

    [Fact]
    public void RefreshThenGoToSceneWithProduct()
    {
        GameObject p = Open();
        Tiles(p, "101", "102");
        string xml = GlobeClass.GetXml_Path() + "/products_content.xml";
        // Only the product number in the local catalogue is changed. Tile names stay 101 and 102,
        // so Refresh must reread the file for the new label to show.
        File.WriteAllText(xml, File.ReadAllText(xml).Replace("XD-101", "XD-201"));
        Host.Click(p, "Panel/Refresh");
        Tiles(p, "101", "102");
        Assert.True(Host.Shows("编号：XD-201"));
        Host.Click(p, "Panel/Page/List/101");
        Host.Click(p, "Content/Scene");
        // Choosing scene 2 in SceneViewer loads DIY with product 101 and that scene's background.
        Host.Click(GameObject.Find("SceneViewer"), "Panel/List/2");
        Engine.Frame();
        Assert.True(SceneManager.GetSceneByName("DIY").isLoaded);
        Assert.Equal(new[] { "101", "2", "JXWS120" }, new[] { ProductController.ProductId, MainController.SceneId, MainController.DefaultBackGroud.name });
    }

    [Fact]
    public void FloorPlanHotspotOpensDIY()
    {
        GameObject p = Open();
        var pts = new List<HXFPointInformation> { new HXFPointInformation(new Vector2(10, 20), "a", "卧室"), new HXFPointInformation(new Vector2(90, 20), "b", "客厅") };
        // Builds the floor plan from an 800×600 image with two hotspots. The base takes that size,
        // and each hotspot's anchoredPosition equals its given point.
        p.transform.Find("1").GetComponent<HXBase>().CreatBase(new HXFile(File.ReadAllBytes(GlobeClass.GetScene_Path() + "/JXKT110.jpg"), new Vector2(800, 600), pts));
        Assert.Equal(new Vector2(800, 600), p.transform.Find("1").GetComponent<RectTransform>().sizeDelta);
        Assert.Equal(new Vector2(90, 20), p.transform.Find("1/b").GetComponent<RectTransform>().anchoredPosition);
        Host.Click(p, "1/b");
        Engine.Frame();
        Assert.True(SceneManager.GetSceneByName("DIY").isLoaded);
        // HideSceneName records PeiDeng as the scene to return to from DIY.
        Assert.Equal(new[] { "1", "JXKT110", "PeiDeng" }, new[] { MainController.SceneId, MainController.DefaultBackGroud.name, GlobeClass.HideSceneName });
    }

    /// <summary>
    /// Sends a click straight to the object's pointer click handler.
    /// </summary>
    static void Tap(GameObject p, string path)
    {
        ExecuteEvents.Execute(p.transform.Find(path).gameObject, new PointerEventData(null), ExecuteEvents.pointerClickHandler);
    }

    /// <summary>
    /// Inclusive range as strings: R(1, 5) gives "1" to "5", which is b - a + 1 items.
    /// </summary>
    static string[] R(int a, int b)
    {
        return Enumerable.Range(a, b - a + 1).Select(i => "" + i).ToArray();
    }

    [Fact]
    public void PagesTurnOneAtATimeWithinBounds()
    {
        GameObject p = Open();
        Tiles(p, "101", "102");
        ProductPage page = p.GetComponentInChildren<ProductPage>();
        Assert.Equal(5, page.pageItems);
        // With 5 items per page, 12 items make the pages 1–5, 6–10 and 11–12. Pro on the first
        // page and Next on the last change nothing.
        page.SetItems(new ArrayList(R(1, 12).Select(i => new ProductData(i, "", "", i, "", "", "", "", new ArrayList(), new ArrayList())).ToArray()));
        Tiles(p, R(1, 5));
        Host.Click(p, "Panel/Page/Pro");
        Host.Click(p, "Panel/Page/Next");
        Host.Click(p, "Panel/Page/Next");
        Tiles(p, R(6, 10));
        Host.Click(p, "Panel/Page/Next");
        Tiles(p, "11", "12");
        Host.Click(p, "Panel/Page/Next");
        Tiles(p, "11", "12");
        page.DeleteItem(p.transform.Find("Panel/Page/List/11").gameObject);
        Tiles(p, "12");
        // Deleting the last item of the final page drops the grid back to the previous full page.
        page.DeleteItem(p.transform.Find("Panel/Page/List/12").gameObject);
        Tiles(p, R(6, 10));
        Host.Click(p, "Panel/Page/Pro");
        Tiles(p, R(1, 5));
    }

    [Fact]
    public void SearchMatchesPartOfNameInAnyCase()
    {
        GameObject p = Open();
        // "d-1" matches XD-101 to 103, which shows the search ignores case and matches part of the
        // name.
        Host.Type(p, "Panel/Search", "d-1");
        Tiles(p, "101", "102", "103");
        Host.Type(p, "Panel/Search", "");
        // A search with no match raises the confirmation and leaves all three tiles shown.
        Host.Type(p, "Panel/Search", "XD-3");
        Host.Confirm("没有搜索到符合条件的产品！");
        Tiles(p, "101", "102", "103");
        DeviceCamera.FramePath = Host.Data + "/qr.png";
        // A scan from another host and a scan of an unknown id both close the viewer and leave the
        // grid unfiltered.
        foreach (string url in new[] { "http://other/front/?a=product&id=103", GlobeClass.NetworkUrl + "/front/?a=product&id=109" })
        {
            File.WriteAllBytes(DeviceCamera.FramePath, QRTool.CreatQRTextureForString(url, true).EncodeToPNG());
            Host.Click(p, "Panel/QR");
            Host.Until(() => GameObject.Find("QRViewer") == null);
            Tiles(p, "101", "102", "103");
        }
    }

    [Fact]
    public void FavouritesFileIsReadOnceEachAndUnfavouriteLeavesTheView()
    {
        Host.Start();
        Host.SignIn();
        string file = GlobeClass.GetUserProduct_Path() + "/ProductCollection.xml";
        // Product 103 is listed twice in this file.
        File.WriteAllText(file, "<note><xml id=\"101\"/><xml id=\"103\"/><xml id=\"103\"/></note>");
        GameObject p = Host.Scene("PeiDeng");
        Tiles(p, "101", "102");
        Toggle t = p.transform.Find("Panel/Page/List/101/Collection").GetComponent<Toggle>();
        // Toggles start from the local file: 101 is on, 102 is off.
        Assert.True(t.isOn && !p.transform.Find("Panel/Page/List/102/Collection").GetComponent<Toggle>().isOn);
        Tap(p, "Panel/Page/List/102/Collection");
        // This test has no Host.Account, so the server has no such user and refuses the favourite.
        Host.Until(() => Host.Shows("用户不存在"));
        Host.Click(p, "Panel/Favourites");
        // 103 gives one tile despite its duplicate entry, and 102 is shown although the server
        // refused it.
        Tiles(p, "101", "102", "103");
        // Unfavouriting in the favourites view removes the tile, shows the message and drops 101
        // from the file.
        t.isOn = false;
        Tiles(p, "102", "103");
        Assert.True(Host.Shows("取消收藏成功"));
        Assert.DoesNotContain("101", File.ReadAllText(file));
    }

    [Fact]
    public void TreeOpensFirstLeafAndTogglesChildren()
    {
        Host.Start();
        Host.SignIn();
        XmlDocument d = new XmlDocument();
        // Menu 9 hangs under parent 7 and is left out of the tree, which expects 20, 21, 22, 11.
        // Series 22 is the deepest first leaf, and it holds no products.
        d.LoadXml("<note><menu tid=\"20\" parentid=\"6\" title=\"甲\"/><menu tid=\"21\" parentid=\"20\" title=\"乙\"/><menu tid=\"22\" parentid=\"21\" title=\"丙\"/><menu tid=\"11\" parentid=\"6\" title=\"D\"/><menu tid=\"9\" parentid=\"7\" title=\"E\"/></note>");
        GlobeClass.ProductMenuNodes = d.DocumentElement.ChildNodes;
        GameObject p = Host.Scene("PeiDeng");
        Host.Confirm("该系列暂无产品");
        Host.Click(p, "Panel/Filter");
        Assert.Equal("22", p.GetComponentInChildren<MyTreeView>().FristSelectItemId);
        Assert.Equal(new[] { "20", "21", "22", "11" }, p.transform.Find("FilterPanel/Tree").Cast<Transform>().Select(t => t.name));
        Assert.True(Host.Shows("丙"));
        // Collapsing 20 hides both levels below it. Reopening it shows only 21, because 21 itself
        // stays collapsed.
        Host.Click(p, "FilterPanel/Tree/20");
        Assert.False(Host.Shows("乙") || Host.Shows("丙"));
        Host.Click(p, "FilterPanel/Tree/20");
        Assert.True(Host.Shows("乙") && !Host.Shows("丙"));
        Host.Click(p, "FilterPanel/Tree/11");
        Tiles(p, "101", "102");
    }
}
