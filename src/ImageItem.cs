/*
 * Loads a list item's picture from ImagePath when Load is called and drops it on Unload. Loaded is
 * set as soon as loading starts, so repeated Load calls start one request. The coroutine checks
 * Loaded again, so a picture that arrives after Unload is not shown.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 列表项图片：进入视野时加载，离开时释放
/// </summary>
public class ImageItem : MonoBehaviour
{
    public string ImagePath;

    bool Loaded = false;

    /// <summary>
    /// The child is looked up on every access, so the item must have MainPanel/ProductImage.
    /// </summary>
    Image ProductImage { get { return transform.Find("MainPanel/ProductImage").GetComponent<Image>(); } }

    public void Load()
    {
        // An inactive object can't run a coroutine, so Load does nothing until the item is active.
        if (!Loaded && gameObject.activeInHierarchy)
        {
            Loaded = true;
            StartCoroutine(ILoad());
        }
    }

    IEnumerator ILoad()
    {
        WWW www = new WWW(ImagePath);
        yield return www;
        if (Loaded && string.IsNullOrEmpty(www.error))
        {
            ProductImage.sprite = ImageTool.CreatSprite(www.texture);
        }
    }

    public void Unload()
    {
        if (Loaded)
        {
            Loaded = false;
            ProductImage.sprite = null;
        }
    }
}
