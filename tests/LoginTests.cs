/*
 * Drives the Login scene end to end through Host: each test starts a host, seeds server accounts,
 * types into input fields, clicks buttons by hierarchy path and confirms message boxes, then
 * checks local records, server files and the active scene. Private helpers wrap the recurring
 * steps: posting raw form requests to GlobeClass.NetworkApi, reading codes the server writes to
 * server.log, and reaching the registration window through role selection and the agreement page.
 * Picture and SMS codes are always read back from the server log, so the matching log line must
 * exist before Code is called. Tests share static state such as GlobeClass.NetworkApi and
 * GlobeClass.AppVersion.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LoginTests
{
    /// <summary>
    /// Five days after now in yyyy-MM-dd form; OfflineRules uses it as an expiration still in the
    /// future, while today's date in the same cases counts as expired.
    /// </summary>
    static string Later = DateTime.Now.AddDays(5).ToString("yyyy-MM-dd");

    // Scene "Login" as the player builds it (its services are roots of their own).
    static GameObject Scene()
    {
        return Host.Scene("Login");
    }

    /// <summary>
    /// Arguments alternate field name and value, so an odd count reads past the end at kv[i + 1];
    /// ("a", "nlogin", "name", "amy") adds a=nlogin and name=amy. The call blocks until the request
    /// is done and returns the raw body.
    /// </summary>
    static string Post(params string[] kv)
    {
        WWWForm f = new WWWForm();
        for (int i = 0; i < kv.Length; i += 2) f.AddField(kv[i], kv[i + 1]);
        WWW w = new WWW(GlobeClass.NetworkApi, f);
        Host.Until(() => w.isDone);
        return w.text;
    }

    /// <summary>
    /// Takes the last server.log line starting with the prefix and returns its third
    /// space-separated token, so a line "SMS +86139 1234" read with prefix "SMS +86139" gives
    /// "1234". Last throws when no line matches.
    /// </summary>
    static string Code(string line)
    {
        return Host.ServerFile("server.log").Split('\n').Last(l => l.StartsWith(line)).Split(' ')[2];
    }

    // An account on the server (password pw1, phone +86139) valid for 30 days, and RECORDS beside it.
    static void Account(string name, string role = "1", string records = "")
    {
        // The stored password is the MD5 of pw1, the same form the client sends in Post("a",
        // "nlogin", ...); records goes to Host.Account unchanged, as RegistrationChecks does with
        // an invite code element.
        Host.Account(name, "password='" + GlobeClass.MD5Encrypt("pw1") + "' coutrycode='+86' tel='139' role='" + role + "' permissions='111103'", records);
    }

    static void LogIn(GameObject login, string name, string password)
    {
        Host.Type(login, "LoginWindows/UserNameInputField", name);
        Host.Type(login, "LoginWindows/PassWordInputField", password);
        Host.Click(login, "LoginWindows/LoginBtn");
    }

    static bool Active(GameObject root, string path)
    {
        // Find returns null for an unknown path, so a wrong path ends in a NullReferenceException
        // instead of false; activeInHierarchy is false whenever any parent is inactive.
        return root.transform.Find(path).gameObject.activeInHierarchy;
    }

    static void Submit(GameObject root, string button, string message, params string[] typed)
    {
        // typed holds path/value pairs typed in order before the click. Fields keep earlier
        // values, so the check tests chain calls, each adding only the field needed to reach the
        // next message.
        for (int i = 0; i < typed.Length; i += 2) Host.Type(root, typed[i], typed[i + 1]);
        Host.Click(root, button);
        Host.Confirm(message);
    }

    // Types the picture code that the server logged into ImageCodeView and sends it.
    static void ImageCode(string code = null)
    {
        GameObject view = GameObject.Find("ImageCodeView");
        // The private instance field CodeId is read by reflection to find this picture code's
        // line, "IMAGECODE <id>", in the server log.
        string id = "IMAGECODE " + typeof(ImageCodeView).GetField("CodeId", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view.GetComponent<ImageCodeView>());
        // Code would throw until the server has logged the id, so this wait must come first.
        Host.Until(() => Host.ServerFile("server.log").Contains(id));
        // A supplied code, such as "x" in RegistrationChecks, replaces the logged one to provoke
        // the wrong-code message.
        Host.Type(view, "Panel/CodeInputField", code ?? Code(id));
        Host.Click(view, "Panel/Ok");
    }

    static void OpenRegist(GameObject login, string role = "1")
    {
        Host.Click(login, "LoginWindows/RegistBtn");
        // role names the child clicked under SelectRoleWindows; "4" is the role whose form shows
        // the invite code field.
        Host.Click(login, "SelectRoleWindows/" + role);
        Host.Until(() => Host.Shows("用户协议"));
        Host.Click(login, "UserAgreementWindows/Panel/Agree");
        Host.Until(() => Active(login, "RegistWindows"));
    }

    [Fact]
    public void OnlineLoginSavesUserDownloadsBrandAndOpensPeiDeng()
    {
        Host.Start();
        Account("amy");
        GameObject login = Scene();
        // The name is typed as "Amy" but the saved login user and user information are asserted
        // under "amy".
        Host.Click(login, "LoginWindows/RememberPwd");
        LogIn(login, "Amy", "pw1");
        Host.Until(() => Active(login, "DownLoadWindows"));
        Assert.False(Host.Shows("获取数据"));
        Host.Until(() => SceneManager.GetActiveScene().name == "PeiDeng");
        // Every file under the bundled brand/1 folder must be byte-identical to the file at the
        // same relative path below GetBrand_FilePath.
        string brand = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "brand", "1");
        foreach (string f in Directory.GetFiles(brand, "*", SearchOption.AllDirectories))
            Assert.Equal(File.ReadAllBytes(f), File.ReadAllBytes(GlobeClass.GetBrand_FilePath() + f.Substring(brand.Length)));
        Assert.Equal("0", GlobeClass.SceneClicks["2"]);
        Assert.Equal(new[] { "amy", GlobeClass.EncryptDES("pw1", "CHANGEME") }, DataHelper.GetLoginUser());
        // Index 6 is "0" after an online login; it is the last field that OfflineRules sets
        // through SetUserInformation.
        Assert.Equal(new[] { GlobeClass.MD5Encrypt("pw1"), "1", "示例灯饰", "111103", DateTime.Now.AddDays(30).ToString("yyyy-MM-dd"), "1", "0" }, DataHelper.GetUserInformation("amy"));
        Assert.True(File.Exists(Host.Data + "/User/amy/UserScene.db"));
        Assert.Equal("1", UserDataHelper.Loginway);
        login = Scene();
        Assert.Equal("amy", login.transform.Find("LoginWindows/UserNameInputField").GetComponent<InputField>().text);
        // Reloading the scene prefills the remembered name; with RememberPwd turned off, the next
        // login clears the saved user to two empty strings.
        login.transform.Find("LoginWindows/RememberPwd").GetComponent<Toggle>().isOn = false;
        Host.Click(login, "LoginWindows/LoginBtn");
        Host.Until(() => SceneManager.GetActiveScene().name == "PeiDeng");
        Assert.Equal(new[] { "", "" }, DataHelper.GetLoginUser());
    }

    [Fact]
    public void OfflineLoginFromTheLocalRecord()
    {
        Host.Start();
        Account("amy");
        LogIn(Scene(), "amy", "pw1");
        Host.Until(() => SceneManager.GetActiveScene().name == "PeiDeng");
        // Port 1 on localhost refuses the request, so the second login must use the local record:
        // index 6 becomes "1" and Loginway "0".
        GlobeClass.NetworkApi = "http://127.0.0.1:1/front/?m=interface";
        GameObject login = Scene();
        LogIn(login, "amy", "pw1");
        Host.Until(() => SceneManager.GetActiveScene().name == "PeiDeng");
        Assert.Equal("1", DataHelper.GetUserInformation("amy")[6]);
        Assert.Equal("0", UserDataHelper.Loginway);
        Assert.Equal("amy", UserDataHelper.User_Name);
    }

    [Fact]
    public void RegisterWithTheVerificationCode()
    {
        Host.Start();
        GameObject login = Scene();
        OpenRegist(login);
        Assert.Equal("普通用户注册", login.transform.Find("RegistWindows/Title").GetComponent<Text>().text);
        // Role 1 hides the invite code field.
        Assert.False(Active(login, "RegistWindows/InviteCodeInputField"));
        Host.Click(login, "RegistWindows/CoutryCode");
        // List entry 1 plus phone 5551 makes the SMS log prefix "SMS +8525551", and the server
        // later stores coutrycode "+852".
        Host.Click(GameObject.Find("CoutryCodeController"), "List/1");
        Host.Type(login, "RegistWindows/PhoneNumInputField", "5551");
        Host.Click(login, "RegistWindows/VerificationCodeInputField/GetCode");
        ImageCode();
        Host.Until(() => Host.Shows("60秒"));
        Submit(login, "RegistWindows/SumbitBtn", "注册成功", "RegistWindows/UserNameInputField", "Bob", "RegistWindows/PeopleNameInputField", "鲍勃",
            "RegistWindows/PassWordInputField", "pw1", "RegistWindows/SecondPassWordInputField", "pw1", "RegistWindows/VerificationCodeInputField", Code("SMS +8525551"));
        Assert.True(Active(login, "LoginWindows"));
        LogIn(login, "Bob", "pw1");
        // A new account expires today, so logging in at once is refused and the server record
        // shows today's expiration.
        Host.Confirm("该账号已经过期，请更换账号");
        Assert.Contains("nickname=\"鲍勃\" sex=\"\" coutrycode=\"+852\" tel=\"5551\" role=\"1\" brand=\"1\" expiration=\"" + DateTime.Now.ToString("yyyy-MM-dd") + "\"",
            Host.ServerFile("data.xml"));
    }

    [Fact]
    public void ChangePasswordByOldPasswordAndByPhoneCode()
    {
        Host.Start();
        Account("amy");
        GameObject login = Scene();
        Host.Click(login, "LoginWindows/ChangePasswordBtn");
        string p = "ChangePasswordWindows/Content/ByPassWord/";
        // The first path changes pw1 to pw2 with the old password; the second below sets pw3 from
        // the SMS code sent to +86139, the phone given by Account.
        Submit(login, "ChangePasswordWindows/Sumbit", "密码修改成功", p + "UserName", "amy", p + "OldPassWord", "pw1", p + "NewPassWord", "pw2", p + "SNewPassWord", "pw2");
        Assert.True(Active(login, "LoginWindows"));
        Host.Click(login, "LoginWindows/ChangePasswordBtn");
        Host.Click(login, "ChangePasswordWindows/Type/ByPhone");
        p = "ChangePasswordWindows/Content/ByPhone/";
        Assert.False(Active(login, "ChangePasswordWindows/Content/ByPassWord"));
        Host.Type(login, p + "UserName", "amy");
        Host.Click(login, p + "GetCode");
        ImageCode();
        Host.Until(() => Host.Shows("60秒"));
        Submit(login, "ChangePasswordWindows/Sumbit", "密码修改成功", p + "VerificationCodeInputField", Code("SMS +86139"), p + "NewPassWord", "pw3", p + "SNewPassWord", "pw3");
        // A raw nlogin post with the MD5 of pw3 must answer starting "1*", proving the server took
        // the new password.
        Assert.StartsWith("1*", Post("a", "nlogin", "name", "amy", "password", GlobeClass.MD5Encrypt("pw3"), "advid", "d"));
    }

    [Fact]
    public void UpdateNoticeOpensTheLinkAndQuits()
    {
        Host.Start();
        // A server version 4.1, newer than the app's, makes the scene open a download link and
        // request quit once the notice is confirmed.
        File.WriteAllText(Path.Combine(Host.ServerData, "version.txt"), "4.1");
        Scene();
        Host.Confirm("最新版本4.1");
        Assert.Contains("a=download", Application.lastOpenedURL);
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void HeartbeatReturnsToLoginWhenAnotherDeviceLogsIn()
    {
        Host.Start();
        foreach (string role in new[] { "5", "6" })
        {
            Account("r" + role, role);
            GameObject login = Scene();
            // A 0.2-second interval lets many heartbeats pass while the engine runs with a
            // condition that never holds, bounded by 100, proving heartbeats alone keep PeiDeng
            // open.
            HeartBeatController.Init.Interval = 0.2f;
            LogIn(login, "r" + role, "pw1");
            Host.Until(() => SceneManager.GetActiveScene().name == "PeiDeng");
            Engine.RunUntil(() => false, 100);
            Assert.Equal("PeiDeng", SceneManager.GetActiveScene().name);
            // A login with a different advid counts as another device; the next heartbeat shows
            // the message and returns to the login window.
            Post("a", "nlogin", "name", "r" + role, "password", GlobeClass.MD5Encrypt("pw1"), "advid", "other");
            Host.Confirm("该账号已在其他设备登录");
            Assert.True(Active(GameObject.Find("Login"), "LoginWindows"));
        }
    }

    [Fact]
    public void HelpLinksQuitAndPush()
    {
        Host.Start();
        // Cleared first so the following assertion proves loading the Login scene sets it.
        JPush.JPushBinding.InitGameObject = null;
        string help = GlobeClass.GetHelp_Path() + "/LoginHelp";
        Directory.CreateDirectory(help);
        // A picture in LoginHelp gives the help page a texture; the registration help has none, so
        // it shows a message instead.
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "brand/1/uploadfile/XD-102_s.png"), help + "/1.png");
        GameObject login = Scene();
        Assert.Equal("JPush", JPush.JPushBinding.InitGameObject);
        Host.Click(login, "LoginWindows/LoginHelp");
        Assert.NotNull(GameObject.Find("HelpController/Page").GetComponent<RawImage>().texture);
        Host.Click(login, "LoginWindows/InviteBtn");
        Assert.EndsWith("a=applycode", Application.lastOpenedURL);
        Host.Click(login, "LoginWindows/VendorBtn");
        Assert.Equal("http://www.vendor.example", Application.lastOpenedURL);
        Host.Click(login, "LoginWindows/RegistBtn");
        Host.Click(login, "SelectRoleWindows/RegistHelp");
        Host.Confirm("暂无帮助内容");
        Host.Click(login, "SelectRoleWindows/Back");
        Host.Click(login, "LoginWindows/QuitBtn");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void RegistrationChecks()
    {
        Host.Start();
        Account("amy", "1", "<invitecode code='K1'/>");
        GameObject login = Scene();
        OpenRegist(login, "4");
        string r = "RegistWindows/", s = r + "SumbitBtn";
        Submit(login, s, "请输入账号");
        Submit(login, s, "请输入密码", r + "UserNameInputField", "bob");
        Submit(login, s, "请输入确认密码", r + "PassWordInputField", "pw1");
        Submit(login, s, "两次密码输入不一致", r + "SecondPassWordInputField", "pw2");
        // Asking for a code before a phone number is given reports the missing phone rather than
        // submitting.
        Submit(login, r + "VerificationCodeInputField/GetCode", "请填写手机号码", r + "SecondPassWordInputField", "pw1");
        Submit(login, s, "请输入手机号码");
        Submit(login, s, "请输入验证码", r + "PhoneNumInputField", "139");
        Submit(login, s, "请先获取验证码", r + "VerificationCodeInputField", "1");
        Host.Click(login, r + "VerificationCodeInputField/GetCode");
        ImageCode("x");
        Host.Confirm("图片验证码错误");
        ImageCode();
        Host.Until(() => Host.Shows("60秒"));
        // K2 fails, while K1 matches the invitecode record seeded with amy, so the next check
        // reaches the verification code.
        Submit(login, s, "邀请码错误", r + "InviteCodeInputField", "K2");
        Submit(login, s, "验证码错误", r + "InviteCodeInputField", "K1");
        // Code("SMS") takes the latest SMS line; with a correct code the only remaining fault is
        // the existing name amy.
        Submit(login, s, "该账号已存在", r + "VerificationCodeInputField", Code("SMS"), r + "UserNameInputField", "amy");
    }

    [Fact]
    public void PasswordChecks()
    {
        Host.Start();
        Account("amy");
        GameObject login = Scene();
        Host.Click(login, "LoginWindows/ChangePasswordBtn");
        string p = "ChangePasswordWindows/Content/ByPassWord/", s = "ChangePasswordWindows/Sumbit";
        Submit(login, s, "请填写账号");
        Submit(login, s, "请填写原始密码", p + "UserName", "amy");
        // pw0 differs from the account's pw1, which later yields the wrong-old-password message.
        Submit(login, s, "请填写新密码", p + "OldPassWord", "pw0");
        Submit(login, s, "请填写确认新密码", p + "NewPassWord", "pw2");
        Submit(login, s, "新密码两次输入不一致", p + "SNewPassWord", "pw3");
        Submit(login, s, "原密码错误", p + "SNewPassWord", "pw2");
        Host.Click(login, "ChangePasswordWindows/Type/ByPhone");
        p = "ChangePasswordWindows/Content/ByPhone/";
        Submit(login, p + "GetCode", "请填写账号");
        Submit(login, s, "请填写验证码", p + "UserName", "amy");
        Submit(login, s, "请填写新密码", p + "VerificationCodeInputField", "1");
        Submit(login, s, "请填写确认新密码", p + "NewPassWord", "pw2");
        Submit(login, s, "新密码两次输入不一致", p + "SNewPassWord", "pw3");
        Submit(login, s, "请先获取验证码", p + "SNewPassWord", "pw2");
        // An unknown name passes the picture code step and is then reported as missing.
        Host.Type(login, p + "UserName", "nobody");
        Host.Click(login, p + "GetCode");
        ImageCode();
        Host.Confirm("用户不存在");
    }

    [Fact]
    public void OfflineRules()
    {
        // The first login without any local record asks for a network connection.
        Host.Start(false);
        GameObject login = Scene();
        LogIn(login, "amy", "pw1");
        Host.Confirm("首次登录请连接网络");
        string[][] cases =
        {
            new[] { "pw2", Later, "1", "0", "密码不正确" },
            new[] { "pw1", Later, "5", "0", "网络连接失败" },
            new[] { "pw1", DateTime.Now.ToString("yyyy-MM-dd"), "1", "0", "该账号已经过期" },
            new[] { "pw1", "", "1", "0", "本地记录过期" },
            new[] { "pw1", Later, "1", "3", "离线登录多次" },
        };
        foreach (string[] c in cases)
        {
            // Each case rewrites amy's local record with the expiration, role and count from the
            // case, then types c[0]; role 5, an empty expiration or a count of 3 are each refused,
            // and the scene never leaves Login.
            DataHelper.SetUserInformation("amy", GlobeClass.MD5Encrypt("pw1"), "1", "示例灯饰", "111103", c[1], c[2], c[3]);
            LogIn(login, "amy", c[0]);
            Host.Confirm(c[4]);
        }
        Assert.Equal("Login", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void VersionCompareAndDeferredNotice()
    {
        Host.Start();
        File.WriteAllText(Path.Combine(Host.ServerData, "version.txt"), "4.0.1");
        Scene();
        // Another message box is shown first; the update notice must wait until that one is
        // confirmed.
        UguiMessageBox.Show("提示", "别的消息");
        // AppUpdate's private IsStart flag is polled by reflection to know the check has run
        // before asserting the notice is absent.
        Host.Until(() => (bool)typeof(AppUpdate).GetField("IsStart", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AppUpdate.Init));
        Assert.False(Host.Shows("最新版本"));
        Host.Confirm("别的消息");
        Host.Confirm("最新版本4.0.1");
        MethodInfo need = typeof(AppUpdate).GetMethod("NeedUpdate", BindingFlags.NonPublic | BindingFlags.Instance);
        try
        {
            // NeedUpdate compares segment by segment as numbers: 1.9 against 1.10 and 4.0 against
            // 4.0.1 need an update, equal or older versions do not.
            foreach (string[] c in new[] { new[] { "4.0", "4.1", "True" }, new[] { "4.0", "4.0", "False" }, new[] { "4.0", "3.9", "False" }, new[] { "4.0", "4.0.1", "True" },
                new[] { "4.0.1", "4.0", "False" }, new[] { "1.9", "1.10", "True" }, new[] { "4.0", "5", "True" } })
            {
                GlobeClass.AppVersion = c[0];
                Assert.Equal(c[2], need.Invoke(AppUpdate.Init, new object[] { c[1] }).ToString());
            }
        }
        finally { GlobeClass.AppVersion = "4.0"; }
    }
}
