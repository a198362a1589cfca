/*
 * Keeps the user's recently used light and scene ids in two text files under the user folder. Each
 * file has one id per line, newest first, capped at MaxCount. OpenLishi rebuilds the history panel
 * from these files, listing lights still found in ProductDictionary and scenes still in the local
 * database. Clicking a light places it in the centre of the light panel, and clicking a scene sets
 * it as the background; either way the history then closes through MainController.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using UnityEngine;

/// <summary>
/// 历史记录：用户最近使用的灯具和场景，点击重新使用
/// </summary>
public class LishiController : MonoBehaviour
{
    public static LishiController Init;
    /// <summary>
    /// 历史列表，打开时显示
    /// </summary>
    public RectTransform LiShiPanel;
    public int MaxCount = 20;

    void Awake()
    {
        // Init always points to the latest instance that woke up.
        Init = this;
    }

    #region 记录
    string GetFilePath(string type)
    {
        // The type gives the file name: "Light" gives LishiLight.txt and "Scene" gives
        // LishiScene.txt.
        return GlobeClass.GetUser_FilePath() + "/Lishi" + type + ".txt";
    }

    List<string> GetOld(string type)
    {
        string path = GetFilePath(type);
        return File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();
    }

    void AddOld(string type, string id)
    {
        List<string> ids = GetOld(type);
        // Adding moves the id to the front, so [a, b, c] plus b gives [b, a, c]. Because every
        // write goes through here, each id appears at most once.
        ids.Remove(id);
        ids.Insert(0, id);
        // Once there are more than MaxCount ids, the oldest ones at the end are dropped; with 20,
        // a 21st id removes the last.
        if (ids.Count > MaxCount)
        {
            ids.RemoveRange(MaxCount, ids.Count - MaxCount);
        }
        File.WriteAllLines(GetFilePath(type), ids.ToArray());
    }

    public void AddOldLight(string productId)
    {
        AddOld("Light", productId);
    }

    public void AddOldScene(string sceneId)
    {
        AddOld("Scene", sceneId);
    }
    #endregion

    #region 窗口
    public void OpenLishi()
    {
        LiShiPanel.gameObject.SetActive(true);
        // The panel is emptied first, so opening it again doesn't duplicate items.
        GlobeClass.ClearList(LiShiPanel);
        foreach (string id in GetOld("Light"))
        {
            // An id whose product is no longer loaded is skipped for display but kept in the file.
            if (GlobeClass.ProductDictionary.ContainsKey(id))
            {
                ProductData data = GlobeClass.ProductDictionary[id];
                // data is declared inside the loop, so each click handler places its own product.
                SceneViewer.CreatItem(LiShiPanel, id, ImageTool.LoadSpritByPath(data.Image), data.Name).onClick.AddListener(() => AddLight(data));
            }
        }
        // Scene rows are indexed by id once, so each history id is a single lookup; a missing id
        // gives null and is skipped.
        Hashtable Scenes = new Hashtable();
        foreach (DataRow row in DataHelper.SelectAllScene().Rows)
        {
            Scenes[row["id"].ToString()] = row;
        }
        foreach (string id in GetOld("Scene"))
        {
            DataRow row = Scenes[id] as DataRow;
            if (row != null)
            {
                // Scene item names get a "scene" prefix, which keeps them from clashing with
                // product ids in the same panel.
                SceneViewer.CreatItem(LiShiPanel, "scene" + id, ImageTool.LoadSpritByPath(GlobeClass.GetApp_FilePath() + "/" + row["scene_path"]), row["scene_number"].ToString()).onClick.AddListener(() => ChangeScene(row));
            }
        }
    }

    public void CloseLishi()
    {
        GlobeClass.ClearList(LiShiPanel);
        LiShiPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// 在灯光面板中央放置历史灯具
    /// </summary>
    void AddLight(ProductData data)
    {
        if (!File.Exists(data.File_Path))
        {
            UguiMessageBox.Show("提示", "没有找到所需文件");
            return;
        }
        // The object is named from the product id plus ProductDrag.gi and placed at the panel
        // origin with unit scale; gi is only advanced when an object was made, so the next light
        // gets a new name.
        GameObject obj = ModeTool.CreatModeObject(data.Id + "*" + ProductDrag.gi, data.File_Path, Vector3.zero, Vector3.one, ProductController.Init.LightPanel, 0);
        if (obj != null)
        {
            ProductDrag.gi++;
            MainController.Init.SetMode(obj);
            // Only a light that was actually placed is reported to the server and closes the
            // history.
            SendMessageToServer.SendProductMessage(data.Id);
            MainController.Init.CloseLishi();
        }
    }

    void ChangeScene(DataRow row)
    {
        Texture2D Tex = SceneViewer.LoadScene(row);
        // A null texture leaves the current scene and SceneId unchanged.
        if (Tex != null)
        {
            // SceneId is updated before the background is set.
            MainController.SceneId = row["id"].ToString();
            MainController.Init.SetBackGround(Tex);
            MainController.Init.CloseLishi();
        }
    }
    #endregion
}
