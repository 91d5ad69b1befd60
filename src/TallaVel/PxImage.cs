/*
 * Image web control that can also show a caption label and an optional push button, raising Click
 * and Command when that button posts back. Caption, text, button text, visibility flags and layout
 * are kept in ViewState so they survive postbacks. CreateChildControls builds the label and
 * button. Render either writes them inline or wraps label, image and button in table cells, and
 * TableBegin and TableEnd let consecutive controls share one table. On postback,
 * RaisePostBackEvent finds the button's value in the posted form by the same ID that
 * CreateChildControls assigned.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;


namespace TallaVel
{
    public class PxImage : System.Web.UI.WebControls.Image, IPostBackEventHandler
    {

        private Label fLabel = null;
        private Button fButton = null;
        private static readonly object EventClick = new object();
        private static readonly object EventCommand = new object();
        /// <summary>
        /// Plain fields, unlike the properties below, are not stored in ViewState and must be set
        /// again on each request.
        /// </summary>
        public string CaptionCssClass = "";
        public bool CaptionOnTop = false;
        public bool TableBegin = false;
        public bool TableEnd = false;


        #region Constructors ***********************************

        /// <summary>
        /// VisibleLabel is stored as true because an unset ViewState flag reads as false.
        /// </summary>
        public PxImage()
            : base()
        {
            if (Caption == null) Caption = "Caption";
            if (Text == null) Text = "Text";
            VisibleLabel = true;
        }

        public PxImage(string sCaption, string sText)
            : base()
        {
            Caption = sCaption;
            Text = sText;
            VisibleLabel = true;
        }

        public PxImage(string sCaption, string sText, bool bAddTableRow)
            : base()
        {
            Caption = sCaption;
            Text = sText;
            AddTableRow = bAddTableRow;
            VisibleLabel = true;
        }

        public PxImage(string sCaption, string sText, bool bAddTableRow, bool bTableBegin, bool bTableEnd)
            : base()
        {
            Caption = sCaption;
            Text = sText;
            AddTableRow = bAddTableRow;
            TableBegin = bTableBegin;
            TableEnd = bTableEnd;
            VisibleLabel = true;
        }

        public PxImage(string sCaption, string sText, bool bAddTableRow, bool bTableBegin, bool bTableEnd, string sButtonText)
            : base()
        {
            Caption = sCaption;
            Text = sText;
            AddTableRow = bAddTableRow;
            TableBegin = bTableBegin;
            TableEnd = bTableEnd;
            ButtonText = sButtonText;
            VisibleLabel = true;
        }
        #endregion Constructors ********************************

        #region Methods ****************************************


        override protected void CreateChildControls()
        {
            fLabel = new Label();
            // Deriving the ID from UniqueID keeps it distinct when several PxImage controls sit on
            // one page.
            fLabel.ID = "lbl" + this.UniqueID;
            fLabel.EnableViewState = false;
            if (AddTableRow) {
                fLabel.Text = Caption + "&nbsp;&nbsp";
            }
            else {
                // Outside table layout, CaptionOnTop puts the image on the line below the caption;
                // otherwise two spaces separate them.
                if (CaptionOnTop) fLabel.Text = Caption + "<br>";
                else fLabel.Text = Caption + "&nbsp;&nbsp";
            }
            fLabel.Font.Bold = false;
            fLabel.CssClass = CaptionCssClass;

            this.Font.Name = "verdana";
            this.Font.Size = FontUnit.XSmall;
            this.Style["Border"] = "solid 0px black";

            // Built even when the button is hidden, so the ButtonText setter and Render always
            // have an instance to use.
            fButton = new Button(); // also when ButtonText or VisibleButton turns it on later
            // RaisePostBackEvent looks up exactly this name in the posted form, so the two strings
            // must stay in step.
            fButton.ID = "pxbtn" + this.UniqueID + "_EEE";
            fButton.Text = ButtonText;

        }

        override protected void Render(HtmlTextWriter writer)
        {
            if (AddTableRow)
            {
                LiteralControl l1;
                // TableBegin opens the table as well as the row; AlignString is indexed by the
                // AlignLabel value to align the caption cell.
                if (TableBegin) l1 = new LiteralControl(string.Format("<table><tr><td align={0}>", PxEdit.AlignString[(int)AlignLabel]));
                else l1 = new LiteralControl(string.Format("<tr><td align={0}>", PxEdit.AlignString[(int)AlignLabel]));

                l1.RenderControl(writer);
                if (VisibleLabel) fLabel.RenderControl(writer);
                l1 = new LiteralControl("</td><td>");
                l1.RenderControl(writer);
                // Row layout is label cell, image cell, button cell and an empty fourth cell,
                // which the next literal opens.
                base.Render(writer);
                l1 = new LiteralControl("</td><td>");
                l1.RenderControl(writer);
                if (VisibleButton) fButton.RenderControl(writer);
                l1 = new LiteralControl("</td><td>");
                l1.RenderControl(writer);
                // Only the control flagged TableEnd closes the table, so a run of controls from
                // TableBegin to TableEnd forms a single table.
                if (TableEnd) l1 = new LiteralControl("</td></tr></table>");
                else l1 = new LiteralControl("</td></tr>");

                l1.RenderControl(writer);
            }
            else
            {
                if (VisibleLabel) fLabel.RenderControl(writer);
                base.Render(writer);
                if (VisibleButton)
                {
                    fButton.RenderControl(writer);
                }
            }
        }
        #region Events *****************************************

        /// <summary>
        /// Stored as a plain delegate field, while Command uses the control's Events list keyed by
        /// EventCommand.
        /// </summary>
        public event EventHandler Click;

        protected virtual void OnClick(EventArgs e)
        {
            EventHandler handler = Click;
            if (handler != null)
            {
                handler(this, e);
            }
        }



        /// <summary>
        /// The ViewState-backed string properties below all read as an empty string when unset,
        /// never null.
        /// </summary>
        public string CommandArgument
        {
            get
            {
                string text = (string)this.ViewState["CommandArgument"];
                if (text != null)
                {
                    return text;
                }
                return string.Empty;
            }
            set
            {
                this.ViewState["CommandArgument"] = value;
            }
        }

        public string CommandName
        {
            get
            {
                string text = (string)this.ViewState["CommandName"];
                if (text != null)
                {
                    return text;
                }
                return string.Empty;
            }
            set
            {
                this.ViewState["CommandName"] = value;
            }
        }

        public virtual string OnClientClick
        {
            get
            {
                string text = (string)this.ViewState["OnClientClick"];
                if (text == null)
                {
                    return string.Empty;
                }
                return text;
            }
            set
            {
                this.ViewState["OnClientClick"] = value;
            }
        }

        public virtual string PostBackUrl
        {
            get
            {
                string text = (string)this.ViewState["PostBackUrl"];
                if (text != null)
                {
                    return text;
                }
                return string.Empty;
            }
            set
            {
                this.ViewState["PostBackUrl"] = value;
            }
        }


        public event CommandEventHandler Command
        {
            add
            {
                this.Events.AddHandler(EventCommand, value);
            }
            remove
            {
                this.Events.RemoveHandler(EventCommand, value);
            }
        }

        override protected void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Passes whether the button is currently shown.
            PxUtil.RegisterButtonClick(this, VisibleButton);
        }

        protected virtual void RaisePostBackEvent(string eventArgument)
        {
            NameValueCollection nvc = null;
            string postbackArgumentSelected = string.Empty;
            // The form is only read on postback; on a first request nvc stays null and nothing is
            // raised.
            if (this.Page.IsPostBack)
            {
                nvc = base.Context.Request.Form;
            }
            if (nvc != null)
            {
                // The field is present only when this control's button caused the submit, so other
                // postbacks on the page raise nothing here.
                if (nvc["pxbtn" + this.UniqueID + "_EEE"] != null)
                {
                    postbackArgumentSelected = nvc["pxbtn" + this.UniqueID + "_EEE"];
                    // Keeps ButtonText in step with the posted value; a non-empty value also sets
                    // VisibleButton through the setter.
                    if (!ButtonText.Equals(postbackArgumentSelected)) ButtonText = postbackArgumentSelected;
                    // Click fires before Command, and both happen after ButtonText has been
                    // updated.
                    this.OnClick(EventArgs.Empty);
                    this.OnCommand(new CommandEventArgs(this.CommandName, this.CommandArgument));
                }
            }
        }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            this.RaisePostBackEvent(eventArgument);
        }

        protected virtual void OnCommand(CommandEventArgs e)
        {
            CommandEventHandler handler = (CommandEventHandler)this.Events[PxImage.EventCommand];
            if (handler != null)
            {
                handler(this, e);
            }
            // Bubbling lets containers such as grids receive the command even when nothing is
            // subscribed to Command.
            this.RaiseBubbleEvent(this, e);
        }


        #endregion Events ***************************************
        #endregion Methods **************************************

        #region Properties *************************************

        public string Text
        {
            get
            {
                string buffer = (string)this.ViewState["Text"];
                if (buffer != null)
                {
                    return buffer;
                }
                // Unset text reads as "Text"; the assignment to buffer has no other effect.
                return buffer = "Text";
            }
            set
            {
                this.ViewState["Text"] = value;
            }
        }

        public string ButtonText
        {
            get
            {
                string buffer = (string)this.ViewState["ButtonText"];
                if (buffer != null)
                {
                    return buffer;
                }
                else
                {
                    // The placeholder label appears only when the button is visible, so a hidden
                    // button reports empty text.
                    if (VisibleButton) return buffer = "ButtonText";
                    else return string.Empty;
                }
            }
            set
            {
                this.ViewState["ButtonText"] = value;
                // Any value other than an empty string, including null, turns the button on;
                // setting an empty string does not turn it off.
                if (value != "") VisibleButton = true;
                // Before CreateChildControls, fButton is null, and the text is applied when the
                // button is built.
                if (fButton != null)
                    fButton.Text = value;
            }
        }

        public string Caption
        {
            get
            {

                string buffer = (string)this.ViewState["Caption"];
                if (buffer != null)
                {
                    return buffer;
                }
                else
                {
                    return "Caption: ";
                }



            }
            set
            {
                this.ViewState["Caption"] = value;
                // Mirrors the label text rules in CreateChildControls, so a caption change after
                // the children exist is reflected at once.
                if (fLabel != null)
                {
                    if (AddTableRow)
                    {
                        fLabel.Text = Caption + "&nbsp;&nbsp";
                    }
                    else
                    {
                        if (CaptionOnTop) fLabel.Text = Caption + "<br>";
                        else fLabel.Text = Caption + "&nbsp;&nbsp";
                    }
                }
            }
        }

        public bool VisibleButton
        {
            get
            {
                object o = ViewState["VisibleButton"];
                return (o != null && (bool)o);
            }
            set
            {
                ViewState["VisibleButton"] = value;
            }
        }

        public bool VisibleLabel
        {
            get
            {
                object o = ViewState["VisibleLabel"];
                // An unset flag reads as false, so each constructor sets VisibleLabel to true
                // explicitly.
                return (o != null && (bool)o);
            }
            set
            {
                ViewState["VisibleLabel"] = value;
            }
        }

        public bool AddTableRow
        {
            get
            {
                object o = ViewState["AddTableRow"];
                return (o != null && (bool)o);
            }
            set
            {
                ViewState["AddTableRow"] = value;
                // Re-runs the Caption setter so the label suffix matches the new layout; an unset
                // caption gets its "Caption: " default stored in ViewState.
                Caption = Caption;
            }
        }

        public enumAlignLabel AlignLabel
        {
            get
            {
                // Defaults to right-justified when no value has been set.
                if (ViewState["AlignLabel"] == null)
                    return enumAlignLabel.taRightJustify;

                else
                {
                    return (enumAlignLabel)ViewState["AlignLabel"];
                }
            }

            set
            {
                // Stored as an int and cast back to the enum in the getter, which works because
                // the enum's underlying type is int.
                ViewState["AlignLabel"] = (int)value;
            }
        }

        #endregion Properties ***********************************

    }
}
