// Part of the stand-in for the Unity engine: WWW and WWWForm (real HTTP and file:// reads on a background thread).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly List<(string name, byte[] data, string file, string mime)> files = new List<(string, byte[], string, string)>();
        readonly string boundary = "----StandIn" + Guid.NewGuid().ToString("N");

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, null, null);
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) => AddBinaryData(fieldName, contents, fileName, null);
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) =>
            files.Add((fieldName, contents ?? new byte[0], fileName ?? "file.dat", mimeType ?? "application/octet-stream"));

        // urlencoded when there are only fields, multipart/form-data with binary data (as Unity sends them).
        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            { "Content-Type", files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=\"" + boundary + "\"" }
        };

        public byte[] data
        {
            get
            {
                if (files.Count == 0)
                {
                    var sb = new StringBuilder();
                    foreach (var f in fields) sb.Append(sb.Length == 0 ? "" : "&").Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
                    return Encoding.UTF8.GetBytes(sb.ToString());
                }
                var ms = new MemoryStream();
                void W(string s) { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                foreach (var f in fields)
                    W("--" + boundary + "\r\nContent-Type: text/plain; charset=\"utf-8\"\r\nContent-disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n" + f.Value + "\r\n");
                foreach (var f in files)
                {
                    W("--" + boundary + "\r\nContent-Type: " + f.mime + "\r\nContent-disposition: form-data; name=\"" + f.name + "\"; filename=\"" + f.file + "\"\r\n\r\n");
                    ms.Write(f.data, 0, f.data.Length);
                    W("\r\n");
                }
                W("--" + boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }

    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        volatile bool done;
        byte[] body = new byte[0];
        string err;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            var t = new Thread(() => Fetch(postData, headers)) { IsBackground = true };
            t.Start();
        }

        public string url { get; }
        public bool isDone => done;
        public override bool keepWaiting => !done;
        public string error => done ? err : null;
        public byte[] bytes => done ? body : new byte[0];
        public string text => done ? Encoding.UTF8.GetString(body) : "";
        public Texture2D texture
        {
            get
            {
                if (!done) return null;
                var t = new Texture2D(2, 2);
                t.LoadImage(body);
                return t;
            }
        }
        /// <summary>
        /// Dispose does nothing here, and the background fetch still runs to the end; Unity aborts
        /// the request and frees its data.
        /// </summary>
        public void Dispose() { }

        void Fetch(byte[] post, Dictionary<string, string> headers)
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    var path = Uri.UnescapeDataString(url.Substring(7));
                    if (File.Exists(path)) body = File.ReadAllBytes(path);
                    else err = "Couldn't open file " + path;
                    return;
                }
                var req = (HttpWebRequest)WebRequest.Create(url);
                req.Timeout = req.ReadWriteTimeout = 30000;
                req.Method = post == null ? "GET" : "POST";
                if (headers != null)
                    foreach (var h in headers)
                        if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) req.ContentType = h.Value;
                        else req.Headers[h.Key] = h.Value;
                if (post != null)
                {
                    if (req.ContentType == null) req.ContentType = "application/x-www-form-urlencoded";
                    req.ContentLength = post.Length;
                    using (var s = req.GetRequestStream()) s.Write(post, 0, post.Length);
                }
                HttpWebResponse resp;
                try { resp = (HttpWebResponse)req.GetResponse(); }
                catch (WebException ex) when (ex.Response is HttpWebResponse r) { resp = r; }
                using (resp)
                {
                    var ms = new MemoryStream();
                    using (var s = resp.GetResponseStream()) s.CopyTo(ms);
                    body = ms.ToArray();
                    if ((int)resp.StatusCode >= 400) err = (int)resp.StatusCode + " " + resp.StatusDescription;
                }
            }
            catch (Exception ex) { err = ex is WebException w ? "Cannot connect to destination host (" + w.Status + ")" : ex.Message; body = new byte[0]; }
            finally { done = true; }
        }
    }
}
