/*
 * Drives Editors.aspx through Browser, clicking PxDbNavigator image buttons and posting field
 * values, then checks the rendered editors and the person table. Helpers read one button, input or
 * value out of the last page, and Events reads the events=...=events marker the page writes. Tests
 * that change data either work on their own row 900 made by OnOwnRow or restore the seeded names
 * in finally, because tests in the site collection share one database. Query-string switches such
 * as hard, filter, enc, check and late select variants of the page.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace TallaVel.Tests
{
    // PxDbNavigator and the bound editors on site/Editors.aspx (table person).
    [Collection("site")]
    public class EditorTests
    {
        private readonly SiteFixture site;

        public EditorTests(SiteFixture site)
        {
            this.site = site;
        }

        // the navigator's image button with this title
        private static string Button(Browser b, string title)
        {
            // The title is matched literally inside the tag. An empty string comes back when no
            // image button carries that title.
            return Regex.Match(b.Html, "<input type=\"image\"[^>]*title=\"" + title + "\"[^>]*>").Value;
        }

        private static string Nav(Browser b, string title, Dictionary<string, string> form = null)
        {
            // An image button posts as name.x and name.y coordinates, so adding both makes the
            // page see a click on that button. A form passed in is reused, so field values travel
            // with the click.
            string name = Regex.Match(Button(b, title), "name=\"([^\"]*)\"").Groups[1].Value;
            form = form ?? new Dictionary<string, string>();
            form[name + ".x"] = "1";
            form[name + ".y"] = "1";
            return b.Post(form);
        }

        private static string Input(Browser b, string id)
        {
            // Matches both input and textarea tags, so one helper covers text boxes, check boxes
            // and memo editors.
            return Regex.Match(b.Html, "<(input|textarea)[^>]*id=\"" + id + "\"[^>]*>").Value;
        }

        private static string Value(Browser b, string id)
        {
            // A textarea's value is its body, taken after an optional leading line break. Other
            // controls fall back to the value attribute, and a missing control yields an empty
            // string.
            Match m = Regex.Match(b.Html, "<textarea[^>]*id=\"" + id + "\"[^>]*>\r?\n?(.*?)</textarea>", RegexOptions.Singleline);
            return m.Success ? m.Groups[1].Value : Regex.Match(Input(b, id), "value=\"([^\"]*)\"").Groups[1].Value;
        }

        private static string Events(Browser b)
        {
            // The page prints the events it handled between events= and =events, for example
            // nav:nbLast;.
            return Regex.Match(b.Html, "events=(.*?)=events").Groups[1].Value;
        }

        // a row of its own at the end of the table, the browser on it
        private Browser OnOwnRow(string query = "", string note = "'z'")
        {
            // Row 900 comes after the seeded rows, so Last lands on it, and the assert checks
            // this. note is inserted as an SQL literal: 'z' by default, or null for a NULL note.
            // Callers delete the row in finally.
            Db.Execute("insert into person (person_id, name, note, born, active) values (900, 'Zed', " + note + ", '1990-02-03', 'Y')");
            Browser b = new Browser(site);
            b.Get("Editors.aspx", query);
            Nav(b, "Last");
            Assert.Equal("900", Value(b, "edId"));
            return b;
        }

        [Fact]
        public void NavigatorBrowsesInsertsEditsDeletesAndRefreshes()
        {
            Browser b = new Browser(site);
            b.Get("Editors.aspx");
            try
            {
                // On the first record, Anna, First and Prior show disabled d_ images while Next is
                // enabled. Delete asks for confirmation on the client.
                Assert.Equal("Anna", Value(b, "edName"));
                Assert.Contains("d_first.png", Button(b, "First"));
                Assert.Contains("disabled=\"disabled\"", Button(b, "First"));
                Assert.Contains("d_previous.png", Button(b, "Prior"));
                Assert.Contains("/next.png", Button(b, "Next"));
                Assert.Contains("d_post.png", Button(b, "Post"));
                Assert.Contains("onclick=\"return confirm(&#39;Delete this record?&#39;);\"", Button(b, "Delete"));

                // On the last record Next and Last switch to their disabled images, First becomes
                // enabled, and the page logs the nbLast event.
                Nav(b, "Last");
                Assert.Equal("Cyril", Value(b, "edName"));
                Assert.Equal("nav:nbLast;", Events(b));
                Assert.Contains("d_next.png", Button(b, "Next"));
                Assert.Contains("d_last.png", Button(b, "Last"));
                Assert.Contains("/first.png", Button(b, "First"));

                // Insert enables Post and Cancel, disables Edit and makes the name editable. The
                // new id is read from edId before posting so the row can be checked afterwards.
                Nav(b, "Insert");
                Assert.Contains("/post.png", Button(b, "Post"));
                Assert.Contains("/cancel.png", Button(b, "Cancel"));
                Assert.Contains("d_edit.png", Button(b, "Edit"));
                Assert.DoesNotContain("readonly", Input(b, "edName"));
                string id = Value(b, "edId");
                Nav(b, "Post", new Dictionary<string, string> { { "edName", "Nav" } });
                Assert.Equal("Nav", Db.Scalar("select name from person where person_id = " + id));

                Nav(b, "Edit");
                Nav(b, "Post", new Dictionary<string, string> { { "edName", "Nav B" } });
                Assert.Equal("Nav B", Db.Scalar("select name from person where person_id = " + id));
                Assert.Contains("readonly", Input(b, "edName"));

                // Delete removes the inserted row, and the navigator shows Cyril again.
                Nav(b, "Delete");
                Assert.Null(Db.Scalar("select name from person where person_id = " + id));
                Assert.Equal("Cyril", Value(b, "edName"));

                // A change made behind the page is not shown until Refresh reads the data again.
                // The hard=1 variant must see such a change too, on its first record.
                Db.Execute("update person set name = 'Cyril N' where person_id = 3");
                Assert.Equal("Cyril", Value(b, "edName"));
                Nav(b, "Refresh");
                Assert.Equal("Cyril N", Value(b, "edName"));
                b = new Browser(site);
                b.Get("Editors.aspx", "hard=1");
                Db.Execute("update person set name = 'Anna N' where person_id = 1");
                Nav(b, "Refresh");
                Assert.Equal("Anna N", Value(b, "edName"));
            }
            finally
            {
                // Restores the seeded names even when an assertion failed, since other tests
                // expect Anna and Cyril.
                Db.Execute("delete from person where name like 'Nav%'");
                Db.Execute("update person set name = 'Cyril' where person_id = 3");
                Db.Execute("update person set name = 'Anna' where person_id = 1");
            }
        }

        [Fact]
        public void HardRefreshThenEditPostsTheRecord()
        {
            Browser b = OnOwnRow("hard=1");
            try
            {
                // After a hard refresh the navigator is moved to Last again before Edit, and the
                // edit must still post to row 900.
                Nav(b, "Refresh");
                Nav(b, "Last");
                Nav(b, "Edit");
                Nav(b, "Post", new Dictionary<string, string> { { "edName", "Zed H" } });
                Assert.Equal("Zed H", Db.Scalar("select name from person where person_id = 900"));
            }
            finally
            {
                Db.Execute("delete from person where person_id = 900");
            }
        }

        [Fact]
        public void NavigatorDisablesNextAndLastAtTheEndOfAFilteredView()
        {
            Browser b = new Browser(site);
            // filter is person_id <= 2, URL-encoded. Boris is then the last row, and Next and Last
            // must be disabled there.
            b.Get("Editors.aspx", "filter=person_id%20%3C%3D%202");
            Nav(b, "Next");
            Assert.Equal("Boris", Value(b, "edName"));
            Assert.Contains("d_next.png", Button(b, "Next"));
            Assert.Contains("d_last.png", Button(b, "Last"));
        }

        [Fact]
        public void HardRefreshOfASortedFilteredViewShowsAllRows()
        {
            Browser b = new Browser(site);
            // A hard refresh of the filtered view shows the whole table. After Refresh the record
            // is still Boris, but Last now reaches Cyril.
            b.Get("Editors.aspx", "hard=1&filter=person_id%20%3C%3D%202");
            Nav(b, "Next");
            Nav(b, "Refresh");
            Assert.Equal("Boris", Value(b, "edName"));
            Nav(b, "Last");
            Assert.Equal("Cyril", Value(b, "edName"));
        }

        [Fact]
        public void EditShowsTheRecordValidatesAndPostsIt()
        {
            Browser b = OnOwnRow();
            try
            {
                // In browse the name is read-only and born shows as 02/03/1990. After Edit the id
                // stays read-only while born becomes editable.
                Assert.Contains("person_id", b.Html);
                Assert.Contains("readonly", Input(b, "edName"));
                Assert.Equal("02/03/1990", Value(b, "edBorn"));
                Nav(b, "Edit");
                Assert.Contains("readonly", Input(b, "edId"));
                Assert.DoesNotContain("readonly", Input(b, "edBorn"));

                // Posting an empty name shows the required-field message. The next post, with
                // Zora, writes the row and leaves born at 1990-02-03.
                Nav(b, "Post", new Dictionary<string, string> { { "edName", "" } });
                Assert.Contains("style=\"color:Red;\">&nbsp;*&nbsp;This field is required.", b.Html);
                Nav(b, "Post", new Dictionary<string, string> { { "edName", "Zora" } });
                Assert.Equal("Zora", Db.Scalar("select name from person where person_id = 900"));
                Assert.Equal("1990-02-03", Db.Scalar("select cast(born as char) from person where person_id = 900"));

                // Posting an editor's extra button field pxbtn<id>_EEE raises its click, which is
                // logged with the button's text, as in edit:Look;.
                b.Post(new Dictionary<string, string> { { "pxbtnedName_EEE", "Look" } });
                Assert.Equal("edit:Look;", Events(b));
            }
            finally
            {
                Db.Execute("delete from person where person_id = 900");
            }
        }

        [Fact]
        public void EncryptTextStoresCipherAndShowsPlainText()
        {
            // enc=1 turns on encryption, and where limits the query to row 900, which is inserted
            // with a NULL note. The stored note must look like Base64, while a fresh page shows
            // the plain text.
            Browser b = OnOwnRow("enc=1&where=%20where%20person_id%20%3D%20900", "null");
            try
            {
                Nav(b, "Edit");
                Nav(b, "Post", new Dictionary<string, string> { { "edSecret", "top secret" } });
                string stored = (string)Db.Scalar("select note from person where person_id = 900");
                Assert.Matches("^[A-Za-z0-9+/]+=*$", stored);
                b = new Browser(site);
                b.Get("Editors.aspx", "enc=1&where=%20where%20person_id%20%3D%20900");
                Assert.Equal("top secret", Value(b, "edSecret"));
            }
            finally
            {
                Db.Execute("delete from person where person_id = 900");
            }
        }

        [Fact]
        public void MemoEditsATextAndABlobColumn()
        {
            Browser b = OnOwnRow();
            try
            {
                Assert.Equal("z", Value(b, "meNote"));
                Assert.Contains("readonly", Input(b, "meNote"));
                Nav(b, "Edit");
                // The memo editors write a multi-line text column and a binary photo column. The
                // blob is read back as utf8mb4 to check that the non-ASCII characters survive.
                Nav(b, "Post", new Dictionary<string, string> { { "meNote", "line 1\nline 2" }, { "mePhoto", "blob čť" } });
                Assert.Equal("line 1\nline 2", Db.Scalar("select note from person where person_id = 900"));
                Assert.Equal("blob čť", Db.Scalar("select convert(photo using utf8mb4) from person where person_id = 900"));
                Assert.Equal("blob čť", Value(b, "mePhoto"));
                b.Post(new Dictionary<string, string> { { "pxbtnmeNote_EEE", "More" } });
                Assert.Equal("memo;", Events(b));
            }
            finally
            {
                Db.Execute("delete from person where person_id = 900");
            }
        }

        [Fact]
        public void CheckBoxWritesItsCheckedAndUnCheckedValues()
        {
            Browser b = OnOwnRow();
            try
            {
                Assert.Contains("checked", Input(b, "chActive"));
                Nav(b, "Edit");
                // A null value for chActive unticks the box, so the default variant writes its
                // unchecked value N.
                Nav(b, "Post", new Dictionary<string, string> { { "chActive", null } });
                Assert.Equal("N", Db.Scalar("select active from person where person_id = 900"));

                b = new Browser(site);
                // The check=1 variant shows row 900 unticked after N was written, and ticking the
                // box writes its checked value 1.
                b.Get("Editors.aspx", "check=1");
                Nav(b, "Last");
                Assert.DoesNotContain("checked", Input(b, "chActive"));
                Nav(b, "Edit");
                Nav(b, "Post", new Dictionary<string, string> { { "chActive", "on" } });
                Assert.Equal("1", Db.Scalar("select active from person where person_id = 900"));
                b.Post(new Dictionary<string, string> { { "pxbtnchActive_EEE", "Tick" } });
                Assert.Equal("check;", Events(b));
            }
            finally
            {
                Db.Execute("delete from person where person_id = 900");
            }
        }

        [Fact]
        public void RadioButtonAndImageShowTheirStateAndRaiseClick()
        {
            Browser b = new Browser(site);
            b.Get("Editors.aspx");
            Assert.Contains("Gender&nbsp;", b.Html);
            // The radio button renders checked with its Female label and the image points at a
            // navigator picture. Each of their extra buttons raises its own click event.
            Assert.Matches("<input id=\"rb\" type=\"radio\"[^>]*checked=\"checked\" /><label for=\"rb\">Female</label>", b.Html);
            Assert.Contains("Portrait&nbsp;", b.Html);
            Assert.Contains("<img id=\"img\" src=\"images/DbNavig/first.png\"", b.Html);
            b.Post(new Dictionary<string, string> { { "pxbtnrb_EEE", "Pick" } });
            Assert.Equal("radio;", Events(b));
            b.Post(new Dictionary<string, string> { { "pxbtnimg_EEE", "Zoom" } });
            Assert.Equal("image;", Events(b));
        }

        [Fact]
        public void ButtonClicksThatMoveTheQueryAreSeenByEveryEditor()
        {
            // These clicks move the query one record at a time. Both the id and the name editor
            // must show the new record: 2|Boris after Tick, then 3|Cyril after Zoom.
            Browser b = new Browser(site);
            b.Get("Editors.aspx");
            b.Post(new Dictionary<string, string> { { "pxbtnchActive_EEE", "Tick" } });
            Assert.Equal("2|Boris", Value(b, "edId") + "|" + Value(b, "edName"));
            b.Post(new Dictionary<string, string> { { "pxbtnimg_EEE", "Zoom" } });
            Assert.Equal("3|Cyril", Value(b, "edId") + "|" + Value(b, "edName"));
        }

        [Fact]
        public void ButtonsTurnedOnAfterTheEditorsBuiltTheirChildrenAreDrawn()
        {
            Browser b = new Browser(site);
            // late=1 turns the extra buttons on after the editors have built their children. The
            // page must still answer with status 200 and draw a Late button for each listed
            // editor.
            b.Get("Editors.aspx", "late=1");
            Assert.Equal(200, b.Last.Status);
            foreach (string id in new[] { "edBorn", "mePhoto", "chActive", "rb", "img" })
                Assert.Contains("name=\"pxbtn" + id + "_EEE\" value=\"Late\"", b.Html);
        }
    }
}
