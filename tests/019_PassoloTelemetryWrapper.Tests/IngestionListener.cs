using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Script.Serialization;

// Local ingestion endpoint for the tests: an HttpListener on 127.0.0.1. The shipped
// ApplicationInsights.config next to the test assembly gets its EndpointAddress pointed here, and
// every telemetry item received is kept, parsed from its JSON line.
internal sealed class IngestionListener : IDisposable
{
    private readonly HttpListener listener = new HttpListener();
    private readonly List<Dictionary<string, object>> items = new List<Dictionary<string, object>>();

    public IngestionListener()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        var config = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ApplicationInsights.config");
        File.WriteAllText(config, Regex.Replace(File.ReadAllText(config), "<EndpointAddress>.*?</EndpointAddress>",
            "<EndpointAddress>http://127.0.0.1:" + port + "/v2/track</EndpointAddress>"));

        this.listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        this.listener.Start();
        new Thread(this.Serve) { IsBackground = true }.Start();
    }

    public List<Dictionary<string, object>> Items
    {
        get { lock (this.items) return new List<Dictionary<string, object>>(this.items); }
    }

    private void Serve()
    {
        var json = new JavaScriptSerializer();
        while (this.listener.IsListening)
        {
            HttpListenerContext context;
            try { context = this.listener.GetContext(); }
            catch (Exception) { return; }

            Stream body = context.Request.InputStream;
            if (context.Request.Headers["Content-Encoding"] == "gzip")
                body = new GZipStream(body, CompressionMode.Decompress);
            var lines = new StreamReader(body).ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            lock (this.items)
                foreach (var line in lines)
                    this.items.Add(json.Deserialize<Dictionary<string, object>>(line));

            context.Response.StatusCode = 200;
            context.Response.Close();
        }
    }

    // The event's custom properties, its tags and its name.
    public static Dictionary<string, object> Properties(Dictionary<string, object> item) =>
        (Dictionary<string, object>)((Dictionary<string, object>)((Dictionary<string, object>)item["data"])["baseData"])["properties"];

    public static Dictionary<string, object> Tags(Dictionary<string, object> item) => (Dictionary<string, object>)item["tags"];

    public static string Name(Dictionary<string, object> item) =>
        (string)((Dictionary<string, object>)((Dictionary<string, object>)item["data"])["baseData"])["name"];

    public void Dispose()
    {
        this.listener.Close();
    }
}
