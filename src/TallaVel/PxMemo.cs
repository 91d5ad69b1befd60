/*
 * A multiline text box with a caption label, an optional button and an optional right-hand label,
 * which can bind itself to one field of a PxWebQuery found on the page by ID. CreateChildControls
 * first pulls the field value, caption and read-only state from the query, then builds the labels
 * and button, and Render later writes them in place or inside table markup. The query's
 * BeforeValidPost, BeforePost and StateChange events, hooked through the PxDataSource setter,
 * validate the typed text, write it back into the field and switch editing on or off. A click on
 * the button comes back through IPostBackEventHandler and raises Click, then Command, then a
 * bubble event.
 */
namespace TallaVel
{
    using System;
    using System.Collections.Specialized;
    using System.Drawing.Design;
    using System.Web.UI;
    using System.Web.UI.Design;
    using System.Web.UI.WebControls;
    using System.Drawing;
    using System.Web.UI.HtmlControls;

    /// <summary>
    /// Text box that also acts as a button source for postbacks; most settings live in view state,
    /// while the public fields below are reset on every request.
    /// </summary>
    public class PxMemo : TextBox, IPostBackEventHandler
    {

        #region Atribs

        /// <summary>
        /// Caption label placed before the box; created in CreateChildControls, so Render and the
        /// Caption setter depend on that having run or check for null.
        /// </summary>
        private Label fLabel;
        /// <summary>
        /// Right-hand label, shared by RCaption and by validation messages; Render chooses which
        /// text it shows.
        /// </summary>
        private Label fRLabel;
        /// <summary>
        /// Button whose form key, "pxbtn" + UniqueID + "_EEE", is what RaisePostBackEvent looks for
        /// in the posted form.
        /// </summary>
        private Button fButton;
        private static readonly object EventClick = new object();
        /// <summary>
        /// Key for the Command handler in the control's Events list.
        /// </summary>
        private static readonly object EventCommand = new object();
        /// <summary>
        /// Plain fields like this one are not kept in view state, so a value set on one request is
        /// gone on the next unless it is set again.
        /// </summary>
        public string CaptionCssClass = "";
        /// <summary>
        /// When true and AddTableRow is off, the caption ends with "&lt;br&gt;" so the box starts
        /// on the next line.
        /// </summary>
        public bool CaptionOnTop = false;
        /// <summary>
        /// Set by value_BeforeValidPost when the bound query rejects the text; Render shows a
        /// non-empty value in red beside the box. Because it is a field, it starts empty again on
        /// each request.
        /// </summary>
        public string ValidError = string.Empty;
        /// <summary>
        /// TableBegin opens a new "&lt;table&gt;" before the row, and TableEnd closes it after the
        /// row, so a run of controls can share one table.
        /// </summary>
        public bool TableBegin = false;
        public bool TableEnd = false;
        /// <summary>
        /// Either flag makes Render emit cell markup without the trailing cells; AddOnlyTdToLabel
        /// also skips the opening row and caption cell.
        /// </summary>
        public bool AddTdToLabel = false;
        public bool AddOnlyTdToLabel = false;

        #endregion

        #region Init

        /// <summary>
        /// Parameterless form used by markup: multiline, 400 by 50, label shown, no auto postback.
        /// </summary>
        public PxMemo()
        {
            // The Caption getter falls back to "Caption: ", so an unset caption keeps that
            // sentinel, which the data-binding code later swaps for the column caption.
            if (Caption == null)
                     Caption = "Caption";
            if (Text == null)
                     Text = "Text";

            // VisibleLabel is false when unset, so every constructor turns it on.
            VisibleLabel = true;
            AutoPostBack = false;
            Width = 400;
            Height = 50;
            // Each constructor sets the same defaults; later overloads only add caption, text,
            // table flags and button text.
            TextMode = TextBoxMode.MultiLine;
        }

        /// <summary>
        /// Sets caption and text directly, with the same size and mode defaults as the
        /// parameterless form.
        /// </summary>
        public PxMemo(string sCaption, string sText)
        {
            Caption = sCaption;
            Text = sText;
            VisibleLabel = true;
            AutoPostBack = false;
            Width = 400;
            Height = 50;
            TextMode = TextBoxMode.MultiLine;
        }

        /// <summary>
        /// Setting AddTableRow here also reassigns Caption through its setter, but the label does
        /// not exist yet, so only view state changes.
        /// </summary>
        public PxMemo(string sCaption, string sText, bool bAddTableRow)
        {
            Caption = sCaption;
            Text = sText;
            // AddTableRow is set before the table flags, and those flags have no effect unless
            // AddTableRow or one of the Td flags is on.
            AddTableRow = bAddTableRow;
            VisibleLabel = true;
            AutoPostBack = false;
            Width = 400;
            Height = 50;
            TextMode = TextBoxMode.MultiLine;
        }

        /// <summary>
        /// TableBegin and TableEnd are plain fields, so they matter only for the request that
        /// builds this instance.
        /// </summary>
        public PxMemo(string sCaption, string sText, bool bAddTableRow, bool bTableBegin, bool bTableEnd)
        {
            Caption = sCaption;
            Text = sText;
            AddTableRow = bAddTableRow;
            TableBegin = bTableBegin;
            TableEnd = bTableEnd;
            VisibleLabel = true;
            AutoPostBack = false;
            Width = 400;
            Height = 50;
            TextMode = TextBoxMode.MultiLine;
        }

        /// <summary>
        /// A non-empty sButtonText also turns VisibleButton on through the ButtonText setter, which
        /// in turn forces AutoPostBack off.
        /// </summary>
        public PxMemo(string sCaption, string sText, bool bAddTableRow, bool bTableBegin, bool bTableEnd, string sButtonText)
        {
            Caption = sCaption;
            Text = sText;
            AddTableRow = bAddTableRow;
            TableBegin = bTableBegin;
            TableEnd = bTableEnd;
            // The setter assigns fButton.Text only if the button exists; here it does not yet, and
            // CreateChildControls copies ButtonText later.
            ButtonText = sButtonText;
            VisibleLabel = true;
            AutoPostBack = false;
            Width = 400;
            Height = 50;
            TextMode = TextBoxMode.MultiLine;
        }

        #endregion

        #region Helper

        /// <summary>
        /// Finds the PxWebQuery with the given ID: first through the form's FindControl, then
        /// inside content placeholders that are direct children of the form, then inside
        /// placeholders nested two levels under an UpdatePanel. Returns null when nothing matches,
        /// and the casts throw InvalidCastException if a control with that ID is not a PxWebQuery.
        /// </summary>
        public PxWebQuery GetPxWebQueryFromName(string PxDataSourceIdName)
        {
            //--- primeiro procura pelo nome se não achar dentro de um contectholder procura dentro do contect holder
            PxWebQuery vPxDataSource = (PxWebQuery)Page.Form.FindControl(PxDataSourceIdName);
            // FindControl on the form does not look inside naming containers such as content
            // placeholders, hence the manual walk below.
            if (vPxDataSource == null)
            {
                // Only direct children of the form are checked; deeper placeholders outside the
                // UpdatePanel pattern below are not reached.
                for (int i = 0; i < Page.Form.Controls.Count; i++)
                {
                    //--- se for master page procura dentro do content holder
                    if (Page.Form.Controls[i] is System.Web.UI.WebControls.ContentPlaceHolder)
                    {
                         // The first placeholder that holds the ID wins; later children are not
                         // checked.
                         System.Web.UI.WebControls.ContentPlaceHolder vCon = (System.Web.UI.WebControls.ContentPlaceHolder)Page.Form.Controls[i];
                         vPxDataSource = (PxWebQuery)vCon.FindControl(PxDataSourceIdName);
                         if (vPxDataSource != null)
                         {
                             return vPxDataSource;
                         }
                    }
                    //--- se for update panel
                    if (Page.Form.Controls[i] is System.Web.UI.UpdatePanel)
                    {
                        // Looks for the placeholder at a set depth: UpdatePanel, then its child
                        // (such as its content template container), then a ContentPlaceHolder.
                        System.Web.UI.UpdatePanel vUp = (System.Web.UI.UpdatePanel)Page.Form.Controls[i];
                        for (int j = 0; j < vUp.Controls.Count; j++)
                        {
                            System.Web.UI.Control vCn = vUp.Controls[j];
                            // Only the grandchildren of the UpdatePanel are tested; a placeholder
                            // at any other depth is missed.
                            for (int k = 0; k < vCn.Controls.Count; k++)
                            {
                                if (vCn.Controls[k] is System.Web.UI.WebControls.ContentPlaceHolder)
                                {
                                    System.Web.UI.WebControls.ContentPlaceHolder vCon = (System.Web.UI.WebControls.ContentPlaceHolder)vCn.Controls[k];
                                    vPxDataSource = (PxWebQuery)vCon.FindControl(PxDataSourceIdName);
                                    if (vPxDataSource != null)
                                    {
                                        return vPxDataSource;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Null here when every search failed; callers dereference the result without checking.
            return vPxDataSource;
        }

        #endregion Helper

        #region Events

        /// <summary>
        /// Builds the child labels and button once per request; they are not added to Controls and
        /// are written only by Render.
        /// </summary>
        protected override void CreateChildControls()
        {
            // Runs before the labels exist, so any Caption it assigns reaches only view state, and
            // the label text below picks it up.
            LoadDataFromPxWebQuery();
            fLabel = new Label();
            // IDs are derived from UniqueID so that several memos on one page do not clash.
            fLabel.ID = "lbl" + this.UniqueID;
            fLabel.EnableViewState = false;

            fRLabel = new Label();
            fRLabel.ID = "lblR" + this.UniqueID;
            fRLabel.EnableViewState = false;
             
            // Same text rule as the Caption setter: table rows and inline layout get two
            // non-breaking spaces, and CaptionOnTop gets a line break.
            if (AddTableRow)
            { 
                fLabel.Text = this.Caption + "&nbsp;&nbsp";
            }
            else
            {
                // CaptionOnTop is read only when AddTableRow is off.
                if (CaptionOnTop)
                    this.fLabel.Text = this.Caption + "<br>";
                else
                    this.fLabel.Text = this.Caption + "&nbsp;&nbsp";
            }
 
            fLabel.Font.Bold = false;

            // A CssClass such as "memo" yields "memo-label" for the caption and "memo-rlabel" for
            // the right label.
            if (!string.IsNullOrEmpty(this.CssClass))
                fLabel.CssClass = this.CssClass + "-label";
            if (!string.IsNullOrEmpty(this.CssClass))
                fRLabel.CssClass = this.CssClass + "-rlabel";

            // With no CssClass, inline font and border styles stand in for a stylesheet.
            if (string.IsNullOrEmpty(this.CssClass))
            {
                this.Font.Name = "verdana";
                this.Font.Size = FontUnit.XSmall;
                this.Style["Border"] = "solid 1px #7f9db9";
             
            }

            // Created whether or not the button is shown, so Render can always call it.
            fButton = new Button(); // also when ButtonText or VisibleButton turns it on later
            // This ID is the form key RaisePostBackEvent checks to detect a click.
            fButton.ID = "pxbtn" + this.UniqueID + "_EEE";
            fButton.Text = ButtonText;
        }
      

        /// <summary>
        /// Passes straight through to TextBox; code here sets it from the query state and Render
        /// reads it for colours and the button.
        /// </summary>
        public override bool ReadOnly
        {
            get
            {
                return base.ReadOnly;
            }
            set
            {
                base.ReadOnly = value;
            }
        }

        /// <summary>
        /// Writes the box in one of two layouts. Table mode (AddTableRow or a Td flag) emits row
        /// and cell markup around the caption, box, button and right label. Otherwise the caption,
        /// box and button are written inline. It needs CreateChildControls to have built fLabel,
        /// fRLabel and fButton.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            // Without a CssClass the back colour marks editability: white when disabled or
            // editable, beige when read-only.
            if (string.IsNullOrEmpty(this.CssClass))
            {
                        if (!this.Enabled)
                        {
                                this.BackColor = Color.White;
                        }
                        else
                        {
                            if (!this.ReadOnly)
                                this.BackColor = Color.White;
                            else
                                 this.BackColor = Color.Beige;
                        }
            }

            // The button is enabled only while the box is editable.
            if (VisibleButton)
                fButton.Enabled = !ReadOnly ;

            if ((AddTableRow) || (AddTdToLabel) || (AddOnlyTdToLabel))
            {

                // For CaptionWidth 120 this gives "style='width:120px; vertical-align:middle'" on
                // the caption cell.
                string vSCaptionWidth = string.Empty;
                if (CaptionWidth != 0)
                    vSCaptionWidth = string.Format("style='width:{0}px; vertical-align:middle'", CaptionWidth);

                // When no width is set, the first control in a table (TableBegin) gets 180px, so
                // later rows line up to it.
                if ((string.IsNullOrEmpty(vSCaptionWidth)) && (TableBegin))
                    vSCaptionWidth = string.Format("style='width:{0}px; vertical-align:middle'", 180);

                LiteralControl vFirst;
                // The align value is the PxEdit.AlignString entry at AlignLabel's integer value;
                // TableBegin also opens the table.
                if (TableBegin)
                    vFirst = new LiteralControl(string.Format("<table><tr><td align={0} " + vSCaptionWidth + ">", PxEdit.AlignString[(int)AlignLabel]));
                else
                    vFirst = new LiteralControl(string.Format("<tr><td align={0} " + vSCaptionWidth + ">", PxEdit.AlignString[(int)AlignLabel]));

                // AddOnlyTdToLabel leaves the caption's row and cell opening to surrounding
                // markup, but the label itself is still written.
                if (!AddOnlyTdToLabel)
                    vFirst.RenderControl(writer);
                
                if (VisibleLabel)               
                {
                    fLabel.RenderControl(writer);
                }
 
                // The box, button and right label all share this one cell.
                LiteralControl vTdEdit = new LiteralControl("<td style='vertical-align:middle'>");
                vTdEdit.RenderControl(writer);

                // A validation error wraps the box and the message in a nested one-row table so
                // the message sits beside the box.
                if (!string.IsNullOrEmpty(ValidError))
                {
                    LiteralControl vValidTable = new LiteralControl("<table border=0 margin=0 pading=0><tr><td>");
                    vValidTable.RenderControl(writer);
                }

                // Sets ForeColor on the control itself, so the grey stays for the rest of this
                // request.
                if (ReadOnly)
                    base.ForeColor =  Color.Gray;

                base.Render(writer);
                if (VisibleButton)
                {
                    fButton.RenderControl(writer);
                }

                // An error message takes priority over RCaption; only one of them is written to
                // the shared right label.
                if (!string.IsNullOrEmpty(ValidError))
                {
                    LiteralControl vValidTd = new LiteralControl("<td>");
                    vValidTd.RenderControl(writer);

                    fRLabel.Text = ValidError;
                    fRLabel.ForeColor = System.Drawing.Color.Red;
                    fRLabel.RenderControl(writer);

                    LiteralControl vValidTableEnd = new LiteralControl("</table>");
                    vValidTableEnd.RenderControl(writer);
                }
                else if (!string.IsNullOrEmpty(RCaption))
                {
                    // RCaption replaces the label text here without the spacing suffix its setter
                    // would add.
                    fRLabel.Text = RCaption;
                    fRLabel.ForeColor = System.Drawing.Color.Black;
                    fRLabel.RenderControl(writer);
                }

                // The two empty cells and the optional "</table>" are written only in full-row
                // mode, not with either Td flag.
                if ((!AddTdToLabel) && (!AddOnlyTdToLabel))
                {
                    LiteralControl vTd = new LiteralControl("<td>");
                    vTd.RenderControl(writer);
                    LiteralControl vTdNext = new LiteralControl("<td>");
                    vTdNext.RenderControl(writer);

                    LiteralControl vLast = new LiteralControl();

                    // Only a control with TableEnd closes the table that a TableBegin control
                    // opened.
                    if (TableEnd)
                        vLast = new LiteralControl("</table>");
                    else
                        vLast = new LiteralControl("");
                    vLast.RenderControl(writer);
                }

            }
            else
            {
                // Inline layout ignores table flags, RCaption and ValidError; only caption, box
                // and button are written.
                if (VisibleLabel)
                    fLabel.RenderControl(writer);

                base.Render(writer);

                if (VisibleButton)
                {
                    fButton.RenderControl(writer);
                }
            }
        }


        #endregion

        #region Click event

        /// <summary>
        /// Raised by RaisePostBackEvent when the posted form shows the button was pressed.
        /// </summary>
        public event EventHandler Click;

        /// <summary>
        /// Raises Click to any subscribers; derived controls can override it to act before or
        /// instead of them.
        /// </summary>
        protected virtual void OnClick(EventArgs e)
        {
            if (Click != null)
            {
                Click(this, e);
            }
        }

        #endregion Click event

        #region Button Implementation

        /// <summary>
        /// Passed with CommandName in the CommandEventArgs on a button click; empty when unset.
        /// </summary>
        public string CommandArgument
        {
            get 
            {
                string s = (string) ViewState["CommandArgument"];
                if (s != null)
                    return s;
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
                string s = (string) ViewState["CommandName"];
                if (s != null)
                    return s;
                return string.Empty;
            }
            set 
            {
                ViewState["CommandName"] = value;
            }
        }

        /// <summary>
        /// Stored in view state; the getter returns an empty string when unset.
        /// </summary>
        public virtual string OnClientClick
        {
            get 
            {
                string s = (string) ViewState["OnClientClick"];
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
                string s = (string) ViewState["PostBackUrl"];
                if (s != null)
                    return s;
                return string.Empty;
            }
            set 
            {
                ViewState["PostBackUrl"] = value;
            }
        }
  
 
        /// <summary>
        /// Backed by the control's Events list rather than a field, keyed by the static
        /// EventCommand.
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
        /// Registers the control with PxUtil on each load, passing whether the button is shown.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // VisibleButton is read from view state here, so it reflects the value restored from
            // the previous request.
            PxUtil.RegisterButtonClick(this, VisibleButton);
        }

        /// <summary>
        /// Handles a postback aimed at this control. It optionally validates the page, then raises
        /// Click and Command only if the button's key is in the posted form. The argument is not
        /// consulted; the posted form alone decides.
        /// </summary>
        protected virtual void RaisePostBackEvent(string eventArgument)
        {
            // Validation runs before the events so handlers can check Page.IsValid.
            if (CausesValidation) 
            {
                Page.Validate(ValidationGroup);
            }
            
            NameValueCollection values = null;

            // The form collection is read only on a postback; on a first request nothing is
            // raised.
            if (Page.IsPostBack)
            {
                values = Context.Request.Form;
            }
            if (values != null)
            {
                // A pressed submit button posts its text under its name, so the presence of this
                // key means the button was pressed.
                if (values["pxbtn" + this.UniqueID + "_EEE"] != null)
                {
                    string vButtonText = values["pxbtn" + this.UniqueID + "_EEE"];
                    // Posted text that differs from the stored text by ordinal comparison replaces
                    // it; since it is non-empty, the setter also keeps VisibleButton on.
                    if (!ButtonText.Equals(vButtonText, StringComparison.Ordinal))
                             ButtonText = vButtonText;

                    // Click always fires before Command.
                    OnClick(EventArgs.Empty);
                    OnCommand(new CommandEventArgs(CommandName, CommandArgument));
                }
            }

        }


        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
             RaisePostBackEvent(eventArgument);
        }

        /// <summary>
        /// Calls the Command handler, if any, then bubbles the same arguments up the control tree
        /// so containers such as data-bound lists can see the command.
        /// </summary>
        protected virtual void OnCommand(CommandEventArgs e)
        {
            CommandEventHandler handler = (CommandEventHandler) Events[EventCommand];
            if (handler != null)
            {
                handler(this, e);
            }
            // Bubbles even when no handler is attached.
            RaiseBubbleEvent(this, e);
        }
        #endregion

        #region Properties

        /// <summary>
        /// The getter returns "ButtonText" as a placeholder while the button is visible but no text
        /// is stored, and an empty string otherwise.
        /// </summary>
        public string ButtonText
        {
            get
            {
                string s = (string) ViewState["ButtonText"];
                if (s != null)
                    return s;
                // Assigns to the local only to return the literal; view state is not changed.
                if (VisibleButton)
                    return s="ButtonText";
                return  string.Empty;
            }
            set
            {
                ViewState["ButtonText"] = value;
                // Any text other than "" shows the button, and VisibleButton then forces
                // AutoPostBack off; setting "" does not hide it again.
                if (value != "")
                    VisibleButton = true;
               
                // Keeps a button that is already built in step with the new text.
                if (fButton != null)
                    fButton.Text = value;
            }
        }

        /// <summary>
        /// Unset captions read as "Caption: ", the sentinel the binding code replaces with the
        /// column caption.
        /// </summary>
        public string Caption
        {
            get
            {
                string s = (string) ViewState["Caption"];
                if (s != null)
                    return s;

                // This exact string is compared elsewhere, so changing it also changes when
                // captions are taken from the query.
                return "Caption: ";
            }
            set 
            {
                ViewState["Caption"] = value;

                // The label is updated only after CreateChildControls; before that, the new value
                // is picked up when the label is built.
                if (fLabel !=null )
                {
                    if (AddTableRow)
                    {
                        this.fLabel.Text = Caption + "&nbsp;&nbsp";
                    }
                    else
                    {
                        if (CaptionOnTop)
                            this.fLabel.Text = Caption + "<br>";
                        else
                            this.fLabel.Text = Caption + "&nbsp;&nbsp";
                    }
                }

            }
        }

        /// <summary>
        /// Text for the right-hand label, shown by Render in table mode when there is no validation
        /// error.
        /// </summary>
        public string RCaption
        {
            get
            {
                string s = (string)ViewState["RCaption"];
                if (s != null)
                    return s;
                return string.Empty;
            }
            set
            {
                ViewState["RCaption"] = value;

                if (fRLabel != null)
                {
                    // Suffixes follow the same layout rule as Caption, but Render overwrites the
                    // label text with plain RCaption anyway.
                    if (AddTableRow)
                        this.fRLabel.Text = RCaption + "&nbsp;&nbsp";
                    else
                    {
                        if (CaptionOnTop)
                            this.fRLabel.Text = RCaption + "<br>";
                        else
                            this.fRLabel.Text = RCaption + "&nbsp;&nbsp";
                    }
                }
            }
        }

        /// <summary>
        /// False when unset; the constructors leave it off unless button text is given.
        /// </summary>
        public bool VisibleButton
        {
            get
            {
                object obj = ViewState["VisibleButton"];
                return ((obj != null) && ((bool)obj));
            }
            set 
            {
                ViewState["VisibleButton"] = value;
                // Turning the button on turns AutoPostBack off; turning it off leaves AutoPostBack
                // as it is.
                if (value)
                    AutoPostBack = false;
            }
        }

        /// <summary>
        /// False when never stored, but every constructor sets it true.
        /// </summary>
        public bool VisibleLabel
        {
            get
            {
                object obj = ViewState["VisibleLabel"];
                return ((obj != null) && ((bool)obj));
            }
            set
            {
                ViewState["VisibleLabel"] = value;
            }
        }

        /// <summary>
        /// Zero when unset means no width style on the caption cell, unless TableBegin supplies the
        /// 180px default.
        /// </summary>
        public int CaptionWidth
        {
            get
            {
                object iCaptionWidth = ViewState["CaptionWidth"];
                if (iCaptionWidth != null)
                    return ((int)iCaptionWidth);
                return 0;
            }
            set
            {
                ViewState["CaptionWidth"] = value;
            }
        }

        /// <summary>
        /// Enables table mode in Render and changes the caption suffix.
        /// </summary>
        public bool AddTableRow
        {
            get
            {
                object obj = ViewState["AddTableRow"];
                return ((obj != null) && ((bool)obj));
            }
            set
            {
                ViewState["AddTableRow"] = value;
                
                // Assigning Caption to itself reruns the Caption setter, which rebuilds the label
                // text for the new layout if the label exists.
                Caption = Caption;
            }
        }


        /// <summary>
        /// Stored as an int and unboxed back to the enum; defaults to taRightJustify, which Render
        /// turns into the caption cell's align value.
        /// </summary>
        public enumAlignLabel AlignLabel
        {
            get
            {
                if (ViewState["AlignLabel"] == null)
                {
                    return enumAlignLabel.taRightJustify;
                }
                else
                {
                    return (enumAlignLabel)ViewState["AlignLabel"];
                }
            }

            set
            {
                // Storing the int keeps view state holding a plain number rather than an enum
                // instance.
                ViewState["AlignLabel"] = (int)value;
            }
        }

        /// <summary>
        /// Write-only. The first assignment records the query's ID and hooks this control's
        /// validate, write-back and state handlers to it. When an ID is already stored, the
        /// handlers are hooked on the query found by that ID instead, and the passed value is not
        /// used.
        /// </summary>
        public PxWebQuery PxDataSource
        {

            set
            {

                // The stored ID comes from view state, so on postbacks the second branch finds the
                // query again by name.
                if (PxDataSourceIdName == string.Empty)
                {
                    PxDataSourceIdName = value.ID;
                    value.BeforeValidPost +=new BeforeValidPostEventHandler(value_BeforeValidPost);
                    value.BeforePost += new BeforePostEventHandler(PxWebQuery_BeforePost);
                    value.StateChange += new StateChangeEventHandler(xqu_StateChange);
                }
                else if (PxDataSourceIdName != string.Empty)
                {
                    // A null result here throws on the next line, so the stored ID must still
                    // exist on the page.
                    PxWebQuery vPxDataSource = GetPxWebQueryFromName(PxDataSourceIdName);

                        vPxDataSource.BeforeValidPost +=new BeforeValidPostEventHandler(value_BeforeValidPost);
                        vPxDataSource.BeforePost +=new BeforePostEventHandler(PxWebQuery_BeforePost);
                        vPxDataSource.StateChange += new StateChangeEventHandler(xqu_StateChange);
                   }
            }
        }
 
        /// <summary>
        /// Asks the bound query to check this control's text for FieldName. A non-empty message
        /// marks the row as not postable and is shown by Render beside the box.
        /// </summary>
        void value_BeforeValidPost(object sender, EventArgs e)
        {

            // Hidden or disabled memos are not validated, so they never block a post.
            if (this.Visible && this.Enabled)
            {
                if (PxDataSourceIdName != string.Empty)
                {
                    PxWebQuery vPxDataSource = GetPxWebQueryFromName(PxDataSourceIdName);

                    string vError;
                    // Empty text is validated as an empty string with no conversion.
                    if (Text == "")
                        vError = vPxDataSource.IsValidField(FieldName, string.Empty, null);
                    else
                    {
                        // Parameter fields show a display value, so the text is first turned back
                        // into its key before validation.
                        if (vPxDataSource.IsFieldParamWebQuery(FieldName))
                            vError = vPxDataSource.IsValidField(FieldName, vPxDataSource.GetKeyFromParamWebQuery(FieldName, Text), null);
                        else
                            vError = vPxDataSource.IsValidField(FieldName, Text, null);
                    }

                    // An empty or null result means the value passed; the row flag is only ever
                    // set false here, never back to true.
                    if (!string.IsNullOrEmpty(vError))
                    {
                        vPxDataSource.IsValidRowToPost = false;
                        ValidError = vError;
                    }
 
                }
            }
        }

        /// <summary>
        /// Copies the text into the current row's field just before the query posts. Empty text
        /// becomes DBNull, parameter fields store the key for the shown value, byte-array columns
        /// get PxUtil's converted bytes, and other columns get the string.
        /// </summary>
        void PxWebQuery_BeforePost(object sender, EventArgs e)
        {
            if (this.Visible && this.Enabled)
            {
                if (PxDataSourceIdName != string.Empty)
                {
                    PxWebQuery vPxDataSource = GetPxWebQueryFromName(PxDataSourceIdName);

                    // An empty box stores DBNull, not an empty string, whatever the column type.
                    if (Text == "")
                        vPxDataSource.Fields[FieldName] = DBNull.Value;
                    else
                    {
                        // The checks are made in order, so a parameter field is never treated as a
                        // byte-array column.
                        if (vPxDataSource.IsFieldParamWebQuery(FieldName))
                            vPxDataSource.Fields[FieldName] = vPxDataSource.GetKeyFromParamWebQuery(FieldName, Text);
                        else if (vPxDataSource.DataSource().Columns[FieldName].DataType == typeof(byte[]))
                            vPxDataSource.Fields[FieldName] = PxUtil.StrToByteArray(Text);
                        else
                            vPxDataSource.Fields[FieldName] = Text;
                    }
                }
            }
        }

        /// <summary>
        /// ID of the PxWebQuery this memo binds to; empty means unbound, and every binding method
        /// then does nothing.
        /// </summary>
        public string PxDataSourceIdName
        {
            get
            {
                string s = (string)ViewState["PxDataSourceIdName"];
                if (s == null)
                    return string.Empty;
                return s;
            }
            set
            {
                ViewState["PxDataSourceIdName"] = value;
            }
        }

        /// <summary>
        /// Column name used for every read and write on the query; empty when unset.
        /// </summary>
        public string FieldName
        {
            get
            {
                string s = (string)ViewState["FieldName"];
                if (s == null)
                    return string.Empty;
                return s;
            }
            set
            {
                ViewState["FieldName"] = value;
            }
        }

        /// <summary>
        /// Fills caption, text and read-only state from the bound query when the child controls are
        /// built. On a postback while the query is inserting or editing, it leaves everything as it
        /// is so the user's entry is kept.
        /// </summary>
        void LoadDataFromPxWebQuery()
        {
            if (PxDataSourceIdName != string.Empty)
            {
                PxWebQuery vPxDataSource = GetPxWebQueryFromName(PxDataSourceIdName);

                    // This early return also skips the caption and read-only updates below for
                    // that request.
                    if ((Page.IsPostBack) && ((vPxDataSource.StateQuery == PxWebQuery.eStateQuery.sqInsert) ||
                                              (vPxDataSource.StateQuery == PxWebQuery.eStateQuery.sqEdit)))
                        return;

                    // The key column gets a narrow grey read-only box; the case-insensitive
                    // comparison means "ID" and "id" both match.
                    if (FieldName.ToLower() == vPxDataSource.PK_Name.ToLower())
                    {
                        ReadOnly = true;
                        this.Width = 55;
                        this.ForeColor = System.Drawing.Color.DarkGray;
                    }
 
                    // This sets ReadOnly again for every field, the key column included, so only
                    // the width and colour from the key block survive in insert or edit.
                    if ((vPxDataSource.StateQuery == PxWebQuery.eStateQuery.sqInsert) ||
                        (vPxDataSource.StateQuery == PxWebQuery.eStateQuery.sqEdit))
                    {
                        ReadOnly = false;
                    }
                    else
                    {
                        ReadOnly = true;
                    }

                        // Only the unset sentinel is replaced; any caption set explicitly is kept.
                        if (Caption == "Caption: ")
                            Caption = vPxDataSource.Columns[FieldName].Caption;

                    // With no rows, the box is cleared.
                    if (vPxDataSource.Count > 0)
                    {
                        // Parameter fields show the display value for the stored key rather than
                        // the raw value.
                        if (vPxDataSource.IsFieldParamWebQuery(FieldName))
                            Text = vPxDataSource.GetValueFromParamWebQuery(FieldName, vPxDataSource.Fields[FieldName].ToString());
                        else if (vPxDataSource.IsFieldBlob(FieldName))
                        {
                             // Blob fields are converted from bytes to text by PxUtil, and a null
                             // blob shows as empty.
                             if (vPxDataSource.Fields[FieldName] != DBNull.Value)
                                Text = PxUtil.ByteArrayToStr((byte[])vPxDataSource.Fields[FieldName]);
                            else
                                Text = string.Empty;
                        }
                        else
                        {
                            if (vPxDataSource.Count == 0)
                            {
                                Text = string.Empty;
                            }
                            else
                            {
                                Text = vPxDataSource.Fields[FieldName].ToString();
                            }
                        }
                    }
                    else
                    {
                        // Reached only when the query has no rows.
                        Text = string.Empty;
                    }
              }
        }

        /// <summary>
        /// Reacts to the bound query changing state. Outside insert and edit, and always for the
        /// key column, the box is read-only. Otherwise it becomes editable, and on insert the
        /// caption and text are reloaded from the new row.
        /// </summary>
        void xqu_StateChange(object sender, EventArgs e)
        {
            if (PxDataSourceIdName != string.Empty)
            {
                PxWebQuery vPxDataSource = GetPxWebQueryFromName(PxDataSourceIdName);

                // Any state other than insert or edit locks the box.
                if ((vPxDataSource.StateQuery != PxWebQuery.eStateQuery.sqInsert) &&
                    (vPxDataSource.StateQuery != PxWebQuery.eStateQuery.sqEdit))
                {
                    ReadOnly = true;
                }
                else if (FieldName.ToLower() == vPxDataSource.PK_Name.ToLower())
                {
                    // The key column stays locked even while inserting or editing.
                    ReadOnly = true;
                }
                else
                {
                    ReadOnly = false;

                    // Only insert reloads the text, so a change into edit keeps whatever text the
                    // box already shows.
                    if (vPxDataSource.StateQuery == PxWebQuery.eStateQuery.sqInsert)
                    {
                            if (Caption == "Caption: ")
                                Caption = vPxDataSource.Columns[FieldName].Caption;

                        // Same conversion order as LoadDataFromPxWebQuery: parameter display
                        // value, then blob bytes, then plain ToString.
                        if (vPxDataSource.IsFieldParamWebQuery(FieldName))
                            Text = vPxDataSource.GetValueFromParamWebQuery(FieldName, vPxDataSource.Fields[FieldName].ToString());
                        else if (vPxDataSource.IsFieldBlob(FieldName))
                        {
                             if (vPxDataSource.Fields[FieldName] != DBNull.Value)
                                Text = PxUtil.ByteArrayToStr((byte[])vPxDataSource.Fields[FieldName]);
                            else
                                Text = string.Empty;
                        }
                        else
                            Text = vPxDataSource.Fields[FieldName].ToString();
                    }
                }

            }
        }

    #endregion
    }
}
