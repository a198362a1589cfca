/*
 * Sizes a square handle to 30% of ModeRect's larger side, so 400×200 gives 120×120, and turns
 * drags on it into resize steps on ModeRect's ModeBase.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchSize : MonoBehaviour,IDragHandler {

	public RectTransform ModeRect;

	void Start()
    {
        if (ModeRect.sizeDelta.x > ModeRect.sizeDelta.y)
        {
            GetComponent<RectTransform>().sizeDelta = new Vector2(ModeRect.sizeDelta.x * 0.3f, ModeRect.sizeDelta.x * 0.3f);
        }
        else
        {
            GetComponent<RectTransform>().sizeDelta = new Vector2(ModeRect.sizeDelta.y * 0.3f, ModeRect.sizeDelta.y * 0.3f);
        }
    }
	
	public void OnDrag(PointerEventData eventData)
    {
        // Leftward or upward movement shrinks and rightward or downward movement grows. A drag
        // going right and up shrinks, because the first test wins.
        if (eventData.delta.x < 0 || eventData.delta.y > 0)
        {
            ModeRect.GetComponent<ModeBase>().ChangeSize("minus");
        }
        else if (eventData.delta.x > 0 || eventData.delta.y < 0)
        {
            ModeRect.GetComponent<ModeBase>().ChangeSize("add");
        }
	}
}
