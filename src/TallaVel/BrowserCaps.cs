/*
 * Answers questions about the current request that decide how client markup is emitted.
 * Partial-page updates are detected from a request header, enclosure in an update panel by walking
 * a control's ancestors, and old browsers by name and major version. Browser, IsDownLevel and
 * IsFireFox read HttpContext.Current without checking it first.
 */
using System;
using System.Web;
using System.Globalization;
using System.Web.UI;

namespace TallaVel {
  internal class BrowserCaps {
    internal static bool IsASPNETAJAXUpdatePanel(System.Web.UI.Control control) {
      if (HasHttpContext) {
        System.Web.UI.Control controlParent = control.Parent;
        while (controlParent != null) {
          // Compares the text of the full type name, so no type reference is needed, and any
          // ancestor whose name contains this text counts.
          if (controlParent.GetType().FullName.Contains("System.Web.UI.UpdatePanel")) {
            return true;
          }
          controlParent = controlParent.Parent;
        }
      }
      return false;
    }
    internal static string Browser {
      get {
        return HttpContext.Current.Request.Browser.Browser.ToLower(CultureInfo.InvariantCulture);
      }
    }

    internal static bool HasHttpContext {
      get {
        return HttpContext.Current != null && HttpContext.Current.Request != null;
      }
    }

    internal static bool IsASPNETAJAXPartialRender {
      get {
        return HasHttpContext && !string.IsNullOrEmpty(HttpContext.Current.Request.Headers["x-microsoftajax"]) &&
          HttpContext.Current.Request.Headers["x-microsoftajax"].IndexOf("Delta=true") >= 0;
      }
    }
    internal static bool IsDownLevel {
      get {
        string browser = Browser.ToLower();
        int majorVersion = HttpContext.Current.Request.Browser.MajorVersion;
        // Example: IE 5 on a Mac platform is down-level by the first test, while IE 5 elsewhere is
        // not, because the last test only catches versions below 5.
        if ((HttpContext.Current.Request.Browser.Platform.ToLower().IndexOf("mac") > -1 && browser == "ie" && majorVersion < 6) ||
            (browser == "netscape" && majorVersion < 5) ||
            (browser == "opera" && majorVersion < 6) ||
            (browser == "ie" && majorVersion < 5)) {
          return true;
        }
        return false;
      }
    }

    internal static bool IsFireFox {
      get {
        return BrowserCaps.Browser == "firefox";
      }
    }
  }
}
