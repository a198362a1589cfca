/*
 * Opens the scene picker or the saved-plan picker. For the chosen entry it stores the scene id,
 * background texture and plan path in static fields, then loads the DIY scene additively on top of
 * this one.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 配灯场景菜单：选择场景或已保存的方案后以叠加方式进入DIY场景
/// </summary>
public class MenuController : MonoBehaviour
{
    /// <summary>
    /// Points at the last instance that ran Awake.
    /// </summary>
    public static MenuController Init;

    void Awake()
    {
        Init = this;
    }

    void Start()
    {
        FloatingController.Show();
    }

    public void SelectPeiDeng()
    {
        SceneViewer.Show((id, Texture) =>
        {
            SendMessageToServer.SendSceneMessage(id);
            // Passes an empty plan path, whereas SelectPlan passes the chosen plan's folder.
            OpenDIY(id, Texture, string.Empty);
        });
    }

    /// <summary>
    /// 打开已保存的方案：以方案的场景和背景进入DIY场景并还原方案
    /// </summary>
    public void SelectPlan()
    {
        PlanViewer.Show((PlanPath, id, Texture) => OpenDIY(id, Texture, PlanPath));
    }

    void OpenDIY(string id, Texture2D Texture, string PlanPath)
    {
        MainController.DefaultBackGroud = Texture;
        MainController.SceneId = id;
        PlanController.ReductionPlanPath = PlanPath;
        GlobeClass.HideSceneName = SceneManager.GetActiveScene().name;
        SceneManager.LoadScene("DIY", LoadSceneMode.Additive);
    }
}
