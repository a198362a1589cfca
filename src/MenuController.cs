using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 配灯场景菜单：选择场景后以叠加方式进入DIY场景
/// </summary>
public class MenuController : MonoBehaviour
{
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
            MainController.DefaultBackGroud = Texture;
            MainController.SceneId = id;
            SendMessageToServer.SendSceneMessage(id);
            PlanController.ReductionPlanPath = string.Empty;
            GlobeClass.HideSceneName = SceneManager.GetActiveScene().name;
            SceneManager.LoadScene("DIY", LoadSceneMode.Additive);
        });
    }
}
