/*
 * Fills the ProgramList scroll content with one row per product element of a plan's
 * ProgramList.xml, showing a row number, type, size, name and thumbnail taken from
 * GlobeClass.ProductDictionary. It then swaps OrderWindows for ProgramListWindows with a DOTween
 * scale pop. BackOrderWindows plays the reverse animation, clears the rows and shows OrderWindows
 * again. Each row is named by its product id so that ShowProduct, wired to the thumbnail's click,
 * can look the product up again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Xml;
public class ProgramListController : MonoBehaviour
{
    public GameObject ProgramListWindows;
    public GameObject OrderWindows;
    public RectTransform ProgramList;
    //================================================================================================================
    public void LoadProgramList(string dirPath)
    {
        // Same file name that PlanController writes into each plan folder.
        string xmlPath = dirPath + "/ProgramList.xml"; 
        StartCoroutine(CreatPavingInformation(xmlPath));
    }
    //================================================================================================================
    IEnumerator CreatPavingInformation(string xmlpath)
    {
        UguiWaitingBox.Show("信息加载中...");
        // Old rows are cleared and the content scrolled back to the top before loading.
        ClearList(ProgramList);
        ProgramList.anchoredPosition = new Vector2(0, 0);
        WWW LoadXml = new WWW("file://" + GlobeClass.EscapeURL(xmlpath));
        yield return LoadXml; 
        // If loading fails, the error is logged and the window still opens, with an empty list.
        if (string.IsNullOrEmpty(LoadXml.error))
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml(LoadXml.text);
            XmlNodeList nodes = xmldoc.SelectSingleNode("note").ChildNodes;
            WWW LoadTexture=null;
            // Index counts every product element, including ones missing from the dictionary, so
            // displayed numbers follow the file order. For example, if the second product is
            // unknown, the rows show 1 and 3.
            int Index = 1;
            foreach (XmlNode node in nodes)
            {
                if (node.Name == "product")
                {
                    string ProductId = node.Attributes["name"].Value.Split('*')[0];
                    if (GlobeClass.ProductDictionary.ContainsKey(ProductId))
                    {
                        ProductData data = GlobeClass.ProductDictionary[ProductId];
                        GameObject go = Instantiate(Resources.Load("Order/ProgramListBase")) as GameObject;
                        // The row name is the product id, which ShowProduct reads back through the
                        // thumbnail's parent.
                        go.name = ProductId;
                        go.transform.SetParent(ProgramList, false);
                        go.transform.FindChild("Num/Text").GetComponent<Text>().text = Index.ToString();
                        go.transform.FindChild("ProductType").GetComponent<Text>().text = data.ParentName;
                        go.transform.FindChild("ProductSize").GetComponent<Text>().text = data.Size;
                        go.transform.FindChild("ProductName").GetComponent<Text>().text = data.Name;
                        //////加载图片////
                        LoadTexture = new WWW("file://" + GlobeClass.EscapeURL(data.Image));
                        // Thumbnails load one at a time, with the coroutine waiting on each file
                        // before building the next row.
                        yield return LoadTexture;
                        if (string.IsNullOrEmpty(LoadTexture.error))
                        {
                            // The loaded texture is turned into a 120×120 sprite by ImageTool.
                            go.transform.Find("ProductImage").GetComponent<Image>().sprite = ImageTool.LoadSpritSelfZoomByPath(LoadTexture.texture, 120, 120, true, true, false);

                        }
                        // The click handler is attached even when the thumbnail failed to load.
                        go.transform.FindChild("ProductImage").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(ShowProduct);
                    }
                    Index++;
                }
            }
        }
        else
        {
            Debug.Log(LoadXml.error);
        }
        Resources.UnloadUnusedAssets();
        OrderWindows.SetActive(false);
        ProgramListWindows.SetActive(true);
        UguiWaitingBox.Close();
        // The window grows to 1.1 over 0.3 s and then settles back to 1 over 0.1 s.
        ProgramListWindows.GetComponent<RectTransform>().DOScale(new Vector3(1.1f, 1.1f,1.1f),0.3f).OnComplete(
            delegate {
                ProgramListWindows.GetComponent<RectTransform>().DOScale(Vector3.one,0.1f);
            });
    }
    //================================================================================================================
    void ClearList(RectTransform List)
    {
        for (int i = 0; i < List.childCount; i++)
        {
            // Destroy only takes effect at the end of the frame. DetachChildren empties the list
            // immediately, so rows added in the same frame are not mixed with the old ones.
            Destroy(List.GetChild(i).gameObject);
        }
        List.DetachChildren();
        Resources.UnloadUnusedAssets();
    }
    //================================================================================================================
    private string GetTypeFromProduct(string parentid)
    {
        // Follows parentid links through GlobeClass.ProductMenuNodes until it reaches a node whose
        // parent is "6", and returns that node's title. For example, tid 12 with parent 9, and tid
        // 9 with parent 6, returns node 9's title. It returns empty if no tid matches.
        string TypeName = string.Empty;
        foreach (XmlNode node in GlobeClass.ProductMenuNodes)
        {
            if (node.Attributes["tid"].Value == parentid)
            {
                if (node.Attributes["parentid"].Value == "6")
                {
                    TypeName = node.Attributes["title"].Value;
                    break;
                }
                else
                {
                    TypeName = GetTypeFromProduct(node.Attributes["parentid"].Value);
                    break;
                }
            }
        }
        return TypeName;
    }
    //================================================================================================================
    private void ShowProduct(Button Btn)
    {
        // The thumbnail button sits directly under the row, so its parent's name is the product
        // id.
        string ProductId = Btn.transform.parent.name;//Image的父对象名称（唯一标识）
        if (GlobeClass.ProductDictionary.ContainsKey(ProductId))
        {
            ProductData data = GlobeClass.ProductDictionary[ProductId];
            string ProductName = data.Name;
            string ProductSize = data.Size;
            string ProductInfor = string.Empty;
            // The name and size parts are each added only when present. The name is followed by
            // spaces that separate it from the size.
            if (!string.IsNullOrEmpty(ProductName))
            {
                ProductInfor = "产品名称：" + ProductName + "        ";
            }
            if (!string.IsNullOrEmpty(ProductSize))
            {
                ProductInfor = ProductInfor + "产品尺寸：" + ProductSize;
            }
            string BigImage = "file://" + GlobeClass.EscapeURL(data.BigImage);
            uguiShowProduct.Show(BigImage, ProductInfor);
        }
    }
    //================================================================================================================
    public void BackOrderWindows()
    {
        // The reverse animation swells the window to 1.1 over 0.1 s and shrinks it to zero over
        // 0.3 s. Only after that does it hide the window, clear the rows, show the order window
        // and unload assets.
        ProgramListWindows.GetComponent<RectTransform>().DOScale(new Vector3(1.1f, 1.1f,1.1f),0.1f).OnComplete(
            delegate {
                ProgramListWindows.GetComponent<RectTransform>().DOScale(Vector3.zero, 0.3f).OnComplete(
                    delegate { 
                        ProgramListWindows.SetActive(false);
                        ClearList(ProgramList);
                        OrderWindows.SetActive(true); 
                        Resources.UnloadUnusedAssets();
                    }
                );
            }
        );
    }
    //================================================================================================================
}
