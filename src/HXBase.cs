/*
 * Builds an interactive layout from an HXFile: CreatBase sizes this RectTransform, sets the
 * background from the stored image bytes and spawns one labelled PointBase prefab per point.
 * Clicking a point looks up its label among the nodes stored under this object's name in
 * GlobeClass.HXLayout and takes that node's scene number. The scene's record from DataHelper then
 * supplies MainController's background texture and scene id, and the DIY scene is loaded on top of
 * the current one.
 */
using System.Data;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

public class HXBase : MonoBehaviour
{
    public void CreatBase(HXFile hxfile)
    {
        RectTransform rect = GetComponent<RectTransform>();
        rect.sizeDelta = GlobeClass.StringToVector2(hxfile.HXSize);

        //把图片设置到目标背景
        Texture2D tex = new Texture2D(0, 0, TextureFormat.RGBA32, false);
        // LoadImage resizes the 0 by 0 texture to the decoded image; bytes that cannot be decoded
        // leave the existing sprite in place.
        if (tex.LoadImage(hxfile.HXImage, true))
        {
            GetComponent<Image>().sprite = ImageTool.CreatSprite(tex);
        }

        for (int i = 0; i < hxfile.Points.Count; i++)
        {
            HXFPointInformation hxinfo = hxfile.Points[i];

            GameObject go = Instantiate(Resources.Load("HX/PointBase")) as GameObject;
            go.transform.SetParent(rect, false);
            go.GetComponent<RectTransform>().anchoredPosition = GlobeClass.StringToVector2(hxinfo.Position);

            go.name = hxinfo.Name;
            go.transform.FindChild("TextBG/Label").GetComponent<Text>().text = hxinfo.Text;
            // Each point reports clicks to Icon_Click, which uses the point's label text as the
            // title to look up.
            go.GetComponent<ButtonClick>().ButtonOnClick += Icon_Click;
        }
        Resources.UnloadUnusedAssets();

    }

    public void Icon_Click(Button Btn)
    {
        string title = Btn.transform.FindChild("TextBG/Label").GetComponent<Text>().text;
        GlobeClass.GetHXLayout();

        // The key is this GameObject's name; the first child node whose title attribute equals the
        // clicked label decides the scene.
        if (GlobeClass.HXLayout.Contains(name))
        {
            XmlNodeList nodelist = ((XmlNode)GlobeClass.HXLayout[name]).ChildNodes;

            foreach (XmlNode xn in nodelist)
            {
                if (xn.Attributes["title"].Value == title)
                {
                    LoadScene(xn.Attributes["scene"].Value);
                    break;
                }
            }
        }
    }

    private void LoadScene(string Number)
    {
        DataTable dt = DataHelper.SelectSceneBySceneNumber(Number);

        if (dt.Rows.Count > 0)
        {
            string ImagePath = GlobeClass.GetApp_FilePath() + "/" + dt.Rows[0]["scene_path"].ToString();
            string name = dt.Rows[0]["scene_number"].ToString();


            Texture2D Tex = ImageTool.LoadTexture2DByPath(ImagePath, true);
            Tex.name = name;
            MainController.DefaultBackGroud = Tex;


            MainController.SceneId = dt.Rows[0]["id"].ToString();

            //发送指令
            SendMessageToServer.SendSceneMessage(MainController.SceneId);

            PlanController.ReductionPlanPath = string.Empty;


            // The active scene's name is saved before DIY is loaded additively alongside it.
            GlobeClass.HideSceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

            UnityEngine.SceneManagement.SceneManager.LoadScene("DIY", UnityEngine.SceneManagement.LoadSceneMode.Additive);
        }
        else
        {
            UguiMessageBox.Show("提示","文件不存在");
        }
    }
}
