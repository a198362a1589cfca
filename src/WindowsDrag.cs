/*
 * Lets a UI panel be dragged within its parent. A press brings the panel to the front and records
 * where the panel and the pointer were. Each drag then moves the panel by the pointer's offset in
 * the parent's local space and clamps the result to the parent's rect.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class WindowsDrag : MonoBehaviour,IDragHandler,IPointerDownHandler {

	private RectTransform panelRectTransform;
	private RectTransform parentRectTransform;
	
	private Vector2 originalLocalPointerPosition;
	private Vector3 originalPanelLocalPosition;

	void Start ()
	{
		panelRectTransform = GetComponent<RectTransform>();
		parentRectTransform = transform.parent.GetComponent<RectTransform>();
	}

	public void OnPointerDown(PointerEventData data)
	{
		panelRectTransform.transform.SetAsLastSibling();

		originalPanelLocalPosition = panelRectTransform.localPosition;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRectTransform, data.position, data.pressEventCamera, out originalLocalPointerPosition);
	}
	
	public void OnDrag(PointerEventData eventData)
	{
		if (panelRectTransform == null || parentRectTransform == null) {					
			return;
		} 
	
		Vector2 localPointerPosition;
		if (RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRectTransform, eventData.position, eventData.pressEventCamera, out localPointerPosition)) {
			Vector3 offsetToOriginal = localPointerPosition - originalLocalPointerPosition;
			panelRectTransform.localPosition = originalPanelLocalPosition + offsetToOriginal;
		}
		ClampToWindow();
	}
	// Clamp panel to area of parent
	private void ClampToWindow()
	{
		Vector3 pos = panelRectTransform.localPosition;
		// With a parent rect from -500 to 500 on x and a panel rect from -100 to 100, x is kept
		// within -400 to 400, so the panel's edges never leave the parent.
		Vector3 minPosition = parentRectTransform.rect.min - panelRectTransform.rect.min;
		Vector3 maxPosition = parentRectTransform.rect.max - panelRectTransform.rect.max;
		pos.x = Mathf.Clamp(panelRectTransform.localPosition.x, minPosition.x, maxPosition.x);
		pos.y = Mathf.Clamp(panelRectTransform.localPosition.y, minPosition.y, maxPosition.y);
		panelRectTransform.localPosition = pos;
	}
}
