/*
 * Renders a cascading set of drop-down lists that stand in for one field of a PxWebQuery record.
 * InitializationComponent reads the field's settings from the query as semicolon-separated lists
 * of key fields, detail-key fields and value fields, plus the name of a detail query that supplies
 * the captions and lookup rows. CreateChildControls builds drop-downs in insert or edit state and
 * read-only labels otherwise. It takes the current values from the posted form on an editing
 * postback, or else from the record through LoadDataFromPxWebQuery. Render fills each list,
 * filtering level i by the value shown at level i-1, and BeforePost copies the matching detail
 * row's keys into the record. All of these share fValuesComboBox, which is saved to Session at
 * unload so the next request can tell which level changed.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Drawing;

namespace TallaVel
{
    public class PxFlyComboBox : CompositeControl
    {
        /// <summary>
        /// Prefix of each per-level child ID. CreateChildControls, Render (through FindControl) and
        /// GetValueFromContext all locate a level's child by this prefix plus the value field name,
        /// so every lookup depends on it staying the same.
        /// </summary>
        private const string sPref = "cmbComboBox_";

        /// <summary>
        /// Message cell label created only in insert or edit state. It stays null otherwise, which
        /// Render and the RCaption setter check before using it.
        /// </summary>
        private Label fRLabel;
        /// <summary>
        /// Filled by value_BeforeValidPost when validation fails; when non-empty, Render shows it
        /// in red in place of RCaption.
        /// </summary>
        public string ValidError = string.Empty;
        public event System.EventHandler Click;
        /// <summary>
        /// With AddTableRow set, TableBegin and TableEnd decide whether this control writes the
        /// opening and closing table tags, so several controls can be laid out inside one table.
        /// </summary>
        public bool TableBegin = true;
        public bool TableEnd = true;
        /// <summary>
        /// InitializationComponent fills these three lists side by side: position i in each list
        /// describes the same cascade level, and the code indexes them together with one counter.
        /// </summary>
        private ArrayList aKeyFields = new ArrayList();
        private ArrayList aKeyDetailFields = new ArrayList();
        private ArrayList aValueFields = new ArrayList();

        /// <summary>
        /// Displayed text of each level, indexed like aValueFields. It is allocated in
        /// CreateChildControls only when key fields exist and is stored in Session by OnUnload.
        /// </summary>
        private string[] fValuesComboBox;
        /// <summary>
        /// Set as an out value of GetParamFlyComboBox, so it is empty until InitializationComponent
        /// has run.
        /// </summary>
        private string fWebQueryName_Detail = string.Empty;
        /// <summary>
        /// Whether the level values are read from the posted form. CreateChildControls narrows it
        /// to editing postbacks, and xqu_StateChange clears it so that a rebuild reads from the
        /// record instead.
        /// </summary>
        internal bool bFromForm = true;

        public PxFlyComboBox()
        {
            this.Width = 300;
            // The AddTableRow getter returns false when ViewState holds nothing, so table markup
            // is switched on here by default.
            AddTableRow = true;
        }

        // fire onclick
        #region onclick
        protected virtual void OnClick(EventArgs e)
        {
            if (Click != null)
                Click(this, e);
        }

        /// <summary>
        /// A bubbled CommandEventArgs named "Click" raises this control's Click event and stops
        /// bubbling by returning true. Any other event returns false and keeps bubbling.
        /// </summary>
        protected override bool OnBubbleEvent(object source, EventArgs args)
        {
            CommandEventArgs cea = args as CommandEventArgs;
            if (cea != null)
            {
                if (cea.CommandName == "Click")
                {
                    OnClick(args);
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region properties
        /// <summary>
        /// Stored in upper case and empty when unset. It names the record field whose fly-combo
        /// settings the query is asked for.
        /// </summary>
        public string FieldName
        {
            get
            {
                string _AFieldName = (string)ViewState["FieldName"];
                if (_AFieldName == null)
                    return string.Empty;
                else
                    return _AFieldName;
            }
            set
            {
                ViewState["FieldName"] = value.ToUpper();
            }
        }

        /// <summary>
        /// Adds nothing beyond the base behaviour unless a data source name is set and the query
        /// yields at least one key field for FieldName.
        /// </summary>
        protected override void CreateChildControls()
        {
            if (PxDataSourceIdName != string.Empty)
            {
                PxWebQuery xqu = GetPxWebQueryFromName(PxDataSourceIdName);
                // InitializationComponent appends to the three lists, which is why xqu_StateChange
                // clears them before a rebuild.
                InitializationComponent(xqu);
                // The detail query name is known only after InitializationComponent has filled
                // fWebQueryName_Detail, so this lookup must come after it.
                PxWebQuery xquDetail = GetPxWebQueryFromName(fWebQueryName_Detail);

                if (aKeyFields.Count != 0)
                {
                    fValuesComboBox = new string[aValueFields.Count];

                    // Form values are used only when still allowed, on a postback, and while the
                    // master query is inserting or editing. For example, a first request or a
                    // browse-state postback always loads the values from the record.
                    bFromForm = bFromForm && Page.IsPostBack && ((xqu.StateQuery == PxWebQuery.eStateQuery.sqInsert) ||
                        (xqu.StateQuery == PxWebQuery.eStateQuery.sqEdit));
                    if (bFromForm)
                    {
                        // GetValueFromContext returns an empty string for a level whose field is
                        // not among the posted values.
                        for (int i = 0; i < aValueFields.Count; i++)
                            fValuesComboBox[i] = GetValueFromContext(sPref + aValueFields[i].ToString());
                    }
                    else
                        LoadDataFromPxWebQuery();

                    if (AddTableRow && TableBegin)
                    {
                        Literal lit_01 = new Literal();
                        lit_01.Text = "<table style=\"table-layout: fixed; border-collapse: collapse;\">";
                        this.Controls.Add(lit_01);
                    }

                    // Insert or edit state writes a row of captions, then a row of drop-downs,
                    // then a cell for the message label. Any other state writes one row per level
                    // holding a caption and a read-only label.
                    if ((xqu.StateQuery == PxWebQuery.eStateQuery.sqInsert) ||
                        (xqu.StateQuery == PxWebQuery.eStateQuery.sqEdit))
                    {

                        // create caption lables
                        Literal lit2;
                        Literal lit4;
                        Literal lit5;
                        Literal lit6;
                        Literal lit9;

                        Literal litTR_01 = new Literal();
                        litTR_01.Text = "<tr>";
                        this.Controls.Add(litTR_01);

                        for (int i = 0; i < aKeyFields.Count; i++)
                        {
                            lit2 = new Literal();
                            lit2.Text = "<td>";
                            this.Controls.Add(lit2);

                            Label lbl;
                            lbl = new Label();
                            lbl.ID = "lblTextCmbBox" + aValueFields[i].ToString();
                            // The caption is the detail query's column caption for this level's
                            // value field.
                            lbl.Text = xquDetail.Columns[aValueFields[i].ToString()].Caption;

                            if (!string.IsNullOrEmpty(CssClass))
                                lbl.CssClass = CssClass + "-label";

                            this.Controls.Add(lbl);
                        }

                        lit4 = new Literal();
                        lit4.Text = "<td>";
                        this.Controls.Add(lit4);

                        lit5 = new Literal();
                        lit5.Text = "<tr>";
                        this.Controls.Add(lit5);
                        for (int i = 0; i < aKeyFields.Count; i++)
                        {
                            lit6 = new Literal();
                            lit6.Text = "<td>";
                            this.Controls.Add(lit6);

                            if ((xqu.StateQuery == PxWebQuery.eStateQuery.sqInsert) ||
                                (xqu.StateQuery == PxWebQuery.eStateQuery.sqEdit))
                            {
                                bool bAutoPostBack = true;
                                // Every level except the one at position aValueFields.Count - 1
                                // posts back on change, so the next level can be refiltered on the
                                // server. With three value fields, levels 0 and 1 auto-post and
                                // level 2 does not.
                                if (i == aValueFields.Count - 1) bAutoPostBack = false;

                                DropDownList cb = new DropDownList();
                                cb.ID = sPref + aValueFields[i].ToString();
                                cb.ToolTip = "Choose value";
                                cb.AutoPostBack = bAutoPostBack;

                                if (string.IsNullOrEmpty(CssClass))
                                {
                                    cb.BackColor = Color.Beige;
                                    cb.Font.Name = "verdana";
                                    cb.Font.Size = FontUnit.XSmall;
                                    cb.Style["Border"] = "solid 1px #7f9db9";
                                }

                                if (!string.IsNullOrEmpty(CssClass))
                                    cb.CssClass = CssClass;

                                cb.Items.Clear();
                                // The prompt text is always the first item. Render appends the
                                // real items after it, and elsewhere a level whose value equals
                                // ChooseValueText counts as having no choice.
                                cb.Items.Add(ChooseValueText);

                                if (i != aValueFields.Count - 1)
                                    cb.TextChanged += new EventHandler(cmbComboBox_TextChanged);

                                this.Controls.Add(cb);
                            }
                            else
                            {
                                Label lbl;
                                lbl = new Label();
                                lbl.ID = sPref + aValueFields[i].ToString();
                                lbl.ToolTip = "Choose value";

                                if (!string.IsNullOrEmpty(CssClass))
                                    lbl.CssClass = CssClass + "-label";

                                this.Controls.Add(lbl);
                            }
                        }

                        lit9 = new Literal();
                        lit9.Text = "<td>";
                        this.Controls.Add(lit9);

                        fRLabel = new Label();
                        fRLabel.ID = "RLabel";
                        // View state is off, so the label keeps no text between requests; Render
                        // sets it on each request from ValidError or RCaption.
                        fRLabel.EnableViewState = false;

                        if (!string.IsNullOrEmpty(CssClass))
                            fRLabel.CssClass = CssClass + "-rlabel";

                        this.Controls.Add(fRLabel);
                    }
                    else
                    {
                        // Read-only mode walks the levels from last to first, so the last value
                        // field appears in the top row. For example, value fields "country;city"
                        // show the city row above the country row.
                        for (int i = aKeyFields.Count - 1; i > -1; i--)
                        {
                            Literal lit2;
                            Literal lit4;

                            lit2 = new Literal();
                            lit2.Text = "<tr><td align='right'>";
                            this.Controls.Add(lit2);

                            Label lbl;
                            lbl = new Label();
                            lbl.ID = "lblTextCmbBox" + aValueFields[i].ToString();
                            lbl.Text = xquDetail.Columns[aValueFields[i].ToString()].Caption + "&nbsp;&nbsp";

                            if (!string.IsNullOrEmpty(CssClass))
                                lbl.CssClass = CssClass + "-label";

                            this.Controls.Add(lbl);

                            lit4 = new Literal();
                            lit4.Text = "<td>";
                            this.Controls.Add(lit4);

                            Label _lbl;
                            _lbl = new Label();
                            // The label takes the same ID that the drop-down has in edit mode, so
                            // Render finds it by the same name and writes the stored value into
                            // it.
                            _lbl.ID = sPref + aValueFields[i].ToString();

                            if (!string.IsNullOrEmpty(CssClass))
                                _lbl.CssClass = CssClass;

                            this.Controls.Add(_lbl);
                        }
                    }

                    if (AddTableRow && TableEnd)
                    {
                        Literal lit8 = new Literal();
                        lit8.Text = "</table>";
                        this.Controls.Add(lit8);
                    }
                }
            }
            base.CreateChildControls();
        }

        private void cmbComboBox_TextChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Re-reads the posted values and compares them, level by level, with the values saved in
        /// Session at the previous unload. From the first level that differs, every later level is
        /// reset to the prompt text, so a child choice does not outlive a change of its parent. For
        /// example, previous [A, X, P] and posted [B, X, P] differ at index 0, so levels 1 and 2
        /// become ChooseValueText. When nothing has been saved yet, nothing is reset.
        /// </summary>
        private void GetIDChangeControl()
        {
            if (bFromForm)
            {
                string[] aPrevValuesComboBox = null;
                // The Session key is built from the control's ID and a fixed suffix.
                if ((string[])this.Page.Session[this.ID + "fValuesComboBox"] != null)
                {
                    aPrevValuesComboBox = (string[])this.Page.Session[this.ID + "fValuesComboBox"];
                }

                for (int i = 0; i < aValueFields.Count; i++)
                    fValuesComboBox[i] = GetValueFromContext(sPref + aValueFields[i].ToString());

                int iIndex = -1;
                if (aPrevValuesComboBox != null)
                {
                    for (int i = 0; i < aValueFields.Count; i++)
                    {
                        if (aPrevValuesComboBox[i] != fValuesComboBox[i])
                        {
                            iIndex = i;
                            break;
                        }
                    }
                }

                if (iIndex != -1)
                {
                    for (int i = iIndex + 1; i < aValueFields.Count; i++)
                        fValuesComboBox[i] = ChooseValueText;
                }
            }
        }

        /// <summary>
        /// The lists are filled here, after postback events have run, so they reflect the values
        /// that are final for this request.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            if (PxDataSourceIdName != string.Empty)
            {
                // Has to run before the lists are filled, because it decides which levels fall
                // back to the prompt text.
                GetIDChangeControl();
                PxWebQuery xqu = GetPxWebQueryFromName(PxDataSourceIdName);

                ArrayList ALFinish;
                for (int i = 0; i < aKeyFields.Count; i++)
                {                    
                    if ((xqu.StateQuery == PxWebQuery.eStateQuery.sqInsert) ||
                        (xqu.StateQuery == PxWebQuery.eStateQuery.sqEdit))
                    {
                        ALFinish = null;
                        string filter = string.Empty;
                        // The first level is listed without a filter.
                        if (i == 0)
                        {
                            ALFinish = xqu.GetListFromParamFlyComboBox(FieldName,
                                aValueFields[i].ToString(), filter);
                        }
                        else
                        {
                            // Level i is filtered by the value at level i-1. For example, value
                            // field "region" with "North" chosen gives the filter "region like
                            // 'North'". If the parent still shows the prompt text, ALFinish stays
                            // null and this level keeps only its prompt item.
                            filter = fValuesComboBox[i - 1];
                            if (fValuesComboBox[i - 1] != ChooseValueText)
                            {
                                filter = aValueFields[i - 1].ToString() + " like '" + EscapeFilterValue(filter) + "'";
                                ALFinish = xqu.GetListFromParamFlyComboBox(FieldName, 
                                    aValueFields[i].ToString(), filter);
                            }
                        }

                        if (ALFinish != null)
                        {
                            DropDownList cb = (DropDownList)this.FindControl(sPref + aValueFields[i].ToString());
                            if (cb != null)
                            {
                                for (int j = 0; j < ALFinish.Count; j++)
                                    cb.Items.Add(ALFinish[j].ToString());

                                // FindByValue returns null when the stored value is not in the
                                // list, and IndexOf then gives -1, which clears the selection.
                                cb.SelectedIndex = cb.Items.IndexOf(cb.Items.FindByValue(fValuesComboBox[i]));
                            }
                        }
                    }
                    else
                    {
                        // Read-only labels receive default inline styling only when no CssClass is
                        // set.
                        Label lbl = (Label)this.FindControl(sPref + aValueFields[i].ToString());

                        if (string.IsNullOrEmpty(CssClass))
                        {
                            lbl.Font.Name = "verdana";
                            lbl.Font.Size = FontUnit.XSmall;
                            lbl.Style["Border"] = "solid 0px black";
                            lbl.BackColor = Color.Beige;
                        }
                        lbl.Text = fValuesComboBox[i];
                    }
                }

                // A validation error takes priority over RCaption and is shown in red; the caption
                // is shown in black.
                if (fRLabel != null)
                {
                    if (!string.IsNullOrEmpty(ValidError))
                    {
                        fRLabel.Text = ValidError;
                        fRLabel.ForeColor = Color.Red;

                        if (!string.IsNullOrEmpty(CssClass))
                        {
                            fRLabel.CssClass = CssClass + "-rlabel";
                        }
                    }
                    else
                        if (!string.IsNullOrEmpty(RCaption))
                        {
                            fRLabel.Text = RCaption;
                            fRLabel.ForeColor = Color.Black;

                            if (!string.IsNullOrEmpty(CssClass))
                            {
                                fRLabel.CssClass = CssClass + "-rlabel";
                            }
                        }
                }
            }

            base.Render(writer); 
        }

        #region InitializationComponent
        /// <summary>
        /// Does anything only when the query declares FieldName as a fly-combo field. Each list
        /// string is lowercased, given a trailing semicolon if it has none, and then cut at every
        /// semicolon. For example, both "Country;City" and "Country;City;" yield ["country",
        /// "city"]. The last-character check indexes into the string, so each list must be
        /// non-empty.
        /// </summary>
        private void InitializationComponent(PxWebQuery xqu)
        {
            if (PxDataSourceIdName != string.Empty)
            {
                if (xqu.IsFieldParamFlyComboBox(FieldName))
                {
                    string KeyFields = string.Empty;
                    string KeyDetailFields = string.Empty;
                    string ValueFields = string.Empty;
                    xqu.GetParamFlyComboBox(FieldName,
                      out KeyFields, out KeyDetailFields, out ValueFields, out fWebQueryName_Detail);

                    string xKeyFields = KeyFields.ToLower();
                    if (xKeyFields[xKeyFields.Length - 1].ToString() != ";")
                        xKeyFields += ";";
                    while (xKeyFields.IndexOf(";") != -1)
                    {
                        int iIndex = xKeyFields.IndexOf(";");
                        aKeyFields.Add(xKeyFields.Substring(0, iIndex));
                        xKeyFields = xKeyFields.Substring(iIndex + 1, xKeyFields.Length - iIndex - 1);
                    }

                    xKeyFields = KeyDetailFields.ToLower();
                    if (xKeyFields[xKeyFields.Length - 1].ToString() != ";")
                        xKeyFields += ";";
                    while (xKeyFields.IndexOf(";") != -1)
                    {
                        int iIndex = xKeyFields.IndexOf(";");
                        aKeyDetailFields.Add(xKeyFields.Substring(0, iIndex));
                        xKeyFields = xKeyFields.Substring(iIndex + 1, xKeyFields.Length - iIndex - 1);
                    }

                    xKeyFields = ValueFields.ToLower();
                    if (xKeyFields[xKeyFields.Length - 1].ToString() != ";")
                        xKeyFields += ";";
                    while (xKeyFields.IndexOf(";") != -1)
                    {
                        int iIndex = xKeyFields.IndexOf(";");
                        aValueFields.Add(xKeyFields.Substring(0, iIndex));
                        xKeyFields = xKeyFields.Substring(iIndex + 1, xKeyFields.Length - iIndex - 1);
                    }
                }
            }
        }
        #endregion        

        /// <summary>
        /// Kept in ViewState and empty when unset; most members of this control do nothing while it
        /// is empty.
        /// </summary>
        public string PxDataSourceIdName
        {
            get
            {
                string _DataSorceName = (string)ViewState["PxDataSourceIdName"];
                if (_DataSorceName == null)
                    return string.Empty;
                else
                    return _DataSorceName;
            }
            set
            {
                ViewState["PxDataSourceIdName"] = value;
            }
        }

        /// <summary>
        /// The first assignment stores the query's ID and subscribes to its BeforeValidPost,
        /// BeforePost and StateChange events. When an ID is already stored, the handlers are
        /// attached to the query found by that ID rather than to the value passed in.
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
                    if (PxDataSourceIdName != string.Empty) 
                    {
                        PxWebQuery xqu = GetPxWebQueryFromName(PxDataSourceIdName);
                        xqu.BeforeValidPost += new BeforeValidPostEventHandler(value_BeforeValidPost);
                        xqu.BeforePost += new BeforePostEventHandler(PxWebQuery_BeforePost);
                        xqu.StateChange += new StateChangeEventHandler(xqu_StateChange);
                    }
            }
        }

        /// <summary>
        /// bChooseValue turns false when any level still shows the prompt text. Only then is each
        /// key field checked by IsValidField against an empty value, stopping at the first error.
        /// An error blocks the post through IsValidRowToPost and is kept in ValidError so that
        /// Render can show it.
        /// </summary>
        private void value_BeforeValidPost(object sender, EventArgs e)
        {
            if (PxDataSourceIdName != string.Empty)
            {
                PxWebQuery xqu = GetPxWebQueryFromName(PxDataSourceIdName);
                string err = string.Empty;
                bool bChooseValue = true;
                for (int i = 0; i < aValueFields.Count; i++)
                {
                    if (fValuesComboBox[i] == ChooseValueText)
                        bChooseValue = false;
                }

                if (!bChooseValue)
                {
                    for (int i = 0; i < aValueFields.Count; i++)
                    {
                        err = xqu.IsValidField(aKeyFields[i].ToString(), string.Empty, null);
                        if (!string.IsNullOrEmpty(err)) break;
                    }
                }

                if (!string.IsNullOrEmpty(err))
                {
                    xqu.IsValidRowToPost = false;
                    ValidError = err;
                }
            }
        }

        /// <summary>
        /// Runs only while the control is visible. It builds one filter that ANDs a LIKE test per
        /// level, for example "country like 'France' and city like 'Paris'".
        /// </summary>
        private void PxWebQuery_BeforePost(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                if (PxDataSourceIdName != string.Empty)
                {
                    PxWebQuery xqu = GetPxWebQueryFromName(PxDataSourceIdName);
                    PxWebQuery xquDetail = GetPxWebQueryFromName(fWebQueryName_Detail);

                    string filter = string.Empty;
                    bool bChooseValue = true;
                    for (int i = 0; i < aValueFields.Count; i++)
                    {
                        if (fValuesComboBox[i] == ChooseValueText)
                            bChooseValue = false;

                        if (i != aValueFields.Count - 1)
                            filter += aValueFields[i].ToString() +
                                " like '" + EscapeFilterValue(fValuesComboBox[i]) + "' and ";
                        else
                            filter += aValueFields[i].ToString() +
                                " like '" + EscapeFilterValue(fValuesComboBox[i]) + "'";
                    }

                    // When every level holds a real choice, the first matching detail row supplies
                    // its key-detail columns, in order, to the record's key fields; if no row
                    // matches, the fields are left unchanged. When any level is still the prompt
                    // text, all key fields are set to DBNull.
                    if (bChooseValue)
                    {
                        // DataTable.Select may return several rows; only the first is used.
                        DataRow[] drc = xquDetail.DataSource().Select(filter);
                        if (drc.Length > 0)
                        {
                            DataRow dr = drc[0];

                            for (int i = 0; i < aValueFields.Count; i++)
                                xqu.Fields[aKeyFields[i].ToString()] = dr[aKeyDetailFields[i].ToString()].ToString();
                        }
                    }
                    else
                    {
                        for (int i = 0; i < aValueFields.Count; i++)
                            xqu.Fields[aKeyFields[i].ToString()] = DBNull.Value;
                    }
                }
            }
        }

        // the children are of the other kind in edit and in browse: build them again from the record
        private void xqu_StateChange(object sender, EventArgs e)
        {
            // The lists are cleared because InitializationComponent appends to them. bFromForm is
            // turned off so the rebuilt children show the record's values rather than the values
            // posted for the old children.
            aKeyFields.Clear();
            aKeyDetailFields.Clear();
            aValueFields.Clear();
            bFromForm = false;
            ChildControlsCreated = false;
            EnsureChildControls();
        }

        /// <summary>
        /// Builds a filter on the detail query from the current record's key fields. Columns whose
        /// DataType is string are compared with Like and escaped; other types use "=" with the raw
        /// value. For example, a string key "FR" and an int key 7 give "country Like 'FR' and
        /// id=7".
        /// </summary>
        private void LoadDataFromPxWebQuery()
        {
            if (!bFromForm)
            {
                if (PxDataSourceIdName != string.Empty)
                {
                    PxWebQuery xqu = GetPxWebQueryFromName(PxDataSourceIdName);
                    PxWebQuery xquDetail = GetPxWebQueryFromName(fWebQueryName_Detail);
                    if (xqu.Count == 0)
                        return; // no current record: no value to show

                    string filter = string.Empty;
                    // Despite its name, this becomes false when any key field is DBNull, and the
                    // lookup is then skipped, leaving fValuesComboBox unchanged.
                    bool ExistsNull = true;
                    for (int i = 0; i < aValueFields.Count; i++)
                    {
                        if (xqu.Fields[aKeyFields[i].ToString()] == DBNull.Value)
                            ExistsNull = false;

                        if (xqu.DataSource().Columns[aKeyFields[i].ToString()].DataType == typeof(string))
                        {
                            if (i != aValueFields.Count - 1)
                                filter += aKeyDetailFields[i].ToString() +
                                    " Like '" + EscapeFilterValue(xqu.Fields[aKeyFields[i].ToString()]) +
                                    "' and ";
                            else
                                filter += aKeyDetailFields[i].ToString() +
                                    " Like '" + EscapeFilterValue(xqu.Fields[aKeyFields[i].ToString()]) +
                                    "'";
                        }
                        else
                        {
                            if (i != aValueFields.Count - 1)
                                filter += aKeyDetailFields[i].ToString() +
                                    "=" + xqu.Fields[aKeyFields[i].ToString()] +
                                    " and ";
                            else
                                filter += aKeyDetailFields[i].ToString() +
                                    "=" + xqu.Fields[aKeyFields[i].ToString()];
                        }
                    }

                    if (ExistsNull)
                    {
                        // The value columns of the first matching detail row become the displayed
                        // level values; if nothing matches, the array is left unchanged.
                        DataRow[] drc = xquDetail.DataSource().Select(filter);
                        if (drc.Length > 0)
                        {
                            DataRow dr = drc[0];
                            for (int i = 0; i < aValueFields.Count; i++)
                                fValuesComboBox[i] = dr[aValueFields[i].ToString()].ToString();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Prepares a value for a DataTable.Select LIKE pattern. For example, "O'Neil" becomes
        /// "O''Neil" and "50% off" becomes "50[%] off".
        /// </summary>
        private static string EscapeFilterValue(object value)
        {
            return System.Text.RegularExpressions.Regex.Replace(Convert.ToString(value).Replace("'", "''"), @"[\[\]*%]", "[$0]"); // a quote doubled, LIKE's wildcards and brackets in brackets
        }

        /// <summary>
        /// Kept in ViewState. The setter also writes it, followed by spacing, into the message
        /// label when that label exists; Render later sets the label's text again to the error or
        /// the plain caption.
        /// </summary>
        public string RCaption
        {
            get
            {
                string _RCaption = (string)ViewState["RCaption"];
                if (_RCaption != null)
                    return _RCaption;
                else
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
                    else
                    {
                        fRLabel.Text = RCaption + "&nbsp;&nbsp";
                    }
                }
            }
        }

        /// <summary>
        /// Kept in ViewState and empty when unset. When it is empty, the children get inline
        /// default styles; when it is set, the labels use it with the "-label" or "-rlabel" suffix.
        /// </summary>
        public override string CssClass
        {
            get
            {
                string _CssClass = (string)ViewState["CssClass"];
                if (_CssClass == null)
                    return string.Empty;
                else
                    return _CssClass;
            }
            set
            {
                ViewState["CssClass"] = value;
            }
        }

        #region GetPxWebQueryFromName
        /// <summary>
        /// Looks for the query on the form first. Failing that, it searches the form's direct
        /// ContentPlaceHolder children, then placeholders found one level inside each UpdatePanel
        /// child of the form. It returns null if none of these contain the name.
        /// </summary>
        public PxWebQuery GetPxWebQueryFromName(string PxDataSourceIdName)
        {
            PxWebQuery xqu = (PxWebQuery)this.Page.Form.FindControl(PxDataSourceIdName);
            if (xqu == null)
            {
                for (int i = 0; i < this.Page.Form.Controls.Count; i++)
                {
                    if (this.Page.Form.Controls[i] is ContentPlaceHolder)
                    {
                        ContentPlaceHolder cp = (ContentPlaceHolder)this.Page.Form.Controls[i];
                        xqu = (PxWebQuery)cp.FindControl(PxDataSourceIdName);

                        if (xqu != null)
                        {
                            return xqu;
                        }
                    }

                    if (this.Page.Form.Controls[i] is UpdatePanel)
                    {
                        UpdatePanel up = (UpdatePanel)this.Page.Form.Controls[i];
                        for (int m = 0; m < up.Controls.Count; m++)
                        {
                            Control ctrl = up.Controls[m];
                            for (int j = 0; j < ctrl.Controls.Count; j++)
                            {
                                if (ctrl.Controls[j] is ContentPlaceHolder)
                                {
                                    ContentPlaceHolder cp = (ContentPlaceHolder)ctrl.Controls[j];
                                    xqu = (PxWebQuery)cp.FindControl(PxDataSourceIdName);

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
        #endregion

        /// <summary>
        /// Reads posted values only on a postback. The key must equal this control's UniqueID, a
        /// "$" and the name. For example, UniqueID "form1$fly" and name "cmbComboBox_city" need the
        /// key "form1$fly$cmbComboBox_city". When no key matches, the result is an empty string.
        /// </summary>
        private string GetValueFromContext(string sName)
        {
            string str;
            NameValueCollection nvc = null;
            if (this.Page.IsPostBack)
            {
                nvc = base.Context.Request.Form;
            }
            if (nvc != null)
            {
                for (int i = 0; i < nvc.AllKeys.Length; i++)
                {
                    if (nvc.AllKeys[i].IndexOf("$" + sName) != -1)
                    {
                        if (nvc.AllKeys[i] == this.UniqueID + "$" + sName)
                        {
                            str = nvc.AllKeys[i].ToString();
                            str = nvc[str];
                            return str;
                        }
                    }
                }
            }

            return string.Empty;
        }

        #region OnUnload
        protected override void OnUnload(EventArgs e)
        {
            // The saved array lets the next request's GetIDChangeControl find the first level the
            // user changed.
            this.Page.Session[this.ID + "fValuesComboBox"] = fValuesComboBox;
            base.OnUnload(e);
        }
        #endregion

        /// <summary>
        /// Returns false when unset, but the constructor sets it to true.
        /// </summary>
        public bool AddTableRow
        {
            get
            {
                object obj = ViewState["AddTableRow"];
                return (obj != null) && (bool)obj;
            }
            set
            {
                ViewState["AddTableRow"] = value;
            }
        }

        /// <summary>
        /// Falls back to the culture text "sChooseValue". The same text serves as the first list
        /// item and as the marker for "nothing chosen", so a real value equal to it would count as
        /// unselected.
        /// </summary>
        public string ChooseValueText
        {
            get
            {
                string _ChooseValueText = (string)ViewState["ChooseValueText"];
                if (_ChooseValueText != null)
                    return _ChooseValueText;
                else
                    return PxCulture.GetText("sChooseValue");
            }
            set
            {
                ViewState["ChooseValueText"] = value;
            }
        }

        /// <summary>
        /// Compares the name, ignoring case, with the value fields, then the detail-key fields,
        /// then the key fields. It returns fValuesComboBox at the same index, so even a key field
        /// name yields the displayed value of its level rather than the key itself. With no match,
        /// the result is an empty string.
        /// </summary>
        public string GetValue(string aFieldName)
        {
            int i = -1;
            for (int j = 0; j < aValueFields.Count; j++)
            {
                if (aValueFields[j].ToString().ToLower() == aFieldName.ToLower())
                {
                    i = j;
                    return fValuesComboBox[i];
                }
            }

            for (int j = 0; j < aKeyDetailFields.Count; j++)
            {
                if (aKeyDetailFields[j].ToString().ToLower() == aFieldName.ToLower())
                {
                    i = j;
                    return fValuesComboBox[i];
                }
            }

            for (int j = 0; j < aKeyFields.Count; j++)
            {
                if (aKeyFields[j].ToString().ToLower() == aFieldName.ToLower())
                {
                    i = j;
                    return fValuesComboBox[i];
                }
            }

            return string.Empty;
        }
        #endregion
    }
}
