/*
 * Drives the test site through Browser to check the date picker in three settings: bound to a
 * record, where it is read-only in browse and editable after Edit; standing alone; and in each
 * display type of the plain picker. Tag picks single tags out of the returned HTML by id, and Born
 * reads the stored value straight from the database, so a post can be compared with what was
 * written. Tests in the site collection share one SiteFixture, and the first two tests change rows
 * 1 and 2 of person.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using MySqlConnector;
using Xunit;

namespace TallaVel.Tests
{
    // PxJSDatePicker bound to a PxWebQuery record, on its own, and JSDatePicker in each DisplayType
    [Collection("site")]
    public class DatePickerTests
    {
        /// <summary>
        /// This is the posted form name of the picker's text box. The rendered ids use underscores
        /// (dp_dp_PxJSDatePicker_text), while the posted name uses $ separators.
        /// </summary>
        private const string Box = "dp$dp_PxJSDatePicker";
        private readonly SiteFixture site;

        public DatePickerTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>
        /// Returns the first opening tag whose id attribute is exactly id, or an empty string when
        /// none matches. The closing quote in the pattern keeps dp_text from also matching a longer
        /// id. id goes into the pattern as written, so it must hold no regex metacharacters.
        /// </summary>
        private static string Tag(string html, string id)
        {
            return Regex.Match(html, "<[^>]*id=\"" + id + "\"[^>]*>").Value;
        }

        /// <summary>
        /// Opens a fresh connection from TALLAVEL_DB and reads born for one row. The result is a
        /// DateTime, or DBNull.Value when the column is NULL, and the asserts compare against both.
        /// </summary>
        private static object Born(int id)
        {
            using (MySqlConnection c = new MySqlConnection(Environment.GetEnvironmentVariable("TALLAVEL_DB")))
            {
                c.Open();
                return new MySqlCommand("select born from person where person_id = " + id, c).ExecuteScalar();
            }
        }

        [Fact]
        public void BoundDateIsReadOnlyInBrowseEditableAfterEditAndPostedToTheDatabase()
        {
            Browser b = new Browser(site);
            // Row 1 starts as 15 January 1980, rendered as 15.01.1980 in the picker's dd.MM.yyyy
            // format. In browse mode the text box is readonly and the trigger is disabled.
            string html = b.Get("DatePickerRecord.aspx", "id=1");
            Assert.Contains("Born:", html);
            Assert.Contains("value=\"15.01.1980\" readonly", Tag(html, "dp_dp_PxJSDatePicker_text"));
            Assert.Contains("disabled", Tag(html, "dp_dp_PxJSDatePicker_trigger"));

            // Clicking Edit makes the page editable. The text box loses readonly, and the trigger
            // gets an onclick that opens the calendar for that text box with format dd.MM.yyyy.
            html = b.Post(new Dictionary<string, string> { { "btnEdit", "Edit" } });
            Assert.Contains("<span id=\"lblMode\">editable</span>", html);
            Assert.Contains("Born:", html);
            Assert.DoesNotContain("readonly", Tag(html, "dp_dp_PxJSDatePicker_text"));
            Assert.Contains("TallaVel.JSDatePicker.open(this, {input: &#39;dp_dp_PxJSDatePicker_text&#39;, label: null, format: &#39;dd.MM.yyyy&#39;",
                Tag(html, "dp_dp_PxJSDatePicker_trigger"));

            // dd.MM.yyyy, not the culture's MM/dd/yyyy: 7 February, not 2 July
            html = b.Post(new Dictionary<string, string> { { Box, "07.02.1981" }, { "btnPost", "Post" } });
            // After Post the picker is read-only again, and row 1 holds 7 February 1981. This
            // proves the text was parsed as day.month.year.
            Assert.Contains("value=\"07.02.1981\" readonly", Tag(html, "dp_dp_PxJSDatePicker_text"));
            Assert.Contains("<span id=\"lblMode\">read-only</span>", html);
            Assert.Equal(new DateTime(1981, 2, 7), Born(1));
        }

        [Fact]
        public void BadDateShowsTheErrorAndPostIsRefusedAnEmptyOneWritesNull()
        {
            Browser b = new Browser(site);
            b.Get("DatePickerRecord.aspx", "id=2");
            b.Post(new Dictionary<string, string> { { "btnEdit", "Edit" } });

            // 31.02.1975 names a day that does not exist. The validator label shows the error, the
            // box stays editable with the typed text, and row 2 keeps its earlier value of 30 June
            // 1975.
            string html = b.Post(new Dictionary<string, string> { { Box, "31.02.1975" }, { "btnPost", "Post" } });
            Assert.Contains("value=\"31.02.1975\"", Tag(html, "dp_dp_PxJSDatePicker_text"));
            Assert.DoesNotContain("readonly", Tag(html, "dp_dp_PxJSDatePicker_text"));
            Assert.Matches("<span id=\"dp_lblRdp\" style=\"color:Red;[^\"]*\">&nbsp;\\*&nbsp;Enter a valid date", html);
            Assert.Equal(new DateTime(1975, 6, 30), Born(2));

            // An empty box is accepted: the page returns to read-only and the column becomes NULL.
            html = b.Post(new Dictionary<string, string> { { Box, "" }, { "btnPost", "Post" } });
            Assert.Contains("value=\"\" readonly", Tag(html, "dp_dp_PxJSDatePicker_text"));
            Assert.Equal(DBNull.Value, Born(2));
        }

        [Fact]
        public void StandAloneDateShowsTheDateSetByCodeAndReadsThePostedOne()
        {
            Browser b = new Browser(site);
            // The page sets 5 March 2024 from code, and it is shown as 05.03.2024.
            string html = b.Get("DatePickerAlone.aspx");
            Assert.Contains("value=\"05.03.2024\"", Tag(html, "dp_dp_PxJSDatePicker_text"));

            // lblPosted prints the picker's date as yyyy-MM-dd, so a posted 07.02.1981 reads back
            // as 1981-02-07.
            html = b.Post(new Dictionary<string, string> { { Box, "07.02.1981" }, { "btnShow", "Show" } });
            Assert.Contains("<span id=\"lblPosted\">1981-02-07</span>", html);
            Assert.Contains("value=\"07.02.1981\"", Tag(html, "dp_dp_PxJSDatePicker_text"));

            // a text that is no date: no date, the text stays as typed
            html = b.Post(new Dictionary<string, string> { { Box, "32.13.2024" }, { "btnShow", "Show" } });
            Assert.Contains("<span id=\"lblPosted\">none</span>", html);
            Assert.Contains("value=\"32.13.2024\"", Tag(html, "dp_dp_PxJSDatePicker_text"));
        }

        [Fact]
        public void EachDisplayTypeRendersItsBoxOrLabelAndTrigger()
        {
            Browser b = new Browser(site);
            string html = b.Get("JSDatePicker.aspx");
            // The page has one picker for each DatePickerDisplayType name, with the name as its
            // id. Names starting with TextBox render a text box named after the control, names
            // starting with Label render a span, and every non-TextBox type carries the value in a
            // hidden input. The suffix Button, HyperLink or Image decides which element the
            // trigger is.
            foreach (string t in Enum.GetNames(typeof(DatePickerDisplayType)))
            {
                bool textBox = t.StartsWith("TextBox"), label = t.StartsWith("Label");
                Assert.Equal(textBox, Tag(html, t + "_text").Contains("type=\"text\" name=\"" + t + "\""));
                Assert.Equal(label, Tag(html, t + "_label") != "");
                Assert.Equal(!textBox, Tag(html, t + "_value").Contains("type=\"hidden\" name=\"" + t + "\""));
                if (label) Assert.Contains("<span id=\"" + t + "_label\">2024-03-05</span>", html);
                string trigger = Tag(html, t + "_trigger");
                Assert.Equal(t.EndsWith("Button"), trigger.StartsWith("<input") && trigger.Contains("type=\"button\""));
                Assert.Equal(t.EndsWith("HyperLink"), trigger.StartsWith("<a"));
                Assert.Equal(t.EndsWith("Image"), trigger.StartsWith("<img") && trigger.Contains("src=\"/WebResource.axd?"));
                // Every type except plain TextBox and Label has a trigger that opens the calendar
                // in yyyy-MM-dd. For those two the trigger tag lacks that text, and it may be
                // empty.
                Assert.Equal(t != "TextBox" && t != "Label", trigger.Contains("format: &#39;yyyy-MM-dd&#39;"));
            }
            Assert.Contains("value=\"2024-03-05\"", Tag(html, "TextBox_text"));
            // Auto posts back both when its text changes and when the calendar picks a date.
            // Locked renders readonly on a beige background, with a disabled trigger that has no
            // onclick.
            Assert.Contains("onchange=\"__doPostBack(&#39;Auto&#39;,&#39;&#39;)\"", Tag(html, "Auto_text"));
            Assert.Contains("postBack: function () { __doPostBack(&#39;Auto&#39;,&#39;&#39;); }", Tag(html, "Auto_trigger"));
            Assert.Contains("readonly=\"readonly\" style=\"background-color:Beige;\"", Tag(html, "Locked_text"));
            Assert.Contains("disabled=\"disabled\"", Tag(html, "Locked_trigger"));
            Assert.DoesNotContain("onclick", Tag(html, "Locked_trigger"));

            // the calendar and Datejs are included once and served from the assembly
            MatchCollection scripts = Regex.Matches(html, "<script type=\"text/javascript\" src=\"/WebResource.axd\\?([^\"]*)\">");
            // Exactly two script tags point at WebResource.axd, Datejs first and then the
            // calendar. Their query strings are HTML-decoded because the attribute value is
            // HTML-encoded.
            Assert.Equal(2, scripts.Count);
            string datejs = new Browser(site).Get("WebResource.axd", HttpUtility.HtmlDecode(scripts[0].Groups[1].Value));
            string calendar = new Browser(site).Get("WebResource.axd", HttpUtility.HtmlDecode(scripts[1].Groups[1].Value));
            Assert.Contains("$D.parseExact=function", datejs);
            Assert.Contains("TallaVel.JSDatePicker = {", calendar);
        }

        [Fact]
        public void PostedDatesAreReadBackInTheirFormat()
        {
            Browser b = new Browser(site);
            b.Get("JSDatePicker.aspx");
            // Posts every picker at once, passing Auto as Post's second argument. TextBox and
            // LabelAndImage read back their yyyy-MM-dd values. Image gets 2023-31-12, which has no
            // month 31, and reads back empty. Auto keeps 24.12.2023 in its own format. Locked
            // ignores the posted 01/01/2000 and keeps the date set by code, 03/05/2024.
            string html = b.Post(new Dictionary<string, string>
            {
                { "TextBox", "2023-12-31" }, { "LabelAndImage", "2023-01-02" }, { "Image", "2023-31-12" },
                { "Auto", "24.12.2023" }, { "Locked", "01/01/2000" }
            }, "Auto");
            Assert.Contains("TextBox=2023-12-31;", html);
            Assert.Contains("<span id=\"LabelAndImage_label\">2023-01-02</span>", html);
            Assert.Contains("Image=;", html);
            Assert.Contains("Auto=24.12.2023;", html);
            Assert.Contains("Locked=03/05/2024;", html);
        }
    }
}
