/*
 * Runs WSCaller, WCHelper and IPHostHelper over HTTP against a StandInWebServer. The server
 * listens on a free port and serves files from a per-instance temp folder that holds page.html.
 * Dispose stops the server before deleting the folder it serves from.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using WebStandIn;
using Xunit;
using Yaulw.Net;

/// <summary>
/// The web jobs against the stand-in web server on 127.0.0.1.
/// </summary>
public class WebTests : IDisposable
{
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "YaulwWeb" + Guid.NewGuid().ToString("N"));
    private readonly StandInWebServer _server;

    public WebTests()
    {
        Directory.CreateDirectory(_folder);
        File.WriteAllText(Path.Combine(_folder, "page.html"), "<p>page</p>");
        // The server is built only after the folder and page.html exist.
        _server = new StandInWebServer(FreePort(), _folder);
    }

    public void Dispose()
    {
        _server.Dispose();
        Directory.Delete(_folder, true);
    }

    internal static int FreePort()
    {
        // Binding to port 0 lets the OS pick a free port, and the listener is stopped so the
        // server can bind that port.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    [Fact]
    public void CallsASoapWebServiceFromItsWsdl()
    {
        WSCaller caller = new WSCaller("Words", _server.Url + "Words.asmx");
        // True only when the service description at that URL can be reached.
        Assert.True(caller.WebServiceAvailable);

        bool bCallSuccess;
        Assert.Equal("hello world", caller.MakeSoapMethodCall<string>("Join", new object[] { "hello", "world" }, out bCallSuccess, null));
        Assert.True(bCallSuccess);

        List<Exception> errors = new List<Exception>();
        // Split fails with one argument, so the result is null, the success flag is false and the
        // callback gets exactly one exception.
        Assert.Null(caller.MakeSoapMethodCall<string>("Split", new object[] { "a" }, out bCallSuccess, errors.Add));
        Assert.False(bCallSuccess);
        Assert.Single(errors);

        Assert.False(new WSCaller("Words", _server.Url + "Missing.asmx").WebServiceAvailable);
    }

    [Fact]
    public void DownloadsFilesAndReadsPages()
    {
        string local = Path.Combine(_folder, "copy.html");
        File.WriteAllText(local, "old");

        Assert.True(WCHelper.DownloadFileFromURL(_server.Url + "page.html", local, false));
        // With overwrite false the existing file is left as it is, and the call still answers
        // true.
        Assert.Equal("old", File.ReadAllText(local));
        Assert.True(WCHelper.DownloadFileFromURL(_server.Url + "page.html", local, true));
        Assert.Equal("<p>page</p>", File.ReadAllText(local));
        // A page that doesn't exist gives false.
        Assert.False(WCHelper.DownloadFileFromURL(_server.Url + "missing.html", local, true));

        Assert.Equal("<p>page</p>", WCHelper.ScreenScrapeFromURL(_server.Url + "page.html"));
        Assert.Null(WCHelper.ScreenScrapeFromURL(_server.Url + "missing.html"));
    }

    [Fact]
    public void ReadsTheExternalIP()
    {
        // The URL is static, so it is saved here and restored in finally.
        string automationUrl = IPHostHelper.WHAT_IS_MY_IP_AUTOMATION_URL;
        // The trailing slash is trimmed so the URL doesn't end up with a double slash before
        // MyIpPath.
        IPHostHelper.WHAT_IS_MY_IP_AUTOMATION_URL = _server.Url.TrimEnd('/') + StandInWebServer.MyIpPath;
        try
        {
            Assert.Equal(IPAddress.Loopback, IPHostHelper.GetExternalIP(false));
            Assert.Equal(IPAddress.Loopback, IPHostHelper.GetExternalIP(2000));
            Assert.Equal(IPAddress.Loopback, IPHostHelper.GetExternalIP());
        }
        finally
        {
            IPHostHelper.WHAT_IS_MY_IP_AUTOMATION_URL = automationUrl;
        }
    }
}
