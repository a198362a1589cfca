/// <summary>
/// 分享：交给系统分享面板
/// </summary>
public static class ShareController
{
    /// <summary>
    /// Uses the brand name as title and an empty URL.
    /// </summary>
    public static void CreatShare(string imagePath)
    {
        ShareSheet.Share(UserDataHelper.Brand_Name, string.Empty, imagePath);
    }

    /// <summary>
    /// Same title, with URL and image URL.
    /// </summary>
    public static void CreatShare(string url, string imageUrl)
    {
        ShareSheet.Share(UserDataHelper.Brand_Name, url, imageUrl);
    }
}
