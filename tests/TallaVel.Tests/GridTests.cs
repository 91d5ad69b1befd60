/*
 * Exercises PxSuperGrid on SuperGrid.aspx and GridMaster.aspx and PxSmartGrid on SmartGrid.aspx by
 * posting through a Browser and reading the returned HTML with regex helpers. The helpers read row
 * ids, row cells, editor values and postback targets, plus a row=...=row line the page prints with
 * the position, state and name of the current record. Click finds an image button inside one row
 * or in the navigator, and prefixes extra field names with the editing row's naming container.
 * Gadget reads the table directly, and tests that write restore the gadget row in finally.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace TallaVel.Tests
{
    [Collection("site")]
    public class GridTests
    {
        private readonly SiteFixture site;

        public GridTests(SiteFixture site)
        {
            this.site = site;
        }

        // the ids of the PxSuperGrid's rows in their order
        private static string Ids(string html)
        {
            // Each id is shown in a span whose id ends in _id_ and a number; the captured text is
            // the record id, so the result is the page's ids in row order.
            return string.Join(",", Regex.Matches(html, "_id_\\d+\"[^>]*>(\\d+)<").Cast<Match>().Select(m => m.Groups[1].Value));
        }

        // the texts of the cells of the PxSuperGrid's row of the id (or the tr of the given style)
        private static string Row(string html, string id, string style = "[^\"]*")
        {
            // The tempered token (?:(?!</tr>).)*? stops the match from running past a row end, so
            // the id cell found belongs to the captured row. The style argument picks highlighted
            // rows, and no match returns an empty string.
            string tr = Regex.Match(html, "<tr style=\"" + style + "\">((?:(?!</tr>).)*?_id_\\d+\"[^>]*>" + id + "<.*?)</tr>", RegexOptions.Singleline).Groups[1].Value;
            // Skip(1) drops each row's first cell; tags are stripped but entities such as &amp;
            // stay encoded.
            return string.Join("|", Regex.Matches(tr, "<td[^>]*>(.*?)</td>", RegexOptions.Singleline).Cast<Match>().Skip(1).Select(m => Regex.Replace(m.Groups[1].Value, "<[^>]*>", "")));
        }

        private static string Text(string html, string name)
        {
            // Matches an input whose value attribute comes before its name, and whose name ends
            // with $ plus the given column.
            return Regex.Match(html, "value=\"([^\"]*)\" name=\"[^\"]*\\$" + Regex.Escape(name) + "\"").Groups[1].Value;
        }

        // the postback target of the link showing the text
        private static string Link(string html, string text)
        {
            // Quotes in the href are encoded as &#39;, so the target is read between them. The
            // result is posted as the event target.
            return Regex.Match(html, "__doPostBack\\(&#39;([^&]*)&#39;,&#39;&#39;\\)\"[^>]*>" + Regex.Escape(text) + "<").Groups[1].Value;
        }

        // clicks the image button of the title, in the row of the id or (id null) in the navigator; name=value pairs posted with it
        private static string Click(Browser b, string id, string title, params string[] values)
        {
            // A null id searches the whole page, which reaches the navigator's buttons; an id
            // limits the search to that row's tr.
            string scope = id == null ? b.Html : Regex.Match(b.Html, "<tr[^>]*>((?:(?!</tr>).)*?_id_\\d+\"[^>]*>" + id + "<.*?)</tr>", RegexOptions.Singleline).Value;
            string name = Regex.Match(scope, "name=\"([^\"]*)\" [^>]*title=\"" + title + "\"").Groups[1].Value;
            Dictionary<string, string> form = new Dictionary<string, string> { { name + ".x", "1" }, { name + ".y", "1" } };
            // The first input with a width style gives the editing row's container, e.g.
            // grid$ctl03$, so a value for price is posted as grid$ctl03$price. With no editor
            // shown the prefix is empty.
            string row = Regex.Match(b.Html, "name=\"(grid\\$ctl\\d+\\$)[^\"]*\" id=\"[^\"]*\" style=\"width").Groups[1].Value;
            // The values come as name, value pairs; an odd count throws on values[i + 1].
            for (int i = 0; i < values.Length; i += 2)
                form[row + values[i]] = values[i + 1];
            return b.Post(form);
        }

        private static string State(string html)
        {
            // The first number is a zero-based position: Ink, id 9, is at 8 and File, id 6, at 5.
            return Regex.Match(html, "row=(.*?)=row").Groups[1].Value;
        }

        private static string Gadget(int id)
        {
            // NULL columns show as - and active is always included. Scalar gives null when no
            // gadget has the id, as the Delete test expects.
            return (string)Db.Scalar("select concat_ws('|', name, ifnull(made, '-'), ifnull(price, '-'), ifnull(id_city, '-'), active) from gadget where id = " + id);
        }

        [Fact]
        public void SuperGridBrowsesSortsPagesAndSelects()
        {
            Browser b = new Browser(site);
            string html = b.Get("SuperGrid.aspx");
            // The first page shows 7 of the 9 gadgets.
            Assert.Equal("1,2,3,4,5,6,7", Ids(html));
            Assert.Contains(">Gadget</a>", html);
            Assert.Contains("<span><b>price</b></span>", html);
            Assert.Equal("1|Anvil|01.03.2020|10.50|Bratislava|Y", Row(html, "1"));
            // The name is HTML-encoded in the cell.
            Assert.Equal("2|Bolt &amp; &lt;Nut&gt;|02.04.2021|0.20|Praha|Y", Row(html, "2"));
            Assert.Contains("Records:</font></b> 9 ", html);
            Assert.Contains("images/edit.gif", html);

            // The first click on the Gadget header sorts by name ascending, which here is the same
            // as id order.
            Assert.Equal("1,2,3,4,5,6,7", Ids(b.Post(new Dictionary<string, string>(), Link(html, "Gadget"))));
            html = b.Post(new Dictionary<string, string>(), Link(b.Html, "Gadget"));
            // The second click reverses the order, and this page shows the last two rows of the
            // descending order.
            Assert.Equal("2,1", Ids(html));
            Assert.Equal("9,8,7,6,5,4,3", Ids(b.Post(new Dictionary<string, string>(), Link(html, "[ 1 ]"))));
            // After going back to page 1, the current record is the first row shown, Ink at
            // position 8.
            Assert.Equal("8|sqBrowse|Ink", State(b.Html));

            html = Click(b, "6", "Select");
            Assert.Equal("5|sqBrowse|File", State(html));
            Assert.Contains("events=Selected;=events", html);
            // The selected row is drawn with a yellow background.
            Assert.Equal("6|File|05.07.2018|3.30|Praha|Y", Row(html, "6", "background-color:Yellow;"));
        }

        [Fact]
        public void SuperGridUpdatesAValidRowOnlyAndKeepsReadOnlyColumns()
        {
            Browser b = new Browser(site);
            // With ro=id,name, both columns stay labels in edit.
            b.Get("SuperGrid.aspx", "ro=id,name");
            string html = Click(b, "2", "Edit");
            Assert.Equal("0.20", Text(html, "price"));
            Assert.Contains("checked=\"checked\"", html);

            // An invalid price is refused; the row stays in sqEdit and keeps every posted or shown
            // value.
            html = Click(b, "2", "Update", "price", "abc");
            Assert.Matches("imgErrorEdt_price_\\d+\" title=\"[^\"]*Enter a valid decimal number", html);
            Assert.Matches("_id_\\d+\" style=[^>]*>2</span>", html);
            Assert.Contains(">Bolt &amp; &lt;Nut&gt;</span>", html);
            Assert.Equal("abc", Text(html, "price"));
            Assert.Contains("<option selected=\"selected\" value=\"Praha\">", html);
            Assert.Contains("checked=\"checked\"", html);
            Assert.Equal("1|sqEdit|Bolt & <Nut>", State(html));
            try
            {
                // The city is posted by text, and Gadget shows it saved as key 3, with the date
                // stored as 2020-12-31.
                html = Click(b, "2", "Update", "price", "0.30", "made", "31.12.2020", "id_city", "Wien");
                Assert.Equal("2|Bolt &amp; &lt;Nut&gt;|31.12.2020|0.30|Wien|Y", Row(html, "2"));
                Assert.Equal("Bolt & <Nut>|2020-12-31|0.30|3|Y", Gadget(2));

                Click(b, "2", "Edit");
                // Cancel discards the posted price 9 and returns the query to sqBrowse.
                html = Click(b, "2", "Cancel", "price", "9");
                Assert.Equal("2|Bolt &amp; &lt;Nut&gt;|31.12.2020|0.30|Wien|Y", Row(html, "2"));
                Assert.Equal("1|sqBrowse|Bolt & <Nut>", State(html));
            }
            finally
            {
                Db.Execute("update gadget set name = 'Bolt & <Nut>', made = '2021-04-02', price = 0.20, id_city = 2 where id = 2");
            }
        }

        [Fact]
        public void SuperGridInsertsFromTheSequenceAndDeletes()
        {
            Browser b = new Browser(site);
            b.Get("SuperGrid.aspx", "ro=id");
            // Insert is a header link, so it is posted as an event target, not as an image button.
            string html = b.Post(new Dictionary<string, string>(), Link(b.Html, "Insert"));
            string id = Regex.Match(html, "_id_\\d+\" [^>]*>(\\d+)</span>").Groups[1].Value;
            // The new id comes from a sequence, asserted only to be at least 100.
            Assert.True(int.Parse(id) >= 100);
            html = Click(b, id, "Update", "name", "Newbie", "made", "", "price", "");
            // Empty date and price are saved as NULL; the city key 1 and active N are what the
            // grid wrote for the fields not posted.
            Assert.Equal("Newbie|-|-|1|N", Gadget(int.Parse(id)));
            // The new row is shown after 8 and 9, on the last page.
            Assert.Equal("8,9," + id, Ids(html));

            Assert.Contains("onclick=\"return confirm(&#39;Delete this record?&#39;);\"", html);
            html = Click(b, id, "Delete");
            // After Delete no gadget row is left, so Scalar returns null.
            Assert.Null(Gadget(int.Parse(id)));
            Assert.Equal("8,9", Ids(html));
        }

        [Fact]
        public void SuperGridRedirectsToTheInfoAndEditForms()
        {
            foreach (string title in new[] { "Information", "Edit", "Insert" })
            {
                Browser b = new Browser(site);
                // SEDIO lists the buttons to show; with form=Edit.aspx, Edit and Insert redirect
                // to Edit.aspx and Information to Info.aspx.
                b.Get("SuperGrid.aspx", "buttons=SEDIO&form=Edit.aspx");
                if (title == "Insert")
                    b.Post(new Dictionary<string, string>(), Link(b.Html, "Insert"));
                else
                    Click(b, "3", title);
                Assert.Equal(302, b.Last.Status);
                Assert.EndsWith(title == "Information" ? "/Info.aspx" : "/Edit.aspx", b.Last.Location);
            }
        }

        [Fact]
        public void SuperGridMultiSelectsAndHighlightsTheFilteredRows()
        {
            Browser b = new Browser(site);
            string html = b.Get("SuperGrid.aspx", "multi=1&filter=price > 10");
            Assert.Equal("1,2,3,4,5,6,7", Ids(html));
            // Rows matching filter=price > 10 are drawn SkyBlue: Drill at 55.00 is, and Clamp at
            // 7.00 is not. The leading empty cell is the row's checkbox.
            Assert.Equal("|4|Drill|04.06.2022|55.00|Bratislava|Y", Row(html, "4", "background-color:SkyBlue;"));
            Assert.Equal("", Row(html, "3", "background-color:SkyBlue;"));
            Assert.Matches("Unselect</a><a [^>]*>Insert</a>", html);

            // ctl03 and ctl05 hold the checkboxes of the second and fourth rows, ids 2 and 4, as
            // the events line shows.
            html = b.Post(new Dictionary<string, string> { { "grid$ctl03$ctl00", "on" }, { "grid$ctl05$ctl00", "on" }, { "btnSelected", "Selected" } });
            Assert.Contains("events=2,4,=events", html);
            Assert.Equal(2, Regex.Matches(html, "type=\"checkbox\" name=\"grid\\$ctl0[35]\\$ctl00\" checked").Count);
            html = b.Post(new Dictionary<string, string>(), Link(html, "Unselect"));
            Assert.DoesNotContain("checked=", html);
        }

        [Fact]
        public void SuperGridFollowsANavigatorOnTheSameQuery()
        {
            Browser b = new Browser(site);
            // Only the listed fields are shown, with id last, as the Row assert after Post shows.
            b.Get("SuperGrid.aspx", "fields=name;made;id_city;id");
            // The navigator's Next moves from position 0 to 1, and the grid highlights that
            // record's row.
            string html = Click(b, null, "Next");
            Assert.Equal("1|sqBrowse|Bolt & <Nut>", State(html));
            Assert.StartsWith("Bolt", Row(html, "2", "background-color:Yellow;"));

            html = Click(b, null, "Edit");
            // The value attribute is HTML-encoded, so it is decoded before comparing.
            Assert.Equal("Bolt & <Nut>", System.Web.HttpUtility.HtmlDecode(Text(html, "name")));
            try
            {
                html = Click(b, null, "Post", "name", "Bolt 2", "made", "01.02.2003", "id_city", "Wien");
                Assert.Equal("1|sqBrowse|Bolt 2", State(html));
                Assert.Equal("Bolt 2|01.02.2003|Wien|2", Row(html, "2"));
                // Price was not among the shown fields and keeps 0.20.
                Assert.Equal("Bolt 2|2003-02-01|0.20|3|Y", Gadget(2));
            }
            finally
            {
                Db.Execute("update gadget set name = 'Bolt & <Nut>', made = '2021-04-02', id_city = 2 where id = 2");
            }
        }

        [Fact]
        public void SuperGridSavesARowWhoseQueryHasALinkColumn()
        {
            Browser b = new Browser(site);
            b.Get("SuperGrid.aspx", "link=1");
            string html = Click(b, "3", "Edit");
            // The link column is rendered as raw anchor HTML, and no editor is named after it.
            Assert.Contains("<a href='docs/3.pdf'>Clamp</a></span>", html);
            Assert.DoesNotContain("$doclink\"", html);
            try
            {
                html = Click(b, null, "Update", "name", "Clamp 2");
                // The last cell is the link column, now showing the new name.
                Assert.Equal("3|Clamp 2|03.05.2019|7.00|Wien|Y|Clamp 2", Row(html, "3"));
                Assert.Equal("Clamp 2|2019-05-03|7.00|3|Y", Gadget(3));

                Click(b, null, "Edit");
                html = Click(b, null, "Post", "name", "Clamp 3");
                // Posting through the navigator leaves position 2, which is gadget 3.
                Assert.Equal("2|sqBrowse|Clamp 3", State(html));
                Assert.Equal("Clamp 3|2019-05-03|7.00|3|Y", Gadget(3));
            }
            finally
            {
                Db.Execute("update gadget set name = 'Clamp' where id = 3");
            }
        }

        [Fact]
        public void SuperGridRaisesACommandOnceAndSavesAListKeyAndADateAsValidated()
        {
            Browser b = new Browser(site);
            b.Get("SuperGrid.aspx", "ro=id&valid=1");
            // The page prints each grid command it sees, and Edit appears exactly once.
            Assert.Contains("commands=Edit;=commands", Click(b, "2", "Edit"));
            try
            {
                // The date has spaces after its dots and is still read as 2020-12-31.
                string html = Click(b, "2", "Update", "id_city", "Wien", "made", "31. 12. 2020");
                Assert.Contains("commands=Update;=commands", html);
                Assert.Equal("Bolt & <Nut>|2020-12-31|0.20|3|Y", Gadget(2));
            }
            finally
            {
                Db.Execute("update gadget set made = '2021-04-02', id_city = 2 where id = 2");
            }
        }

        [Fact]
        public void SuperGridsInAMasterPageEditACheckFieldAndPageAPlainTable()
        {
            Browser b = new Browser(site);
            string html = b.Get("GridMaster.aspx");
            // The plain table in the master page shows five rows per page, so the sixth is on page
            // 2.
            Assert.Contains("<td>5</td>", html);
            Assert.DoesNotContain("<td>6</td>", html);
            Assert.Contains("[ 3 ]", html);
            // Inside the master page, names get the ctl00$main$ prefix; a checked active field
            // becomes a checked checkbox editor.
            Assert.Matches("type=\"checkbox\" name=\"ctl00\\$main\\$grid\\$ctl02\\$active\" checked=\"checked\"", Click(b, null, "Edit"));
        }

        // the PxSmartGrid's table: rows " / " between them, cells "|" between them, tags left out
        private static string Grid(string html, string id)
        {
            // Rows are found by <tr, and cells by a non-Singleline match, so a cell spanning lines
            // is skipped.
            string table = Regex.Match(html, "<table id=\"" + id + "\".*?</table>", RegexOptions.Singleline).Value;
            return string.Join(" / ", Regex.Matches(table, "<tr.*?</tr>", RegexOptions.Singleline).Cast<Match>().Select(tr =>
                string.Join("|", Regex.Matches(tr.Value, "<td[^>]*>(.*?)</td>").Cast<Match>().Select(td => Regex.Replace(td.Groups[1].Value, "<[^>]*>", "").Replace("&nbsp;", " ").Trim()))));
        }

        private static string Page(Browser b, string id, int page)
        {
            // The event target has the same form as the pager links, e.g. $sgQuery$SmartPager$01_3
            // with argument 3.
            return b.Post(new Dictionary<string, string>(), "$" + id + "$SmartPager$01_" + page, page.ToString());
        }

        [Fact]
        public void SmartGridShowsABoundQueryInPagesCardsAndColumns()
        {
            Browser b = new Browser(site);
            string html = b.Get("SmartGrid.aspx");
            // sgQuery shows 4 of 9 rows per page, so there are 3 pages, and the current page is
            // written as Page 1.
            Assert.Equal("id|Gadget|price / 1|Anvil|10.50 / 2|Bolt &amp; &lt;Nut&gt;|0.20 / 3|Clamp|7.00 / 4|Drill|55.00 / Page 1 [ 2 ] [ 3 ]", Grid(html, "sgQuery"));
            Assert.Contains("<b>55.00</b>", html);
            // Cards show 2 records per page (5 pages), and sgCols puts 2 records in each table
            // row.
            Assert.Equal("Card 1 / id|1 / name|Anvil / Card 2 / id|2 / name|Bolt &amp; &lt;Nut&gt; / Page 1 [ 2 ] [ 3 ] [ 4 ] [ 5 ]", Grid(html, "sgCards"));
            Assert.Equal("1|Anvil|2|Bolt &amp; &lt;Nut&gt; / 3|Clamp|4|Drill / Page 1 [ 2 ] [ 3 ]", Grid(html, "sgCols"));
            Assert.Contains("href=\"javascript:__doPostBack('$sgQuery$SmartPager$01_3','3')\"", html);
            Assert.Contains("__doPostBack = function", html);
            // Calc prints the zero-based page and the page count: 0/3 here, 2/3 after moving to
            // page 3.
            Assert.Contains("Calc0/3;", html);

            html = Page(b, "sgQuery", 3);
            Assert.Equal("id|Gadget|price / 9|Ink|1.25 / [ 1 ] [ 2 ] Page 3", Grid(html, "sgQuery"));
            // Paging one grid leaves the other grids on their first page.
            Assert.StartsWith("Card 1 / id|1 /", Grid(html, "sgCards"));
            Assert.Contains("Calc2/3;", html);
            // A new GET starts sgQuery on page 1 again.
            Assert.StartsWith("id|Gadget|price / 1|Anvil", Grid(b.Get("SmartGrid.aspx"), "sgQuery"));
        }

        [Fact]
        public void SmartGridShowsDatesInTheCultureFormat()
        {
            // Gadget 1, made 2020-03-01, reads 03/01/2020 here against 01.03.2020 in the super
            // grid.
            Assert.StartsWith("made / 03/01/2020 /", Grid(new Browser(site).Get("SmartGrid.aspx"), "sgMade"));
        }

        [Fact]
        public void SmartGridReadsItsOwnSqlFromTheFirstRequest()
        {
            Browser b = new Browser(site);
            string html = b.Get("SmartGrid.aspx");
            Assert.Equal("id|name / 1|Anvil / 2|Bolt &amp; &lt;Nut&gt; / 3|Clamp / 4|Drill / Page 1 [ 2 ] [ 3 ]", Grid(html, "sgSql"));
            // One card per page gives 9 pages.
            Assert.Equal("id|1 / name|Anvil / Page 1 [ 2 ] [ 3 ] [ 4 ] [ 5 ] [ 6 ] [ 7 ] [ 8 ] [ 9 ]", Grid(html, "sgSqlCards"));
            Assert.Equal("id|name / 5|Easel / 6|File / 7|Gauge / 8|Hammer / [ 1 ] Page 2 [ 3 ]", Grid(Page(b, "sgSql", 2), "sgSql"));
            Assert.StartsWith("id|9 / name|Ink /", Grid(Page(b, "sgSqlCards", 9), "sgSqlCards"));
        }

        [Fact]
        public void SmartGridLeavesTheSharedQueryWhereItIs()
        {
            Browser b = new Browser(site);
            b.Get("SmartGrid.aspx");
            // The SmartGrids here share a query, and btnSort leaves it on position 0 at Anvil.
            Assert.Equal("0|sqBrowse|Anvil", State(b.Post(new Dictionary<string, string> { { "btnSort", "Sort" } })));
            try
            {
                string html = b.Post(new Dictionary<string, string> { { "btnEdit", "Edit" } });
                Assert.Equal("1|Pending|9|Ink / 8|Hammer|7|Gauge / Page 1 [ 2 ] [ 3 ]", Grid(html, "sgCols"));
                html = Page(b, "sgQuery", 3);
                Assert.Equal("id|Gadget|price / 2|Bolt &amp; &lt;Nut&gt;|0.20 / [ 1 ] [ 2 ] Page 3", Grid(html, "sgQuery"));
                // Paging sgQuery neither posts nor moves the shared query: it is still at position
                // 0 in edit with the unsaved name.
                Assert.Equal("0|sqEdit|Pending", State(html));
                // The edited name Pending is not written, and the table keeps Anvil.
                Assert.Equal("Anvil", Db.Scalar("select name from gadget where id = 1"));
                Assert.Single(Regex.Matches(html, "Scroll;"));
            }
            finally
            {
                Db.Execute("update gadget set name = 'Anvil' where id = 1");
            }
        }

        [Fact]
        public void SmartGridKeepsItsStateApartFromAGridOfTheSameIdOnAnotherPage()
        {
            Browser b = new Browser(site);
            b.Get("SmartGrid.aspx");
            // Another page is processed with the same session cookie between the two requests.
            site.Host.Process("GridMaster.aspx", "", null, b.Last.Cookies[0].Split(';')[0]);
            // sgSql's second page is still its own rows.
            Assert.Equal("id|name / 5|Easel / 6|File / 7|Gauge / 8|Hammer / [ 1 ] Page 2 [ 3 ]", Grid(Page(b, "sgSql", 2), "sgSql"));
        }

        [Fact]
        public void SmartGridWithNoRowsClosesItsConnection()
        {
            Browser b = new Browser(site);
            b.Get("GridMaster.aspx");
            // Any connection left open per request would raise this count over the five GETs.
            object before = Db.Scalar("select count(*) from information_schema.processlist");
            for (int i = 0; i < 5; i++)
                b.Get("GridMaster.aspx");
            Assert.Equal(before, Db.Scalar("select count(*) from information_schema.processlist"));
        }
    }
}
