/*
 * Shared static helpers for the app. They read brand-specific XML files from the persistent data
 * folder into static caches: product menu and content, ZF items, HX layouts, layout moves and
 * scene types. They also build and create per-brand and per-user folder paths, and offer
 * conversion, hashing, DES and screen-fit utilities. Each loader reads its file only while its
 * cache is null, so ClearMemory, which nulls most caches, makes the next load call read from disk
 * again under the current UserDataHelper.Brand. Two small classes at the end handle
 * pointer-over-UI checks and per-frame mouse deltas.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Text;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;
using System.Xml;
using System.Text.RegularExpressions;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Data;
using Mono.Data.Sqlite;

/// <summary>
/// Holds no instance state: everything is static, and the fields at the end act as process-wide
/// caches and settings that the loaders below fill and ClearMemory empties.
/// </summary>
public class GlobeClass : MonoBehaviour
{
    #region
    /// <summary>
    /// Fills ProductMenuNodes and ProductDictionary, each only while it is still null, so calls
    /// after the first success cost nothing. One XmlDocument is reused for both files. Any
    /// exception lands in the catch, such as a missing file or a node lacking cid, parentid, title,
    /// ptitle, file, src or bigthumb. The catch drops ProductDictionary back to null and logs the
    /// message, so the next call tries the content file again while a menu that already loaded is
    /// kept.
    /// </summary>
    public static void SetProductMenuAndContent()
    {
        XmlDocument XD = new XmlDocument();
        // Setting XmlResolver to null stops the document from fetching external resources, such as
        // referenced DTDs, while loading.
        XD.XmlResolver = null;
        try
        {
            if (ProductMenuNodes == null)//加载并保存产品菜单xml数据    
            {
                XD.Load(GetXml_Path() + "/products_menu.xml");//载入menu_Product.xml文件(菜单)

                // Keeps the child list of the root note element; if the root has another name,
                // SelectSingleNode gives null, this line throws, and the catch below handles it.
                ProductMenuNodes = XD.SelectSingleNode("note").ChildNodes;
            }
            if (ProductDictionary == null)//加载并保存产品内容
            {
                XD.Load(GetXml_Path() + "/products_content.xml");//载入content_Product.xml文件（产品内容）

                XmlNodeList Nodes = XD.SelectSingleNode("note").ChildNodes;

                // The dictionary is assigned before the loop, so it is non-null while being
                // filled; on an exception the catch resets it to null rather than keeping a
                // partial set.
                ProductDictionary = new Dictionary<string, ProductData>();

                for (int i = 0; i < Nodes.Count; i++)
                {
                    XmlNode node = Nodes[i];
                    string cid = node.Attributes["cid"].Value;
                    string parentid = node.Attributes["parentid"].Value;
                    string title = node.Attributes["title"].Value;
                    string ptitle = node.Attributes["ptitle"].Value;

                    // file, src and bigthumb are required: a missing one makes the indexer return
                    // null and .Value throws. The relative names become full paths under
                    // GetProduct_Path, which depends on the user's role at load time.
                    string image_path = GetProduct_Path() + "/" + node.Attributes["file"].Value;
                    string image_big_path = GetProduct_Path() + "/" + node.Attributes["src"].Value;
                    string image_big_path2 = GetProduct_Path() + "/" + node.Attributes["bigthumb"].Value;
                    // size is the only optional attribute in this group and falls back to an empty
                    // string.
                    string image_size = node.Attributes["size"] == null ? string.Empty : node.Attributes["size"].Value;


                    // Collects xiaoguo1, xiaoguo2 and so on in order, stopping at the first index
                    // whose attribute is absent or empty. With xiaoguo1, xiaoguo2 and xiaoguo4
                    // present, the list gets two paths and xiaoguo4 is never read. The index > 0
                    // condition only starts the loop; the break is what ends it.
                    ArrayList xiaoguoList = new ArrayList();
                    int index = 1;

                    while (index > 0)
                    {
                        if (node.Attributes["xiaoguo" + index.ToString()] != null && node.Attributes["xiaoguo" + index.ToString()].Value != string.Empty)
                        {
                            xiaoguoList.Add(GetProduct_Path() + "/" + node.Attributes["xiaoguo" + index.ToString()].Value);
                            index++;
                        }
                        else
                        {
                            break;
                        }
                    }


                    index = 1;

                    // Same numbering scheme for peijian entries: peijianN supplies the path and
                    // must be non-empty, while the matching pnN and psN are optional and default
                    // to empty strings, so entry 2 uses peijian2, pn2 and ps2.
                    ArrayList PeiJianList = new ArrayList();

                    while (index > 0)
                    {
                        if (node.Attributes["peijian" + index.ToString()] != null && node.Attributes["peijian" + index.ToString()].Value != string.Empty)
                        {
                            string code = node.Attributes["pn" + index.ToString()] != null ? node.Attributes["pn" + index.ToString()].Value : string.Empty;
                            string price = node.Attributes["ps" + index.ToString()] != null ? node.Attributes["ps" + index.ToString()].Value : string.Empty;
                            string peijian_path = GetProduct_Path() + "/" + node.Attributes["peijian" + index.ToString()].Value;

                            PeiJianList.Add(new PeiJian(peijian_path, code, price));

                            index++;
                        }
                        else
                        {
                            break;
                        }
                    }

                    ProductData pd = new ProductData(cid, parentid, ptitle, title, image_big_path, image_big_path2, image_path, image_size, xiaoguoList, PeiJianList);

                    // When two nodes share a cid, the first one read wins and later ones are
                    // skipped without notice.
                    if (!ProductDictionary.ContainsKey(cid))
                    {
                        ProductDictionary.Add(cid, pd);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            ProductDictionary = null;
            WriteDebug.WriteLog(ex.Message);
        }
    }

    /// <summary>
    /// Rebuilds ProductDictionary from products_content.xml on every call, using the same parsing
    /// rules as SetProductMenuAndContent but without its try/catch. A load or attribute error
    /// reaches the caller and leaves ProductDictionary holding the entries added before the failing
    /// node. ProductMenuNodes is not touched.
    /// </summary>
    public static void ResetProductContent()
    {
        XmlDocument XD = new XmlDocument();
        XD.XmlResolver = null;

        XD.Load(GetXml_Path() + "/products_content.xml");//载入content_Product.xml文件（产品内容）

        XmlNodeList Nodes = XD.SelectSingleNode("note").ChildNodes;

        ProductDictionary = new Dictionary<string, ProductData>();

        for (int i = 0; i < Nodes.Count; i++)
        {
            XmlNode node = Nodes[i];
            string cid = node.Attributes["cid"].Value;
            string parentid = node.Attributes["parentid"].Value;
            string title = node.Attributes["title"].Value;
            string ptitle = node.Attributes["ptitle"].Value;

            string image_path = GetProduct_Path() + "/" + node.Attributes["file"].Value;
            string image_big_path = GetProduct_Path() + "/" + node.Attributes["src"].Value;
            string image_big_path2 = GetProduct_Path() + "/" + node.Attributes["bigthumb"].Value;
            string image_size = node.Attributes["size"] == null ? string.Empty : node.Attributes["size"].Value;


            ArrayList xiaoguoList = new ArrayList();
            int index = 1;

            while (index > 0)
            {
                if (node.Attributes["xiaoguo" + index.ToString()] != null && node.Attributes["xiaoguo" + index.ToString()].Value != string.Empty)
                {
                    xiaoguoList.Add(GetProduct_Path() + "/" + node.Attributes["xiaoguo" + index.ToString()].Value);
                    index++;
                }
                else
                {
                    break;
                }
            }


            index = 1;

            ArrayList PeiJianList = new ArrayList();

            while (index > 0)
            {
                if (node.Attributes["peijian" + index.ToString()] != null && node.Attributes["peijian" + index.ToString()].Value != string.Empty)
                {
                    string code = node.Attributes["pn" + index.ToString()] != null ? node.Attributes["pn" + index.ToString()].Value : string.Empty;
                    string price = node.Attributes["ps" + index.ToString()] != null ? node.Attributes["ps" + index.ToString()].Value : string.Empty;
                    string peijian_path = GetProduct_Path() + "/" + node.Attributes["peijian" + index.ToString()].Value;

                    PeiJianList.Add(new PeiJian(peijian_path, code, price));

                    index++;
                }
                else
                {
                    break;
                }
            }

            ProductData pd = new ProductData(cid, parentid, ptitle, title, image_big_path, image_big_path2, image_path, image_size, xiaoguoList, PeiJianList);

            if (!ProductDictionary.ContainsKey(cid))
            {
                ProductDictionary.Add(cid, pd);
            }
        }
    }

    /// <summary>
    /// 加载浮雕硬瓷数据
    /// </summary>
    public static void LoadChamferZFData()
    {
        // Reads zf.xml only once; after that the list is reused until ClearMemory sets it back to
        // null. On failure the catch leaves an empty, non-null list, so a bad file is not read
        // again on later calls either.
        if (ChamferZFList == null)
        {
            ChamferZFList = new List<ChamferZFData>();

            try
            {
                XmlDocument XD = new XmlDocument();
                XD.XmlResolver = null;

                XD.Load(GetXml_Path() + "/zf.xml");

                XmlNodeList nodelist = XD.SelectSingleNode("note").ChildNodes;

                foreach (XmlNode node in nodelist)
                {
                    string id = node.Attributes["id"].Value;
                    string title = node.Attributes["title"].Value;
                    // src and bigimage become full paths under GetZF_Path; a missing id, title,
                    // src or bigimage throws and discards every item read so far.
                    string src = GetZF_Path() + "/" + node.Attributes["src"].Value;
                    string bigimage = GetZF_Path() + "/" + node.Attributes["bigimage"].Value;

                    ChamferZFList.Add(new ChamferZFData(id, title, src, bigimage));
                }
            }
            catch (Exception ex)
            {
                Debug.Log(ex.Message);

                ChamferZFList = new List<ChamferZFData>();
            }
        }
    }

    /// <summary>
    /// 获取花心布局
    /// </summary>
    public static void GetHXLayout()
    {
        // Maps each layout node's id to the XmlNode itself, so callers read its attributes and
        // children directly. The file is loaded once; the catch resets to an empty table, which
        // blocks another attempt until ClearMemory.
        if (HXLayout == null)
        {
            HXLayout = new Hashtable();

            try
            {
                XmlDocument xd = new XmlDocument();
                xd.XmlResolver = null;

                xd.Load(GetXml_Path() + "/layout.xml");

                XmlNodeList nodeList = xd.SelectSingleNode("note").ChildNodes;

                foreach (XmlNode node in nodeList)
                {
                    string key = node.Attributes["id"].Value;

                    // Duplicate ids keep the first node.
                    if (!HXLayout.Contains(key)) HXLayout.Add(node.Attributes["id"].Value, node);
                }
            }
            catch (Exception ex)
            {
                Debug.Log(ex.Message);

                HXLayout = new Hashtable();
            }
        }
    }

    /// <summary>
    /// Builds LayoutMoves from layout_move.xml, where each top-level node has a title and child
    /// nodes carrying title, position and movescene. Like the other loaders it reads only while the
    /// list is null. ClearMemory never resets LayoutMoves, so the first load, good or failed, stays
    /// for the life of the process.
    /// </summary>
    public static void GetLayoutMove()
    {
        if (LayoutMoves == null)
        {
            LayoutMoves = new List<LayoutMoveData>();
            try
            {
                XmlDocument xd = new XmlDocument();
                xd.XmlResolver = null;

                xd.Load(GetXml_Path() + "/layout_move.xml");

                XmlNodeList nodeList = xd.SelectSingleNode("note").ChildNodes;

                for (int i = 0; i < nodeList.Count; i++)
                {
                    XmlNode node = nodeList[i];

                    string title = node.Attributes["title"].Value;

                    XmlNodeList childNode = node.ChildNodes;

                    List<LMoveData> moveDatas = new List<LMoveData>();

                    for (int j = 0; j < childNode.Count; j++)
                    {
                        XmlNode cNode = childNode[j];

                        string ltitle = cNode.Attributes["title"].Value;
                        // position must hold three comma-separated numbers, with or without
                        // parentheses, such as "(1, 0.5, -2)"; see StringToVector3.
                        Vector3 lposition = StringToVector3(cNode.Attributes["position"].Value);
                        string movescene = cNode.Attributes["movescene"].Value;

                        moveDatas.Add(new LMoveData(ltitle, lposition, movescene));
                    }

                    LayoutMoves.Add(new LayoutMoveData(title, moveDatas));
                }
            }
            catch (Exception ex)
            {
                WriteDebug.WriteLog(ex.Message);
                LayoutMoves = new List<LayoutMoveData>();
            }
        }
    }

    /// <summary>
    /// Height of the screen once its width is scaled to 1024 units with the aspect ratio kept. For
    /// a 1920x1080 screen: 1080 * (1024 / 1920) = 576.
    /// </summary>
    public static float GetScaleSceneHeight()
    {
        return Screen.height * (1024.0f / Screen.width);
    }

    /// <summary>
    /// 字符串转换为Vector3
    /// </summary>
    /// <param name="text"></param>
    /// <returns></returns>
    public static Vector3 StringToVector3(string text)
    {
        // Strips every parenthesis and splits on commas, so "(1.5, 2, 3)" yields "1.5", " 2" and "
        // 3"; float.Parse accepts the leading spaces under its default number style. Fewer than
        // three parts throws IndexOutOfRangeException, extra parts are ignored, and the decimal
        // separator follows the current culture.
        string[] vec = text.Replace("(", string.Empty).Replace(")", string.Empty).Split(new char[] { ',' });
        return new Vector3(float.Parse(vec[0]), float.Parse(vec[1]), float.Parse(vec[2]));
    }

    public static Color StringToColor(string text)
    {
        // Takes the text between the first "(" and the last character, assuming the string ends in
        // ")". For "RGBA(1, 0, 0, 1)": IndexOf gives 4 and the length is 16, so Substring(5, 10)
        // yields "1, 0, 0, 1". All four components are required, including alpha.
        string col = text.Substring(text.IndexOf("(") + 1, text.Length - text.IndexOf("(") - 2);

        string[] colors = col.Split(new char[] { ',' });

        return new Color(float.Parse(colors[0]), float.Parse(colors[1]), float.Parse(colors[2]), float.Parse(colors[3]));
    }

    public static Vector2 StringToVector2(string text)
    {
        // Same parsing as StringToVector3 with two components; a third component, if present, is
        // ignored.
        string[] vec = text.Replace("(", string.Empty).Replace(")", string.Empty).Split(new char[] { ',' });
        return new Vector2(float.Parse(vec[0]), float.Parse(vec[1]));
    }

    /// <summary>
    /// Each path helper from here on builds a folder under Application.persistentDataPath and
    /// creates it when missing. Calling one therefore writes to disk, and the result names an
    /// existing directory. Paths are rebuilt on every call from the current UserDataHelper values.
    /// </summary>
    public static string GetZF_Path()
    {
        string path = Application.persistentDataPath + "/Files/" + UserDataHelper.Brand + "/" + "uploadfile";

        if (!Directory.Exists(path)) Directory.CreateDirectory(path);

        return path;
    }

    public static string GetUserProduct_Path()
    {
        string path = Application.persistentDataPath + "/Files/user/" + UserDataHelper.User_Name;

        if (!Directory.Exists(path)) Directory.CreateDirectory(path);

        return path;
    }

    public static string GetHelp_Path()
    {
        string path = Application.persistentDataPath + "/Files/help";

        if (!Directory.Exists(path)) Directory.CreateDirectory(path);

        return path;
    }

    /// <summary>
    /// User folders nest the brand under the user name, so one user keeps separate ZDYHP and ZJBDX
    /// data for each brand.
    /// </summary>
    public static string GetZDYHP_Path()
    {
        string path = Application.persistentDataPath + "/User/" + UserDataHelper.User_Name + "/" + UserDataHelper.Brand + "/ZDYHP";

        if (!Directory.Exists(path)) Directory.CreateDirectory(path);

        return path;
    }

    public static string GetZJBDX_Path()
    {
        string path = Application.persistentDataPath + "/User/" + UserDataHelper.User_Name + "/" + UserDataHelper.Brand + "/ZJBDX";

        if (!Directory.Exists(path)) Directory.CreateDirectory(path);

        return path;
    }

    public static string GetUserPlan_Path()
    {
        string path = Application.persistentDataPath + "/User/" + UserDataHelper.User_Name + "/Plan";

        if (!Directory.Exists(path)) Directory.CreateDirectory(path);

        return path;
    }

    public static string GetScene_Path()
    {
        string path = Application.persistentDataPath + "/Files/scene";

        if (!Directory.Exists(path)) Directory.CreateDirectory(path);

        return path;
    }

    /// <summary>
    /// Role "5" reads product files from the per-user folder; every other role uses the brand's
    /// uploadfile folder, the same one GetZF_Path returns. Product paths are resolved while
    /// parsing, so ProductDictionary keeps whatever role applied when it was loaded.
    /// </summary>
    public static string GetProduct_Path()
    {
        if (UserDataHelper.Role == "5") return GetUserProduct_Path();

        string path = Application.persistentDataPath + "/Files/" + UserDataHelper.Brand + "/" + "uploadfile";

        if (!Directory.Exists(path)) Directory.CreateDirectory(path);

        return path;
    }

    /// <summary>
    /// All loaders read their XML from this folder; switching Brand without clearing the caches
    /// keeps the previous brand's data in memory.
    /// </summary>
    public static string GetXml_Path()
    {
        string path = Application.persistentDataPath + "/Files/" + UserDataHelper.Brand + "/xml";

        if (!Directory.Exists(path)) Directory.CreateDirectory(path);

        return path;
    }

    public static string GetApp_FilePath()
    {
        string path = Application.persistentDataPath + "/Files";

        if (!Directory.Exists(path)) Directory.CreateDirectory(path);

        return path;
    }

    public static string GetApp_Temp()
    {
        string path = Application.persistentDataPath + "/Files/Temp";

        if (!Directory.Exists(path)) Directory.CreateDirectory(path);

        return path;
    }

    public static string GetBrand_TempPath()
    {
        string path = Application.persistentDataPath + "/Files/" + UserDataHelper.Brand + "/temp";

        if (!Directory.Exists(path)) Directory.CreateDirectory(path);

        return path;
    }

    public static string GetBrand_FilePath()
    {
        string path = Application.persistentDataPath + "/Files/" + UserDataHelper.Brand;

        if (!Directory.Exists(path)) Directory.CreateDirectory(path);

        return path;
    }

    public static string GetUser_FilePath()
    {
        string path = Application.persistentDataPath + "/User/" + UserDataHelper.User_Name;

        if (!Directory.Exists(path)) Directory.CreateDirectory(path);

        return path;
    }

    public static string GetUser_VRPath()
    {
        string path = Application.persistentDataPath + "/User/" + UserDataHelper.User_Name + "/VR";

        if (!Directory.Exists(path)) Directory.CreateDirectory(path);

        return path;
    }

    /// <summary>
    /// The assetbunldeimages helpers repeat the same create-if-missing pattern, one subfolder each
    /// under the brand folder.
    /// </summary>
    public static string GetPinhuaImage_Path()
    {
        if (!Directory.Exists(Application.persistentDataPath + "/Files/" + UserDataHelper.Brand + "/" + "assetbunldeimages/Pinhua"))
            Directory.CreateDirectory(Application.persistentDataPath + "/Files/" + UserDataHelper.Brand + "/" + "assetbunldeimages/Pinhua");

        return Application.persistentDataPath + "/Files/" + UserDataHelper.Brand + "/" + "assetbunldeimages/Pinhua";
    }

    public static string GetHuapianImage_Path()
    {
        if (!Directory.Exists(Application.persistentDataPath + "/Files/" + UserDataHelper.Brand + "/" + "assetbunldeimages/Huapian"))
            Directory.CreateDirectory(Application.persistentDataPath + "/Files/" + UserDataHelper.Brand + "/" + "assetbunldeimages/Huapian");

        return Application.persistentDataPath + "/Files/" + UserDataHelper.Brand + "/" + "assetbunldeimages/Huapian";
    }

    public static string GetZjbdxImage_Path()
    {
        if (!Directory.Exists(Application.persistentDataPath + "/Files/" + UserDataHelper.Brand + "/" + "assetbunldeimages/ZjBdx"))
            Directory.CreateDirectory(Application.persistentDataPath + "/Files/" + UserDataHelper.Brand + "/" + "assetbunldeimages/ZjBdx");

        return Application.persistentDataPath + "/Files/" + UserDataHelper.Brand + "/" + "assetbunldeimages/ZjBdx";
    }

    public static string GetIrregularImage_Path()
    {
        if (!Directory.Exists(Application.persistentDataPath + "/Files/" + UserDataHelper.Brand + "/" + "assetbunldeimages/Irregular"))
            Directory.CreateDirectory(Application.persistentDataPath + "/Files/" + UserDataHelper.Brand + "/" + "assetbunldeimages/Irregular");

        return Application.persistentDataPath + "/Files/" + UserDataHelper.Brand + "/" + "assetbunldeimages/Irregular";
    }

    public static string GetConventionImage_Path()
    {
        if (!Directory.Exists(Application.persistentDataPath + "/Files/" + UserDataHelper.Brand + "/" + "assetbunldeimages/Convention"))
            Directory.CreateDirectory(Application.persistentDataPath + "/Files/" + UserDataHelper.Brand + "/" + "assetbunldeimages/Convention");

        return Application.persistentDataPath + "/Files/" + UserDataHelper.Brand + "/" + "assetbunldeimages/Convention";
    }

    /// <summary>
    /// 各个品牌下的assetbunldes文件夹的完整路径
    /// </summary>
    /// <returns></returns>
    public static string GetAssetBunlde_Path()
    {
        if (!Directory.Exists(Application.persistentDataPath + "/Files/" + UserDataHelper.Brand + "/" + "assetbunldes"))
            Directory.CreateDirectory(Application.persistentDataPath + "/Files/" + UserDataHelper.Brand + "/" + "assetbunldes");

        return Application.persistentDataPath + "/Files/" + UserDataHelper.Brand + "/" + "assetbunldes";
    }

    /// <summary>
    /// Unlike the other loaders this one has no null check and no catch: it reloads typeclass.xml
    /// on every call, from the same folder GetXml_Path returns, and any load error reaches the
    /// caller.
    /// </summary>
    public static void GetSceneType()
    {
        XmlDocument XD = new XmlDocument();
        XD.XmlResolver = null;
        XD.Load(GetBrand_FilePath()+ "/xml/typeclass.xml");   //载入typeclass.xml文件
        SceneTypeNodes = XD.SelectSingleNode("note").ChildNodes;
    }

    /// <summary>
    /// Fits a 1024x768 layout to the screen height: all insets scale by height / 768, and the left
    /// and right ones also gain half the spare width. On 1920x1080 the rate is 1.40625 and the
    /// scaled layout is 1440 wide. The spare 480 gives 240 per side, so a left inset of 10 becomes
    /// floor(240 + 14.06) = 254 and a top inset of 10 becomes 14.
    /// </summary>
    public static UniWebViewEdgeInsets GetInsetsByHeight(UniWebViewEdgeInsets insets)
    {
        float rate = UniWebViewHelper.screenHeight / 768f;
        UniWebViewEdgeInsets newInsets = new UniWebViewEdgeInsets(Mathf.FloorToInt(insets.top * rate), Mathf.FloorToInt((UniWebViewHelper.screenWidth - 1024f * rate) / 2f + insets.left * rate), Mathf.FloorToInt(insets.bottom * rate), Mathf.FloorToInt((UniWebViewHelper.screenWidth - 1024f * rate) / 2f + insets.right * rate));

        return newInsets;
    }

    /// <summary>
    /// Width-based counterpart: insets scale by width / 1024, and top and bottom also gain half the
    /// spare height. On 2048x1600 the rate is 2 and the layout is 1536 high. The 64 spare rows give
    /// 32 per side, so a top inset of 10 becomes 52. If the scaled height exceeds the screen, the
    /// offset turns negative.
    /// </summary>
    public static UniWebViewEdgeInsets GetInsetByWidth(UniWebViewEdgeInsets insets)
    {
        float rate = UniWebViewHelper.screenWidth / 1024f;
        UniWebViewEdgeInsets newInsets = new UniWebViewEdgeInsets(Mathf.FloorToInt((UniWebViewHelper.screenHeight - 768f * rate) / 2f + insets.top * rate), Mathf.FloorToInt(insets.left * rate), Mathf.FloorToInt((UniWebViewHelper.screenHeight - 768f * rate) / 2f + insets.bottom * rate), Mathf.FloorToInt(insets.right * rate));

        return newInsets;
    }

    /// <summary>
    /// Hashes the ASCII bytes of the string and returns 32 lowercase hex digits. BitConverter emits
    /// dash-separated uppercase pairs; the dashes are removed and the result lowered. ASCII
    /// encoding turns each non-ASCII character into '?' first, so different non-ASCII strings can
    /// give the same hash.
    /// </summary>
    public static string MD5Encrypt(string EncryptString)
    {
        MD5 md5 = new MD5CryptoServiceProvider();
        string md5str = BitConverter.ToString(md5.ComputeHash(Encoding.ASCII.GetBytes(EncryptString))).Replace("-", string.Empty);
        return md5str.ToLower();
    }

    public static string GetUrlParameter(string Url, string ParameterName)
    {
        // Matches the name only at the start, after '?' or after '&', ignoring case, and captures
        // up to the next '&'. For "a.php?m=api&a=x" and "a", the 'a' of "a.php" fails because no
        // '=' follows, and "&a=x" yields "x". Only the first match is returned, with no URL
        // decoding; a missing name gives an empty string.
        Regex r = new Regex(@"(?:^|\?|&)" + ParameterName + @"=([^&]*)(?:&|$)", RegexOptions.IgnoreCase);
        Match m = r.Match(Url);

        if (m.Success)
        {
            return m.Groups[1].Value;
        }
        else
        {
            return string.Empty;
        }
    }

    public static string EscapeURL(string path)
    {
        return path;
    }

    /// <summary>
    /// 是否可以进行VR眼镜拍照功能
    /// </summary>
    /// <returns></returns>
    public static bool IsEnableVR()
    {
        // True when the screen is wider than 3:2. 1920x1080 gives about 1.78 and passes; 1024x768
        // gives about 1.33 and fails.
        return (float)Screen.width / (float)Screen.height > 1.5f;
    }

    /// <summary>
    /// 时间戳转换为时间
    /// </summary>
    /// <param name="Unix"></param>
    /// <returns></returns>
    public static DateTime UnixToDateTime(string Unix)
    {
        // Treats the text as whole seconds since the epoch and adds them to the epoch as converted
        // by the current time zone, so "60" yields that epoch plus one minute. A non-numeric,
        // empty or null string, or an out-of-range result, returns DateTime.MinValue instead of
        // throwing.
        try
        {
            long unix = long.Parse(Unix);
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            return dtStart.AddSeconds(unix);
        }
        catch
        {
            return DateTime.MinValue;
        }
    }

    /// <summary>
    /// 时间转换为时间戳
    /// </summary>
    /// <param name="datetime"></param>
    /// <returns></returns>
    public static string DateTimeToUnix(DateTime datetime)
    {
        // Inverse of UnixToDateTime using the same local epoch, so its result converts back to the
        // original text. The cast drops fractional seconds toward zero, so 59.9 seconds gives
        // "59".
        DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        long unix = (long)(datetime - dtStart).TotalSeconds;
        return unix.ToString();
    }

    /// <summary>
    /// 获取RectTransform的size
    /// </summary>
    /// <param name="RT"></param>
    /// <returns></returns>
    public static Vector2 GetRectSize(RectTransform RT)
    {
        // A Bounds built from the rect's center and size reports that same size, so the result
        // equals rect.size; the z component is dropped in the conversion to Vector2.
        return new Bounds(RT.rect.center, RT.rect.size).size;
    }

    /// <summary>
    /// Resets shared state for a fresh start. It destroys the DownSceneController.Init object,
    /// nulls the product, scene-type, HX and ZF caches so their loaders read again on the next
    /// call, and hides FloatingController. OpenSceneName becomes empty rather than its initial
    /// value. LayoutMoves and UnLoadSceneName keep their values.
    /// </summary>
    public static void ClearMemory()
    {
        GameObject.Destroy(DownSceneController.Init.gameObject);

        ProductMenuNodes = null;

        ProductDictionary = null;

        SceneTypeNodes = null;

        HXLayout = null;

        ChamferZFList = null;

        SceneClicks = null;

        OpenSceneName = string.Empty;

        HideSceneName = string.Empty;

        FloatingController.Hide();
    }

    /// <summary>
    /// Returns the id stored in DeviceId.txt when that file exists; otherwise it takes
    /// SystemInfo.deviceUniqueIdentifier and writes it there. After the first call the file's
    /// content wins, so the id stays the same even if the system value changes, and the file's text
    /// is returned exactly as stored.
    /// </summary>
    public static string GetDeviceId()
    {
        string device_id = string.Empty;
        string device_path = Application.persistentDataPath + "/DeviceId.txt";
        
        if (File.Exists(device_path))
        {
            device_id = File.ReadAllText(device_path);
        }
        else
        {
            device_id = SystemInfo.deviceUniqueIdentifier;
            File.WriteAllText(device_path, device_id);
        }

        return device_id;
    }

    /// <summary>
    /// Serves as the IV for both EncryptDES and DecryptDES, so the two round-trip only while they
    /// share it.
    /// </summary>
    private static byte[] Keys = { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };

    /// <summary>
    /// DES加密字符串
    /// </summary>
    /// <param name="encryptString">待加密的字符串</param>
    /// <param name="encryptKey">加密密钥,要求为8位</param>
    /// <returns>加密成功返回加密后的字符串，失败返回源串</returns>
    public static string EncryptDES(string encryptString,string encryptKey = "12345678")
    {
        // Only the first 8 characters of the key are used, and they must encode to 8 bytes in
        // UTF-8 for DES. The output is the Base64 of the cipher bytes under the provider's default
        // CBC mode and PKCS7 padding. Any failure, such as a key shorter than 8 characters,
        // returns the input unchanged, and the result looks the same to a caller either way.
        try
        {
            byte[] rgbKey = Encoding.UTF8.GetBytes(encryptKey.Substring(0, 8));
            byte[] rgbIV = Keys;
            byte[] inputByteArray = Encoding.UTF8.GetBytes(encryptString);
            DESCryptoServiceProvider dCSP = new DESCryptoServiceProvider();
            MemoryStream mStream = new MemoryStream();
            CryptoStream cStream = new CryptoStream(mStream, dCSP.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
            cStream.Write(inputByteArray, 0, inputByteArray.Length);
            cStream.FlushFinalBlock();
            return Convert.ToBase64String(mStream.ToArray());
        }
        catch 
        {
            return encryptString;
        }
    }

    /// <summary>
    /// DES解密
    /// </summary>
    /// <param name="decryptString">待解密的字符串</param>
    /// <param name="decryptKey">解密密钥,要求为8位,和加密密钥相同</param>
    /// <returns>解密成功返回解密后的字符串，失败返源串</returns>
    public static string DecryptDES(string decryptString, string decryptKey = "12345678")
    {
        // Reverses EncryptDES with the same key and IV. Input that is not valid Base64, or that
        // was encrypted with another key so the padding check fails, falls into the catch and
        // comes back unchanged.
        try
        {
            byte[] rgbKey = Encoding.UTF8.GetBytes(decryptKey.Substring(0, 8));
            byte[] rgbIV = Keys;
            byte[] inputByteArray = Convert.FromBase64String(decryptString);
            DESCryptoServiceProvider DCSP = new DESCryptoServiceProvider();
            MemoryStream mStream = new MemoryStream();
            CryptoStream cStream = new CryptoStream(mStream, DCSP.CreateDecryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
            cStream.Write(inputByteArray, 0, inputByteArray.Length);
            cStream.FlushFinalBlock();
            return Encoding.UTF8.GetString(mStream.ToArray());
        }
        catch
        {
            return decryptString;
        }
    }

    /// <summary>
    /// 清空列表下的所有子物体
    /// </summary>
    /// <param name="List"></param>
    public static void ClearList(RectTransform List)
    {
        // Destroy only takes effect at the end of the frame, so childCount stays constant and
        // every child is visited. DetachChildren then empties the transform at once, so new items
        // added in the same frame are not mixed with the old ones. UnloadUnusedAssets then
        // releases assets nothing references any more.
        for (int i = 0; i < List.childCount; i++)
        {
            GameObject.Destroy(List.GetChild(i).gameObject);
        }

        List.DetachChildren();

        Resources.UnloadUnusedAssets();
    }
    #endregion
    #region 变量

    /// <summary>
    /// 隐藏场景名称
    /// </summary>
    public static string HideSceneName = string.Empty;
    
    /// <summary>
    /// 打开场景名称
    /// </summary>
    public static string OpenSceneName = "JXKT110";
    
    /// <summary>
    /// 卸载场景名称
    /// </summary>
    public static string UnLoadSceneName = string.Empty;

    /// <summary>
    /// 场景切换速度
    /// </summary>
    public static float AnimSpeed = .3f;
    public static bool IsTouch = false;

    /// <summary>
    /// Built once, when the class is first initialized, from User_Name at that moment; a later
    /// login does not update it.
    /// </summary>
    public static string UserProductPid = "u" + UserDataHelper.User_Name;

    public static Hashtable SceneClicks = new Hashtable();
    public static Color SelectModeColor = Color.green;
    public static FileDownloaded.AppPlatform App_Type = FileDownloaded.AppPlatform.Ios;
    /// <summary>
    /// Like UserProductPid, the user name is fixed into this string at class initialization.
    /// </summary>
    public static string UpdateUrl = "http://app.example/front/?m=api&a=updatepermissions&username=" + UserDataHelper.User_Name;

    public static string AppVersion = "4.0";

    public static string NetworkUrl = "http://app.example";

    /// <summary>
    /// Concatenated at initialization, so assigning NetworkUrl afterwards does not change
    /// NetworkApi.
    /// </summary>
    public static string NetworkApi = NetworkUrl + "/front/?m=interface";

    /// <summary>
    /// 产品菜单XMLNode
    /// </summary>
    public static XmlNodeList ProductMenuNodes = null;

    /// <summary>
    /// 产品内容
    /// </summary>
    public static Dictionary<string, ProductData> ProductDictionary = null;

    /// <summary>
    /// 场景菜单XMLNode
    /// </summary>
    public static XmlNodeList SceneTypeNodes = null;

    /// <summary>
    /// 浮雕硬瓷内容
    /// </summary>
    public static List<ChamferZFData> ChamferZFList = null;

    /// <summary>
    /// 花心布局数据存储
    /// </summary>
    public static Hashtable HXLayout = null;
    /// <summary>
    /// 火箭移动的信息
    /// </summary>
    public static List<LayoutMoveData> LayoutMoves = null;
    #endregion
}

/// <summary>
/// One shared instance offering two UI hit tests for a screen point; both return true when at least
/// one UI element is hit.
/// </summary>
public class IPointerOverUI
{
    private static IPointerOverUI instance = new IPointerOverUI();
    public static IPointerOverUI Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Tests only the given canvas through its GraphicRaycaster, so elements on other canvases are
    /// ignored; the canvas must carry that component, or GetComponent gives null and the Raycast
    /// call fails.
    /// </summary>
    public bool IsPointerOverUIObject(Canvas canvas, Vector2 screenPosition)
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = screenPosition;
        GraphicRaycaster uiRaycaster = canvas.gameObject.GetComponent<GraphicRaycaster>();
        List<RaycastResult> results = new List<RaycastResult>();
        uiRaycaster.Raycast(eventDataCurrentPosition, results);

        return results.Count > 0;
    }

    /// <summary>
    /// Uses the current mouse position and every raycaster registered with the current EventSystem,
    /// so a hit from any canvas counts.
    /// </summary>
    public bool IsPointerOverUIObject()
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);

        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

        List<RaycastResult> results = new List<RaycastResult>();

        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);

        return results.Count > 0;
    }
}

/// <summary>
/// 鼠标移动类
/// </summary>
public class MouseMoveClass : MonoBehaviour 
{
    /// <summary>
    /// Last positions seen by MoveX and MoveY. Each call reads and updates them, so a second call
    /// in the same frame returns 0.
    /// </summary>
    public static float OldmouseX = 0;
    public static float NewmouseX;//鼠标x坐标大小
    public static float OldmouseY;
    public static float NewmouseY;//鼠标y坐标大小
    /// <summary>
    /// 鼠标X轴移动的距离
    /// </summary>
    /// <returns></returns>
    public static float MoveX()
    {
        // On the frame the left button goes down, the reference resets and the method returns 0,
        // so the first drag frame does not jump by the distance moved since the last press.
        // Otherwise it returns the change since the previous call scaled by 0.1: going from x 100
        // to 130 gives 3.
        if (Input.GetMouseButtonDown(0))
        {
            OldmouseX = Input.mousePosition.x;
            return 0f;
        }
        NewmouseX = Input.mousePosition.x;
        float newx = NewmouseX - OldmouseX;
        OldmouseX = NewmouseX;
        return newx * 0.1f;
    }
    /// <summary>
    /// /进行初始化，限制进行视角转动  used in first scene to prevent broken eye
    /// </summary>
    public static void Initialize()
    {
        // Seeding both references with the current position stops the first MoveX or MoveY call
        // from returning the whole distance from zero.
        OldmouseX = Input.mousePosition.x;
        OldmouseY = Input.mousePosition.y;
    }
    /// <summary>
    /// 鼠标Y轴移动的距离
    /// </summary>
    /// <returns></returns>
    public static float MoveY()
    {
        // Same as MoveX for the y axis; moving the mouse down gives a negative result because
        // screen y grows upward.
        if (Input.GetMouseButtonDown(0))
        {
            OldmouseY = Input.mousePosition.y;
            return 0f;
        }
        NewmouseY = Input.mousePosition.y;
        float newy = NewmouseY - OldmouseY;
        OldmouseY = NewmouseY;
        return newy * 0.1f;
    }
}
