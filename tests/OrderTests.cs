/*
 * Drives the DIY scene's plan saving, plan restoring and order form. Open signs in, places three
 * lights, sets ambient intensity to 0.7 and clicks Plan, which saves a plan folder and opens the
 * order window; the static s then holds the DIY root that all row, total and field helpers read
 * through. OpenPlan and Restore reopen plans through the PeiDeng plan list and reassign s to the
 * restored DIY. Tests check files under the user plan path, the plans table in UserScene.db, and
 * server files.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OrderTests
{
    /// <summary>
    /// Reassigned by Open and OpenPlan; the properties below read through it, so they always follow
    /// the latest DIY root.
    /// </summary>
    static GameObject s;
    static Transform Rows => s.transform.Find("OrderWindows/Product/ProductPanel/Viewport/List");
    static string Dir => GlobeClass.GetUserPlan_Path();
    static string Total => s.transform.Find("OrderWindows/Other/Total/TotalText").GetComponent<Text>().text;
    /// <summary>
    /// Both paths are relative to s; Adr ends with a slash so child names can be appended.
    /// </summary>
    const string Other = "OrderWindows/Other/Expenses/ExpensesInputField", Adr = "OrderWindows/Other/Address/";
    static GameObject Row(int i) => Rows.GetChild(i).gameObject;
    static string F(GameObject g, string path) => g.transform.Find(path).GetComponent<InputField>().text;

    static void Place(string name, int plan = 0)
    {
        // The part before * keys ProductDictionary, so "103*1" loads product 103; every light goes
        // to (10, 20, 0) at scale 0.8 under LightPanel with the given plan index.
        ModeTool.CreatModeObject(name, GlobeClass.ProductDictionary[name.Split('*')[0]].File_Path, new Vector3(10, 20, 0), Vector3.one * 0.8f, ProductController.Init.LightPanel, plan);
    }

    static void Open()
    {
        Host.Start();
        Host.SignIn();
        s = Host.Diy();
        AmbientController.Init.SetAmbientIntensity(0.7f, true);
        Place("101*0");
        Place("103*1", 1);
        Place("101*2");
        // A frame passes after placing so the lights exist before Plan is clicked, and another
        // after the order window shows.
        Engine.Frame();
        Host.Click(s, "UI/Buttons/Plan");
        Host.Until(() => s.transform.Find("OrderWindows").gameObject.activeSelf);
        Engine.Frame();
    }

    [Fact]
    public void PlanSavedAndOrderOpened()
    {
        Open();
        string plan = Directory.GetDirectories(Dir).Single();
        Assert.True(File.Exists(plan + "/SceneImage.jpg"));
        string xml = File.ReadAllText(plan + "/ProgramList.xml");
        // The saved XML holds version, ambient intensity and each product with three-decimal
        // vectors and its plan index.
        Assert.Contains("<note version='4.0'><ambient intensity='0.7' /><product name='101*0' position='(10.000, 20.000, 0.000)' rotation='0.000' scale='(0.800, 0.800, 0.800)' planindex='0'", xml);
        Assert.Contains("scale='(0.800, 0.800, 0.800)' planindex='1'", xml);
        var row = DataHelper.Execute(GlobeClass.GetUser_FilePath() + "/UserScene.db", "SELECT * FROM plans").Rows.Cast<System.Data.DataRow>().Single();
        // The plans row holds folder name, "1" and scene JXKT110, then a yyyy-MM-dd HH:mm time
        // that must be within two minutes of now.
        Assert.Equal(new object[] { Path.GetFileName(plan), "1", "JXKT110" }, row.ItemArray.Take(3));
        Assert.InRange(DateTime.Now - DateTime.ParseExact((string)row[3], "yyyy-MM-dd HH:mm", null), TimeSpan.Zero, TimeSpan.FromMinutes(2));
        Assert.False(s.transform.Find("UI").gameObject.activeSelf);
        // Three lights give two order rows, because the two 101 lights share one row.
        Assert.Equal(new[] { "101", "103" }, Enumerable.Range(0, Rows.childCount).Select(i => Rows.GetChild(i).name));
        Assert.True(Host.Shows("编号：DD-103\n尺寸：800×600mm"));
        Assert.Equal(150, s.transform.Find("OrderWindows/Product/SceneImage").GetComponent<Image>().sprite.texture.height);
        Assert.Equal("0", Total);
    }

    // PeiDeng, then plan NAME picked from its plan list; returns the lights that DIY restores.
    static ModeBase[] OpenPlan(string name)
    {
        Host.Click(Host.Scene("PeiDeng"), "Plans");
        Host.Click(GameObject.Find("PlanViewer"), "Panel/List/" + name);
        // Two frames and the waiting box's removal must pass before the restored DIY and its
        // lights can be read.
        Engine.Frames(2);
        Host.Until(() => GameObject.Find("WaitingBoxCanvas") == null);
        s = GameObject.Find("DIY");
        return ProductController.Init.LightPanel.GetComponentsInChildren<ModeBase>();
    }

    [Fact]
    public void SavedPlanOpensFromTheList()
    {
        Open();
        ModeBase[] m = OpenPlan(Path.GetFileName(Directory.GetDirectories(Dir).Single()));
        Assert.Equal(new[] { "101*0", "103*1", "101*2" }, m.Select(x => x.name));
        Assert.True(m.All(x => x.transform.localPosition == new Vector3(10, 20, 0)));
        Assert.Equal(1, m[1].PlanIndex);
        Assert.Equal(0.7f, RenderSettings.ambientSkyColor.r);
        Assert.Equal("JXKT110", s.transform.Find("Back").GetComponent<RawImage>().texture.name);
    }

    // A plan of scene JXWS120 as an earlier save leaves it: its folder with ProgramList.xml and its row; then opened from the list.
    static ModeBase[] Restore(string xml)
    {
        // Naming the folder by XML length keeps two Restore calls with different texts in separate
        // folders.
        string name = "plan" + xml.Length;
        Directory.CreateDirectory(Dir + "/" + name);
        // The text is wrapped as "<note" + xml + "</note>", so ">" yields an empty note.
        File.WriteAllText(Dir + "/" + name + "/ProgramList.xml", "<note" + xml + "</note>");
        UserDataHelper.InsertPlan(name, "2", "JXWS120", "2026-01-02 19:08");
        return OpenPlan(name);
    }

    [Fact]
    public void PlanListAndBothFormats()
    {
        Host.Start();
        Host.SignIn();
        // "gone" has a plans row but no folder, which later produces the missing-file message.
        UserDataHelper.InsertPlan("gone", "1", "JXKT110", "2026-01-02 09:15");
        Assert.Empty(Restore(">"));
        Assert.Equal("JXWS120", s.transform.Find("Back").GetComponent<RawImage>().texture.name);
        // With no lights, Plan saves nothing and keeps the UI open, so the folder count stays at
        // one.
        Host.Click(s, "UI/Buttons/Plan");
        Engine.Frame();
        Assert.Single(Directory.GetDirectories(Dir));
        Assert.True(s.transform.Find("UI").gameObject.activeSelf);
        Host.Click(Host.Scene("PeiDeng"), "Plans");
        // The plan list shows newest first: the Restore row before the older "gone" row.
        Assert.Equal(new[] { "2026-01-02 19:08", "2026-01-02 09:15" }, GameObject.Find("PlanViewer").GetComponentsInChildren<Text>().Select(t => t.text));
        Host.Click(GameObject.Find("PlanViewer"), "Panel/List/gone");
        Host.Confirm("文件不存在");
        Assert.Null(GameObject.Find("DIY"));
        // Product 999 is unknown and skipped; 101*6 has no rotation, so it restores at 0 degrees.
        var m = Restore(" version='4.0'><ambient intensity='0.6' /><product name='999*1' /><product name='103*4' position='(5.000, -7.500, 0.000)' rotation='30.000' scale='(1.200, 1.200, 1.200)' planindex='1' intensity='2.500' range='8.000' isopenlight='False'></product><product name='101*6' position='(1, 2, 0)' scale='(1, 1, 1)' intensity='1' range='3' isopenlight='True'/>");
        Assert.Equal(new[] { "103*4", "101*6" }, m.Select(x => x.name));
        Assert.Equal(0.6f, RenderSettings.ambientSkyColor.r);
        Assert.Equal(new Vector3(5, -7.5f, 0), m[0].transform.localPosition);
        Assert.Equal(1.2f, m[0].transform.localScale.x, 3);
        Assert.Equal(30f, m[0].transform.rotation.eulerAngles.z, 2);
        Assert.Equal(1, m[0].PlanIndex);
        Assert.Equal(0f, m[1].transform.rotation.eulerAngles.z);
        // isopenlight False leaves every light disabled while intensity and range are applied.
        Assert.True(m[0].Lights.All(l => l.intensity == 2.5f && l.range == 8 && !l.enabled) && m[0].Lights.Count > 0);
        // gi ends one above the highest restored index: 7 after 101*6, and 3 after 101*2 below.
        Assert.Equal(7, ProductDrag.gi);
        // A note with light elements and no version is also read; planindex is absent, so it stays
        // 0, and color is applied.
        m = Restore("><ambient intensity='0.4' /><light name='101*2' position='(3, 4, 0)' rotation='90' scale='(0.5, 0.5, 0.5)' intensity='1.5' range='6' isopenlight='True' color='RGBA(1.000, 0.500, 0.000, 1.000)' />");
        Assert.Equal("101*2", m.Single().name);
        Assert.Equal(0.4f, RenderSettings.ambientSkyColor.r);
        Assert.Equal(0, m[0].PlanIndex);
        Assert.True(m[0].Lights.All(l => l.color == new Color(1, 0.5f, 0, 1) && l.intensity == 1.5f && l.enabled) && m[0].Lights.Count > 0);
        Assert.Equal(3, ProductDrag.gi);
    }

    [Fact]
    public void PriceQuantityAndTotalRules()
    {
        Open();
        GameObject a = Row(0), b = Row(1);
        // Prices keep two decimals without rounding and drop leading zeros: "012.345" becomes
        // "12.34"; "03" becomes 3 and Add raises it to 4.
        Host.Type(a, "PriceInputField", "012.345");
        Assert.Equal("12.34", F(a, "PriceInputField"));
        Host.Type(a, "SumInputField", "03");
        Assert.Equal("3", F(a, "SumInputField"));
        Host.Click(a, "Add");
        Host.Type(b, "PriceInputField", "0.5");
        Host.Type(b, "SumInputField", "0");
        // Minus on 0 gives 1, so quantity never falls below 1.
        Host.Click(b, "Minus");
        Assert.Equal("1", F(b, "SumInputField"));
        // 12.34 × 4 + 0.5 × 1 = 49.86; adding other expenses 5.55 gives 55.41.
        Assert.Equal("49.86", Total);
        Host.Type(s, Other, "05.555");
        Assert.Equal("5.55", F(s, Other));
        Assert.Equal("55.41", Total);
        Host.Type(b, "PriceInputField", "");
        Host.Type(s, Other, "");
        // Emptied price and expense fields show "0", and the total drops to 12.34 × 4 = 49.36.
        Assert.Equal("00", F(b, "PriceInputField") + F(s, Other));
        Assert.Equal("49.36", Total);
        Host.Type(b, "SumInputField", "999999");
        // Add at 999999 leaves the quantity at 999999.
        Host.Click(b, "Add");
        Assert.Equal(999999, b.GetComponent<OrderProduct>().Sum);
        Host.Type(a, "NoteInputField", "白色*2");
        // The asterisk is removed, since it separates fields in the submitted product string.
        Assert.Equal("白色2", a.GetComponent<OrderProduct>().Note);
    }

    [Fact]
    public void CustomerAddedPickedAndEdited()
    {
        Open();
        Host.Account();
        foreach (var f in new[] { "Name:张三:请输入姓名", "Phone:13800000000:请输入联系电话", "Address:北京路1号:请输入地址" })
        {
            // Each empty field raises its prompt; one field is filled per pass until Add succeeds.
            Host.Click(s, Adr + "AddressEditor/Add");
            Host.Confirm(f.Split(':')[2]);
            Host.Type(s, Adr + "AddressEditor/" + f.Split(':')[0] + "InputField", f.Split(':')[1]);
        }
        Host.Click(s, Adr + "AddressEditor/Add");
        Host.Confirm("是否将信息添加到客户列表");
        Host.Confirm("客户添加成功");
        Assert.Contains("<customer user=\"tester\" name=\"张三\" phone=\"13800000000\" address=\"北京路1号\" />", Host.ServerFile("data.xml"));
        Host.Click(s, Adr + "AddressInformation/Edit");
        Assert.True(s.transform.Find(Adr + "AddressEditor").gameObject.activeSelf);
        // Edit reopens the editor but leaves CustomerName empty until a customer is picked by
        // phone from the list.
        Assert.Equal("", OrderController.Init.CustomerName);
        Host.Click(s, Adr + "AddressEditor/Pick");
        Host.Until(() => GameObject.Find("CustomerViewer/Panel/List/13800000000"));
        Host.Click(GameObject.Find("CustomerViewer"), "Panel/List/13800000000");
        Assert.True(Host.Shows("姓名：张三    联系电话：13800000000\n地址：北京路1号"));
        Assert.Equal("张三", OrderController.Init.CustomerName);
    }

    [Fact]
    public void DeliveryWayDeleteAndAddProducts()
    {
        Open();
        Toggle w0 = s.transform.Find("OrderWindows/Other/Way/0").GetComponent<Toggle>(), w1 = w0.transform.parent.Find("1").GetComponent<Toggle>();
        Host.Click(s, "OrderWindows/Other/Way/1");
        // The chosen way's toggle becomes non-interactable and the other is switched off but
        // clickable.
        Assert.True(OrderController.Init.Way == "1" && !w1.interactable && w0.interactable && !w0.isOn);
        Host.Click(s, "OrderWindows/Other/Way/0");
        Assert.True(OrderController.Init.Way == "0" && w1.interactable && !w0.interactable);
        Host.Type(Row(0), "PriceInputField", "10");
        Host.Click(s, "OrderWindows/Product/ProductEditor/DeleteProductBtn");
        Assert.True(Row(1).transform.Find("DeletePanel").gameObject.activeSelf);
        Host.Click(Row(0), "DeletePanel/DeleteBtn");
        Host.Confirm("您确定要从列表中删除该产品吗");
        // Deleting row 0 leaves only 103, and the total returns to 0 because row 0 held the only
        // price.
        Assert.Equal("1031", Row(0).name + Rows.childCount);
        Assert.Equal("0", Total);
        Host.Click(s, "OrderWindows/Product/ProductEditor/Add");
        GameObject v = GameObject.Find("ProductViewer");
        Host.Until(() => v.transform.Find("Panel/List").childCount == 2);
        // The viewer lists two products, leaving out 103, which is already in the order.
        Assert.Null(v.transform.Find("Panel/List/103"));
        Host.Click(v, "Panel/Ok");
        Assert.True(Host.Shows("请选择产品"));
        Host.Click(v, "Panel/List/102");
        Host.Click(v, "Panel/Ok");
        Host.Until(() => Rows.childCount == 2);
        Assert.Equal("102", Row(1).name);
        Assert.True(Host.Shows("编号：XD-102\n尺寸：400×400mm"));
    }

    [Fact]
    public void OrderSubmitted()
    {
        Open();
        Host.Account();
        Host.Click(s, "OrderUI/Submit");
        // Submitting first requires the address, then asks for confirmation of a zero total, which
        // is cancelled.
        Host.Confirm("请确定收货信息");
        OrderController.Init.SetAddress("李四", "13900000000", "南京路2号");
        Host.Click(s, "OrderUI/Submit");
        Host.Until(() => Host.Shows("该订单合计为‘0’，确定要提交吗？"));
        Host.Click(GameObject.Find("UguiMessageBox"), "Panel/Canel");
        Host.Type(Row(0), "PriceInputField", "12.5");
        Host.Click(Row(0), "Add");
        Host.Type(Row(0), "NoteInputField", "白色");
        Host.Type(s, Other, "10");
        Host.Type(s, "OrderWindows/Other/NoteInputField", "尽快");
        Host.Click(s, "OrderWindows/Other/Way/1");
        Host.Click(s, "OrderUI/Submit");
        Host.Until(() => Host.Shows("订单提交成功。\n订单编号是："));
        string d = Host.ServerFile("data.xml"), n = Directory.GetDirectories(Host.ServerData + "/orders").Single(), plan = Directory.GetDirectories(Dir).Single();
        Assert.Contains("user=\"tester\" time=", d);
        // pro joins name*price*quantity*note with $; the total is 12.5 × 2 + 0 × 1 + 10 = 35.
        Assert.Contains("pro=\"101*12.5*2*白色$103*0*1*\" shipping=\"1\" other=\"10\" remaks=\"尽快\" sname=\"李四\" saddress=\"南京路2号\" stel=\"13900000000\" total=\"35\"", d);
        Assert.True(Host.Shows(Path.GetFileName(n)));
        // The server order folder holds copies of the plan's image and XML.
        Assert.Equal(File.ReadAllBytes(plan + "/SceneImage.jpg"), File.ReadAllBytes(n + "/SceneImage.jpg"));
        Assert.Equal(File.ReadAllText(plan + "/ProgramList.xml"), File.ReadAllText(n + "/ProgramList.xml"));
        Host.Confirm("订单提交成功");
        Assert.True(s.transform.Find("UI").gameObject.activeSelf && !s.transform.Find("OrderWindows").gameObject.activeSelf && Rows.childCount == 0);
        OrderController.Init.SetAddress("李四", "13900000000", "南京路2号");
        Host.Click(s, "OrderUI/Submit");
        // After a successful submit the rows are cleared, so a new submit asks for at least one
        // product.
        Assert.True(Host.Shows("请至少选择一个产品"));
    }

    [Fact]
    public void ProgrammeList()
    {
        Open();
        Host.Click(s, "OrderUI/List");
        Transform l = s.transform.Find("ProgramList/List");
        Host.Until(() => l.gameObject.activeInHierarchy);
        Assert.False(s.transform.Find("OrderWindows").gameObject.activeSelf);
        // The list shows, per product, a sequence number, code, name and size; empty texts are
        // skipped.
        Assert.Equal(new[] { "1", "XD-101", "吸顶灯", "500×500mm", "2", "DD-103", "水晶吊灯", "800×600mm" }, Host.Texts().Where(t => t != "").Take(8));
        Host.Click(l.GetChild(1).gameObject, "ProductImage");
        Host.Until(() => Host.Shows("产品名称：DD-103        产品尺寸：800×600mm"));
        Host.Click(s, "ProgramList/Back");
        Host.Until(() => s.transform.Find("OrderWindows").gameObject.activeSelf);
        // Back hides the list and destroys its entries.
        Assert.False(l.gameObject.activeInHierarchy);
        Assert.Equal(0, l.childCount);
    }

    [Fact]
    public void ScenePictureSavedAndShown()
    {
        Open();
        Host.Click(s, "OrderUI/Album");
        Host.Confirm("您的方案效果图已经保存到相册");
        // The gallery file name is the plan folder name directly followed by SceneImage.jpg.
        Assert.True(File.Exists(Host.Data + "/Gallery/" + Path.GetFileName(Directory.GetDirectories(Dir).Single()) + "SceneImage.jpg"));
        Host.Click(s, "OrderWindows/Product/SceneImage");
        Image p = GameObject.Find("uguiShowProduct").GetComponent<uguiShowProduct>().ShowImage;
        Host.Until(() => p.sprite != null);
        Assert.Equal(1024, p.sprite.texture.width);
        Assert.True(Host.Shows("场景编号：1"));
        Host.Click(Row(1), "ProductImage");
        Host.Until(() => Host.Shows("产品编号：DD-103        产品尺寸：800×600mm"));
    }
}
