// Stands in for the app's PHP back end and its file host on 127.0.0.1: <Url>php/<name>.php runs
// a script (see Scripts.cs) and <Url>files/<path> serves the bytes of data/files/<path>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class BackEnd : IDisposable
{
    readonly HttpListener listener;
    readonly Scripts scripts;
    readonly string filesRoot;

    public string Url { get; private set; }

    BackEnd(HttpListener listener, string url, string dataFolder)
    {
        this.listener = listener;
        Url = url;
        scripts = new Scripts(dataFolder);
        filesRoot = Path.GetFullPath(Path.Combine(dataFolder, "files")) + Path.DirectorySeparatorChar;
    }

    /// <summary>Starts serving on 127.0.0.1:port; port 0 picks a free port.</summary>
    public static BackEnd Start(int port)
    {
        string dataFolder = Path.Combine(AppContext.BaseDirectory, "data");
        for (int attempt = 1; ; attempt++)
        {
            int chosen = port != 0 ? port : FreePort();
            string url = "http://127.0.0.1:" + chosen + "/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url);
            try
            {
                listener.Start();
            }
            catch (HttpListenerException) when (port == 0 && attempt < 5)
            {
                // Someone else took the free port between the check and the start: try another.
                listener.Close();
                continue;
            }
            BackEnd server;
            try
            {
                server = new BackEnd(listener, url, dataFolder);
            }
            catch
            {
                listener.Close();
                throw;
            }
            new Thread(server.AcceptLoop) { IsBackground = true, Name = "BackEnd accept" }.Start();
            return server;
        }
    }

    public void Stop()
    {
        lock (listener)
        {
            if (listener.IsListening)
                listener.Stop();
            listener.Close();
        }
    }

    public void Dispose()
    {
        Stop();
    }

    static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    void AcceptLoop()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (Exception)
            {
                return; // Stopped.
            }
            // One thread per request, so answers keep coming whatever the caller's threads do.
            new Thread(() => Handle(context)) { IsBackground = true }.Start();
        }
    }

    void Handle(HttpListenerContext context)
    {
        HttpListenerResponse response = context.Response;
        try
        {
            string path = context.Request.Url.AbsolutePath;
            if (path.StartsWith("/php/", StringComparison.Ordinal))
            {
                string answer = scripts.Run(Uri.UnescapeDataString(path.Substring(5)), ReadFields(context.Request));
                response.Headers.Add("CONTENTTYPE", "data");
                Send(response, 200, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(answer));
            }
            else if (path.StartsWith("/files/", StringComparison.Ordinal) && TryFindFile(Uri.UnescapeDataString(path.Substring(7)), out string file))
            {
                Send(response, 200, "application/octet-stream", File.ReadAllBytes(file));
            }
            else
            {
                response.StatusDescription = "Not Found";
                Send(response, 404, "text/plain", Encoding.UTF8.GetBytes("Not Found"));
            }
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("BackEnd: " + e.Message);
        }
        finally
        {
            try { response.Close(); } catch (Exception) { }
        }
    }

    static void Send(HttpListenerResponse response, int status, string contentType, byte[] body)
    {
        response.StatusCode = status;
        response.ContentType = contentType;
        response.ContentLength64 = body.Length;
        response.OutputStream.Write(body, 0, body.Length);
    }

    bool TryFindFile(string relative, out string file)
    {
        file = Path.GetFullPath(Path.Combine(filesRoot, relative));
        return file.StartsWith(filesRoot, StringComparison.Ordinal) && File.Exists(file);
    }

    /// <summary>Query string fields, then url-encoded form fields from the body.</summary>
    static Dictionary<string, string> ReadFields(HttpListenerRequest request)
    {
        Dictionary<string, string> fields = new Dictionary<string, string>();
        AddFields(fields, request.Url.Query.TrimStart('?'));
        if (request.HasEntityBody)
        {
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                AddFields(fields, reader.ReadToEnd());
        }
        return fields;
    }

    static void AddFields(Dictionary<string, string> fields, string encoded)
    {
        foreach (string pair in encoded.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int equals = pair.IndexOf('=');
            string key = WebUtility.UrlDecode(equals < 0 ? pair : pair.Substring(0, equals));
            fields[key] = equals < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(equals + 1));
        }
    }
}
