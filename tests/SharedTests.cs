using UnityEngine;
using Xunit;

public class SharedTests
{
    [Fact]
    public void WaitingBoxShowsCloseAfterTimeout()
    {
        Host.Start();
        WWW never = new WWW("http://127.0.0.1:1/none");
        UguiWaitingBox.Show("加载中...", never, w => { });
        Engine.Frame();
        Assert.True(Host.Shows("加载中..."));
        GameObject box = GameObject.Find("WaitingBoxCanvas");
        Assert.False(box.transform.Find("Panel/Close").gameObject.activeSelf);
        Host.Until(() => box.transform.Find("Panel/Close").gameObject.activeSelf, 2000);
    }
}
