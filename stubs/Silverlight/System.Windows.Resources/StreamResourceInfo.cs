// Stand-in for Silverlight's StreamResourceInfo (System.Windows.Resources): a resource's stream and
// content type, as Application.GetResourceStream takes and returns them.
using System.IO;

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream, string contentType)
        {
            Stream = stream;
            ContentType = contentType;
        }

        public Stream Stream { get; private set; }
        public string ContentType { get; private set; }
    }
}
