/*
 * Tests the code-list editors of Lookup.aspx and their neighbours on Empty.aspx and Reload.aspx.
 * Open reseeds an lk_item row under the id each test owns, then loads the page, so tests start
 * from the same values without cleaning up. Click posts a btn field, a plain form or an event
 * target. The helpers then read page outputs written as name=...=name, select options, ticked
 * boxes and checked radios, and Col reads a column straight from the table.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace TallaVel.Tests
{
    // site/Lookup.aspx: PxWebQuery qu on one lk_item row with its code lists and the editors that show them
    [Collection("site")]
    public class LookupTests
    {
        private readonly SiteFixture site;

        public LookupTests(SiteFixture site)
        {
            this.site = site;
        }

        private static string Out(string html, string name)
        {
            // Pages print values between name= and =name; Singleline lets them span lines.
            return Regex.Match(html, name + "=(.*?)=" + name, RegexOptions.Singleline).Groups[1].Value;
        }

        // the test's own row: Chair in Praha (2), colour Red (1), paint Red, tags DarkRed, size M, Slovakia/Kosice
        private static Browser Open(SiteFixture site, int id, string query = "")
        {
            // Column order is item_id, name, city_id, color_id, paint, tags, size_code, active,
            // doc, country_code, region_code.
            Db.Execute("replace into lk_item values (" + id + ", 'Chair', 2, 1, 'Red', 'DarkRed', 'M', 'Y', 'chair', 'SK', 'KE')");
            Browser b = new Browser(site);
            b.Get("Lookup.aspx", "id=" + id + query);
            return b;
        }

        private static string Click(Browser b, string button, Dictionary<string, string> form = null, string target = "")
        {
            form = form ?? new Dictionary<string, string>();
            // A null button posts the form alone, used for clear buttons and, with a target, for
            // an auto postback.
            if (button != null) form["btn" + button] = button;
            return b.Post(form, target);
        }

        private static object Col(int id, string column)
        {
            return Db.Scalar("select " + column + " from lk_item where item_id = " + id);
        }

        private static string Select(string html, string name)
        {
            return Regex.Match(html, "<select name=\"" + Regex.Escape(name) + "\".*?</select>", RegexOptions.Singleline).Value;
        }

        private static string Options(string html, string name)
        {
            // The option texts of one select, in list order.
            return string.Join(",", Regex.Matches(Select(html, name), "<option[^>]*>([^<]*)</option>").Cast<Match>().Select(m => m.Groups[1].Value));
        }

        private static string Chosen(string html, string name)
        {
            return Regex.Match(Select(html, name), "<option selected=\"selected\"[^>]*>([^<]*)<").Groups[1].Value;
        }

        [Fact]
        public void CodeListsShowTextsWhileTheTableHoldsKeys()
        {
            Browser b = Open(site, 11);
            // The row line shows the city text Praha beside its key 2, and the other columns as
            // stored.
            Assert.Equal("sqBrowse|Praha|2|1|Red|DarkRed|M|SK|KE", Out(b.Html, "row"));
            Assert.Equal("11|Chair|Praha|Red|Red|DarkRed|Medium|Y|chair|SK|KE|11|country_name:  Slovakia\r\nregion_name:  Kosice\r\n|TEXT:Chair*", Out(b.Html, "vt"));
            Assert.Equal("Bratislava,Praha,Wien|DarkRed|N|True|&lt;a href=&#39;docs/chair.pdf&#39;&gt;Chair&lt;/a&gt;|11:Chair*", Out(b.Html, "codes"));
            Click(b, "Edit");
            Click(b, "Post", new Dictionary<string, string> { { "cmbCity", "Wien" }, { "cmbColor", "Green" } });
            // Only the first four parts are compared: the state, the city text, and the two keys
            // now 3 and 3.
            Assert.Equal("sqBrowse|Wien|3|3", string.Join("|", Out(b.Html, "row").Split('|'), 0, 4));
            Assert.Equal("3|3", Col(11, "city_id") + "|" + Col(11, "color_id"));
        }

        [Fact]
        public void ComboBoxListsChooseValueFirstReadOnlyInBrowseFilterRefresh()
        {
            // The filter is URL-encoded color_name like 'gr%', which leaves Green alone in the
            // colour list.
            Browser b = Open(site, 12, "&filter=color_name%20like%20%27gr%25%27");
            Assert.Equal("(choose),Bratislava,Praha,Wien|Praha", Options(b.Html, "cmbCity") + "|" + Chosen(b.Html, "cmbCity"));
            Assert.Equal("(choose),Green", Options(b.Html, "cmbColor"));
            Assert.Contains("disabled=\"disabled\"", Select(b.Html, "cmbCity"));
            Click(b, "Edit");
            Assert.DoesNotContain("disabled=\"disabled\"", Select(b.Html, "cmbCity"));
            Db.Execute("replace into lk_color values (4, 'GreenYellow')");
            try
            {
                // Refresh reads the list again, picking up the colour inserted just above.
                Click(b, "Refresh");
                Assert.Equal("(choose),Green,GreenYellow", Options(b.Html, "cmbColor"));
            }
            finally
            {
                Db.Execute("delete from lk_color where color_id = 4");
            }
            Click(b, "Post", new Dictionary<string, string> { { "cmbCity", "(choose)" }, { "cmbName", "Table" } });
            Assert.Equal("sqBrowse", Out(b.Html, "row").Split('|')[0]);
            // DBNull concatenates as an empty string, so the result means city_id and doc read
            // empty after posting (choose).
            Assert.Equal("|Table|", Col(12, "city_id") + "|" + Col(12, "name") + "|" + Col(12, "doc"));
        }

        [Fact]
        public void ColorComboSavesTheChosenColourAndKeepsItsListOnPostBack()
        {
            Browser b = Open(site, 13);
            int count = Regex.Matches(Select(b.Html, "cmbPaint"), "<option").Count;
            Assert.Contains("<option selected=\"selected\" value=\"Red\" style=\"background-color:Red;color:#FFFFFF;\">", b.Html);
            Click(b, "Show");
            // The Show postback keeps the same number of colour options.
            Assert.Equal(count, Regex.Matches(Select(b.Html, "cmbPaint"), "<option").Count);
            Click(b, "Edit");
            // Each option is coloured; the text colour is black on a light background and white on
            // a dark one.
            Assert.Contains("value=\"AliceBlue\" style=\"background-color:AliceBlue;color:#000000;\"", Select(b.Html, "cmbPaint"));
            Click(b, "Post", new Dictionary<string, string> { { "cmbPaint", "#0022CC" } });
            // A colour code not in the list is saved as posted.
            Assert.Equal("#0022CC", Col(13, "paint"));
            Assert.Equal("#0022CC|#0022CC", Out(b.Html, "colors"));
            Click(b, "Edit");
            Click(b, "Post", new Dictionary<string, string> { { "cmbPaint", "DarkRed" } });
            // The colors line shows the saved value and its hex; DarkRed gives #8B0000.
            Assert.Equal("DarkRed|#8B0000", Out(b.Html, "colors"));
        }

        [Theory]
        [InlineData("OrigNamedColors", "AliceBlue", "#003366")]
        [InlineData("WebSafeColors", "#003366", "Tomato")]
        [InlineData("OrigNamedColorsOrWebSafeColors", "AliceBlue,#003366", "(none)")]
        [InlineData("ColorsFromDB", "Red,DarkRed,Green", "Tomato")]
        public void ColorComboPalettesColourEachOption(string palette, string some, string none)
        {
            string html = Select(Open(site, 13, "&palette=" + palette).Html, "cmbPaint");
            foreach (string color in some.Split(','))
                Assert.Contains("value=\"" + color + "\" style=\"background-color:" + color + ";", html);
            // Each palette lists the some colours and not the none one.
            Assert.DoesNotContain("value=\"" + none + "\"", html);
        }

        [Fact]
        public void ComboBoxKeepsItsFilterWhenTheQueryInserts()
        {
            Browser b = Open(site, 23, "&filter=color_name%20like%20%27gr%25%27");
            // Insert keeps the filter on the colour list.
            Click(b, "Insert");
            Assert.Equal("(choose),Green", Options(b.Html, "cmbColor"));
        }

        [Fact]
        public void ListButtonsTurnedOnAfterTheListsBuiltTheirChildrenAreDrawn()
        {
            Browser b = Open(site, 24, "&late=1");
            Assert.Equal(200, b.Last.Status);
            foreach (string id in new[] { "cmbPaint", "cmbCity", "chkTags", "rblActive" })
                Assert.Contains("name=\"pxbtn" + id + "_EEE\" value=\"Late\"", b.Html);
        }

        // site/Empty.aspx: the colours from the database without a code list of paint leave the combo with no items; paint is required
        [Fact]
        public void ColorComboWithNoItemsValidatesItsField()
        {
            // Removes rows left by an earlier run, so the name First can be checked as absent
            // below.
            Db.Execute("delete from lk_item where name = 'First'");
            Db.Execute("delete from contact where name = 'First'");
            Browser b = new Browser(site);
            b.Get("Empty.aspx", "db=1");
            Click(b, "Insert");
            Click(b, "Post", new Dictionary<string, string> { { "edName", "First" }, { "edContact", "First" } });
            Assert.Equal(200, b.Last.Status);
            // Paint is required and its combo has no items, so the Post is refused and no row is
            // written.
            Assert.Null(Db.Scalar("select name from lk_item where name = 'First'"));
        }

        private static string Ticked(string html)
        {
            // Matches a checked box chkTags$ plus one digit and returns its label; the texts are
            // joined in list order.
            return string.Join(",", Regex.Matches(html, "name=\"chkTags\\$\\d\"[^>]*checked=\"checked\"[^>]*/><label[^>]*>([^<]*)</label>").Cast<Match>().Select(m => m.Groups[1].Value));
        }

        [Fact]
        public void CheckBoxListSavesTheTickedTextsJoinedAndTicksThemAgain()
        {
            Browser b = Open(site, 14);
            Assert.Equal("DarkRed", Ticked(b.Html));
            // In browse the boxes are disabled but still ticked.
            Assert.Contains("name=\"chkTags$0\" disabled=\"disabled\" checked=\"checked\"", b.Html);
            Click(b, "Edit");
            Click(b, "Post", new Dictionary<string, string> { { "chkTags$0", null }, { "chkTags$1", "on" }, { "chkTags$2", "on" } });
            // Ticked texts are saved joined with commas in list order.
            Assert.Equal("Green,Red", Col(14, "tags"));
            Assert.Equal("Green,Red", Ticked(new Browser(site).Get("Lookup.aspx", "id=14")));
            Click(b, "Edit");
            Click(b, "Post", new Dictionary<string, string> { { "chkTags$0", "on" }, { "chkTags$2", null } });
            // chkTags$1 was not posted here, yet Green stays ticked from the page and is saved.
            Assert.Equal("DarkRed,Green", Col(14, "tags"));
            Assert.Contains("DarkRed,Green</textarea>", new Browser(site).Get("Lookup.aspx", "id=14&memo=1"));
        }

        private static string Checked(string html, string name)
        {
            // The value attribute must come before checked.
            return Regex.Match(html, "name=\"" + name + "\"[^>]*value=\"([^\"]*)\" checked=\"checked\"").Groups[1].Value;
        }

        [Fact]
        public void RadioButtonListSavesTheKeyAndItsClearButtonSavesNull()
        {
            Browser b = Open(site, 15);
            Assert.Equal("M", Checked(b.Html, "rblSize"));
            Click(b, "Edit");
            Assert.Equal("M|Y", Checked(b.Html, "rblSize") + "|" + Checked(b.Html, "rblActive"));
            Click(b, "Post", new Dictionary<string, string> { { "rblSize", "L" } });
            Assert.Equal("L|Y", Col(15, "size_code") + "|" + Col(15, "active"));
            Assert.Contains("|Large|", Out(b.Html, "vt"));
            Click(b, "Edit");
            // Posting the clear button's image coordinates empties the radio list, and the Post
            // then saves NULL.
            Click(b, null, new Dictionary<string, string> { { "rblSize$btnNullStaterblSize_EEE01.x", "1" }, { "rblSize$btnNullStaterblSize_EEE01.y", "1" } });
            Assert.Equal("", Checked(b.Html, "rblSize"));
            Click(b, "Post");
            Assert.Equal(System.DBNull.Value, Col(15, "size_code"));
        }

        [Fact]
        public void ListsShowTheRecordTheQueryMovesTo()
        {
            Db.Execute("replace into lk_item values (18, 'Table', 1, 3, 'Green', 'Green', 'L', 'N', 'table', 'CZ', 'PR')");
            // Record 18 is seeded so the query can move to it.
            Browser b = Open(site, 17, "&to=18");
            Assert.Equal("DarkRed|M", Ticked(b.Html) + "|" + Checked(b.Html, "rblSize"));
            Click(b, "Next");
            Assert.Equal("Green|L", Ticked(b.Html) + "|" + Checked(b.Html, "rblSize"));
        }

        [Fact]
        public void RadioButtonListWithItsOwnItemsShowsAPlainFieldInBrowse()
        {
            Db.Execute("replace into lk_item values (20, 'Table', 1, 3, 'Green', 'Green', 'L', 'N', 'table', 'CZ', 'PR')");
            Browser b = Open(site, 19, "&to=20");
            Assert.Equal("Y", Checked(b.Html, "rblActive"));
            Click(b, "Next");
            Assert.Equal("N", Checked(b.Html, "rblActive"));
        }

        [Fact]
        public void CodeListNamedWithItsTableListsFilteredShowsAndSaves()
        {
            Browser b = Open(site, 23, "&table=lk_color.&filter=color_name%20like%20%27gr%25%27");
            Assert.Equal("(choose),Green", Options(b.Html, "cmbColor"));
            Assert.StartsWith("23|Chair|Praha|Red|", Out(b.Html, "vt"));
            Click(b, "Edit");
            Click(b, "Post", new Dictionary<string, string> { { "cmbColor", "Green" } });
            Assert.Equal(3, Col(23, "color_id"));
        }

        [Fact]
        public void RadioButtonListTakesRepeatedTexts()
        {
            Browser b = Open(site, 24, "&sizes=Small;Small;Large");
            // Repeated texts still take the keys S, M and L in order, and the record's M shows as
            // Small.
            Assert.Equal("S,M,L", string.Join(",", Regex.Matches(b.Html, "name=\"rblSize\"[^>]*value=\"(.)\"").Cast<Match>().Select(m => m.Groups[1].Value)));
            Assert.Contains("|Small|", Out(b.Html, "vt"));
        }

        // site/Reload.aspx: Close(true), the same settings and Open() in one postback
        [Fact]
        public void ControlsShowTheReopenedQueryInTheSameResponse()
        {
            Db.Execute("replace into lk_item values (21, 'Chair', 2, 1, 'Red', 'DarkRed', 'M', 'Y', 'chair', 'SK', 'KE')");
            Db.Execute("replace into lk_item values (22, 'Table', 1, 3, 'Green', 'Green', 'L', 'N', 'table', 'CZ', 'PR')");
            Browser b = new Browser(site);
            b.Get("Reload.aspx", "id=21&to=22");
            b.Post(new Dictionary<string, string> { { "btnNext", "Next" } });
            b.Post(new Dictionary<string, string> { { "btnReload", "Reload" } });
            Assert.Equal(200, b.Last.Status);
            Assert.Equal("Green|L|N", Ticked(b.Html) + "|" + Checked(b.Html, "rblSize") + "|" + Checked(b.Html, "rblActive"));
            // The page shows both reopened records' names.
            Assert.Equal(2, Regex.Matches(b.Html, ">(Chair|Table)<").Count);
            Assert.Contains(">200</span>", b.Html);
        }

        // site/Empty.aspx: the lookups and the repeater on queries with no rows are drawn empty, and enter the first record
        [Fact]
        public void LookupsAndRepeaterOnAQueryWithNoRowsEnterTheFirstRecord()
        {
            Db.Execute("delete from lk_item where name = 'First'");
            Db.Execute("delete from contact where name = 'First'");
            Browser b = new Browser(site);
            b.Get("Empty.aspx");
            Assert.Equal(200, b.Last.Status);
            // With no rows, both combos show (choose).
            Assert.Equal("(choose)|(choose)", Chosen(b.Html, "cmbColor") + "|" + Chosen(b.Html, "cmbPaint"));
            Click(b, "Insert");
            // Changing the country by an auto postback loads its regions before Brno is chosen.
            Click(b, null, new Dictionary<string, string> { { "fly$cmbComboBox_country_name", "Czechia" } }, "fly$cmbComboBox_country_name");
            Click(b, "Post", new Dictionary<string, string>
            {
                { "edName", "First" }, { "cmbColor", "Green" }, { "cmbPaint", "#003366" }, { "fly$cmbComboBox_region_name", "Brno" },
                { "edContact", "First" }, { "rep$$PHONE_1", "123" }, { "rep$$CITY_1", "Wien" }, { "rep$$PLACE_1$cmbComboBox_name", "Praha" }
            });
            // Green is key 3, and Czechia with Brno are saved as CZ and BR.
            Assert.Equal("3|#003366|CZ|BR", Db.Scalar("select concat_ws('|', color_id, paint, country_code, region_code) from lk_item where name = 'First'"));
            // The repeater row is written into the new contact: phone 123, city Wien as 3, and
            // town Praha as 2.
            Assert.Equal("123|3|2", Db.Scalar("select concat_ws('|', phone1, city1, town1) from contact where name = 'First'"));
        }

        [Fact]
        public void FlyComboBoxPostsACombinationWithNoDetailRow()
        {
            Browser b = Open(site, 25);
            Click(b, "Edit");
            // Czechia with Kosice is a combination with no detail row.
            Click(b, "Post", new Dictionary<string, string> { { "fly$cmbComboBox_country_name", "Czechia" }, { "fly$cmbComboBox_region_name", "Kosice" } });
            Assert.Equal(200, b.Last.Status);
            // The page still answers 200, and the stored keys stay SK and KE.
            Assert.Equal("SK|KE", Col(25, "country_code") + "|" + Col(25, "region_code"));
        }

        private static string Labels(string html)
        {
            // The fly combo's labels in page order, region before country.
            return string.Join(",", Regex.Matches(html, "id=\"fly_cmbComboBox_[a-z_]*\"[^>]*>([^<]*)</span>").Cast<Match>().Select(m => m.Groups[1].Value));
        }

        [Fact]
        public void FlyComboBoxCascadesWritesEveryKeyAndShowsTheTexts()
        {
            Browser b = Open(site, 16);
            Assert.Equal("Kosice,Slovakia", Labels(b.Html));
            Assert.Equal("Kosice,Slovakia", Labels(Click(b, "Show")));
            Click(b, "Edit");
            // In edit the region list holds the country's regions after (choose).
            Assert.Equal("Slovakia|(choose),Bratislava,Kosice|Kosice", Chosen(b.Html, "fly$cmbComboBox_country_name") + "|" + Options(b.Html, "fly$cmbComboBox_region_name") + "|" + Chosen(b.Html, "fly$cmbComboBox_region_name"));
            Click(b, null, new Dictionary<string, string> { { "fly$cmbComboBox_country_name", "Czechia" } }, "fly$cmbComboBox_country_name");
            // After the country changes, the region list is reloaded and (choose) is selected.
            Assert.Equal("(choose),Brno,Praha|(choose)", Options(b.Html, "fly$cmbComboBox_region_name") + "|" + Chosen(b.Html, "fly$cmbComboBox_region_name"));
            Click(b, "Post", new Dictionary<string, string> { { "fly$cmbComboBox_region_name", "Brno" } });
            Assert.Equal("CZ|BR", Col(16, "country_code") + "|" + Col(16, "region_code"));
            Assert.Equal("Brno,Czechia", Labels(b.Html));
            Click(b, "Edit");
            // Cancel discards the posted country, so the labels still show the saved Brno and
            // Czechia.
            Click(b, "Cancel", new Dictionary<string, string> { { "fly$cmbComboBox_country_name", "Slovakia" } });
            Assert.Equal("Brno,Czechia", Labels(b.Html));
        }
    }
}
