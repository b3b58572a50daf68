// Stand-in for UnityEngine's WWW, WWWForm, UnityWebRequest and AssetBundle. Requests are real
// HTTP (or file:// reads), answered on a later frame: the player waits for the answer at the next
// frame, then hands the bytes on at a fixed rate of simulated time, so a run is repeatable.
// The stand-in bundle format is a zip of WAV files; as in Unity, a bundle whose files are already
// loaded from another bundle can't be loaded until that one is unloaded.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal sealed class WebFetch
    {
        const double BytesPerSecond = 1 << 20;
        /// <summary>
        /// Requests fail with "Request timeout" after 30 seconds; Unity's WWW and UnityWebRequest
        /// set no timeout by default.
        /// </summary>
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseCookies = false }) { Timeout = TimeSpan.FromSeconds(30) };

        readonly Task<(byte[] body, Dictionary<string, string> headers, string error)> task;
        double delivered;

        internal bool isDone;
        internal byte[] body = new byte[0];
        internal Dictionary<string, string> headers = new Dictionary<string, string>();
        internal string error;

        internal WebFetch(string url, List<KeyValuePair<string, string>> form)
        {
            task = Task.Run(() => Fetch(url, form));
            Engine.Fetches.Add(this);
        }

        static async Task<(byte[], Dictionary<string, string>, string)> Fetch(string url, List<KeyValuePair<string, string>> form)
        {
            var headers = new Dictionary<string, string>();
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile) return File.Exists(uri.LocalPath) ? (File.ReadAllBytes(uri.LocalPath), headers, null) : (new byte[0], headers, "404 Not Found");
                var request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, uri);
                if (form != null) request.Content = new FormUrlEncodedContent(form);
                using (HttpResponseMessage response = await client.SendAsync(request))
                {
                    byte[] bytes = await response.Content.ReadAsByteArrayAsync();
                    foreach (var header in response.Headers) headers[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
                    foreach (var header in response.Content.Headers) headers[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
                    string error = response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase;
                    return (bytes, headers, error);
                }
            }
            catch (HttpRequestException e) when (e.HttpRequestError == HttpRequestError.NameResolutionError)
            {
                return (new byte[0], headers, "Cannot resolve destination host");
            }
            catch (HttpRequestException e) when (e.HttpRequestError == HttpRequestError.ConnectionError)
            {
                return (new byte[0], headers, "Cannot connect to destination host");
            }
            catch (TaskCanceledException)
            {
                return (new byte[0], headers, "Request timeout");
            }
            catch (Exception e)
            {
                return (new byte[0], headers, e.Message);
            }
        }

        internal float progress
        {
            get
            {
                if (isDone) return 1;
                if (!task.IsCompleted || task.Result.body.Length == 0) return 0;
                return (float)Math.Min(delivered / task.Result.body.Length, 0.99);
            }
        }

        internal void Advance(float deltaTime)
        {
            (byte[] result, Dictionary<string, string> resultHeaders, string resultError) = task.Result;
            delivered += BytesPerSecond * deltaTime;
            if (resultError == null && delivered < result.Length) return;
            body = result;
            headers = resultHeaders;
            error = resultError;
            isDone = true;
        }

        // Ends the transfer: the player advances it no further.
        internal void Dispose() { Engine.Fetches.Remove(this); }
    }

    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
    }

    // A GET, or a form POST when the form has fields.
    public sealed class WWW
    {
        readonly WebFetch fetch;

        public WWW(string url) { fetch = new WebFetch(url, null); }

        public WWW(string url, WWWForm form) { fetch = new WebFetch(url, form.fields); }

        public bool isDone { get { return fetch.isDone; } }
        public float progress { get { return fetch.progress; } }
        public string error { get { return fetch.error; } }
        public byte[] bytes { get { return fetch.body; } }
        public string text { get { return Encoding.UTF8.GetString(fetch.body); } }
        public Dictionary<string, string> responseHeaders { get { return fetch.headers; } }

        public void Dispose() { fetch.Dispose(); }

        // Images are not decoded: nothing draws them.
        public Texture2D texture { get { return new Texture2D(); } }
    }

    public sealed class AssetBundle : Object
    {
        internal static readonly List<AssetBundle> Loaded = new List<AssetBundle>();

        byte[] data;
        List<string> entries;

        internal static AssetBundle FromBytes(byte[] bytes)
        {
            try
            {
                using (var zip = new ZipArchive(new MemoryStream(bytes)))
                {
                    var bundle = new AssetBundle { data = bytes, entries = new List<string>() };
                    foreach (ZipArchiveEntry entry in zip.Entries) if (!entry.FullName.EndsWith("/")) bundle.entries.Add(entry.FullName);
                    if (Loaded.Exists(b => b.entries.SequenceEqual(bundle.entries)))
                    {
                        Debug.LogError("The AssetBundle can't be loaded: another AssetBundle with the same files is already loaded.");
                        return null;
                    }
                    Loaded.Add(bundle);
                    return bundle;
                }
            }
            catch (InvalidDataException)
            {
                return null;
            }
        }

        public string[] GetAllAssetNames() { return entries.ConvertAll(e => e.ToLowerInvariant()).ToArray(); }

        // Found by path or by file name, ignoring case; a clip's length comes from its WAV header.
        public T LoadAsset<T>(string name) where T : Object
        {
            string path = entries.Find(e => e.Equals(name, StringComparison.OrdinalIgnoreCase) || Path.GetFileNameWithoutExtension(e).Equals(name, StringComparison.OrdinalIgnoreCase));
            // Only WAV audio clips can be made, so any asset type that an AudioClip can't be
            // returned as gives null; a Unity bundle loads assets of every type.
            if (path == null || !typeof(T).IsAssignableFrom(typeof(AudioClip))) return null;
            using (var zip = new ZipArchive(new MemoryStream(data)))
            using (Stream stream = zip.GetEntry(path).Open())
            {
                float? length = WavLength(stream);
                return length.HasValue ? new AudioClip { name = Path.GetFileNameWithoutExtension(path), length = length.Value } as T : null;
            }
        }

        // Frees the bundle's files for another load. The project unloads with false, so the clips
        // taken from it stay as they are.
        public void Unload(bool unloadAllLoadedObjects) { Loaded.Remove(this); }

        static float? WavLength(Stream stream)
        {
            var reader = new BinaryReader(stream);
            if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "RIFF") return null;
            reader.ReadBytes(8);
            int byteRate = 0;
            while (true)
            {
                byte[] id = reader.ReadBytes(4);
                if (id.Length < 4) return null;
                int size = reader.ReadInt32();
                string chunk = Encoding.ASCII.GetString(id);
                if (chunk == "data") return byteRate > 0 ? (float)size / byteRate : (float?)null;
                byte[] content = reader.ReadBytes(size + (size & 1));
                if (chunk == "fmt " && content.Length >= 12) byteRate = BitConverter.ToInt32(content, 8);
            }
        }
    }
}

namespace UnityEngine.Networking
{
    public sealed class UnityWebRequest
    {
        readonly string url;
        internal WebFetch fetch;

        UnityWebRequest(string url) { this.url = url; }

        public static UnityWebRequest GetAssetBundle(string uri) { return new UnityWebRequest(uri); }

        /// <summary>
        /// Returns nothing here; in Unity SendWebRequest returns an asynchronous operation that a
        /// coroutine can yield on.
        /// </summary>
        public void SendWebRequest() { fetch = new WebFetch(url, null); }

        public bool isDone { get { return fetch != null && fetch.isDone; } }
        public float downloadProgress { get { return fetch == null ? -1 : fetch.progress; } }

        public void Dispose() { fetch.Dispose(); }
    }

    public sealed class DownloadHandlerAssetBundle
    {
        // Null when the download failed or its bytes are no bundle.
        public static AssetBundle GetContent(UnityWebRequest www)
        {
            return www.isDone && www.fetch.error == null ? AssetBundle.FromBytes(www.fetch.body) : null;
        }
    }
}
