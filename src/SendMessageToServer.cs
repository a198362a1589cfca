/*
 * Posts usage records as forms to GlobeClass.NetworkApi, with field a naming the action.
 */
using UnityEngine;

/// <summary>
/// 向服务器发送产品、场景使用记录（不等待结果）
/// </summary>
public static class SendMessageToServer
{
    public static void SendProductMessage(string productId)
    {
        WWWForm form = new WWWForm();
        form.AddField("a", "addproductuse");
        form.AddField("id", productId);
        // Only product records carry the brand.
        form.AddField("brandid", UserDataHelper.Brand);
        form.AddField("username", UserDataHelper.User_Name);
        // The WWW request is not kept, so its response and any error are never read.
        new WWW(GlobeClass.NetworkApi, form);
    }

    public static void SendSceneMessage(string sceneId)
    {
        WWWForm form = new WWWForm();
        form.AddField("a", "addsceneuse");
        form.AddField("id", sceneId);
        form.AddField("username", UserDataHelper.User_Name);
        new WWW(GlobeClass.NetworkApi, form);
    }
}
