/*
 * Shows every product in GlobeClass.ProductDictionary whose id is not a key of Exclude as a toggle
 * item named by its id. On Ok it returns the ids of the checked items. Items are created one per
 * frame by a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 添加产品：列出未在订单中的产品，可多选，确定后返回产品Id
/// </summary>
public class ProductViewer : MonoBehaviour
{
    public RectTransform List;
    private UnityAction<ArrayList> CallBack;

    public static void Show(Hashtable Exclude, UnityAction<ArrayList> _CallBack)
    {
        GameObject Obj = Instantiate(Resources.Load("ProductViewer")) as GameObject;
        Obj.name = "ProductViewer";
        ProductViewer View = Obj.GetComponent<ProductViewer>();
        View.CallBack = _CallBack;
        View.StartCoroutine(View.ICreatItems(Exclude));
    }

    IEnumerator ICreatItems(Hashtable Exclude)
    {
        // Enumerates a copy of the values, so changes to the dictionary during the frame yields do
        // not break the loop.
        foreach (ProductData data in new List<ProductData>(GlobeClass.ProductDictionary.Values))
        {
            if (!Exclude.Contains(data.Id))
            {
                GameObject Item = Instantiate(Resources.Load("Prefabs/ProductViewerItem")) as GameObject;
                Item.name = data.Id;
                Item.transform.SetParent(List, false);
                Item.transform.Find("Image").GetComponent<Image>().sprite = ImageTool.LoadSpritByPath(data.Image);
                Item.transform.Find("Label").GetComponent<Text>().text = data.Name;
                yield return null;
            }
        }
    }

    public void Ok()
    {
        ArrayList Items = new ArrayList();
        for (int i = 0; i < List.childCount; i++)
        {
            // Every child of List needs a Toggle; pressing Ok before the coroutine finishes only
            // sees items created so far.
            if (List.GetChild(i).GetComponent<Toggle>().isOn)
            {
                Items.Add(List.GetChild(i).name);
            }
        }
        // Nothing checked keeps the viewer open with a notice.
        if (Items.Count == 0)
        {
            UguiNoticeBox.Show("请选择产品");
            return;
        }
        Destroy(gameObject);
        CallBack(Items);
    }

    public void Canel()
    {
        Destroy(gameObject);
    }
}
