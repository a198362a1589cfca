// Stands in for the OS share sheet: keeps the last share (text, url, picture path).
public static class ShareSheet
{
    public static string LastText, LastUrl, LastImagePath;

    public static void Share(string text, string url, string imagePath)
    {
        LastText = text;
        LastUrl = url;
        LastImagePath = imagePath;
    }
}
