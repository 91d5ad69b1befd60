/*
 * Extends the ASP.NET RadioButtonList with a caption label, an optional submit button, an optional
 * null-state image button that clears the selection, and an optional table-row layout, all written
 * by hand in Render. Settings live in ViewState so they survive postbacks. Binding works by name.
 * Assigning PxDataSource stores the query's ID and hooks its BeforePost, StateChange and
 * AfterScroll events. OnLoad and AfterScroll then copy the field value into the selection,
 * StateChange switches ReadOnly, and BeforePost writes the selection back into the query's field.
 * Every access to the query goes through GetPxWebQueryFromName.
 */
using System;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace TallaVel
{
    public class PxRadioButtonList : RadioButtonList, IPostBackEventHandler
    {
        /// <summary>
        /// fLabel and fButton are never added to Controls. Render writes them directly, and
        /// RaisePostBackEvent finds the button's posted value under the button's own ID.
        /// </summary>
        private Label fLabel;
        private ImageButton btnNullState;
        private Button fButton;

        /// <summary>
        /// These fields are not kept in ViewState, so each request must set them again.
        /// CaptionOnTop is read only when CreateChildControls runs or when Caption is assigned.
        /// </summary>
        public string CaptionCssClass = "";
        public bool CaptionOnTop = false;
        public bool TableBegin = false;
        public bool TableEnd = false;

        public event EventHandler Click;
        private static readonly object EventClick = new object();
        private static readonly object EventCommand = new object();

        /// <summary>
        /// VisibleLabel must be set explicitly because its getter returns false when nothing is
        /// stored. AutoPostBack is turned off so that changing the selection alone does not post
        /// the page.
        /// </summary>
        public PxRadioButtonList()
            : base()
        {
            if (Caption == null) Caption = "Caption";
            if (Text == null) Text = "Text";
            VisibleLabel = true;
            this.AutoPostBack = false;
        }

        public PxRadioButtonList(string sCaption, string sText)
            : base()
        {
            Caption = sCaption;
            Text = sText;
            VisibleLabel = true;
            this.AutoPostBack = false;

        }

        public PxRadioButtonList(string sCaption, string sText, bool bAddTableRow)
            : base()
        {
            Caption = sCaption;
            Text = sText;
            AddTableRow = bAddTableRow;
            VisibleLabel = true;
            this.AutoPostBack = false;
        }

        public PxRadioButtonList(string sCaption, string sText, bool bAddTableRow, bool bTableBegin, bool bTableEnd)
            : base()
        {
            Caption = sCaption;
            Text = sText;
            AddTableRow = bAddTableRow;
            TableBegin = bTableBegin;
            TableEnd = bTableEnd;
            VisibleLabel = true;
            this.AutoPostBack = false;
        }

        public PxRadioButtonList(string sCaption, string sText, bool bAddTableRow, bool bTableBegin, bool bTableEnd,
            string sButtonText)
            : base()
        {
            Caption = sCaption;
            Text = sText;
            AddTableRow = bAddTableRow;
            TableBegin = bTableBegin;
            TableEnd = bTableEnd;
            ButtonText = sButtonText;
            VisibleLabel = true;
            this.AutoPostBack = false;
        }

        protected override void CreateChildControls()
        {
            fLabel = new Label();
            fLabel.ID = "lbl" + this.UniqueID;
            fLabel.EnableViewState = false;//il valore non deve andare in viewstate

            // Uses the same caption formatting as the Caption setter: table rows get two trailing
            // non-breaking spaces, otherwise CaptionOnTop chooses a line break instead.
            if (AddTableRow)
            {
                fLabel.Text = Caption + "&nbsp;&nbsp";
            }
            else
            {
                if (CaptionOnTop)
                    fLabel.Text = Caption + "<br>";
                else
                    fLabel.Text = Caption + "&nbsp;&nbsp";
            }


            //Style della Label
            if (!string.IsNullOrEmpty(this.CssClass))
                fLabel.CssClass = this.CssClass + "-label";

            // Without a CssClass, the control falls back to inline font and border settings.
            if (string.IsNullOrEmpty(this.CssClass))
            {
                this.Font.Name = "verdana";
                this.Font.Size = FontUnit.XSmall;
                this.Style["Border"] = "solid 0px black";
            }


            fButton = new Button(); // also when ButtonText or VisibleButton turns it on later
            // The ID embeds UniqueID so that RaisePostBackEvent can look up the form value under
            // the same key.
            fButton.ID = "pxbtn" + this.UniqueID + "_EEE";
            fButton.Text = ButtonText;

            // The null-state button is created only if ThreeState is already true at this point.
            // Render uses it whenever ThreeState is true and ReadOnly is false, so ThreeState has
            // to be set before the child controls are created.
            if (ThreeState)
            {
                btnNullState = new ImageButton();
                btnNullState.CommandName = "Click";
                btnNullState.CommandArgument = "NullStateRbl";
                btnNullState.ImageUrl = "~/images/DeleteSmall.GIF";
                btnNullState.ToolTip = "Null State";
                btnNullState.EnableViewState = false;
                btnNullState.Visible = false;

                this.Controls.Add(btnNullState);
            }
        }

        /// <summary>
        /// A missing ViewState entry reads as false, here and in the other boolean settings.
        /// </summary>
        public bool ReadOnly
        {
            set { this.ViewState["ReadOnly"] = value; }
            get
            {
                object o = this.ViewState["ReadOnly"];
                return (o != null && (bool)o);
            }
        }

        public bool ThreeState
        {
            set { this.ViewState["ThreeState"] = value; }
            get
            {
                object o = this.ViewState["ThreeState"];
                return (o != null && (bool)o);
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // ReadOnly drives both look and behaviour: a white background and a disabled list when
            // read-only, beige and enabled otherwise.
            this.BackColor = (ReadOnly) ? System.Drawing.Color.White : System.Drawing.Color.Beige;

            if (VisibleButton)
                fButton.Enabled = !ReadOnly;

            this.Enabled = !ReadOnly;

            if (AddTableRow)
            {
                // Caption cell width is CaptionWidth when it is non-zero, else 180 px only on the
                // row with TableBegin, else no width at all. Example: CaptionWidth 0 with
                // TableBegin true gives style='width:180px; vertical-align:middle'.
                string cWidth = string.Empty;
                if (CaptionWidth != 0)
                    cWidth = string.Format("style='width:{0}px; vertical-align:middle'", CaptionWidth);

                if (string.IsNullOrEmpty(cWidth) && TableBegin)
                    cWidth = string.Format("style='width:{0}px; vertical-align:middle'", 180);

                LiteralControl lt;
                // Only the control with TableBegin opens the table; other rows start with their
                // own row tag. The control with TableEnd writes the closing table tag.
                if (TableBegin)
                    lt = new LiteralControl("<table><tr><td align=right " + cWidth + ">");
                else
                    lt = new LiteralControl("<tr><td align=right " + cWidth + ">");
                lt.RenderControl(writer);

                if (VisibleLabel)
                {
                    fLabel.RenderControl(writer);
                }

                LiteralControl ltTdFirst = new LiteralControl("<td style='vertical-align:middle'>");
                ltTdFirst.RenderControl(writer);

                base.Render(writer);

                if (ThreeState && !ReadOnly)
                {
                    // The ID is set at render time and must match the key that OnLoad searches for
                    // in the posted form.
                    btnNullState.ID = "btnNullState" + this.UniqueID + "_EEE01";
                    btnNullState.Visible = true;
                    btnNullState.ImageAlign = ImageAlign.Left;
                    btnNullState.Attributes.Add("Style", "margin-left:6px;");

                    // The button is rendered manually, so it is registered for event validation
                    // here, during Render, the only phase in which ASP.NET accepts this call.
                    // Without it, a postback from the button fails event validation.
                    this.Page.ClientScript.RegisterForEventValidation(btnNullState.UniqueID);
                    btnNullState.RenderControl(writer);
                }

                // Cells follow this order: caption, list with null-state button, submit button,
                // then an empty trailing cell.
                LiteralControl ltTdButton = new LiteralControl("<td>");
                ltTdButton.RenderControl(writer);

                if (VisibleButton)
                {
                    fButton.RenderControl(writer);
                }

                LiteralControl ltTdNext = new LiteralControl("<td>");
                ltTdNext.RenderControl(writer);
                
                LiteralControl ltTableEnd;
                if (TableEnd)
                    ltTableEnd = new LiteralControl("</table>");
                else
                    ltTableEnd = new LiteralControl("");

                ltTableEnd.RenderControl(writer);
            }
            else
            {

                // The inline layout writes the same pieces in the same order without table markup.
                if (VisibleLabel)
                    fLabel.RenderControl(writer);

                base.Render(writer);

                if (ThreeState && !ReadOnly)
                {
                    btnNullState.ID = "btnNullState" + this.UniqueID + "_EEE01";
                    btnNullState.Visible = true;
                    btnNullState.ImageAlign = ImageAlign.Left;
                    btnNullState.Attributes.Add("Style", "margin-left:6px;");

                    this.Page.ClientScript.RegisterForEventValidation(btnNullState.UniqueID);
                    btnNullState.RenderControl(writer);
                }

                if (VisibleButton)
                {
                    fButton.RenderControl(writer);
                }

            }
        }

        protected virtual void OnClick(EventArgs e)
        {
            if (Click != null)
            {
                Click(this, e);
            }
        }

        public string CommandArgument
        {
            get
            {
                string s = (string)ViewState["CommandArgument"];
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
                string s = (string)ViewState["CommandName"];
                if (s != null)
                    return s;
                return string.Empty;
            }
            set
            {
                ViewState["CommandName"] = value;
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
                    return s;
                return string.Empty;
            }
            set
            {
                ViewState["PostBackUrl"] = value;
            }
        }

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
        /// When CausesValidation is set, the validators of ValidationGroup run first. After that
        /// the method acts only if the posted form carries a value under the button's key, which a
        /// submit button sends only when it is the one clicked. If the posted text differs from
        /// ButtonText, it replaces it, and then Click and Command are raised in that order.
        /// </summary>
        protected virtual void RaisePostBackEvent(string eventArgument)
        {
            if (CausesValidation)
            {
                Page.Validate(ValidationGroup);
            }

            NameValueCollection additionalState = null;
            if (Page.IsPostBack)
            {
                additionalState = Context.Request.Form; // Collection with POST values
            }

            if (additionalState != null)
            {
                if (additionalState["pxbtn" + this.UniqueID + "_EEE"] != null)
                {

                    String szText = additionalState["pxbtn" + this.UniqueID + "_EEE"];
                    if (!ButtonText.Equals(szText, StringComparison.Ordinal))
                        ButtonText = szText;

                    OnClick(EventArgs.Empty);
                    OnCommand(new CommandEventArgs(CommandName, CommandArgument));
                }
            }
        }

        /// <summary>
        /// Explicit interface implementation that forwards to the protected virtual method, so
        /// subclasses can override it.
        /// </summary>
        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            RaisePostBackEvent(eventArgument);
        }

        /// <summary>
        /// After the local Command handlers run, the event is passed up to parent controls through
        /// RaiseBubbleEvent.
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
        /// Never returns null: an unset value reads as the literal "Text".
        /// </summary>
        public string Text
        {
            set { this.ViewState["Text"] = value; }
            get
            {
                String s = (String)this.ViewState["Text"];
                if (s != null) return s;
                else return "Text";
            }
        }

        public string ButtonText
        {
            set
            {
                // Any value other than the empty string, including null, makes the button visible,
                // which in turn switches AutoPostBack off. The live button's text is updated only
                // if the child controls already exist.
                this.ViewState["ButtonText"] = value;
                if (value != "") VisibleButton = true;
                if (fButton != null)
                    fButton.Text = value;
            }
            get
            {
                String s = (String)this.ViewState["ButtonText"];

                if (s != null)
                    return s;
                else
                {
                    // An unset text reads as the placeholder "ButtonText" when the button is
                    // visible, and as empty otherwise.
                    if (VisibleButton)
                        return "ButtonText";
                    else
                        return string.Empty;
                }
            }
        }

        public string Caption
        {
            set
            {
                // The label text is rebuilt from the getter, so assigning null stores null but
                // shows the default "Caption: ".
                this.ViewState["Caption"] = value;
                if (fLabel != null)
                {
                    if (AddTableRow)
                    {
                        fLabel.Text = Caption + "&nbsp;&nbsp";
                    }
                    else
                    {
                        if (CaptionOnTop)
                            fLabel.Text = Caption + "<br>";
                        else
                            fLabel.Text = Caption + "&nbsp;&nbsp";
                    }
                }
            }
            get
            {
                String s = (String)this.ViewState["Caption"];
                if (s != null) return s;
                else
                {
                    // LoadDataFromPxWebQuery and xqu_StateChange test for this default and replace
                    // it with the column caption. An explicit caption equal to this text is
                    // replaced as well.
                    return "Caption: ";
                }
            }
        }

        public Boolean VisibleButton
        {
            set
            {
                this.ViewState["VisibleButton"] = value;

                // Turning the button off leaves AutoPostBack unchanged.
                if (value)
                    this.AutoPostBack = false;
            }
            get
            {
                object o = this.ViewState["VisibleButton"];
                return (o != null && (bool)o);
            }
        }

        public Boolean VisibleLabel
        {
            set { this.ViewState["VisibleLabel"] = value; }
            get
            {
                object o = this.ViewState["VisibleLabel"];
                return (o != null && (bool)o);
            }
        }

        public int CaptionWidth
        {
            set { this.ViewState["CaptionWidth"] = value; }
            get
            {
                object o = this.ViewState["CaptionWidth"];
                if (o != null) return (int)o;
                else return 0;
            }
        }

        public Boolean AddTableRow
        {
            set
            {
                this.ViewState["AddTableRow"] = value;
                // The self-assignment re-runs the Caption setter, so the label text switches to
                // the formatting of the new layout.
                Caption = Caption;
            }
            get
            {
                object o = this.ViewState["AddTableRow"];
                return (o != null && (bool)o);
            }
        }

        /// <summary>
        /// Writes the selection back into the bound field just before the query posts, and only for
        /// a visible, enabled control. No selection (SelectedValue empty) stores DBNull. For a
        /// radio-list parameter field, the selected value is translated by GetKeyFromParamRadioList
        /// before it is stored.
        /// </summary>
        private void PxWebQuery_BeforePost(object sender, EventArgs e)
        {
            if (this.Visible && this.Enabled)
            {
                if (PxDataSourceIdName != string.Empty)
                {
                    PxWebQuery xqusrc = GetPxWebQueryFromName(PxDataSourceIdName);

                    if (this.SelectedValue == "")
                        xqusrc.Fields[FieldName] = System.DBNull.Value;
                    else
                    {
                        if (xqusrc.IsFieldParamRadioList(FieldName))
                        {
                            string szKey = xqusrc.GetKeyFromParamRadioList(FieldName, this.SelectedValue);
                            xqusrc.Fields[FieldName] = szKey;
                        }
                        else
                            xqusrc.Fields[FieldName] = this.SelectedValue;

                    }
                }
            }
        }

        public PxWebQuery PxDataSource
        {
            // The first assignment stores value.ID and subscribes to the query's events. Later
            // assignments resolve the query by the stored name, which ViewState may already hold,
            // and subscribe again, ignoring value. Each assignment adds one more set of handlers,
            // so assigning twice in one request makes each handler run twice.
            set
            {
                if (PxDataSourceIdName == string.Empty)
                {
                    PxDataSourceIdName = value.ID;
                    value.BeforePost += new BeforePostEventHandler(PxWebQuery_BeforePost);
                    value.StateChange += new StateChangeEventHandler(xqu_StateChange);
                    value.AfterScroll += new AfterScrollEventHandler(xqu_AfterScroll);
                }
                else
                    if (PxDataSourceIdName != string.Empty)
                    {
                        PxWebQuery xqusrc = GetPxWebQueryFromName(PxDataSourceIdName);
                        xqusrc.BeforePost += new BeforePostEventHandler(PxWebQuery_BeforePost);
                        xqusrc.StateChange += new StateChangeEventHandler(xqu_StateChange);
                        xqusrc.AfterScroll += new AfterScrollEventHandler(xqu_AfterScroll);
                    }
            }
        }

        public string PxDataSourceIdName
        {
            set { this.ViewState["PxDataSourceIdName"] = value; }
            get
            {
                String s = (String)this.ViewState["PxDataSourceIdName"];
                if (s == null)
                {
                    return string.Empty;
                }
                return s;
            }
        }

        public string FieldName
        {
            set { this.ViewState["FieldName"] = value; }
            get
            {
                String s = (String)this.ViewState["FieldName"];
                if (s == null)
                {
                    return string.Empty;
                }
                return s;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            PxUtil.RegisterButtonClick(this, VisibleButton);

            NameValueCollection additionalState = null;
            if (this.Page.IsPostBack)
            {
                additionalState = Context.Request.Form; // Collection with POST values
            }

            if (additionalState != null)
            {
                if (this.UniqueID != null)
                {
                    //gestione null state
                    if (ThreeState && !ReadOnly)
                    {
                        // An image button posts its name with .x and .y suffixes, so the posted
                        // keys are matched by substring against the ID that Render gave the
                        // button. The first match clears the selection.
                        for (int i = 0; i < additionalState.AllKeys.Length; i++)
                        {
                            if (additionalState.AllKeys[i] != null)
                            {
                                if (additionalState.AllKeys[i].IndexOf("btnNullState" + this.UniqueID + "_EEE01") != -1)
                                {
                                    btnNullState_OnClick(null);
                                    break;
                                }
                            }
                        }
                    }
                    //fine gestione null state
                }
            }

            // Runs after the null-state check. On a postback while the query is inserting or
            // editing, loading is skipped, so a cleared or user-chosen selection stays.
            LoadDataFromPxWebQuery();
        }

        private void btnNullState_OnClick(EventArgs e)
        {
            this.SelectedIndex = -1;
        }

        private void LoadDataFromPxWebQuery()
        {
            if (PxDataSourceIdName != string.Empty)
            {

                PxWebQuery xqusrc = GetPxWebQueryFromName(PxDataSourceIdName);

                // Reloads from the query on the first request, or whenever the query is not
                // inserting or editing, so choices posted during an edit are not overwritten.
                if (!this.Page.IsPostBack ||
                     !(xqusrc.StateQuery == PxWebQuery.eStateQuery.sqInsert || xqusrc.StateQuery == PxWebQuery.eStateQuery.sqEdit))
                {

                    // The primary-key field is shown narrow and grey and stays read-only even in
                    // insert or edit states. Outside those states, every bound field is read-only.
                    if (FieldName.ToLower() == xqusrc.PK_Name.ToLower())
                    {
                        this.Width = 55;
                        this.ForeColor = System.Drawing.Color.DarkGray;
                    }

                    //CONTROLLO ReadOnly
                    if (xqusrc.StateQuery == PxWebQuery.eStateQuery.sqInsert || xqusrc.StateQuery == PxWebQuery.eStateQuery.sqEdit)
                    {
                        if (FieldName.ToLower() == xqusrc.PK_Name.ToLower())
                        {
                            this.ReadOnly = true;
                        }
                        else
                        {
                            this.ReadOnly = false;
                        }
                    }
                    else
                    {
                        this.ReadOnly = true;
                    }
                    //FINE CONTROLLO ReadOnly

                    if (Caption == "Caption: ")
                        Caption = xqusrc.Columns[FieldName].Caption;

                    // Parameter fields rebuild their items from a flat array of value/text pairs,
                    // which must have an even length. Example: {"1","Yes","0","No"} gives (4+1)/2
                    // = 2 items, text "Yes" with value "1" and text "No" with value "0". A length
                    // of 5 would make the third pass read index 5 and throw.
                    if (xqusrc.IsFieldParamRadioList(FieldName))
                    {
                        String[] szRadio = xqusrc.GetListFromParamRadioList(FieldName, string.Empty);

                        this.Items.Clear();
                        String szValue = string.Empty;
                        String szKey = string.Empty;

                        for (int i = 0; i < (szRadio.Length + 1) / 2; i++)
                        {
                            szValue = szRadio[i * 2];
                            szKey = szRadio[i * 2 + 1];
                            this.Items.Add(new ListItem(szKey, szValue));
                        }

                        // The stored field value is mapped to its display text and matched by
                        // text. A value with no matching item gives IndexOf(null) = -1, which
                        // clears the selection.
                        if (xqusrc.Count > 0)
                        {
                            String szRadiobuttonTxtSelect = xqusrc.GetValueFromParamRadioList(FieldName, xqusrc.Fields[FieldName].ToString());
                            this.SelectedIndex = this.Items.IndexOf(this.Items.FindByText(szRadiobuttonTxtSelect));
                        }


                    }
                    else if (xqusrc.Count > 0)
                    {
                        // Non-parameter fields keep the existing items and match the raw field
                        // value against the item values.
                        string szRadiobuttonTxtSelect = xqusrc.Fields[FieldName].ToString();
                        this.SelectedIndex = this.Items.IndexOf(this.Items.FindByValue(szRadiobuttonTxtSelect));
                    }

                }

            }
        }

        private void xqu_AfterScroll(object sender, EventArgs e)
        {
            // Ignores scrolls of an inactive query; otherwise the same reload rules as in OnLoad
            // apply.
            if (((PxWebQuery)sender).Active)
                LoadDataFromPxWebQuery();
        }

        private void xqu_StateChange(object sender, EventArgs e)
        {
            if (PxDataSourceIdName != string.Empty)
            {
                PxWebQuery xqusrc = GetPxWebQueryFromName(PxDataSourceIdName);

                // In insert or edit, the primary key stays read-only and the other fields become
                // editable. Any other state makes the control read-only.
                if ((xqusrc.StateQuery == PxWebQuery.eStateQuery.sqInsert || xqusrc.StateQuery == PxWebQuery.eStateQuery.sqEdit))
                {
                    if (FieldName.ToLower() == xqusrc.PK_Name.ToLower())
                    {
                        this.ReadOnly = true;
                    }
                    else
                    {
                        this.ReadOnly = false;

                        // && binds tighter than ||, so this condition means Insert, or Edit
                        // entered from a different previous state. In that case the selection is
                        // refreshed from the current field value.
                        if (xqusrc.StateQuery == PxWebQuery.eStateQuery.sqInsert ||
                            xqusrc.StateQuery == PxWebQuery.eStateQuery.sqEdit && xqusrc.StateQuery != xqusrc.StateQueryPrevious)
                        {
                            if (Caption == "Caption: ")
                                Caption = xqusrc.Columns[FieldName].Caption;


                            if (xqusrc.IsFieldParamRadioList(FieldName))
                            {
                                string szRadiobuttonTxtSelect = xqusrc.GetValueFromParamRadioList(FieldName, xqusrc.Fields[FieldName].ToString());
                                this.SelectedIndex = this.Items.IndexOf(this.Items.FindByText(szRadiobuttonTxtSelect));
                            }
                            else
                            {
                                string szRadiobuttonTxtSelect = xqusrc.Fields[FieldName].ToString();
                                this.SelectedIndex = this.Items.IndexOf(this.Items.FindByValue(szRadiobuttonTxtSelect));
                            }

                        }
                    }
                }
                else
                {
                    this.ReadOnly = true;
                }
            }
        }

        public PxWebQuery GetPxWebQueryFromName(string PxDataSourceIdName)
        {
            // Looks first through the form's naming container, then inside top-level
            // ContentPlaceHolders, then in ContentPlaceHolders two levels below a top-level
            // UpdatePanel. Returns null when nothing matches, so the bound ID has to exist on the
            // page. A control with that ID that is not a PxWebQuery makes the cast throw.
            PxWebQuery xqusrc = (PxWebQuery)this.Page.Form.FindControl(PxDataSourceIdName);

            if (xqusrc == null)
            {
                for (int n = 0; n < this.Page.Form.Controls.Count; n++)
                {
                    if (this.Page.Form.Controls[n] is ContentPlaceHolder)
                    {
                        ContentPlaceHolder cntH = (ContentPlaceHolder)this.Page.Form.Controls[n];
                        xqusrc = (PxWebQuery)cntH.FindControl(PxDataSourceIdName);

                        if (xqusrc != null)
                        {
                            return xqusrc;
                        }
                    }
                    if (this.Page.Form.Controls[n] is UpdatePanel)
                    {
                        UpdatePanel up = (UpdatePanel)this.Page.Form.Controls[n];
                        for (int k = 0; k < up.Controls.Count; k++)
                        {
                            Control c = up.Controls[k];
                            for (int i = 0; i < c.Controls.Count; i++)
                            {
                                if (c.Controls[i] is ContentPlaceHolder)
                                {
                                    ContentPlaceHolder cntH = (ContentPlaceHolder)c.Controls[i];
                                    xqusrc = (PxWebQuery)cntH.FindControl(PxDataSourceIdName);

                                    if (xqusrc != null)
                                    {
                                        return xqusrc;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return xqusrc;

        }
    }
}
