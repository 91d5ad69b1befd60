/*
 * Finds the class and inline style text ASP.NET renders for a Style. It applies the style to a web
 * control, renders that control to HTML, and parses the HTML back into a server control so its
 * class and style attributes can be read.
 */
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Globalization;

namespace TallaVel {
  internal class JavaScriptStyle {
    private string cssClass;
    private string style;

    public JavaScriptStyle(Page page, Style style, WebControl webControl) {
      webControl.ApplyStyle(style);
      // Without runat="server", ParseControl would yield plain literal text with no Attributes to
      // read.
      webControl.Attributes["runat"] = "server";
      string renderedControlOutput = RenderControlToString(webControl);
      Control controlWithStyleApplied = page.ParseControl(renderedControlOutput).Controls[0];
      // Reflection is used because the parsed control's concrete type depends on the rendered tag.
      AttributeCollection attCollection = (AttributeCollection)
        controlWithStyleApplied.GetType().GetProperty("Attributes").GetValue(controlWithStyleApplied, null);
      this.cssClass = attCollection["class"];
      this.style = attCollection["style"];
    }

    public static string RenderControlToString(Control control) {
      StringWriter stringWriter = new StringWriter(new StringBuilder(),CultureInfo.InvariantCulture);
      HtmlTextWriter htmlWriter = new HtmlTextWriter(stringWriter);
      control.RenderControl(htmlWriter);
      return stringWriter.ToString();
    }

    #region Properties

    public string CssClass {
      get { return this.cssClass; }
    }

    public string Style {
      get { return this.style; }
    }

    #endregion
  }
}
