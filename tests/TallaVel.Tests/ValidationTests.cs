/*
 * Request test pages through the shared site fixture and compare the returned HTML with expected
 * validation messages and culture texts. Most tests go through Check, which sends a field, an
 * optional rule and pipe-separated values to Validate.aspx. Each expected array holds one entry
 * per value, in order.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace TallaVel.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, so these requests never overlap
    /// with other classes in "site".
    /// </summary>
    [Collection("site")]
    public class ValidationTests
    {
        private readonly SiteFixture site;

        public ValidationTests(SiteFixture site)
        {
            this.site = site;
        }

        // the messages IsValidField gives for each value, "" where the value is valid
        private string[] Check(string query)
        {
            string html = new Browser(site).Get("Validate.aspx", query);
            // The lazy match yields one hit per list item, so the array length equals the number
            // of values the page rendered.
            MatchCollection m = Regex.Matches(html, "<li>(.*?)</li>");
            string[] result = new string[m.Count];
            for (int i = 0; i < m.Count; i++)
                result[i] = m[i].Groups[1].Value.Replace("&nbsp;*&nbsp;", "").Replace(" &nbsp;", "");
            return result;
        }

        [Fact]
        public void CultureTextsFallBackToEnglishAndSetTheThreadCulture()
        {
            string html = new Browser(site).Get("Culture.aspx");
            // The culture reports de-DE while the texts stay English and the date format is
            // month-first.
            Assert.Contains("de-DE|-- Choose a value --|MM/dd/yyyy|The value is too long (at most {0} characters).", html);
        }

        [Fact]
        public void ColumnRulesOfTheTable()
        {
            Assert.Equal(new[] { "This field is required.", "", "The value is too long (at most 40 characters)." },
                Check("f=name&v=|Dana|" + new string('x', 41)));
            // With utf8=1 the limit counts bytes: each č takes two, so 20 give 40 and pass, while
            // 21 give 42 and fail.
            Assert.Equal(new[] { "", "The value is too long (at most 40 characters)." },
                Check("utf8=1&f=name&v=" + new string('\u010d', 20) + "|" + new string('\u010d', 21)));
            // Only the decimal point is accepted; the empty value passes because salary is not
            // required.
            Assert.Equal(new[] { "", "", "Enter a valid decimal number." }, Check("f=salary&v=|12.50|12,50"));
            Assert.Equal(new[] { "", "Enter a whole number." }, Check("f=city_id&v=2|2.5"));
            Assert.Equal(new[] { "", "Enter a valid date (and time)." }, Check("f=born&v=01/15/1980|15/01/1980"));
        }

        [Fact]
        public void RulesAddedByThePage()
        {
            Assert.Equal(new[] { "This value already exists.", "" }, Check("f=name&rule=vtIsUnique&v=Boris|Dana"));
            Assert.Equal(new[] { "", "Enter a valid e-mail address." }, Check("f=name&rule=vtValidToEmail&v=anna@mail.sk|anna.mail.sk"));
            Assert.Equal(new[] { "", "Enter a valid URL, e.g. http://www.example.com." }, Check("f=name&rule=vtValidToURL&v=http://www.b.sk|b b"));
            Assert.Equal(new[] { "", "The value is not in the required format." }, Check("f=name&rule=vtValidToRegularExpression&re=^[A-Z]&v=Dana|dana"));
            // The limit is inclusive: 5 passes and 6 fails.
            Assert.Equal(new[] { "", "The value is greater than the maximum allowed." }, Check("f=city_id&rule=vtValidToMaxNumber&n=5&v=5|6"));
            Assert.Equal(new[] { "", "The value is less than the minimum allowed." }, Check("f=city_id&rule=vtValidToMinNumber&n=2&v=2|1"));
        }

        [Fact]
        public void CultureSetInOneRequestStaysInIt()
        {
            Assert.Contains("de-DE|", new Browser(site).Get("Culture.aspx", "keep=1"));
            // A second request sees en-US, so the culture set with keep=1 did not carry over.
            Assert.Contains("en-US</form>", new Browser(site).Get("Culture.aspx", "show=1"));
        }

        [Fact]
        public void TelephoneAndNumberRulesOnOrdinaryInput()
        {
            // %2B and %20 decode to '+' and a space, so the first value is +421 905 123 456.
            Assert.Equal(new[] { "", "", "Enter a valid telephone number." }, Check("f=name&rule=vtValidToTelefon&v=%2B421%20905%20123%20456|02/1234%205678|phone"));
            // On a text field, non-numeric input also gets the maximum message.
            Assert.Equal(new[] { "The value is greater than the maximum allowed.", "The value is greater than the maximum allowed." }, Check("f=name&rule=vtValidToMaxNumber&n=5&v=abc|99999999999"));
            // The 11-digit value passes the minimum check even though it exceeds the Int32 range.
            Assert.Equal(new[] { "The value is less than the minimum allowed.", "" }, Check("f=name&rule=vtValidToMinNumber&n=2&v=abc|99999999999"));
        }

        [Fact]
        public void DateRuleTakesTheDateFormat()
        {
            // The date rule reads month first, so 15/03/2021 fails.
            Assert.Equal(new[] { "", "Enter a valid date." }, Check("f=name&rule=vtValidToDate&v=03/15/2021|15/03/2021"));
        }
    }
}
