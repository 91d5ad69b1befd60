using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using Xunit;

namespace TallaVel.Tests
{
    /// <summary>
    /// Marked serializable so it can be copied back by value from the site's application domain.
    /// </summary>
    [Serializable]
    public class PageResponse
    {
        public int Status;
        public string Body;
        public string Location;
        public List<string> Cookies = new List<string>();
    }

    // Runs inside the site's application domain: one request through the real ASP.NET pipeline.
    public class Host : MarshalByRefObject
    {
        public PageResponse Process(string page, string query, string body, string cookie)
        {
            // SimpleWorkerRequest writes the response body here. It is copied into the result
            // after ProcessRequest returns.
            StringWriter output = new StringWriter();
            Request wr = new Request(page, query, output, body, cookie);
            HttpRuntime.ProcessRequest(wr);
            wr.Response.Body = output.ToString();
            return wr.Response;
        }

        /// <summary>
        /// A null lease means the remoting proxy never expires, so the one Host stays usable for
        /// the whole test run.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    public class Request : SimpleWorkerRequest
    {
        private readonly byte[] body;
        private readonly string cookie;
        public readonly PageResponse Response = new PageResponse();

        public Request(string page, string query, TextWriter output, string body, string cookie)
            : base(page, query, output)
        {
            // A null body means GET. An empty string is still a POST, with a length of 0.
            this.body = body == null ? null : Encoding.UTF8.GetBytes(body);
            this.cookie = cookie;
        }

        public override string GetHttpVerbName()
        {
            return body == null ? "GET" : "POST";
        }

        public override string GetKnownRequestHeader(int index)
        {
            if (index == HeaderCookie) return cookie;
            // The form content type makes ASP.NET parse the body into Request.Form.
            if (body != null && index == HeaderContentType) return "application/x-www-form-urlencoded";
            if (body != null && index == HeaderContentLength) return body.Length.ToString();
            return base.GetKnownRequestHeader(index);
        }

        public override byte[] GetPreloadedEntityBody()
        {
            return body;
        }

        public override bool IsEntireEntityBodyIsPreloaded()
        {
            return body != null;
        }

        public override void SendStatus(int statusCode, string statusDescription)
        {
            Response.Status = statusCode;
            // The base call still runs, so the normal response path writes as usual; the status is
            // only recorded on the side.
            base.SendStatus(statusCode, statusDescription);
        }

        public override void SendKnownResponseHeader(int index, string value)
        {
            if (index == HeaderLocation) Response.Location = value;
            if (index == HeaderSetCookie) Response.Cookies.Add(value);
            base.SendKnownResponseHeader(index, value);
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            // Set-Cookie may also arrive as an unknown header, so it is matched here without
            // regard to case.
            if (string.Equals(name, "Set-Cookie", StringComparison.OrdinalIgnoreCase)) Response.Cookies.Add(value);
            base.SendUnknownResponseHeader(name, value);
        }
    }

    // The site under tests/TallaVel.Tests/site, hosted once for all tests.
    public class SiteFixture
    {
        public readonly Host Host;

        public SiteFixture()
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            // The test output folder is assumed to sit three levels below the project folder
            // (bin/Debug/<framework>), and the site lives next to it.
            string siteDir = Path.GetFullPath(Path.Combine(baseDir, "..", "..", "..", "site"));
            string binDir = Path.Combine(siteDir, "bin");
            Directory.CreateDirectory(binDir);
            // The site's domain loads Host and the tested controls from site/bin. Overwriting
            // keeps those copies in step with each build.
            foreach (string file in Directory.GetFiles(baseDir, "*.dll"))
                File.Copy(file, Path.Combine(binDir, Path.GetFileName(file)), true);
            // The virtual root is "/", so redirects and resources come back as paths like
            // /Phones.aspx.
            Host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", siteDir);
        }
    }

    /// <summary>
    /// xUnit runs tests of one collection one after another, so they never overlap on the shared
    /// site or the database.
    /// </summary>
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<SiteFixture>
    {
    }

    // A browser of one session: keeps the session cookie and posts the last page's form back.
    public class Browser
    {
        private readonly Host host;
        private string cookie;
        private string page;
        public string Html;
        public PageResponse Last;

        public Browser(SiteFixture site)
        {
            host = site.Host;
        }

        /// <summary>
        /// Later posts go to the page last fetched with Get.
        /// </summary>
        public string Get(string aPage, string query = "")
        {
            page = aPage;
            return Send(query, null);
        }

        // posts the hidden fields and inputs of the last page with the given values over them
        public string Post(IDictionary<string, string> values, string eventTarget = "", string eventArgument = "")
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            // Buttons are left out so that only the one a caller names in values is posted.
            // Disabled fields and unchecked boxes are left out, as a browser does. A checkbox with
            // no value posts "on".
            foreach (Match m in Regex.Matches(Html, "<input[^>]*>", RegexOptions.IgnoreCase))
            {
                string name = Attr(m.Value, "name");
                string type = (Attr(m.Value, "type") ?? "text").ToLowerInvariant();
                if (name == null || type == "submit" || type == "button" || type == "image" || m.Value.Contains("disabled=\"disabled\"")) continue;
                if ((type == "checkbox" || type == "radio") && m.Value.IndexOf("checked", StringComparison.OrdinalIgnoreCase) < 0) continue;
                form[name] = HttpUtility.HtmlDecode(Attr(m.Value, "value") ?? (type == "checkbox" ? "on" : ""));
            }
            foreach (Match m in Regex.Matches(Html, "<textarea[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</textarea>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                form[m.Groups[1].Value] = HttpUtility.HtmlDecode(m.Groups[2].Value.TrimStart('\r', '\n'));
            foreach (Match m in Regex.Matches(Html, "<select[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                // The two alternatives cover "selected" before or after "value". Only one group
                // matches, which is why the groups are joined below.
                Match sel = Regex.Match(m.Groups[2].Value, "<option[^>]*selected[^>]*value=\"([^\"]*)\"|<option[^>]*value=\"([^\"]*)\"[^>]*selected", RegexOptions.IgnoreCase);
                // With nothing selected, the first option is posted, as a browser does. The empty
                // group keeps the join below working.
                if (!sel.Success) sel = Regex.Match(m.Groups[2].Value, "<option[^>]*value=\"([^\"]*)\"()", RegexOptions.IgnoreCase);
                // The disabled check looks only at the select's opening tag, not at its options.
                if (sel.Success && m.Value.IndexOf("disabled=\"disabled\"", 0, m.Value.IndexOf('>')) < 0) form[m.Groups[1].Value] = HttpUtility.HtmlDecode(sel.Groups[1].Value + sel.Groups[2].Value);
            }
            // in the page's order, as a browser posts them
            form = form.OrderBy(v => Html.IndexOf("name=\"" + v.Key + "\"", StringComparison.Ordinal)).ToDictionary(v => v.Key, v => v.Value);
            // The event fields are set after the scraped ones, and values after those, so a caller
            // can override anything.
            form["__EVENTTARGET"] = eventTarget;
            form["__EVENTARGUMENT"] = eventArgument;
            foreach (KeyValuePair<string, string> v in values)
                form[v.Key] = v.Value;
            StringBuilder body = new StringBuilder();
            foreach (KeyValuePair<string, string> v in form)
            {
                // A null value in values drops that field from the body.
                if (v.Value == null) continue;
                if (body.Length > 0) body.Append('&');
                body.Append(HttpUtility.UrlEncode(v.Key)).Append('=').Append(HttpUtility.UrlEncode(v.Value));
            }
            return Send("", body.ToString());
        }

        private string Send(string query, string body)
        {
            Last = host.Process(page, query, body, cookie);
            foreach (string c in Last.Cookies)
                cookie = c.Split(';')[0];
            Html = Last.Body;
            return Html;
        }

        private static string Attr(string tag, string name)
        {
            // The leading \s keeps "name" from matching inside a longer attribute name. The name
            // itself is not escaped.
            Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"", RegexOptions.IgnoreCase);
            return m.Success ? m.Groups[1].Value : null;
        }
    }
}
