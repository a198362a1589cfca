/*
 * Lets a product item in the scroll list be dragged into the scene. A drag that starts mostly
 * horizontal creates a floating icon that follows the pointer, and dropping it creates a model
 * inside ProductController.Init.LightPanel. Any other drag is passed to ParentScrollRect, and to
 * its ScrollViewGrid when that is enabled, so the list still scrolls. Whether m_DraggingIcon
 * exists decides which path OnDrag and OnEndDrag take.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.IO;
using UnityEngine.UI;
[RequireComponent(typeof(Image))]
public class ProductDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	public Transform GamePanel;
	//拖拽的对象
	private GameObject m_DraggingIcon;
	//拖拽位置
	private RectTransform m_DraggingPlane;
	//是否跟踪移动
	public bool dragOnSurfaces = true;
	public ScrollRect ParentScrollRect;

	private Vector2 PointPosition;
	public void OnBeginDrag(PointerEventData eventData)
	{
		//找父画布
		Canvas _canvas = FindInParents<Canvas>(gameObject);
		if (_canvas == null)
			return;
		// Decided by the first movement: a delta of (5, 2) starts an icon drag, while (2, 5)
		// scrolls the list.
		if (Mathf.Abs(eventData.delta.x) > Mathf.Abs(eventData.delta.y))
		{
			//创建拖拽的对象
			m_DraggingIcon = Instantiate(Resources.Load("CreatModeUI")) as GameObject;
			m_DraggingIcon.name = "icon";
			m_DraggingIcon.transform.SetParent(_canvas.transform, false);
			m_DraggingIcon.transform.SetAsLastSibling();
			m_DraggingIcon.transform.GetComponent<Image>().sprite = eventData.pointerPress.transform.Find("MainPanel/ProductImage").GetComponent<Image>().sprite;
			//跟踪对象
			if (dragOnSurfaces)
			{
				m_DraggingPlane = transform as RectTransform;
			}
			else
			{
				m_DraggingPlane = _canvas.transform as RectTransform;
			}
			SetDraggedPosition(eventData);
		}
		else
		{
			//这里关闭eventData.eligibleForClick 防止这里触发Button时间
			//因为ScrollRect自身管理pressed事件
			eventData.eligibleForClick = false;
			ParentScrollRect.OnBeginDrag(eventData);
			if (ParentScrollRect.GetComponent<ScrollViewGrid>() != null && ParentScrollRect.GetComponent<ScrollViewGrid>().enabled)
			{
				ParentScrollRect.GetComponent<ScrollViewGrid>().OnBeginDrag(eventData);
			}
		}
	}
	public void OnDrag(PointerEventData data)
	{
		if (m_DraggingIcon != null)
		{
			SetDraggedPosition(data);
		}
		else
		{
			ParentScrollRect.OnDrag(data);
			if (ParentScrollRect.GetComponent<ScrollViewGrid>() != null && ParentScrollRect.GetComponent<ScrollViewGrid>().enabled)
			{
				ParentScrollRect.GetComponent<ScrollViewGrid>().OnDrag(data);
			}
		}
	}
	private void SetDraggedPosition(PointerEventData data)
	{
		// With dragOnSurfaces the plane follows whatever RectTransform is under the pointer, so
		// the icon takes that surface's rotation; if the pointer ray misses the plane, the icon
		// stays put.
		if (dragOnSurfaces && data.pointerEnter != null && data.pointerEnter.transform as RectTransform != null)
		{
			m_DraggingPlane = data.pointerEnter.transform as RectTransform;
		}
		var rt = m_DraggingIcon.GetComponent<RectTransform>();
		Vector3 globalMousePos;
		if (RectTransformUtility.ScreenPointToWorldPointInRectangle(m_DraggingPlane, data.position, data.pressEventCamera, out globalMousePos))
		{
			rt.position = globalMousePos;
			rt.rotation = m_DraggingPlane.rotation;
		}
	}
	/// <summary>
	/// Appended to created ids so repeated drops of one product stay distinct, e.g. product X with
	/// gi at 2 gives "X*2"; it advances only when a model is actually created.
	/// </summary>
	public static int gi = 0;
	public void OnEndDrag(PointerEventData eventData)
	{

		if (m_DraggingIcon != null)
		{
			Destroy(m_DraggingIcon);
			Vector3 globalMousePos;
			if (RectTransformUtility.ScreenPointToWorldPointInRectangle(m_DraggingPlane, eventData.position, eventData.pressEventCamera, out globalMousePos))
			{
				// The GameObject name is the product Id set by ProductController; a name missing
				// from the dictionary makes the drop do nothing.
				if (GlobeClass.ProductDictionary.ContainsKey(this.gameObject.name))
				{
					ProductData data = GlobeClass.ProductDictionary[this.gameObject.name];
					if (File.Exists(data.File_Path))
					{
						Debug.Log(data.File_Path);
						string id = data.Id + "*" + gi;
						// The drop point is converted into LightPanel's local space before it is
						// passed with LightPanel to ModeTool.CreatModeObject.
						Vector3 lp = ProductController.Init.LightPanel.InverseTransformPoint(globalMousePos);

						Vector3 Scale = Vector3.one;
						GameObject obj = ModeTool.CreatModeObject(id, data.File_Path, lp, Scale, ProductController.Init.LightPanel, 0);
						if (obj != null)
						{
							gi++;
							MainController.Init.SetMode(obj);
							// The drop is recorded in history only while the history panel is
							// closed.
							if (!LishiController.Init.LiShiPanel.gameObject.activeSelf)
							{
								LishiController.Init.AddOldLight(data.Id);
							}
							SendMessageToServer.SendProductMessage(data.Id);
							Resources.UnloadUnusedAssets();
						}
					}
					else
					{
						UguiMessageBox.Show("提示", "没有找到所需文件");
					}
				}
			}
		}
		else
		{
			ParentScrollRect.OnEndDrag(eventData);
			if (ParentScrollRect.GetComponent<ScrollViewGrid>() != null && ParentScrollRect.GetComponent<ScrollViewGrid>().enabled)
			{
				ParentScrollRect.GetComponent<ScrollViewGrid>().OnEndDrag(eventData);
			}
		}
	}
	/// <summary>
	/// Checks go itself, then each ancestor in turn, and returns the nearest T or null.
	/// </summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		var comp = go.GetComponent<T>();

		if (comp != null)
			return comp;

		Transform t = go.transform.parent;
		while (t != null && comp == null)
		{
			comp = t.gameObject.GetComponent<T>();
			t = t.parent;
		}
		return comp;
	}
}
