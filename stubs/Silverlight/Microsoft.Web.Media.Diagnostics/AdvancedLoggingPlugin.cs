// Stand-in for the Smooth Streaming client's AdvancedLoggingPlugin (Microsoft.Web.Media.Diagnostics):
// holds the element it reports on, the log URLs and the reporting interval that the player gives it.
// No logs are sent: the player's service stand-in has no logging endpoint.
using System;
using System.Collections.Generic;
using Microsoft.Web.Media.SmoothStreaming;

namespace Microsoft.Web.Media.Diagnostics
{
    public class AdvancedLoggingPlugin
    {
        public AdvancedLoggingPlugin()
        {
            ApplicationLogUrls = new List<string>();
        }

        public IList<string> ApplicationLogUrls { get; set; }

        public SmoothStreamingMediaElement SmoothStreamingMediaElement { get; set; }

        public TimeSpan TimerInterval { get; set; }
    }
}
