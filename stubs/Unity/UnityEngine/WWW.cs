// Stand-in for UnityEngine.WWW and UnityEngine.WWWForm (Unity engine): real HTTP with HttpClient, forms encoded as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(60) };
        internal static int s_InFlight;

        readonly string m_Url;
        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        volatile bool m_Done;
        byte[] m_Bytes = new byte[0];
        string m_Error;
        Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();
        AssetBundle m_AssetBundle;

        public WWW(string url) : this(url, (byte[])null, (IDictionary)null) { }
        public WWW(string url, WWWForm form) : this(url, form == null ? null : form.data, form == null ? null : form.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, (IDictionary)null) { }
        public WWW(string url, byte[] postData, Hashtable headers) : this(url, postData, (IDictionary)headers) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, (IDictionary)headers) { }

        WWW(string url, byte[] postData, IDictionary headers)
        {
            m_Url = url;
            HttpRequestMessage req;
            try
            {
                req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                // Here the game's servers are the stand-in on this machine: any other host (Facebook's graph...) fails
                // as without a connection, and nothing leaves the machine.
                if (!req.RequestUri.IsLoopback) throw new HttpRequestException("Cannot resolve destination host");
                if (postData != null) req.Content = new ByteArrayContent(postData);
                if (headers != null)
                    foreach (DictionaryEntry h in headers)
                    {
                        string k = Convert.ToString(h.Key), v = Convert.ToString(h.Value);
                        if (req.Content != null && k.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                        {
                            req.Content.Headers.Remove(k);
                            req.Content.Headers.TryAddWithoutValidation(k, v);
                        }
                        else req.Headers.TryAddWithoutValidation(k, v);
                    }
                if (req.Content != null && req.Content.Headers.ContentType == null)
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
            }
            catch (Exception e)
            {
                m_Error = e.Message;
                m_Done = true;
                return;
            }
            Interlocked.Increment(ref s_InFlight);
            Task.Run(() => Send(req));
        }

        async Task Send(HttpRequestMessage req)
        {
            try
            {
                using (HttpResponseMessage resp = await s_Client.SendAsync(req, m_Cancel.Token).ConfigureAwait(false))
                {
                    byte[] body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    Dictionary<string, string> hs = new Dictionary<string, string>();
                    hs["STATUS"] = "HTTP/" + resp.Version + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Headers) hs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Content.Headers) hs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    m_Bytes = body;
                    m_ResponseHeaders = hs;
                    int code = (int)resp.StatusCode;
                    if (code < 200 || code > 299) m_Error = code + " " + resp.ReasonPhrase;
                }
            }
            catch (OperationCanceledException) when (m_Cancel.IsCancellationRequested) { m_Error = "Aborted"; }
            catch (TaskCanceledException) { m_Error = "Request timeout"; }
            catch (Exception e) { m_Error = e.InnerException != null ? e.InnerException.Message : e.Message; }
            finally
            {
                m_Done = true;
                Interlocked.Decrement(ref s_InFlight);
            }
        }

        public override bool keepWaiting { get { return !m_Done; } }
        public bool isDone { get { return m_Done; } }
        /// <summary>
        /// This stub jumps from 0 to 1 on completion, unlike Unity, which reports partial progress
        /// while the download runs.
        /// </summary>
        public float progress { get { return m_Done ? 1f : 0f; } }
        public float uploadProgress { get { return m_Done ? 1f : 0f; } }
        public int bytesDownloaded { get { return m_Done ? m_Bytes.Length : 0; } }
        public string url { get { return m_Url; } }
        public string error { get { return m_Done ? m_Error : null; } }
        public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
        public string text { get { return m_Done ? Encoding.UTF8.GetString(m_Bytes) : ""; } }
        public Dictionary<string, string> responseHeaders { get { return m_Done ? m_ResponseHeaders : new Dictionary<string, string>(); } }
        public ThreadPriority threadPriority { get; set; }
        // Images are not decoded: a blank texture.
        public Texture2D texture { get { return new Texture2D(1, 1); } }
        public Texture2D textureNonReadable { get { return texture; } }
        public void LoadImageIntoTexture(Texture2D tex) { if (tex != null && bytes != null) tex.LoadImage(bytes); }
        /// <summary>
        /// This stub returns an empty AssetBundle that is not built from the downloaded bytes,
        /// unlike Unity, which loads the bundle from the response.
        /// </summary>
        public AssetBundle assetBundle { get { return m_AssetBundle ?? (m_AssetBundle = new AssetBundle()); } }

        public void Dispose()
        {
            if (!m_Done) m_Cancel.Cancel();
        }

        public static string EscapeURL(string s) { return s == null ? null : WebUtility.UrlEncode(s); }
        /// <summary>
        /// The Encoding argument is ignored in this stub, unlike Unity, which escapes the string
        /// using that encoding.
        /// </summary>
        public static string EscapeURL(string s, Encoding e) { return EscapeURL(s); }
        public static string UnEscapeURL(string s) { return s == null ? null : WebUtility.UrlDecode(s); }
        public static string UnEscapeURL(string s, Encoding e) { return UnEscapeURL(s); }
        /// <summary>
        /// No cache is used in this stub: version and crc are ignored, and every call starts a new
        /// download, unlike Unity, which reuses a cached copy of that version.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url); }
    }

    public class WWWForm
    {
        readonly List<string> m_Names = new List<string>();
        readonly List<byte[]> m_Values = new List<byte[]>();
        readonly List<string> m_FileNames = new List<string>();
        readonly List<string> m_Types = new List<string>();
        readonly string m_Boundary = "----BALFBoundary" + Guid.NewGuid().ToString("N");
        bool m_Multipart;

        public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }
        public void AddField(string fieldName, string value, Encoding e)
        {
            m_Names.Add(fieldName);
            m_Values.Add(e.GetBytes(value ?? ""));
            m_FileNames.Add(null);
            m_Types.Add("text/plain; charset=\"" + e.WebName + "\"");
        }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_Multipart = true;
            m_Names.Add(fieldName);
            m_Values.Add(contents ?? new byte[0]);
            m_FileNames.Add(fileName ?? fieldName + ".dat");
            m_Types.Add(mimeType ?? "application/octet-stream");
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> h = new Dictionary<string, string>();
                h["Content-Type"] = m_Multipart ? "multipart/form-data; boundary=" + m_Boundary : "application/x-www-form-urlencoded";
                return h;
            }
        }

        public byte[] data
        {
            get
            {
                if (!m_Multipart)
                {
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < m_Names.Count; i++)
                    {
                        if (i > 0) sb.Append('&');
                        sb.Append(Uri.EscapeDataString(m_Names[i])).Append('=').Append(Uri.EscapeDataString(Encoding.UTF8.GetString(m_Values[i])));
                    }
                    return Encoding.UTF8.GetBytes(sb.ToString());
                }
                MemoryStream ms = new MemoryStream();
                for (int i = 0; i < m_Names.Count; i++)
                {
                    StringBuilder part = new StringBuilder();
                    part.Append("--").Append(m_Boundary).Append("\r\n");
                    if (m_FileNames[i] == null)
                        part.Append("Content-Type: ").Append(m_Types[i]).Append("\r\n")
                            .Append("Content-disposition: form-data; name=\"").Append(m_Names[i]).Append("\"\r\n\r\n");
                    else
                        part.Append("Content-disposition: form-data; name=\"").Append(m_Names[i]).Append("\"; filename=\"").Append(m_FileNames[i]).Append("\"\r\n")
                            .Append("Content-Type: ").Append(m_Types[i]).Append("\r\n\r\n");
                    byte[] head = Encoding.UTF8.GetBytes(part.ToString());
                    ms.Write(head, 0, head.Length);
                    ms.Write(m_Values[i], 0, m_Values[i].Length);
                    ms.Write(new byte[] { 13, 10 }, 0, 2);
                }
                byte[] end = Encoding.UTF8.GetBytes("--" + m_Boundary + "--\r\n");
                ms.Write(end, 0, end.Length);
                return ms.ToArray();
            }
        }
    }
}
