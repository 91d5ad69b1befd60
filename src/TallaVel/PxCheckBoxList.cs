/*
 * Shows a checkbox list bound to one field of a PxWebQuery, either inline or as table cells with a
 * caption, an optional button and a validation message. The query is found by the ID kept in
 * PxDataSourceIdName. OnLoad and, once PxDataSource is assigned, the query's AfterScroll and
 * StateChange events copy the field value into the list; BeforeValidPost and BeforePost copy it
 * back to the query. The value travels as SumText, the texts of the checked items joined with
 * SeparatorSumText, so Items must be filled before SumText is set. Most settings live in view
 * state, while the label, button and memo box are rebuilt in CreateChildControls and drawn by hand
 * in Render.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Text;
using System.Web.UI.Design;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Drawing.Design;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Drawing;

namespace TallaVel
{
    /// <summary>
    /// Checkbox list that writes its own caption label, button and layout markup around the base
    /// list, and receives the button's click as a postback event.
    /// </summary>
    public class PxCheckBoxList : CheckBoxList, IPostBackEventHandler
    {
        /// <summary>
        /// Set from GetStateQuery during Render and read only there.
        /// </summary>
        private Boolean bEditStateQuery = false;
        /// <summary>
        /// Keeps the last raw value given to the SumText setter; the getter does not read it and
        /// rebuilds the text from the checked items instead.
        /// </summary>
        private String sSumText = String.Empty;

        private const string CRLF = "\r\n";
        /// <summary>
        /// Pixel size used when Width or Height has no view-state entry; assigning exactly these
        /// values clears the entry, so the defaults are not stored.
        /// </summary>
        private const int cNullStateWidth = 400;
        private const int cNullStateHeight = 50;

        private Label fLabel;
        private Label fRLabel;
        private Button fButton;

        /// <summary>
        /// Read-only multi-line box that Render shows in place of the list when the query is not
        /// editing and OnlyCheckBoxList is false.
        /// </summary>
        public TextBox MemoText = new TextBox();
        /// <summary>
        /// Filled by value_BeforeValidPost with the query's message for this field; when non-empty,
        /// table-mode Render wraps the list in a nested table and prints the message in red after
        /// the button cell.
        /// </summary>
        public string ValidError = String.Empty;
        public string CaptionCssClass = "";
        /// <summary>
        /// Only used when AddTableRow is false: the caption is followed by a line break instead of
        /// two non-breaking spaces.
        /// </summary>
        public bool CaptionOnTop = false;
        /// <summary>
        /// In table mode, TableBegin opens a new table before the row (and gives the caption cell a
        /// 180px width when CaptionWidth is 0); TableEnd closes the table after the row.
        /// </summary>
        public bool TableBegin = false;
        public bool TableEnd = false;
        /// <summary>
        /// AddTdToLabel writes the caption row start and the list cell but skips the button,
        /// validation and row-end cells; AddOnlyTdToLabel also skips the row start, so the caller
        /// must supply the surrounding markup.
        /// </summary>
        public bool AddTdToLabel = false;
        public bool AddOnlyTdToLabel = false;

        /// <summary>
        /// Every constructor ends with the same defaults: label shown, no automatic postback, and
        /// the checkbox list drawn even outside edit state. The parameterless one keeps the default
        /// caption "Caption: ", which LoadDataFromPxWebQuery later replaces with the column
        /// caption.
        /// </summary>
        public PxCheckBoxList()
        {
            if (Caption == null)
                Caption = "Caption";

            if (Text == null)
                Text = "Text";

            VisibleLabel = true;
            AutoPostBack = false;

            OnlyCheckBoxList = true;
        }

        public PxCheckBoxList(string sCaption, string sText)
        {
            Caption = sCaption;
            Text = sText;

            VisibleLabel = true;
            AutoPostBack = false;

            OnlyCheckBoxList = true;
        }

        /// <summary>
        /// AddTableRow is set after Caption; its setter reassigns Caption, which rebuilds the label
        /// suffix once the label exists.
        /// </summary>
        public PxCheckBoxList(string sCaption, string sText, bool bAddTableRow)
        {
            Caption = sCaption;
            Text = sText;
            AddTableRow = bAddTableRow;

            VisibleLabel = true;
            AutoPostBack = false;

            OnlyCheckBoxList = true;
        }

        public PxCheckBoxList(string sCaption, string sText, bool bAddTableRow, bool bTableBegin, bool bTableEnd)
        {
            Caption = sCaption;
            Text = sText;
            AddTableRow = bAddTableRow;
            TableBegin = bTableBegin;
            TableEnd = bTableEnd;

            VisibleLabel = true;
            AutoPostBack = false;

            OnlyCheckBoxList = true;
        }

        /// <summary>
        /// A non-empty sButtonText makes the button visible through the ButtonText setter.
        /// </summary>
        public PxCheckBoxList(string sCaption, string sText, bool bAddTableRow, bool bTableBegin, bool bTableEnd, string sButtonText)
        {
            Caption = sCaption;
            Text = sText;
            AddTableRow = bAddTableRow;
            TableBegin = bTableBegin;
            TableEnd = bTableEnd;
            ButtonText = sButtonText;

            VisibleLabel = true;
            AutoPostBack = false;

            OnlyCheckBoxList = true;
        }

        /// <summary>
        /// Builds the label, validation label, button and memo box that Render writes directly;
        /// they are not added to Controls, so each must be rendered and sized by hand.
        /// </summary>
        protected override void CreateChildControls()
        {
            fLabel = new Label();
            // Child IDs are prefixed to UniqueID so several instances on one page get distinct
            // IDs.
            fLabel.ID = "lbl" + UniqueID;
            fLabel.EnableViewState = false;

            fRLabel = new Label();
            fRLabel.ID = "lblR" + UniqueID;
            fRLabel.EnableViewState = false;

            // Same suffix rule as the Caption setter: two non-breaking spaces in table mode or
            // inline, a line break only when CaptionOnTop is set outside table mode. Both places
            // must stay in step.
            if (AddTableRow)
                fLabel.Text = Caption + "&nbsp;&nbsp";
            else
                if (CaptionOnTop)
                    fLabel.Text = Caption + "<br>";
                else
                    fLabel.Text = Caption + "&nbsp;&nbsp";

            fLabel.Font.Bold = false;
            fLabel.CssClass = CaptionCssClass;

            // Font and border are forced here on every build, overriding values set in markup.
            Font.Name = "verdana";
            Font.Size = FontUnit.XSmall;

            Style["Border"] = "solid 0px black";

            fButton = new Button(); // also when ButtonText or VisibleButton turns it on later
            // This exact string is the form key RaisePostBackEvent looks for to decide that the
            // button was clicked; changing one without the other stops Click and Command from
            // firing.
            fButton.ID = "pxbtn" + UniqueID + "_EEE";
            fButton.Text = ButtonText;
            
            // The int pixel sizes convert to Unit pixels, so the summary box matches the scrolling
            // area used for the list.
            MemoText.Width = Width;
            MemoText.Height = Height;

            MemoText.ReadOnly = true;

            MemoText.ForeColor = Color.DarkGray;

            MemoText.Font.Name = "verdana";
            MemoText.Font.Size = FontUnit.XSmall;

            MemoText.BackColor = Color.White;

            MemoText.Style["Border"] = "solid 1px #7f9db9";
            MemoText.TextMode = TextBoxMode.MultiLine;                
        }

        /// <summary>
        /// An absent entry reads as false. LoadDataFromPxWebQuery and xqu_StateChange set it from
        /// the query's state, and Render turns it into the background colour and the Enabled flag.
        /// </summary>
        public Boolean ReadOnly
        {
            get
            {
                object obj = ViewState["ReadOnly"];
                return ((obj != null) && ((Boolean)obj));
            }
            set
            {
                ViewState["ReadOnly"] = value;
            }
        }

        /// <summary>
        /// When true, Render draws the checkbox list even when the query is not in insert or edit
        /// state; every constructor sets it to true, so the memo summary only appears after it is
        /// set to false.
        /// </summary>
        public Boolean OnlyCheckBoxList
        {
            get
            {
                Object obj = ViewState["OnlyChkBL"];
                return ((obj != null) && ((Boolean)obj));
            }
            set
            {
                ViewState["OnlyChkBL"] = value;
            }
        }

        /// <summary>
        /// Used both to join checked item texts in SumText and to split an incoming SumText;
        /// defaults to a comma when unset.
        /// </summary>
        public String SeparatorSumText
        {
            get
            {
                String s = (String)ViewState["SepSumT"];
                if (s != null)
                {
                    return s;
                }
                return ",";
            }
            set
            {
                ViewState["SepSumT"] = value;
            }
        }

        /// <summary>
        /// Table mode emits one table row: caption cell, list cell, button cell, optional
        /// validation cell and a trailing cell. Inline mode writes label, list and button one after
        /// another with no wrapper. Read-only state is applied first so the list and button render
        /// disabled.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            // Beige marks an editable list, white a read-only one.
            BackColor = ReadOnly ? Color.White : Color.Beige;
            if (VisibleButton)
                fButton.Enabled = !ReadOnly;

            Enabled = !ReadOnly;

            // Any of the three flags selects cell markup; AddTableRow alone produces the full row.
            if (AddTableRow || AddTdToLabel || AddOnlyTdToLabel)
            {
                string widthStyle = string.Empty;

                // CaptionWidth wins; with CaptionWidth 0 and TableBegin true the cell gets
                // "style='width:180px; vertical-align:middle'", and with neither the style is
                // empty.
                if (CaptionWidth != 0)
                    widthStyle = string.Format("style='width:{0}px; vertical-align:middle'", CaptionWidth);

                if (string.IsNullOrEmpty(widthStyle) && TableBegin)
                    widthStyle = string.Format("style='width:{0}px; vertical-align:middle'", 180);

                LiteralControl lcRowBegin;
                if (TableBegin)
                    lcRowBegin = new LiteralControl("<table><tr><td align=right " + widthStyle + ">");
                else
                    lcRowBegin = new LiteralControl("<tr><td align=right " + widthStyle + ">");

                // AddOnlyTdToLabel leaves out the opening row and cell, expecting the caller to
                // have written them.
                if (!AddOnlyTdToLabel)
                    lcRowBegin.RenderControl(writer);

                if (VisibleLabel)
                {
                    fLabel.RenderControl(writer);
                }

                LiteralControl lcTdFirst = new LiteralControl("</td><td style='vertical-align:middle'>");
                lcTdFirst.RenderControl(writer);

                // Opens a nested table only when there is a message; the matching close is written
                // further down under the same test.
                if (!string.IsNullOrEmpty(ValidError))
                {
                    LiteralControl aTable = new LiteralControl("<table border=0 margin=0 pading=0><tr><td>");
                    aTable.RenderControl(writer);
                }

                // True when no data source is set or the query is inserting or editing.
                bEditStateQuery = GetStateQuery();

                if (bEditStateQuery || OnlyCheckBoxList)
                {
                    LiteralControl lcDivBegin = new LiteralControl("<div id=\"div_overflow" + ID + "\" style=\"overflow:auto;height:" + Height.ToString() + "px; width: " + Width.ToString() + "px;\">\r\n");
                    lcDivBegin.RenderControl(writer);

                    // The inner list is made smaller than its scrolling div so the scrollbar fits:
                    // with the default 400 by 50, the div is 400px by 50px and the list 382 by 48.
                    base.Width = new Unit(Width - 18);
                    base.Height = new Unit(Height - 2);
                    
                    base.Render(writer);

                    LiteralControl lcDivEnd = new LiteralControl("</div>");
                    lcDivEnd.RenderControl(writer);
                }
                   else
                {
                    // Outside edit state the checked texts are shown as one read-only string, for
                    // example "A,C".
                    MemoText.Text = SumText;
                    MemoText.RenderControl(writer);
                }

                // With AddTdToLabel or AddOnlyTdToLabel the row is left open after the list cell.
                if (!AddTdToLabel && !AddOnlyTdToLabel)
                {
                    LiteralControl lcTdButton = new LiteralControl("</td><td>");
                    lcTdButton.RenderControl(writer);

                    if (VisibleButton)
                    {
                        fButton.RenderControl(writer);
                    }

                    // The validation text goes in its own cell, and the nested table opened before
                    // the list is closed here.
                    if (!string.IsNullOrEmpty(ValidError))
                    {
                        LiteralControl lcTdValid = new LiteralControl("<td>");
                        lcTdValid.RenderControl(writer);

                        fRLabel.Text = ValidError;
                        fRLabel.ForeColor = Color.Red;
                        fRLabel.RenderControl(writer);

                        LiteralControl aTable = new LiteralControl("</table>");
                        aTable.RenderControl(writer);
                    }

                    LiteralControl lcTdNext = new LiteralControl("</td><td>");
                    lcTdNext.RenderControl(writer);
                    
                    LiteralControl lcRowEnd;
                    // TableEnd closes the whole table; otherwise only the row ends, so following
                    // controls can add rows to the same table.
                    if (TableEnd)
                        lcRowEnd = new LiteralControl("</td></tr></table>");
                    else
                        lcRowEnd = new LiteralControl("</td></tr>");
                    lcRowEnd.RenderControl(writer);
                }
            }
            else
            {
                // Inline mode: no cells, no scrolling div and no width adjustment of the base
                // list.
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
        /// Returns true when there is no data source name, so an unbound list always counts as
        /// editable; otherwise true only in insert or edit state.
        /// </summary>
        private bool GetStateQuery()
        {
            PxWebQuery xqu;

            if (PxDataSourceIdName != String.Empty)
            {
                xqu = GetPxWebQueryFromName(PxDataSourceIdName);
                if (xqu.StateQuery == PxWebQuery.eStateQuery.sqInsert ||
                    xqu.StateQuery == PxWebQuery.eStateQuery.sqEdit)
                    return true;
                else
                    return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Registers the button's click handling before loading the field value, so every request
        /// starts with the list filled from the query.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            PxUtil.RegisterButtonClick(this, VisibleButton);

            LoadDataFromPxWebQuery();
        }

        /// <summary>
        /// Raised from RaisePostBackEvent when the posted form contains this control's button.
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
        /// Passed with CommandName in the CommandEventArgs raised after Click; both read back as
        /// empty strings when unset.
        /// </summary>
        public String CommandArgument
        {
            get
            {
                String s = (String)ViewState["CommandArgument"];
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

        public String CommandName
        {
            get
            {
                String s = (String)ViewState["CommandName"];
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

        public virtual String OnClientClick
        {
            get
            {
                String s = (String)ViewState["OnClientClick"];
                if (s == null)
                {
                    return String.Empty;
                }
                return s;
            }
            set
            {
                ViewState["OnClientClick"] = value;
            }
        }

        /// <summary>
        /// Plain int pixels rather than a Unit; the getter falls back to 400 when no entry exists.
        /// </summary>
        public int Width
        {
            get
            {
                if (ViewState["Width"] == null)
                {
                    return cNullStateWidth;
                }
                return (Int32)ViewState["Width"];
            }

            set
            {
                // Storing null for the default keeps the value out of view state while the getter
                // still reports 400.
                if (value != cNullStateWidth)
                    ViewState["Width"] = value;
                else
                    ViewState["Width"] = null;
            }
        }

        /// <summary>
        /// Same scheme as Width, with 50 as the default.
        /// </summary>
        public int Height
        {
            get
            {
                if (ViewState["Height"] == null)
                {
                    return cNullStateHeight;
                }
                return (Int32)ViewState["Height"];
            }

            set
            {
                if (value != cNullStateHeight)
                    ViewState["Height"] = value;
                else
                    ViewState["Height"] = null;
            }
        }

        public virtual String PostBackUrl
        {
            get
            {
                String s = (String)ViewState["PostBackUrl"];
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

        private static readonly Object EventClick = new Object();
        /// <summary>
        /// Key object for the Command handlers kept in the control's Events list.
        /// </summary>
        private static readonly Object EventCommand = new Object();

        /// <summary>
        /// Stored in the Events list under EventCommand instead of a field, and read back in
        /// OnCommand.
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
        /// Runs validation first when CausesValidation is set, then raises Click and Command only
        /// if this control's button appears in the posted form.
        /// </summary>
        protected virtual void RaisePostBackEvent(String eventArgument)
        {
            if (CausesValidation)
            {
                Page.Validate(ValidationGroup);
            }

            NameValueCollection obj = null;
            // The form is read only on postbacks; on a first request nothing is raised.
            if (Page.IsPostBack)
            {
                obj = Context.Request.Form;                
            }

            if (obj != null)
            {
                // A clicked submit button posts its text under its name, so finding the key means
                // this button was pressed.
                if (obj["pxbtn" + UniqueID + "_EEE"] != null)
                {
                    string valor = obj["pxbtn" + UniqueID + "_EEE"];
                    // The posted text is copied into ButtonText so the next render shows what the
                    // client sent.
                    if (!ButtonText.Equals(valor))
                        ButtonText = valor;

                    // Click is raised before Command.
                    OnClick(EventArgs.Empty);
                    OnCommand(new CommandEventArgs(CommandName, CommandArgument));
                }
            }
        }

        /// <summary>
        /// Explicit interface entry point that forwards to the overridable method.
        /// </summary>
        void IPostBackEventHandler.RaisePostBackEvent(String eventArgument)
        {
            RaisePostBackEvent(eventArgument);
        }

        /// <summary>
        /// Calls the Command handlers, then bubbles the same arguments to parent controls so
        /// containers can handle the command.
        /// </summary>
        protected virtual void OnCommand(CommandEventArgs e)
        {
            CommandEventHandler onCommandHandler = (CommandEventHandler)Events[EventCommand];
            if (onCommandHandler != null)
            {
                onCommandHandler(this, e);
            }
            RaiseBubbleEvent(this, e);
        }

        /// <summary>
        /// Any value other than the empty string, null included, turns the button on, which also
        /// turns off AutoPostBack.
        /// </summary>
        public String ButtonText
        {
            set
            {
                ViewState["ButtonText"] = value;

                if (value != "")
                    VisibleButton = true;

                // Updates the live button when it already exists; before CreateChildControls the
                // stored text is picked up there instead.
                if (fButton != null)
                    fButton.Text = value;
            }
            get
            {
                String s = (String)ViewState["ButtonText"];
                if (s != null)
                {
                    return s;
                }
                else
                {
                    // With no stored text, a visible button shows "ButtonText" and a hidden one an
                    // empty string.
                    if (VisibleButton)
                        return "ButtonText";
                    else
                        return String.Empty;
                }
            }
        }

        /// <summary>
        /// The label text is refreshed at once when the label exists, using the same suffix rule as
        /// CreateChildControls.
        /// </summary>
        public String Caption
        {
            set
            {
                ViewState["Caption"] = value;

                if (fLabel != null)
                {
                    if (AddTableRow)
                        fLabel.Text = Caption + "&nbsp;&nbsp";
                    else
                        if (CaptionOnTop)
                            fLabel.Text = Caption + "<br>";
                        else
                            fLabel.Text = Caption + "&nbsp;&nbsp";
                }
            }
            get
            {
                String s = (String)ViewState["Caption"];
                if (s != null)
                {
                    return s;
                }
                else
                {
                    // This default doubles as an "unset" marker: LoadDataFromPxWebQuery and
                    // xqu_StateChange replace a caption equal to "Caption: " with the column
                    // caption, so setting that exact text also gets replaced.
                    return "Caption: ";
                }
            }
        }

        /// <summary>
        /// Turning the button on turns AutoPostBack off, so checking a box does not post back on
        /// its own; turning it off leaves AutoPostBack as it is.
        /// </summary>
        public Boolean VisibleButton
        {
            set
            {
                ViewState["VisibleButton"] = value;
                if (value == true)
                    AutoPostBack = false;
            }
            get
            {
                Object obj = ViewState["VisibleButton"];
                return ((obj != null) && ((Boolean)obj));
            }
        }        

        /// <summary>
        /// An unset entry reads as false; every constructor sets it to true.
        /// </summary>
        public Boolean VisibleLabel
        {
            set
            {
                ViewState["VisibleLabel"] = value;
            }
            get
            {
                Object obj = ViewState["VisibleLabel"];
                return ((obj != null) && ((Boolean)obj));
            }
        }

        /// <summary>
        /// 0 means no width given; Render then uses 180px only when TableBegin is set.
        /// </summary>
        public int CaptionWidth
        {
            get
            {
                Object obj = ViewState["CaptionWidth"];
                if (obj != null)
                    return (int)obj;
                else
                    return 0;
            }
            set
            {
                ViewState["CaptionWidth"] = value;
            }
        }

        /// <summary>
        /// Reassigning Caption reruns its setter, so the label suffix follows the new mode; if no
        /// caption was stored, the default "Caption: " is written to view state.
        /// </summary>
        public Boolean AddTableRow
        {
            set
            {
                ViewState["AddTableRow"] = value;
                Caption = Caption;
            }
            get
            {
                Object obj = ViewState["AddTableRow"];
                return ((obj != null) && ((Boolean)obj));
            }
        }

        /// <summary>
        /// Joins the texts of checked items with the separator; setting it checks the items whose
        /// text appears in the given list.
        /// </summary>
        public string SumText
        {
            get
            {
                String txtSum = string.Empty;
                // Example with items A, B, C, A and C checked, separator ",": A adds "A,", B is
                // skipped, C is last and adds "C", giving "A,C". No checked items give an empty
                // string.
                for (int i = 0; i < Items.Count; i++)
                {
                    if (Items[i].Selected)
                    {
                        if (i == Items.Count - 1)
                            txtSum += Items[i].Text;
                        else
                            txtSum += Items[i].Text + SeparatorSumText;
                    }
                }
                // When the last checked item is not the last item, a trailing separator is left;
                // it is cut here, so "A," with only A checked becomes "A".
                return txtSum.EndsWith(SeparatorSumText) ? txtSum.Substring(0, txtSum.Length - SeparatorSumText.Length) : txtSum;
            }
            set
            {
                String txtSumText = value;
                sSumText = value;
                // Every item is unchecked first, so a null or empty value leaves nothing checked.
                for (int i = 0; i < Items.Count; i++)
                {
                    Items[i].Selected = false;
                }

                if (!String.IsNullOrEmpty(txtSumText))
                {
                    // Ensures the list ends with the separator so each entry, the last one
                    // included, can be matched as separator + text + separator.
                    if (txtSumText[txtSumText.Length - 1].ToString() != SeparatorSumText)
                        txtSumText = txtSumText + SeparatorSumText;

                    for (int i = 0; i < Items.Count; i++)
                    {
                        // A ListItem converts to its Text here. For "A,C" the search string is
                        // ",A,C,": ",A," and ",C," are found, ",B," is not. The wrapping stops "A"
                        // from matching inside "AB". Only items already in Items can be checked.
                        if ((SeparatorSumText + txtSumText).IndexOf(SeparatorSumText + Items[i] + SeparatorSumText) != -1)
                            Items[i].Selected = true;
                    }
                }
            }
        }
        
        /// <summary>
        /// The first assignment stores the query's ID and attaches the four handlers to the passed
        /// query. When a name is already stored, as on a postback where it comes back from view
        /// state, the passed value is not used and the handlers are attached to the query found by
        /// that name.
        /// </summary>
        public PxWebQuery PxDataSource
        {
            set
            {
                PxWebQuery xqu;
                    
                if (PxDataSourceIdName == string.Empty)
                {
                    PxDataSourceIdName = value.ID;
                    value.BeforeValidPost += new BeforeValidPostEventHandler(value_BeforeValidPost);
                    value.BeforePost += new BeforePostEventHandler(PxWebQuery_BeforePost);
                    value.StateChange += new StateChangeEventHandler(xqu_StateChange);                    
                    value.AfterScroll += new AfterScrollEventHandler(xqu_AfterScroll);
                }
                else
                {                    
                    if (PxDataSourceIdName != string.Empty)
                    {                        
                        xqu = GetPxWebQueryFromName(PxDataSourceIdName);
                        xqu.BeforeValidPost += new BeforeValidPostEventHandler(value_BeforeValidPost);
                        xqu.BeforePost += new BeforePostEventHandler(PxWebQuery_BeforePost);
                        xqu.StateChange += new StateChangeEventHandler(xqu_StateChange);
                        xqu.AfterScroll += new AfterScrollEventHandler(xqu_AfterScroll);
                    }
                }
            }
        }

        /// <summary>
        /// ID of the PxWebQuery this list is bound to; an empty string means unbound, which makes
        /// Render treat the list as editable.
        /// </summary>
        [Description("PxDataSourceIdName")]
        public string PxDataSourceIdName
        {
            set
            {
                ViewState["PxDataSourceIdName"] = value;
            }
            get
            {
                String s = (String)ViewState["PxDataSourceIdName"];
                if (s == null)
                {
                    return string.Empty;
                }
                return s;
            }
        }

        /// <summary>
        /// Column of the query shown by this list; compared to the query's PK_Name without regard
        /// to case.
        /// </summary>
        [Description("FieldName")]
        public string FieldName
        {
            set
            {
                ViewState["FieldName"] = value;
            }
            get
            {
                String s = (String)ViewState["FieldName"];
                if (s == null)
                {
                    return string.Empty;
                }
                return s;
            }
        }

        /// <summary>
        /// Stored as its integer value and read back by casting; taRightJustify when never set.
        /// </summary>
        public enumAlignLabel AlignLabel
        {
            set
            {
                ViewState["AlignLabel"] = (int)value;
            }
            get
            {
                if (ViewState["AlignLabel"] == null)
                {
                    return enumAlignLabel.taRightJustify;
                }
                return (enumAlignLabel)ViewState["AlignLabel"];
            }
        }

        /// <summary>
        /// Kept in upper case; passed to the query when building the checklist items.
        /// </summary>
        public string Filter
        {
            set
            {
                ViewState["Filter"] = value.ToUpper();
            }
            get
            {
                String s = (String)ViewState["Filter"];
                if (s == null)
                {
                    return string.Empty;
                }
                return s;
            }
        }

        /// <summary>
        /// Fills the list from the bound query's current row. On a postback during insert or edit
        /// it does nothing, so the boxes the user checked are not overwritten by the stored value.
        /// </summary>
        private void LoadDataFromPxWebQuery()
        {
            PxWebQuery xqu;
            string[] aListValues;

            if (PxDataSourceIdName != string.Empty)
            {
                xqu = GetPxWebQueryFromName(PxDataSourceIdName);

                if (!Page.IsPostBack || ((xqu.StateQuery != PxWebQuery.eStateQuery.sqInsert &&
                                        xqu.StateQuery != PxWebQuery.eStateQuery.sqEdit)))
                {
                    // The primary-key field is shown narrow (width 50) and grey.
                    if (FieldName.ToLower() == xqu.PK_Name.ToLower())
                    {
                        Width = cNullStateHeight;
                        ForeColor = Color.DarkGray; ;
                    }

                    // In insert or edit state only the primary-key field stays read-only; in any
                    // other state the list is read-only.
                    if ((xqu.StateQuery == PxWebQuery.eStateQuery.sqInsert) ||
                        (xqu.StateQuery == PxWebQuery.eStateQuery.sqEdit))
                    {
                        if (FieldName.ToLower() == xqu.PK_Name.ToLower())
                        {
                            ReadOnly = true;
                        }
                        else
                        {
                            ReadOnly = false;
                        }
                    }
                    else
                    {
                        ReadOnly = true;
                    }

                    if (!String.IsNullOrEmpty(FieldName))
                    {
                        if (Caption == "Caption: ")
                            Caption = xqu.Columns[FieldName].Caption;
                    }
                    // For a checklist parameter field, Items is replaced with the query's list for
                    // the current Filter before SumText is set, so the new items can be checked.
                    if (xqu.IsFieldParamCheckList(FieldName))
                    {
                        aListValues = xqu.GetListFromParamCheckList(FieldName, Filter);
                        Items.Clear();
                        for (int i = 0; i < aListValues.Length; i++)
                        {
                            Items.Add(aListValues[i]);
                        }
                    }

                    // A parameter field stores a key, so it is turned into display text through
                    // the query first. A blob field holds bytes converted to text, and DBNull
                    // clears the selection.
                    if (xqu.IsFieldParamWebQuery(FieldName))
                        SumText = xqu.GetValueFromParamWebQuery(FieldName, xqu.Fields[FieldName].ToString());
                    else
                    {
                        if (xqu.IsFieldBlob(FieldName))
                        {
                            if (xqu.Fields[FieldName] != DBNull.Value)
                                SumText = PxUtil.ByteArrayToStr((byte[])xqu.Fields[FieldName]);
                            else
                                SumText = string.Empty;
                        }
                        else
                        {
                            // An empty query clears the selection instead of reading a field from
                            // a missing row.
                            if (xqu.Count == 0)
                            {
                                SumText = string.Empty;
                            }
                            else
                            {
                                if (!String.IsNullOrEmpty(FieldName))
                                    SumText = xqu.Fields[FieldName].ToString();
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reloads after the query moves to another row, but only while it is active.
        /// </summary>
        private void xqu_AfterScroll(object sender, EventArgs e)
        {
            if (((PxWebQuery)sender).Active)
                LoadDataFromPxWebQuery();
        }

        /// <summary>
        /// Follows the query's state: read-only outside insert and edit, and for the primary key in
        /// every state.
        /// </summary>
        private void xqu_StateChange(object sender, EventArgs e)
        {
            PxWebQuery xqu;

            if (PxDataSourceIdName != string.Empty)
            {
                xqu = GetPxWebQueryFromName(PxDataSourceIdName);
                if ((xqu.StateQuery == PxWebQuery.eStateQuery.sqInsert) ||
                                        (xqu.StateQuery == PxWebQuery.eStateQuery.sqEdit))
                {
                    if (FieldName.ToLower() == xqu.PK_Name.ToLower())
                    {
                        ReadOnly = true;
                    }
                    else
                    {
                        ReadOnly = false;

                        // The value is reloaded on every change to insert, but for edit only when
                        // coming from a different state, so staying in edit keeps the user's
                        // checks. Unlike LoadDataFromPxWebQuery, Items is not rebuilt and the row
                        // count is not checked here.
                        if ((xqu.StateQuery == PxWebQuery.eStateQuery.sqInsert) ||
                            ((xqu.StateQuery == PxWebQuery.eStateQuery.sqEdit) &&
                             (xqu.StateQuery != xqu.StateQueryPrevious)))
                        {
                            if (!String.IsNullOrEmpty(FieldName))
                            {
                                if (Caption == "Caption: ")
                                    Caption = xqu.Columns[FieldName].Caption;
                            }

                            if (xqu.IsFieldParamWebQuery(FieldName))
                                SumText = xqu.GetValueFromParamWebQuery(FieldName, xqu.Fields[FieldName].ToString());
                            else
                            {
                                if (xqu.IsFieldBlob(FieldName))
                                {
                                    if (xqu.Fields[FieldName] != DBNull.Value)
                                        SumText = PxUtil.ByteArrayToStr((byte[])xqu.Fields[FieldName]);
                                    else
                                        SumText = string.Empty;
                                }
                                else
                                {
                                    if (!String.IsNullOrEmpty(FieldName))
                                        SumText = xqu.Fields[FieldName].ToString();
                                }
                            }
                        }
                    }
                }
                else
                {
                    ReadOnly = true;
                }
            }
        }

        #region PxWebQuery_Events

        /// <summary>
        /// Asks the query to check this field's value before a post; a non-empty answer blocks the
        /// post and is kept in ValidError for the next render.
        /// </summary>
        private void value_BeforeValidPost(object sender, EventArgs e)
        {
            string results;
            PxWebQuery xqu;
            String NewText = String.Empty;

            // A hidden or disabled list is not checked.
            if (Visible && Enabled)
            {
                if (PxDataSourceIdName != string.Empty)
                {
                    xqu = GetPxWebQueryFromName(PxDataSourceIdName);

                    // An empty selection is checked as an empty string. A parameter field is
                    // checked by its key, and a date field uses the culture's date format.
                    if (String.IsNullOrEmpty(SumText))
                        results = xqu.IsValidField(FieldName, string.Empty, null);
                    else
                    {
                        if (xqu.IsFieldParamWebQuery(FieldName))
                            results = xqu.IsValidField(FieldName, xqu.GetKeyFromParamWebQuery(FieldName, SumText), null);
                        else
                        {
                            if (xqu.IsFieldDate(FieldName))
                            {
                                NewText = SumText;
                                // When the date format has no spaces, all spaces are removed from
                                // the text before the check.
                                if (PxCulture.DateFormat.IndexOf(" ") == -1)
                                {
                                    NewText = NewText.Replace(" ", "");
                                }
                                results = xqu.IsValidField(FieldName, NewText, null, PxCulture.DateFormat);
                            }
                            else
                            {
                                results = xqu.IsValidField(FieldName, SumText, null);
                            }

                        }
                    }
                    // Only a non-empty result sets IsValidRowToPost to false; a passing field
                    // never sets it back to true, so one failing field blocks the row.
                    if (!String.IsNullOrEmpty(results))
                    {
                        xqu.IsValidRowToPost = false;
                        ValidError = results;
                    }
                }
            }
        }


        /// <summary>
        /// Writes the checked texts into the query's field before it posts, converting to match the
        /// field: DBNull for no selection, the key for a parameter field, bytes for a byte array
        /// column, plain text otherwise.
        /// </summary>
        private void PxWebQuery_BeforePost(object sender, EventArgs e)
        {
            PxWebQuery xqu;
            if (Visible && Enabled)
            {
                if ((PxDataSourceIdName != string.Empty) && !String.IsNullOrEmpty(FieldName))
                {
                    xqu = GetPxWebQueryFromName(PxDataSourceIdName);

                    if (SumText == "")
                        xqu.Fields[FieldName] = DBNull.Value;
                    else
                    {
                        if (xqu.IsFieldParamWebQuery(FieldName))
                            xqu.Fields[FieldName] = xqu.GetKeyFromParamWebQuery(FieldName, SumText);
                        else
                        {
                            // The column's DataType decides between a byte array and a string.
                            if (xqu.DataSource().Columns[FieldName].DataType == typeof(Byte[]))
                                xqu.Fields[FieldName] = PxUtil.StrToByteArray(SumText);
                            else
                                xqu.Fields[FieldName] = SumText;
                        }
                    }
                }
            }
        }

        #endregion PxWebQuery_Events

        /// <summary>
        /// Looks up the bound query by ID and returns null when none is found.
        /// </summary>
        public PxWebQuery GetPxWebQueryFromName(string PxDataSourceIdName)
        {
            // FindControl only searches the form's own naming scope; controls inside a
            // ContentPlaceHolder, which is a naming container, are not found this way, hence the
            // search below.
            PxWebQuery xqu = (PxWebQuery)this.Page.Form.FindControl(PxDataSourceIdName);
            if (xqu == null)
            {
                // Looks only inside ContentPlaceHolders that are direct children of the form, or
                // grandchildren of an UpdatePanel that is a direct child; deeper nesting is not
                // searched.
                for (int i = 0; i < this.Page.Form.Controls.Count; i++)
                {
                    //Controles paginas maestras
                    if (this.Page.Form.Controls[i] is ContentPlaceHolder)
                    {
                        ContentPlaceHolder cplaceholdContent = this.Page.Form.Controls[i] as ContentPlaceHolder;
                        xqu = (PxWebQuery)cplaceholdContent.FindControl(PxDataSourceIdName);
                        if (xqu != null)
                        {
                            return xqu;
                        }
                    }
                    // An UpdatePanel's children are its content containers, so placeholders are
                    // looked for one level below them.
                    if (this.Page.Form.Controls[i] is System.Web.UI.UpdatePanel)
                    {
                        System.Web.UI.UpdatePanel up = this.Page.Form.Controls[i] as System.Web.UI.UpdatePanel;
                        for (int j = 0; j < up.Controls.Count; j++)
                        {
                            Control control = up.Controls[j];

                            for (int k = 0; k < control.Controls.Count; k++)
                            {
                                if (control.Controls[k] is ContentPlaceHolder)
                                {
                                    ContentPlaceHolder cplaceholdContent = control.Controls[k] as ContentPlaceHolder;
                                    xqu = (PxWebQuery)cplaceholdContent.FindControl(PxDataSourceIdName);
                                    if (xqu != null)
                                    {
                                        return xqu;
                                    }
                                }
                            }
                        }
                    }

                }
            }
            return xqu;
        }



    }

    #region "Clases para PxCheckBoxList"

    /// <summary>
    /// Holds one parameter's description: name, database type, size, source column, value and
    /// subtype.
    /// </summary>
    public class Param
    {
        public string aParameterName = string.Empty;
        public string aDbType = string.Empty;
        public int aSize = 0;
        public string aSourceColumn = string.Empty;
        public string aValue = string.Empty;
        public string aFieldSubType = string.Empty;

        public void AddParam(string ParameterName, string DbType, int Size, string SourceColumn, string Value, string FieldSubType)
        {
            aParameterName = ParameterName;
            aDbType = DbType;
            aSize = Size;
            aSourceColumn = SourceColumn;
            aValue = Value;
            aFieldSubType = FieldSubType;
        }

        /// <summary>
        /// Same as the six-argument form, but resets the subtype to an empty string.
        /// </summary>
        public void AddParam(string ParameterName, string DbType, int Size, string SourceColumn, string Value)
        {
            aParameterName = ParameterName;
            aDbType = DbType;
            aSize = Size;
            aSourceColumn = SourceColumn;
            aValue = Value;
            aFieldSubType = string.Empty;
        }

    }

    /// <summary>
    /// Keeps an ordered list of Param records.
    /// </summary>
    public class ListParam
    {
        private List<Param> aKey = null;

        public ListParam()
        {
            aKey = new List<Param>();
        }

        /// <summary>
        /// Returns the internal list itself, so changes made through it change this collection.
        /// </summary>
        public List<Param> Item { get { return aKey; } }

        public void Add(Param aParam)
        {
            aKey.Add(aParam);
        }

        public void Clear()
        {
            aKey.Clear();
        }

    }

    /// <summary>
    /// Pairs a field name with a handler and can add that field to a query's table as a computed
    /// column.
    /// </summary>
    public class ParamDynamicField
    {
        public string aFieldName = string.Empty;
        public ParamDynamicFieldEventHandler aAction = null;

        public void AddParamDynamicField(string FieldName, ParamDynamicFieldEventHandler MethodName)
        {
            aFieldName = FieldName;
            aAction = MethodName;
        }

        /// <summary>
        /// Adds an Int32 column named after aFieldName whose expression is the primary-key column
        /// name, so each row shows its own key value. Adding a second column with the same name
        /// throws, so this runs once per table.
        /// </summary>
        public void LoadParamDynamicField(PxWebQuery oSender)
        {
            DataColumn oDataColumn = new DataColumn();
            oDataColumn.DataType = typeof(Int32);
            oDataColumn.Expression = oSender.PK_Name.ToString();
            oDataColumn.ColumnName = aFieldName;

            oSender.DataSource().Columns.Add(oDataColumn);
        }

    }

    /// <summary>
    /// Keeps an ordered list of ParamDynamicField records.
    /// </summary>
    public class ListParamDynamicField
    {
        private List<ParamDynamicField> aKey = null;

        public ListParamDynamicField()
        {
            aKey = new List<ParamDynamicField>();
        }

        public List<ParamDynamicField> Item { get { return aKey; } }

        public void Add(ParamDynamicField aParam)
        {
            aKey.Add(aParam);
        }

        public void Clear()
        {
            aKey.Clear();
        }

    }

    /// <summary>
    /// Describes a link column: which fields hold the link text and file name, plus the path prefix
    /// and extension used to build the address.
    /// </summary>
    public class ParamLink
    {
        public string aFieldName = string.Empty;
        public string aFieldNameText = string.Empty;
        public string aFieldNameFile = string.Empty;
        public string aPathFile = string.Empty;
        public string aExtensionFile = string.Empty;

        public void AddParamLink(string FieldName, string FieldNameText, string FieldNameFile, string PathFile, string ExtensionFile)
        {
            aFieldName = FieldName;
            aFieldNameText = FieldNameText;
            aFieldNameFile = FieldNameFile;
            aPathFile = PathFile;
            aExtensionFile = ExtensionFile;
        }

        /// <summary>
        /// Finds the row whose primary key equals sValueKey and builds an anchor from it. With path
        /// "files/", file "a1", extension ".txt" and text "Report" the result is "&lt;a
        /// href='files/a1.txt'&gt;Report&lt;/a&gt;". An empty key or no matching row gives an empty
        /// string.
        /// </summary>
        public string GetValueParamLink(string sValueKey, PxWebQuery oSender)
        {
            DataRow aFila;
            StringBuilder oStr;

            if (sValueKey != string.Empty)
            {
                // Rows.Find searches by the table's primary key, so the table must have one.
                aFila = oSender.DataSource().Rows.Find(sValueKey);
                if (aFila != null)
                {
                    // The file name and the link text are HTML-encoded; the path and extension are
                    // added as given.
                    if (!string.IsNullOrEmpty(aFila[aFieldNameFile].ToString()) && (aFila[aFieldNameFile].ToString().ToLower() != "none"))
                    {
                        oStr = new StringBuilder();
                        oStr.Append("<a href='");
                        oStr.Append(aPathFile);
                        oStr.Append(System.Web.HttpUtility.HtmlEncode(aFila[aFieldNameFile].ToString()));
                        oStr.Append(aExtensionFile);
                        oStr.Append("'>");
                        oStr.Append(System.Web.HttpUtility.HtmlEncode(aFila[aFieldNameText].ToString()));
                        oStr.Append("</a>");
                        return oStr.ToString();
                    }
                    else
                    {
                        // A file name of "none", in any case, returns the word "None" instead of a
                        // link; an empty file name returns an empty string.
                        if (aFila[aFieldNameFile].ToString().ToLower() == "none")
                        {
                            return "None";
                        }
                        else
                            return string.Empty;
                    }
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Adds the same computed key column as LoadParamDynamicField, named after aFieldName, and
        /// like it can be called only once per table.
        /// </summary>
        public void LoadParamLink(PxWebQuery oSender)
        {
            DataColumn oDataColumn = new DataColumn();
            oDataColumn.DataType = typeof(Int32);
            oDataColumn.Expression = oSender.PK_Name.ToString();
            oDataColumn.ColumnName = aFieldName;

            oSender.DataSource().Columns.Add(oDataColumn);
        }

    }

    #endregion
}
