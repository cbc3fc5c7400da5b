// Stand-in for UnityEngine.WWW: reads file: URLs and plain file paths at once; anything else fails ("no network").
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        readonly byte[] data;

        public WWW(string url)
        {
            string path = null;
            Uri uri;
            if (url != null && url.StartsWith("file:", StringComparison.OrdinalIgnoreCase) && Uri.TryCreate(url, UriKind.Absolute, out uri))
                path = uri.LocalPath;
            else if (url != null && !url.Contains("://"))
                path = url;

            // Unity's WWW downloads http addresses in the background; this stub fetches nothing
            // and is done within the constructor.
            if (path == null) error = "no network: " + url;
            else if (!File.Exists(path)) error = "file not found: " + path;
            else data = File.ReadAllBytes(path);
            isDone = true;
        }

        public bool isDone { get; private set; }
        public string error { get; private set; }
        public byte[] bytes { get { return data == null ? new byte[0] : (byte[])data.Clone(); } }
        public string text { get { return data == null ? "" : new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF'); } }

        public void Dispose() { }
    }
}
