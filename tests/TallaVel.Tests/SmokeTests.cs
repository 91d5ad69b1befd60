using System.Collections.Generic;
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
            Assert.Contains("Save", html);
            html = b.Post(new Dictionary<string, string>(), "btn");
            Assert.Contains("clicked", html);
        }
    }
}
