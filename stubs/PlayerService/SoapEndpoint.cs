// Stand-in for the player's web service: SOAP 1.1 over HTTP as WCF's BasicHttpBinding sends it. The
// SOAPAction header ("urn:ITorrotecPlayerService/<Operation>", the contract's Action) picks the
// operation; the body holds <Operation> with its parameters, all in the contract's namespace (the
// empty one). The answer is <OperationResponse><OperationResult>, and a refusal is a SOAP fault (HTTP
// 500) whose code names the service's exception and whose detail is a PlayerServiceFault.
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using Microsoft.AspNetCore.Http;

namespace PlayerService
{
    internal static class SoapEndpoint
    {
        private const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string ActionPrefix = "urn:ITorrotecPlayerService/";
        private static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";

        public static async Task Handle(HttpContext context, PlayerServiceOperations operations)
        {
            string action = ((string)context.Request.Headers["SOAPAction"] ?? "").Trim().Trim('"');
            XElement call;
            try
            {
                XDocument envelope = await XDocument.LoadAsync(context.Request.Body, LoadOptions.None, context.RequestAborted);
                call = envelope.Root.Name == XName.Get("Envelope", SoapNs)
                    ? envelope.Root.Element(XName.Get("Body", SoapNs))?.Elements().FirstOrDefault()
                    : null;
            }
            catch (XmlException)
            {
                call = null;
            }
            if (call == null)
            {
                await Fault(context, "Client", SoapNs, "The request is not a SOAP 1.1 envelope.", null);
                return;
            }

            string operation = action.StartsWith(ActionPrefix, StringComparison.Ordinal) ? action.Substring(ActionPrefix.Length) : null;
            object result;
            Type resultType;
            try
            {
                if (operation == null || call.Name != XName.Get(operation, ""))
                    throw new NotSupportedException();
                (result, resultType) = Dispatch(operation, call, operations);
            }
            catch (NotSupportedException)
            {
                await Fault(context, "ActionNotSupported", "http://schemas.microsoft.com/ws/2005/05/addressing/none",
                    $"The action '{action}' (body <{call.Name.LocalName}>) is not an operation of ITorrotecPlayerService.", null);
                return;
            }
            catch (ServiceFaultException refusal)
            {
                operations.Print($"fault: {operation}: {refusal.Code}: {refusal.Message}");
                await Fault(context, refusal.Code, "", refusal.Message, new PlayerServiceFault { FaultType = refusal.FaultType, Message = refusal.Message });
                return;
            }
            catch (Exception error) when (error is FormatException || error is SerializationException || error is XmlException)
            {
                await Fault(context, "Client", SoapNs, $"The {operation} request cannot be read: {error.Message}", null);
                return;
            }
            catch (Exception error)
            {
                operations.Print($"error: {operation}: {error.GetType().Name}: {error.Message}");
                // Any other exception becomes a Server fault that carries the exception's own
                // message, whereas WCF, unless the service turns on
                // IncludeExceptionDetailInFaults, answers with a generic internal-error reason and
                // hides the message.
                await Fault(context, "Server", SoapNs, error.Message, null);
                return;
            }

            await Write(context, 200, writer =>
            {
                writer.WriteStartElement(operation + "Response", "");
                if (resultType != null)
                    new DataContractSerializer(resultType, operation + "Result", "").WriteObject(writer, result);
                writer.WriteEndElement();
            });
        }

        /// <summary>Calls the operation with the body's parameters; a null type is a void operation.</summary>
        private static (object, Type) Dispatch(string operation, XElement call, PlayerServiceOperations ops)
        {
            switch (operation)
            {
                case "Test":
                    return (ops.Test(Text(call, "inString")), typeof(string));
                case "ReportMediaOpen":
                    ops.ReportMediaOpen(Text(call, "playbackTicket"), Text(call, "playerType"), Text(call, "mediaPlayerType"), XmlConvert.ToBoolean(Required(call, "embeddedPlayer")));
                    return (null, null);
                case "ReportState":
                    ops.ReportState(Text(call, "playbackTicket"), Text(call, "playerState"));
                    return (null, null);
                case "ReportMediaView":
                    ops.ReportMediaView(Text(call, "playbackTicket"), Int(call, "startTime"), Int(call, "duration"));
                    return (null, null);
                case "GeneratePlaybackTicket":
                    return (ops.GeneratePlaybackTicket(Text(call, "id"), Text(call, "userTicket"), Text(call, "authTicket"), Text(call, "urlReferrer")), typeof(PlayBackTicketResult));
                case "GetPlayerOptions":
                    return (ops.GetPlayerOptions(Text(call, "id"), Text(call, "commaSeparatedKeys")), typeof(System.Collections.Generic.List<SerializableKeyValuePair>));
                case "GetLiveStatus":
                    return (ops.GetLiveStatus(Text(call, "playbackTicket"), Text(call, "presentationId")), typeof(LiveStatus));
                case "GetLiveEvents":
                    return (ops.GetLiveEvents(Text(call, "playbackTicket"), Int(call, "sinceTimeInMs"), Int(call, "currentTimeInMs")), typeof(System.Collections.Generic.List<TimelineEvent>));
                case "SendQuestion":
                    return (ops.SendQuestion(Text(call, "playbackTicketId"), Contract<Question>(call, "question")), typeof(SubmissionResponse));
                case "GetInvite":
                    return (ops.GetInvite(Text(call, "playbackTicketId")), typeof(EmailMessage));
                case "SendInvite":
                    return (ops.SendInvite(Text(call, "playbackTicketId"), Contract<EmailMessage>(call, "invite")), typeof(SubmissionResponse));
                case "SearchSlideText":
                    return (ops.SearchSlideText(Text(call, "playbackTicketId"), Text(call, "searchTerm")), typeof(SearchableTextResponse));
                default:
                    throw new NotSupportedException();
            }
        }

        private static XElement Parameter(XElement call, string name)
        {
            XElement element = call.Element(XName.Get(name, ""));
            return element == null || (bool?)element.Attribute(Xsi + "nil") == true ? null : element;
        }

        private static string Text(XElement call, string name) => Parameter(call, name)?.Value;

        private static string Required(XElement call, string name) => Text(call, name) ?? throw new FormatException("The parameter " + name + " is missing.");

        private static int Int(XElement call, string name) => XmlConvert.ToInt32(Required(call, name));

        private static T Contract<T>(XElement call, string name) where T : class
        {
            XElement element = Parameter(call, name);
            return element == null ? null : (T)new DataContractSerializer(typeof(T), name, "").ReadObject(element.CreateReader());
        }

        private static Task Fault(HttpContext context, string code, string codeNamespace, string reason, PlayerServiceFault detail)
        {
            return Write(context, 500, writer =>
            {
                writer.WriteStartElement("s", "Fault", SoapNs);
                writer.WriteStartElement("faultcode", "");
                if (codeNamespace.Length > 0 && codeNamespace != SoapNs)
                    writer.WriteAttributeString("xmlns", "a", null, codeNamespace);
                if (codeNamespace.Length > 0)
                    writer.WriteQualifiedName(code, codeNamespace);
                else
                    writer.WriteString(code);
                writer.WriteEndElement();
                writer.WriteStartElement("faultstring", "");
                writer.WriteAttributeString("xml", "lang", null, "en-US");
                writer.WriteString(reason);
                writer.WriteEndElement();
                if (detail != null)
                {
                    writer.WriteStartElement("detail", "");
                    new DataContractSerializer(typeof(PlayerServiceFault), "PlayerServiceFault", ContractNamespaces.Service).WriteObject(writer, detail);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            });
        }

        private static async Task Write(HttpContext context, int status, Action<XmlWriter> writeBody)
        {
            var buffer = new MemoryStream();
            using (XmlWriter writer = XmlWriter.Create(buffer, new XmlWriterSettings { Encoding = new UTF8Encoding(false), OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("s", "Envelope", SoapNs);
                writer.WriteStartElement("s", "Body", SoapNs);
                writeBody(writer);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength = buffer.Length;
            await context.Response.Body.WriteAsync(buffer.GetBuffer(), 0, (int)buffer.Length, context.RequestAborted);
        }
    }
}
