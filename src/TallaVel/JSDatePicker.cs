/*
 * Renders a date picker as an outer span holding either a text box or a label plus a hidden input,
 * and optionally a button, link or image that calls the client function
 * TallaVel.JSDatePicker.open. The date is kept in ViewState as SelectedDate, with
 * DateTime.MinValue meaning no date. It is written out with DateFormat and
 * PxCulture.CurrentCulture, and LoadPostData reads it back from the input named UniqueID using
 * that same pair, so an unchanged value round-trips. OnPreRender builds the postback script before
 * rendering, and the calendar scripts are registered in PreRenderComplete only when a trigger
 * exists.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

[assembly: WebResource("TallaVel.Scripts.Datejs.date.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.jsdatepicker.js", "text/javascript")]
[assembly: WebResource("TallaVel.Images.jsdatepicker.svg", "image/svg+xml")]

namespace TallaVel
{
  /// <summary>
  /// A date in a text box or a label, in DateFormat, with a trigger (button, link or image)
  /// that opens a calendar in the browser; the date posts under the control's UniqueID.
  /// </summary>
  [Designer(typeof(BasicDatePickerDesigner))]
  [ToolboxData("<{0}:JSDatePicker runat=\"server\"></{0}:JSDatePicker>")]
  public class JSDatePicker : DateControlBase, IPostBackDataHandler
  {
    // the class of the input and the trigger
    private string cssClass;
    /// <summary>
    /// Set in OnPreRender only when AutoPostBack is on. While it is null, RenderContents adds no
    /// onchange handler and passes a JavaScript null as the postBack option.
    /// </summary>
    private string postBackScript;

    // when true, text is shown as typed instead of the formatted date
    public bool isInvalidDate = false;
    /// <summary>
    /// Shown instead of the date while isInvalidDate is true; nothing in this class assigns either
    /// field.
    /// </summary>
    public string text = string.Empty;

    public JSDatePicker()
    {
    }

    public JSDatePicker(string cssClass)
    {
      this.cssClass = cssClass;
    }

    public override DateTime SelectedDate
    {
      get
      {
        object o = ViewState["SelectedDate"];
        // With no stored entry the control has no date: SelectedDate is DateTime.MinValue, which
        // IsNull tests for and which renders as an empty string.
        return (o == null) ? DateTime.MinValue : (DateTime)o;
      }
      set { ViewState["SelectedDate"] = value; }
    }

    public override bool IsNull
    {
      get { return SelectedDate == DateTime.MinValue; }
    }

    public override string SelectedDateFormatted
    {
      get { return IsNull ? string.Empty : SelectedDate.ToString(DateFormat, PxCulture.CurrentCulture); }
    }

    public string DateFormat
    {
      get
      {
        string s = (string)ViewState["DateFormat"];
        return (s == null) ? PxCulture.DateFormat : s;
      }
      set { ViewState["DateFormat"] = value; }
    }

    public bool ReadOnly
    {
      get
      {
        object o = ViewState["ReadOnly"];
        return (o != null) && (bool)o;
      }
      set { ViewState["ReadOnly"] = value; }
    }

    public bool AutoPostBack
    {
      get
      {
        object o = ViewState["AutoPostBack"];
        return (o != null) && (bool)o;
      }
      set { ViewState["AutoPostBack"] = value; }
    }

    public DatePickerDisplayType DisplayType
    {
      get
      {
        object o = ViewState["DisplayType"];
        return (o == null) ? DatePickerDisplayType.TextBoxAndButton : (DatePickerDisplayType)o;
      }
      set { ViewState["DisplayType"] = value; }
    }

    protected override HtmlTextWriterTag TagKey
    {
      get { return HtmlTextWriterTag.Span; }
    }

    // the posted text in DateFormat; an empty text or one that is no date clears the date
    // (isInvalidDate and text are the owner's to set)
    public virtual bool LoadPostData(string postDataKey, NameValueCollection postCollection)
    {
      string posted = postCollection[postDataKey];
      // A null value means the field was not in the posted form, as happens when the text box was
      // rendered disabled. The stored date is kept in that case, and also whenever ReadOnly is on.
      if (posted == null || ReadOnly) return false;
      DateTime d;
      // TryParseExact needs the whole trimmed text to match DateFormat in
      // PxCulture.CurrentCulture. For example, with "MM/dd/yyyy" a month written without its
      // leading zero fails to parse.
      if (DateTime.TryParseExact(posted.Trim(), DateFormat, PxCulture.CurrentCulture, DateTimeStyles.None, out d)) SelectedDate = d;
      else SelectedDate = DateTime.MinValue;
      // Returning false means the page never calls RaisePostDataChangedEvent, so no change event
      // is raised.
      return false;
    }

    public virtual void RaisePostDataChangedEvent()
    {
    }

    protected override void OnPreRender(EventArgs e)
    {
      base.OnPreRender(e);
      // The __doPostBack call for this control must exist before RenderContents, which writes it
      // into onchange and into the open options.
      if (Page != null && AutoPostBack) postBackScript = Page.ClientScript.GetPostBackEventReference(this, string.Empty);
    }

    protected override void Page_PreRenderComplete(object sender, EventArgs e)
    {
      // Datejs and the calendar script are needed only when a trigger opens the calendar; the
      // plain TextBox and Label kinds render without them.
      if (HasTrigger)
      {
        ClientScript.RegisterClientScriptInclude("TallaVel.Scripts.Datejs.date.js");
        ClientScript.RegisterClientScriptInclude("TallaVel.Scripts.jsdatepicker.js");
        ClientScript.RenderScripts();
      }
    }

    protected override void AddAttributesToRender(HtmlTextWriter writer)
    {
      writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
      if (!string.IsNullOrEmpty(CssClass)) writer.AddAttribute(HtmlTextWriterAttribute.Class, CssClass);
      // Only Width is written on the span. Base is not called, so the rest of ControlStyle is
      // applied to the inner box by AddBoxAttributes instead.
      if (!Width.IsEmpty) writer.AddStyleAttribute(HtmlTextWriterStyle.Width, Width.ToString(CultureInfo.InvariantCulture));
      // the box and its trigger stay on one line
      writer.AddStyleAttribute(HtmlTextWriterStyle.WhiteSpace, "nowrap");
    }

    private bool HasTextBox
    {
      // Compares the enum's numeric values: every kind at or below TextBox counts as having a text
      // box.
      get { return DisplayType <= DatePickerDisplayType.TextBox; }
    }

    private bool HasLabel
    {
      get { return DisplayType >= DatePickerDisplayType.LabelAndButton && DisplayType <= DatePickerDisplayType.Label; }
    }

    private bool HasTrigger
    {
      // Every kind except the plain TextBox and Label has a trigger.
      get { return DisplayType != DatePickerDisplayType.TextBox && DisplayType != DatePickerDisplayType.Label; }
    }

    private string Text
    {
      // isInvalidDate lets the owner show the rejected text again, since LoadPostData has already
      // cleared SelectedDate.
      get { return isInvalidDate ? text : SelectedDateFormatted; }
    }

    // the colours, font and border of the control go to its box
    private void AddBoxAttributes(HtmlTextWriter writer)
    {
      Style box = new Style();
      box.CopyFrom(ControlStyle);
      box.Width = Unit.Empty;
      box.Height = Unit.Empty;
      // Replaces any class copied from ControlStyle with the cssClass field, so the CssClass
      // property stays on the outer span only.
      box.CssClass = cssClass;
      box.AddAttributesToRender(writer);
    }

    // Datejs reads the .NET pattern; "/" stands for the culture's date separator there
    private string ClientFormat
    {
      // For example, DateFormat "MM/dd/yyyy" under a culture whose DateSeparator is "." gives the
      // script "MM.dd.yyyy".
      get { return DateFormat.Replace("/", PxCulture.CurrentCulture.DateTimeFormat.DateSeparator); }
    }

    protected override void RenderContents(HtmlTextWriter writer)
    {
      // Without a text box, the value travels in a hidden input with the _value suffix, and the
      // open call names that input as the one to update.
      string inputId = ClientID + "_value";
      if (HasTextBox)
      {
        inputId = ClientID + "_text";
        writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
        // The name UniqueID is what makes the page pass this field to LoadPostData.
        writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
        writer.AddAttribute(HtmlTextWriterAttribute.Id, inputId);
        writer.AddAttribute(HtmlTextWriterAttribute.Value, Text);
        if (ReadOnly) writer.AddAttribute(HtmlTextWriterAttribute.ReadOnly, "readonly");
        if (!Enabled) writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
        if (postBackScript != null && !ReadOnly) writer.AddAttribute("onchange", postBackScript, true);
        AddBoxAttributes(writer);
        writer.RenderBeginTag(HtmlTextWriterTag.Input);
        writer.RenderEndTag();
      }
      else
      {
        if (HasLabel)
        {
          writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_label");
          AddBoxAttributes(writer);
          writer.RenderBeginTag(HtmlTextWriterTag.Span);
          writer.WriteEncodedText(Text);
          writer.RenderEndTag();
        }
        writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
        // The hidden input also posts under UniqueID, so a date picked in the label or
        // trigger-only kinds still reaches LoadPostData.
        writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
        writer.AddAttribute(HtmlTextWriterAttribute.Id, inputId);
        writer.AddAttribute(HtmlTextWriterAttribute.Value, Text);
        writer.RenderBeginTag(HtmlTextWriterTag.Input);
        writer.RenderEndTag();
      }

      if (HasTrigger)
      {
        string open = null;
        // open stays null when the control is read-only or disabled, and each trigger kind is then
        // rendered inert: a disabled button, a link without href, or an image without a pointer
        // cursor.
        if (!ReadOnly && Enabled)
          open = string.Format("return TallaVel.JSDatePicker.open(this, {{input: '{0}', label: {1}, format: '{2}', postBack: {3}}});",
            inputId, HasLabel ? "'" + ClientID + "_label'" : "null", HttpUtility.JavaScriptStringEncode(ClientFormat),
            postBackScript == null ? "null" : "function () { " + postBackScript + "; }");
        writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_trigger");
        if (!string.IsNullOrEmpty(cssClass)) writer.AddAttribute(HtmlTextWriterAttribute.Class, cssClass);
        if (open != null) writer.AddAttribute(HtmlTextWriterAttribute.Onclick, open, true);
        switch (DisplayType)
        {
          case DatePickerDisplayType.TextBoxAndButton:
          case DatePickerDisplayType.LabelAndButton:
          case DatePickerDisplayType.Button:
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "button");
            writer.AddAttribute(HtmlTextWriterAttribute.Value, "...");
            if (open == null) writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
            break;
          case DatePickerDisplayType.TextBoxAndHyperLink:
          case DatePickerDisplayType.LabelAndHyperLink:
          case DatePickerDisplayType.HyperLink:
            if (open != null) writer.AddAttribute(HtmlTextWriterAttribute.Href, "#");
            writer.RenderBeginTag(HtmlTextWriterTag.A);
            writer.WriteEncodedText("...");
            writer.RenderEndTag();
            break;
          default:
            // The remaining trigger kinds show the embedded SVG image, served through the web
            // resource handler.
            writer.AddAttribute(HtmlTextWriterAttribute.Src, Page.ClientScript.GetWebResourceUrl(typeof(JSDatePicker), "TallaVel.Images.jsdatepicker.svg"));
            writer.AddAttribute(HtmlTextWriterAttribute.Alt, "...");
            if (open != null) writer.AddStyleAttribute(HtmlTextWriterStyle.Cursor, "pointer");
            writer.RenderBeginTag(HtmlTextWriterTag.Img);
            writer.RenderEndTag();
            break;
        }
      }

      // the script includes that ClientScript.RenderScripts added
      base.RenderContents(writer);
    }
  }
}
