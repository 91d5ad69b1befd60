/*
 * Collects script and style markup for one owning control and emits it into the page at render
 * time. Each Register call first checks a dictionary kept in HttpContext.Items for the current
 * request. A key already registered by any instance during that request is ignored. Otherwise the
 * wrapped markup goes into that shared dictionary and into one of this instance's five lists.
 * RenderStyles and RenderScripts then send each list through an ASP.NET AJAX ScriptManager found
 * in Page.Items, through Page.ClientScript, or straight into the owner's child controls.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections;
using System.Drawing.Design;
using System.Web;

namespace TallaVel {
  public class ClientScriptManager {
    public const string IncludeScriptTemplate = "<script type=\"text/javascript\" src=\"{0}\"></script>";
    public const string IncludeStyleTemplate = "<link rel=\"stylesheet\" type=\"text/css\" href=\"{0}\"></link>";
    private const string ScriptBagID = "BDPRegisteredScriptBag";
    /// <summary>
    /// Used outside partial-page updates. The CDATA markers sit behind JavaScript line comments, so
    /// the block stays valid as both HTML and XHTML.
    /// </summary>
    public const string ScriptTemplate = "<script type=\"text/javascript\">\n//<![CDATA[\n{0}\n//]]>\n</script>";
    /// <summary>
    /// Used during partial-page updates in place of ScriptTemplate, without line breaks or CDATA
    /// markers.
    /// </summary>
    public const string ScriptTemplateSimple = "<script type=\"text/javascript\">{0}</script>";
    public const string StyleTemplate = "<style type=\"text/css\">{0}</style>";

    private Control owner;
    /// <summary>
    /// Per-instance lists of key to wrapped markup. They are created lazily by the matching private
    /// properties and read at render time.
    /// </summary>
    private ListDictionary registeredClientScriptBlocks;
    private ListDictionary registeredClientScriptIncludes;
    private ListDictionary registeredClientStyleBlocks;
    private ListDictionary registeredClientStyleIncludes;
    private ListDictionary registeredStartupScripts;

    internal ClientScriptManager(System.Web.UI.Control owner) {
      this.owner = owner;
    }

    /// <summary>
    /// With a ScriptManager present, each style block is registered as a client script block.
    /// Otherwise each block is inserted at index 0 of the owner's controls, so the blocks end up in
    /// reverse registration order.
    /// </summary>
    private void AddRegisteredClientStyleBlocks() {
      object scriptManager = MicrosoftAJAXScriptManager;
      foreach (System.Collections.DictionaryEntry currentEntry in RegisteredClientStyleBlocks) {
        if (scriptManager != null) {
          owner.Page.ClientScript.RegisterClientScriptBlock(owner.GetType(), currentEntry.Key.ToString(), currentEntry.Value.ToString(), false);
        } else {
          owner.Controls.AddAt(0, new LiteralControl(Environment.NewLine + currentEntry.Value.ToString()));
        }
      }
    }

    private void AddRegisteredClientStyleIncludes() {
      bool isASPNETAJAX = BrowserCaps.IsASPNETAJAXPartialRender;
      object scriptManager = MicrosoftAJAXScriptManager;
      foreach (System.Collections.DictionaryEntry currentEntry in RegisteredClientStyleIncludes) {
        // Unlike style blocks, includes also take the Page.ClientScript path during a partial-page
        // update when no ScriptManager is found.
        if (isASPNETAJAX || scriptManager != null) {
          owner.Page.ClientScript.RegisterClientScriptBlock(owner.GetType(), currentEntry.Key.ToString(), currentEntry.Value.ToString(), false);
        } else {
          owner.Controls.AddAt(0, new LiteralControl(Environment.NewLine + currentEntry.Value.ToString()));
        }
      }
    }

    /// <summary>
    /// addAtZero picks the kind of registration: true registers client script blocks, and false
    /// registers startup scripts.
    /// </summary>
    private void AddRegisteredScripts(ListDictionary list, bool addAtZero, bool isInclude) {
      if (list.Count >= 1) {
        bool isASPNETAJAX = BrowserCaps.IsASPNETAJAXPartialRender;
        object scriptManager = MicrosoftAJAXScriptManager;
        string key = String.Empty;
        string val = String.Empty;

        Type ownerType = owner.GetType();
        Type scriptManagerType = null;
        if (scriptManager != null) {
          scriptManagerType = scriptManager.GetType();
          // The reflective lookups below search this type. When the manager's type name contains
          // ToolkitScriptManager, the search moves to its base type instead.
          if (scriptManager.GetType().ToString().IndexOf("ToolkitScriptManager") > -1) {
            scriptManagerType = scriptManager.GetType().BaseType;
          }
        }
        int i = list.Count;
        foreach (System.Collections.DictionaryEntry currentEntry in list) {
          key = currentEntry.Key.ToString();
          val = currentEntry.Value.ToString();
          LiteralControl nativeAspnetControl = new LiteralControl(val);
          if (isASPNETAJAX || scriptManager != null) {
            if (addAtZero) {
              if (scriptManager != null) {
                try {
                  // Looks up the RegisterClientScriptBlock(Control, Type, string, string, bool)
                  // overload by signature. It calls that overload with the page as the control and
                  // the page's type as the key type. Any failure, including a method not found
                  // (which leaves the MethodInfo null), falls back to Page.ClientScript.
                  Type[] registerClientScriptBlockTypes = new Type[5] { typeof(Control), typeof(Type), typeof(String), typeof(String), typeof(Boolean) };
                  MethodInfo registerClientScriptBlockMethod = scriptManagerType.GetMethod("RegisterClientScriptBlock", registerClientScriptBlockTypes);
                  object[] parameters = new object[5] { owner.Page, owner.Page.GetType(), key, val, false };
                  registerClientScriptBlockMethod.Invoke(scriptManager, parameters);
                } catch {
                  owner.Page.ClientScript.RegisterClientScriptBlock(ownerType, key, val, false);
                }
              }
              // During a partial-page update the block is also registered with Page.ClientScript,
              // so with a ScriptManager present it goes through both paths.
              if (isASPNETAJAX) {
                owner.Page.ClientScript.RegisterClientScriptBlock(ownerType, key, val, false);
              }
            } else {
              if (scriptManager != null) {
                try {
                  Type[] registerClientScriptBlockTypes = new Type[5] { typeof(Control), typeof(Type), typeof(String), typeof(String), typeof(Boolean) };
                  // Same reflective call as above, for RegisterStartupScript, with the same
                  // fallback on any exception.
                  MethodInfo registerClientScriptStartupMethod = scriptManagerType.GetMethod("RegisterStartupScript", registerClientScriptBlockTypes);
                  object[] parameters = new object[5] { owner.Page, owner.Page.GetType(), key, val, false };
                  registerClientScriptStartupMethod.Invoke(scriptManager, parameters);
                } catch {
                  owner.Page.ClientScript.RegisterStartupScript(ownerType, key, val, false);
                }
              }
              if (isASPNETAJAX) {
                owner.Page.ClientScript.RegisterStartupScript(ownerType, key, val, false);
              }
            }

          } else {
            // With neither a ScriptManager nor a partial-page update, the markup is appended to
            // the end of the owner's child controls in registration order.
            owner.Controls.Add(nativeAspnetControl);
          }
        }
      }
    }

    /// <summary>
    /// Regex callback for GetWebResourceAsString. Quoted strings (group 1) are kept as they are.
    /// Line comments, and block comments not at index 0, are removed. A block comment at the very
    /// start is kept and followed by a newline.
    /// </summary>
    private string CommentMatch(Match m) {
      if (m.Groups[1].Success) { return m.ToString(); }
      if (m.Index != 0 || m.ToString().StartsWith("//")) { return ""; }
      return m.ToString() + "\n";
    }

    private string GetWebResourceAsString(string fileName) {
      string result = string.Empty;
      // Reads the named manifest resource from the owner's assembly. A name that is not found
      // gives a null stream, which the StreamReader constructor rejects with an exception.
      using (StreamReader sr = new StreamReader(owner.GetType().Assembly.
        GetManifestResourceStream(fileName))) {
        result = sr.ReadToEnd();
      }
      return Regex.Replace(result.Replace("\t", "").Replace("\r", ""), @"(""(\\.|[^""\\\n])*""|'(\\.|[^'\\\n])*')|(/\*([^*]|[\r\n]|(\*+([^*/]|[\r\n])))*\*+/)|(//.*)", CommentMatch).Replace("\n", "");
    }

    internal string GetWebResourceUrl(string resourceName) {
      // Example: "...?d=abc&t=123" becomes "...?d=abc&amp;t=123", so the URL can be placed inside
      // an HTML attribute.
      return owner.Page.ClientScript.GetWebResourceUrl(owner.GetType(), resourceName).Replace("&t", "&amp;t");
    }

    /// <summary>
    /// Checks the request-wide bag, not this instance's lists, so a key registered by another
    /// control in the same request also counts.
    /// </summary>
    private bool IsItemRegistered(string key) {
      return ScriptBag.Contains(key);
    }

    internal void RegisterClientScriptBlock(string resourceName) {
      RegisterClientScriptBlock(resourceName, GetWebResourceAsString(resourceName), true);
    }

    internal void RegisterClientScriptBlock(string key, string script) {
      RegisterClientScriptBlock(key, script, true);
    }

    internal void RegisterClientScriptBlock(string key, string script, bool addScriptTags) {
      if (!IsItemRegistered(key)) {
        ListDictionary scriptBag = ScriptBag;
        // With addScriptTags false, the caller's text is stored as is and has to carry its own
        // script tags.
        string valueToAdd = addScriptTags ? string.Format(BrowserCaps.IsASPNETAJAXPartialRender ? ScriptTemplateSimple : ScriptTemplate, script) : script;
        scriptBag.Add(key, valueToAdd);
        // ScriptBag returns a fresh empty dictionary when none is stored. Writing it back is what
        // creates the request-wide entry on the first registration.
        ScriptBag = scriptBag;
        if (registeredClientScriptBlocks == null) {
          registeredClientScriptBlocks = new ListDictionary();
        }
        RegisteredClientScriptBlocks.Add(key, valueToAdd);
      }
    }

    internal void RegisterClientScriptInclude(string resourceName) {
      // The resource name doubles as the registration key, and its resource URL becomes the src.
      RegisterClientScriptInclude(resourceName, GetWebResourceUrl(resourceName));
    }

    internal void RegisterClientScriptInclude(string key, string url) {
      if (!IsItemRegistered(key)) {
        ListDictionary scriptBag = ScriptBag;
        // ResolveUrl turns an application-relative path such as ~/a.js into one usable from the
        // page.
        string valueToAdd = string.Format(IncludeScriptTemplate, owner.ResolveUrl(url));
        scriptBag.Add(key, valueToAdd);
        ScriptBag = scriptBag;
        if (registeredClientScriptIncludes == null) {
          registeredClientScriptIncludes = new ListDictionary();
        }
        registeredClientScriptIncludes.Add(key, valueToAdd);
      }
    }

    internal void RegisterClientStyleBlock(string resourceName) {
      RegisterClientStyleBlock(resourceName, GetWebResourceAsString(resourceName), true);
    }

    internal void RegisterClientStyleBlock(string key, string styles) {
      RegisterClientStyleBlock(key, styles, true);
    }

    internal void RegisterClientStyleBlock(string key, string styles, bool addScriptTags) {
      if (!IsItemRegistered(key)) {
        ListDictionary scriptBag = ScriptBag;
        string valueToAdd = addScriptTags ? string.Format(StyleTemplate, styles) : styles;
        scriptBag.Add(key, valueToAdd);
        ScriptBag = scriptBag;
        if (registeredClientStyleBlocks == null) {
          registeredClientStyleBlocks = new ListDictionary();
        }
        registeredClientStyleBlocks.Add(key, valueToAdd);
      }
    }

    internal void RegisterClientStyleInclude(string resourceName) {
      RegisterClientStyleInclude(resourceName, GetWebResourceUrl(resourceName));
    }

    internal void RegisterClientStyleInclude(string key, string url) {
      if (!IsItemRegistered(key)) {
        ListDictionary scriptBag = ScriptBag;
        string valueToAdd = string.Format(IncludeStyleTemplate, owner.ResolveUrl(url));
        scriptBag.Add(key, valueToAdd);
        ScriptBag = scriptBag;
        if (registeredClientStyleIncludes == null) {
          registeredClientStyleIncludes = new ListDictionary();
        }
        registeredClientStyleIncludes.Add(key, valueToAdd);
      }
    }

    internal void RegisterStartupScript(string resourceName) {
      RegisterStartupScript(resourceName, GetWebResourceAsString(resourceName), true);
    }

    internal void RegisterStartupScript(string key, string script) {
      RegisterStartupScript(key, script, true);
    }

    internal void RegisterStartupScript(string key, string script, bool addScriptTags) {
      if (!IsItemRegistered(key)) {
        ListDictionary scriptBag = ScriptBag;
        string valueToAdd = addScriptTags ? string.Format(BrowserCaps.IsASPNETAJAXPartialRender ? ScriptTemplateSimple : ScriptTemplate, script) : script;
        scriptBag.Add(key, valueToAdd);
        ScriptBag = scriptBag;
        if (registeredStartupScripts == null) {
          registeredStartupScripts = new ListDictionary();
        }
        registeredStartupScripts.Add(key, valueToAdd);
      }
    }

    /// <summary>
    /// Order matters in the fallback path, where each entry is appended. Includes land before
    /// blocks, and blocks land before startup scripts.
    /// </summary>
    internal void RenderScripts() {
      AddRegisteredScripts(RegisteredClientScriptIncludes, true, true);
      AddRegisteredScripts(RegisteredClientScriptBlocks, true, false);
      AddRegisteredScripts(RegisteredStartupScripts, false, false);
    }

    internal void RenderStyles() {
      // Both methods insert at index 0 in the fallback path, so the blocks, added second, end up
      // ahead of the includes.
      AddRegisteredClientStyleIncludes();
      AddRegisteredClientStyleBlocks();
    }

    internal object MicrosoftAJAXScriptManager {
      get {
        // Returns the value of the first Page.Items entry whose key text names a ScriptManager in
        // either namespace. Returns null when there is none.
        foreach (System.Collections.DictionaryEntry entry in owner.Page.Items) {
          if (entry.Key.ToString().IndexOf("System.Web.UI.ScriptManager") >= 0 || entry.Key.ToString().IndexOf("Microsoft.Web.UI.ScriptManager") >= 0) {
            return entry.Value;
          }
        }
        return null;
      }
    }

    /// <summary>
    /// Created on first read, so the render methods can iterate without null checks when nothing of
    /// that kind was registered.
    /// </summary>
    private ListDictionary RegisteredClientScriptBlocks {
      get {
        if (registeredClientScriptBlocks == null) {
          registeredClientScriptBlocks = new ListDictionary();
        }
        return registeredClientScriptBlocks;
      }
    }

    private ListDictionary RegisteredClientScriptIncludes {
      get {
        if (registeredClientScriptIncludes == null) {
          registeredClientScriptIncludes = new ListDictionary();
        }
        return registeredClientScriptIncludes;
      }
    }

    private ListDictionary RegisteredClientStyleBlocks {
      get {
        if (registeredClientStyleBlocks == null) {
          registeredClientStyleBlocks = new ListDictionary();
        }
        return registeredClientStyleBlocks;
      }
    }

    private ListDictionary RegisteredClientStyleIncludes {
      get {
        if (registeredClientStyleIncludes == null) {
          registeredClientStyleIncludes = new ListDictionary();
        }
        return registeredClientStyleIncludes;
      }
    }

    private ListDictionary RegisteredStartupScripts {
      get {
        if (registeredStartupScripts == null) {
          registeredStartupScripts = new ListDictionary();
        }
        return registeredStartupScripts;
      }
    }
    /// <summary>
    /// Shared by all instances for one request through HttpContext.Items. Without a context, the
    /// getter hands back a new empty dictionary each time and the setter does nothing, so nothing
    /// is remembered between calls.
    /// </summary>
    internal ListDictionary ScriptBag {
      get {
        if (HttpContext.Current == null || !HttpContext.Current.Items.Contains(ScriptBagID)) {
          return new ListDictionary();
        }
        return (ListDictionary)HttpContext.Current.Items[ScriptBagID];
      }
      set {
        if (HttpContext.Current != null) {
          HttpContext.Current.Items[ScriptBagID] = value;
        }
      }
    }
  }
}
