// Stand-in helper (no Silverlight counterpart) for the media and image stand-ins: fetches a source (a
// file: path, http(s) through HttpClient, a resource of the package, or a URI relative to the
// application's Host.Source) and reads only its header: an MP4's moov/mvhd (duration) and tkhd (video
// size), a Smooth Streaming client manifest (duration and quality levels), a PNG's or JPEG's size.
// Nothing is decoded.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Windows.Threading;
using Microsoft.Web.Media.SmoothStreaming;

namespace System.Windows.Media
{
    /// <summary>What a media header tells: the duration (null when unknown, as for live) and video size.</summary>
    internal class MediaHeader
    {
        internal TimeSpan? Duration;
        internal int Width;
        internal int Height;
    }

    /// <summary>A Smooth Streaming client manifest: its duration and its streams with their tracks.</summary>
    internal sealed class SmoothManifest : MediaHeader
    {
        internal readonly List<StreamInfo> Streams = new List<StreamInfo>();
    }

    internal static class MediaFetch
    {
        static readonly HttpClient http = new HttpClient();

        /// <summary>
        /// Reads <paramref name="source"/> with <paramref name="parse"/>; <paramref name="done"/> or
        /// <paramref name="failed"/> then runs on the clock's queue. Files and resources are read in
        /// queued work; web sources on a worker thread, their result posted back.
        /// </summary>
        internal static void Read<T>(Uri source, Func<Stream, T> parse, Action<T> done, Action<Exception> failed)
        {
            try
            {
                // A relative URI names a resource of the package (or an assembly) first, as in Silverlight.
                Stream resource = source.IsAbsoluteUri ? null : Application.GetResourceStream(source)?.Stream;
                if (resource != null)
                {
                    ReadQueued(() => resource, parse, done, failed);
                    return;
                }
                Uri uri = Resolve(source);
                if (uri.IsFile)
                    ReadQueued(() => File.OpenRead(uri.LocalPath), parse, done, failed);
                else if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                    Task.Run(() => ReadWeb(uri, parse, done, failed));
                else
                    throw new NotSupportedException("The URI scheme '" + uri.Scheme + "' is not supported: " + uri);
            }
            catch (Exception ex)
            {
                // Errors raised while picking the source, such as an unsupported scheme, are
                // posted to the queue too, so failed never runs inside the Read call itself.
                Dispatcher.Main.BeginInvoke(() => failed(ex));
            }
        }

        static void ReadQueued<T>(Func<Stream> open, Func<Stream, T> parse, Action<T> done, Action<Exception> failed)
        {
            Dispatcher.Main.BeginInvoke(() =>
            {
                T result;
                try
                {
                    using (Stream stream = open())
                        result = parse(stream);
                }
                catch (Exception ex)
                {
                    failed(ex);
                    return;
                }
                done(result);
            });
        }

        static void ReadWeb<T>(Uri uri, Func<Stream, T> parse, Action<T> done, Action<Exception> failed)
        {
            try
            {
                using (HttpResponseMessage response = http.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead).GetAwaiter().GetResult())
                {
                    response.EnsureSuccessStatusCode();
                    using (Stream stream = response.Content.ReadAsStream())
                    {
                        T result = parse(stream);
                        // Parsing runs on the worker thread; only the callback is posted back to
                        // the queue.
                        Dispatcher.Main.BeginInvoke(() => done(result));
                    }
                }
            }
            catch (Exception ex)
            {
                Dispatcher.Main.BeginInvoke(() => failed(ex));
            }
        }

        /// <summary>
        /// Any other relative URI is resolved against the application's Host.Source (the package's
        /// address), as Silverlight does; without one, against the working folder.
        /// </summary>
        internal static Uri Resolve(Uri source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            if (source.IsAbsoluteUri)
                return source;
            Uri baseUri = Application.Current?.Host?.Source;
            if (baseUri != null && baseUri.IsAbsoluteUri)
                return new Uri(baseUri, source);
            return new Uri(Path.GetFullPath(Uri.UnescapeDataString(source.OriginalString.TrimStart('/'))));
        }

        #region MP4

        /// <summary>Reads an MP4's duration (moov/mvhd, or mvex/mehd for fragmented files) and video size (trak/tkhd).</summary>
        internal static MediaHeader ReadMp4(Stream stream)
        {
            while (ReadBoxHeader(stream, out string type, out long length))
            {
                if (type == "moov")
                {
                    // The moov body is read whole, up to 64 MiB. Boxes before it are skipped, so
                    // on a stream that cannot seek, a moov placed after the media data means
                    // reading through all of that data first.
                    if (length < 0 || length > 64 * 1024 * 1024)
                        throw new InvalidDataException("The MP4 moov box has an unsupported size.");
                    byte[] moov = new byte[length];
                    stream.ReadExactly(moov, 0, moov.Length);
                    return ReadMoov(moov);
                }
                if (length < 0)
                    break;
                Skip(stream, length);
            }
            throw new InvalidDataException("The media holds no MP4 moov box.");
        }

        static MediaHeader ReadMoov(byte[] moov)
        {
            var header = new MediaHeader();
            long timescale = 0;
            ulong duration = 0;
            bool durationUnknown = false;
            bool haveMvhd = false;
            foreach (var (type, start, length) in Boxes(moov, 0, moov.Length))
            {
                switch (type)
                {
                    case "mvhd":
                        haveMvhd = true;
                        if (moov[start] == 1)
                        {
                            timescale = BigEndian(moov, start + 20, 4);
                            duration = (ulong)BigEndian(moov, start + 24, 8);
                            durationUnknown = duration == ulong.MaxValue;
                        }
                        else
                        {
                            timescale = BigEndian(moov, start + 12, 4);
                            duration = (ulong)BigEndian(moov, start + 16, 4);
                            durationUnknown = duration == uint.MaxValue;
                        }
                        break;
                    case "trak":
                        foreach (var (childType, childStart, _) in Boxes(moov, start, length))
                        {
                            if (childType != "tkhd" || header.Width != 0)
                                continue;
                            // Width and height are 16.16 fixed-point values, hence the shift. A
                            // trak whose tkhd gives width 0, as an audio track's does, leaves a
                            // later track free to set the size.
                            int size = moov[childStart] == 1 ? childStart + 88 : childStart + 76;
                            header.Width = (int)(BigEndian(moov, size, 4) >> 16);
                            header.Height = (int)(BigEndian(moov, size + 4, 4) >> 16);
                        }
                        break;
                    case "mvex":
                        // mehd fills in the duration only when mvhd gave a duration of 0.
                        if (duration == 0)
                            foreach (var (childType, childStart, _) in Boxes(moov, start, length))
                                if (childType == "mehd")
                                    duration = (ulong)BigEndian(moov, childStart + 4, moov[childStart] == 1 ? 8 : 4);
                        break;
                }
            }
            if (!haveMvhd || timescale <= 0)
                throw new InvalidDataException("The MP4 moov box holds no valid mvhd box.");
            if (!durationUnknown && duration > 0)
                header.Duration = TimeSpan.FromTicks((long)(duration / (double)timescale * TimeSpan.TicksPerSecond));
            return header;
        }

        /// <summary>The boxes inside data[offset, offset+length): type, body start and body length.</summary>
        static IEnumerable<(string, int, int)> Boxes(byte[] data, int offset, int length)
        {
            int end = offset + length;
            int at = offset;
            while (at + 8 <= end)
            {
                long size = BigEndian(data, at, 4);
                string type = Encoding.ASCII.GetString(data, at + 4, 4);
                int headerLength = 8;
                if (size == 1)
                {
                    if (at + 16 > end)
                        yield break;
                    size = BigEndian(data, at + 8, 8);
                    headerLength = 16;
                }
                else if (size == 0)
                {
                    size = end - at;
                }
                if (size < headerLength || at + size > end)
                    throw new InvalidDataException("The MP4 box '" + type + "' runs past its parent.");
                yield return (type, at + headerLength, (int)size - headerLength);
                at += (int)size;
            }
        }

        static bool ReadBoxHeader(Stream stream, out string type, out long bodyLength)
        {
            type = null;
            bodyLength = 0;
            byte[] header = new byte[8];
            int read = stream.ReadAtLeast(header, 8, false);
            if (read == 0)
                return false;
            if (read < 8)
                throw new InvalidDataException("The MP4 data ends inside a box header.");
            long size = BigEndian(header, 0, 4);
            type = Encoding.ASCII.GetString(header, 4, 4);
            if (size == 1)
            {
                stream.ReadExactly(header, 0, 8);
                bodyLength = BigEndian(header, 0, 8) - 16;
            }
            else if (size == 0)
            {
                // A body length of -1 marks a box that runs to the end of the data. ReadMp4 then
                // gives up, because no moov can follow such a box and a moov of unknown size is
                // refused.
                bodyLength = -1;
            }
            else
            {
                bodyLength = size - 8;
            }
            if (size != 0 && bodyLength < 0)
                throw new InvalidDataException("The MP4 box '" + type + "' has an invalid size.");
            return true;
        }

        static void Skip(Stream stream, long length)
        {
            if (stream.CanSeek)
            {
                if (stream.Position + length > stream.Length)
                    throw new InvalidDataException("An MP4 box runs past the end of the data.");
                stream.Seek(length, SeekOrigin.Current);
                return;
            }
            byte[] buffer = new byte[81920];
            while (length > 0)
            {
                int read = stream.Read(buffer, 0, (int)Math.Min(buffer.Length, length));
                if (read == 0)
                    throw new InvalidDataException("An MP4 box runs past the end of the data.");
                length -= read;
            }
        }

        static long BigEndian(byte[] data, int offset, int count)
        {
            if (offset < 0 || offset + count > data.Length)
                throw new InvalidDataException("An MP4 box is too short.");
            long value = 0;
            for (int i = 0; i < count; i++)
                value = (value << 8) | data[offset + i];
            return value;
        }

        #endregion

        #region Smooth Streaming manifest

        /// <summary>
        /// Reads a Smooth Streaming client manifest: SmoothStreamingMedia's Duration and TimeScale
        /// (default 10,000,000; IsLive makes the duration unknown) and each StreamIndex's quality levels.
        /// </summary>
        internal static SmoothManifest ReadSmoothManifest(Stream stream)
        {
            XElement root = XDocument.Load(stream).Root;
            if (root == null || root.Name.LocalName != "SmoothStreamingMedia")
                throw new InvalidDataException("The source is not a Smooth Streaming client manifest.");
            var manifest = new SmoothManifest();
            // For example, Duration="1200000000" with no TimeScale gives 120 seconds.
            double timeScale = Number(root, "TimeScale") ?? 10000000;
            ulong duration = (ulong)(Number(root, "Duration") ?? 0);
            bool isLive = string.Equals((string)root.Attribute("IsLive"), "true", StringComparison.OrdinalIgnoreCase);
            if (!isLive && duration > 0)
                manifest.Duration = TimeSpan.FromTicks((long)(duration / timeScale * TimeSpan.TicksPerSecond));

            foreach (XElement index in root.Elements().Where(e => e.Name.LocalName == "StreamIndex"))
            {
                var info = new StreamInfo(StreamType((string)index.Attribute("Type")));
                foreach (XElement level in index.Elements().Where(e => e.Name.LocalName == "QualityLevel"))
                {
                    var attributes = level.Attributes().ToDictionary(a => a.Name.LocalName, a => a.Value);
                    info.AddTrack(new TrackInfo(info, (ulong)(Number(level, "Bitrate") ?? 0), attributes));
                }
                manifest.Streams.Add(info);
                if (info.Type == MediaStreamType.Video && manifest.Width == 0)
                {
                    manifest.Width = (int)(Number(index, "DisplayWidth") ?? Number(index, "MaxWidth") ?? 0);
                    manifest.Height = (int)(Number(index, "DisplayHeight") ?? Number(index, "MaxHeight") ?? 0);
                }
            }
            return manifest;
        }

        /// <summary>A whole-number attribute, or null when absent (a malformed one throws FormatException).</summary>
        static ulong? Number(XElement element, string name)
        {
            string text = (string)element.Attribute(name);
            return string.IsNullOrEmpty(text) ? null : ulong.Parse(text, Globalization.CultureInfo.InvariantCulture);
        }

        static MediaStreamType StreamType(string type)
        {
            switch ((type ?? string.Empty).ToLowerInvariant())
            {
                case "video": return MediaStreamType.Video;
                case "audio": return MediaStreamType.Audio;
                case "text": return MediaStreamType.Script;
                default: throw new InvalidDataException("Unknown StreamIndex Type '" + type + "'.");
            }
        }

        #endregion

        #region Images

        /// <summary>Reads a PNG's or JPEG's pixel size (the formats Silverlight shows).</summary>
        internal static (int Width, int Height) ReadImageSize(Stream stream)
        {
            byte[] head = new byte[24];
            int read = stream.ReadAtLeast(head, head.Length, false);
            if (read >= 24 && head[0] == 0x89 && head[1] == (byte)'P' && head[2] == (byte)'N' && head[3] == (byte)'G'
                && Encoding.ASCII.GetString(head, 12, 4) == "IHDR")
            {
                return ((int)BigEndian(head, 16, 4), (int)BigEndian(head, 20, 4));
            }
            if (read >= 4 && head[0] == 0xFF && head[1] == 0xD8)
            {
                // Walk the JPEG segments to the first start-of-frame marker.
                var data = new MemoryStream();
                data.Write(head, 0, read);
                // The rest of the stream is copied into memory, so the whole JPEG is read even
                // though only a header is used.
                stream.CopyTo(data);
                byte[] bytes = data.ToArray();
                int at = 2;
                while (at + 9 < bytes.Length)
                {
                    if (bytes[at] != 0xFF)
                        break;
                    byte marker = bytes[at + 1];
                    if (marker == 0xFF)
                    {
                        at++;
                        continue;
                    }
                    int length = (bytes[at + 2] << 8) | bytes[at + 3];
                    // C4, C8 and CC are other JPEG markers in the C0–CF range. A frame header
                    // stores the height before the width, which is why the two values are returned
                    // in swapped order.
                    bool startOfFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                    if (startOfFrame)
                        return ((bytes[at + 7] << 8) | bytes[at + 8], (bytes[at + 5] << 8) | bytes[at + 6]);
                    at += 2 + length;
                }
                throw new InvalidDataException("The JPEG image holds no frame header.");
            }
            throw new InvalidDataException("The image is neither PNG nor JPEG.");
        }

        #endregion
    }
}
