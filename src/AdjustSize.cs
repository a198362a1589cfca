/*
 * Widens this object's layout element once at start to the Reference's preferred width plus
 * Padding, also in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AdjustSize : MonoBehaviour {
  public RectTransform Reference;
  Vector2 ReferenceSize;
  public float Padding = 30;

  // Use this for initialization
  void Start () {
    if(Reference != null) {
      // Example: a preferred width of 120 with Padding 30 gives 150.
      GetComponent<UnityEngine.UI.LayoutElement>().preferredWidth = UnityEngine.UI.LayoutUtility.GetPreferredWidth(Reference) + Padding;
    }
  }
  void Update() {
  }
}
