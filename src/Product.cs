/*
 * Runs the product browsing screen. Start wires item clicks from the paged list and gives the
 * global product menu to the tree view, whose callbacks call GetProduct to fill the page with the
 * products under the chosen node. Clicking a product swaps to the detail panel and builds a toggle
 * per image, which ChangeImage decodes by name. SelectData and ProductShareUrl hold the shown
 * product until Back resets them, and the share, QR-save and scene buttons read them. Search, QR
 * scan and the collection filter all refill the same page through PPage.SetItems, with AllItems
 * kept for turning the filter off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Product : MonoBehaviour
{

    #region 变量

    /// <summary>
    /// 产品面板
    /// </summary>
    public GameObject ProductPanelObjcet;

    /// <summary>
    /// 产品页面控制
    /// </summary>
    public ProductPage PPage;

    /// <summary>
    /// 产品详细信息界面
    /// </summary>
    public GameObject ProductContent;

    /// <summary>
    /// 详细界面按钮列表
    /// </summary>
    public RectTransform ContentBtnList;

    /// <summary>
    /// 筛选面板
    /// </summary>
    public RectTransform FilterPanel;

    /// <summary>
    /// 筛选面板打开时的屏蔽层
    /// </summary>
    public GameObject FilterBlocker;

    /// <summary>
    /// 动画正在播放
    /// </summary>
    bool AnimPlay = false;

    /// <summary>
    /// 产品菜单控制
    /// </summary>
    public MyTreeView TreeViewMenu;

    /// <summary>
    /// 产品Id—全局共享
    /// </summary>
    public static string ProductId;

    /// <summary>
    /// 输入检索关键字
    /// </summary>
    public InputField SelectInputField;

    /// <summary>
    /// 二维码扫描按钮
    /// </summary>
    public GameObject QRButton;


    /// <summary>
    /// 所有的产品节点
    /// </summary>
    ArrayList AllItems;

    /// <summary>
    /// 收藏的产品
    /// </summary>
    ArrayList CollectionItems;

    /// <summary>
    /// 是否显示收藏产品
    /// </summary>
    public bool ShowCollection;

    /// <summary>
    /// 当前选择的产品信息
    /// </summary>
    ProductData SelectData = ProductData.Empty;

    /// <summary>
    /// 产品分享链接
    /// </summary>
    public string ProductShareUrl = string.Empty;

    #endregion

    #region 回调
    /// <summary>
    /// 初始化
    /// </summary>
    public static Product Init = null;

    /// <summary>
    /// Awake
    /// </summary>
    void Awake()
    {
        // Only the first instance to wake becomes the shared Init; ProductPage reads
        // ShowCollection through it, so a later instance's filter state is never seen there.
        if (Init == null)
        {
            Init = this;
        }
    }
    #endregion

    #region 公共事件
    /// <summary>
    /// Start
    /// </summary>
    void Start () {
        // Releases assets no longer referenced before this screen builds its UI.
        Resources.UnloadUnusedAssets();
        // Subscribe before any tile can be clicked; the Button passed in is named after its
        // product Id by ProductPage.ISetProduct, which Product_Click relies on.
        PPage.Item_Click += Product_Click;
        // The detail panel starts hidden; Product_Click shows it and Back hides it again.
        ProductContent.SetActive(false);
        // UpdateData nulls ProductDictionary and ProductMenuNodes before this call, so it is what
        // fills them; it has to run before Initialize reads ProductMenuNodes.
        GlobeClass.SetProductMenuAndContent();
        TreeViewMenu.Initialize(GlobeClass.ProductMenuNodes, "6");
    }

    /// <summary>
    /// 第一次打开产品菜单
    /// </summary>
    /// <param name="Tree"></param>
    public void MenuStart(MyTreeView Tree)
    {
        // When the menu first opens, loads the products under the tree's first selected node.
        StartCoroutine(GetProduct(Tree.FristSelectItemId));
    }

    /// <summary>
    /// 产品菜单切换事件
    /// </summary>
    /// <param name="Tree"></param>
    public void MenuClick(MyTreeView Tree)
    {
        // Only leaf nodes load products; clicking a node that has children leaves the current list
        // as it is.
        if(!Tree.SelectItem.HaveChild)
            StartCoroutine(GetProduct(Tree.SelectItem.Data.Id));        
    }

    /// <summary>
    /// 产品手册帮助
    /// </summary>
    public void Help_Click()
    {
        HelpController.HelpShow("ProductHelp");
    }

    /// <summary>
    /// 刷新本地产品目录缓存
    /// </summary>
    public void UpdateData()
    {
        // Both caches are cleared, rebuilt and handed to the tree again, repeating the setup Start
        // does.
        GlobeClass.ProductDictionary = null;
        GlobeClass.ProductMenuNodes = null;
        GlobeClass.SetProductMenuAndContent();
        TreeViewMenu.Initialize(GlobeClass.ProductMenuNodes, "6");
    }
    #endregion

    #region 搜索产品页面事件

    /// <summary>
    /// 清除所有效果和配件按钮
    /// </summary>
    /// <param name="List"></param>
    void ClearList(RectTransform List)
    {
        // Destroy only takes effect at the end of the frame, so childCount stays stable through
        // this loop; DetachChildren then unparents every child at once, so the list counts as
        // empty immediately, which the childCount check in CreatProductContent depends on.
        for (int i = 0; i < List.childCount; i++)
        {
            Destroy(List.GetChild(i).gameObject);
        }
        List.DetachChildren();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// 加载当前菜单的所有产品
    /// </summary>
    /// <param name="parentid"></param>
    /// <returns></returns>
    IEnumerator GetProduct(string parentid) {
        // Linear scan of the whole dictionary, keeping products whose ParentId equals the node id;
        // the page order follows the dictionary's enumeration order.
        ArrayList products = new ArrayList();
        foreach (string id in GlobeClass.ProductDictionary.Keys)
        {
            ProductData data = GlobeClass.ProductDictionary[id];
            if (data.ParentId == parentid)
            {
                products.Add(data);
            }
        }
        // AllItems keeps this result so Collection_ValueChange can restore it when the collection
        // filter is switched off.
        AllItems = products;
        PPage.SetItems(products);
        yield return null;
        // An empty series still replaces the page with an empty list; the notice appears one frame
        // later.
        if (products.Count == 0)
        {            
            UguiMessageBox.Show("提示", "该系列暂无产品",UguiMessageButtonStyle.Ok);
        }

    }

    /// <summary>
    /// 产品点击
    /// </summary>
    /// <param name="btn"></param>
    void Product_Click(Button Btn)
    {
        // Panels are swapped first and the details are filled in a coroutine; the button name is
        // the product Id.
        ProductPanelObjcet.gameObject.SetActive(false);
        ProductContent.SetActive(true);

        StartCoroutine(CreatProductContent(Btn.name));
    }
    #endregion

    #region 产品详细页面事件
    /// <summary>
    /// 搜索字符事件
    /// </summary>
    /// <param name="SelectText"></param>
    public void SelectProduct(InputField SelectText)
    {
        // Empty text starts no search and leaves the current list untouched.
        if (SelectText.text != string.Empty)
        {
            StartCoroutine(GetSelectProduct(SelectText.text));
        }
    }

    /// <summary>
    /// 搜索指定关键是的产品
    /// </summary>
    /// <param name="SelectText"></param>
    /// <returns></returns>
    IEnumerator GetSelectProduct(string SelectText)
    {
        // Matching is a case-insensitive substring test on Name, e.g. the text "ab" matches a
        // product named "XAB-1".
        yield return null;
        ArrayList products = new ArrayList();
        foreach (string id in GlobeClass.ProductDictionary.Keys)
        {
            ProductData data = GlobeClass.ProductDictionary[id];
            if (data.Name.ToUpper().Contains(SelectText.ToUpper()))
            {
                products.Add(data);
            }
        }
        // Unlike GetProduct, a search with no match keeps both the previous page and AllItems.
        if (products.Count == 0)
        {            
            UguiMessageBox.Show("提示", "没有搜索到符合条件的产品！",UguiMessageButtonStyle.Ok);

        }
        else
        {
            AllItems = products;
            PPage.SetItems(products);
        }
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// 产品详细信息
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    IEnumerator CreatProductContent(string id)
    {
        // ProductId is static so SceneBtn_Click can hand the opened product to ProductController.
        ProductId = id;
        RectTransform Content = ProductContent.GetComponent<RectTransform>();
        // Old toggles are removed, the scrollbar hidden, horizontal scrolling switched off and the
        // list moved back to its start before new buttons are made.
        ClearList(Content.Find("ButtonList/Viewport/List").GetComponent<RectTransform>());
        Content.Find("ButtonList/Scrollbar").gameObject.SetActive(false);
        Content.Find("ButtonList").GetComponent<ScrollRect>().horizontal = false;
        Content.Find("ButtonList/Viewport/List").GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        // Waiting one frame lets the destroyed buttons go away before the new ones are parented.
        yield return null;
        // An unknown id leaves the panel with no buttons and no new texts, share link or QR image.
        if (GlobeClass.ProductDictionary.ContainsKey(id))
        {
            ProductData data = GlobeClass.ProductDictionary[id];
            SelectData = data;
            // The image stays hidden until ChangeImage loads one, which happens when the main
            // toggle is switched on at the end.
            Content.FindChild("Image").gameObject.SetActive(false);
            Content.FindChild("ProductText/XilieName").GetComponent<Text>().text = data.ParentName;
            Content.FindChild("ProductText/ProducnName").GetComponent<Text>().text = data.Name;
            Content.FindChild("ProductText/ProductSize").GetComponent<Text>().text = data.Size;

            //分享文字-链接
            ProductShareUrl = GlobeClass.NetworkUrl + "/front/?a=product&id=" + id + "&brandid=" + UserDataHelper.Brand;
            //--创建分享二维码
            Content.Find("QrCodeImage").GetComponent<RawImage>().texture = QRTool.CreatQRTextureForString(ProductShareUrl, false);


            //--------产品按钮
            GameObject productbtn = Instantiate(Resources.Load("Prefabs/ProductContentBtn")) as GameObject;
            // Button names carry what each toggle shows: "product" for the main image, or
            // "xiaoguo"/"peijian" plus the zero-based list index, which ChangeImage parses back.
            // Labels count from 1.
            productbtn.name = "product";
            productbtn.transform.Find("Label").GetComponent<Text>().text = "产品主图";
            productbtn.transform.SetParent(Content.Find("ButtonList/Viewport/List").transform);
            // Scale and position are reset after reparenting so the button sits normally in the
            // list layout.
            productbtn.transform.localScale = new Vector3(1, 1, 1);
            productbtn.transform.localPosition = Vector3.zero;
            // Every button joins the list's ToggleGroup, so switching one on switches the previous
            // one off, and each change reaches ChangeImage.
            productbtn.GetComponent<Toggle>().group = Content.Find("ButtonList/Viewport/List").GetComponent<ToggleGroup>();
            productbtn.GetComponent<ToggleValueChange>().ValueChange += ChangeImage;
            //---------效果按钮
            for (int i = 0; i < data.XiaoGuoList.Count; i++)
            {
                GameObject xgbtn = Instantiate(Resources.Load("Prefabs/ProductContentBtn")) as GameObject;
                // The third XiaoGuoList entry gets the name "xiaoguo2" and the label number 3.
                xgbtn.name = "xiaoguo" + i;
                xgbtn.transform.Find("Label").GetComponent<Text>().text = "效果图" + (i + 1);
                xgbtn.transform.SetParent(Content.Find("ButtonList/Viewport/List").transform);
                xgbtn.transform.localScale = new Vector3(1, 1, 1);
                xgbtn.transform.localPosition = Vector3.zero;
                xgbtn.GetComponent<Toggle>().group = Content.Find("ButtonList/Viewport/List").GetComponent<ToggleGroup>();
                xgbtn.GetComponent<ToggleValueChange>().ValueChange += ChangeImage;
            }
            //-------配件按钮
            for (int i = 0; i < data.PeiJianList.Count; i++)
            {
                GameObject pjbtn = Instantiate(Resources.Load("Prefabs/ProductContentBtn")) as GameObject;
                pjbtn.name = "peijian" + i;
                pjbtn.transform.Find("Label").GetComponent<Text>().text = "配件" + (i + 1);
                pjbtn.transform.SetParent(Content.Find("ButtonList/Viewport/List").transform);
                pjbtn.transform.localScale = new Vector3(1, 1, 1);
                pjbtn.transform.localPosition = Vector3.zero;
                pjbtn.GetComponent<Toggle>().group = Content.Find("ButtonList/Viewport/List").GetComponent<ToggleGroup>();
                pjbtn.GetComponent<ToggleValueChange>().ValueChange += ChangeImage;
            }

            // Horizontal scrolling is enabled only for more than two buttons, e.g. the main button
            // plus one XiaoGuoList entry stays fixed, and one more PeiJianList entry makes three
            // and turns it on.
            if (Content.Find("ButtonList/Viewport/List").transform.childCount > 2)
            {
                Content.Find("ButtonList").GetComponent<ScrollRect>().horizontal = true;
            }
            // Switched on last so ChangeImage fires once every button exists, showing the main
            // image first.
            productbtn.GetComponent<Toggle>().isOn = true;
        }
    }

    /// <summary>
    /// 进入对应场景
    /// </summary>
    public void SceneBtn_Click()
    {
        // Passes the opened product's id to ProductController before MenuController switches
        // screens.
        ProductController.ProductId = ProductId;
        MenuController.Init.SelectPeiDeng();
    }

    /// <summary>
    /// 效果图显示
    /// </summary>
    /// <param name="XG"></param>
    public void XiaoGuoShow_Click(Image XG)
    {
        // The caption uses whatever name and size the detail texts show now, which after
        // ChangeImage may be a PeiJianList entry's. An empty part is left out, and with both empty
        // the caption is empty.
        RectTransform Content = ProductContent.GetComponent<RectTransform>();
        string name = Content.FindChild("ProductText/ProducnName").GetComponent<Text>().text;
        string size = Content.FindChild("ProductText/ProductSize").GetComponent<Text>().text;
        string namestr = string.Empty;
        if (!string.IsNullOrEmpty(name))
        {
            namestr = "产品编号：" + name + "        ";
        }
        if (!string.IsNullOrEmpty(size))
        {
            namestr += "产品尺寸：" + size;
        }
        uguiShowProduct.Show(XG.sprite,namestr);
    }

    /// <summary>
    /// 描述图切换
    /// </summary>
    /// <param name="Tog"></param>
    public void ChangeImage(Toggle Tog)
    {
        // The active toggle becomes non-interactable so it cannot be clicked again while shown; it
        // becomes clickable again when the group turns it off for another one.
        if (Tog.isOn)
        {
            RectTransform Content = ProductContent.GetComponent<RectTransform>();
            Tog.interactable = false;
            switch (Tog.name)
            {
                case "product":
                    Content.FindChild("ProductText/ProducnName").GetComponent<Text>().text = SelectData.Name;
                    Content.FindChild("ProductText/ProductSize").GetComponent<Text>().text = SelectData.Size;
                    Content.FindChild("Image").GetComponent<Image>().sprite = ImageTool.LoadSpritByPath(SelectData.BigImage);
                    Content.FindChild("Image").gameObject.SetActive(true);
                    break;
                default:                    
                    string index = string.Empty;
                    // Stripping the prefix leaves the index from CreatProductContent, e.g.
                    // "xiaoguo1" gives 1, the second XiaoGuoList entry. These keep the product's
                    // own name and size.
                    if (Tog.name.Contains("xiaoguo")) {
                        index = Tog.name.Replace("xiaoguo", string.Empty);
                        Content.FindChild("ProductText/ProducnName").GetComponent<Text>().text = SelectData.Name;
                        Content.FindChild("ProductText/ProductSize").GetComponent<Text>().text = SelectData.Size;
                        Content.FindChild("Image").GetComponent<Image>().sprite = ImageTool.LoadSpritByPath(SelectData.XiaoGuoList[int.Parse(index)].ToString());
                        Content.FindChild("Image").gameObject.SetActive(true);
                    }
                    else if (Tog.name.Contains("peijian")) {
                        // A PeiJianList entry replaces the product's name, size and image with its
                        // own, e.g. "peijian0" shows the first entry.
                        index = Tog.name.Replace("peijian", string.Empty);
                        PeiJian pj = (PeiJian)SelectData.PeiJianList[int.Parse(index)];
                        Content.FindChild("ProductText/ProducnName").GetComponent<Text>().text = pj.Name;
                        Content.FindChild("ProductText/ProductSize").GetComponent<Text>().text = pj.Size;
                        Content.FindChild("Image").GetComponent<Image>().sprite = ImageTool.LoadSpritByPath(pj.Image);
                        Content.FindChild("Image").gameObject.SetActive(true);
                    }
                    break;
            }
            // Each switch loads a new sprite, so assets no longer referenced are released.
            Resources.UnloadUnusedAssets();
        }
        else
        {
            Tog.interactable = true;
        }
    }

    /// <summary>
    /// 返回按钮
    /// </summary>
    public void Back()
    {
        // Acts only while the detail panel is open. It clears the selection, share link, texts,
        // image and QR texture before showing the list again, so ShareProduct and SaveQRImage see
        // the reset SelectData.
        if (ProductContent.gameObject.activeSelf)
        {
            ProductShareUrl = string.Empty;
            ProductContent.transform.FindChild("Image").GetComponent<Image>().sprite = null;
            SelectData = ProductData.Empty;
            ProductContent.transform.FindChild("ProductText/XilieName").GetComponent<Text>().text = string.Empty;
            ProductContent.transform.FindChild("ProductText/ProducnName").GetComponent<Text>().text = string.Empty;
            ProductContent.transform.FindChild("ProductText/ProductSize").GetComponent<Text>().text = string.Empty;
            ProductContent.transform.Find("QrCodeImage").GetComponent<RawImage>().texture = null;

            ProductPanelObjcet.gameObject.SetActive(true);
            ProductContent.SetActive(false);

            Resources.UnloadUnusedAssets();
        }
    }
    #endregion

    #region 分类筛选菜单
    /// <summary>
    /// 打开分类筛选菜单
    /// </summary>
    public void ShowFilterPanel()
    {
        // AnimPlay blocks a second open or close during the 0.3 second slide; each tween's
        // OnComplete clears it.
        if (AnimPlay)
        {
            return;
        }
        AnimPlay = true;
        // Panel and blocker are activated before sliding in to x = 50 minus the panel width, e.g.
        // a 400-wide panel ends at -350.
        FilterPanel.gameObject.SetActive(true);
        FilterBlocker.SetActive(true);

        FilterPanel.DOAnchorPosX((-FilterPanel.sizeDelta.x + 50), 0.3f).OnComplete(() =>
        {
            AnimPlay = false;
        });
    }

    /// <summary>
    /// 隐藏分类筛选面板
    /// </summary>
    public void HideFilterPanel()
    {
        if (AnimPlay)
        {
            return;
        }
        AnimPlay = true;
        // Slides back to x = 50 and deactivates the blocker and panel only after the tween
        // completes, so the slide-out stays visible.
        FilterPanel.DOAnchorPosX(50, 0.3f).OnComplete(() =>
        {
            AnimPlay = false;
            FilterBlocker.SetActive(false);
            FilterPanel.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// 收藏产品
    /// </summary>
    /// <param name="Tog"></param>
    public void Collection_ValueChange(Toggle Tog)
    {
        // With the filter on, the page shows every product whose Id is in the page's
        // CollectionTable. With it off, it shows AllItems, the last menu or search result.
        ShowCollection = Tog.isOn;
        if (ShowCollection)
        {
            CollectionItems = new ArrayList();
            foreach (string id in GlobeClass.ProductDictionary.Keys)
            {
                ProductData data = GlobeClass.ProductDictionary[id];
                if (PPage.CollectionTable.Contains(data.Id))
                {
                    CollectionItems.Add(data);
                }
            }
            PPage.SetItems(CollectionItems);
        }
        else
        {
            PPage.SetItems(AllItems);
        }
    }
    #endregion


    #region 分享产品
    /// <summary>
    /// 分享当前产品
    /// </summary>
    public void ShareProduct()
    {
        // Shares the link built in CreatProductContent with the product's image path; a product
        // without an image path shares nothing.
        if (!string.IsNullOrEmpty(SelectData.Image))
        {
            string url = SelectData.Image;
            ShareController.CreatShare(ProductShareUrl, url);
        }
    }

    /// <summary>
    /// 保存当前产品二维码
    /// </summary>
    public void SaveQRImage()
    {
        if (!string.IsNullOrEmpty(SelectData.Id))
        {
            string ProductName = SelectData.Name;
            // Renders a QR code of the share link captioned with brand and product name, then
            // saves the texture as a quality-100 JPG named after the product and reports whether
            // saving worked.
            CreateImageView.Creat(QRTool.CreatQRTextureForString(ProductShareUrl, 0), UserDataHelper.Brand_Name + "--" + ProductName, (Texture2D texture) =>
            {
                byte[] data = texture.EncodeToJPG(100);
                if (ImageViewer.SaveImage(data, ProductName))
                {
                    UguiNoticeBox.Show("二维码保存成功");
                }
                else
                {
                    UguiMessageBox.Show("提示", "二维码保存失败");
                }
            });
        }
    }
    #endregion

    #region 扫描产品二维码

    public void QRShow()
    {
        // Only codes containing GlobeClass.NetworkUrl are handled. A known id parameter puts the
        // product name in the search box and runs the same search as typing it, and anything else
        // is ignored without a message.
        QRViewer.Show((ResultText) =>
        {
            if (ResultText.Contains(GlobeClass.NetworkUrl))
            {
                string id = GlobeClass.GetUrlParameter(ResultText, "id");
                if (id != string.Empty)
                {
                    if (GlobeClass.ProductDictionary.ContainsKey(id))
                    {

                        ProductData data = GlobeClass.ProductDictionary[id];
                        SelectInputField.text = data.Name;
                        StartCoroutine(GetSelectProduct(data.Name));
                    }
                }
            }
        });
    }
    #endregion
}
