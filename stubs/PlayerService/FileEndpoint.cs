// Stand-in for the player's web service: the files the player fetches from its server, from the data
// folder under "/" with their content types: manifests, slides, media, the help page, and the
// application package given on the command line at /ClientBin/<name>.xap. Two paths are made as the
// server makes them:
//   /Presentation/<id>/<file>  (ConnectedSlideUriStrategy's slide address) is <data>/<id>/<file>; a
//                              thumbnail ("slide_0001_160_120.png") missing on disk is its full slide
//                              ("slide_0001_full.png"), as the server's image scaling is not rebuilt;
//   <id>/manifest.xml          is written for this server: relative media locations become absolute
//                              (the player opens them as given), and a live presentation's PlayStatus
//                              and MetaData/LiveStartTimeUtc are its live.xml status at this moment.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.StaticFiles;

namespace PlayerService
{
    internal sealed class FileEndpoint
    {
        private static readonly FileExtensionContentTypeProvider contentTypes = new FileExtensionContentTypeProvider();
        private static readonly Regex thumbnail = new Regex(@"^(.*)_\d+_\d+(\.\w+)$");
        private readonly PresentationStore store;
        private readonly string xapFile;

        public FileEndpoint(PresentationStore store, string xapFile)
        {
            this.store = store;
            this.xapFile = xapFile;
        }

        public async Task Handle(HttpContext context)
        {
            string path = (context.Request.Path.Value ?? "").TrimStart('/');
            string file = Resolve(path);
            if (file == null)
            {
                context.Response.StatusCode = 404;
                return;
            }

            string presentation = Path.GetDirectoryName(file);
            if (Path.GetFileName(file).Equals("manifest.xml", StringComparison.OrdinalIgnoreCase)
                && Path.GetDirectoryName(presentation) == store.Root)
            {
                byte[] manifest = Encoding.UTF8.GetBytes(Manifest(file, Path.GetFileName(presentation), new Uri(context.Request.GetEncodedUrl())));
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.ContentLength = manifest.Length;
                if (!HttpMethods.IsHead(context.Request.Method))
                    await context.Response.Body.WriteAsync(manifest, context.RequestAborted);
                return;
            }

            context.Response.ContentType = ContentType(file);
            context.Response.ContentLength = new FileInfo(file).Length;
            if (!HttpMethods.IsHead(context.Request.Method))
                await context.Response.SendFileAsync(file, context.RequestAborted);
        }

        /// <summary>The file a path names, or null; never outside the data folder, never the sign-in list.</summary>
        private string Resolve(string path)
        {
            if (xapFile != null && path.Equals("ClientBin/" + Path.GetFileName(xapFile), StringComparison.OrdinalIgnoreCase))
                return xapFile;

            string[] parts = path.Split('/');
            if (parts.Length == 3 && parts[0] == "Presentation" && store.FolderOf(parts[1]) is string folder)
            {
                string slide = Inside(Path.Combine(folder, parts[2]));
                Match match = thumbnail.Match(parts[2]);
                if (slide != null && !File.Exists(slide) && match.Success)
                    slide = Inside(Path.Combine(folder, match.Groups[1].Value + "_full" + match.Groups[2].Value));
                return slide != null && File.Exists(slide) ? slide : null;
            }

            string file = Inside(Path.Combine(store.Root, path));
            if (file == null || !File.Exists(file) || file == Path.Combine(store.Root, "identities.txt"))
                return null;
            return file;
        }

        private string Inside(string path)
        {
            string full = Path.GetFullPath(path);
            return full.StartsWith(store.Root + Path.DirectorySeparatorChar, StringComparison.Ordinal) ? full : null;
        }

        private string Manifest(string file, string id, Uri address)
        {
            XDocument doc = XDocument.Load(file, LoadOptions.PreserveWhitespace);
            XElement root = doc.Root;
            foreach (XElement location in root.Elements("VideoStreams").Elements("VideoStream").Elements("Location"))
            {
                if (!Uri.IsWellFormedUriString(location.Value.Trim(), UriKind.Absolute))
                    location.Value = new Uri(address, location.Value.Trim()).AbsoluteUri;
            }

            LiveSchedule live = store.Live(id);
            if (live != null)
            {
                SetElement(root, "PlayStatus", live.StatusAt(DateTime.UtcNow));
                if (live.Started <= DateTime.UtcNow)
                {
                    XElement metaData = root.Element("MetaData") ?? new XElement("MetaData");
                    if (metaData.Parent == null)
                        root.AddFirst(metaData);
                    SetElement(metaData, "LiveStartTimeUtc", live.Started.Value.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                }
            }
            return doc.Declaration + doc.ToString(SaveOptions.DisableFormatting);
        }

        private static void SetElement(XElement parent, string name, string value)
        {
            XElement element = parent.Element(name);
            if (element == null)
                parent.Add(new XElement(name, value));
            else
                element.Value = value;
        }

        private static string ContentType(string file)
        {
            if (contentTypes.TryGetContentType(file, out string type))
                return type;
            // A Smooth Streaming manifest (<name>.ism/Manifest) has no extension.
            return Path.GetFileName(file) == "Manifest" ? "text/xml" : "application/octet-stream";
        }
    }
}
