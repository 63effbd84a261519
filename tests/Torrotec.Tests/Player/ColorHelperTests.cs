/*
 * Checks that the alpha fraction in an rgba() colour is read the same under a culture whose
 * decimal separator is a comma. The test sets such a culture for its own thread only while
 * parsing.
 */
using System.Globalization;
using System.Windows.Media;
using ValvaVel.Torrotec;
using Xunit;

namespace Torrotec.Tests.Player
{
    public class ColorHelperTests
    {
        [Fact]
        public void RgbaAlphaIsReadTheSameUnderACommaDecimalCulture()
        {
            CultureInfo previous = CultureInfo.CurrentCulture;
            // In de-DE the comma is the decimal separator and the point groups digits, so a
            // culture-sensitive parse could not read "0.5" as one half.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Color color;
                Assert.True(ColorHelper.TryParseColor("rgba(10, 20, 30, 0.5)", out color));
                // Half of 255 is 127.5, and the expected 127 shows that value is not rounded up.
                Assert.Equal(Color.FromArgb(127, 10, 20, 30), color);
            }
            finally
            {
                // CurrentCulture belongs to the thread, so it is put back even when an assertion
                // throws; otherwise later tests on the same thread would run under de-DE.
                CultureInfo.CurrentCulture = previous;
            }
        }
    }
}
