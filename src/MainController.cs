/*
 * Runs the DIY screen. Start deactivates every root object of the scene named by
 * GlobeClass.HideSceneName, makes the DIY scene active, reapplies the last background and sizes
 * the button list. UI callbacks open the scene picker, slide the product and button lists, open
 * history, show help and share a screenshot. A QR scan resolves a product id to a local file or a
 * download, builds the object through ModeTool.CreatModeObject, and wires its LongPress event to
 * ShowAdjustPanel through SetMode. SelectMode is the state that the adjust panel shares with this
 * class. BackPeideng undoes what Start did to the scenes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;
using System.IO;
using UnityEngine.SceneManagement;

/// <summary>
/// 描述：主流程控制器
/// </summary>
public class MainController : MonoBehaviour {
    /// <summary>
    /// Static, so the last background chosen outlives a reload of the DIY scene. SetBackGround
    /// overwrites it each time, and Start reapplies it when it is set.
    /// </summary>
    public static Texture2D DefaultBackGroud = null;
    public GameObject WindowsUI;
    /// <summary>
    /// 放置模型的窗口
    /// </summary>
    public RectTransform ShowPanel;
    /// <summary>
    /// 主Canvas
    /// </summary>
    public Canvas MainCanvas;
    /// <summary>
    /// 产品列表窗口
    /// </summary>
    public RectTransform ListBackGroudPanel;
    /// <summary>
    /// 产品列表按钮列表
    /// </summary>
    public RectTransform ListPanel;
    /// <summary>
    /// 产品调整窗口
    /// </summary>
    public GameObject AdjustPanel;
    /// <summary>
    /// 当前选中的模型
    /// </summary>
    [System.NonSerialized]
    public ModeBase SelectMode;
    /// <summary>
    /// 模型列表
    /// </summary>
    public Transform ModePanel;
    /// <summary>
    /// 背景
    /// </summary>
    public RawImage BackGroud;
    /// <summary>
    /// 按钮列表
    /// </summary>
    public RectTransform ButtonList;
    /// <summary>
    /// 灯光历史窗口的GUI
    /// </summary>
    public GameObject LishiWindows;
    /// <summary>
    /// EventSystem对象
    /// </summary>
    public GameObject EventSystemObject;
    /// <summary>
    /// 是否以独立场景的形式进入DIY场景
    /// </summary>
    public static bool IsLoadModeAdditive = false;
    /// <summary>
    /// 场景的Id号
    /// </summary>
    public static string SceneId;
    /// <summary>
    /// Set only by the first instance that wakes, and nothing in this class clears it, so later
    /// instances leave it pointing at the first.
    /// </summary>
    public static MainController Init;
    public Color AmbientColor = Color.white;

    private void Awake()
    {
        if (Init == null)
        {
            Init = this;
        }
            
    }
    private void Start()
    {
        //隐藏悬浮按钮
        FloatingController.Hide();
        //隐藏当前场景所有GameObject
        HideSceneGameObject();
        // Only reapplies a background picked earlier. With no earlier choice, the RawImage keeps
        // the texture it was given in the scene.
        if (DefaultBackGroud != null)
        {
            SetBackGround(DefaultBackGroud);
        }
        //设置产品列表窗口和按钮列表窗口高度
        ButtonList.FindChild("List").GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0);
        ButtonList.FindChild("List").GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0);
        ButtonList.FindChild("List").GetComponent<RectTransform>().sizeDelta = new Vector2(ButtonList.rect.width, ButtonList.rect.height);
        //列表在Scroller不能正确获取RectTransform.rect.width,手动设置。
        AmbientController.Init.SetAmbientIntensity(0.5f, true);
    }
    /// <summary>
    /// 设置DIY场景的背景
    /// </summary>
    /// <param name="Texture"></param>
    public void SetBackGround(Texture2D Texture)
    {
        BackGroud.texture = Texture;
        // The fitter keeps the picture's proportions. For example, a 1920×1080 texture gives a
        // ratio of about 1.78. Texture must not be null.
        BackGroud.GetComponent<AspectRatioFitter>().aspectRatio = (float)Texture.width / (float)Texture.height;
        // Stored in the static field so the next Start of the DIY scene shows the same picture.
        DefaultBackGroud = Texture;
    }
    /// <summary>
    /// 打开场景库
    /// </summary>
    public void SceneKu()
    {
        // The picker's callback records the scene id in history, keeps it in the static SceneId,
        // and swaps the background to the chosen texture.
        SceneViewer.Show(delegate(string id,Texture2D Texture)
        {
            LishiController.Init.AddOldScene(id);
            SceneId = id;
            SetBackGround( Texture);
        });
    }
    /// <summary>
    /// 隐藏场景的所有GameObject
    /// </summary>
    private  void HideSceneGameObject()
    {
        Scene PeiDengScene = SceneManager.GetSceneByName(GlobeClass.HideSceneName);
        // The other scene is found by name. When it is not loaded, IsValid is false and nothing is
        // hidden.
        if (PeiDengScene.IsValid())
        {
            GameObject[] rootGOs = PeiDengScene.GetRootGameObjects();
            for (int i = 0; i < rootGOs.Length; i++)
            {
                rootGOs[i].SetActive(false);
            }
        }
        // Cycling the object's active state re-runs its disable and enable callbacks now that the
        // other scene's roots are inactive.
        EventSystemObject.SetActive(false);
        EventSystemObject.SetActive(true);
        //以独立场景的形式进入场景，将DIY场景设置成Active，对象就不需要指派到某一个场景或父物体下。
        SceneManager.SetActiveScene(SceneManager.GetSceneByName("DIY"));
    }
    /// <summary>
    /// 修改产品的旋转和缩放
    /// </summary>
    /// <param name="go">被修改的模型</param>
    public void SetMode(GameObject go)
    {
        // Each call adds one more handler. Calling it twice on the same object makes a single
        // click run ShowAdjustPanel twice.
        go.GetComponent<ModeBase>().LongPress += new ModeBase.LongPressEventHandler(ShowAdjustPanel);
    }
    public void ShowAdjustPanel(GameObject Mode)
    {
        // SelectMode is assigned before the panel opens, so anything reading it during
        // ShowAjustPanel sees the clicked model.
        SelectMode = Mode.GetComponent<ModeBase>();
        AdjustPanel.GetComponent<AdjustController>().ShowAjustPanel();
    }
    /// <summary>
    /// DIY界面产品列表按钮点击
    /// </summary>
    /// <param name="tog">点击的按钮</param>
    public void ShowOrHideProduct(Toggle tog)
    {
        // The toggle stays disabled until the 0.3 s tween's OnComplete re-enables it, which blocks
        // a second click while the list is moving.
        tog.interactable = false;
        if (tog.isOn)
        {
            // When on, the height delta becomes -45. When off, it becomes rect.y - 45, where
            // rect.y is -pivot.y × height. For example, pivot 1 and height 300 give -345.
            ListPanel.DOSizeDelta(new Vector2(ListPanel.sizeDelta.x, -45), 0.3f, true).OnComplete(delegate
            {
                Debug.Log(ListPanel.sizeDelta.ToString());
                tog.interactable = true;
            });
        }
        else
        {

            ListPanel.DOSizeDelta(new Vector2(ListPanel.sizeDelta.x, ListPanel.rect.y - 45), 0.3f, true).OnComplete(delegate
            {
                Debug.Log(ListPanel.sizeDelta.ToString());
                tog.interactable = true;
            });
        }
    }
    /// <summary>
    /// DIY界面按钮列表按钮点击
    /// </summary>
    /// <param name="tog">点击的按钮</param>
    public void ShowOrHideButton(Toggle tog)
    {
        tog.interactable = false;
        if (tog.isOn)
        {
            // When on, the height delta is -70. When off, it is -height - 70, so a 200-high list
            // gets -270 and loses its whole height plus the 70.
            ButtonList.DOSizeDelta(new Vector2(ButtonList.sizeDelta.x, -70), 0.3f, true).OnComplete(delegate
            {
                tog.interactable = true;
            });
        }
        else
        {

            ButtonList.DOSizeDelta(new Vector2(ButtonList.sizeDelta.x, -ButtonList.rect.height - 70), 0.3f, true).OnComplete(delegate
            {
                tog.interactable = true;
            });
        }
    }
    /// <summary>
    /// 返回按钮点击
    /// </summary>
    public void BackPeideng()
    {
        PlanController.ReductionPlanPath = string.Empty;
        // If the other scene is still loaded underneath, DIY is unloaded and that scene is
        // restored in place. Otherwise the scene named PeiDeng is loaded on its own.
        Scene PeiDengScene = SceneManager.GetSceneByName(GlobeClass.HideSceneName);
        if (PeiDengScene.IsValid())
        {
            Scene DIYScene = SceneManager.GetSceneByName("DIY");
                // The EventSystem is destroyed and the unload is only started. The code switches
                // the active scene and reactivates the roots without waiting for the unload to
                // finish.
                Destroy(EventSystemObject);
                SceneManager.UnloadSceneAsync(DIYScene);
                SceneManager.SetActiveScene(PeiDengScene);
                GameObject[] rootGOs = PeiDengScene.GetRootGameObjects();
                for (int i = 0; i < rootGOs.Length; i++)
                {
                    rootGOs[i].SetActive(true);
                }
                FloatingController.Show();
                Resources.UnloadUnusedAssets();
        }
        else
        {
            SceneManager.LoadScene("PeiDeng");
        }
    }
    /// <summary>
    /// 扫描二维码
    /// </summary>
    public void QRStart()
    {
        // The result is handled in a coroutine so that it can wait on downloads.
        QRViewer.Show(delegate(string Result)
        {
            StartCoroutine(ScanQRComplete(Result));
        });
    }
    /// <summary>
    /// QR扫描结束后的反应
    /// </summary>
    /// <param name="text"></param>
    /// <returns></returns>
    IEnumerator ScanQRComplete(string text)
    {
        yield return null;
        // Only text containing GlobeClass.NetworkUrl is treated as a product link. Any other scan
        // result is opened as a URL.
        if (text.Contains(GlobeClass.NetworkUrl))
        {
            string product_id = GlobeClass.GetUrlParameter(text, "id").Trim();
            if (product_id != string.Empty)
            {
                string filePath = string.Empty;
                if(GlobeClass.ProductDictionary.ContainsKey(product_id))
                {
                    ProductData productData= GlobeClass.ProductDictionary[product_id];
                    filePath = "file://" + productData.File_Path;
                }
                if (filePath == string.Empty)
                {
                    // The server is asked for the link with &type=peidengbao appended. On success,
                    // the waiting box callback stores the reply text as the file URL to load.
                    WWW LoadTexture = new WWW(text + "&type=peidengbao");
                    UguiWaitingBox.Show("下载中...", LoadTexture, delegate(WWW WWWResult)
                    {
                        if (string.IsNullOrEmpty(WWWResult.error))
                        { filePath = LoadTexture.text; }
                        else
                        {
                            UguiMessageBox.Show("提示", "下载文件失败，文件可能不存在");
                        }
                    });
                    // Waits for the download and then one more frame before filePath is checked
                    // below.
                    yield return LoadTexture;
                    yield return null;
                }
                else
                {
                    UguiWaitingBox.Show("加载中...");
                }
                // Still empty here means neither a local entry nor a successful download supplied
                // a path.
                if (filePath != string.Empty)
                {
                    using (WWW LoadTexture = new WWW(filePath))
                    {

                        yield return LoadTexture;
                        UguiWaitingBox.Close();
                        if (string.IsNullOrEmpty(LoadTexture.error))
                        {
                            // The object name is the product id, an asterisk, then ProductDrag.gi.
                            // For example, id 12 and gi 3 give 12*3.
                            string gi=product_id + "*" + ProductDrag.gi.ToString();
                            Vector3 position = Vector3.zero;
                            Vector3 scale = Vector3.one;
                            // The type comes from the text after the last dot, lowercased. bluecs
                            // and png map to their own types, and anything else falls back to
                            // bluec. For example, lamp.BlueCS gives bluecs.
                            string[] ext = filePath.Split('.');
                            string extName = ext[ext.Length - 1].ToLower();
                            ModeTool.ModeType type = ModeTool.ModeType.bluec;
                            if (extName == "bluecs")
                            {
                                type = ModeTool.ModeType.bluecs;
                            }
                            else if (extName == "png")
                            {
                                type = ModeTool.ModeType.png;
                            }
                            // The object is placed at the origin with unit scale under
                            // ProductController.Init.LightPanel. A null result means ModeTool
                            // rejected the data.
                            GameObject mode = ModeTool.CreatModeObject(LoadTexture.bytes, type, gi,position,scale, ProductController.Init.LightPanel);
                            if (mode != null)
                            {
                               SetMode(mode);
                                Resources.UnloadUnusedAssets();
                                if (filePath.Substring(0, 7) == "file://")
                                {
                                    if (GlobeClass.ProductDictionary.ContainsKey(product_id))
                                    {

                                        // History is not updated while its panel is open.
                                        if (!LishiController.Init.LiShiPanel.gameObject.activeSelf)
                                        {
                                            LishiController.Init.AddOldLight(product_id);
                                        }
                                        SendMessageToServer.SendProductMessage(product_id);
                                    }
                                }
                            }
                        }
                        else
                        {
                            UguiMessageBox.Show("提示", "产品加载失败");
                        }
                    }
                }
                else
                {
                    UguiMessageBox.Show("提示", "找不到对应产品 ");
                }
            }
        }
        else
        {
            //打开浏览器
            Application.OpenURL(text);
        }
    }
    /// <summary>
    /// 打开灯光历史窗口
    /// </summary>
    public void OpenLishi()
    {
        // The window is activated first so the tween can move it. The history controller is told
        // only after the window reaches y 0.
        LishiWindows.SetActive(true);

        LishiWindows.GetComponent<RectTransform>().DOLocalMoveY(0, 0.3f, true).OnComplete(delegate
        {
            LishiController.Init.OpenLishi();
        });
    }
    public void CloseLishi()
    {
        // The window slides to y 800 and is deactivated only when the tween completes, so it stays
        // visible while moving.
        LishiWindows.GetComponent<RectTransform>().DOLocalMoveY(800, 0.3f, true).OnComplete(delegate 
        {
            LishiController.Init.CloseLishi();
            LishiWindows.SetActive(false);
        });
        
    }
    /// <summary>
    /// 帮助按钮
    /// </summary>
    public void Help_Click()
    {
        HelpController.HelpShow("DIYHelp");
    }
    public void Share()
    {
        // The coroutine is started by name, so StopCoroutine with the same name can stop it.
        StartCoroutine("IShare");
    }
    IEnumerator IShare()
    {
        // The UI is hidden and the frame end awaited, so ReadPixels captures the rendered scene
        // without the interface.
        WindowsUI.SetActive(false);
        yield return new WaitForEndOfFrame();
        int Texturewidth = Screen.width;
        int Textureheight = Screen.height;
        Texture2D tex = new Texture2D(Texturewidth, Textureheight, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0, 0, Texturewidth, Textureheight), 0, 0, false);
        // Each share overwrites the same SceneImage.jpg in persistentDataPath. The texture is
        // destroyed once encoded at JPG quality 100, and the UI comes back before the path is
        // handed to ShareController.
        string SceneImagePath = Application.persistentDataPath + "/SceneImage.jpg";
        File.WriteAllBytes(SceneImagePath, tex.EncodeToJPG(100));
        Destroy(tex);
        WindowsUI.SetActive(true);
        ShareController.CreatShare(SceneImagePath);
    }
}
