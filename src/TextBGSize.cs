/*
 * Widens this background to the Label child's preferred text width plus 20, keeping its height, in
 * edit mode too.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class TextBGSize : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        GetComponent<RectTransform>().sizeDelta = new Vector2(transform.FindChild("Label").GetComponent<Text>().preferredWidth + 20, GetComponent<RectTransform>().sizeDelta.y);
    }
}
