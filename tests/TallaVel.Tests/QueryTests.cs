/*
 * Exercises the data component behind Query.aspx by clicking its buttons through a Browser and
 * comparing the marker the page writes between row= and =row. The marker's pipe-separated fields
 * are read here as position, row count, state, person_id and name, with Eof or Bof appended when a
 * move runs past an end. Tests that change the person table through Db restore it in finally
 * blocks, because the three rows Anna, Boris and Cyril are shared by every test in the site
 * collection. Query-string switches pick ODBC, custom SQL, cached, read-only and parameterised
 * variants.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace TallaVel.Tests
{
    [Collection("site")]
    public class QueryTests
    {
        private readonly SiteFixture site;

        public QueryTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>
        /// Returns the marker's inner text, or an empty string when the page has none, because a
        /// failed Match yields empty group values.
        /// </summary>
        private static string Row(string html)
        {
            return Regex.Match(html, "row=(.*?)=row").Groups[1].Value;
        }

        /// <summary>
        /// Posts one button as btnName=Name, plus the txtValue and txtNote boxes when given, and
        /// returns the answer's marker; e.g. Click(b, "Find", "Cyril") posts btnFind=Find and
        /// txtValue=Cyril.
        /// </summary>
        private static string Click(Browser b, string button, string value = null, string note = null)
        {
            Dictionary<string, string> form = new Dictionary<string, string> { { "btn" + button, button } };
            if (value != null) form["txtValue"] = value;
            if (note != null) form["txtNote"] = note;
            return Row(b.Post(form));
        }

        [Fact]
        public void OpenAndBrowse()
        {
            Browser b = new Browser(site);
            Assert.Equal("0|3|sqBrowse|1|Anna", Row(b.Get("Query.aspx")));
            Assert.Equal("1|3|sqBrowse|2|Boris", Click(b, "Next"));
            Assert.Equal("2|3|sqBrowse|3|Cyril", Click(b, "Last"));
            // Next on the last row leaves the position at 2 and flags Eof; Prior on the first row
            // likewise keeps 0 and flags Bof.
            Assert.Equal("2|3|sqBrowse|3|Cyril|Eof", Click(b, "Next"));
            Assert.Equal("1|3|sqBrowse|2|Boris", Click(b, "Prior"));
            Assert.Equal("0|3|sqBrowse|1|Anna", Click(b, "First"));
            Assert.Equal("0|3|sqBrowse|1|Anna|Bof", Click(b, "Prior"));
            Assert.Equal("2|3|sqBrowse|3|Cyril", Click(b, "Find", "Cyril"));
            // FindPK searches by key, here person_id 2, where Find matched by name.
            Assert.Equal("1|3|sqBrowse|2|Boris", Click(b, "FindPK", "2"));
        }

        [Fact]
        public void ReOpenAndHardRefreshKeepTheRowAndSeeNewData()
        {
            Browser b = new Browser(site);
            b.Get("Query.aspx");
            Click(b, "Last");
            Db.Execute("update person set name = 'Cyril II' where person_id = 3");
            try
            {
                // ReOpen reads the table again but stays at position 2, which now shows the
                // updated name.
                Assert.Equal("2|3|sqBrowse|3|Cyril II", Click(b, "ReOpen"));
                Click(b, "Prior");
                Db.Execute("update person set name = 'Boris II' where person_id = 2");
                // Hard refresh, taken at position 1, does the same for Boris, and the Next after
                // it shows both updates kept.
                Assert.Equal("1|3|sqBrowse|2|Boris II", Click(b, "Hard"));
                Assert.Equal("2|3|sqBrowse|3|Cyril II", Click(b, "Next"));
            }
            finally
            {
                Db.Execute("update person set name = 'Cyril' where person_id = 3");
                Db.Execute("update person set name = 'Boris' where person_id = 2");
            }
        }

        [Fact]
        public void InsertEditPostCancelDeleteReachTheTable()
        {
            Browser b = new Browser(site);
            b.Get("Query.aspx");
            Click(b, "Insert");
            string row = Click(b, "Post", "Dana", "new");
            // After Post the count has grown to 4 and the new row is current; its person_id is
            // whatever the insert produced.
            Assert.Matches(@"\|4\|sqBrowse\|\d+\|Dana$", row);
            string id = row.Split('|')[3];
            // The page logs event names into its HTML, and an insert must fire them in this order.
            Assert.Contains("AfterInsert;BeforePost;AfterPost;", b.Html);
            Assert.Equal("Dana", Db.Scalar("select name from person where person_id = " + id));
            // Passes only when the generated id is at least 100; otherwise the failure message
            // shows the id itself.
            Assert.Equal("seq", int.Parse(id) >= 100 ? "seq" : id);

            Click(b, "Edit");
            // The note holds non-ASCII letters to check that the text reaches the table unchanged.
            Click(b, "Post", "Dana B", "upravené čť");
            Assert.Equal("upravené čť", Db.Scalar("select note from person where person_id = " + id));
            // The photo column, read back through a utf8mb4 conversion, is expected to carry the
            // same text as the note.
            Assert.Equal("upravené čť", Db.Scalar("select convert(photo using utf8mb4) from person where person_id = " + id));

            Click(b, "Edit");
            Click(b, "Cancel");
            Assert.Contains("BeforeCancel;AfterCancel;", b.Html);

            // Delete removes the row from the table, and the marker's count drops back to 3.
            Click(b, "Delete");
            Assert.Null(Db.Scalar("select name from person where person_id = " + id));
            Assert.Equal("3", Row(b.Html).Split('|')[1]);
        }

        [Fact]
        public void CustomSqlInsertEditDelete()
        {
            Browser b = new Browser(site);
            // sqledit=1 switches the page to its custom SQL statements; insert, edit and delete
            // must still reach the table.
            b.Get("Query.aspx", "sqledit=1");
            Click(b, "Insert");
            string id = Click(b, "Post", "Emil", "custom").Split('|')[3];
            Assert.Equal("custom", Db.Scalar("select note from person where person_id = " + id));
            Click(b, "Edit");
            Click(b, "Post", "Emil", "custom edit");
            Assert.Equal("custom edit", Db.Scalar("select note from person where person_id = " + id));
            Click(b, "Delete");
            Assert.Null(Db.Scalar("select name from person where person_id = " + id));
        }

        [Fact]
        public void AutomaticRefreshAndRefreshReadTheTableAgain()
        {
            Browser b = new Browser(site);
            // With interval=0 the table is read again on later moves, so Prior already shows Anna
            // II without any refresh button.
            b.Get("Query.aspx", "interval=0");
            Db.Execute("update person set name = 'Anna II' where person_id = 1");
            try
            {
                Assert.Equal("1|3|sqBrowse|2|Boris", Click(b, "Next"));
                Assert.Equal("0|3|sqBrowse|1|Anna II", Click(b, "Prior"));
                b = new Browser(site);
                // This browser opens while the name is Anna II and has no interval, so after the
                // row is restored it keeps showing Anna II until Refresh.
                b.Get("Query.aspx");
                Db.Execute("update person set name = 'Anna' where person_id = 1");
                Assert.Equal("0|3|sqBrowse|1|Anna II", Click(b, "First"));
                Assert.Equal("0|3|sqBrowse|1|Anna", Click(b, "Refresh"));
            }
            finally
            {
                Db.Execute("update person set name = 'Anna' where person_id = 1");
            }
        }

        [Fact]
        public void OdbcOpensAndPostsARecord()
        {
            Browser b = new Browser(site);
            // odbc=1 opens the same table through ODBC and must give the same first row.
            Assert.Equal("0|3|sqBrowse|1|Anna", Row(b.Get("Query.aspx", "odbc=1")));
            Click(b, "Insert");
            string id = Click(b, "Post", "Odbc", "via odbc").Split('|')[3];
            Assert.Equal("via odbc", Db.Scalar("select note from person where person_id = " + id));
            Db.Execute("delete from person where person_id = " + id);
        }

        [Fact]
        public void FindTakesANameWithAQuote()
        {
            // The doubled quote is SQL escaping, so the stored name is O'Hara; Find must take the
            // raw quote, and the row lands at position 3 of 4.
            Db.Execute("insert into person (person_id, name) values (901, 'O''Hara')");
            try
            {
                Browser b = new Browser(site);
                b.Get("Query.aspx");
                Assert.Equal("3|4|sqBrowse|901|O'Hara", Click(b, "Find", "O'Hara"));
            }
            finally
            {
                Db.Execute("delete from person where person_id = 901");
            }
        }

        [Fact]
        public void FindADecimalUnderACultureWithADecimalComma()
        {
            Browser b = new Browser(site);
            b.Get("Query.aspx");
            Click(b, "Last");
            // 1200,5 is written with a decimal comma; the page is expected to read it as 1200.5
            // and move from the last row back to Anna's.
            Assert.Equal("0|3|sqBrowse|1|Anna", Click(b, "FindNum", "1200,5"));
        }

        // Cached: the table kept in Cache, which the requests of all users take
        [Fact]
        public void CachedQueryPostsOnceWhileAnotherUserIsInARequest()
        {
            Browser a = new Browser(site), b = new Browser(site);
            try
            {
                // Browser a opens the cached query and posts one row first, so the table kept in
                // Cache is loaded and changed before b joins.
                a.Get("Query.aspx", "cached=1");
                Click(a, "Insert");
                Click(a, "Post", "Cached A", "");
                b.Get("Query.aspx", "cached=1");
                Click(b, "Insert");
                // Wait keeps a's request busy on another thread; the half-second sleep gives it
                // time to start before b posts.
                Task wait = Task.Run(() => Click(a, "Wait"));
                Thread.Sleep(500);
                // b's post must go through while a is still inside its request.
                Assert.EndsWith("|Cached B", Click(b, "Post", "Cached B", ""));
                wait.Wait();
                // 1L because the count comes back boxed as a 64-bit integer and Equal compares the
                // two values as objects.
                Assert.Equal(1L, Db.Scalar("select count(*) from person where name = 'Cached B'"));
            }
            finally
            {
                Db.Execute("delete from person where name like 'Cached %'");
            }
        }

        [Fact]
        public void ReadOnlyQueryAlertsInsteadOfEditing()
        {
            Browser b = new Browser(site);
            b.Get("Query.aspx", "readonly=1");
            // Edit on a read-only query keeps the state at sqBrowse and only emits the alert.
            Assert.Equal("0|3|sqBrowse|1|Anna", Click(b, "Edit"));
            Assert.Contains("alert('Query is in ReadOnly state, can not be edited !');", b.Html);
        }

        [Fact]
        public void SelectParameterFiltersTheRows()
        {
            Browser b = new Browser(site);
            // The query string carries minid=2 and the URL-encoded clause " where person_id >=
            // @minid", so only Boris and Cyril remain: count 2, Boris first.
            Assert.Equal("0|2|sqBrowse|2|Boris", Row(b.Get("Query.aspx", "minid=2&where=%20where%20person_id%20%3E%3D%20%40minid")));
        }
    }
}
