/*
 * Checks the database pop-up on Popup.aspx, including the rendered trigger, the hidden modal div
 * and the three scripts served from the assembly. It also checks the data the page returns when it
 * is called with Hook_To_PxDbPopUp_HttpHandler, LoadData and FilterValue. The second test covers a
 * pop-up with a group field, where FilterValue selects the group whose rows are listed.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace TallaVel.Tests
{
    // site/Popup.aspx: pop on the table city, popPerson on person grouped by active
    [Collection("site")]
    public class DbPopUpTests
    {
        private readonly SiteFixture site;

        public DbPopUpTests(SiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void PopupLoadsTheRowsFromItsPageAndKeepsItsSettingsOnPostBack()
        {
            Browser b = new Browser(site);
            string html = b.Get("Popup.aspx");
            // The trigger calls LoadDataFSCS with the control id, the page path and an empty
            // filter. The modal div starts hidden at its set 320x200 size.
            Assert.Contains("onclick=\"LoadDataFSCS('pop','/Popup.aspx','')\"", html);
            Assert.Contains("<div id=\"px_modal01_pop\" style=\"border:1px solid black;  padding:0px; font-size:100%; text-align:center;display:none;width:320px;height:200px;\">", html);
            MatchCollection scripts = Regex.Matches(html, "<script type='text/javascript' src='/WebResource.axd\\?([^']*)'>");
            Assert.Equal(3, scripts.Count);
            Assert.Contains("var Popup", new Browser(site).Get("WebResource.axd", scripts[0].Groups[1].Value));
            Assert.Contains("function LoadDataFSCS(id, pagePath, filter)", new Browser(site).Get("WebResource.axd", scripts[1].Groups[1].Value));
            Assert.Contains("jQuery JavaScript Library v1.5", new Browser(site).Get("WebResource.axd", scripts[2].Groups[1].Value));
            // The handler answers with an object literal rather than strict JSON. Keys are
            // unquoted, entries are separated by CRLF, the captions are the column names, and each
            // city row becomes one D array, in id order.
            string json = b.Get("Popup.aspx", "Hook_To_PxDbPopUp_HttpHandler=pop&LoadData=1&FilterValue=");
            Assert.StartsWith("{Caption:\"Pick a \\\"city\\\"\",\r\nWidth:320,", json);
            Assert.Contains("OutKompoName:\"txtCity\",\r\nOutIdFieldName:1,\r\nColCount:2,\r\nCaptTable: [\"city_id\",\"name\" ],", json);
            Assert.EndsWith("R: [\r\n{D:[\"1\",\"Bratislava\"]},\r\n{D:[\"2\",\"Praha\"]},\r\n{D:[\"3\",\"Wien\"]}]}", json);
            // A fresh GET followed by an empty postback must still render the hidden 320x200 div,
            // so the size survives the round trip.
            b.Get("Popup.aspx");
            html = b.Post(new Dictionary<string, string>());
            Assert.Contains("display:none;width:320px;height:200px;", html);
        }

        [Fact]
        public void PopupWithAGroupFieldListsTheGroupsAndTheRowsOfOne()
        {
            Browser b = new Browser(site);
            Assert.Contains("LoadDataFSCS('popPerson','/Popup.aspx','-1')", b.Get("Popup.aspx"));
            // With FilterValue -1, L lists the groups, N before Y, and SelRowCount gives their
            // count, 2. The rows returned are those of group N, which is only Boris.
            string json = b.Get("Popup.aspx", "Hook_To_PxDbPopUp_HttpHandler=popPerson&LoadData=1&FilterValue=-1");
            Assert.Contains("L: [\r\n{D:[\"2\",\"N\"]},\r\n{D:[\"1\",\"Y\"]}],\r\nSelRowCount:2,\r\nCaptSelField:\"Active:\",", json);
            Assert.EndsWith("R: [\r\n{D:[\"Boris\",\"N\"]}]}", json);
            // Filter 1 selects group Y. Its two rows can come back in either order, hence the
            // alternation in the pattern.
            json = b.Get("Popup.aspx", "Hook_To_PxDbPopUp_HttpHandler=popPerson&LoadData=1&FilterValue=1");
            Assert.Contains("ValueSelField:\"1\",\r\nRowCount:2,", json);
            Assert.Matches("R: \\[\r\n\\{D:\\[\"(Anna|Cyril)\",\"Y\"\\]\\},\r\n\\{D:\\[\"(Anna|Cyril)\",\"Y\"\\]\\}\\]\\}$", json);
        }
    }
}
