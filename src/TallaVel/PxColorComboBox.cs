/*
 * Renders an ASP.NET drop-down list of colors in which each option has its own background color
 * and a black or white text color chosen by brightness. The list can be wrapped in table cells
 * together with a caption label, a right-hand label and a button. When PxDataSourceIdName names a
 * PxWebQuery on the page, LoadDataFromPxWebQuery runs from CreateChildControls or Refresh. It
 * fills the items from a built-in palette or from the query field's parameter lists, then selects
 * the current field value; xqu_StateChange rebuilds the items when the query enters insert state.
 * The PxDataSource setter subscribes value_BeforeValidPost and PxWebQuery_BeforePost, which
 * validate the selection and write it back into the query field. A rejected selection appears next
 * to the list on the next render, and a posted button reaches RaisePostBackEvent, which raises
 * Click and then Command.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Web.UI.HtmlControls;
using System.Collections.Specialized;

namespace TallaVel
{
    /// <summary>
    /// Derives from DropDownList, so the items, the selected value and AutoPostBack come from the
    /// base control. It implements IPostBackEventHandler so that a postback can be routed to
    /// RaisePostBackEvent, which is how a click on the optional button is reported.
    /// </summary>
    public class PxColorComboBox : DropDownList, IPostBackEventHandler
    {
        /// <summary>
        /// Caption label written before the list. It is created in CreateChildControls but never
        /// added to Controls, so Render draws it by hand. Its view state is off, so its text is
        /// rebuilt on every request.
        /// </summary>
        private Label fLabel;
        /// <summary>
        /// Label written after the list in table layouts only. It shows either ValidError in red or
        /// RCaption in black.
        /// </summary>
        private Label fRLabel;
       
		/// <summary>
		/// Palette choices read by LoadDataFromPxWebQuery: known named colors, the 216 web-safe hex
		/// colors, both of these, or the list values of the bound query field. Only ColorsFromDB
		/// leaves out the client onChange script that recolors the list.
		/// </summary>
		[Serializable()]
        public enum PxColorComboBoxPalette {OrigNamedColors, WebSafeColors, OrigNamedColorsOrWebSafeColors, ColorsFromDB};

        /// <summary>
        /// Created in CreateChildControls and rendered only when VisibleButton is on. Its ID is the
        /// form key that RaisePostBackEvent looks for to detect a click.
        /// </summary>
        private Button fButton;

        /// <summary>
        /// Plain public fields like these are not kept in view state. A page must assign them on
        /// every request, or declare them in markup, for them to hold after a postback.
        /// </summary>
        public string CaptionCssClass = "";
        /// <summary>
        /// When true and AddTableRow is off, the caption ends with a line break, so the label sits
        /// above the list instead of beside it.
        /// </summary>
        public bool CaptionOnTop = false;
        /// <summary>
        /// Set by value_BeforeValidPost when the bound query rejects the selection. In table
        /// layouts Render then wraps the list in a nested table and shows this text in red beside
        /// it, in place of RCaption.
        /// </summary>
        public string ValidError = string.Empty;

        #region CTOR
        /// <summary>
        /// The Caption and Text getters fall back to defaults when view state is empty. Every
        /// constructor turns the caption label on and automatic postback off.
        /// </summary>
        public PxColorComboBox()
            :base()
        {
            if (Caption == null)
                Caption="Caption: ";
            if (Text == null)
                Text="Text";
            VisibleLabel=true;
            AutoPostBack = false;
        }	
        
        /// <summary>
        /// Stores the caption and text in view state; the layout flags keep their defaults.
        /// </summary>
        public PxColorComboBox(string sCaption, string sText):base()
        {
            Caption = sCaption;
            Text = sText;
            VisibleLabel=true;
            AutoPostBack = false;
        }

        /// <summary>
        /// With AddTableRow on, Render writes the caption and the list into table cells instead of
        /// inline.
        /// </summary>
        public PxColorComboBox(string sCaption, string sText, bool bAddTableRow):base()
        {
            Caption = sCaption;
            Text = sText;
            AddTableRow = bAddTableRow;
            VisibleLabel = true;
            AutoPostBack=false;
        }

        /// <summary>
        /// TableBegin makes Render open a table before the row, and TableEnd makes it close the
        /// table after the row. A group of these controls can share one table by setting TableBegin
        /// on the first and TableEnd on the last.
        /// </summary>
        public PxColorComboBox(string sCaption, string sText, bool bAddTableRow, bool bTableBegin, bool bTableEnd):base()
        {
            Caption = sCaption;
            Text = sText;
            AddTableRow = bAddTableRow;
            TableBegin = bTableBegin;
            TableEnd = bTableEnd;
            VisibleLabel = true;
            AutoPostBack = false;
        }

        /// <summary>
        /// A non-empty button text also turns VisibleButton on through the ButtonText setter, and
        /// that setter forces AutoPostBack off.
        /// </summary>
        public PxColorComboBox(string sCaption, string sText, bool bAddTableRow, bool bTableBegin, bool bTableEnd, string sButtonText):base()
        {
            Caption = sCaption;
            Text = sText;
            AddTableRow = bAddTableRow;
            TableBegin = bTableBegin;
            TableEnd = bTableEnd;
            ButtonText = sButtonText;
            VisibleLabel = true;
            AutoPostBack = false;
        }
        #endregion
        /// <summary>
        /// Runs once child controls are needed, before rendering. The list is loaded first, so
        /// Caption may already hold the query column caption when the label text is built below.
        /// </summary>
        protected override void CreateChildControls()
        {
            LoadDataFromPxWebQuery();

            fLabel = new Label();
            // IDs are built from UniqueID so that several instances on one page get distinct label
            // and button IDs.
            fLabel.ID = "lbl" + UniqueID;
            fLabel.EnableViewState = false;
            
            fRLabel = new Label();
            fRLabel.ID = "lblR" + UniqueID;
            fRLabel.EnableViewState = false;

            // The caption ends with two non-breaking spaces unless CaptionOnTop is set outside a
            // table row, in which case a line break puts it above the list. The Caption setter
            // applies the same rule when the text changes later.
            if (AddTableRow)
            {
                fLabel.Text =  Caption + "&nbsp;&nbsp";
            }
            else if (CaptionOnTop)
                fLabel.Text = Caption + "<br>";
            else
                fLabel.Text = Caption + "&nbsp;&nbsp";

            fLabel.Font.Bold = false;
            // With a CssClass such as "combo", the labels get "combo-label" and "combo-rlabel" so
            // a stylesheet can reach them. Without a CssClass, a fixed font and border are applied
            // to the list itself.
            if (!string.IsNullOrEmpty(base.CssClass))
                fLabel.CssClass = CssClass + "-label";
            if (!string.IsNullOrEmpty(base.CssClass))
               fRLabel.CssClass = CssClass + "-rlabel";
            if (string.IsNullOrEmpty(base.CssClass))
            {
                Font.Name = "verdana";
                Font.Size = FontUnit.XSmall;
                Style["Border"] = "solid 1px #7f9db9";
            }
            fButton = new Button(); // also when ButtonText or VisibleButton turns it on later
            // This ID must stay in step with the form key read in RaisePostBackEvent, or clicks
            // will no longer be detected.
            fButton.ID = "pxbtn" + UniqueID + "_EEE";
            fButton.Text = ButtonText;
        }

        /// <summary>
        /// Restores the option colors, copies the selected option's colors onto the list, and sets
        /// the default background and enabled state. It then writes either table markup around the
        /// caption, list, button and right label, or only the caption, list and button in sequence.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            foreach (ListItem li in Items) // the options' colours are not kept in the view state
                if (li.Attributes.CssStyle["background-color"] == null)
                {
                    // The placeholder item, whose value is ChooseValueText, is not parsed; it is
                    // painted white. Every other value must be a string ColorTranslator.FromHtml
                    // accepts, such as a known name or a hex string. Items added by
                    // xqu_StateChange carry no styles and get them here.
                    Color lc = (li.Value == ChooseValueText) ? Color.White : System.Drawing.ColorTranslator.FromHtml(li.Value);
                    li.Attributes.CssStyle.Add("background-color", (li.Value == ChooseValueText) ? lc.Name : li.Value);
                    li.Attributes.CssStyle.Add("color", ContrastColorAsHexString(lc));
                }
            // The color script is placed ahead of any existing onChange handler, so on the client
            // the list takes the chosen option's colors before the other code runs.
            if ((ColorPalette != PxColorComboBoxPalette.ColorsFromDB) && (Items.Count > 0))
            {
                string sOnChange = Attributes["onChange"];
                string sColorScript = "this.style.backgroundColor = this.options[this.selectedIndex].style.backgroundColor; this.style.color = this.options[this.selectedIndex].style.color";
                Attributes["onChange"] = sColorScript + ";" + sOnChange;

                // On the server the list's own style copies the selected option's colors, so the
                // first paint already shows the current color.
                if (SelectedIndex != -1)
                {
                    ListItem item = Items[SelectedIndex];
                    Style["background-color"] = item.Attributes.CssStyle["background-color"];
                    Style["color"] = item.Attributes.CssStyle["color"];
                }
            }

            // Without a CssClass, the list background is white when disabled or read-only and
            // beige when editable.
            if (string.IsNullOrEmpty(base.CssClass))
            {
                if (!Enabled)
                {
                    BackColor = System.Drawing.Color.White;
                }
                else if (ReadOnly)
                    BackColor = System.Drawing.Color.White;
                else
                    BackColor = System.Drawing.Color.Beige;
            }
            // Enabled is recomputed from ReadOnly on every render. ReadOnly, which
            // LoadDataFromPxWebQuery and xqu_StateChange set from the query state, therefore
            // decides whether the list and the shown button can be used.
            if (VisibleButton)
                fButton.Enabled = !ReadOnly;
            Enabled = !ReadOnly;

            // Any of the three flags selects the cell layout. AddTableRow writes a full row,
            // AddTdToLabel leaves out the trailing cells, and AddOnlyTdToLabel also leaves out the
            // opening row and caption cell markup.
            if ((AddTableRow) || (AddTdToLabel) || (AddOnlyTdToLabel))
            {
                string style=string.Empty;

                // Caption cell width is CaptionWidth when non-zero, otherwise 180 pixels on the
                // row that begins the table, otherwise no style. For example, CaptionWidth 120
                // gives style='width:120px;vertical-align:middle'.
                if (CaptionWidth != 0)
                    style = string.Format("style='width:{0}px;vertical-align:middle'", CaptionWidth);

                if ((String.IsNullOrEmpty(style)) && (TableBegin))
                    style = string.Format("style='width:{0}px;vertical-align:middle'", 180);
                LiteralControl td;
                // AlignLabel is used as an index into PxEdit.AlignString for the cell's align
                // attribute. A table is opened only when TableBegin is set.
                if (TableBegin)
                    td=new LiteralControl(String.Format("<table><tr><td align={0} " + style + ">", PxEdit.AlignString[(int)AlignLabel]));
                else
                    td = new LiteralControl(String.Format("<tr><td align={0} " + style + ">", PxEdit.AlignString[(int)AlignLabel]));
                if ( ! AddOnlyTdToLabel ) 
                    td.RenderControl(writer);

                if (VisibleLabel)
                {
                    fLabel.RenderControl(writer);
                }
                // The list, the button and the right-hand label all share this second cell.
                LiteralControl tdFirst = new LiteralControl("<td style='vertical-align:middle'>");
                tdFirst.RenderControl(writer);
                // With a validation message, the list and the message go into a nested one-row
                // table so the red text sits beside the list.
                if (!string.IsNullOrEmpty(ValidError))
                {
                    LiteralControl tdValidTable= new LiteralControl("<table border=0 margin=0 pading=0><tr><td>");
                    tdValidTable.RenderControl(writer);
                }
                base.Render(writer);
                if (VisibleButton)
                {
                    fButton.RenderControl(writer);
                }
                // ValidError is a plain field, so the message shows only on the request in which
                // validation failed.
                if (!string.IsNullOrEmpty(ValidError))
                {
                    LiteralControl tdValid = new LiteralControl("<td>");
                    tdValid.RenderControl(writer);
                    fRLabel.Text = ValidError;
                    fRLabel.ForeColor = Color.Red;
                    fRLabel.RenderControl(writer);
                    LiteralControl tdValidTableEnd = new LiteralControl("</table>");
                    tdValidTableEnd.RenderControl(writer);
                }
                else
                {
                    // RCaption appears, in black, only when there is no validation message.
                    if (!string.IsNullOrEmpty(RCaption))
                    {
                        fRLabel.Text = RCaption;
                        fRLabel.ForeColor = Color.Black;
                        fRLabel.RenderControl(writer);
                    }
                }
                // Full rows add two more cells and, with TableEnd, close the table. The
                // AddTdToLabel forms leave the row open for the page to continue.
                if (!(AddTdToLabel || AddOnlyTdToLabel))
                {
                    LiteralControl tdNext = new LiteralControl("<td>");
                    tdNext.RenderControl(writer);
                    LiteralControl tdLast = new LiteralControl("<td>");
                    tdLast.RenderControl(writer);
                    LiteralControl tdTableEnd;
                    if (TableEnd)
                        tdTableEnd = new LiteralControl("</table>");
                    else
                        tdTableEnd = new LiteralControl("");
                    tdTableEnd.RenderControl(writer);
                }
            }
            else
            {
                // Outside table layouts, the caption label, the list and the button are written
                // one after another, and the right-hand label is not rendered.
                if (VisibleLabel)
                    fLabel.RenderControl(writer);
                base.Render(writer);
                if (VisibleButton)
                {
                    fButton.RenderControl(writer);
                }
            }
        }

        /// <summary>
        /// Parses an HTML color string, such as "#FF0033" or a known name, and adds it as a color
        /// item. A string that FromHtml rejects makes its exception leave this method.
        /// </summary>
        private void AddColorItem(PxColorComboBox obj, string c)
        {
            System.Drawing.Color color = System.Drawing.ColorTranslator.FromHtml(c);
            AddColorItem(obj, color, "");
        }
        /// <summary>
        /// Builds one option. With no NonColorName, the value is the color's known name or, for
        /// other colors, its "#RRGGBB" string. With a NonColorName, as used for the ChooseValueText
        /// placeholder, that text becomes the value and the color only sets the background.
        /// </summary>
        private void AddColorItem(PxColorComboBox obj, System.Drawing.Color c, string NonColorName="")
        {
            ListItem item = new ListItem();
            if (NonColorName == "")
                if (c.IsKnownColor)
                    item.Value = c.Name;
                else
                    item.Value = ColorToHexString(c);
            else
                item.Value = NonColorName;

            // The item is preselected when it matches the current selection in the same form it
            // was stored in: by name for known colors and by hex string otherwise.
            if ((c.IsKnownColor) || (NonColorName == ""))
                item.Selected = (SelectedColorName == item.Value);
            else
                item.Selected = (SelectedColorHexValue == item.Value);

            if (NonColorName == "")
            {
                // Each option carries its own inline background and a black or white text color
                // from ContrastColorAsHexString, so its label stays readable.
                item.Attributes.CssStyle.Add("background-color", item.Value);
                item.Attributes.CssStyle.Add("color", ContrastColorAsHexString(c));
            }
            else
            {
                item.Attributes.CssStyle.Add("background-color", c.Name);
                item.Attributes.CssStyle.Add("color", ContrastColorAsHexString(c));
            }

            // Items are appended, so callers clear the list first and add the placeholder before
            // the palette to keep it at index 0.
            obj.Items.Add(item);
        }
        /// <summary>
        /// Weighted brightness on a 0 to 255 scale. The sum and the division are integer
        /// operations, so the fraction is dropped before conversion to double. Pure red (255,0,0)
        /// gives 76245 / 1000 = 76, and white gives 255000 / 1000 = 255.
        /// </summary>
        public static double ColorBrightness(Color c)
        {
            return ((c.R * 299) + (c.G * 587) + (c.B * 114)) / 1000;
        }
        /// <summary>
        /// Chooses black text for colors brighter than 128 and white text otherwise. White (255)
        /// gets "#000000", pure red (76) gets "#FFFFFF", and a brightness of exactly 128 still gets
        /// white.
        /// </summary>
        public static string ContrastColorAsHexString(Color c)
        {
            double brightness = ColorBrightness(c);
            if (brightness > 128)
                return "#000000";
            else
                return "#FFFFFF";
        }
        /// <summary>
        /// Parses the selected value as an HTML color and returns it as "#RRGGBB". It returns an
        /// empty string when the placeholder is selected or the value parses to Color.Empty, as an
        /// empty value does. A selected "Red" reads back as "#FF0000".
        /// </summary>
        [Description("Returns or sets the HTML hex value of the currently selected color as a string"), Category("Appearance"), Bindable(true)]
        public string SelectedColorHexValue
        {
            get
            {
                Color selectedColor = Color.Empty;

                if (ChooseValueText != SelectedValue)
                    selectedColor = System.Drawing.ColorTranslator.FromHtml(this.SelectedValue);

                if (selectedColor.IsEmpty)
                    return "";
                else
                    return ColorToHexString(selectedColor);

            }

            // Writes the string straight into SelectedValue, so it selects only an item whose
            // stored value is exactly that text. Named colors are stored by name, so their hex
            // form does not select them. Any exception from the assignment is swallowed.
            set
            {
                try
                {
                    if (value == null || value == "")
                        this.SelectedValue = string.Empty;
                    else
                    {
                        this.SelectedValue = value;
                    }
                }

                catch (System.Exception)
                {
                    //do nothing
                }
            }
        }
        /// <summary>
        /// Formats red, green and blue as two upper-case hex digits each and drops alpha. For
        /// example, R 255, G 0, B 51 gives "#FF0033".
        /// </summary>
        public static string ColorToHexString(System.Drawing.Color c)
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}", c.R, c.G, c.B);
        }
        /// <summary>
        /// Works like SelectedColorHexValue, but returns known colors by name, matching how
        /// AddColorItem stores their values, and other colors as "#RRGGBB".
        /// </summary>
        [Description("Returns or sets the name of the currently selected color as a string."), Category("Appearance"), Bindable(true)]
        public string SelectedColorName
        {
            get
            {
                Color selectedColor = Color.Empty;

                if (ChooseValueText != SelectedValue)
                    selectedColor = System.Drawing.ColorTranslator.FromHtml(this.SelectedValue);

                if (selectedColor.IsEmpty)
                    return "";

                else

                    if (selectedColor.IsKnownColor)
                        return selectedColor.Name;
                    else
                        return ColorToHexString(selectedColor);
            }

            // Works like the SelectedColorHexValue setter: the text must equal an item value, and
            // failures are swallowed.
            set
            {
                try 
                {
                    if (value == null || value == "")
                        this.SelectedValue = string.Empty;
                    else {
                        this.SelectedValue = value;
                    }
                }

                catch (System.Exception)
                {
                    //do nothing
                }
            }
        }

        /// <summary>
        /// Raised by RaisePostBackEvent when the button was posted, before Command.
        /// </summary>
        public event EventHandler Click;
        protected virtual void OnClick(EventArgs e)
        {
            if (Click != null)
            {
                Click(this, e);
            }
        }

        /// <summary>
        /// CommandName and CommandArgument travel in the CommandEventArgs raised with Command after
        /// a button click; both default to empty.
        /// </summary>
        public string CommandArgument
        {
            get
            {
                string s = (string)ViewState["CommandArgument"];
                if (s != null)
                {
                    return s;
                }
                return string.Empty;
            }
            set
            {
                ViewState["CommandArgument"] = value;
            }
        }
        
        // Property: CommandName
        public string CommandName
        {
            get
            {
                string s = (string)ViewState["CommandName"];
                if (s != null)
                {
                    return s;
                }
                return string.Empty;
            }
            set
            {
                ViewState["CommandName"] = value;
            }
        }
        /// <summary>
        /// Text of the placeholder item at the top of every loaded list, and also that item's
        /// value. Render, the selected-color properties and the query handlers compare against it
        /// to mean "no color". Set it before the items are built, because items already stored keep
        /// the old text.
        /// </summary>
        public string ChooseValueText
        {
            get
            {
                string s = (string)ViewState["ChooseValueText"];
                if (s != null)
                {
                    return s;
                }
                return PxCulture.GetText("sChooseValue");
            }
            set
            {
                ViewState["ChooseValueText"] = value;
            }
        }
        
        private static readonly object EventClick = new object();
        /// <summary>
        /// Key under which Command handlers are kept in the control's Events list; Command's add
        /// and remove accessors and OnCommand all use it.
        /// </summary>
        private static readonly object EventCommand = new object();
        /// <summary>
        /// Defaults to false. LoadDataFromPxWebQuery and xqu_StateChange set it from the query
        /// state, and Render derives Enabled from it.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                object o = ViewState["ReadOnly"];
                return ((o != null) && ((bool)o));
            }
            set
            {
                ViewState["ReadOnly"] = value;
            }
        }

        public virtual string OnClientClick
        {
            get
            {
                string s = (string)ViewState["OnClientClick"];
                if (s == null)
                {
                    return string.Empty;
                }
                return s;
            }
            set
            {
                ViewState["OnClientClick"] = value;
            }
        }
        public virtual string PostBackUrl
        {
            get
            {
                string s = (string)ViewState["PostBackUrl"];
                if (s != null)
                {
                    return s;
                }
                return string.Empty;
            }
            set
            {
                ViewState["PostBackUrl"] = value;
            }
        }
        /// <summary>
        /// Stored in view state as an int and cast back to the enum. It defaults to taRightJustify
        /// and indexes PxEdit.AlignString when Render writes the caption cell.
        /// </summary>
        public enumAlignLabel AlignLabel
        {
            get
            {
                if (ViewState["AlignLabel"] == null)
                {
                    return enumAlignLabel.taRightJustify;
                }
                return (enumAlignLabel)ViewState["AlignLabel"];
            }
            set
            {
                ViewState["AlignLabel"] = (int)value;
            }
        }
        /// <summary>
        /// Handlers are kept in the Events list under EventCommand rather than in a delegate field.
        /// </summary>
        public event CommandEventHandler Command
        {
            add
            {
                Events.AddHandler(EventCommand, value);
            }
            remove
            {
                Events.RemoveHandler(EventCommand, value);
            }
        }
        /// <summary>
        /// After the base load, passes the current VisibleButton to PxUtil.RegisterButtonClick, so
        /// VisibleButton must be settled before this point in the request.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            PxUtil.RegisterButtonClick(this, VisibleButton);
        }

        /// <summary>
        /// Validates the page when CausesValidation is set. It then treats the postback as a button
        /// click only if the form carries a value under the button's ID. That posted value updates
        /// ButtonText when it differs, and Click and Command are raised in that order.
        /// </summary>
        protected virtual void RaisePostBackEvent(string eventArgument)
        {
            if (CausesValidation)
            {
                Page.Validate(ValidationGroup);
            }
            NameValueCollection nameValue = null;
            if (Page.IsPostBack)
                nameValue = Context.Request.Form;
            if (nameValue != null)
            {
                if (nameValue["pxbtn" + UniqueID + "_EEE"] != null)
                {
                    string s = nameValue["pxbtn" + UniqueID + "_EEE"];
                    if (!ButtonText.Equals(s))
                        ButtonText = s;
                    OnClick(EventArgs.Empty);
                    OnCommand(new CommandEventArgs(CommandName, CommandArgument));
                }
            }
        }

        /// <summary>
        /// Explicit interface member that forwards to the virtual overload, so derived controls can
        /// change the handling.
        /// </summary>
        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            RaisePostBackEvent(eventArgument);
        }

        /// <summary>
        /// Calls the Command handlers, then bubbles the same arguments to parent controls so a
        /// containing control can handle the command too.
        /// </summary>
        protected virtual void OnCommand(CommandEventArgs e)
        {
            CommandEventHandler handler = (CommandEventHandler)Events[EventCommand];
            if (handler != null)
            {
                handler(this, e);
            }
            RaiseBubbleEvent(this, e);
        }

        /// <summary>
        /// Defaults to "Text" when nothing is stored.
        /// </summary>
        public string Text
        {
            get
            {
                string s = (string)ViewState["Text"];
                if (s != null)
                {
                    return s;
                }
                return "Text";
            }
            set
            {
                ViewState["Text"] = value;
            }
        }

        /// <summary>
        /// The getter falls back to "ButtonText" when the button is visible and to empty otherwise.
        /// Setting any value other than the empty string, null included, turns VisibleButton on and
        /// so AutoPostBack off; an empty string does not turn it off. The button receives the text
        /// if it already exists.
        /// </summary>
        public string ButtonText
        {
            get
            {
                string s = (string)ViewState["ButtonText"];
                if (s != null)
                {
                    return s;
                }
                else
                    if (VisibleButton)
                        return "ButtonText";
                    else
                        return string.Empty;
            }
            set
            {
                ViewState["ButtonText"] = value;
                if (value!="")
                    VisibleButton = true;
                if (fButton!=null)
                    fButton.Text = value;
            }
        }
        /// <summary>
        /// Defaults to "Caption: ", which LoadDataFromPxWebQuery and xqu_StateChange treat as unset
        /// and replace with the query column caption. Setting it after CreateChildControls
        /// reformats fLabel by the same rule used there.
        /// </summary>
        public string Caption
        {
            get
            {
                string s = (string)ViewState["Caption"];
                if (s != null)
                {
                    return s;
                }
                else
                {
                    return "Caption: ";
                }
            }
            set
            {
                ViewState["Caption"] = value;
                if (fLabel != null)
                {
                    if (AddTableRow) 
                    {
                        fLabel.Text = Caption + "&nbsp;&nbsp";
                    }
                    else if (CaptionOnTop)
                        fLabel.Text = Caption + "<br>";
                    else
                        fLabel.Text = Caption + "&nbsp;&nbsp";
                }
            }
        }
        /// <summary>
        /// Right-hand caption shown after the list in table layouts when ValidError is empty.
        /// </summary>
        public string RCaption
        {
            get
            {
                string s = (string)ViewState["RCaption"];
                if (s != null)
                {
                    return s;
                }
                return string.Empty;
            }
            set
            {
                ViewState["RCaption"] = value;
                if (fRLabel != null)
                {
                    if (AddTableRow)
                    {
                        fRLabel.Text = RCaption + "&nbsp;&nbsp";
                    }
                    else if (CaptionOnTop)
                        fRLabel.Text = RCaption + "<br>";
                    else
                        fRLabel.Text = RCaption + "&nbsp;&nbsp";
                }
            }
        }

        /// <summary>
        /// A visible button takes over posting back, so turning it on forces AutoPostBack off.
        /// Turning it off leaves AutoPostBack as it is.
        /// </summary>
        public bool VisibleButton
        {
            get
            {
                object o = ViewState["VisibleButton"];
                return ((o != null) && ((bool)o));
            }
            set
            {
                ViewState["VisibleButton"] = value;
                
                if (value)
                    AutoPostBack = false;
            }
        }
        /// <summary>
        /// Defaults to false when unset, though every constructor sets it to true.
        /// </summary>
        public bool VisibleLabel
        {
            get
            {
                object o = ViewState["VisibleLabel"];
                return ((o != null) && ((bool)o));
            }
            set
            {
                ViewState["VisibleLabel"] = value;
            }
        }
        /// <summary>
        /// With TableBegin, a table is opened before the row, and the caption cell gets 180 pixels
        /// when CaptionWidth is 0. With TableEnd, the table is closed after a full row.
        /// </summary>
        public bool TableBegin = false;
        public bool TableEnd = false;
        /// <summary>
        /// Caption cell width in pixels. The default of 0 leaves the width unset, except on a
        /// TableBegin row.
        /// </summary>
        public int CaptionWidth
        {
            get
            {
                object o = ViewState["CaptionWidth"];
                if (o != null)
                    return (int)o;
                else
                    return 0;
            }
            set
            {
                ViewState["CaptionWidth"] = value;
            }
        }

        /// <summary>
        /// Assigning Caption to itself after storing the flag re-runs the Caption setter, so the
        /// label text picks up the row formatting.
        /// </summary>
        public bool AddTableRow
        {
            get
            {
                object o = ViewState["AddTableRow"];
                return ((o != null) && ((bool)o));
            }
            set
            {
                ViewState["AddTableRow"] = value;
                Caption = Caption;

            }
        }
        /// <summary>
        /// AddTdToLabel writes the row start and cells but no trailing cells. AddOnlyTdToLabel also
        /// skips the opening row markup.
        /// </summary>
        public bool AddTdToLabel = false;
        public bool AddOnlyTdToLabel = false; // non <tr> caption
        /// <summary>
        /// Lets Refresh force LoadDataFromPxWebQuery to reload during an insert or edit postback;
        /// it is false at all other times.
        /// </summary>
        private bool bRefresh=false;
        /// <summary>
        /// Stored in view state and defaults to OrigNamedColors. It is read when the list is loaded
        /// and in Render.
        /// </summary>
        [Description("Specifies the palette of color choices to supply in the dropdown list"),
        Category("Appearance"),
        DefaultValue(PxColorComboBoxPalette.OrigNamedColors),
        Bindable(true)]
        public PxColorComboBoxPalette ColorPalette
        {
            get
            {
                if (ViewState["ColorPalette"] == null)
                    return PxColorComboBoxPalette.OrigNamedColors;
                else
                    return (PxColorComboBoxPalette)ViewState["ColorPalette"];
            }
            set
            {
                ViewState["ColorPalette"] = value;
            }
        }
        /// <summary>
        /// Write-only. The first assignment stores the query's ID and subscribes the validation,
        /// pre-post and state-change handlers to that query. When a name is already stored, for
        /// example restored from view state on a postback, the handlers go to the query found by
        /// that name and value is not used. Each call adds another subscription.
        /// </summary>
        public PxWebQuery PxDataSource
        {
            set
            {
                if (PxDataSourceIdName == string.Empty)
                {
                    PxDataSourceIdName = value.ID;

                    value.BeforeValidPost += new BeforeValidPostEventHandler(value_BeforeValidPost); 
                    value.BeforePost += new BeforePostEventHandler(PxWebQuery_BeforePost);
                    value.StateChange += new StateChangeEventHandler(xqu_StateChange);
                }
                else
                {
                    if (PxDataSourceIdName != string.Empty)
                    {
                        PxWebQuery xqu = GetPxWebQueryFromName(PxDataSourceIdName);
                        xqu.BeforeValidPost += new BeforeValidPostEventHandler(value_BeforeValidPost);
                        xqu.BeforePost += new BeforePostEventHandler(PxWebQuery_BeforePost);
                        xqu.StateChange += new StateChangeEventHandler(xqu_StateChange);
                    }
                }
            }
        }
        /// <summary>
        /// Runs before the query validates a row to post, and only while the list is visible and
        /// enabled. It turns the selection into a key and asks the query whether that key is valid.
        /// A non-empty message blocks the post and is shown by Render as ValidError.
        /// </summary>
        private void value_BeforeValidPost(object sender, EventArgs e)
        {
            if (Visible && Enabled)
            {
                if (PxDataSourceIdName != string.Empty)
                {
                    string message;
                    PxWebQuery xqu = GetPxWebQueryFromName(PxDataSourceIdName);

                    // No items, an empty value or the placeholder all validate as an empty string.
                    // Otherwise the key comes from GetKeyFromParamWebQuery for web-query parameter
                    // fields, from GetKeyFromParamKey for key parameter fields, or is the item
                    // value itself.
                    if (Items.Count == 0 || SelectedItem.Value == "")
                        message = xqu.IsValidField(FieldName, string.Empty);
                    else
                        if (xqu.IsFieldParamWebQuery(FieldName))
                        {
                            if (SelectedItem.Value == ChooseValueText)
                                message = xqu.IsValidField(FieldName, string.Empty);
                            else
                            {
                                message = xqu.IsValidField(FieldName, xqu.GetKeyFromParamWebQuery(FieldName, SelectedItem.Value));
                            }
                        }
                        else
                        {
                            if (SelectedItem.Value == ChooseValueText)
                                message = xqu.IsValidField(FieldName, string.Empty);
                            else
                            {
                                string key = xqu.IsFieldParamKey(FieldName) ? xqu.GetKeyFromParamKey(FieldName, SelectedItem.Value) : SelectedItem.Value;
                                message = xqu.IsValidField(FieldName, key);
                            }
                        }
                    // An empty result leaves ValidError and IsValidRowToPost unchanged.
                    if (!String.IsNullOrEmpty(message))
                    {
                        xqu.IsValidRowToPost = false;

                        ValidError = message;
                    }
                }
            }
        }
        /// <summary>
        /// Copies the selection into the query field just before it posts, under the same visible
        /// and enabled check. It stores DBNull for no items, an empty value or the placeholder.
        /// Web-query parameter fields get the key from GetKeyFromParamWebQuery, and all other
        /// fields get the selected item's value itself.
        /// </summary>
        private void PxWebQuery_BeforePost(object sender, EventArgs e)
        {
            PxWebQuery xqu;
            if (Visible && Enabled)
            {
                if (PxDataSourceIdName != string.Empty)
                {
                    xqu = GetPxWebQueryFromName(PxDataSourceIdName);
                    if (Items.Count == 0)
                        xqu.Fields[FieldName] = System.DBNull.Value;
                    else 
                        if (SelectedItem.Value == "")
                            xqu.Fields[FieldName] = System.DBNull.Value;
                        else
                            if (xqu.IsFieldParamWebQuery(FieldName))
                            {
                                if (SelectedItem.Value == ChooseValueText)
                                    xqu.Fields[FieldName] = System.DBNull.Value;
                                else
                                    xqu.Fields[FieldName] = xqu.GetKeyFromParamWebQuery(FieldName, SelectedItem.Value);
                            }
                            else
                            {
                                if (SelectedItem.Value == ChooseValueText)
                                    xqu.Fields[FieldName] = System.DBNull.Value;
                                else
                                    xqu.Fields[FieldName] = SelectedItem.Value;
                            }
                }
            }
        }

        /// <summary>
        /// ID of the bound PxWebQuery, resolved by GetPxWebQueryFromName. An empty value means
        /// unbound, and the query handlers and loaders then do nothing.
        /// </summary>
        public string PxDataSourceIdName
        {
            get
            {
                string s = (string)ViewState["PxDataSourceIdName"];
                if (s == null)
                {
                    return string.Empty;
                }
                return s;
            }
            set
            {
                ViewState["PxDataSourceIdName"] = value;
            }

        }
        /// <summary>
        /// Name of the query field and column this list edits. It indexes Fields and Columns and is
        /// passed to the parameter lookups.
        /// </summary>
        public string FieldName
        {
            get
            {
                string s = (string)ViewState["FieldName"];
                if (s == null)
                {
                    return string.Empty;
                }
                return s;
            }
            set
            {
                ViewState["FieldName"] = value;
            }
        }
        /// <summary>
        /// Stored upper-cased, so "red" becomes "RED". When not empty, it is passed to
        /// GetListFromParamWebQuery to narrow the list.
        /// </summary>
        public string Filter
        {
            get
            {
                string s = (string)ViewState["Filter"];
                if (s == null)
                {
                    return string.Empty;
                }
                return s;
            }
            set
            {
                ViewState["Filter"] = value.ToUpper();
            }
        }

        /// <summary>
        /// Fills the items from the bound query and selects the current value. On an insert or edit
        /// postback it does nothing unless called through Refresh, so the user's posted choice is
        /// not replaced by the stored field value.
        /// </summary>
        private void LoadDataFromPxWebQuery()
        {
            if (PxDataSourceIdName != string.Empty)
            {
                string[] arList;
                PxWebQuery xqu = GetPxWebQueryFromName(PxDataSourceIdName);

                if (!(Page.IsPostBack && (xqu.StateQuery == PxWebQuery.eStateQuery.sqInsert || xqu.StateQuery == PxWebQuery.eStateQuery.sqEdit) && !bRefresh))
                {

                    // In editing states, ReadOnly follows Enabled; any other state makes the list
                    // read-only.
                    if (xqu.StateQuery == PxWebQuery.eStateQuery.sqInsert || xqu.StateQuery == PxWebQuery.eStateQuery.sqEdit)
                    {
                        if (!Enabled)
                            ReadOnly = true;
                        else
                            ReadOnly = false;
                    }
                    else
                        ReadOnly = true;

                    // Replaces the default caption with the column caption.
                    if (Caption == "Caption: ")
                        Caption = xqu.Columns[FieldName].Caption;
                    // In the database palette, the field's parameter list supplies the item
                    // strings, which must be color names or hex strings that FromHtml accepts. If
                    // the field is both a key parameter and a web-query parameter, the second
                    // block rebuilds the items and its selection wins.
                    if (ColorPalette == PxColorComboBoxPalette.ColorsFromDB)
                    {

                        if (xqu.IsFieldParamKey(FieldName))
                        {
                            arList = xqu.GetListFromParamKey(FieldName);
                            Items.Clear();
                            AddColorItem(this, Color.White, ChooseValueText);
                            for (int i = 0; (i < arList.Length); i++)
                                AddColorItem(this, arList[i]);
                            // An empty query selects nothing. Otherwise the field value selects
                            // the matching item, and SelectedIndex becomes -1 when no item has
                            // that value.
                            if (xqu.Count==0)
                            {
                                this.SelectedIndex = -1;
                            }
                            else
                            {
                                this.SelectedValue = xqu.Fields[FieldName].ToString();
                                this.SelectedIndex = this.Items.IndexOf(this.Items.FindByValue(xqu.Fields[FieldName].ToString()));
                            }
                        }
                        if (xqu.IsFieldParamWebQuery(FieldName))
                        {
                            arList = null;
                            if (String.IsNullOrEmpty(Filter))
                            {
                                arList = xqu.GetListFromParamWebQuery(FieldName);
                            }
                            else
                                arList = xqu.GetListFromParamWebQuery(FieldName, Filter);
                            Items.Clear();
                            AddColorItem(this, Color.White, ChooseValueText);
                            for (int i = 0; (i < arList.Length); i++)
                                AddColorItem(this, arList[i]);
                            if (xqu.Count > 0)
                            {
                                // For web-query parameter fields, the stored field value is a key,
                                // which is mapped back to the displayed value before matching.
                                this.SelectedValue = xqu.GetValueFromParamWebQuery(FieldName, xqu.Fields[FieldName].ToString());
                                this.SelectedIndex = this.Items.IndexOf(this.Items.FindByValue(xqu.GetValueFromParamWebQuery(FieldName, xqu.Fields[FieldName].ToString())));
                            }
                        }

                    }
                    else
                    {
                        // Built-in palettes always start with the placeholder, then named colors,
                        // web-safe colors or both, then two fixed hex items. When the query has
                        // rows, the item equal to the field value is selected.
                        Array colorValues=null;
                        Items.Clear();
                        AddColorItem(this, Color.White, ChooseValueText);

                        if ((ColorPalette == PxColorComboBoxPalette.OrigNamedColors) || (ColorPalette == PxColorComboBoxPalette.OrigNamedColorsOrWebSafeColors))
                        {
                            // Every KnownColor value except system colors and Transparent becomes
                            // a named item.
                            colorValues = System.Enum.GetValues(typeof(System.Drawing.KnownColor));
                            foreach (object o in colorValues)
                            {
                                Color item = System.Drawing.Color.FromKnownColor((System.Drawing.KnownColor)o);
                                if (!(item.IsSystemColor || (item.Name == "Transparent")))
                                {
                                    AddColorItem(this, item);
                                }
                            }
                        }
                        if ((ColorPalette == PxColorComboBoxPalette.WebSafeColors) || (ColorPalette == PxColorComboBoxPalette.OrigNamedColorsOrWebSafeColors))
                        {
                            colorValues = ColorPaletteWebSafe();
                            foreach (string s in colorValues)
                                AddColorItem(this, s);
                        }

                        // These two fixed items are appended after the palette in every built-in
                        // mode.
                        AddColorItem(this, "#F0F8FF"); 
                        AddColorItem(this, "#0022CC"); 
                    
                        if (xqu.Count > 0)
                        {
                            this.SelectedValue = xqu.Fields[FieldName].ToString();
                            this.SelectedIndex = this.Items.IndexOf(this.Items.FindByValue(xqu.Fields[FieldName].ToString()));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds the 216 web-safe colors as "#RRGGBB" strings from six levels per channel, with
        /// red changing slowest: "#000000", "#000033", … "#0000FF", "#003300", … "#FFFFFF". The
        /// list is then copied into an array in the same order.
        /// </summary>
        protected string[] ColorPaletteWebSafe()
        {
            List<string> myColors = new List<string>();
            string[] chars = new string[] {
                "00",
                "33",
                "66",
                "99",
                "CC",
                "FF"
            };
            for (int i = 0; (i < chars.Length); i++)
                for (int j = 0; (j < chars.Length); j++)
                    for (int k = 0; (k < chars.Length); k++)
                    {
                        string color = ("#" + chars[i] + chars[j] + chars[k]);
                        myColors.Add(color);
                    }
            string[] colorValues = new string[myColors.Count];
            int nIndex = 0;
            foreach (string s in myColors)
            {
                colorValues[nIndex] = s.ToString();
                nIndex++;
            }
            return colorValues;
        }
        /// <summary>
        /// Reloads the items from the query even during an insert or edit postback. bRefresh is set
        /// only for the duration of the call.
        /// </summary>
        public void Refresh()
        {
            bRefresh = true;
            LoadDataFromPxWebQuery();
            bRefresh = false;
        }

        /// <summary>
        /// Looks the query up by ID: first through the form's FindControl, then in each
        /// ContentPlaceHolder that is a direct child of the form. It also searches
        /// ContentPlaceHolders found among the children of each UpdatePanel's children. It returns
        /// null when nothing matches, and it searches for the parameter, not the property of the
        /// same name.
        /// </summary>
        public PxWebQuery GetPxWebQueryFromName(string PxDataSourceIdName)
        {
            PxWebQuery xqu = (PxWebQuery)Page.Form.FindControl(PxDataSourceIdName);
            if (xqu == null)
            {
                for (int i = 0; (i < Page.Form.Controls.Count); i++)
                {
                    if (Page.Form.Controls[i] is ContentPlaceHolder)
                    {
                        ContentPlaceHolder ph = (ContentPlaceHolder)(Page.Form.Controls[i]);
                        xqu = (PxWebQuery)ph.FindControl(PxDataSourceIdName);
                        if (xqu != null)
                        {
                            return xqu;
                        }
                    }
                    // Inside an UpdatePanel, placeholders are looked for among the children of the
                    // panel's children, not among the panel's direct children.
                    if (Page.Form.Controls[i] is UpdatePanel)
                    {
                        UpdatePanel upd = (UpdatePanel)(Page.Form.Controls[i]);
                        for (int k = 0; (k < upd.Controls.Count); k++)
                        {
                            Control c = upd.Controls[k];
                            for (int j = 0; (j < c.Controls.Count); j++)
                            {
                                if (c.Controls[j] is ContentPlaceHolder)
                                {
                                    ContentPlaceHolder ph = (ContentPlaceHolder)(c.Controls[j]);
                                    xqu = (PxWebQuery)ph.FindControl(PxDataSourceIdName);
                                    if (xqu != null)
                                        return xqu;
                            }
                        }
                    }
                }
            }
            }
            return xqu;
        }

        /// <summary>
        /// Runs when the query changes state. Editing states set ReadOnly from Enabled, and any
        /// other state makes the list read-only. On entering insert, it also sets the caption and
        /// rebuilds the items from the field's parameter lists.
        /// </summary>
        private void xqu_StateChange(object sender, EventArgs e)
        {
            if (PxDataSourceIdName != string.Empty)
            {
                string[] arList;

                PxWebQuery xqu = GetPxWebQueryFromName(PxDataSourceIdName);

                if (xqu.StateQuery == PxWebQuery.eStateQuery.sqInsert || xqu.StateQuery == PxWebQuery.eStateQuery.sqEdit)
                {
                    if (!Enabled)
                        ReadOnly = true;
                    else
                        ReadOnly = false;

                    if (xqu.StateQuery == PxWebQuery.eStateQuery.sqInsert)
                    {
                        if (Caption == "Caption: ")
                            Caption = xqu.Columns[FieldName].Caption;
                        if (xqu.IsFieldParamKey(FieldName))
                        {
                            arList = xqu.GetListFromParamKey(FieldName);
                            Items.Clear();
                            // These are plain text items with no style attributes; Render adds
                            // their colors the next time it runs, which needs every value except
                            // the placeholder to parse with FromHtml.
                            Items.Add(ChooseValueText);
                            for (int i = 0; (i < arList.Length); i++)
                                this.Items.Add(arList[i]);
                            // Selects the item matching the current field value, or none (-1) when
                            // no item has that value.
                            this.SelectedIndex = this.Items.IndexOf(this.Items.FindByValue(xqu.Fields[FieldName].ToString()));
                        }
                        if (xqu.IsFieldParamWebQuery(FieldName))
                        {
                            arList = xqu.GetListFromParamWebQuery(FieldName);
                            Items.Clear();
                            Items.Add(ChooseValueText);
                            for (int i = 0; (i < arList.Length); i++)
                                this.Items.Add(arList[i]);
                            this.SelectedIndex = this.Items.IndexOf(this.Items.FindByValue(xqu.GetValueFromParamWebQuery(FieldName, xqu.Fields[FieldName].ToString())));
                        }
                    }
                }
                else
                    ReadOnly = true;
            }
        }
    }
}
