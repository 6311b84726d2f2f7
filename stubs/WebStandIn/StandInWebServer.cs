// Stand-in web server for the web servers that Yaulw's web jobs call on a Windows host (an .asmx
// web service, a file download, a page, the "what is my IP" page); none can be hosted here. It
// listens with HttpListener on 127.0.0.1, on a port that its caller chooses, and answers:
// - GET <name>.asmx?wsdl: the WSDL of the [WebService] class <name>, made by ServiceDescriptionReflector;
// - POST <name>.asmx: a SOAP 1.1 call of that class's web method, arguments matched by name;
// - GET /myip: the caller's own address as plain text;
// - GET of any other path: that file from the folder given to the server.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web.Services;
using System.Web.Services.Description;
using System.Xml;

namespace WebStandIn
{
    /// <summary>
    /// The web service that the stand-in hosts as Words.asmx.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    public class Words : WebService
    {
        [WebMethod]
        public string Join(string first, string second)
        {
            return first + " " + second;
        }
    }

    public class StandInWebServer : IDisposable
    {
        public const string MyIpPath = "/myip";
        private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";

        private readonly HttpListener _listener = new HttpListener();
        private readonly string _folder;

        public string Url { get; private set; }

        public StandInWebServer(int port, string folder)
        {
            _folder = folder;
            Url = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }

                try { Answer(context); }
                catch (Exception ex) { Write(context.Response, 500, "text/plain", Encoding.UTF8.GetBytes(ex.Message)); }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath;

            if (path.EndsWith(".asmx", StringComparison.OrdinalIgnoreCase))
            {
                Type service = typeof(Words).Assembly.GetType("WebStandIn." + Path.GetFileNameWithoutExtension(path), true);
                if (request.HttpMethod == "POST")
                    Write(context.Response, 200, "text/xml; charset=utf-8", CallWebMethod(service, request.InputStream));
                else
                    Write(context.Response, 200, "text/xml; charset=utf-8", Wsdl(service, Url.TrimEnd('/') + path));
            }
            else if (path == MyIpPath)
                Write(context.Response, 200, "text/plain", Encoding.ASCII.GetBytes(request.RemoteEndPoint.Address.ToString()));
            else
            {
                string file = Path.Combine(_folder, Uri.UnescapeDataString(path.TrimStart('/')));
                if (File.Exists(file))
                    Write(context.Response, 200, "application/octet-stream", File.ReadAllBytes(file));
                else
                    Write(context.Response, 404, "text/plain", Encoding.ASCII.GetBytes("Not found"));
            }
        }

        private static byte[] Wsdl(Type service, string url)
        {
            ServiceDescriptionReflector reflector = new ServiceDescriptionReflector();
            reflector.Reflect(service, url);
            using (MemoryStream stream = new MemoryStream())
            {
                reflector.ServiceDescriptions[0].Write(stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Calls the web method named by the body's first element with the arguments matched by
        /// name, and gives the SOAP response with its result.
        /// </summary>
        private static byte[] CallWebMethod(Type service, Stream envelope)
        {
            XmlDocument request = new XmlDocument();
            request.Load(envelope);
            XmlNamespaceManager ns = new XmlNamespaceManager(request.NameTable);
            ns.AddNamespace("soap", SoapNamespace);
            XmlElement call = (XmlElement)request.SelectSingleNode("/soap:Envelope/soap:Body/*", ns);

            MethodInfo method = service.GetMethods().First(m => m.Name == call.LocalName && m.IsDefined(typeof(WebMethodAttribute), false));
            object[] args = method.GetParameters().Select(p => System.Convert.ChangeType(
                call.ChildNodes.OfType<XmlElement>().First(e => e.LocalName == p.Name).InnerText, p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
            object result = method.Invoke(Activator.CreateInstance(service), args);

            using (MemoryStream stream = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
                {
                    writer.WriteStartElement("soap", "Envelope", SoapNamespace);
                    writer.WriteStartElement("soap", "Body", SoapNamespace);
                    writer.WriteStartElement(method.Name + "Response", call.NamespaceURI);
                    writer.WriteElementString(method.Name + "Result", call.NamespaceURI, System.Convert.ToString(result, CultureInfo.InvariantCulture));
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
                return stream.ToArray();
            }
        }

        private static void Write(HttpListenerResponse response, int status, string contentType, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }
    }
}
