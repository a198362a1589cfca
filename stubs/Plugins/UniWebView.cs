// Stand-in for the UniWebView plug-in: the edge insets and screen size helpers.
using UnityEngine;

public class UniWebViewEdgeInsets
{
    public int top, left, bottom, right;
    public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight) { top = aTop; left = aLeft; bottom = aBottom; right = aRight; }
}

public static class UniWebViewHelper
{
    public static int screenWidth => Screen.width;
    public static int screenHeight => Screen.height;
}
