/*
 * Checks the Counter.aspx image and the output of Helpers.aspx. Counter reads the base64 PNG from
 * the page's data URI into a Bitmap, and Cell turns one 15-pixel-wide digit of it into a string of
 * ARGB values to compare digits.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace TallaVel.Tests
{
    [Collection("site")]
    public class HelperTests
    {
        private readonly SiteFixture site;

        public HelperTests(SiteFixture site)
        {
            this.site = site;
        }

        private Bitmap Counter(string value)
        {
            string html = new Browser(site).Get("Counter.aspx", "value=" + value);
            string png = Regex.Match(html, "src=\"data:image/png;base64,([^\"]*)\"").Groups[1].Value;
            return new Bitmap(new MemoryStream(Convert.FromBase64String(png)));
        }

        private static string Cell(Bitmap png, int i)
        {
            StringBuilder sb = new StringBuilder();
            // Reads the digit column by column, 15 pixels wide and the full height.
            for (int x = 0; x < 15; x++)
                for (int y = 0; y < png.Height; y++)
                    sb.Append(png.GetPixel(i * 15 + x, y).ToArgb()).Append(',');
            return sb.ToString();
        }

        [Fact]
        public void CounterPageShowsTheValueZeroPaddedAsAPng()
        {
            Bitmap png = Counter("42");
            // 42 is padded to five digits, 00042, so the image is 5 cells of 15 pixels.
            Assert.Equal(5 * 15, png.Width);
            Assert.Equal(20, png.Height);
            // Cells 0 and 2 are both 0 and match; cell 3 is the 4 and differs.
            Assert.Equal(Cell(png, 0), Cell(png, 2));
            Assert.NotEqual(Cell(png, 2), Cell(png, 3));
            // Seven digits need no padding and give 7 cells.
            Assert.Equal(7 * 15, Counter("1234567").Width);
        }

        [Fact]
        public void HelpersWorkFromAPage()
        {
            string html = new Browser(site).Get("Helpers.aspx");
            // The page prints each helper's result between | signs.
            Assert.Contains(">Caj|4,6,12,7|17.10.2018|13:45:10|abc|2:a=1;b=2|FFD8<", html);
        }
    }
}
