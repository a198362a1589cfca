/*
 * Every frame, and in the drag handlers, checks each ImageItem child of the ScrollRect content
 * against this viewport's rect. It calls Load if the item overlaps the viewport and Unload
 * otherwise.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 启用时只为视野内的ImageItem加载图片，其余释放
/// </summary>
[RequireComponent(typeof(ScrollRect))]
public class ScrollViewGrid : MonoBehaviour
{
    void Update()
    {
        Refresh();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        Refresh();
    }

    public void OnDrag(PointerEventData eventData)
    {
        Refresh();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        Refresh();
    }

    void Refresh()
    {
        RectTransform view = GetComponent<RectTransform>();
        RectTransform content = GetComponent<ScrollRect>().content;
        Rect r = view.rect;
        for (int i = 0; i < content.childCount; i++)
        {
            ImageItem item = content.GetChild(i).GetComponent<ImageItem>();
            if (item == null) continue;
            Vector2 size = item.GetComponent<RectTransform>().rect.size;
            Vector3 p = view.InverseTransformPoint(item.transform.position);
            // Uses the item's full size on each side of its position as margin; with view x from
            // -300 to 300 and width 100, an item at x 350 still loads.
            if (p.x + size.x > r.xMin && p.x - size.x < r.xMax && p.y + size.y > r.yMin && p.y - size.y < r.yMax)
                item.Load();
            else
                item.Unload();
        }
    }
}
