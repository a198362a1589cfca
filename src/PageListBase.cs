/*
 * Shows a data list page by page over a fixed set of item GameObjects under List, leaving filling,
 * clearing and animation to subclasses. Ready runs once and makes sure there are at least
 * pageItems item objects, and SetItems copies the data and shows page 0. NextPage and ProPage play
 * the subclass animation; its completion callback moves the page index, resets List's position and
 * redraws, and IsTurning blocks another turn until then.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public delegate void ChangePageAmimationOnCompleteEvent();

/// <summary>
/// 分页列表：List下的GameObjectItems每页显示pageItems个元素
/// </summary>
public abstract class PageListBase : MonoBehaviour
{
    #region 变量
    public RectTransform List;

    /// <summary>
    /// 元素（为空时取List的子物体，不足一页时复制第一个）
    /// </summary>
    public List<GameObject> GameObjectItems;

    public int pageItems;

    public float AnimSpeed = 0.3f;

    /// <summary>
    /// 翻页时屏蔽输入
    /// </summary>
    public GameObject ColliderGamgObject;

    ArrayList Items = new ArrayList();
    int PageIndex = 0;
    bool IsReady = false;
    bool IsTurning = false;
    /// <summary>
    /// Captured once in Ready and restored after every page animation.
    /// </summary>
    Vector3 ListPosition;
    #endregion

    #region 子类实现
    public abstract void ClearItem(GameObject Item);
    public abstract void AdaptiveScreen();
    public abstract void NextPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete);
    public abstract void ProPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete);
    public abstract void SetPageOrItems(ArrayList Items);
    #endregion

    #region 分页
    protected void Start()
    {
        Ready();
    }

    void Ready()
    {
        // Lets Start and an earlier SetItems call both work, in either order.
        if (IsReady) return;
        IsReady = true;
        AdaptiveScreen();
        ListPosition = List.localPosition;
        if (GameObjectItems.Count == 0)
        {
            for (int i = 0; i < List.childCount; i++) GameObjectItems.Add(List.GetChild(i).gameObject);
        }
        // Needs at least one entry, from the list or List's children, whenever pageItems is above
        // zero, since copies are made of the first.
        while (GameObjectItems.Count < pageItems)
        {
            GameObject go = Instantiate(GameObjectItems[0]) as GameObject;
            go.transform.SetParent(List, false);
            GameObjectItems.Add(go);
        }
        foreach (GameObject go in GameObjectItems) ClearItem(go);
    }

    public void SetItems(ArrayList items)
    {
        Ready();
        // A copy, so later changes to the caller's list do not affect paging; null becomes empty.
        Items = items == null ? new ArrayList() : new ArrayList(items);
        PageIndex = 0;
        ShowPage();
    }

    void ShowPage()
    {
        foreach (GameObject go in GameObjectItems) ClearItem(go);
        if (ColliderGamgObject != null) ColliderGamgObject.SetActive(true);
        int start = PageIndex * pageItems;
        // Example: 23 items, pageItems 10, page 2 gives start 20 and count min(10, 3) = 3. An
        // empty list gives GetRange(0, 0).
        SetPageOrItems(Items.GetRange(start, Mathf.Min(pageItems, Items.Count - start)));
    }

    public void DeleteItem(GameObject Item)
    {
        // IndexOf gives -1 for an object not in GameObjectItems, which lands below the page start
        // and is ignored.
        int index = GameObjectItems.IndexOf(Item) + PageIndex * pageItems;
        if (index < PageIndex * pageItems || index >= Items.Count) return;
        Items.RemoveAt(index);
        // Steps back when the last page empties: 21 items with pageItems 10 on page 2 leave 20
        // after a delete, and page 2 would start at 20.
        if (PageIndex > 0 && PageIndex * pageItems >= Items.Count) PageIndex--;
        ShowPage();
    }

    public void NextPage()
    {
        if (!IsTurning && (PageIndex + 1) * pageItems < Items.Count) TurnPage(1);
    }

    public void ProPage()
    {
        if (!IsTurning && PageIndex > 0) TurnPage(-1);
    }

    void TurnPage(int step)
    {
        IsTurning = true;
        if (ColliderGamgObject != null) ColliderGamgObject.SetActive(true);
        ChangePageAmimationOnCompleteEvent complete = () =>
        {
            IsTurning = false;
            PageIndex += step;
            List.localPosition = ListPosition;
            ShowPage();
        };
        if (step > 0) NextPageAnimation(List, complete);
        else ProPageAnimation(List, complete);
    }
    #endregion
}
