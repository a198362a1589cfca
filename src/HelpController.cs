/*
 * Shows a folder of help images one page at a time. HelpShow prefers the brand's own help folder
 * and falls back to the common one, while HelpShowLocal always uses the common one. Show collects
 * the pages and opens the viewer only when there is at least one. The Previous and Next buttons
 * step Index and are hidden at the ends.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 帮助：逐页显示帮助文件夹中的图片
/// </summary>
public class HelpController : MonoBehaviour
{
    public RawImage Page;
    public GameObject Previous;
    public GameObject Next;

    private string[] Pages;
    private int Index = 0;

    #region 显示
    public static void HelpShowLocal(string HelpName)
    {
        Show(GlobeClass.GetHelp_Path() + "/" + HelpName);
    }

    public static void HelpShow(string HelpName)
    {
        string BrandHelp = GlobeClass.GetBrand_FilePath() + "/help/" + HelpName;
        // If the brand folder exists, it is used even when it holds no images, which then leads to
        // the "no help" message rather than to the fallback.
        Show(Directory.Exists(BrandHelp) ? BrandHelp : GlobeClass.GetHelp_Path() + "/" + HelpName);
    }

    static void Show(string HelpPath)
    {
        // The suffix test is case-sensitive, so ".PNG" files are left out. Pages sort by full path
        // as text, so "10.png" comes before "2.png".
        string[] Pages = Directory.Exists(HelpPath) ? Directory.GetFiles(HelpPath).Where(f => f.EndsWith(".png") || f.EndsWith(".jpg")).OrderBy(f => f).ToArray() : new string[0];
        if (Pages.Length == 0)
        {
            UguiMessageBox.Show("提示", "暂无帮助内容");
            return;
        }
        GameObject Obj = Instantiate(Resources.Load("HelpController")) as GameObject;
        Obj.name = "HelpController";
        HelpController Help = Obj.GetComponent<HelpController>();
        Help.Pages = Pages;
        Help.ShowPage(0);
    }

    void ShowPage(int i)
    {
        Index = i;
        // The 0×0 size is replaced by the size of the decoded image.
        Texture2D Texture = new Texture2D(0, 0, TextureFormat.RGB24, false);
        Texture.LoadImage(File.ReadAllBytes(Pages[i]));
        Page.texture = Texture;
        // With 3 pages, page 0 hides Previous and page 2 hides Next, which keeps Index within the
        // array.
        Previous.SetActive(i > 0);
        Next.SetActive(i < Pages.Length - 1);
    }
    #endregion

    #region 按钮
    public void Previous_Click()
    {
        ShowPage(Index - 1);
    }

    public void Next_Click()
    {
        ShowPage(Index + 1);
    }

    public void Close_Click()
    {
        Destroy(gameObject);
    }
    #endregion
}
