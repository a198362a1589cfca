/*
 * Lists local scenes as image buttons labelled with scene number and use count, highest count
 * first. Choosing one loads its picture and passes the scene id and texture to the callback, then
 * closes. LoadScene and CreatItem are also used by PlanViewer.
 */
using System.Data;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 场景库：本地场景按使用次数排列，选中后返回场景Id和图片
/// </summary>
public class SceneViewer : MonoBehaviour
{
    public RectTransform List;
    private UnityAction<string, Texture2D> CallBack;

    #region 显示
    public static void Show(UnityAction<string, Texture2D> _CallBack)
    {
        GameObject Obj = Instantiate(Resources.Load("SceneViewer")) as GameObject;
        Obj.name = "SceneViewer";
        Obj.GetComponent<SceneViewer>().CallBack = _CallBack;
    }

    void Start()
    {
        // An empty filter with this sort text returns all rows ordered by scene_clicksum,
        // descending.
        foreach (DataRow row in DataHelper.SelectAllScene().Select(string.Empty, "scene_clicksum DESC"))
        {
            CreatItem(List, row["id"].ToString(), ImageTool.LoadSpritByPath(GlobeClass.GetApp_FilePath() + "/" + row["scene_path"]), row["scene_number"] + "  使用" + row["scene_clicksum"] + "次").onClick.AddListener(() =>
            {
                Texture2D Tex = LoadScene(row);
                // On a failed load the viewer stays open; LoadScene has shown the message.
                if (Tex != null)
                {
                    Destroy(gameObject);
                    CallBack(row["id"].ToString(), Tex);
                }
            });
        }
        if (List.childCount == 0)
        {
            UguiNoticeBox.Show("暂无场景");
        }
    }

    public void Canel()
    {
        Destroy(gameObject);
    }
    #endregion

    #region 公用
    /// <summary>
    /// 读取场景图片，图片名为场景编号（方案保存时使用）
    /// </summary>
    public static Texture2D LoadScene(DataRow row)
    {
        // The path is the app file path plus the row's scene_path; a null result shows the message
        // here, so callers only need to check for null.
        Texture2D Tex = ImageTool.LoadTexture2DByPath(GlobeClass.GetApp_FilePath() + "/" + row["scene_path"], true);
        if (Tex == null)
        {
            UguiMessageBox.Show("提示", "文件不存在");
            return null;
        }
        Tex.name = row["scene_number"].ToString();
        return Tex;
    }

    /// <summary>
    /// 列表项：图片和文字，返回其按钮
    /// </summary>
    public static Button CreatItem(Transform List, string name, Sprite sprite, string text)
    {
        GameObject Item = Instantiate(Resources.Load("Prefabs/ViewerItem")) as GameObject;
        Item.name = name;
        Item.transform.SetParent(List, false);
        Item.transform.Find("Image").GetComponent<Image>().sprite = sprite;
        Item.transform.Find("Label").GetComponent<Text>().text = text;
        return Item.GetComponent<Button>();
    }
    #endregion
}
