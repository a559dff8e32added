// Stand-in for the vendor's web services, on 127.0.0.1, serving a catalogue folder:
//   GET  /public/vendors/{vendor}/products      products.json (the store catalogue)
//   GET  /public/product-guid-map               product-guid-map.json
//   GET  /public/news                           news.json (the news feed)
//   GET  /public/maintenance-dates?codes[]=...  the entries of maintenance-dates.json whose Code was asked for
//   GET  /files/{name}                          files/{name} (installers, icons)
//   POST anything                               e-mail, trial and registration posts: kept in Posts, answered {"success":1,...}
//   POST /public/licenses/...                   licence requests: always refused
// "$SERVER" in the JSON files stands for the server's own address.
// Run: mono StoreServer.exe catalogue-folder [port]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

public class StoreServer : IDisposable
{
    private readonly HttpListener _listener = new HttpListener();
    private readonly string _folder;

    public StoreServer(string folder, int port)
    {
        _folder = folder;
        Url = $"http://127.0.0.1:{port}";
        _listener.Prefixes.Add(Url + "/");
    }

    public string Url { get; }

    public List<string> Posts { get; } = new List<string>();

    public StoreServer Start()
    {
        _listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
        return this;
    }

    public void Dispose() => _listener.Stop();

    private void Serve()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try { context = _listener.GetContext(); }
            catch (HttpListenerException) { return; }
            catch (ObjectDisposedException) { return; }
            try { Answer(context.Request, context.Response); }
            catch (Exception ex) { Console.Error.WriteLine(ex); }
            finally { context.Response.Close(); }
        }
    }

    private void Answer(HttpListenerRequest request, HttpListenerResponse response)
    {
        var path = request.Url.AbsolutePath;
        Console.WriteLine($"{request.HttpMethod} {request.Url.PathAndQuery}");
        if (request.HttpMethod == "POST")
        {
            var body = new StreamReader(request.InputStream).ReadToEnd();
            lock (Posts) Posts.Add(path + " " + body);
            Write(response, path.StartsWith("/public/licenses") ? "{\"success\":0,\"error\":\"Licences are not issued by this server.\"}" : "{\"success\":1,\"message\":\"Your request was received.\"}");
        }
        else if (Regex.IsMatch(path, "^/public/vendors/[^/]+/products$"))
            WriteJson(response, "products.json");
        else if (path == "/public/product-guid-map")
            WriteJson(response, "product-guid-map.json");
        else if (path == "/public/news")
            WriteJson(response, "news.json");
        else if (path == "/public/maintenance-dates")
        {
            var codes = request.QueryString.GetValues("codes[]") ?? new string[0];
            var entries = Regex.Matches(Read("maintenance-dates.json"), @"\{[^{}]*\}").Cast<Match>().Select(m => m.Value);
            Write(response, "[" + string.Join(",", entries.Where(e => codes.Any(c => e.Contains($"\"{c}\"")))) + "]");
        }
        else if (path.StartsWith("/files/") && File.Exists(Path.Combine(_folder, "files", Uri.UnescapeDataString(path.Substring(7)))))
        {
            var bytes = File.ReadAllBytes(Path.Combine(_folder, "files", Uri.UnescapeDataString(path.Substring(7))));
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
        else
            response.StatusCode = 404;
    }

    private string Read(string file) => File.Exists(Path.Combine(_folder, file)) ? File.ReadAllText(Path.Combine(_folder, file)).Replace("$SERVER", Url) : null;

    private void WriteJson(HttpListenerResponse response, string file)
    {
        var json = Read(file);
        if (json == null) response.StatusCode = 404;
        else Write(response, json);
    }

    private static void Write(HttpListenerResponse response, string text)
    {
        var bytes = Encoding.UTF8.GetBytes(text);
        response.ContentType = "application/json";
        response.ContentLength64 = bytes.Length;
        response.OutputStream.Write(bytes, 0, bytes.Length);
    }

    public static void Main(string[] args)
    {
        using (var server = new StoreServer(args[0], args.Length > 1 ? int.Parse(args[1]) : 5093).Start())
        {
            Console.WriteLine($"store stand-in serving {args[0]} at {server.Url}; T4RDOCK_SERVER_URL={server.Url}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
