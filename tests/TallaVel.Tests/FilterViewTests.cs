/*
 * Checks the filter controls on Filter.aspx and FilterCascade.aspx by posting one filter field at
 * a time. After each post it reads back both the rows the bound query shows and the SQL the
 * monitor reported. Each filter box is named flt$edtFilter_ followed by its field list, and Filter
 * passes that same name to Post as the second argument.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace TallaVel.Tests
{
    [Collection("site")]
    public class FilterViewTests
    {
        private const string Orig = "select person_id, name, city_id from person";
        private readonly SiteFixture site;

        public FilterViewTests(SiteFixture site)
        {
            this.site = site;
        }

        // the rows the bound query shows and the SQL MonitorSQLSelect reported
        private static string State(string html)
        {
            // Joins the rows marker and the sql marker with |, so an empty side means no rows or
            // no reported SQL. The first load reports no SQL.
            return Regex.Match(html, "rows=(.*?)=rows").Groups[1].Value + "|" + Regex.Match(html, "sql=(.*?)=sql").Groups[1].Value;
        }

        private static string Filter(Browser b, string field, string value, string other = null, string otherValue = null)
        {
            Dictionary<string, string> form = new Dictionary<string, string> { { "flt$edtFilter_" + field, value } };
            if (other != null) form["flt$edtFilter_" + other] = otherValue;
            return State(b.Post(form, "flt$edtFilter_" + field));
        }

        [Fact]
        public void TextBoxAndCodeListRewriteTheQueryAndMonitorReportsItOnce()
        {
            Browser b = new Browser(site);
            Assert.Equal("Anna/Bratislava,Boris/Praha,Cyril/Wien,|", State(b.Get("Filter.aspx")));
            Assert.Contains("<option value=\"(any)\">(any)</option>", b.Html);
            // The text is lowered and wrapped in % for a like. The code list adds city_id = 2 for
            // Praha, combined with and, and a backslash with a quote typed in the name is escaped
            // in the SQL, which matches no rows. Clearing one filter or picking (any) drops its
            // condition.
            Assert.Equal("Anna/Bratislava,|" + Orig + " where Lower(name) like '%an%';", Filter(b, "name_", "AN"));
            Assert.Equal("|" + Orig + @" where Lower(name) like '%\\''%' and city_id = 2;", Filter(b, "city_id_", "Praha", "name_", @"\'"));
            Assert.Equal("Boris/Praha,|" + Orig + " where city_id = 2;", Filter(b, "name_", ""));
            Assert.Equal("Anna/Bratislava,Boris/Praha,Cyril/Wien,|" + Orig + ";", Filter(b, "city_id_", "(any)"));

            // Reloading the page must render the name filter box exactly once.
            b.Get("Filter.aspx");
            Assert.Single(Regex.Matches(b.Html, "name=\"flt\\$edtFilter_name_\""));
        }

        [Fact]
        public void AddParamFilterWhereAndRebuildSqlSelect()
        {
            Browser b = new Browser(site);
            // where=city_id<3 appends a where clause to the original select, and Rebuild replaces
            // it with person_id > 1.
            Assert.Equal("Anna/Bratislava,Boris/Praha,|" + Orig + " where city_id<3;", State(b.Get("Filter.aspx", "where=city_id%3C3")));
            Assert.Equal("Boris/Praha,Cyril/Wien,|" + Orig + " where person_id > 1;", State(b.Post(new Dictionary<string, string> { { "btnRebuild", "Rebuild" } })));
        }

        [Fact]
        public void CascadingListFiltersThroughTheParentFieldOfTheCodeList()
        {
            Browser b = new Browser(site);
            Assert.Matches(">North</option>\\s*<option value=\"South\">South</option>", b.Get("FilterCascade.aspx"));
            // The list on town_id_region1 filters shops through flt_town joined on town_id. North
            // gives Bakery and Florist, and South gives Butcher.
            Assert.Equal("Bakery,Florist,|select flt_shop.shop_id, flt_shop. name, flt_shop. town_id from flt_shop, flt_town"
                + " where flt_town.region1 like '1' and flt_shop.town_id=flt_town.town_id;", Filter(b, "town_id_region1", "North"));
            Assert.Equal("Butcher,", Filter(b, "town_id_region1", "South").Split('|')[0]);
        }

        [Fact]
        public void TextBoxOverThreeFieldsLooksForOneWordInEach()
        {
            Browser b = new Browser(site);
            b.Get("Filter.aspx");
            // A box over name, note and city_id puts one like per field inside parentheses, joined
            // with or.
            Assert.Equal("Anna/Bratislava,|" + Orig + " where (Lower(name) like '%an%' or Lower(note) like '%an%' or Lower(city_id) like '%an%');", Filter(b, "name_note_city_id_", "an"));
        }

        [Fact]
        public void FlyComboWithoutParentFiltersByItsFirstLevel()
        {
            Browser b = new Browser(site);
            Assert.Contains("<option value=\"Beta\">Beta</option>", b.Get("FilterCascade.aspx", "fly=1"));
            // fly=1 shows a combo of first-level values. Picking Beta filters flt_shop directly on
            // town_id = 2.
            Assert.Equal("Butcher,|select shop_id, name, town_id from flt_shop where flt_shop.town_id = 2;", Filter(b, "place_town_id", "Beta"));
        }
    }
}
