/*
 * Plain holder of one product's ids, names, image and file paths, size text and two lists.
 */
using System.Collections;

/// <summary>
/// 产品信息
/// </summary>
public class ProductData
{
    /// <summary>
    /// One shared instance with empty strings and lists; its fields are public, so changing them or
    /// adding to its lists would change Empty everywhere.
    /// </summary>
    public static readonly ProductData Empty = new ProductData(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, new ArrayList(), new ArrayList());

    public string Id, ParentId, ParentName, Name, Image, BigImage, File_Path, Size;
    public ArrayList XiaoGuoList, PeiJianList;

    public ProductData(string id, string parentId, string parentName, string name, string image, string bigImage, string filePath, string size, ArrayList xiaoGuoList, ArrayList peiJianList)
    {
        Id = id; ParentId = parentId; ParentName = parentName; Name = name;
        Image = image; BigImage = bigImage; File_Path = filePath; Size = size;
        XiaoGuoList = xiaoGuoList; PeiJianList = peiJianList;
    }
}
