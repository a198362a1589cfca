using System;
using System.Collections.Generic;

/// <summary>
/// .bluecs 文件内容
/// </summary>
[Serializable]
public class MySaveFiles
{
    public byte[] Image;
    public List<LightPlanInformation> Plans;
}
