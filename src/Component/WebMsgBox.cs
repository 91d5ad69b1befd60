/*
 * Queues a JavaScript alert to run when the page loads, going through ScriptManager when one is on
 * the page so that UpdatePanel postbacks get it too.
 */
using System;
using System.Web;
using System.Web.UI;

namespace Component
{
    public static class WebMsgBox
    {
        // alert(message) in the browser once the response has loaded, full postback or UpdatePanel
        public static void ShowAJAX(string message, Page page)
        {
            // A per-request count in page.Items gives each call its own key (WebMsgBox0,
            // WebMsgBox1, …), because a repeated type and key would be dropped.
            int iCount = page.Items["WebMsgBox"] == null ? 0 : (int)page.Items["WebMsgBox"];
            page.Items["WebMsgBox"] = iCount + 1;
            string sKey = "WebMsgBox" + iCount.ToString();
            string sScript = "alert('" + HttpUtility.JavaScriptStringEncode(message) + "');";
            if (ScriptManager.GetCurrent(page) != null)
                ScriptManager.RegisterStartupScript(page, typeof(WebMsgBox), sKey, sScript, true);
            else
                page.ClientScript.RegisterStartupScript(typeof(WebMsgBox), sKey, sScript, true);
        }
    }
}
