/*
 * Drives site/Menu.aspx through a Browser on the shared site fixture and asserts on the returned
 * HTML and on the last response's status and location. Each test starts a fresh Browser. A menu
 * click is a post with target "menu" and an argument that is either an item ID or an editor
 * command such as xdevelop_dsEdit_home. Editor buttons are posted as form fields. Query strings
 * choose the view (mode), expand every level (full=1), hide or disable an item, and dump the item
 * table (save=1).
 */
using System.Collections.Generic;
using Xunit;

namespace TallaVel.Tests
{
    // site/Menu.aspx: Home, Products > Phones (URL Phones.aspx) > Nokia, About
    [Collection("site")]
    public class MenuTests
    {
        private readonly SiteFixture site;
        /// <summary>
        /// Empty form for posts that carry only an event target and argument; nothing writes to it,
        /// so one instance serves every test.
        /// </summary>
        private readonly Dictionary<string, string> none = new Dictionary<string, string>();

        public MenuTests(SiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void MenuExpandsTheSelectedPathAndAClickRedirectsToTheItemsUrl()
        {
            Browser b = new Browser(site);
            string html = b.Get("Menu.aspx");
            Assert.Contains("__doPostBack = function", html);
            Assert.Contains("<style id=\"pxmenu\">", html);
            Assert.Contains("ul.pxmenu > li {", html);
            Assert.Contains("href=\"javascript:__doPostBack('menu','products')\">Products</a>", html);
            // Before any click the tree is collapsed, so Phones, the child of Products, is not
            // rendered yet.
            Assert.DoesNotContain("Phones", html);
            // Clicking Products opens one level: Phones gets its postback link, but its own child
            // Nokia stays hidden.
            html = b.Post(none, "menu", "products");
            Assert.Contains("__doPostBack('menu','phones')", html);
            Assert.DoesNotContain("Nokia", html);
            // Phones has a URL, so its click answers with a 302 redirect to that page instead of a
            // re-rendered menu.
            b.Post(none, "menu", "phones");
            Assert.Equal(302, b.Last.Status);
            Assert.Equal("/Phones.aspx", b.Last.Location);
        }

        [Fact]
        public void TreeAndOutlookViewsAndFullExpand()
        {
            Browser b = new Browser(site);
            // full=1 expands every level, so Nokia, three deep, appears; in tree mode Home is
            // drawn with the down image and Nokia with the sel image.
            string html = b.Get("Menu.aspx", "mode=mvTree&full=1");
            Assert.Contains("__doPostBack('menu','home')\"><img src=\"images/pxmenu_down.png\"", html);
            Assert.Contains("__doPostBack('menu','nokia')\"><img src=\"images/pxmenu_sel.png\"", html);
            html = b.Get("Menu.aspx", "mode=mvOutlook");
            // Outlook mode writes each item as table cells: a 30px icon cell and a 170px text
            // cell, each posting back on click; the expected text includes the CRLF the page emits
            // between the cell and its image.
            Assert.Contains("<td width='30px' onclick=\"javascript:__doPostBack('menu','products')\">\r\n<img id=\"pxmenu\" src=\"images/Edit.gif\"", html);
            Assert.Contains("<td width='170px' onclick=\"javascript:__doPostBack('menu','about')\">About", html);
        }

        [Fact]
        public void ItemsHiddenOrDisabledInBeforeRenderTakeTheirDescendantsAlong()
        {
            Browser b = new Browser(site);
            // Hiding Products removes it together with Phones and Nokia beneath it, while the
            // unrelated About stays.
            string html = b.Get("Menu.aspx", "full=1&hide=products");
            Assert.Contains("About", html);
            Assert.DoesNotContain("Products", html);
            Assert.DoesNotContain("Nokia", html);
            b = new Browser(site);
            // Disabling keeps the descendants on the page but greys them and drops their postback
            // links, as Nokia shows.
            html = b.Get("Menu.aspx", "full=1&off=products");
            Assert.Contains("<font color=\"gray\">&nbsp;&nbsp;Nokia</font>", html);
            Assert.DoesNotContain("__doPostBack('menu','nokia')", html);
            // Same browser, now in Outlook mode with Products disabled: a click on its child
            // Phones must not follow Phones' URL, so the answer is a plain 200 and not the 302 of
            // the first test.
            b.Get("Menu.aspx", "mode=mvOutlook&full=1&off=products");
            b.Post(none, "menu", "phones");
            Assert.Equal(200, b.Last.Status);
        }

        [Fact]
        public void EditorEditsMovesDeletesAndAddsItemsAndSavesTheTable()
        {
            Browser b = new Browser(site);
            b.Get("Menu.aspx", "mode=mvDevelop");
            // In develop mode the argument names an editor command and an item ID; dsEdit opens
            // the form filled with that item.
            string html = b.Post(none, "menu", "xdevelop_dsEdit_home");
            Assert.Contains("<th colspan=\"2\">Edit menu Item...</th>", html);
            Assert.Contains("name=\"PxMenu$Devel$ID\" value=\"home\"", html);
            // Storno closes the editor, so its ID field is gone from the next page.
            html = b.Post(new Dictionary<string, string> { { "PxMenu$Devel$Text", "Start" }, { "menu$DevelForm$btnStorno", "Storno" } });
            Assert.DoesNotContain("PxMenu$Devel$ID", html);
            b.Post(none, "menu", "xdevelop_dsEdit_home");
            html = b.Post(new Dictionary<string, string> { { "PxMenu$Devel$Text", "Start" }, { "menu$DevelForm$btnOk", "Ok" } });
            Assert.Contains("__doPostBack('menu','home')\">Start", html);
            // MoveDown swaps Home with the sibling after it, Products; the MoveUp that follows
            // puts it back.
            html = b.Post(none, "menu", "xdevelop_dsMoveDown_home");
            Assert.True(html.IndexOf(">Products") < html.IndexOf(">Start"));
            html = b.Post(none, "menu", "xdevelop_dsMoveUp_home");
            Assert.True(html.IndexOf(">Start") < html.IndexOf(">Products"));
            // Products still has Phones under it, so deletion is refused with an alert and the
            // item stays.
            html = b.Post(none, "menu", "xdevelop_dsDelete_products");
            Assert.Contains("alert('Cannot delete this menu. This menu has items !!!');", html);
            Assert.Contains(">Products", html);
            b.Post(none, "menu", "xdevelop_dsEdit_about");
            // Parent takes the "id: text" label of the new parent, here Home after its rename to
            // Start, so About moves under Home.
            b.Post(new Dictionary<string, string> { { "PxMenu$Devel$Parent", "home: Start" }, { "menu$DevelForm$btnOk", "Ok" } });
            // Nokia has no children, so this delete goes through.
            html = b.Post(none, "menu", "xdevelop_dsDelete_nokia");
            Assert.DoesNotContain("Nokia", html);
            html = b.Post(none, "menu", "xdevelop_dsInsert_home");
            Assert.Contains("<th colspan=\"2\">Insert new Item...</th>", html);
            // An empty Parent makes Contact a top-level item.
            b.Post(new Dictionary<string, string> { { "PxMenu$Devel$ID", "contact" }, { "PxMenu$Devel$Text", "Contact" }, { "PxMenu$Devel$Parent", "" }, { "menu$DevelForm$btnOk", "Ok" } });
            // save=1 writes the table as text rows: Contact comes first, About now sits under Home
            // with a 1 in the fourth column where roots have 0, Nokia is gone, and the fifth
            // column counts positions 0 to 4.
            html = b.Get("Menu.aspx", "save=1");
            Assert.Contains("|  contact   |  Contact   |            |  0  |  0  |  1      |  \n"
                + "|  home      |  Start     |            |  0  |  1  |  2      |  \n"
                + "|  about     |  About     |  home      |  1  |  2  |  1      |  \n"
                + "|  products  |  Products  |            |  0  |  3  |  2      |  \n"
                + "|  phones    |  Phones    |  products  |  1  |  4  |  1      |  \n", html);
        }

        [Fact]
        public void AnOkPostedAgainAfterTheEditorClosedChangesNothing()
        {
            Browser b = new Browser(site);
            b.Get("Menu.aspx", "mode=mvDevelop");
            b.Post(none, "menu", "xdevelop_dsEdit_home");
            Dictionary<string, string> ok = new Dictionary<string, string> { { "PxMenu$Devel$Text", "Start" }, { "menu$DevelForm$btnOk", "Ok" } };
            // The second identical Ok arrives when no editor is open; it must neither fail the
            // request nor change Home again.
            b.Post(ok);
            string html = b.Post(ok);
            Assert.Equal(200, b.Last.Status);
            Assert.Contains("__doPostBack('menu','home')\">Start", html);
        }
    }
}
