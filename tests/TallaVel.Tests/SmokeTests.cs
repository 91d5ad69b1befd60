/*
 * Checks the SpeedButton control on SpeedButton.aspx: its rendered markup, its stylesheet served
 * through WebResource.axd, a click posted with target btn, and how font sizes are written.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace TallaVel.Tests
{
    [Collection("site")]
    public class SmokeTests
    {
        private readonly SiteFixture site;

        public SmokeTests(SiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void SpeedButtonRendersAndItsClickReachesThePage()
        {
            Browser b = new Browser(site);
            string html = b.Get("SpeedButton.aspx");
            Assert.Contains("class='speedbtn_up' onclick=__doPostBack('btn','')", html);
            Assert.Contains("<img src='/images/save.png' alt='Image' /><tr><td style='cursor: pointer;cursor: hand;'>Save</table>", html);
            Assert.Contains("class='speedbtn_disabled' disabled='disabled'", html);
            // The stylesheet link's query string is pulled out and fetched by a separate Browser,
            // which must get the CSS holding the pressed-state class.
            string css = Regex.Match(html, "href='/WebResource.axd\\?([^']*)'").Groups[1].Value;
            Assert.Contains(".speedbtn_dn {", new Browser(site).Get("WebResource.axd", css));
            // The first click reaches the page, which writes clicked, and leaves the button down;
            // the second click turns it back up.
            html = b.Post(new Dictionary<string, string>(), "btn");
            Assert.Contains("clicked", html);
            Assert.Contains("class='speedbtn_dn'", html);
            Assert.Contains("class='speedbtn_up'", b.Post(new Dictionary<string, string>(), "btn"));
        }

        [Fact]
        public void SpeedButtonFontSizeInUnitsIsWrittenInPixels()
        {
            string html = new Browser(site).Get("SpeedButton.aspx");
            // Nine points is written as 12px, since 9pt times 96/72 is 12, while the named size
            // Large stays an HTML font size, 5.
            Assert.Contains("<font style='font-size:12px' >Nine points</font>", html);
            Assert.Contains("<font size=5 >Large</font>", html);
        }
    }
}
