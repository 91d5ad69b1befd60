/*
 * Drives Repeater.aspx through a Browser that keeps the last page between calls, and checks both
 * the rendered HTML and the contact table. Tag, Text and Selected pull an opening tag, a span's
 * text or a select's chosen value out of that HTML. Click posts an image button's coordinates, and
 * Edit loads a record and posts btnEdit, so each test must call Edit before posting editor values.
 * Row reads a contact's twelve numbered fields from the database. Each test that posts changes
 * puts the contact back with a replace into in its finally block.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace TallaVel.Tests
{
    // PxGreatRepeater on Repeater.aspx: rows of a contact's numbered fields phone (PxEdit), city (PxComboBox),
    // met (PxJSDatePicker) and place (PxFlyComboBox of town), the row's number being that of its fields
    [Collection("site")]
    public class GreatRepeaterTests
    {
        /// <summary>
        /// Posted as a row's place when no town is chosen; Row then shows that row's town as n, as
        /// town2 after the Post below.
        /// </summary>
        private const string Choose = "-- Choose a value --";
        /// <summary>
        /// Row's pipe-joined result follows this order: three phones, three cities, three dates,
        /// three towns. For example, 111|n|333|1|n|3|2020-01-02|n|n|2|n|n is contact 1 with phones
        /// 1 and 3, city keys 1 and 3, date 1 and town 2.
        /// </summary>
        private const string Fields = "phone1,phone2,phone3,city1,city2,city3,met1,met2,met3,town1,town2,town3";
        private readonly SiteFixture site;

        public GreatRepeaterTests(SiteFixture site)
        {
            this.site = site;
        }

        // the numbered fields of a contact, n for NULL
        private static string Row(int id)
        {
            // The regex wraps each name, so phone1 becomes ifnull(phone1, 'n') and a NULL prints
            // as n instead of being skipped by concat_ws.
            return (string)Db.Scalar("select concat_ws('|', " + Regex.Replace(Fields, @"\w+", "ifnull($0, 'n')") + ") from contact where contact_id = " + id);
        }

        private static string Tag(string html, string id)
        {
            // The id is escaped because repeater ids contain $, a regex anchor. Returns the whole
            // opening tag, or an empty string when no element has that id.
            return Regex.Match(html, "<[^>]*id=\"" + Regex.Escape(id) + "\"[^>]*>").Value;
        }

        private static string Text(string html, string id)
        {
            // Lazy up to the first </span>, so it returns the span's inner text as it stands, with
            // any entities left encoded.
            return Regex.Match(html, "<span id=\"" + Regex.Escape(id) + "\"[^>]*>(.*?)</span>").Groups[1].Value;
        }

        private static string Selected(string html, string name)
        {
            // Singleline lets .*? cross line breaks from the select's name to its first option
            // marked selected, and the group is that option's value.
            return Regex.Match(html, "<select name=\"" + Regex.Escape(name) + "\".*?<option selected=\"selected\" value=\"([^\"]*)\"", RegexOptions.Singleline).Groups[1].Value;
        }

        // the repeater's Insert button, or the Delete button of the row with the given number
        private static string Click(Browser b, string title, int row = 0)
        {
            // For a row, the HTML is cut from that row's phone input, so the first Delete button
            // after it belongs to that row. The row must be shown, else IndexOf gives -1 and
            // Substring throws.
            string html = row == 0 ? b.Html : b.Html.Substring(b.Html.IndexOf("name=\"rep$$PHONE_" + row + "\""));
            string name = Regex.Match(html, "name=\"([^\"]*)\" title=\"" + title + "\"").Groups[1].Value;
            // An image button is posted as its name with .x and .y coordinates, which ASP.NET
            // reads as a click on it.
            return b.Post(new Dictionary<string, string> { { name + ".x", "1" }, { name + ".y", "1" } });
        }

        // the contact in browse, then Edit by the page's button as a user enters it
        private static string Edit(Browser b, int id)
        {
            b.Get("Repeater.aspx", "id=" + id);
            return b.Post(new Dictionary<string, string> { { "btnEdit", "Edit" } });
        }

        [Fact]
        public void BrowseShowsTheFilledRowsAsLabels()
        {
            // In browse, a label id holds the field with its number, then the column position,
            // then the row number.
            string html = new Browser(site).Get("Repeater.aspx", "id=1");
            Assert.Equal("111", Text(html, "rep_rep$PHONE1_0_1"));
            Assert.Equal("Bratislava", Text(html, "rep_rep$CITY1_1_1"));
            Assert.Equal("02.01.2020", Text(html, "rep_rep$MET1_2_1"));
            Assert.Equal("Praha", Text(html, "rep_$PLACE_1_cmbComboBox_name"));
            // row 2 is empty: the second row shows the fields numbered 3
            Assert.Equal("333", Text(html, "rep_rep$PHONE3_0_3"));
            Assert.Equal("Wien", Text(html, "rep_rep$CITY3_1_3"));
            // An empty field set gets no row at all, so nothing numbered 2 is rendered.
            Assert.DoesNotContain("PHONE2", html);
            // Browse renders labels only: no text or image inputs and no selects.
            Assert.DoesNotMatch("<input type=\"(text|image)\"|<select", html);
        }

        [Fact]
        public void MovingToAnotherRecordShowsItsRows()
        {
            Browser b = new Browser(site);
            b.Get("Repeater.aspx", "id=1");
            // Record 2 has only phone1 filled, so PHONE3 must vanish after moving.
            string html = b.Post(new Dictionary<string, string> { { "btnNext", "Next" } });
            Assert.Equal("200", Text(html, "rep_rep$PHONE1_0_1"));
            Assert.DoesNotContain("PHONE3", html);
        }

        [Fact]
        public void EditShowsAnEditorPerFieldAndPostWritesTheRows()
        {
            Browser b = new Browser(site);
            string html = Edit(b, 2);
            // In edit, editor names carry only the row number, e.g. rep$$PHONE_1 for the row of
            // phone1.
            Assert.Contains("value=\"200\"", Tag(html, "rep_$PHONE_1"));
            Assert.Equal("Praha", Selected(html, "rep$$CITY_1"));
            Assert.Contains("value=\"04.03.2019\"", Tag(html, "rep_$MET_1_rep$$MET_1_PxJSDatePicker_text"));
            Assert.Equal("Bratislava", Selected(html, "rep$$PLACE_1$cmbComboBox_name"));
            Assert.DoesNotContain("PHONE_2", html);
            try
            {
                // Insert keeps what the editors of row 1 hold and adds row 2 with empty editors,
                // and its place combo lists the towns.
                html = Click(b, "Insert");
                Assert.Contains("value=\"04.03.2019\"", Tag(html, "rep_$MET_1_rep$$MET_1_PxJSDatePicker_text"));
                Assert.DoesNotContain("value=", Tag(html, "rep_$PHONE_2"));
                Assert.Contains("<option value=\"Wien\">", html.Substring(html.IndexOf("name=\"rep$$PLACE_2$cmbComboBox_name\"")));

                // GetValue(name, row) reads what the row's editor holds; a ;KEY names the fly combo's field
                html = b.Post(new Dictionary<string, string>
                {
                    { "rep$$PHONE_1", "201" }, { "rep$$CITY_1", "Wien" }, { "rep$$MET_1$rep$$MET_1_PxJSDatePicker", "05.06.2022" },
                    { "rep$$PHONE_2", "202" }, { "rep$$PLACE_2$cmbComboBox_name", Choose }, { "btnValue", "Value" }
                });
                // Tags are stripped before matching. 202 is row 2's phone as just posted, and
                // Bratislava is what row 1's place editor held before Insert.
                Assert.Contains("value=202|Bratislava=value", Regex.Replace(html, "<[^>]*>", ""));

                html = b.Post(new Dictionary<string, string> { { "btnPost", "Post" } });
                // Trace: phone1 201 and phone2 202, city1 3 (Wien), met1 2022-06-05, town1 still
                // 1, and town2 n because Choose was posted for row 2.
                Assert.Equal("201|202|n|3|n|n|2022-06-05|n|n|1|n|n", Row(2));
                Assert.Equal("201", Text(html, "rep_rep$PHONE1_0_1"));
                Assert.Equal("Wien", Text(html, "rep_rep$CITY1_1_1"));
                Assert.Equal("202", Text(html, "rep_rep$PHONE2_0_2"));
            }
            finally
            {
                // Puts contact 2 back as seeded so later tests in the site collection read the
                // same row.
                Db.Execute("replace into contact values (2, 'Filip', '200', NULL, NULL, 2, NULL, NULL, '2019-03-04', NULL, NULL, 1, NULL, NULL)");
            }
        }

        [Fact]
        public void DeletedRowsAreEmptiedInTheTableAndTheirNumbersTakenAgain()
        {
            Browser b = new Browser(site);
            // Contact 3 starts with rows 1 and 2 filled (phones 301 and 302, met2, towns 1 and 2).
            Edit(b, 3);
            try
            {
                // Deleting row 2 frees number 2, so the first Insert takes 2 again and the second
                // takes 3.
                Click(b, "Delete", 2);
                Click(b, "Insert");
                Click(b, "Insert");
                // After deleting row 1, only rows 2 and 3 are left, as the asserts below check.
                string html = Click(b, "Delete", 1);
                Assert.DoesNotContain("PHONE_1", html);
                Assert.Contains("name=\"rep$$PHONE_2\"", html);
                Assert.Contains("name=\"rep$$PHONE_3\"", html);

                html = b.Post(new Dictionary<string, string> { { "rep$$PHONE_2", "322" }, { "rep$$PHONE_3", "333" }, { "rep$$PLACE_2$cmbComboBox_name", Choose }, { "rep$$PLACE_3$cmbComboBox_name", Choose }, { "btnPost", "Post" } });
                // Every field of the deleted row 1 is NULL, and row 2 holds only the new phone,
                // because its earlier date and town went with the delete.
                Assert.Equal("n|322|333|n|n|n|n|n|n|n|n|n", Row(3));
                Assert.Equal("322", Text(html, "rep_rep$PHONE2_0_2"));
                Assert.Equal("333", Text(html, "rep_rep$PHONE3_0_3"));
            }
            finally
            {
                // Same seed row as in the next test, restored whatever the asserts did.
                Db.Execute("replace into contact values (3, 'Greta', '301', '302', NULL, NULL, NULL, NULL, NULL, '2018-01-01', NULL, 1, 2, NULL)");
            }
        }

        [Fact]
        public void InvalidValuesAreShownAtTheirEditorsAndPostIsRefused()
        {
            Browser b = new Browser(site);
            Edit(b, 1);
            // Phone of 13 characters against a limit of 12, and a date that does not exist, posted
            // together.
            string html = b.Post(new Dictionary<string, string>
            {
                { "rep$$PHONE_1", "1234567890123" }, { "rep$$MET_3$rep$$MET_3_PxJSDatePicker", "31.02.2021" },
                { "rep$$PLACE_3$cmbComboBox_name", Choose }, { "btnPost", "Post" }
            });
            // Errors appear in a label next to each editor; the date's label sits inside the date
            // picker's own naming container.
            Assert.Contains("The value is too long (at most 12 characters)", Text(html, "lblRrep$$PHONE_1"));
            Assert.Contains("Enter a valid date", Text(html, "rep_$MET_3_lblRrep$$MET_3"));
            // The rejected text stays in its editor so the user can correct it.
            Assert.Contains("value=\"1234567890123\"", Tag(html, "rep_$PHONE_1"));
            // The table still holds contact 1's seeded values, so the Post was refused as a whole.
            Assert.Equal("111|n|333|1|n|3|2020-01-02|n|n|2|n|n", Row(1));
        }

        [Fact]
        public void ARowAfterADeletedOneIsValidatedAsItsOwnFields()
        {
            Browser b = new Browser(site);
            // The valid=phone2 argument makes phone2 required, as the message asserted below
            // shows.
            b.Get("Repeater.aspx", "id=3&valid=phone2");
            b.Post(new Dictionary<string, string> { { "btnEdit", "Edit" } });
            // With row 1 deleted, the remaining row keeps number 2, so its phone is checked as
            // phone2, not phone1.
            Click(b, "Delete", 1);
            try
            {
                string html = b.Post(new Dictionary<string, string> { { "rep$$PHONE_2", "" }, { "rep$$PLACE_2$cmbComboBox_name", Choose }, { "btnPost", "Post" } });
                Assert.Contains("This field is required.", Text(html, "lblRrep$$PHONE_2"));
                // Rejected: the Delete of row 1 is not written either, and phone1 still reads 301.
                Assert.Equal("301|302|n|n|n|n|n|2018-01-01|n|1|2|n", Row(3));
            }
            finally
            {
                Db.Execute("replace into contact values (3, 'Greta', '301', '302', NULL, NULL, NULL, NULL, NULL, '2018-01-01', NULL, 1, 2, NULL)");
            }
        }
    }
}
