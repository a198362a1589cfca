/*
 * Builds a tree of buttons under this RectTransform from XML nodes linked by parentid, indenting
 * each level and showing only top-level items at first. Initialize clears the old items, builds
 * the tree recursively, opens the chain of first items down to the first leaf, then raises
 * OnMenuStart. Clicking an item selects it, toggles its children and raises OnMenuClick.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[Serializable]
public class TreeViewEvent : UnityEvent<MyTreeView> { }

public class TreeViewData
{
    public string Id, Name;
}

public class MyTreeViewItem
{
    public TreeViewData Data;
    public GameObject Item;
    public List<MyTreeViewItem> Children;
    /// <summary>
    /// True while its children are shown; SetOpen keeps it in step with their active state.
    /// </summary>
    public bool IsOpen;
    public bool HaveChild { get { return Children.Count > 0; } }
}

/// <summary>
/// 系列菜单树：建好后发出OnMenuStart，点击项时发出OnMenuClick
/// </summary>
public class MyTreeView : MonoBehaviour
{
    #region 变量
    public TreeViewEvent OnMenuStart = new TreeViewEvent();
    public TreeViewEvent OnMenuClick = new TreeViewEvent();

    /// <summary>
    /// 第一个末级菜单Id（没有子菜单时为根Id）
    /// </summary>
    public string FristSelectItemId = string.Empty;

    public MyTreeViewItem SelectItem;
    #endregion

    #region 公共事件
    /// <summary>
    /// Example: root R with items A (children A1, A2) and B selects A1, opens A so A1 and A2 show,
    /// and sets FristSelectItemId to A1. Null Nodes returns before OnMenuStart, while nodes with
    /// none under RootId raise it with SelectItem null and the id left as RootId.
    /// </summary>
    public void Initialize(XmlNodeList Nodes, string RootId)
    {
        GlobeClass.ClearList(GetComponent<RectTransform>());
        SelectItem = null;
        FristSelectItemId = RootId;
        if (Nodes == null) return;
        List<MyTreeViewItem> level = CreatItems(Nodes, RootId, 0);
        while (level.Count > 0)
        {
            SelectItem = level[0];
            FristSelectItemId = SelectItem.Data.Id;
            if (SelectItem.HaveChild) SetOpen(SelectItem, true);
            level = SelectItem.Children;
        }
        OnMenuStart.Invoke(this);
    }
    #endregion

    #region 菜单项
    /// <summary>
    /// Scans every node on each call, so each level rescans the whole list; every node needs
    /// parentid, tid and title attributes. A child is created right after its parent, so each
    /// subtree sits directly below its parent in the hierarchy.
    /// </summary>
    List<MyTreeViewItem> CreatItems(XmlNodeList Nodes, string ParentId, int Depth)
    {
        List<MyTreeViewItem> items = new List<MyTreeViewItem>();
        foreach (XmlNode node in Nodes)
        {
            if (node.Attributes["parentid"].Value != ParentId) continue;
            MyTreeViewItem item = new MyTreeViewItem();
            item.Data = new TreeViewData { Id = node.Attributes["tid"].Value, Name = node.Attributes["title"].Value };
            item.Item = Instantiate(Resources.Load("Prefabs/TreeViewItem")) as GameObject;
            item.Item.name = item.Data.Id;
            item.Item.transform.SetParent(transform, false);
            Transform label = item.Item.transform.Find("Label");
            label.GetComponent<Text>().text = item.Data.Name;
            label.GetComponent<RectTransform>().anchoredPosition += new Vector2(Depth * 20, 0);
            // Only top-level items start visible; deeper ones appear through SetOpen.
            item.Item.SetActive(Depth == 0);
            item.Item.GetComponent<Button>().onClick.AddListener(() => Item_Click(item));
            items.Add(item);
            item.Children = CreatItems(Nodes, item.Data.Id, Depth + 1);
        }
        return items;
    }

    void Item_Click(MyTreeViewItem item)
    {
        SelectItem = item;
        // Leaves are selected without opening anything but still raise OnMenuClick.
        if (item.HaveChild) SetOpen(item, !item.IsOpen);
        OnMenuClick.Invoke(this);
    }

    /// <summary>
    /// 展开显示子项，收起时同时收起所有下级
    /// </summary>
    void SetOpen(MyTreeViewItem item, bool open)
    {
        item.IsOpen = open;
        foreach (MyTreeViewItem child in item.Children)
        {
            child.Item.SetActive(open);
            if (!open) SetOpen(child, false);
        }
    }
    #endregion
}
