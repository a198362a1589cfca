/*
 * Example: a 2048×1536 screen gives 1536 × 0.5 = 768.
 */
using UnityEngine;

public static class UICanvesScaler
{
    /// <summary>
    /// 按1024宽度缩放后的屏幕高度
    /// </summary>
    public static float GetScaleHeight()
    {
        return Screen.height * (1024f / Screen.width);
    }
}
