// Stand-in for the game's HTTP servers (server time on billing.*.example, asset bundles on cdn.studio.example).
// A small local HTTP server on 127.0.0.1:
//   GET .../GetServerTimer   -> {"Item":[{"servertime":"yyyy-MM-dd HH:mm:ss"}]} (current local time)
//   GET ....assetBundle      -> a blank placeholder body
//   anything else            -> 404
// GameServer.Start() returns the base URL ("http://127.0.0.1:PORT"); point GAME_SERVER at it.
// GameServer.Stop() shuts it down.
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public static class GameServer
{
    static HttpListener listener;
    static string baseUrl;

    // Base URL of the running server, or null when it is stopped.
    public static string BaseUrl
    {
        get { return baseUrl; }
    }

    public static string Start()
    {
        if (listener != null)
            return baseUrl;

        // Ask the system for a free port, then listen on it.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        baseUrl = "http://127.0.0.1:" + port;
        listener = new HttpListener();
        listener.Prefixes.Add(baseUrl + "/");
        listener.Start();

        HttpListener current = listener;
        Thread thread = new Thread(() => Serve(current));
        thread.IsBackground = true;
        thread.Start();
        return baseUrl;
    }

    public static void Stop()
    {
        if (listener == null)
            return;
        listener.Close();
        listener = null;
        baseUrl = null;
    }

    static void Serve(HttpListener server)
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = server.GetContext();
            }
            catch (Exception)
            {
                // The listener was closed by Stop.
                return;
            }
            Answer(context);
        }
    }

    static void Answer(HttpListenerContext context)
    {
        string path = context.Request.Url.AbsolutePath;
        byte[] body;
        if (path.EndsWith("GetServerTimer"))
        {
            string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            body = Encoding.UTF8.GetBytes("{\"Item\":[{\"servertime\":\"" + now + "\"}]}");
            context.Response.ContentType = "application/json";
        }
        else if (path.EndsWith(".assetBundle"))
        {
            body = Encoding.ASCII.GetBytes("AssetBundle placeholder");
            context.Response.ContentType = "application/octet-stream";
        }
        else
        {
            context.Response.StatusCode = 404;
            body = Encoding.ASCII.GetBytes("Not found");
        }

        try
        {
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
        catch (Exception)
        {
            // The client went away; nothing to do.
        }
    }
}
