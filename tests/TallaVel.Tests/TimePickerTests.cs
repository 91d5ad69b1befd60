/*
 * Tests the time picker on the TimePickerList, TimePickerText, TimePickerFields and
 * TimePickerScripts pages, posting forms through a Browser and reading the HTML back. The pages
 * print picker state in square brackets with pipe-separated fields; as used here, the first is
 * True while no time is set and the last turns False when the required-field validator fails.
 * Options reduces a select to its option values, so list contents and the selected entry compare
 * as one string. The script tests join every WebResource.axd script the page references to check
 * what reaches the client.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace TallaVel.Tests
{
    [Collection("site")]
    public class TimePickerTests
    {
        private readonly SiteFixture site;

        public TimePickerTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>
        /// Finds the select by exact name (escaped, because names contain $) across lines, then
        /// joins its option values with commas and marks the selected one with *; e.g. a selected
        /// -- followed by 8:00 AM gives "*--,8:00 AM". A missing select gives an empty string, and
        /// the pattern expects selected to come before value in each option tag.
        /// </summary>
        private static string Options(string html, string name)
        {
            string select = Regex.Match(html, "<select name=\"" + Regex.Escape(name) + "\".*?</select>", RegexOptions.Singleline).Value;
            List<string> values = new List<string>();
            foreach (Match m in Regex.Matches(select, "<option (selected=\"selected\" )?value=\"([^\"]*)\""))
                values.Add((m.Groups[1].Success ? "*" : "") + m.Groups[2].Value);
            return string.Join(",", values);
        }

        [Fact]
        public void PickATimeFromOneList()
        {
            Browser b = new Browser(site);
            string html = b.Get("TimePickerList.aspx");
            // MinimumTime/MaximumTime come before MinuteIncrement and NullTimeText in the page: the list still follows them,
            // and with a MinimumTime a null time stays null
            Assert.Equal("*--,8:00 AM,8:15 AM,8:30 AM,8:45 AM", Options(html, "tp$Time"));
            Assert.Contains("[True|||True]", html);
            // Set puts 8:45 AM, which then becomes the selected option; Clear brings back the null
            // state.
            html = b.Post(new Dictionary<string, string> { { "btnSet", "Set" } });
            Assert.Contains("[False|08:45:00|8:45 AM|True]", html);
            Assert.Equal("--,8:00 AM,8:15 AM,8:30 AM,*8:45 AM", Options(html, "tp$Time"));
            html = b.Post(new Dictionary<string, string> { { "btnClear", "Clear" } });
            Assert.Contains("[True|||True]", html);
        }

        [Fact]
        public void TypeATime()
        {
            Browser b = new Browser(site);
            string html = b.Get("TimePickerText.aspx");
            // An empty text picker shows its format, HH:mm, as the input value.
            Assert.Contains("<input type=\"text\" value=\"HH:mm\" name=\"tp$Time\"", html);
            Assert.Contains("readonly=\"ReadOnly\" name=\"tpReadOnly$Time\"", html);
            html = b.Post(new Dictionary<string, string> { { "tp$Time", "13:45" } });
            Assert.Contains("[False|13:45|", html);
            // 25:99 is not a valid time, so the text is echoed back while the picker reports no
            // time.
            html = b.Post(new Dictionary<string, string> { { "tp$Time", "25:99" } });
            Assert.Contains("<input type=\"text\" value=\"25:99\" name=\"tp$Time\"", html);
            Assert.Contains("[True||", html);
        }

        [Fact]
        public void APickerInADisabledPanelIgnoresWhatIsPosted()
        {
            Browser b = new Browser(site);
            string html = b.Get("TimePickerText.aspx");
            Assert.Contains("<input type=\"text\" value=\"10:15 AM\" name=\"tpOff$Time\" disabled=\"disabled\"", html);
            // The panel is disabled, so the posted 11:00 AM is dropped and the picker keeps 10:15
            // AM.
            html = b.Post(new Dictionary<string, string> { { "tpOff$Time", "11:00 AM" } });
            Assert.Contains("|10:15 AM]", html);
        }

        [Fact]
        public void ADisplayTypeSetAfterTheInputsAreBuiltIsShown()
        {
            Browser b = new Browser(site);
            b.Get("TimePickerText.aspx");
            // Fields changes the display type in the same post that carries 13:45, and the hour
            // and minute inputs built afterwards already hold 13 and 45.
            string html = b.Post(new Dictionary<string, string> { { "tp$Time", "13:45" }, { "btnFields", "Fields" } });
            Assert.Contains("value=\"13\" size=\"2\" maxlength=\"2\" name=\"tp$Hour\"", html);
            Assert.Contains("value=\"45\" size=\"2\" maxlength=\"2\" name=\"tp$Minute\"", html);
        }

        [Fact]
        public void SeparateFieldsWithTheirStyles()
        {
            Browser b = new Browser(site);
            string html = b.Get("TimePickerFields.aspx");
            // the page sets 9:30 before the lists are built: a 24-hour list with no MinimumTime still starts at 00
            Assert.Equal("HH,00,01,02,03,04,05,06,07,08,*09,10,11,12,13,14,15,16,17,18,19,20,21,22,23", Options(html, "tpList$Hour"));
            // Minutes step by 15, with 30 selected from the preset 9:30.
            Assert.Equal("mm,00,15,*30,45", Options(html, "tpList$Minute"));
            // Each part's input gets its own style class: hour for the list hour, part for the
            // text minute, ampm for the designator.
            Assert.Contains("id=\"tpList_Hour\" class=\"hour\"", html);
            Assert.Contains("id=\"tpText_Minute\" class=\"part\"", html);
            Assert.Contains("id=\"tpText_Designator\" class=\"ampm\"", html);
            // The list picker takes 24-hour values, while the text picker combines 1, 05, 09 and
            // PM into 1:05:09 PM.
            html = b.Post(new Dictionary<string, string> { { "tpList$Hour", "13" }, { "tpList$Minute", "45" },
                { "tpText$Hour", "1" }, { "tpText$Minute", "05" }, { "tpText$Second", "09" }, { "tpText$Designator", "PM" } });
            Assert.Contains("[13:45|1:05:09 PM]", html);
        }

        [Fact]
        public void APostedTimeIsReadBackAndAChangeRaisesSelectionChanged()
        {
            Browser b = new Browser(site);
            string html = b.Get("TimePickerList.aspx");
            // The select posts back with itself as target through setTimeout; the quotes inside
            // the attribute are HTML-encoded.
            Assert.Contains("name=\"tp$Time\" onchange=\"setTimeout(&#39;__doPostBack(\\&#39;tp$Time\\&#39;", html);
            // Posting a new time with the picker as target raises the change event, which the page
            // reports as changed.
            html = b.Post(new Dictionary<string, string> { { "tp$Time", "8:30 AM" } }, "tp$Time");
            Assert.Contains("[False|08:30:00|8:30 AM|True]</span> <span id=\"lblChanged\">changed</span>", html);
            // A second postback without the field keeps 8:30 AM and raises nothing.
            html = b.Post(new Dictionary<string, string>(), "tp$Time");
            Assert.Contains("[False|08:30:00|8:30 AM|True]</span> <span id=\"lblChanged\"></span>", html);
        }

        [Fact]
        public void ARequiredFieldValidatorFailsOnANullTime()
        {
            Browser b = new Browser(site);
            b.Get("TimePickerList.aspx");
            // Saving with no time set makes the validator fail, shown by the last field False;
            // with 8:15 AM it passes.
            string html = b.Post(new Dictionary<string, string> { { "btnSave", "Save" } });
            Assert.Contains("[True|||False]", html);
            html = b.Post(new Dictionary<string, string> { { "tp$Time", "8:15 AM" }, { "btnSave", "Save" } });
            Assert.Contains("[False|08:15:00|8:15 AM|True]", html);
        }

        [Theory]
        [InlineData("Embedded")]
        [InlineData("Inline")]
        public void TheScriptsComeFromTheLibrary(string mode)
        {
            Browser b = new Browser(site);
            string html = b.Get("TimePickerScripts.aspx", "mode=" + mode);
            // The start-up script builds the client picker from the server settings (8:00 minimum,
            // 15-minute step, the changed handler) and attaches it to input tp_Time.
            Assert.Contains("var tp = (Coolite.TimePicker) ? new Coolite.TimePicker({clientID:\"tp\",minimumTime:new TimeSpan(0, 8, 0, 0),minuteIncrement:15,"
                + "events:{selectionChanged:\"changed\"}}).applyTo({input:\"tp_Time\"})", html);
            string scripts = html;
            // Resource URLs sit in HTML attributes with & encoded, so they are decoded before
            // being requested, and each script is appended so one string holds everything.
            foreach (Match m in Regex.Matches(html, "src=\"/WebResource.axd\\?([^\"]*)\""))
                scripts += b.Get("WebResource.axd", HttpUtility.HtmlDecode(m.Groups[1].Value));
            // The page's culture must bring in the en-US Datejs culture data.
            Assert.Contains("Date.CultureInfo={name:\"en-US\"", scripts);
            // inline, the line comment before it must not take the rest of the script away
            Assert.Contains("window.TimeSpan = TimeSpan;", scripts);
            Assert.Contains("var Coolite = window.Coolite || {};", scripts);
            Assert.Contains("Coolite.TimePicker.prototype.applyTo = function (inputs) {", scripts);
        }

        [Theory]
        [InlineData("Embedded", "", "en-US")]
        [InlineData("Inline", "", "en-US")]
        [InlineData("Embedded", "de", "de-DE")]
        public void AnInvariantOrNeutralCultureTakesADatejsCultureThatIsThere(string mode, string culture, string datejs)
        {
            Browser b = new Browser(site);
            // An empty culture maps to en-US, and the neutral de maps to the specific de-DE, so a
            // Datejs culture file is found in both cases.
            string scripts = b.Get("TimePickerScripts.aspx", "mode=" + mode + "&culture=" + culture);
            foreach (Match m in Regex.Matches(scripts, "src=\"/WebResource.axd\\?([^\"]*)\""))
                scripts += b.Get("WebResource.axd", HttpUtility.HtmlDecode(m.Groups[1].Value));
            Assert.Contains("Date.CultureInfo={name:\"" + datejs + "\"", scripts);
        }

        [Fact]
        public void TheScriptsComeFromResourcePathInFileMode()
        {
            Browser b = new Browser(site);
            // In File mode the scripts come as plain files under /scripts, in this order: Datejs
            // culture, time, coolite, timepicker.
            string html = b.Get("TimePickerScripts.aspx", "mode=File");
            Assert.Contains("<script type=\"text/javascript\" src=\"/scripts/Datejs/date-en-US.js\"></script><script type=\"text/javascript\" src=\"/scripts/time.js\"></script>"
                + "<script type=\"text/javascript\" src=\"/scripts/coolite.js\"></script><script type=\"text/javascript\" src=\"/scripts/timepicker.js\"></script>", html);
        }
    }
}
