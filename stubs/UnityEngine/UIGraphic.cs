// Part of the stand-in for the Unity engine (UGUI): Canvas, GraphicRaycaster, Graphic, Image, RawImage, Text.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    // A root canvas (Screen Space - Overlay) covers the screen, so a screen point is a world point.
    public class Canvas : MonoBehaviour
    {
        void Awake() => Fit();
        void Update() => Fit();
        void Fit()
        {
            if (transform.parent != null && transform.parent.GetComponentsInParent<Canvas>(true).Length > 0) return;
            var rt = (RectTransform)transform;
            rt.anchorMin = rt.anchorMax = Vector2.zero;
            rt.sizeDelta = new Vector2(Screen.width, Screen.height);
            rt.localScale = Vector3.one;
            rt.localPosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        }
    }
}

namespace UnityEngine.UI
{
    public class GraphicRaycaster : UIBehaviour
    {
        // The raycast-target graphics under the screen point, topmost first.
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var all = GetComponentsInChildren<Graphic>();
            for (int i = all.Length - 1; i >= 0; i--)
            {
                var g = all[i];
                if (g.enabled && g.raycastTarget && RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position))
                    resultAppendList.Add(new RaycastResult { gameObject = g.gameObject });
            }
        }
    }

    public class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public bool raycastTarget = true;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        [SerializeField] float m_FillAmount = 1;
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        public Text() { color = new Color(50 / 255f, 50 / 255f, 50 / 255f, 1); }
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public int fontSize = 14;

        // Estimated: CJK and full-width characters are fontSize wide, others half; one line per '\n'.
        public float preferredWidth
        {
            get
            {
                float max = 0;
                foreach (var line in m_Text.Split('\n'))
                {
                    float w = 0;
                    foreach (char c in line) w += c >= 0x2E80 ? fontSize : fontSize / 2f;
                    max = Math.Max(max, w);
                }
                return max;
            }
        }
        /// <summary>
        /// Gives the count of '\n'-separated lines times fontSize, with no line spacing or
        /// wrapping, whereas Unity's Text measures the text as its font lays it out.
        /// </summary>
        public float preferredHeight => m_Text.Split('\n').Length * fontSize;
    }
}
