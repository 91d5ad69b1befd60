/*
 * Extends the ASP.NET radio button with a caption label and an optional push button, rendered
 * inline or as cells of an HTML table row. CreateChildControls builds the label and button, whose
 * texts follow the ViewState-backed Caption and ButtonText properties; Render then writes label,
 * radio and button in the chosen layout and disables them when ReadOnly is set. On postback,
 * RaisePostBackEvent looks for the button's posted value and, when found, raises Click and then
 * Command, which also bubbles up to parent controls.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing;

namespace TallaVel
{
    /// <summary>
    /// ValidationProperty makes page validators read the Text property of this control.
    /// </summary>
    [ToolboxData("<{0}:PxRadioButton runat=server></{0}:PxRadioButton>")]
    [ValidationProperty("Text")]
    public class PxRadioButton : RadioButton, IPostBackEventHandler
    {
        /// <summary>
        /// Plain fields, unlike the ViewState properties below, so they must be set again on each
        /// request; CaptionOnTop puts a line break after the caption, and TableBegin and TableEnd
        /// open and close the enclosing table in table layout.
        /// </summary>
        public string CaptionCssClass = "";
        public bool CaptionOnTop = false;
        public bool TableBegin = false;
        public bool TableEnd = false;
        public bool AddTdToLabel = false;
        public bool AddOnlyTdToLabel = false;

        /// <summary>
        /// Every constructor shows the label, turns AutoPostBack off and puts the radio into the
        /// group named "group", so instances left with that GroupName share one radio group.
        /// </summary>
        public PxRadioButton()
        {
            if (Caption == null) Caption = "Caption";
            if (Text == null) Text = "Text";

            VisibleLabel = true;

            AutoPostBack = false;
            GroupName = "group";
        }
        public PxRadioButton(string sCaption, string sText)
        {
            Caption = sCaption;
            Text = sText;
            VisibleLabel = true;
            AutoPostBack = false;
            GroupName = "group";
        }
        public PxRadioButton(string sCaption, string sText, bool bAddTableRow)
        {
            Caption = sCaption;
            Text = sText;
            AddTableRow = bAddTableRow;
            VisibleLabel = true;
            AutoPostBack = false;
            GroupName = "group";
        }
        public PxRadioButton(string sCaption, string sText, bool bAddTableRow, bool bTableBegin, bool bTableEnd)
        {
            Caption = sCaption;
            Text = sText;
            AddTableRow = bAddTableRow;
            TableBegin = bTableBegin;
            TableEnd = bTableEnd;
            VisibleLabel = true;
            AutoPostBack = false;
            GroupName = "group";
        }
        public PxRadioButton(string sCaption, string sText, bool bAddTableRow, bool bTableBegin, bool bTableEnd, string sButtonText)
        {
            Caption = sCaption;
            Text = sText;
            AddTableRow = bAddTableRow;
            TableBegin = bTableBegin;
            TableEnd = bTableEnd;
            ButtonText = sButtonText;
            VisibleLabel = true;
            AutoPostBack = false;
            GroupName = "group";
        }

        /// <summary>
        /// Built in CreateChildControls and used by Render and the Caption and ButtonText setters;
        /// they stay null until then, which is why those setters check for null.
        /// </summary>
        private Label fLabel;
        private Button fButton;
        private static readonly object EventClick;
        private static readonly object EventCommand;

        protected override void CreateChildControls()
        {
            fLabel = new Label();
            // Neither child is added to Controls; both get IDs derived from UniqueID and are
            // written out by hand in Render.
            fLabel.ID = "lbl" + UniqueID;
            fLabel.EnableViewState = false;

            // Table layout always puts two non-breaking spaces after the caption; inline layout
            // uses a line break instead when CaptionOnTop is set, so the radio appears below the
            // caption. The Caption setter repeats this rule.
            if (AddTableRow)
            {
                fLabel.Text = string.Format("{0}&nbsp;&nbsp", Caption); 
            }
            else
            {
                if (CaptionOnTop) fLabel.Text = string.Format("{0}<br>", Caption); 
                else fLabel.Text = string.Format("{0}&nbsp;&nbsp", Caption); 
            }

            fLabel.Font.Bold=false;
            fLabel.CssClass = CaptionCssClass;


            // Font and border are set on the radio itself each time child controls are built,
            // replacing any value set earlier.
            Font.Name = "verdana";
            Font.Size=FontUnit.XSmall;
            this.Style["Border"]="solid 0px black";

            fButton = new Button(); // also when ButtonText or VisibleButton turns it on later
            // RaisePostBackEvent looks for a posted form entry under this same string, so the two
            // must stay in step.
            fButton.ID = "pxbtn" + UniqueID + "_EEE";
            fButton.Text = ButtonText;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // ReadOnly drives both look and state: white and disabled when read-only, beige and
            // enabled otherwise, for the radio and any visible button.
            BackColor = ReadOnly ? Color.White : Color.Beige;
            if (VisibleButton) fButton.Enabled = !ReadOnly;
            Enabled = !ReadOnly;
            // Table layout is used when any of the three flags is set; AddTdToLabel and
            // AddOnlyTdToLabel stop after the radio's cell, leaving the button cells and table end
            // to the caller.
            if (AddTableRow || AddTdToLabel || AddOnlyTdToLabel)
            {
                var captionWidth = string.Empty;
                // Caption cell width is CaptionWidth when nonzero, else 180 pixels only when
                // TableBegin is set, else no style; e.g. CaptionWidth 0 with TableBegin gives
                // style='width:180px'.
                if (CaptionWidth != 0) captionWidth = string.Format("style='width:{0}px'", CaptionWidth);
                if (string.IsNullOrEmpty(captionWidth) && TableBegin) captionWidth = string.Format("style='width:{0}px'", 180);
                // The align attribute comes from PxEdit.AlignString at AlignLabel's integer
                // position; TableBegin adds the opening table tag in front of the row.
                var litRow = TableBegin ? new LiteralControl(string.Format("<table><tr><td align={0} " + captionWidth + ">", PxEdit.AlignString[(int)AlignLabel])) : new LiteralControl(string.Format("<tr><td align={0} " + captionWidth + ">", PxEdit.AlignString[(int)AlignLabel]));
                // With AddOnlyTdToLabel the row and caption-cell opening is not written, so the
                // surrounding markup must already supply it.
                if (!AddOnlyTdToLabel) litRow.RenderControl(writer);
                if (VisibleLabel)
                {
                    fLabel.RenderControl(writer);
                }
                var litTd1 = new LiteralControl("<td>");
                litTd1.RenderControl(writer);
                base.Render(writer);
                if (!AddTdToLabel && !AddOnlyTdToLabel)
                {
                    var litTd2 = new LiteralControl("<td>");
                    litTd2.RenderControl(writer);
                    if (VisibleButton)
                    {
                        fButton.RenderControl(writer);
                    }
                    var litTd3 = new LiteralControl("<td>");
                    litTd3.RenderControl(writer);
                    // Only the control with TableEnd closes the table; the others write nothing
                    // here, so one table spans the rows from TableBegin to TableEnd.
                    var eLit = TableEnd ? new LiteralControl("</table>") : new LiteralControl("");
                    eLit.RenderControl(writer);
                }
            }
            else
            {
                // Inline layout: label, radio and button are written one after another with no
                // table markup.
                if (VisibleLabel) fLabel.RenderControl(writer);
                base.Render(writer);
                if (VisibleButton)
                {
                    fButton.RenderControl(writer);
                }
            }
        }

        #region Members

        public event EventHandler Click;

        #endregion

        #region Event Methods

        protected virtual void OnClick(EventArgs e)
        {
            if (Click != null)
            {
                Click(this, e);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Command name and argument live in ViewState and read back as empty strings when unset;
        /// RaisePostBackEvent passes both in the CommandEventArgs.
        /// </summary>
        public string CommandArgument
        {
            get
            {
                string s;
                s = ((string)(ViewState["CommandArgument"]));
                if ((s != null))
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

        public string CommandName
        {
            get
            {
                string s;
                s = ((string)(ViewState["CommandName"]));
                if ((s != null))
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

        [Themeable(false)]
        public virtual string OnClientClick
        {
            get
            {
                string s;
                s = ((string)(ViewState["OnClientClick"]));
                if ((s == null))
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

        [UrlProperty]
        [TypeConverter(typeof(NavigateUrlConverter))]
        [Themeable(false)]
        public virtual string PostBackUrl
        {
            get
            {
                string s;
                s = ((string)(ViewState["PostBackUrl"]));
                if ((s != null))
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

        [Category("Behavior")]
        [Themeable(false)]
        public enumAlignLabel AlignLabel
        {
            get
            {
                // Unset alignment falls back to right-justified; the setter stores the value as an
                // int in ViewState.
                if (ViewState["AlignLabel"] == null) return enumAlignLabel.taRightJustify;
                else
                {
                    return (enumAlignLabel) ViewState["AlignLabel"];
                }
            }
            set
            {
                ViewState["AlignLabel"] = (int)value;
            }
        }

        #endregion

        #region Events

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
        #endregion

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Tells PxUtil on every load whether the extra button is shown.
            PxUtil.RegisterButtonClick(this, VisibleButton);
        }

        protected virtual void RaisePostBackEvent(string eventArgument)
        {
            // Validation for this control's ValidationGroup runs first, so Click and Command
            // handlers can check Page.IsValid.
            if (CausesValidation)
            {
                Page.Validate(ValidationGroup);
            }
            NameValueCollection nameValueCollections = null;
            if (Page.IsPostBack)
            {
                nameValueCollections = base.Context.Request.Form;
            }
            if (nameValueCollections != null)
            {
                // Click and Command fire only when the posted form holds an entry under the string
                // built in CreateChildControls; any other postback to this control raises nothing.
                if (nameValueCollections["pxbtn" + UniqueID + "_EEE"] != null)
                {
                    var s = nameValueCollections["pxbtn" + UniqueID + "_EEE"];
                    // A differing posted value replaces ButtonText, whose setter also shows the
                    // button when the value is nonempty.
                    if (!ButtonText.Equals(s, StringComparison.Ordinal)) ButtonText = s;
                    OnClick(EventArgs.Empty);
                    OnCommand(new CommandEventArgs(CommandName, CommandArgument));
                }
            }
        }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            RaisePostBackEvent(eventArgument);
        }

        #region Methods

        /// <summary>
        /// <para>Raises the <see langword='Command'/> event. </para>
        /// </summary>
        protected virtual void OnCommand(CommandEventArgs e)
        {
            // Handlers are looked up in the Events list under EventCommand; after them the command
            // is passed up through RaiseBubbleEvent, so containers that override OnBubbleEvent
            // receive it too.
            CommandEventHandler handler = (CommandEventHandler)Events[EventCommand];
            if (handler != null)
            {
                handler(this, e);
            }
            RaiseBubbleEvent(this, e);
        }
        #endregion

        #region Properties

        public string Text
        {
            get
            {
                // Kept in ViewState under "Text"; with nothing stored the getter returns "Text",
                // so it never yields null.
                string s = (string)ViewState["Text"];

                if (s != null) return s;
                else
                {
                    return "Text";
                }
            }
            set
            {
                ViewState["Text"] = value;
            }
        }

        public string ButtonText
        {
            get
            {
                // With nothing stored, the placeholder "ButtonText" is returned only while the
                // button is visible, else an empty string.
                string s = (string)ViewState["ButtonText"];
                if (s != null)
                {
                    return s;

                }
                else
                {
                    if (VisibleButton) return "ButtonText";
                    else return string.Empty;
                }
            }
            set
            {
                ViewState["ButtonText"] = value;
                // Any nonempty text shows the button, but empty text does not hide it; the live
                // Button's text is updated too once it exists.
                if (value != "") VisibleButton = true;
                if (fButton != null) fButton.Text = value;
            }
        }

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
                // Once the label exists its text is rebuilt by the same layout rule as in
                // CreateChildControls, reading the new value back through the getter.
                if (fLabel != null)
                {
                    if (AddTableRow)
                    {
                        fLabel.Text = string.Format("{0}&nbsp;&nbsp", Caption); 
                    }
                    else
                    {
                        if (CaptionOnTop) fLabel.Text = string.Format("{0}<br>", Caption); 
                        else fLabel.Text = string.Format("{0}&nbsp;&nbsp", Caption); 
                    }
                }
            }
        }

        public bool VisibleButton
        {
            get
            {
                object s = ViewState["VisibleButton"];
                return ((s == null) ? false : (bool)s);
            }

            set
            {
                ViewState["VisibleButton"] = value;
                // Showing the button switches AutoPostBack off, so selecting the radio no longer
                // posts back by itself; hiding it leaves AutoPostBack as it was.
                if(value) AutoPostBack=false;
            }
        }

        public bool VisibleLabel
        {
            get
            {
                object s = ViewState["VisibleLabel"];
                // Reads false when unset, though every constructor sets it to true.
                return ((s == null) ? false : (bool)s);
            }

            set
            {
                ViewState["VisibleLabel"] = value;
            }
        }

        public int CaptionWidth
        {
            get
            {
                object s = ViewState["CaptionWidth"];
                // Zero means no width style unless TableBegin brings in the 180-pixel default in
                // Render.
                if (s != null) return (int)s;
                else return 0;
            }

            set
            {
                ViewState["CaptionWidth"] = value;
            }
        }

        public bool AddTableRow
        {
            get
            {
                object s = ViewState["AddTableRow"];
                return ((s == null) ? false : (bool)s);
            }

            set
            {
                ViewState["AddTableRow"] = value;
                // Reassigning Caption to itself reruns its setter, so the label text switches
                // between the table and inline forms.
                Caption=Caption;
            }
        }

        public bool ReadOnly
        {
            get
            {
                object s = ViewState["ReadOnly"];
                return ((s == null) ? false : (bool)s);
            }

            set
            {
                ViewState["ReadOnly"] = value;
            }
        }
        #endregion
    }
}
