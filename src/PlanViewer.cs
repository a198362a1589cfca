/*
 * Lists the saved plans from the user database as thumbnail buttons, newest first by the stored
 * time text. Choosing one loads that plan's background and hands the plan folder, scene id and
 * texture to the callback, then closes. Show only instantiates the prefab and stores the callback;
 * Start builds the list on the instance afterwards.
 */
using System.Data;
using System.IO;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 方案列表：用户保存的方案按时间倒序排列，选中后返回方案路径、场景Id和背景图片
/// </summary>
public class PlanViewer : MonoBehaviour
{
    public RectTransform List;
    private UnityAction<string, string, Texture2D> CallBack;

    #region 显示
    public static void Show(UnityAction<string, string, Texture2D> _CallBack)
    {
        GameObject Obj = Instantiate(Resources.Load("PlanViewer")) as GameObject;
        Obj.name = "PlanViewer";
        Obj.GetComponent<PlanViewer>().CallBack = _CallBack;
    }

    void Start()
    {
        foreach (DataRow row in UserDataHelper.SelectAllPlan().Rows)
        {
            string PlanPath = GlobeClass.GetUserPlan_Path() + "/" + row["plan_name"];
            // Each button shows the plan folder's SceneImage.jpg thumbnail and the saved time.
            SceneViewer.CreatItem(List, row["plan_name"].ToString(), ImageTool.LoadSpritByPath(PlanPath + "/SceneImage.jpg"), row["time"].ToString()).onClick.AddListener(() =>
            {
                Texture2D Tex = LoadBackGroud(PlanPath, row["scene_number"].ToString());
                // A missing background leaves the viewer open; LoadBackGroud has already shown the
                // message.
                if (Tex != null)
                {
                    Destroy(gameObject);
                    CallBack(PlanPath, row["scene_id"].ToString(), Tex);
                }
            });
        }
        if (List.childCount == 0)
        {
            UguiNoticeBox.Show("暂无方案");
        }
    }

    public void Canel()
    {
        Destroy(gameObject);
    }
    #endregion

    #region 公用
    /// <summary>
    /// 方案背景：自定义场景（Self）为方案中的BackGroud.jpg，其余按场景编号读取场景图片
    /// </summary>
    static Texture2D LoadBackGroud(string PlanPath, string SceneNumber)
    {
        Texture2D Tex = null;
        if (Directory.Exists(PlanPath))
        {
            if (SceneNumber == "Self")
            {
                Tex = ImageTool.LoadTexture2DByPath(PlanPath + "/BackGroud.jpg", true);
            }
            else
            {
                DataTable dt = DataHelper.SelectSceneBySceneNumber(SceneNumber);
                if (dt.Rows.Count > 0)
                {
                    // Returns SceneViewer's result directly, so a failed load there shows only its
                    // own message, not a second one here.
                    return SceneViewer.LoadScene(dt.Rows[0]);
                }
            }
        }
        if (Tex == null)
        {
            UguiMessageBox.Show("提示", "文件不存在");
        }
        return Tex;
    }
    #endregion
}
