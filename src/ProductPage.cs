/*
 * Fills a paged grid of product tiles on top of PageListBase and keeps the user's favourites.
 * AdaptiveScreen sizes the grid to five columns and as many rows as fit, sets the items per page
 * and loads the favourites from an XML file. SetPageOrItems then fills tiles one per frame. Tile
 * clicks go out through Item_Click. Toggling a tile's collection switch updates CollectionTable
 * and the XML file together, and Collection_Click posts a favourite to the server.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using DG.Tweening;



public class ProductPage : PageListBase
{

    /// <summary>
    /// 元素垂直最大间距为40-如果不够 则通过减少页数以适应
    /// </summary>
    public float MaxSpacingY = 40;

    /// <summary>
    /// Used as a set of product ids, with null values; rebuilt from the XML file by
    /// LoadCollectionTable and read by Product.Collection_ValueChange.
    /// </summary>
    public Hashtable CollectionTable;

    /// <summary>
    /// True while ISetProduct fills tiles, so toggle changes made by the fill are not taken as the
    /// user adding or removing a favourite.
    /// </summary>
    bool IsSetItems = false;

    #region 事件委托

    /// <summary>
    /// 产品图片EventHandler
    /// </summary>
    /// <param name="Btn"></param>
    public delegate void ItemClickEventHandler(Button Btn);
    /// <summary>
    /// 产品图片被点击
    /// </summary>
    public event ItemClickEventHandler Item_Click;



    #endregion

    #region 接口方法
    /// <summary>
    /// 清理Item
    /// </summary>
    /// <param name="Item"></param>
    public override void ClearItem(GameObject Item)
    {
        // Hides the tile and clears its name, text and sprite so it no longer carries a product
        // id.
        Item.SetActive(false);
        Item.name = "object";
        Item.transform.FindChild("ProductName").GetComponent<Text>().text = string.Empty;
        Item.transform.FindChild("ProductImage").GetComponent<Image>().sprite = null;
    }

    /// <summary>
    /// 适应界面大小
    /// </summary>
    public override void AdaptiveScreen()
    {
        GridLayoutGroup GridList = List.GetComponent<GridLayoutGroup>();
        #region 垂直间距
        // The usable height is the scaled screen height minus this panel's top and bottom offsets
        // and 60 more, but never less than one cell.
        float LayoutHeight = UICanvesScaler.GetScaleHeight() - Mathf.Abs(GetComponent<RectTransform>().offsetMax.y) - Mathf.Abs(GetComponent<RectTransform>().offsetMin.y) - 60;
        if (LayoutHeight < GridList.cellSize.y)
        {
            LayoutHeight = GridList.cellSize.y;
        }
        //允许绘制的行数
        int PageHeight = Mathf.FloorToInt(LayoutHeight / GridList.cellSize.y);
        //计算间距
        float spacingY = 0;
        // E.g. height 700, cell 200 and no padding give 3 rows and spacing (700 - 600) / 2 = 50,
        // capped at MaxSpacingY 40. A single row keeps spacing 0.
        if (PageHeight > 1)         
            spacingY = (LayoutHeight - PageHeight * GridList.cellSize.y - GridList.padding.top - GridList.padding.bottom) / (PageHeight - 1);
        if (spacingY > MaxSpacingY)
        {
            spacingY = MaxSpacingY;
        }
        GridList.spacing = new Vector2(GridList.spacing.x, spacingY);
        //计算每页元素数
        pageItems = PageHeight * 5;
        #endregion
        //计算产品列表UI大小
        float listwidth = 5 * GridList.cellSize.x + 4 * GridList.spacing.x + GridList.padding.left + GridList.padding.right;
        // The list is sized for exactly five columns and PageHeight rows, matching pageItems =
        // PageHeight * 5, e.g. 15 tiles for three rows.
        float listheight = PageHeight * GridList.cellSize.y + (PageHeight - 1) * GridList.spacing.y + GridList.padding.top + GridList.padding.bottom;
        List.sizeDelta = new Vector2(listwidth, listheight);

        // CollectionTable is created only here, and ISetProduct and Collection_ValueChange both
        // read it.
        LoadCollectionTable();
    }

    /// <summary>
    /// 下一页切换动画
    /// </summary>
    /// <param name="transform">元素组</param>
    /// <param name="Complete">完成事件</param>
    public override void NextPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        // Slides the list 1000 units left, or right for the previous page, and calls Complete only
        // after the tween ends.
        List.GetComponent<RectTransform>().DOLocalMoveX(-1000, AnimSpeed, false).OnComplete(() =>
        {
            Complete();
        });
    }

    /// <summary>
    /// 上一页切换动画
    /// </summary>
    /// <param name="transform"></param>
    /// <param name="Complete"></param>
    public override void ProPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        List.GetComponent<RectTransform>().DOLocalMoveX(1000, AnimSpeed, false).OnComplete(() =>
        {
            Complete();
        });
    }

    /// <summary>
    /// 设置Item列表
    /// </summary>
    /// <param name="Items"></param>
    public override void SetPageOrItems(ArrayList Items)
    {
        // Stops a fill still running so a new list starts again from the first tile; stopping by
        // name works because the fill was started by name.
        StopCoroutine("ISetProduct");
        StartCoroutine("ISetProduct", Items);
        
    }

    /// <summary>
    /// 设置产品列表按钮
    /// </summary>
    /// <param name="Items"></param>
    IEnumerator ISetProduct(ArrayList Items)
    {
        // Fills tile i from product i, one per frame. Setting the Collection toggle here changes
        // its value, which Collection_ValueChange ignores while this flag is set.
        IsSetItems = true;
        int i = 0;
        while(i < Items.Count)
        {
            ProductData data = (ProductData)Items[i];
            GameObjectItems[i].transform.FindChild("ProductImage").GetComponent<Image>().sprite = ImageTool.LoadSpritByPath(data.Image);
            GameObjectItems[i].transform.FindChild("Collection").GetComponent<Toggle>().isOn = CollectionTable.Contains(data.Id);
            // The tile name becomes the product id, which Product_Click, Collection_Click and
            // Collection_ValueChange read back.
            GameObjectItems[i].name = data.Id;
            GameObjectItems[i].transform.FindChild("ProductName").GetComponent<Text>().text = "编号：" + data.Name;
            GameObjectItems[i].SetActive(true);
            yield return null;
            i++;
        }
        if (ColliderGamgObject != null)
        {
            ColliderGamgObject.SetActive(false);
        }
        IsSetItems = false;
        Resources.UnloadUnusedAssets();

    }


    #endregion

    #region 公共事件
    /// <summary>
    /// 产品点击
    /// </summary>
    /// <param name="Btn"></param>
    public void ItemClick(Button Btn)
    {
        if (Item_Click != null)
        {
            Item_Click(Btn);
        }
    }

    /// <summary>
    /// 收藏产品点击
    /// </summary>
    /// <param name="Item"></param>
    public void Collection_Click(GameObject Item)
    {
        // Sends the tile a pointer-exit event first, then takes its name as the product id.
        ExecuteEvents.Execute<IPointerExitHandler>(Item, new PointerEventData(EventSystem.current), ExecuteEvents.pointerExitHandler);
        string Pid = Item.name;
        UpdateCollection(Pid);

    }

    /// <summary>
    /// 收藏到服务器
    /// </summary>
    /// <param name="Pid"></param>
    void UpdateCollection(string Pid)
    {
        // Posts the favourite with user name and brand. The reply is split on '*': "1" means
        // success, "-1" shows the second part as a message, and other codes show nothing.
        // CollectionTable and the XML file are not touched.
        WWWForm post = new WWWForm();
        post.AddField("a", "Add_Userfavorite");
        post.AddField("proid", Pid);
        post.AddField("username", UserDataHelper.User_Name);
        post.AddField("brandid", UserDataHelper.Brand);
        WWW collection = new WWW(GlobeClass.NetworkApi, post);
        UguiWaitingBox.Show("添加到收藏...", collection, WWWResult => 
        {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                Debug.Log(WWWResult.text);
                string[] result = WWWResult.text.Split('*');
                switch (result[0])
                {
                    case "1":
                        UguiNoticeBox.Show("收藏成功");
                        break;
                    case "-1":
                        UguiNoticeBox.Show(result[1]);
                        break;
                }

            }
            else
            {
                UguiMessageBox.Show("提示", "添加失败，请检查网络连接");
            }
        });
    }

    /// <summary>
    /// 返回产品收藏Xml地址
    /// </summary>
    /// <returns></returns>
    string GetXmlPath()
    {
        return GlobeClass.GetUserProduct_Path() + "/ProductCollection.xml";
    }

    /// <summary>
    /// 加载产品收藏表
    /// </summary>
    void LoadCollectionTable()
    {
        // A missing file is created with an empty note root so the load below finds one.
        string Path = GetXmlPath();
        if (!File.Exists(Path))
        {
            string Xml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><note></note>";
            File.WriteAllText(Path, Xml);
        }
        XmlDocument xmldoc = new XmlDocument();
        // No external resources are resolved while the file is parsed.
        xmldoc.XmlResolver = null;
        xmldoc.Load(Path);
        XmlNodeList CollectionList = xmldoc.SelectSingleNode("note").ChildNodes;
        CollectionTable = new Hashtable();
        foreach (XmlNode xml in CollectionList)
        {
            // Duplicate ids in the file are added once.
            if (!CollectionTable.Contains(xml.Attributes["id"].Value))
            {
                CollectionTable.Add(xml.Attributes["id"].Value, null);
            }
        }
    }

    /// <summary>
    /// 收藏/取消收藏时更改xml
    /// </summary>
    /// <param name="Tog"></param>
    public void Collection_ValueChange(Toggle Tog)
    {
        // Ignored while ISetProduct fills tiles. The toggle's parent is the tile, whose name is
        // the product id.
        if (!IsSetItems)
        {
            string Pid = Tog.transform.parent.name;
            if (Tog.isOn)
            {

                // An id already in the table does nothing, so this path writes no duplicate entry
                // to the file.
                if (!CollectionTable.Contains(Pid))
                {
                    CollectionTable.Add(Pid, null);
                    AddElement(Pid);
                    UguiNoticeBox.Show("收藏成功");
                }
            }
            else
            {
                if (CollectionTable.Contains(Pid))
                {
                    Debug.Log(Pid);
                    // In favourites view the tile is also removed from the page, since the product
                    // no longer belongs to that list.
                    if (Product.Init.ShowCollection)
                    {
                        DeleteItem(Tog.transform.parent.gameObject);
                    }
                    CollectionTable.Remove(Pid);
                    DeleteElement(Pid);
                    UguiNoticeBox.Show("取消收藏成功");                   
                }
            }
        }
    }

    /// <summary>
    /// Xml文件插入收藏项
    /// </summary>
    /// <param name="Id"></param>
    public void AddElement(string Id)
    {
        string Path = GetXmlPath();
        XmlDocument xmldoc = new XmlDocument();
        xmldoc.XmlResolver = null;
        xmldoc.Load(Path);
        XmlNode root = xmldoc.SelectSingleNode("note");
        // Each favourite is stored as an element named "xml" with an id attribute, appended and
        // saved at once.
        XmlElement ele1 = xmldoc.CreateElement("xml");
        ele1.SetAttribute("id", Id);
        root.AppendChild(ele1);
        xmldoc.Save(Path);
    }

    /// <summary>
    /// Xml文件删除收藏项
    /// </summary>
    /// <param name="Id"></param>
    public void DeleteElement(string Id)
    {
        string Path = GetXmlPath();
        XmlDocument xmldoc = new XmlDocument();
        xmldoc.XmlResolver = null;
        xmldoc.Load(Path);
        XmlNode root = xmldoc.SelectSingleNode("note");
        XmlNodeList Collist = root.ChildNodes;
        // Removes only the first child with a matching id, then saves the file.
        foreach (XmlNode xe in Collist)
        {
            if (xe.Attributes["id"].Value == Id)
            {
                root.RemoveChild(xe);
                break;
            }
        }
        xmldoc.Save(Path);
    }
    #endregion
}
