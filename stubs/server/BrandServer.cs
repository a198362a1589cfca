// Stands in for the brand server behind GlobeClass.NetworkApi: answers the client's actions, keeps its state in DATADIR/data.xml
// and serves the sample brand (brand/ beside the exe) under /files/. The SMS gateway is not rebuilt: codes go to the log.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Xml;

public class BrandServer
{
    public const string BrandId = "1";
    const string BrandName = "示例灯饰";
    const string Permissions = "111103";
    const string Agreement = "用户协议\n\n一、本软件为灯饰品牌的配灯工具，账号仅限本人使用。\n二、用户应保证注册信息真实有效。\n三、用户的方案与订单仅用于向品牌下单。";
    static readonly Encoding Utf8 = new UTF8Encoding(false);
    static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg==");
    static readonly Random Rnd = new Random();

    readonly HttpListener listener = new HttpListener();
    readonly XmlDocument state = new XmlDocument();
    readonly string data, files;
    public readonly string Url;

    public static void Main(string[] args)
    {
        Start(args.Length > 0 ? int.Parse(args[0]) : 8080, args.Length > 1 ? args[1] : "data");
        Thread.Sleep(Timeout.Infinite);
    }

    public static BrandServer Start(int port, string dataDir)
    {
        return new BrandServer(port, dataDir);
    }

    public static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    BrandServer(int port, string dataDir)
    {
        data = Path.GetFullPath(dataDir);
        files = Path.Combine(Path.GetDirectoryName(new Uri(typeof(BrandServer).Assembly.CodeBase).LocalPath), "brand");
        Directory.CreateDirectory(data);
        if (File.Exists(Path.Combine(data, "data.xml"))) state.Load(Path.Combine(data, "data.xml"));
        else state.LoadXml("<data/>");
        Url = "http://127.0.0.1:" + port;
        listener.Prefixes.Add(Url + "/");
        listener.Start();
        new Thread(() =>
        {
            while (true)
            {
                HttpListenerContext c;
                try { c = listener.GetContext(); } catch { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(c));
            }
        }) { IsBackground = true }.Start();
        Log("BrandServer " + Url + " data " + data);
    }

    public void Stop()
    {
        listener.Close();
    }

    void Serve(HttpListenerContext c)
    {
        byte[] body;
        string type = "text/plain; charset=utf-8";
        int status = 200;
        try
        {
            string path = c.Request.Url.AbsolutePath;
            if (path.StartsWith("/files/"))
            {
                string file = Path.GetFullPath(Path.Combine(files, Uri.UnescapeDataString(path.Substring(7))));
                if (file.StartsWith(files + Path.DirectorySeparatorChar) && File.Exists(file)) { body = File.ReadAllBytes(file); type = "application/octet-stream"; }
                else { status = 404; body = Utf8.GetBytes("not found"); }
            }
            else
            {
                var up = new Dictionary<string, byte[]>();
                var f = ReadForm(c.Request, up);
                object reply;
                lock (state) reply = Answer(f, up, c.Request.Url.GetLeftPart(UriPartial.Authority));
                if (reply == null) { status = 404; body = Utf8.GetBytes("not found"); }
                else if (reply is byte[]) { body = (byte[])reply; type = "image/png"; }
                else
                {
                    body = Utf8.GetBytes((string)reply);
                    if (((string)reply).StartsWith("<note")) type = "text/xml; charset=utf-8";
                    if (((string)reply).StartsWith("<html")) type = "text/html; charset=utf-8";
                }
            }
        }
        catch (Exception e)
        {
            status = 500;
            body = Utf8.GetBytes(e.Message);
            Log("ERROR " + e);
        }
        try
        {
            c.Response.StatusCode = status;
            c.Response.ContentType = type;
            c.Response.ContentLength64 = body.Length;
            c.Response.OutputStream.Write(body, 0, body.Length);
            c.Response.Close();
        }
        catch { }
    }

    // Query parameters, then the urlencoded or multipart/form-data body; every multipart part is also kept as bytes.
    static NameValueCollection ReadForm(HttpListenerRequest r, Dictionary<string, byte[]> up)
    {
        var f = HttpUtility.ParseQueryString(r.Url.Query, Utf8);
        var ms = new MemoryStream();
        r.InputStream.CopyTo(ms);
        byte[] raw = ms.ToArray();
        Match b = Regex.Match(r.ContentType ?? "", "boundary=\"?([^\";]+)");
        if (!b.Success)
        {
            var form = HttpUtility.ParseQueryString(Utf8.GetString(raw), Utf8);
            foreach (string k in form) if (k != null) f[k] = form[k];
            return f;
        }
        byte[] sep = Encoding.ASCII.GetBytes("\r\n--" + b.Groups[1].Value);
        byte[] all = new byte[raw.Length + 2];
        all[0] = 13; all[1] = 10;
        raw.CopyTo(all, 2);
        int pos = Find(all, sep, 0);
        while (pos >= 0)
        {
            int start = pos + sep.Length + 2, next = Find(all, sep, start), head = Find(all, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
            if (next < 0 || head < 0 || head > next) break;
            string name = Regex.Match(Utf8.GetString(all, start, head - start), "\\bname=\"([^\"]*)\"").Groups[1].Value;
            byte[] part = new byte[next - head - 4];
            Array.Copy(all, head + 4, part, 0, part.Length);
            up[name] = part;
            f[name] = Utf8.GetString(part);
            pos = next;
        }
        return f;
    }

    static int Find(byte[] a, byte[] s, int from)
    {
        for (int i = from; i <= a.Length - s.Length; i++)
        {
            int j = 0;
            while (j < s.Length && a[i + j] == s[j]) j++;
            if (j == s.Length) return i;
        }
        return -1;
    }

    object Answer(NameValueCollection f, Dictionary<string, byte[]> up, string host)
    {
        Func<string, string> V = k => (f[k] ?? string.Empty).Trim();
        string a = V("a"), name = (V("username") != string.Empty ? V("username") : V("name")).ToLower();
        XmlElement u = All("user").FirstOrDefault(e => e.GetAttribute("name") == name);
        Func<XmlElement, string, string> A = (e, k) => e.GetAttribute(k);
        switch (a)
        {
            case "xieyi":
                return Agreement;
            case "version_ncheck":
                string version = File.Exists(Path.Combine(data, "version.txt")) ? File.ReadAllText(Path.Combine(data, "version.txt")).Trim() : "4.0";
                return "<note>" + El("xml", "version", version, "link", host + "/front/?a=download&type=" + V("type")) + "</note>";
            case "imagecode":
                if (V("codeid") == string.Empty) return "-1*缺少参数";
                All("imagecode").Where(e => A(e, "id") == V("codeid")).ToList().ForEach(e => state.DocumentElement.RemoveChild(e));
                string icode = Code(4);
                Add("imagecode", "id", V("codeid"), "code", icode);
                Log("IMAGECODE " + V("codeid") + " " + icode);
                return Png;
            case "sendsms":
                string phone = V("tel") != string.Empty ? V("coutrycode") + V("tel") : u != null ? A(u, "coutrycode") + A(u, "tel") : null;
                if (phone == null) return V("name") == string.Empty ? "-1*请填写手机号码" : "-1*用户不存在";
                XmlElement ic = All("imagecode").FirstOrDefault(e => A(e, "id") == V("codeid"));
                if (ic == null || !string.Equals(A(ic, "code"), V("imagecode"), StringComparison.OrdinalIgnoreCase)) return "-1*图片验证码错误";
                state.DocumentElement.RemoveChild(ic);
                All("sms").Where(e => A(e, "phone") == phone).ToList().ForEach(e => state.DocumentElement.RemoveChild(e));
                string sid = Guid.NewGuid().ToString("N"), scode = Code(6);
                Add("sms", "id", sid, "phone", phone, "code", scode);
                Log("SMS " + phone + " " + scode);
                return "1*" + sid;
            case "m_reg":
                if (name == string.Empty || V("password") == string.Empty || V("tel") == string.Empty) return "-1*请填写完整的注册信息";
                if (new[] { "name", "nickname", "xingbie", "coutrycode", "tel" }.Any(k => V(k).Contains("*"))) return "-1*注册信息不能包含*号";
                if (u != null) return "-1*该账号已存在";
                if (!new[] { "1", "4", "5", "6" }.Contains(V("type"))) return "-1*请选择身份";
                if (V("type") != "1" && !All("invitecode").Any(e => A(e, "code") == V("InviteCode"))) return "-1*邀请码错误";
                if (!TakeSms(V("VerificationId"), V("VerificationCode"), V("coutrycode") + V("tel"))) return "-1*验证码错误";
                Add("user", "name", name, "password", Md5(V("password")), "nickname", V("nickname"), "sex", V("xingbie"), "coutrycode", V("coutrycode"),
                    "tel", V("tel"), "role", V("type"), "brand", BrandId, "expiration", DateTime.Now.ToString("yyyy-MM-dd"), "permissions", Permissions,
                    "invitecode", V("InviteCode"), "device", string.Empty);
                return "1*注册成功";
            case "modify":
            case "modifypassword":
                if (u == null) return "-1*用户不存在";
                if (V("newpassword") == string.Empty) return "-1*请填写新密码";
                if (a == "modify" && Md5(V("oldpassword")) != A(u, "password")) return "-1*原密码错误";
                if (a == "modifypassword" && !TakeSms(V("VerificationId"), V("VerificationCode"), A(u, "coutrycode") + A(u, "tel"))) return "-1*验证码错误";
                u.SetAttribute("password", Md5(V("newpassword")));
                Save();
                return "1*密码修改成功";
        }
        if (a == "filelist" || a == "scenelist" || a == "product")
        {
            string brand = V("brandid");
            if (!Regex.IsMatch(brand, "^\\w+$") || !Directory.Exists(Path.Combine(files, brand))) return a == "product" ? null : "<note></note>";
            if (a == "filelist") return "<note version=\"" + Stamp(brand) + "\">" + string.Concat(FileList(brand).Select(p => El("file", "path", p.Key, "md5", p.Value))) + "</note>";
            if (a == "scenelist") return "<note>" + string.Concat(Scenes().Where(e => A(e, "brand") == brand).Select(e => El("scene", "id", A(e, "id"), "number", A(e, "number"), "name", A(e, "name"), "src", A(e, "src")))) + "</note>";
            XmlElement p1 = Product(brand, V("id"));
            if (p1 == null) return null;
            if (V("type") == "peidengbao") return host + "/files/" + brand + "/uploadfile/" + A(p1, "file");
            return "<html><body>" + SecurityElement.Escape(A(p1, "ptitle") + " " + A(p1, "title") + " " + A(p1, "size")) + "</body></html>";
        }
        if (a == "sceneuse")
            return "<note>" + string.Concat(Scenes().Select(e => A(e, "id")).Distinct().Select(id => El("scene", "id", id, "usenum", Use("scene", id, false)))) + "</note>";
        if (a == "customerlist")
            return "<note>" + string.Concat(All("customer").Where(e => A(e, "user") == name).Select(e => El("customer", "name", A(e, "name"), "phone", A(e, "phone"), "address", A(e, "address")))) + "</note>";
        if (!new[] { "nlogin", "heartbeat", "addcustomer", "Add_Userfavorite", "addproductuse", "addsceneuse", "orderadd" }.Contains(a)) return "-1*未知操作";
        if (u == null) return a == "nlogin" ? "-1*账号不存在" : "-1*用户不存在";
        switch (a)
        {
            case "nlogin":
                if (V("password") != A(u, "password")) return "-1*密码错误";
                DateTime until;
                if (!DateTime.TryParse(A(u, "expiration"), out until) || DateTime.Now.Date >= until) return "-1*该账号已经过期，请更换账号";
                if (V("advid") == string.Empty) return "-1*缺少设备码";
                u.SetAttribute("device", Md5(V("advid")));
                Save();
                return string.Join("*", "1", A(u, "brand"), A(u, "nickname"), A(u, "tel"), A(u, "sex"), BrandName, A(u, "expiration"),
                    A(u, "permissions"), A(u, "role"), Stamp(A(u, "brand")), A(u, "device"));
            case "heartbeat":
                return V("advid") == A(u, "device") ? "1*ok" : "-1*该账号已在其他设备登录";
            case "addcustomer":
                if (V("customername") == string.Empty || V("customerphone") == string.Empty || V("customeraddress") == string.Empty) return "-1*请填写完整的客户信息";
                if (All("customer").Any(e => A(e, "user") == name && A(e, "name") == V("customername") && A(e, "phone") == V("customerphone"))) return "-1*该客户已存在";
                Add("customer", "user", name, "name", V("customername"), "phone", V("customerphone"), "address", V("customeraddress"));
                return "1*客户添加成功";
            case "Add_Userfavorite":
                if (Product(V("brandid"), V("proid")) == null) return "-1*产品不存在";
                if (All("favorite").Any(e => A(e, "user") == name && A(e, "brand") == V("brandid") && A(e, "product") == V("proid"))) return "-1*该产品已收藏";
                Add("favorite", "user", name, "brand", V("brandid"), "product", V("proid"));
                return "1*收藏成功";
            case "addproductuse":
                if (Product(V("brandid"), V("id")) == null) return "-1*产品不存在";
                Use("product", V("brandid") + "/" + V("id"), true);
                return "1*ok";
            case "addsceneuse":
                if (!Scenes().Any(e => A(e, "id") == V("id"))) return "-1*场景不存在";
                Use("scene", V("id"), true);
                return "1*ok";
            case "orderadd":
                if (!up.ContainsKey("post") || up["post"].Length == 0 || !up.ContainsKey("paving") || up["paving"].Length == 0) return "-1*缺少方案图片或清单";
                if (V("sname") == string.Empty || V("stel") == string.Empty || V("saddress") == string.Empty) return "-1*请填写收货信息";
                double total;
                if (!double.TryParse(V("total"), out total) || total < 0) return "-1*订单金额有误";
                string[] items = V("pro").Split(new[] { '$' }, StringSplitOptions.RemoveEmptyEntries);
                int qty;
                if (items.Length == 0 || items.Any(p => p.Split('*').Length < 3 || Product(A(u, "brand"), p.Split('*')[0]) == null || !int.TryParse(p.Split('*')[2], out qty) || qty < 1))
                    return "-1*订单产品有误";
                string number = DateTime.Now.ToString("yyyyMMdd") + (All("order").Count() + 1).ToString("D4");
                string dir = Path.Combine(data, "orders", number);
                Directory.CreateDirectory(dir);
                File.WriteAllBytes(Path.Combine(dir, "SceneImage.jpg"), up["post"]);
                File.WriteAllBytes(Path.Combine(dir, "ProgramList.xml"), up["paving"]);
                Add("order", "number", number, "user", name, "time", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "pro", V("pro"), "shipping", V("shipping"),
                    "other", V("other"), "remaks", V("remaks"), "sname", V("sname"), "saddress", V("saddress"), "stel", V("stel"), "total", V("total"));
                Log("ORDER " + number + " " + name);
                return "1*" + number;
        }
        return null;
    }

    IEnumerable<XmlElement> All(string tag)
    {
        return state.DocumentElement.ChildNodes.OfType<XmlElement>().Where(e => e.Name == tag);
    }

    XmlElement Add(string tag, params string[] kv)
    {
        XmlElement e = state.CreateElement(tag);
        for (int i = 0; i < kv.Length; i += 2) e.SetAttribute(kv[i], kv[i + 1]);
        state.DocumentElement.AppendChild(e);
        Save();
        return e;
    }

    void Save()
    {
        state.Save(Path.Combine(data, "data.xml"));
    }

    bool TakeSms(string id, string code, string phone)
    {
        XmlElement e = All("sms").FirstOrDefault(s => s.GetAttribute("id") == id && s.GetAttribute("code") == code && s.GetAttribute("phone") == phone);
        if (e == null || id == string.Empty) return false;
        state.DocumentElement.RemoveChild(e);
        Save();
        return true;
    }

    string Use(string kind, string id, bool add)
    {
        XmlElement e = All("use").FirstOrDefault(x => x.GetAttribute("kind") == kind && x.GetAttribute("id") == id);
        if (!add) return e == null ? "0" : e.GetAttribute("num");
        if (e == null) e = Add("use", "kind", kind, "id", id, "num", "0");
        e.SetAttribute("num", (int.Parse(e.GetAttribute("num")) + 1).ToString());
        Save();
        return null;
    }

    XmlElement Product(string brand, string id)
    {
        string path = Path.Combine(files, brand, "xml", "products_content.xml");
        if (!Regex.IsMatch(brand, "^\\w+$") || !File.Exists(path)) return null;
        var doc = new XmlDocument();
        doc.Load(path);
        return doc.DocumentElement.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.GetAttribute("cid") == id);
    }

    // The scenes of every brand: scene/<brandid>.xml lists them, as scenelist returns them.
    IEnumerable<XmlElement> Scenes()
    {
        foreach (string path in Directory.GetFiles(Path.Combine(files, "scene"), "*.xml"))
        {
            var doc = new XmlDocument();
            doc.Load(path);
            foreach (XmlElement e in doc.DocumentElement.ChildNodes.OfType<XmlElement>())
            {
                e.SetAttribute("brand", Path.GetFileNameWithoutExtension(path));
                yield return e;
            }
        }
    }

    List<KeyValuePair<string, string>> FileList(string brand)
    {
        string root = Path.Combine(files, brand);
        return Directory.GetFiles(root, "*", SearchOption.AllDirectories).Select(p => p.Substring(root.Length + 1).Replace('\\', '/')).OrderBy(p => p, StringComparer.Ordinal)
            .Select(p => new KeyValuePair<string, string>(p, Hex(File.ReadAllBytes(Path.Combine(root, p))))).ToList();
    }

    string Stamp(string brand)
    {
        return Hex(Utf8.GetBytes(string.Concat(FileList(brand).Select(p => p.Key + ":" + p.Value + "\n"))));
    }

    // As GlobeClass.MD5Encrypt: ASCII bytes, lowercase hex.
    static string Md5(string s)
    {
        return Hex(Encoding.ASCII.GetBytes(s));
    }

    static string Hex(byte[] b)
    {
        using (var md5 = MD5.Create()) return BitConverter.ToString(md5.ComputeHash(b)).Replace("-", string.Empty).ToLower();
    }

    static string Code(int n)
    {
        lock (Rnd) return string.Concat(Enumerable.Range(0, n).Select(i => Rnd.Next(10)));
    }

    static string El(string tag, params string[] kv)
    {
        var sb = new StringBuilder("<" + tag);
        for (int i = 0; i < kv.Length; i += 2) sb.Append(" " + kv[i] + "=\"" + SecurityElement.Escape(kv[i + 1]) + "\"");
        return sb.Append("/>").ToString();
    }

    void Log(string line)
    {
        lock (listener)
        {
            Console.WriteLine(line);
            File.AppendAllText(Path.Combine(data, "server.log"), line + "\n", Utf8);
        }
    }
}
