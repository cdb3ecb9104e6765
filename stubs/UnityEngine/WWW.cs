// Stands in for the Unity engine: WWW over file:// and http:// for real, loopback only, hosts rewritten by UNITY_HOST_MAP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    // The download runs on a worker thread; a coroutine that yields the WWW resumes once it is done. Reading
    // bytes/text/error/texture/assetBundle before then waits for the download, so plain code works as well.
    public class WWW : IDisposable
    {
        readonly string url_;
        readonly ManualResetEvent doneEvent_ = new ManualResetEvent(false);
        volatile bool done_;
        byte[] bytes_ = new byte[0];
        string error_;
        long received_;
        long length_ = -1;
        Texture2D texture_;
        AssetBundle bundle_;

        public WWW(string url)
        {
            url_ = url ?? "";
            ThreadPool.QueueUserWorkItem(_ => Fetch());
        }

        public bool isDone
        {
            get { return done_; }
        }

        public float progress
        {
            get
            {
                if (done_)
                {
                    return 1f;
                }
                long len = Interlocked.Read(ref length_);
                return len > 0 ? Math.Min(0.99f, (float)Interlocked.Read(ref received_) / len) : 0f;
            }
        }

        public string error
        {
            get
            {
                Wait();
                return error_;
            }
        }

        public byte[] bytes
        {
            get
            {
                Wait();
                return bytes_;
            }
        }

        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        // A texture of the image's size (PNG and JPEG headers are read); no pixels are kept.
        public Texture2D texture
        {
            get
            {
                if (texture_ == null)
                {
                    texture_ = Texture2D.FromImageBytes(bytes, Path.GetFileNameWithoutExtension(LocalName()));
                }
                return texture_;
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                Wait();
                if (bundle_ == null && string.IsNullOrEmpty(error_))
                {
                    bundle_ = AssetBundle.ForFile(LocalName(), bytes_);
                }
                return bundle_;
            }
        }

        public void Dispose()
        {
        }

        void Wait()
        {
            if (!done_)
            {
                doneEvent_.WaitOne();
            }
        }

        string LocalName()
        {
            string u = url_;
            int q = u.IndexOfAny(new[] { '?', '#' });
            if (q >= 0)
            {
                u = u.Substring(0, q);
            }
            int slash = u.LastIndexOf('/');
            return slash >= 0 ? u.Substring(slash + 1) : u;
        }

        void Fetch()
        {
            try
            {
                if (url_.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    FetchFile();
                }
                else if (url_.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
                    || url_.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    FetchHttp();
                }
                else
                {
                    error_ = "<url> malformed";
                }
            }
            catch (Exception e)
            {
                error_ = e.Message;
            }
            finally
            {
                done_ = true;
                doneEvent_.Set();
            }
        }

        void FetchFile()
        {
            string path = Uri.UnescapeDataString(url_.Substring("file://".Length));
            bool drive = path.TrimStart('/').Length > 1 && path.TrimStart('/')[1] == ':';
            path = drive ? path.TrimStart('/') : "/" + path.TrimStart('/');
            if (!File.Exists(path))
            {
                error_ = "Couldn't open file " + path;
                return;
            }
            bytes_ = File.ReadAllBytes(path);
        }

        void FetchHttp()
        {
            Uri original = new Uri(url_);
            Uri target = HostMap.Rewrite(original);
            if (!HostMap.IsLoopback(target.Host))
            {
                error_ = "Couldn't resolve host '" + original.Host + "': the stand-in only reaches loopback (map it in UNITY_HOST_MAP)";
                return;
            }
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(target);
            request.Proxy = null;
            request.Timeout = 60000;
            request.ReadWriteTimeout = 60000;
            request.Host = original.IsDefaultPort ? original.Host : original.Host + ":" + original.Port;
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e)
            {
                response = e.Response as HttpWebResponse;
                if (response == null)
                {
                    error_ = e.Message;
                    return;
                }
            }
            using (response)
            {
                Interlocked.Exchange(ref length_, response.ContentLength);
                using (Stream s = response.GetResponseStream())
                using (MemoryStream ms = new MemoryStream())
                {
                    byte[] buffer = new byte[65536];
                    int n;
                    while ((n = s.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        ms.Write(buffer, 0, n);
                        Interlocked.Add(ref received_, n);
                    }
                    bytes_ = ms.ToArray();
                }
                int code = (int)response.StatusCode;
                if (code < 200 || code >= 300)
                {
                    error_ = code + " " + response.StatusDescription;
                }
            }
        }
    }

    // UNITY_HOST_MAP: "name=ip[:port];name2=ip2[:port]"; the hard-coded hosts of the game's URLs reach this machine.
    internal static class HostMap
    {
        static Dictionary<string, string> Map()
        {
            Dictionary<string, string> map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string entry in Settings.Get("UNITY_HOST_MAP", "").Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = entry.IndexOf('=');
                if (eq > 0)
                {
                    map[entry.Substring(0, eq).Trim()] = entry.Substring(eq + 1).Trim();
                }
            }
            return map;
        }

        internal static Uri Rewrite(Uri uri)
        {
            string to;
            if (!Map().TryGetValue(uri.Host, out to))
            {
                return uri;
            }
            UriBuilder b = new UriBuilder(uri);
            int colon = to.LastIndexOf(':');
            if (colon > 0 && !to.EndsWith("]"))
            {
                b.Host = to.Substring(0, colon);
                b.Port = int.Parse(to.Substring(colon + 1));
            }
            else
            {
                b.Host = to;
            }
            return b.Uri;
        }

        // Only literal loopback addresses (or "localhost") count: no name is ever looked up.
        internal static bool IsLoopback(string host)
        {
            if (string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            IPAddress ip;
            return IPAddress.TryParse(host.Trim('[', ']'), out ip) && IPAddress.IsLoopback(ip);
        }
    }
}
