/// <summary>
/// 产品配件
/// </summary>
public class PeiJian
{
    /// <summary>
    /// Image, name and size text of one accessory, filled by the constructor.
    /// </summary>
    public string Image, Name, Size;

    public PeiJian(string image, string name, string size)
    {
        Image = image; Name = name; Size = size;
    }
}
