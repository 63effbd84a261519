using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace Torrotec.Tests.PlayerControls
{
    /// <summary>
    /// The player's web service for the controls' tests, on 127.0.0.1: it answers the SOAP 1.1
    /// operations the test gives (operation name → the data contract to reply with, made from the
    /// request's body) as the service would, and keeps every request it was sent.
    /// </summary>
    internal sealed class TestPlayerService : IDisposable
    {
        private const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";

        private readonly HttpListener listener = new HttpListener();
        private readonly Thread thread;

        public readonly Dictionary<string, Func<XElement, object>> Operations = new Dictionary<string, Func<XElement, object>>();
        public readonly List<XElement> Requests = new List<XElement>();

        public TestPlayerService()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            Address = new Uri("http://127.0.0.1:" + port + "/PlayerService.svc");
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        public Uri Address { get; private set; }

        /// <summary>
        /// The body of the last request of an operation, or null.
        /// </summary>
        public XElement LastRequest(string operation)
        {
            lock (Requests)
                return Requests.LastOrDefault(r => r.Name.LocalName == operation);
        }

        /// <summary>
        /// The text of the first element of that local name in a request body.
        /// </summary>
        public static string Value(XElement request, string name)
        {
            XElement element = request.Descendants().FirstOrDefault(e => e.Name.LocalName == name);
            return element == null ? null : element.Value;
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                XElement body;
                using (var reader = new StreamReader(context.Request.InputStream))
                    body = XDocument.Parse(reader.ReadToEnd()).Root.Element(XName.Get("Body", SoapNs)).Elements().First();
                lock (Requests)
                    Requests.Add(body);

                string operation = body.Name.LocalName;
                Func<XElement, object> answer;
                byte[] reply = Encoding.UTF8.GetBytes(Operations.TryGetValue(operation, out answer) ? Envelope(operation, answer(body)) : "");
                context.Response.StatusCode = reply.Length > 0 ? 200 : 404;
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            }
        }

        /// <summary>
        /// The reply of a document/literal operation of the contract's empty namespace:
        /// &lt;OpResponse&gt;&lt;OpResult&gt; holding the data contract.
        /// </summary>
        private static string Envelope(string operation, object result)
        {
            var text = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("s", "Envelope", SoapNs);
                writer.WriteStartElement("Body", SoapNs);
                writer.WriteStartElement(operation + "Response", "");
                new DataContractSerializer(result.GetType(), operation + "Result", "").WriteObject(writer, result);
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            return text.ToString();
        }
    }
}
