/*
 * Renders a two-state HTML button for ASP.NET Web Forms, with an optional image and a caption,
 * that posts back to itself when clicked. Every setting is kept in ViewState, so state such as
 * Down lasts across postbacks. A click is routed through RaisePostBackEvent to the Click event.
 * The constructor's own handler flips Down on each click when AllowUp is false. Render builds the
 * markup from format strings whose cell order follows Layout, and OnLoad adds the embedded
 * stylesheet to the page header.
 */
using System;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Web;

[assembly: System.Web.UI.WebResource("TallaVel.Skins.SpeedButton.css", "text/css")]

namespace TallaVel
{
    /// <summary>
    /// PxSpeedButton is customized button with two states "Down" and "Up".
    /// You can set Up/Down css class, caption and image.
    /// </summary>
    public class PxSpeedButton : System.Web.UI.WebControls.CompositeControl, System.Web.UI.IPostBackEventHandler
    {
        /// <summary>
        /// Raised once for each postback aimed at this control; handlers added after construction
        /// run after the internal toggle handler, so they already see the new Down value.
        /// </summary>
        public event System.EventHandler Click;
        protected virtual void OnClick(System.EventArgs e)
        {
            if (Click != null)
            {
                Click(this, e);
            }
        }
        /// <summary>
        /// The page calls this when the form was submitted by the postback script that Render puts
        /// in onclick; the event argument is ignored.
        /// </summary>
        public void RaisePostBackEvent(String eventArgument)
        {
            OnClick(new System.EventArgs());
        }

        /// <summary>
        /// Where the image sits relative to the caption: left, right, above (lbTop) or below
        /// (lbBottom).
        /// </summary>
        public enum sbSpeedButtonLayout { lbLeft, lbRight, lbTop, lbBottom };

        /// <summary>
        /// Subscribing here makes the toggle run before any handler added later from page code.
        /// </summary>
        public PxSpeedButton()
        {
            Click += new EventHandler(PxSpeedBtn_Click);
        }
        /// <summary>
        /// With AllowUp left at its default of true, a click does not change Down; with AllowUp
        /// false, each click inverts it, e.g. false to true on the first click and back to false on
        /// the second.
        /// </summary>
        void PxSpeedBtn_Click(object sender, System.EventArgs e)
        {
            if (!AllowUp)
            {
                if (!this.Down) this.Down = true;
                else this.Down = false;
            }
        }

        /// <summary>
        /// Like the other properties here, this reads ViewState and returns a default (empty
        /// string) when nothing has been stored yet.
        /// </summary>
        public string Caption
        {
            get
            {
                if (ViewState["Caption"] == null) { return string.Empty; }
                else
                {
                    return (string)ViewState["Caption"];
                }
            }
            set
            {
                ViewState["Caption"] = value;
            }
        }
        /// <summary>
        /// Used only while Down is true and the value is not empty; otherwise the down state gets
        /// the built-in class "speedbtn_dn".
        /// </summary>
        public string CssClassDown {
            get
            {
                if (ViewState["ClsDown"] == null) { return string.Empty; }
                else
                {
                    return (string)ViewState["ClsDown"];
                }
            }
            set
            {
                ViewState["ClsDown"] = value;
            }
        }
        /// <summary>
        /// Defaults to lbLeft, meaning image first and caption second in a single row.
        /// </summary>
        public sbSpeedButtonLayout Layout
        {
            get
            {
                if (ViewState["Layout"] == null) return sbSpeedButtonLayout.lbLeft;
                else
                {
                    return (sbSpeedButtonLayout)ViewState["Layout"];
                }
            }
            set
            {
                ViewState["Layout"] = value;
            }
        }
        /// <summary>
        /// Controls toggling: true (the default) keeps clicks from changing Down; false turns the
        /// button into an on/off toggle.
        /// </summary>
        public bool AllowUp
        {
            get
            {
                if (ViewState["AllowUp"] == null) return true;
                else
                {
                    return (bool)ViewState["AllowUp"];
                }
            }
            set
            {
                ViewState["AllowUp"] = value;
            }
        }
        /// <summary>
        /// Selects the class used for rendering; it is changed by clicks only when AllowUp is
        /// false.
        /// </summary>
        public bool Down
        {
            get
            {
                if (ViewState["Down"] == null) return false;
                else
                {
                    return (bool)ViewState["Down"];
                }
            }
            set
            {
                ViewState["Down"] = value;
            }
        }
        /// <summary>
        /// Passed through ResolveUrl and HTML-encoded at render time, so app-relative "~/" paths
        /// are accepted.
        /// </summary>
        public string ImageUrl
        {
            get
            {
                if (ViewState["ImageUrl"] == null) { return string.Empty; }
                else
                {
                    return (string)ViewState["ImageUrl"];
                }
            }
            set
            {
                ViewState["ImageUrl"] = value;
            }
        }
        /// <summary>
        /// Kept under its own ViewState key and rendered as an HTML-encoded title attribute on the
        /// button element.
        /// </summary>
        public string ToolTip
        {
            get
            {
                if (ViewState["ToolTip"] == null) { return string.Empty; }
                else
                {
                    return (string)ViewState["ToolTip"];
                }
            }
            set
            {
                ViewState["ToolTip"] = value;
            }
        }


        protected override void CreateChildControls()
        {
            base.CreateChildControls();
        }
        /// <summary>
        /// Writes the whole element by hand instead of rendering child controls. Placeholders in
        /// the templates are {0} id, {1} class, {2} image URL, {3} caption markup, {4} title
        /// attribute and {5} table width attribute. They are filled in a single String.Format call
        /// once the template is assembled.
        /// </summary>
        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            // Only the enabled template carries onclick, holding the script returned by
            // GetPostBackEventReference, which is what leads back to RaisePostBackEvent.
            string buttonUp = "<button ID='{0}' type='button' {4} value='1' class='{1}' onclick=" + this.Page.GetPostBackEventReference(this) + " style='cursor: pointer;cursor: hand;'>"
                                                          + "<table {5} style='border-collapse: collapse;'><tr>";
            string image = "<td style='cursor: pointer;cursor: hand;'><img src='{2}' alt='Image' />";
            string label = "<td style='cursor: pointer;cursor: hand;'>{3}";
            string closeLayout = "</table></button>";

            string buttonDisabled = "<button ID='{0}' type='button' {4} value='1' class='{1}' disabled='disabled' style='cursor: pointer;cursor: hand;'>"
                                                          + "<table {5} style='border-collapse: collapse;'><tr>";
            string imageDis = "<td style='cursor: pointer;cursor: hand;'><img src='{2}' alt='Image' />";
            string labelDis = "<td style='cursor: pointer;cursor: hand;'>{3}";
            string closeLayoutDis = "</table></button>";

            StringBuilder layout = new StringBuilder();

            // Inicialize layout for Up state
            if (this.Enabled)
            {
                layout.Append(buttonUp);

                // Left and right put both cells in the same table row; bottom and top open a
                // second row so image and caption stack vertically.
                if (Layout == sbSpeedButtonLayout.lbLeft)
                {
                    layout.Append(image);
                    layout.Append(label);
                }
                if (Layout == sbSpeedButtonLayout.lbRight)
                {
                    layout.Append(label);
                    layout.Append(image);
                }
                if (Layout == sbSpeedButtonLayout.lbBottom)
                {
                    layout.Append(label);
                    layout.Append("<tr>");
                    layout.Append(image);
                }
                if (Layout == sbSpeedButtonLayout.lbTop)
                {
                    layout.Append(image);
                    layout.Append("<tr>");
                    layout.Append(label);
                }
                layout.Append(closeLayout);
                // The assembled string still holds its placeholders; it replaces the template so
                // it can be filled in later.
                buttonUp = layout.ToString();
            }
            // Inicialize layout for Disabled state
            else
            {
                // Same layout as the enabled branch, but the button carries disabled='disabled'
                // and no postback script.
                layout.Append(buttonDisabled);

                if (Layout == sbSpeedButtonLayout.lbLeft)
                {
                    layout.Append(imageDis);
                    layout.Append(labelDis);
                }
                if (Layout == sbSpeedButtonLayout.lbRight)
                {
                    layout.Append(labelDis);
                    layout.Append(imageDis);
                }
                if (Layout == sbSpeedButtonLayout.lbBottom)
                {
                    layout.Append(labelDis);
                    layout.Append("<tr>");
                    layout.Append(imageDis);
                }
                if (Layout == sbSpeedButtonLayout.lbTop)
                {
                    layout.Append(imageDis);
                    layout.Append("<tr>");
                    layout.Append(labelDis);
                }
                layout.Append(closeLayoutDis);
                buttonDisabled = layout.ToString();
            }

            // Set css class
            string cssClass = "speedbtn_up";
            // Down uses CssClassDown if set, otherwise "speedbtn_dn"; up uses CssClass if set,
            // otherwise "speedbtn_up". A disabled button ignores both and uses
            // "speedbtn_disabled".
            if (this.Down) cssClass = "speedbtn_dn";
            if (!this.Down)
            {
                if (!string.IsNullOrEmpty(this.CssClass)) cssClass = this.CssClass;  
            }
            else
            {
                if (!string.IsNullOrEmpty(this.CssClassDown)) cssClass = this.CssClassDown; 
            }

            // Set Tooltip
            string toolTip = string.Empty;
            if (!string.IsNullOrEmpty(this.ToolTip)) toolTip = "title='" + HttpUtility.HtmlEncode(this.ToolTip) + "'";

            // Font
            string fontInString = string.Empty;
            // Encoded before any wrapping, so markup in the caption appears as text while the
            // wrapper tags added below stay real HTML.
            string caption = HttpUtility.HtmlEncode(Caption);
            // Wraps the caption in a font element when a font name, a size string, or a fore color
            // is present, or when the control is disabled; otherwise the plain encoded caption is
            // used.
            if (!string.IsNullOrEmpty(Font.Name) || !string.IsNullOrEmpty(Font.Size.ToString()) || !ForeColor.IsEmpty || !this.Enabled)
            {
                if (!string.IsNullOrEmpty(Font.Name)) fontInString += "face='" + HttpUtility.HtmlEncode(Font.Name) + "' ";
                // Named sizes become the HTML size scale 1–7 (Large gives size=5), while unit
                // sizes become inline CSS pixels, e.g. 12pt gives round(15.96) = 16, so
                // "font-size:16px".
                if (!string.IsNullOrEmpty(Font.Size.ToString()) && Font.Size.Type != System.Web.UI.WebControls.FontSize.AsUnit) fontInString += "size=" + FontSizeConverterToPixels(Font.Size) + " ";
                if (Font.Size.Type == System.Web.UI.WebControls.FontSize.AsUnit) fontInString += "style='font-size:" + FontSizeConverterToPixels(Font.Size) + "px' ";
                if (!ForeColor.IsEmpty) fontInString += "color='" + ForeColor.Name + "' ";
                fontInString = "<font " + fontInString + ">" + caption + "</font>";
            }
            else
            {
                fontInString = caption;
            }
            // Each style wraps the previous result, so with all four set the outermost element is
            // <i> and the innermost is <b>.
            if (Font.Bold) fontInString = "<b> " + fontInString + "</b>";
            if (Font.Strikeout) fontInString = "<strike> " + fontInString + "</strike>";
            if (Font.Underline) fontInString = "<u> " + fontInString + "</u>";
            if (Font.Italic) fontInString = "<i> " + fontInString + "</i>";

            // Width
            string width = string.Empty;
            // Applied to the inner table, not the button element, e.g. width='100px'.
            if (!this.Width.IsEmpty) width = "width='" + this.Width.ToString() + "'";

            System.Web.UI.LiteralControl buttons;
            if (this.Enabled)
            {
                // The raw ID, not the ClientID, goes into the id attribute; class and image URL
                // are encoded before insertion.
                buttons = new System.Web.UI.LiteralControl(String.Format(buttonUp, this.ID, HttpUtility.HtmlEncode(cssClass), HttpUtility.HtmlEncode(ResolveUrl(this.ImageUrl)), fontInString, toolTip, width));
            }
            else
            {
                buttons = new System.Web.UI.LiteralControl(String.Format(buttonDisabled, this.ID, "speedbtn_disabled", HttpUtility.HtmlEncode(ResolveUrl(this.ImageUrl)), fontInString, toolTip, width));
            }
            // The literal is created only to write the string and is never added to the Controls
            // collection.
            buttons.RenderControl(writer);
        }
        /// <summary>
        /// Returns either an HTML font size (1–7) for named sizes or a pixel count for unit sizes;
        /// NotSet returns 1. Smaller shares 3 with Small and Larger shares 5 with Large.
        /// </summary>
        private static int FontSizeConverterToPixels(System.Web.UI.WebControls.FontUnit unitSize)
        {
            int size = 1;
            if (!(unitSize.Type == System.Web.UI.WebControls.FontSize.NotSet || unitSize.Type == System.Web.UI.WebControls.FontSize.AsUnit))
            {
                switch (unitSize.Type)
                {
                    case System.Web.UI.WebControls.FontSize.XXSmall:
                        size = 1;
                        break;
                    case System.Web.UI.WebControls.FontSize.XSmall:
                        size = 2;
                        break;
                    case System.Web.UI.WebControls.FontSize.Smaller:
                    case System.Web.UI.WebControls.FontSize.Small:
                        size = 3;
                        break;
                    case System.Web.UI.WebControls.FontSize.Medium:
                        size = 4;
                        break;
                    case System.Web.UI.WebControls.FontSize.Larger:
                    case System.Web.UI.WebControls.FontSize.Large:
                        size = 5;
                        break;
                    case System.Web.UI.WebControls.FontSize.XLarge:
                        size = 6;
                        break;
                    case System.Web.UI.WebControls.FontSize.XXLarge:
                        size = 7;
                        break;
                    default:
                        size = 1;
                        break;
                }
            }
            else
            {
                if (unitSize.Type == System.Web.UI.WebControls.FontSize.AsUnit)
                {
                    switch (unitSize.Unit.Type)
                    {
                        case System.Web.UI.WebControls.UnitType.Pixel:
                            size = (int)Math.Round(unitSize.Unit.Value);
                            break;
                        case System.Web.UI.WebControls.UnitType.Point:
                            // Points convert at 1.33 px each, e.g. 10pt gives round(13.3) = 13.
                            size = (int)Math.Round(unitSize.Unit.Value * 1.33);
                            break;
                        case System.Web.UI.WebControls.UnitType.Em:
                            // Em and percentage are taken relative to a 16px base: 1.5em gives 24,
                            // and 75% gives round(12) = 12; unit types not listed fall back to 16.
                            size = (int)Math.Round(unitSize.Unit.Value * 16);
                            break;
                        case System.Web.UI.WebControls.UnitType.Percentage:
                            size = (int)Math.Round((unitSize.Unit.Value * 16) / 100);
                            break;
                        default:
                            size = 16;
                            break;
                    }
                }
            }
            return size;
        }

        // load
        protected override void OnLoad(EventArgs e)
        {
            // Page.Header is used without a null check, so the hosting page needs a server-side
            // head element.
            base.OnLoad(e);

            string scriptKey = "TallaVel.Skins.SpeedButton.css";
            Type scriptType = typeof(PxSpeedButton);
            string scriptID = "PxSpeedButton.css";

            // The link is looked up by a fixed ID, so with several buttons on one page only the
            // first adds the stylesheet.
            if (this.Page.Header.FindControl(scriptID) == null)
            {
                string styleKey = "<link rel='stylesheet' text='text/css' href='{0}' />";
                // The key must equal the name in the WebResource assembly attribute at the top, or
                // no URL is produced for the embedded stylesheet.
                string url = this.Page.ClientScript.GetWebResourceUrl(scriptType, scriptKey);
                System.Web.UI.LiteralControl cssRef = new System.Web.UI.LiteralControl(string.Format(styleKey, url));
                cssRef.ID = scriptID;
                this.Page.Header.Controls.Add(cssRef);
            }
        }
    }
}
