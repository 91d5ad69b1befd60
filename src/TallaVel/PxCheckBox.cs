/*
 * Binds an ASP.NET check box to one field of a PxWebQuery found on the page by ID, and renders it
 * with a caption label and an optional button, either inline or as table cells.
 * CreateChildControls first loads the checked state, read-only flag and text from the query, then
 * builds the label and button that Render writes around the base check box. Assigning PxDataSource
 * subscribes the control to the query's BeforePost and StateChange events. BeforePost writes the
 * box back into the field, and StateChange reloads it and switches ReadOnly. Most settings live in
 * ViewState, so they survive postbacks. BDPControl and DateControlBase are abstract bases: the
 * first renders a composite control as a div inside the server form, and the second declares the
 * members a date control must supply.
 */
using System; 
using System.Data;
using System.ComponentModel; 
using System.Drawing; 
using System.Web; 
using System.Web.UI; 
using System.Web.UI.WebControls; 
using System.Web.UI.HtmlControls; 

using System.Resources; 
using System.Security.Permissions;

namespace TallaVel {
	/// <summary>
	/// The public bool fields below are not kept in ViewState, so their values last only for the
	/// request in which they are set. Every property backed by ViewState returns a fixed default
	/// while it is unset.
	/// </summary>
	public class PxCheckBox : CheckBox, IPostBackEventHandler
	{
        /// <summary>
        /// Created only in CreateChildControls, so it is null before that point; this is why the
        /// Caption setter checks it.
        /// </summary>
        private  Label fLabel; 
        /// <summary>
        /// Always created, but written out only when VisibleButton is true. Its ID pattern "pxbtn"
        /// + UniqueID + "_EEE" is rebuilt in RaisePostBackEvent to detect a click.
        /// </summary>
        private Button fButton; 
        /// <summary>
        /// Applies only when AddTableRow is false: the caption then ends in a line break, so it
        /// sits above the box instead of beside it.
        /// </summary>
        public bool CaptionOnTop = false; 
        /// <summary>
        /// In table layout, TableBegin makes the first emitted literal open a table element, and
        /// TableEnd makes the last one close it.
        /// </summary>
        public bool TableBegin = false; 
        public bool TableEnd = false;

        /// <summary>
        /// AddTdToLabel writes the label cell and the control cell but no closing cells.
        /// AddOnlyTdToLabel also skips the opening row and cell markup.
        /// </summary>
        public bool AddTdToLabel=false;
        public bool AddOnlyTdToLabel = false;

		public PxCheckBox()  
		{ 
            if (Caption == null) Caption= "Caption";
            if (Text == null) Text = "Text"; 
            // Set explicitly because the VisibleLabel getter returns false when ViewState holds no
            // value.
            VisibleLabel=true;  
            // Clicks on the box itself do not post back; posts come from the button or from other
            // controls.
            AutoPostBack=false; 
        }
        public PxCheckBox(string sCaption, string sText ) 
        { 
            Caption = sCaption; 
            Text = sText; 
            VisibleLabel = true; 
            AutoPostBack = false; 
        } 
        public PxCheckBox(string sCaption, string sText, bool bAddTableRow) 
        { 
            Caption = sCaption; 
            Text = sText; 
            // The AddTableRow setter reassigns Caption to refresh the label suffix. fLabel is
            // still null here, so only ViewState changes.
            AddTableRow = bAddTableRow; 
            VisibleLabel = true; 
            AutoPostBack = false; 
        }

        public PxCheckBox(string sCaption, string sText, bool bAddTableRow, bool bTableBegin, bool bTableEnd)
        {
            Caption = sCaption;
            Text = sText;
            AddTableRow = bAddTableRow;
            TableBegin = bTableBegin;
            TableEnd = bTableEnd;
            VisibleLabel = true;
            AutoPostBack = false;
        }

        public PxCheckBox(string sCaption, string sText, bool bAddTableRow, bool bTableBegin, bool bTableEnd, string sButtonText)
        {
            Caption = sCaption;
            Text = sText;
            AddTableRow = bAddTableRow;
            TableBegin = bTableBegin;
            TableEnd = bTableEnd;
            // Any non-empty ButtonText also sets VisibleButton, which forces AutoPostBack off.
            ButtonText = sButtonText;
            VisibleLabel = true;
            AutoPostBack = false;
        }  

         protected override void CreateChildControls()
        { 
            // Runs first so that ReadOnly, Checked, Text and the cleared Caption are settled
            // before the label text is built from Caption.
            LoadDataFromPxWebQuery();

           fLabel = new Label(); 

            // Prefixing the UniqueID keeps label IDs distinct when several instances share a page.
            fLabel.ID = "lbl" + this.UniqueID;
            // The label is rebuilt from Caption on every request, so it keeps no view state of its
            // own.
            fLabel.EnableViewState = false;

            // Table layout always puts spaces after the caption, because the label has its own
            // cell. Inline layout uses a line break only when CaptionOnTop is set.
            if (AddTableRow)
            {  fLabel.Text = Caption + "&nbsp;&nbsp"; }
            else 
            {  if (CaptionOnTop)  fLabel.Text = Caption + "<br>";
               else    fLabel.Text = Caption + "&nbsp;&nbsp"; 
            }

            fLabel.Font.Bold = false;  
            // The label class is derived from the control's class, so CssClass "chk" gives the
            // label "chk-label".
            if (!String.IsNullOrEmpty(this.CssClass))
                fLabel.CssClass = this.CssClass + "-label";

            // Inline font and border defaults apply only when no CssClass is given, so a
            // stylesheet is not overridden.
            if (String.IsNullOrEmpty(this.CssClass))
            {
                this.Font.Name = "verdana";
                this.Font.Size = System.Web.UI.WebControls.FontUnit.XSmall;
                this.Style["Border"] = "solid 0px #7f9db9";
            }
    

			fButton = new Button(); // also when ButtonText or VisibleButton turns it on later
			// RaisePostBackEvent rebuilds this same string as the form key, so the two must stay
			// in step.
			fButton.ID = "pxbtn" + this.UniqueID + "_EEE";
			// Unset ButtonText yields "ButtonText" when VisibleButton is true, and an empty string
			// otherwise.
			fButton.Text = ButtonText;
		 } 

        protected override void Render(HtmlTextWriter writer)
        {
            // The colour is chosen before Enabled is overwritten below. An enabled, read-only box
            // gets Beige; a disabled box or an editable one gets White.
            if (String.IsNullOrEmpty(this.CssClass))
            {
                if (!Enabled)  this.BackColor = System.Drawing.Color.White;
                else if (!ReadOnly)   this.BackColor = System.Drawing.Color.White;
                else   this.BackColor = System.Drawing.Color.Beige;
            }


            if (VisibleButton) fButton.Enabled = !ReadOnly; 


            // ReadOnly decides whether the box can be clicked in the rendered output, whatever
            // Enabled held before.
            this.Enabled = !ReadOnly; 
                          
            if (AddTableRow || AddTdToLabel || AddOnlyTdToLabel)
            {

                string sStyle = string.Empty;
                // A CaptionWidth of 150 gives "style='width:150px; vertical-align:middle'". A
                // width of 0 adds no style unless the table is opened here, in which case 180px is
                // used.
                if (CaptionWidth != 0)
                    sStyle = String.Format("style='width:{0}px; vertical-align:middle'", CaptionWidth);


                if (string.IsNullOrEmpty(sStyle) && TableBegin)
                    sStyle = String.Format("style='width:{0}px; vertical-align:middle'", 180);

                LiteralControl lc; 
                // Without TableBegin only a row and a right-aligned cell are opened, and the
                // enclosing table element is left to surrounding markup.
                if (TableBegin)
                    lc =new LiteralControl("<table style=\"table-layout: fixed; border-collapse: collapse;\"><tr><td align=right " + sStyle  + ">");
                else
                    lc =new LiteralControl("<tr><td align=right " + sStyle + ">");

              // With AddOnlyTdToLabel the label is written straight into whatever cell is already
              // open.
              if (!AddOnlyTdToLabel) lc.RenderControl(writer); 
 
             if (VisibleLabel)
               {
                fLabel.RenderControl(writer);
                }
 
                // Written even when the label is hidden, so the control still lands in the second
                // cell.
                LiteralControl lcTdNext = new LiteralControl("</td><td style='vertical-align:middle'>");
                lcTdNext.RenderControl(writer);

                // The base check box writes its input and its own Text label inside the second
                // cell.
                base.Render(writer); 

			    if (VisibleButton) 
                {
                    fButton.RenderControl(writer); 
                }
                // Only the full-row mode closes the row. It adds two empty cells, so a row reads
                // label, control, empty, empty.
                if (!AddTdToLabel && !AddOnlyTdToLabel)
                {

                    LiteralControl lc1 = new LiteralControl("</td><td>");
                    lc1.RenderControl(writer);

                    LiteralControl lcEnd = new LiteralControl("</td><td>");
                    lcEnd.RenderControl(writer);

                    // TableEnd closes the table as well as the row, pairing with an earlier
                    // TableBegin.
                    if (TableEnd) lc = new LiteralControl("</td></tr></table>"); else lc = new LiteralControl("</td></tr>");
                    lc.RenderControl(writer);

                }

            } 
            else 
            { 
                // Inline layout writes the label, the check box and the button one after another,
                // with no table markup.
                if (VisibleLabel) fLabel.RenderControl(writer); 
        
                base.Render(writer); 

				if (VisibleButton) 
                {
                    fButton.RenderControl(writer); 
                } 
            } 
		} 

        /// <summary>
        /// Raised from RaisePostBackEvent when the posted form shows the button was submitted.
        /// </summary>
        public event EventHandler Click;

        protected virtual void OnClick(EventArgs e)
        {
            if (this.Click != null)
            {
                Click(this, e);
            }
        }

        /// <summary>
        /// Passed, together with CommandName, into the CommandEventArgs sent by the Command event;
        /// returns an empty string when unset.
        /// </summary>
        public string CommandArgument
        {
            get
            {
                String arg = (String)this.ViewState["CommandArgument"];
                return (null != arg) ? arg : string.Empty;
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
                String arg = (String)this.ViewState["CommandName"];
                return (null != arg) ? arg : string.Empty;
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
                String arg = (String)this.ViewState["OnClientClick"];
                return ((null == arg) ? string.Empty : arg);
            }
            set
            {
                this.ViewState["OnClientClick"] = value;
            }
        }

        /// <summary>
        /// On post this value is written to the field when the box is checked. On load, a field
        /// value equal to it, ignoring case, checks the box. The default is "Y".
        /// </summary>
        public string CheckedValue
        {
            get
            {
                string arg = (string)this.ViewState["CheckedValue"];
                return (null != arg) ? arg : "Y";
            }
            set
            {
                this.ViewState["CheckedValue"] = value;
            }
        }

        /// <summary>
        /// Written to the field when the box is unchecked; the default is "N".
        /// </summary>
        public string UnCheckedValue
        {
            get
            {
                string arg = (string)this.ViewState["UnCheckedValue"];
                return (null != arg) ? arg : "N";
            }
            set
            {
                this.ViewState["UnCheckedValue"] = value;
            }
        }


        public virtual string PostBackUrl
        {
            get
            {
                String arg = (String)this.ViewState["PostBackUrl"];
                return ((null == arg) ? string.Empty : arg);
            }
            set
            {
                this.ViewState["PostBackUrl"] = value;
            }
        }

        private static readonly object EventClick = new object();

        /// <summary>
        /// Key under which Command handlers are stored in the control's Events list.
        /// </summary>
        private static readonly object EventCommand = new object();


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

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Hands this control and its current VisibleButton flag to PxUtil on every load.
            PxUtil.RegisterButtonClick(this, VisibleButton);
        }

        /// <summary>
        /// Validation runs first when CausesValidation is set. Click and Command fire only when the
        /// posted form holds a value under the key built the same way as the button ID.
        /// </summary>
        protected virtual void RaisePostBackEvent(string eventArgument)
        {
            if (CausesValidation)
            {
                Page.Validate(ValidationGroup);
            }

            System.Collections.Specialized.NameValueCollection post = null;
            if (this.Page.IsPostBack)
            {
                post = Context.Request.Form;
            }

            if (post != null)
            {
                if (post["pxbtn" + this.UniqueID + "_EEE"] != null)
                {
                    string sText = post["pxbtn" + this.UniqueID + "_EEE"];
                    // Copies the posted button caption back into ButtonText. Any non-empty text
                    // also keeps VisibleButton on.
                    if (!ButtonText.Equals(sText))  ButtonText = sText;
                    OnClick(EventArgs.Empty);
                    OnCommand(new CommandEventArgs(CommandName, CommandArgument));
                }

        }
        }
        /// <summary>
        /// The explicit interface member forwards to the virtual method, so subclasses can override
        /// the postback handling.
        /// </summary>
        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            RaisePostBackEvent(eventArgument);
        }

        /// <summary>
        /// OnCommand.
        /// </summary>
        /// <param name="e">CommandEventArgs</param>
        /// <remarks>
        /// The Command event is passed up the page hierarchy, starting with the
        /// command source's parent control. Unless its propagation is stopped by
        /// a event handler, this event will ultimately be passed to the page.
        /// At each control along the way, Command event handlers for that control
        /// can execute.
        /// </remarks>
        protected virtual void OnCommand(CommandEventArgs e)
        {
            // Handlers added through Command run before the event bubbles to the parents.
            CommandEventHandler handler = (CommandEventHandler)this.Events[EventCommand];
            if (null != handler)
            {
                handler(this, e);
            }
            RaiseBubbleEvent(this, e);
        }

        public string ButtonText
        {
            get
            {
                string arg = (string)this.ViewState["ButtonText"];
                if (null != arg)
                {
                    return arg;
                }
                else
                {
                    if (VisibleButton)
                        return arg = "ButtonText";
                    else return string.Empty;
                }
            }
            set
            {
                this.ViewState["ButtonText"] = value;
                // An empty string leaves VisibleButton unchanged, so clearing the text does not
                // hide a visible button.
                if (value != "") VisibleButton = true;

                // Before CreateChildControls there is no button; the text still reaches it later
                // through ButtonText.
                if (fButton != null) fButton.Text = value; 
            }
        }


        public string Caption 
        { 
            get 
            {  string arg = (string)this.ViewState["Caption"]; 
                if (null != arg) 
                { 
                    return arg; 
                } 
                else 
                { 
                    // The fallback means the getter never returns null.
                    return "Caption: ";
                }
            } 
            set 
            { 
                this.ViewState["Caption"] = value;

                // Repeats the suffix rule from CreateChildControls, so the label stays current
                // when Caption changes after the child controls exist.
                if (fLabel != null)
                {
                    if (AddTableRow)
                    { fLabel.Text = Caption + "&nbsp;&nbsp"; }
                    else
                    {   if (CaptionOnTop)  fLabel.Text = Caption + "<br>";
                        else fLabel.Text = Caption + "&nbsp;&nbsp";
                    }
                }
            } 
        }

        public bool VisibleButton 
        {
            get
            {
                object arg = this.ViewState["VisibleButton"];
                return ((null == arg) ? false : (bool)arg);
            }
            set
            {
                this.ViewState["VisibleButton"] = value;
                // Showing the button turns AutoPostBack off; hiding it again does not turn
                // AutoPostBack back on.
                if (value) AutoPostBack = false; 
            }
        }


        public bool VisibleLabel
        {
            get
            {
                object arg = this.ViewState["VisibleLabel"];
                return ((null == arg) ? false : (bool)arg);
            }
            set
            {
                this.ViewState["VisibleLabel"] = value;
            }
        }

        public int CaptionWidth
        {
            get
            {
                object arg = this.ViewState["CaptionWidth"];
                // A CaptionWidth of 0 means the label cell gets no width style of its own.
                if (arg != null) return (int)arg; else return 0;
            }
            set
            {
                this.ViewState["CaptionWidth"] = value;
            }
        }

        public bool AddTableRow 
        { 
            get
            {
                object arg = this.ViewState["AddTableRow"];
                return ((null == arg) ? false : (bool)arg);
            }
            set
            {
                this.ViewState["AddTableRow"] = value;
                // This self-assignment runs the Caption setter again, so the label picks up the
                // suffix for the new layout.
                Caption = Caption; 
            }
        }

        /// <summary>
        /// Read in Render, where it disables both the box and the button. The query handlers set it
        /// from the query state.
        /// </summary>
        public bool ReadOnly 
        { 
            get
            {
                object arg = this.ViewState["ReadOnly"];
                return ((null == arg) ? false : (bool)arg);
            }
            set
            {
                this.ViewState["ReadOnly"] = value;
            }
        }

        /// <summary>
        /// Write-only. The first assignment stores the query's ID and subscribes the handlers.
        /// Later assignments ignore the passed value and subscribe handlers on the query found
        /// under the stored name.
        /// </summary>
        public  PxWebQuery PxDataSource  
        { 
            set
            {  
                if (PxDataSourceIdName==string.Empty)
                {
                    PxDataSourceIdName = value.ID;
                    value.BeforePost += new BeforePostEventHandler((PxWebQuery_BeforePost));
                    value.StateChange += new StateChangeEventHandler(xqu_StateChange);
                } 
                else
                {
                    if (PxDataSourceIdName != string.Empty)
                    {
                        PxWebQuery xqu = GetPxWebQueryFromName(PxDataSourceIdName);
                        xqu.BeforePost += new BeforePostEventHandler((PxWebQuery_BeforePost));
                        xqu.StateChange += new StateChangeEventHandler(xqu_StateChange);
                    }


                }
            } 
        }


        /// <summary>
        /// Runs only while the control is visible and enabled. A parameter-check field takes its
        /// key from the query; any other field takes CheckedValue or UnCheckedValue. An empty
        /// result is stored as DBNull.
        /// </summary>
        private  void PxWebQuery_BeforePost(object sender, EventArgs e)
        {
            if (this.Visible && this.Enabled)
            {
                if (PxDataSourceIdName != string.Empty)
                {

                    PxWebQuery xqu = GetPxWebQueryFromName(PxDataSourceIdName);

                    string sRetVal = string.Empty;
                    if (xqu.IsFieldParamCheck(FieldName))
                    {
                        sRetVal = xqu.GetKeyFromParamCheck(FieldName, Checked);
                    }
                    else
                    { if (Checked) sRetVal = CheckedValue; else sRetVal = UnCheckedValue; }


                    if (sRetVal.Equals(""))
                        xqu.Fields[FieldName] = DBNull.Value;
                    else
                        xqu.Fields[FieldName] = sRetVal;

                }
            }
        }

        /// <summary>
        /// An empty value means the control is unbound; each data method checks this before looking
        /// up the query.
        /// </summary>
        public string PxDataSourceIdName 
        { 
            get
            {
                String arg = (String)this.ViewState["PxDataSourceIdName"];
                return ((null == arg) ? string.Empty : arg);
            }
            set
            {
                this.ViewState["PxDataSourceIdName"] = value;
            }
        }


        public string FieldName
        {
            get
            {
                String arg = (String)this.ViewState["FieldName"];
                return ((null == arg) ? string.Empty : arg);
            }
            set
            {
                this.ViewState["FieldName"] = value;
            }
        }


        private void LoadDataFromPxWebQuery()
        {
            if (PxDataSourceIdName != string.Empty)
            {

                PxWebQuery xqu = GetPxWebQueryFromName(PxDataSourceIdName);

                // On a postback in insert or edit state, nothing is reloaded, so the posted
                // Checked value is kept for BeforePost to write.
                if (!(Page.IsPostBack && ((xqu.StateQuery == PxWebQuery.eStateQuery.sqInsert) || (xqu.StateQuery == PxWebQuery.eStateQuery.sqEdit))))
                {
                    // The box is editable only in insert or edit state, and only when it is
                    // enabled. Every other state makes it read-only.
                    if ((xqu.StateQuery == PxWebQuery.eStateQuery.sqInsert) || (xqu.StateQuery == PxWebQuery.eStateQuery.sqEdit))
                    {  if (this.Enabled) ReadOnly = false; else  ReadOnly = true; }
                    else ReadOnly = true;

                    string sCheckedValue = CheckedValue;
                    string sUnCheckedValue = UnCheckedValue;
                    // The query may replace the checked and unchecked strings for this field; the
                    // current values go in as defaults.
                    xqu.GetCheckedAndUnCheckedValue(FieldName, ref sCheckedValue, ref sUnCheckedValue);
                    CheckedValue = sCheckedValue;
                    UnCheckedValue = sUnCheckedValue;
                    // A bound control drops its caption, so the label shows only the spacing; the
                    // column caption goes into Text instead.
                    Caption = "";
                    if(string.IsNullOrEmpty(Text))    
                     Text = xqu.Columns[FieldName].Caption;

                    string sVal = string.Empty; 
                    // With no rows, the box starts checked, because its value is taken to be
                    // CheckedValue.
                    if (xqu.Count == 0)
                    {  sVal = CheckedValue; }
                    else
                    {
                        sVal = xqu.Fields[FieldName].ToString();
                    }

                    // The comparison ignores case, so with CheckedValue "Y" a stored "y" also
                    // checks the box.
                    if (sVal.ToLower()  == CheckedValue.ToLower()) Checked = true; else Checked = false;
                }
            }
        }

        /// <summary>
        /// Entering insert or edit reloads the check state from the current field. Unlike the
        /// initial load, it does not test for an empty query. Any other state only locks the box.
        /// </summary>
        private void xqu_StateChange(object sender, EventArgs e)
        {
            if (PxDataSourceIdName != string.Empty)
            {

                PxWebQuery xqu = GetPxWebQueryFromName(PxDataSourceIdName);
                if ((xqu.StateQuery == PxWebQuery.eStateQuery.sqInsert) || (xqu.StateQuery == PxWebQuery.eStateQuery.sqEdit))
                {
                    if (this.Enabled)  ReadOnly = false; else ReadOnly = true;

                    string sCheckedValue = CheckedValue;
                    string sUnCheckedValue = UnCheckedValue;
                    xqu.GetCheckedAndUnCheckedValue(FieldName, ref sCheckedValue, ref sUnCheckedValue);
                    CheckedValue = sCheckedValue;
                    UnCheckedValue = sUnCheckedValue;
                    Caption = "";

                    if (string.IsNullOrEmpty(Text))  Text = xqu.Columns[FieldName].Caption;

                    string sVal = xqu.Fields[FieldName].ToString();

                    if (sVal.ToLower() == CheckedValue.ToLower()) Checked = true; else Checked = false;
                }
                else ReadOnly = true;
                }
        }


        /// <summary>
        /// Searches Form.FindControl first, then each ContentPlaceHolder directly under the form,
        /// then ContentPlaceHolders two levels inside UpdatePanels under the form. It returns null
        /// if nothing matches, and the cast throws if the match is not a PxWebQuery.
        /// </summary>
        public PxWebQuery GetPxWebQueryFromName(string PxDataSourceIdName)
        {

            PxWebQuery xqu;
            {
                xqu = (PxWebQuery)this.Page.Form.FindControl(PxDataSourceIdName);
                if (xqu == null)
                {
                    for (int i = 0; i < this.Page.Form.Controls.Count; i++)
                    {
                        if (this.Page.Form.Controls[i] is ContentPlaceHolder)
                        {
                            ContentPlaceHolder cph = this.Page.Form.Controls[i] as ContentPlaceHolder;
                            xqu = (PxWebQuery)cph.FindControl(PxDataSourceIdName);
                            if (xqu != null)
                            {
                                return xqu;
                            }
                        }

                        if (this.Page.Form.Controls[i] is UpdatePanel)
                        {
                            UpdatePanel up = this.Page.Form.Controls[i] as UpdatePanel;
                            for (int q = 0; q < up.Controls.Count; q++)
                            {
                                // Each child of the UpdatePanel is searched one level deeper for
                                // ContentPlaceHolders.
                                Control control = up.Controls[q];
                                for (int w = 0; w < control.Controls.Count; w++)
                                {
                                    if (control.Controls[w] is ContentPlaceHolder)
                                    {
                                        ContentPlaceHolder cph = control.Controls[w] as ContentPlaceHolder;
                                        xqu = (PxWebQuery)cph.FindControl(PxDataSourceIdName);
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
            }

            return xqu;
        }
	} 

    // BDPControl 
    [AspNetHostingPermissionAttribute(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermissionAttribute(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public abstract class BDPControl : CompositeControl
    {
        /// <summary>
        /// Created on the first read of ClientScript and reused after that.
        /// </summary>
        private ClientScriptManager clientScriptManager; 
        // CTor(s)
        protected BDPControl()
        {
        }

        // Event Overrides
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            
            // Subscribed on each PreRender, so subclasses can override Page_PreRenderComplete to
            // act after every control has pre-rendered.
            Page.PreRenderComplete += new EventHandler(Page_PreRenderComplete);
        }

        protected virtual void Page_PreRenderComplete(Object sender, EventArgs e)
        {
        }

        protected override void Render(HtmlTextWriter writer)
        {

            if (Page != null)
            {
                // Throws when the control is not placed inside a server-side form; with no Page,
                // the check is skipped.
                Page.VerifyRenderingInServerForm(this);
            }

            base.Render(writer);
        }

        // Properties
        protected virtual string ClientClickScript
        {
            // Hook for subclasses; the base class supplies no script.
            get
            {
                return string.Empty;
            }
        }


        protected virtual string ClientCultureObjectScript
        {
            get
            {
                return string.Empty;
            }
        }

        // From Internal
        internal ClientScriptManager ClientScript
        {
            get
            {
                if (clientScriptManager == null)
                {
                    // Built with this control, not with the page.
                    clientScriptManager = new ClientScriptManager(this);
                }
                return clientScriptManager;
            }
        }

        internal bool DesignMode
        {
            // Exposes the inherited design-mode flag to code in the same assembly.
            get { return base.DesignMode; }
        }

        // From Protected
        protected virtual string ClientInitializationScript
        {
            get 
            { 
                return string.Empty;
            }
        }


        [System.ComponentModel.Description("Gets a value indicating whether the current request comes from a DownLevel browser.")]
        [System.ComponentModel.Browsable(false)]
        public bool IsDownLevel
        {
            get { return BrowserCaps.IsDownLevel; }
        }
       

        protected override HtmlTextWriterTag TagKey
        {
            // The composite control's outer element is a div.
            get { return HtmlTextWriterTag.Div; }
        }

        // Public
        [System.ComponentModel.Category("Behavior")]
        [Themeable(false)]
        [System.ComponentModel.Description("Gets or Sets the Controls ValidationGroup")]
        [System.ComponentModel.DefaultValue("")]
        public string ValidationGroup
        {
            get
            {
                // Stored in ViewState; returns an empty string when unset.
                object arg = this.ViewState["ValidationGroup"];
                return ((null != arg) ? (string)arg : string.Empty);
            }
            set
            {
                this.ViewState["ValidationGroup"] = value;
            }
        }

    }
    // End Class 

    public abstract class DateControlBase : BDPControl
    {
        // CTor(s)
        protected DateControlBase()
        { }
        // From Public
        [Themeable(false)]
        public abstract bool IsNull { get; }

        /// <summary>
        /// Abstract: each derived date control supplies its own selected date.
        /// </summary>
        [Themeable(false)]
        public abstract DateTime SelectedDate { get; set; }

        [Themeable(false)]
        public abstract string SelectedDateFormatted { get; }
    }
    // End Class
}
