// Stand-in for Command Center's update web service (the SOAP service of 015's
// AutomaticUpdateService/Reference.cs, namespace http://cyberel.com/webservices). An HttpListener
// on this machine answers IsThereAnyUpdate and IsThereAnyUpdatebyPlatform from a data file, and
// serves the installers named there from the data file's folder under <prefix>files/<name>.
// Data file: <Updates><Update ApplicationName=".." VersionNumber=".." SystemModel="All|model"
// Platform="(any if absent)" Installer="file"><ReleaseNote>..</ReleaseNote></Update></Updates>.
// An update is offered when its application and model (or "All") and platform match the caller's
// and its version is newer than the caller's; otherwise the result is empty (no update).
// Run: GarriVel.Stubs.UpdateService.exe <prefix, e.g. http://localhost:8731/CommandCenterService/> <data file>
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace GarriVel.Stubs.UpdateService
{
    public sealed class UpdateServiceServer : IDisposable
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Ws = "http://cyberel.com/webservices";
        private static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";
        private static readonly XNamespace Xsd = "http://www.w3.org/2001/XMLSchema";

        private readonly HttpListener listener = new HttpListener();
        private readonly string prefix;
        private readonly string dataFile;

        public UpdateServiceServer(string prefix, string dataFile)
        {
            this.prefix = prefix;
            this.dataFile = Path.GetFullPath(dataFile);
            listener.Prefixes.Add(prefix);
            listener.Start();
            listener.BeginGetContext(OnRequest, null);
        }

        public static void Main(string[] args)
        {
            using (new UpdateServiceServer(args[0], args[1]))
            {
                Console.WriteLine("Update service on " + args[0] + " from " + args[1] + "; Enter (or a signal) stops it.");
                // Without an input to read (closed, as for a run in the background) it serves until killed.
                if (Console.ReadLine() == null)
                    System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
        }

        private void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception)
            {
                return; // stopped
            }
            try
            {
                if (context.Request.HttpMethod == "GET")
                    ServeFile(context);
                else
                    Answer(context);
            }
            catch (Exception e)
            {
                context.Response.StatusCode = 500;
                Write(context.Response, "text/plain", e.Message);
            }
        }

        private void ServeFile(HttpListenerContext context)
        {
            string name = Path.GetFileName(Uri.UnescapeDataString(context.Request.Url.AbsolutePath));
            string file = Path.Combine(Path.GetDirectoryName(dataFile), name);
            if (!context.Request.Url.AbsolutePath.Contains("/files/") || !File.Exists(file))
            {
                context.Response.StatusCode = 404;
                context.Response.Close();
                return;
            }
            byte[] content = File.ReadAllBytes(file);
            context.Response.ContentType = "application/octet-stream";
            context.Response.ContentLength64 = content.Length;
            context.Response.OutputStream.Write(content, 0, content.Length);
            context.Response.Close();
        }

        private void Answer(HttpListenerContext context)
        {
            XDocument request = XDocument.Load(context.Request.InputStream);
            XElement call = request.Root.Element(Soap + "Body").Elements().First();
            XElement current = call.Element(Ws + "currentVersionInfo");
            string operation = call.Name.LocalName;

            XElement update = FindUpdate(current, operation == "IsThereAnyUpdatebyPlatform");
            var resultElement = new XElement(Ws + operation + "Response");
            if (update != null)
                resultElement.Add(new XElement(Ws + operation + "Result",
                    new XElement(Ws + "HttpVersionLocation", prefix + "files/" + (string)update.Attribute("Installer")),
                    new XElement(Ws + "ReleaseNotes", update.Elements("ReleaseNote").Select(n =>
                        new XElement(Ws + "anyType", new XAttribute(Xsi + "type", "xsd:string"), n.Value))),
                    new XElement(Ws + "ApplicationName", (string)update.Attribute("ApplicationName")),
                    new XElement(Ws + "VersionNumber", (string)update.Attribute("VersionNumber")),
                    new XElement(Ws + "SystemModel", (string)update.Attribute("SystemModel"))));

            var response = new XDocument(new XElement(Soap + "Envelope",
                new XAttribute(XNamespace.Xmlns + "soap", Soap), new XAttribute(XNamespace.Xmlns + "xsi", Xsi),
                new XAttribute(XNamespace.Xmlns + "xsd", Xsd),
                new XElement(Soap + "Body", resultElement)));
            Write(context.Response, "text/xml; charset=utf-8", response.Declaration + response.ToString());
        }

        private XElement FindUpdate(XElement current, bool byPlatform)
        {
            string application = (string)current.Element(Ws + "ApplicationName");
            string model = (string)current.Element(Ws + "SystemModel");
            string platform = (string)current.Element(Ws + "Platform");
            Version version = new Version((string)current.Element(Ws + "VersionNumber"));

            return XDocument.Load(dataFile).Root.Elements("Update")
                .Where(u => string.Equals((string)u.Attribute("ApplicationName"), application, StringComparison.OrdinalIgnoreCase))
                .Where(u => (string)u.Attribute("SystemModel") == "All" || string.Equals((string)u.Attribute("SystemModel"), model, StringComparison.OrdinalIgnoreCase))
                .Where(u => !byPlatform || u.Attribute("Platform") == null || (string)u.Attribute("Platform") == platform)
                .Where(u => new Version((string)u.Attribute("VersionNumber")) > version)
                .OrderByDescending(u => new Version((string)u.Attribute("VersionNumber")))
                .FirstOrDefault();
        }

        private static void Write(HttpListenerResponse response, string contentType, string text)
        {
            byte[] content = Encoding.UTF8.GetBytes(text);
            response.ContentType = contentType;
            response.ContentLength64 = content.Length;
            response.OutputStream.Write(content, 0, content.Length);
            response.Close();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
