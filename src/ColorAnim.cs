/*
 * Tints a target graphic and an optional list of extra graphics with normal, highlighted or
 * disabled colors, following pointer hover and the interactable state of the Selectable on the
 * same object. The Interactable setter picks the color from the new state and isPointInside.
 * Update copies the Selectable's state each frame, while the pointer handlers and OnDisable
 * recolor directly.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ColorAnim : MonoBehaviour,IPointerEnterHandler,IPointerExitHandler
{
    /// <summary>
    /// Hidden from serialization; Start and Update set it from the Selectable.
    /// </summary>
    [System.NonSerialized]
    public bool interactable;
    public bool Interactable
    {

        get
        {
            return interactable;
        }
        set
        {
            interactable = value;
            // Without a TargetGraphic nothing is recolored, not even the list.
            if (TargetGraphic != null)
            {
                if (!value)//需要禁用
                {
                    TargetGraphic.color = DisabledColor;
                    SetTargetGraphicListColor(DisabledColor);
                }
                else//需要激活
                {
                    if (isPointInside)
                    {
                        TargetGraphic.color = HighlightedColor;
                        SetTargetGraphicListColor(HighlightedColor);
                    }
                    else
                    {
                        TargetGraphic.color = NormalColor;
                        SetTargetGraphicListColor(NormalColor);
                    }
                }
            }
        }
    }

    public UnityEngine.Color NormalColor = Color.white;
    public UnityEngine.Color HighlightedColor = Color.white;
    public UnityEngine.Color DisabledColor = Color.white;

    public UnityEngine.UI.Graphic TargetGraphic;
    public UnityEngine.UI.Graphic[] TargetGraphicList;

    // Use this for initialization
    void Start()
    {
        // Reads the Selectable on this object; Update repeats this whenever the state differs.
        Interactable = GetComponent<Selectable>().interactable;
    }

    void SetTargetGraphicListColor(Color TempColor)
    {
        if (TargetGraphicList != null)
        {
            for (int i = 0; i < TargetGraphicList.Length; i++)
            {
                TargetGraphicList[i].color = TempColor;
            }
        }
    }
    /// <summary>
    /// Resets to the normal or disabled color, so a re-enabled object comes back without its
    /// highlight.
    /// </summary>
    void OnDisable()
    {

        if (TargetGraphic == null)
        {
            return;
        }
        if (interactable)
        {
            TargetGraphic.color = NormalColor;
            SetTargetGraphicListColor(NormalColor);
        }
        else
        {
            TargetGraphic.color = DisabledColor;
            SetTargetGraphicListColor(DisabledColor);
        }
    }
    bool isPointInside = false;
    public void OnPointerEnter(PointerEventData EventData)
    {
        // During a press, entering counts only if the press started on this object, so dragging in
        // from elsewhere does not highlight it.
        if (EventData.eligibleForClick)
        {
            if (EventData.pointerPress == gameObject)
            {
                isPointInside = true;
            }

        }
        else
        {
            isPointInside = true;
        }

        if (interactable && isPointInside && TargetGraphic != null)
        {
            TargetGraphic.color = HighlightedColor;
            SetTargetGraphicListColor(HighlightedColor);
        }

    }

    public void OnPointerExit(PointerEventData EventData)
    {
        // Leaving clears hover; a disabled graphic keeps its disabled color.
        isPointInside = false;
        if (interactable && TargetGraphic != null)
        {
            TargetGraphic.color = NormalColor;
            SetTargetGraphicListColor(NormalColor);
        }
    }
    // Update is called once per frame
    void Update()
    {
        // Syncs every frame but calls the setter only when the state differs, so colors change
        // only on transitions.
        if ((GetComponent<Selectable>() != null) && (GetComponent<Selectable>().interactable != Interactable))
        {
            Interactable = GetComponent<Selectable>().interactable;
        }
    }

}
