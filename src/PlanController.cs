/*
 * Saves the products placed under ProductController.Init.LightPanel as a plan folder and can later
 * rebuild them from such a folder. Saving goes CreatPlan, then the CreatPlanFiles coroutine, then
 * CreatPlanXml. That path writes a screenshot, a ProgramList.xml with each child's transform and
 * light settings, and, for the "Self" scene, the background image, then registers the plan with
 * UserDataHelper and OrderController. Restoring runs from Start when the static ReductionPlanPath
 * is non-empty. It reads the XML in one of two layouts, chosen by the note element's version
 * attribute, and creates one object per frame.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Xml;
using System.Text;
public class PlanController : MonoBehaviour
{
    /// <summary>
    /// Start reads this only once, so it must be set before this component starts; an empty value
    /// skips restoring.
    /// </summary>
    public static string ReductionPlanPath = string.Empty;
    /// <summary>
    /// The first instance to run Awake becomes Init; later instances never replace it.
    /// </summary>
    public static PlanController Init;
    public GameObject UIWindows;
    /// <summary>
    /// Folder and database name of the most recent save, set in CreatPlanFiles.
    /// </summary>
    private string PlanName = string.Empty;
    void Awake()
    {
        if (Init == null)
        {
            Init = this;
        }
    }
    void Start()
    {
        if (ReductionPlanPath != string.Empty)
        {
            StartCoroutine("ReductionPlan");
        }
    }
    //==================================创建方案===============================
    public void CreatPlan()
    {
        // Saving does nothing when no product has been placed.
        if (ProductController.Init.LightPanel.childCount > 0)
        {
            StartCoroutine(CreatPlanFiles());
        }
    }
    //================================================================================
    IEnumerator CreatPlanFiles()
    {
        // The UI is hidden and the coroutine waits for the end of the frame so that ReadPixels
        // copies a finished frame without the windows in it.
        UIWindows.SetActive(false);//隐藏ui界面
        yield return new WaitForEndOfFrame(); //使方案方案按钮消失
        //开始截图
        System.DateTime time = System.DateTime.Now;
        // The folder name comes from GlobeClass.MD5Encrypt applied to the current time's default
        // string form.
        PlanName = GlobeClass.MD5Encrypt(time.ToString());
        string DirPath = GlobeClass.GetUserPlan_Path() + "/" + PlanName;
        int Texturewidth = Screen.width;
        int Textureheight = Screen.height;
        // Full-screen RGB24 texture with no mipmaps, so it matches the ReadPixels rectangle
        // exactly.
        Texture2D t = new Texture2D(Texturewidth, Textureheight, TextureFormat.RGB24, false);
        //将图片信息读入Texture2D中
        t.ReadPixels(new Rect(0, 0, Texturewidth, Textureheight), 0, 0, false);
        Directory.CreateDirectory(DirPath);
        string SceneImagePath = DirPath + "/SceneImage.jpg";
        File.WriteAllBytes(SceneImagePath, t.EncodeToJPG(100));
        // The texture is only needed for encoding, so it is destroyed right after the JPG bytes
        // are written.
        Destroy(t);
        CreatPlanXml(DirPath);
        // For the "Self" scene, the background texture itself is saved to the folder and "Self" is
        // recorded as the background. Other scenes record only the background texture's name. The
        // time is stored to the minute.
        if (MainController.SceneId == "Self")
        {
            File.WriteAllBytes(DirPath + "/BackGroud.jpg", (MainController.Init.BackGroud.texture as Texture2D).EncodeToJPG(100));
            UserDataHelper.InsertPlan(PlanName, MainController.SceneId, "Self", time.ToString("yyyy-MM-dd HH:mm"));
        }
        else
        {
            UserDataHelper.InsertPlan(PlanName, MainController.SceneId, MainController.Init.BackGroud.texture.name, time.ToString("yyyy-MM-dd HH:mm"));
        }
        // Called last, once the screenshot, XML and database row all exist.
        OrderController.Init.SetOrderInformation(PlanName, MainController.SceneId, DirPath);
    }
    //==============================
    void CreatPlanXml(string dirpath)
    {
        // "content" is a placeholder replaced by the generated elements. Version '4.0' is what
        // ReductionPlan checks to pick the product layout.
        string MyXmlDoc = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><note version='4.0'>content</note>";
        StringBuilder sb = new StringBuilder();
        //亮度
        sb.Append("<ambient intensity='" + RenderSettings.ambientSkyColor.r.ToString() + "' />");

        for (int i = 0; i < ProductController.Init.LightPanel.childCount; i++)
        {
            // Every child is expected to carry a ModeBase.
            ModeBase go = ProductController.Init.LightPanel.GetChild(i).GetComponent<ModeBase>();
            sb.Append("<product");
            sb.Append(" name='" + go.name + "'");
            // Vector3.ToString("0.000") gives text like "(1.500, -2.000, 0.000)", which
            // GlobeClass.StringToVector3 parses back on restore.
            sb.Append(" position='" + go.transform.localPosition.ToString("0.000") + "'");
            // Only the z angle of the world rotation is kept; restore rebuilds it as Euler(0, 0,
            // z).
            sb.Append(" rotation='" + go.transform.rotation.eulerAngles.z.ToString("0.000") + "'");
            sb.Append(" scale='" + go.transform.localScale.ToString("0.000") + "'");
            sb.Append(" planindex='" + go.PlanIndex.ToString() + "'");
            sb.Append(" intensity='" + go.Intensity.ToString("0.000") + "'");
            sb.Append(" range='" + go.Range.ToString("0.000") + "'");
            sb.Append(" isopenlight='" + go.IsOpenLight.ToString() + "'>");
            sb.Append("</product>");
        }
        MyXmlDoc = MyXmlDoc.Replace("content", sb.ToString());
        File.WriteAllText(dirpath + "/ProgramList.xml", MyXmlDoc);
    }
    //======================================================================================
    IEnumerator ReductionPlan()
    {
        UguiWaitingBox.Show("还原方案中...");
        //创建XML对象
        XmlDocument XDT = new XmlDocument();
        // The file name must match the one CreatPlanXml writes.
        XDT.Load(ReductionPlanPath + "/ProgramList.xml");
        Debug.Log(ReductionPlanPath + "/ProgramList.xml");
        XmlNode Note = XDT.SelectSingleNode("note");
        //创建ProductInfoNodes
        XmlNodeList nodes = Note.ChildNodes;
        RectTransform ParentPanel = ProductController.Init.LightPanel;
        
        
        // Version 4.0 files hold product elements with planindex. Any other or missing version is
        // read as the older layout.
        if(Note.Attributes["version"]!=null && Note.Attributes["version"].Value=="4.0")
        {
            foreach (XmlNode node in nodes)
            {
                if (node.Name == "ambient")
                {
                    AmbientController.Init.AmbientSlider.value = float.Parse(node.Attributes["intensity"].Value);
                    AmbientController.Init.SetAmbientIntensity(float.Parse(node.Attributes["intensity"].Value),true);
                }
                else if (node.Name == "product")
                {
                    // Names have the form "id*n". The part before '*' is the key into
                    // ProductDictionary, and products missing from the dictionary are skipped
                    // silently.
                    string productId = node.Attributes["name"].Value.Split('*')[0];
                    if (GlobeClass.ProductDictionary.ContainsKey(productId))
                    {
                        // A missing planindex attribute falls back to 0.
                        int planIndex = node.Attributes["planindex"] == null ? 0 : int.Parse(node.Attributes["planindex"].Value);
                        string goname = node.Attributes["name"].Value;
                        Vector3 goposition = GlobeClass.StringToVector3(node.Attributes["position"].Value);
                        Vector3 goscale = GlobeClass.StringToVector3(node.Attributes["scale"].Value);
                        ProductData data = GlobeClass.ProductDictionary[productId];
                        GameObject go = ModeTool.CreatModeObject(goname, data.File_Path, goposition, goscale, ParentPanel,planIndex);
                        // Waiting one frame after each creation spreads the loading over frames.
                        // Light settings are applied only after that frame and only if creation
                        // returned an object.
                        yield return null;
                        //设置灯光
                        if (go != null)
                        {
                            //设置灯光参数
                            float Intensity = float.Parse(node.Attributes["intensity"].Value);
                            float Range = float.Parse(node.Attributes["range"].Value);
                            bool IsOpenLight = bool.Parse(node.Attributes["isopenlight"].Value);
                            float rotation = 0;
                            // Files without a rotation attribute get 0, i.e. no rotation.
                            if (node.Attributes["rotation"] != null)
                            {
                                rotation = float.Parse(node.Attributes["rotation"].Value);
                            }
                            go.GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 0, rotation);
                            go.GetComponent<ModeBase>().SetLights(Intensity, Range, IsOpenLight);
                            MainController.Init.SetMode(go);
                        }

                    }
                }
            }
        }
        else
        {
            // The older layout uses light elements that carry a color attribute, and every object
            // is created with plan index 0.
            foreach (XmlNode node in nodes)
            {
                if(node.Name == "ambient")
                {
                    AmbientController.Init.AmbientSlider.value = float.Parse(node.Attributes["intensity"].Value);
                    AmbientController.Init.SetAmbientIntensity(float.Parse(node.Attributes["intensity"].Value), true);
                }
                else if (node.Name == "light")
                {
                    string productId = node.Attributes["name"].Value.Split('*')[0];
                    if (GlobeClass.ProductDictionary.ContainsKey(productId))
                    {
                        ProductData data = GlobeClass.ProductDictionary[productId];
                        string goname = node.Attributes["name"].Value;
                        Vector3 goposition = GlobeClass.StringToVector3(node.Attributes["position"].Value);
                        Vector3 goscale = GlobeClass.StringToVector3(node.Attributes["scale"].Value);
                        GameObject go = ModeTool.CreatModeObject(goname, data.File_Path, goposition, goscale, ParentPanel, 0);
                        yield return null;
                        //设置灯光
                        if (go != null)
                        {
                            //设置灯光参数
                            float Intensity = float.Parse(node.Attributes["intensity"].Value);
                            float Range = float.Parse(node.Attributes["range"].Value);
                            bool IsOpenLight = bool.Parse(node.Attributes["isopenlight"].Value);
                            float rotation = 0;
                            if (node.Attributes["rotation"] != null)
                            {
                                rotation = float.Parse(node.Attributes["rotation"].Value);
                            }
                            go.GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 0, rotation);
                            Color ColorValue = GlobeClass.StringToColor(node.Attributes["color"].Value);
                            go.GetComponent<ModeBase>().SetLights(Intensity, Range, IsOpenLight, ColorValue);
                            MainController.Init.SetMode(go);
                        }

                    }

                }
            }
        }
        // The drag counter resumes after the last child's number. For example, a last child named
        // "A12*7" sets gi to 8. This needs that child's name to contain '*' followed by an
        // integer.
        if (ParentPanel.childCount > 0)
        {
            ProductDrag.gi = int.Parse(ParentPanel.GetChild(ParentPanel.childCount - 1).name.Split('*')[1].Trim()) + 1;
        }
        // Assets released by the restore are unloaded before the waiting box closes.
        Resources.UnloadUnusedAssets();
        UguiWaitingBox.Close();
    }
    /////////////////////////////////////////////////
}
