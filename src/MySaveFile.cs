using System;

/// <summary>
/// .bluec 文件内容
/// </summary>
[Serializable]
public class MySaveFile
{
    public byte[] Image;
    public string Xml;
}
