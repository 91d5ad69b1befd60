/*
 * Static helpers for the picker controls. They cover AM/PM and date-part order from the current
 * culture, digit scanning for parsing, turning ASP.NET styles into JavaScript object-literal
 * fragments, drop-down selection, and checks of the server address.
 */
using System;
using System.Text;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TallaVel {
  internal class Helpers {
    #region Constructors

    private Helpers() { }

    #endregion

    #region Methods

    internal static void BindDesignatorInput(DropDownList control, string token) {
      control.Items.Clear();
      string am = DateTimeFormatInfo.CurrentInfo.AMDesignator;
      string pm = DateTimeFormatInfo.CurrentInfo.PMDesignator;
      bool orLonger = token.Length > 1;
      // A one-character token gets only the first letter of each designator, so "AM" becomes "A".
      // An empty designator stays empty.
      string appendAM = orLonger || am.Length == 0 ? am : am.Substring(0, 1);
      string appendPM = orLonger || pm.Length == 0 ? pm : pm.Substring(0, 1);
      control.Items.Add(appendAM);
      control.Items.Add(appendPM);
    }

    internal static string BuildCultureVariableName(string culutreName) {
      return "BDPCulture_" + culutreName.Replace("-", "_");
    }

    internal static string GetDateElementOrder() {
      string dateFormat = DateTimeFormatInfo.CurrentInfo.ShortDatePattern;
      // Compares where the first y, M and d occur. Examples: "yyyy-MM-dd" gives ymd, "M/d/yyyy"
      // gives mdy, and "dd.MM.yyyy" gives dmy.
      if (dateFormat.IndexOf('y') < dateFormat.IndexOf('M')) {
        return "ymd";
      }
      if (dateFormat.IndexOf('M') < dateFormat.IndexOf('d')) {
        return "mdy";
      }
      return "dmy";
    }

    internal static string GetInt(string str, int i, int minlength, int maxlength) {
      // Tries the longest length first and returns the first all-digit substring starting at i.
      // Lengths that run past the end are skipped. Example: ("12a", 0, 1, 2) gives "12", and
      // ("1a", 0, 1, 2) gives "1".
      for (int x = maxlength; x >= minlength; x--) {
        if (i + x <= str.Length) {
          string token = str.Substring(i, x);
          if (token.Length < minlength) {
            return null;
          }
          if (IsNumeric(token)) {
            return token;
          }
        }
      }
      return null;
    }

    internal static bool IsNullOrEmpty(string value) {
      return string.IsNullOrEmpty(value);
    }

    /// <summary>
    /// Accepts only the ASCII digits 0 to 9, so signs, separators and spaces fail. An empty string
    /// passes.
    /// </summary>
    internal static bool IsNumeric(string val) {
      string numericChars = "1234567890";
      for (int i = 0; i < val.Length; i++) {
        if (numericChars.IndexOf(val[i]) == -1) {
          return false;
        }
      }
      return true;
    }

    internal static void MergeStylesAndCssClasses(Page page, ref StringBuilder sbStyles, ref StringBuilder sbCssClasses, string jsVarName, Style defaultStyle,
    WebControl webControl, string defaultValue, params Style[] styles) {
      string newCssClass = string.Empty;
      // Class names are collected in argument order. MergeWith only fills properties not already
      // set, so defaultStyle's own values and earlier styles win.
      foreach (Style style in styles) {
        if (style != null) {
          newCssClass += " " + style.CssClass;
          defaultStyle.MergeWith(style);
        }
      }
      defaultStyle.CssClass = newCssClass + " " + defaultStyle.CssClass;
      // Example: classes "a", "", "b" with default "c" build " a  b c", which becomes "a b c".
      // defaultStyle is changed in place.
      defaultStyle.CssClass = defaultStyle.CssClass.Trim().Replace("  ", " ");

      JavaScriptStyle javaScriptStyle = new JavaScriptStyle(page, defaultStyle, webControl);

      if (!string.IsNullOrEmpty(javaScriptStyle.Style)) {
        // Appends an object-literal member ending in a comma. The class member is skipped when it
        // equals defaultValue.
        sbStyles.Append(jsVarName + ":\"" + javaScriptStyle.Style + "\",");
      }

      if (!string.IsNullOrEmpty(javaScriptStyle.CssClass) && javaScriptStyle.CssClass != defaultValue) {
        sbCssClasses.Append(jsVarName + ":\"" + javaScriptStyle.CssClass + "\",");
      }
    }

    internal static string PadWithZero(int num) {
      return (num < 10) ? "0" + num : num.ToString(CultureInfo.InvariantCulture);
    }

    internal static void SetDropDownListsSelectedValue(DropDownList control, string value) {
      control.SelectedIndex = -1;
      ListItem item = control.Items.FindByValue(value);
      if (item != null) {
        item.Selected = true;
      } else {
        // An unknown value is inserted as the first item. No item is marked selected, so that
        // first entry is the one shown.
        control.Items.Insert(0, value);
      }
    }

    #endregion

    #region Properties
    internal static bool IsLocalHost {
      get {
        return (ServerIPAddress == "127.0.0.1" || ServerName == "localhost");
      }
    }

    internal static string ServerIPAddress {
      get {
        return HttpContext.Current.Request.ServerVariables["LOCAL_ADDR"].ToLower(CultureInfo.InvariantCulture);
      }
    }

    internal static string ServerName {
      get {
        return HttpContext.Current.Request.ServerVariables["SERVER_NAME"].ToLower(CultureInfo.InvariantCulture);
      }
    }
    #endregion
  }
}
