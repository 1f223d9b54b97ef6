/*
 * Serves a temporary folder over HTTP on the loopback address so tests can run downloads against
 * it. The constructor creates the folder, finds a free port, starts the listener and runs Serve on
 * a background task. Put writes files into the folder, and Serve reads them again on every
 * request, so a file changed between requests is served in its new form. Dispose closes the
 * listener, which ends the loop, and then deletes the folder.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

/// <summary>A song server on this machine for the tests: serves a folder over http on 127.0.0.1,
/// with Content-Length and the files' Last-Modified.</summary>
public sealed class SongServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    public readonly string folder = Path.Combine(Path.GetTempPath(), "tilehop-server-" + Guid.NewGuid().ToString("N"));
    public readonly string url;

    public SongServer()
    {
        Directory.CreateDirectory(folder);
        // Port 0 makes the system pick a free port; the probe is stopped again so HttpListener can
        // take that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        url = "http://127.0.0.1:" + port + "/";
        listener.Prefixes.Add(url);
        listener.Start();
        Task.Run(Serve);
    }

    public void Put(string name, byte[] bytes) => File.WriteAllBytes(Path.Combine(folder, name), bytes);
    public void Put(string name, string text) => File.WriteAllText(Path.Combine(folder, name), text);

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            // Once the listener is closed, GetContextAsync throws, and returning here ends the
            // loop.
            try { context = await listener.GetContextAsync(); } catch (Exception) { return; }
            var file = Path.Combine(folder, context.Request.Url.AbsolutePath.TrimStart('/'));
            // Disposing the response sends it, including the bare 404 left by continue.
            using var response = context.Response;
            if (!File.Exists(file)) { response.StatusCode = 404; continue; }
            var bytes = File.ReadAllBytes(file);
            response.Headers["Last-Modified"] = File.GetLastWriteTimeUtc(file).ToString("R");
            response.ContentLength64 = bytes.Length;
            // A HEAD request gets the same headers and length but no body.
            if (context.Request.HttpMethod != "HEAD") await response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
        }
    }

    public void Dispose()
    {
        listener.Close();
        try { Directory.Delete(folder, true); } catch (IOException) { }
    }
}
