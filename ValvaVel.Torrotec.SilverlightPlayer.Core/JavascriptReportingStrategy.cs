/*
 * Reports view open and close events to the hosting page by calling page-side script constructors
 * through the Silverlight HTML bridge; failures are logged rather than passed to the caller.
 */
using System;
using System.Windows;
using System.Windows.Browser;
namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public class JavascriptReportingStrategy
    {
        public JavascriptReportingStrategy()
        {

        }

        public void ReportViewClose(string playbackTicket)
        {
            try
            {
                // When the host disables the HTML bridge, reporting is silently skipped.
                if (HtmlPage.IsEnabled)
                {
                    HtmlPage.Window.CreateInstance("ReportClose", playbackTicket);
                }
            }
            catch (Exception e)
            {
                PlayerLog.Instance.Append(LogLevel.Error, "Failed to report a view close.", e);
            }
        }

        public void ReportViewOpen(string playbackTicket, Type viewType, PresentationPlayStatus playStatus, bool isEmbedded)
        {
            try
            {
                if (HtmlPage.IsEnabled)
                {
                    // A null viewType throws here, and the exception ends up in the error log.
                    HtmlPage.Window.CreateInstance("ReportOpen", playbackTicket, viewType.FullName, playStatus.ToString(), isEmbedded);
                }
            }
            catch (Exception e)
            {
                PlayerLog.Instance.Append(LogLevel.Error, "Failed to report a view open.", e);
            }
        }
    }
}
