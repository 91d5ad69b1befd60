/*
 * Extends the ASP.NET DataGrid into a paged, sortable grid bound to a PxWebQuery found by its ID,
 * and builds template columns from the query's DataTable and the VisibleFields list. Assigning
 * PxDataSource or calling OnUpdateView reloads the query's table, works out the page and selected
 * row from the query's relative item index, and rebinds. Row commands pass through OnBubbleEvent
 * and the DataGrid command events into handlers that edit, insert, delete, validate and post, or
 * cancel on the query, either inline or by redirecting to an edit form. The query's StateChange,
 * AfterScroll and AfterDelete events lead back into OnUpdateView. Sort state is kept in ViewState
 * and header settings in Session.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Web.UI.HtmlControls;

namespace TallaVel
{
    /// <summary>
    /// Summary description for PxSuperGrid.
    /// </summary>
    [ToolboxData("<{0}:PxSuperGrid runat=server></{0}:PxSuperGrid>")]
    public class PxSuperGrid : DataGrid
    {
        /// <summary>
        /// Counts OnUpdateView runs in this control instance. Only the zero case builds the columns
        /// and subscribes to the query's AfterScroll, StateChange and AfterDelete events, so each
        /// subscription is made once per instance. The field is not in ViewState, so it starts at
        /// zero on every request.
        /// </summary>
        private int iOnUpdateViewCount = 0;
        /// <summary>
        /// Set by MyDataGrid_Update just before it posts the query, so that xqu_StateChange skips
        /// its sqPost branch, which would otherwise copy raw form values into the query a second
        /// time. It is a plain field, so it is false at the start of each request.
        /// </summary>
        private bool bDataGrid_Update = false;
        /// <summary>
        /// Set by MyDataGrid_Cancel. While it is true, the sqCancel branch of xqu_StateChange does
        /// not run.
        /// </summary>
        private bool bDataGrid_Cancel = false;
        /// <summary>
        /// Per-column header settings (text, tooltip, width, read-only, no-sort), looked up by
        /// column name in CreateTemplatedPxSuperGrid. Restored from Session in OnInit and written
        /// back in OnUnload.
        /// </summary>
        private PxSuperGridHeader aSuperGridHeader = new PxSuperGridHeader();
        /// <summary>
        /// Holds the arguments of the most recent ItemCommand, stored by PxSuperGrid_ItemCommand.
        /// </summary>
        private DataGridCommandEventArgs eUpdate = null;
        /// <summary>
        /// Validation errors from the last MyDataGrid_Update pass. Cleared at the start of each
        /// validation and read per field through GetErrorValidationGridFromFieldName.
        /// </summary>
        private ListErrorValidationGrid aListErrorValidationGrid = new ListErrorValidationGrid();

        #region Public Properties

        /// <summary>
        /// CSS class for the label that shows the current page in the pager. When it is empty,
        /// OnItemCreated paints that label bold blue instead.
        /// </summary>
        public string PagerCurrentPageCssClass = "";
        public string PagerLinksCssClass = "";
        
        /// <summary>
        /// When true, CreateTemplatedPxSuperGrid inserts a select column at position 0 and
        /// SelectedItems returns the checked rows. The unselect footer also needs
        /// AllowMultiSelectFooter.
        /// </summary>
        public bool AllowMultiSelect = false;
        //if this property is true will calculate the footer visiblity
        public bool AllowMultiSelectFooter = false;
       
        /// <summary>
        /// Back colour that OnItemCreated gives to rows matching RowSelectFilter.
        /// </summary>
        private Color m_SelectBackColor = Color.SkyBlue;
        #endregion

        /// <summary>
        /// PxSuperGrid constructor.
        /// </summary>
        public PxSuperGrid()
        {
            // Specify default paging behavior.
            this.AutoGenerateColumns = false;
            this.PagerStyle.Mode = PagerMode.NumericPages;
            this.PagerStyle.BackColor = Color.Gainsboro;
            this.PagerStyle.PageButtonCount = 10;
            this.PagerStyle.HorizontalAlign = HorizontalAlign.Left;

            // GetRelCurrentPageIndex, GetRelSelectedIndex and the insert and delete handlers all
            // divide by PageSize, so it must stay above zero.
            this.AllowPaging = true;
            this.PageSize = 7;

            // Specify grid look defaults.
            this.GridLines = GridLines.None;
            this.CellSpacing = 2;
            this.CellPadding = 2;
            this.BackColor = Color.White;
            this.BorderColor = Color.Black;
            this.BorderStyle = BorderStyle.Solid;
            this.BorderWidth = 1;
            this.ForeColor = Color.Black;
            this.Font.Size = FontUnit.XSmall;
            this.Font.Name = "Verdana";

            // Specify grid item look defaults.
            this.ItemStyle.BackColor = Color.Beige;
            this.AlternatingItemStyle.BackColor = Color.PaleGoldenrod;

            // Specify grid header look defaults.
            this.HeaderStyle.Font.Bold = true;
            this.HeaderStyle.BackColor = Color.Brown;
            this.HeaderStyle.ForeColor = Color.White;
            this.HeaderStyle.HorizontalAlign = HorizontalAlign.Center;
            // Enable grid column sorting.
            this.AllowSorting = true;
            this.ViewState["SortedAscending"] = "yes";
            // Starts as an empty string so RowSelectFilter has a value before its first
            // assignment. OnItemCreated compares it with "" to decide whether to run the highlight
            // filter.
            this.ViewState["RowSelectFilter"] = "";

            // Add a drop shadow effect.
            this.Style["filter"] = "progid:DXImageTransform.Microsoft.dropshadow(OffX=2, OffY=2, Color='gray', Positive='true')";

            // Register the event handler.
            this.Init += new EventHandler(OnInit);
            // ItemCreated styles the pager, header and footer and highlights rows. Sort and page
            // events are routed back to the query through OnSortCommand and OnPageIndexChanged.
            // The edit, insert, cancel, delete and update handlers are wired only in
            // CreateTemplatedPxSuperGrid.
            ItemCreated += new DataGridItemEventHandler(OnItemCreated);
            SortCommand += new DataGridSortCommandEventHandler(OnSortCommand);
            PageIndexChanged += new DataGridPageChangedEventHandler(OnPageIndexChanged);
            this.PreRender += new EventHandler(PxSuperGrid_PreRender);
        }

        #region Public Events

        // Events

        /// <summary>
        /// This event is fired when data is available,
        /// so that the DataSource property can be assigned.
        /// </summary>
        public event EventHandler UpdateView;
        #endregion

        #region UpdateView Event methods
        /// <summary>
        /// Fires the UpdateView event.
        /// </summary>
        /// <param name="e">EventArg</param>
        protected virtual void OnUpdateView(EventArgs e)
        {
            // Binding work happens only when a query ID is set. Each call fetches the query's
            // table again, positions the grid from the query's relative item index and rebinds. It
            // then raises UpdateView for page code whether or not a query is set.
            if (PxDataSourceIdName != string.Empty)
            {
                PxWebQuery xqu = GetPxWebQueryFromName(this.PxDataSourceIdName);
                this.DataSource = xqu.DataSource();

                if (iOnUpdateViewCount == 0)
                {
                    // Columns are built on the first call only. CreateTemplatedPxSuperGrid also
                    // returns at once if Columns already has entries, as it does after the
                    // PxDataSource setter has run it.
                    CreateTemplatedPxSuperGrid();
                    iOnUpdateViewCount++;

                    xqu.AfterScroll += new AfterScrollEventHandler(xqu_AfterScroll);
                    xqu.StateChange += new StateChangeEventHandler(xqu_StateChange);
                    xqu.AfterDelete += new AfterDeleteEventHandler(xqu_AfterDelete);
                }

                // RelItemIndex is the current row's zero-based position in the query's data. With
                // PageSize 7, index 17 gives page 2 (17 / 7) and row 3 on that page (17 - 14).
                int iRelItemIndex = xqu.RelItemIndex;
                this.CurrentPageIndex = GetRelCurrentPageIndex(iRelItemIndex);
                this.SelectedIndex = GetRelSelectedIndex(iRelItemIndex);
                this.DataBind();
            }

            if (UpdateView != null)
                UpdateView(this, e);
        }

        /// <summary>
        /// Gives the row within its page for a zero-based overall index, using integer division.
        /// With PageSize 7, index 6 gives 6 and index 7 gives 0. Because integer division truncates
        /// toward zero, -1 gives -1, which a DataGrid treats as no selection.
        /// </summary>
        private int GetRelSelectedIndex(int Index)
        {
            int iPage = Index / this.PageSize;
            return Index - (iPage * this.PageSize);
        }

        /// <summary>
        /// Gives the page that holds the overall index, by integer division. With PageSize 7, index
        /// 6 is on page 0 and index 7 on page 1; -1 maps to page 0.
        /// </summary>
        private int GetRelCurrentPageIndex(int Index)
        {
            int iPage = Index / this.PageSize;
            return iPage;
        }
        #endregion

        /// <summary>
        /// Returns a collection of items selected by the user.
        /// </summary>
        public ArrayList SelectedItems
        {
            get
            {
                // Returns null, not an empty list, when multi-select is off. Each item's first
                // cell must hold the CheckBox from the column that AddSelectColumn puts at
                // position 0; the cast throws if another control comes first.
                if (!this.AllowMultiSelect ) return null;
                // Create a collection to hold the items.
                ArrayList di = new ArrayList();
                // Extract checked items one at a time and append
                // them to the collection.
                foreach (DataGridItem item in this.Items)
                {
                    CheckBox cb = (CheckBox)item.Cells[0].Controls[0];
                    if (cb.Checked == true)
                        di.Add(item);
                }
                return di;
            }
        }

        /// <summary>
        /// Gets or sets the column to sort by.
        /// </summary>
        /// <value>The sort expression.</value>
        public string SortExpression
        {
            get
            {
                // Holds the combined expression built by PrepareSortExpression, such as "name
                // desc,city asc", which OnSortCommand applies to the query's default view. It is
                // null until something has been sorted.
                return (string)ViewState["CurrentSortExpression"];
            }
            set
            {
                ViewState["CurrentSortExpression"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the header.
        /// </summary>
        /// <value>The header.</value>
        public PxSuperGridHeader Header
        {
            get
            {
                return aSuperGridHeader;
            }
            set
            {
                aSuperGridHeader = value;
            }
        }

        /// <summary>
        /// A DataTable.Select filter expression. Rows of the bound table that match it are painted
        /// with SelectBackColor as items are created; an empty value means no highlighting.
        /// </summary>
        public string RowSelectFilter
        {
            get
            {
                return (string)ViewState["RowSelectFilter"];
            }
            set
            {
                ViewState["RowSelectFilter"] = value;
            }
        }

        public Color SelectBackColor
        {
            get
            {
                return m_SelectBackColor;
            }
            set
            {
                m_SelectBackColor = value;
            }
        }

        /// <summary>
        /// When true, the footer Insert link is hidden, and xqu_StateChange drops a row entering
        /// edit state back to display mode. Defaults to false when absent from ViewState.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                if (ViewState["ReadOnly"] == null)
                {
                    return false;
                }
                else
                    return (bool)ViewState["ReadOnly"];
            }
            set
            {
                ViewState["ReadOnly"] = value;
            }
        }

        /// <summary>
        /// Whether the pager shows the query's record count. Defaults to true when it has never
        /// been set.
        /// </summary>
        public bool VisibleRecordCount
        {
            get
            {
                if (ViewState["VisibleRC"] == null)
                {
                    return true;
                }
                else
                    return (bool)ViewState["VisibleRC"];
            }
            set
            {
                ViewState["VisibleRC"] = value;
            }
        }

        /// <summary>
        /// Kept in Session under the control ID plus ".CaptionRC" rather than in ViewState, so any
        /// control with the same ID in the same session shares it. Falls back to the localized
        /// sCaptionRecordCount text.
        /// </summary>
        public string CaptionRecordCount
        {
            get
            {
                string Value = LoadPropertyFromSession("CaptionRC");
                if (Value == null)
                {
                    return TallaVel.PxCulture.GetText("sCaptionRecordCount");
                }
                else
                    return Value;
            }
            set
            {
                this.SavePropertyToSession("CaptionRC", value);
            }
        }

        /// <summary>
        /// True after an update failed validation and the edit row is shown again with its errors.
        /// MyDataGrid_Update and MyDataGrid_Cancel clear it, and OnInit clears it on a first load.
        /// </summary>
        internal bool IsPostUpdate
        {
            get
            {
                if (ViewState["IsPostUpdate"] == null)
                {
                    return false;
                }
                else
                    return (bool)ViewState["IsPostUpdate"];
            }
            set
            {
                ViewState["IsPostUpdate"] = value;
            }
        }

        /// <summary>
        /// Write-only. The first assignment, while PxDataSourceIdName is empty, stores the query's
        /// ID in ViewState, turns off the query's refresh on init, binds its table, builds the
        /// columns and refreshes the view; this branch reads value.ID, so the first value must not
        /// be null. Later assignments only register this grid as the query's load sender again and
        /// rebind through OnUpdateView. The command handlers use this path to refresh after
        /// changing the query.
        /// </summary>
        public PxWebQuery PxDataSource 
        {
            set
            {
                if (PxDataSourceIdName == string.Empty)
                {
                    this.PxDataSourceIdName = value.ID;
                    value.DisableAutoRefreshOnInit = true;
                    this.DataSource = value.DataSource();
                    // record the sender..
                    value.RegisterLoadObjectSender(this);
                    int iRelItemIndex = value.RelItemIndex;
                    this.CurrentPageIndex = GetRelCurrentPageIndex(iRelItemIndex);
                    this.SelectedIndex = GetRelSelectedIndex(iRelItemIndex);
                    // Columns are built here, before OnUpdateView, so OnUpdateView's own
                    // first-call build returns early because Columns is no longer empty. That
                    // first OnUpdateView call still subscribes to the query's events.
                    CreateTemplatedPxSuperGrid();
                    this.OnUpdateView(EventArgs.Empty);

                }
                else
                {
                    if (value != null)
                        value.RegisterLoadObjectSender(this);
                    this.OnUpdateView(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets or sets the px data source id name.
        /// </summary>
        /// <value>The px data source id name.</value>
        public string PxDataSourceIdName
        {
            get
            {
                // The query ID survives postbacks in ViewState. An empty value means no query is
                // bound, and the query-dependent handlers check for that before looking the query
                // up.
                string Value = (string)ViewState["PxDataSourceIdName"];
                if (Value == null)
                {
                    return string.Empty;
                }
                else
                    return Value;
            }
            set
            {
                ViewState["PxDataSourceIdName"] = value;
            }
        }


        /// <summary>
        /// Gets or sets the name of the px edit form.
        /// </summary>
        /// <value>The name of the px edit form.</value>
        public string PxEditFormName
        {
            get
            {
                // URL of a separate edit page. When it is empty, Edit and Insert work inline in
                // the grid; otherwise MyDataGrid_Edit, MyDataGrid_Insert and xqu_StateChange
                // redirect there.
                string Value = (string)ViewState["PxEditFormName"];
                if (Value == null)
                {
                    return string.Empty;
                }
                else
                    return Value;

            }
            set
            {
                ViewState["PxEditFormName"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the px info form.
        /// </summary>
        /// <value>The name of the px info form.</value>
        public string PxInfoFormName
        {
            get
            {
                // URL that PxSuperGrid_InfoCommand redirects to after it finds the clicked row. An
                // empty value turns the redirect off.
                string Value = (string)ViewState["PxInfoFormName"];
                if (Value == null)
                {
                    return string.Empty;
                }
                else
                    return Value;

            }
            set
            {
                ViewState["PxInfoFormName"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the px visible buttons. 
        /// </summary>
        /// <value>The px visible buttons.</value>
        public string PxVisibleButtons
        {
            get
            {
                // Letter codes for the row buttons. An upper-case "I" enables the footer Insert
                // link. CreateTemplatedPxSuperGrid sizes the button column from the other letters,
                // and drops the button text when the string is empty or just "i" in either case.
                string Value = (string)ViewState["PxVisibleButtons"];
                if (Value == null)
                {
                    return string.Empty;
                }
                else
                    return Value;
            }
            set
            {
                ViewState["PxVisibleButtons"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the visible fields. if the the string is empty all fields are visible.
        /// </summary>
        /// <value>The visible fields.</value>
        public string VisibleFields
        {
            get
            {
                // Semicolon-separated field list in which each entry may be followed by ":width",
                // such as "Name:150; City". GetListFromVisibleFields parses it. An empty value
                // shows every column of the query's table.
                string Value = (string)ViewState["VisibleFields"];
                if (Value == null)
                {
                    return string.Empty;
                }
                else
                    return Value;
            }
            set
            {
                ViewState["VisibleFields"] = value;
            }
        }

        /// <summary>
        /// Passes the value through to the base grid. CreateTemplatedPxSuperGrid later casts it to
        /// DataTable.
        /// </summary>
        public override object DataSource
        {          
            get { return base.DataSource; }          
            set 
            {
                base.DataSource = value;

                DataTable dt = null;
                if (DataSource is DataTable)
                    dt = (DataTable)DataSource;
                else if (DataSource is DataView)
                    dt = ((DataView)DataSource).Table;


            }
        }

        /// <summary>
        /// Gets or sets the old value primary key. This is used in multiuser environemnet to insure that 
        /// the record is the same as the time beginning of edit.
        /// </summary>
        /// <value>The old value primary key.</value>
        public string OldValuePrimaryKey
        {
            get
            {
                // Primary key text of the row being edited. It is set when Edit or Insert starts,
                // and MyDataGrid_Update uses it to find that row again after refreshing the data.
                // It is cleared on cancel, or when the clicked row cannot be found.
                string Value = (string)ViewState["OldValPK"];
                if (Value == null)
                {
                    return string.Empty;
                }
                else
                    return Value;
            }
            set
            {
                ViewState["OldValPK"] = value;
            }
        }

        /// <summary>
        /// Clears the selection.
        /// </summary>
        public void ClearSelection()
        {
            // Unchecks each row's select checkbox. Like SelectedItems it expects a CheckBox as the
            // first control in each row's first cell, but it does not test AllowMultiSelect first.
            foreach (DataGridItem item in this.Items)
            {
                CheckBox cb = (CheckBox)item.Cells[0].Controls[0];
                cb.Checked = false;
            }
        }

        /// <summary>
        /// Called when [init].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e<see cref="System.EventArgs"/> instance containing the event data.</param>
        public void OnInit(object sender, EventArgs e)
        {
            // Reset the post update flag unless this is a postback.
            if (!this.Page.IsPostBack)
                IsPostUpdate = false;
           

            //read the state of px sort strings
            if (this.SortExpression!= null && SortExpression != "")
            {
                // Feeds the stored combined expression back through ProcessSortExpression and
                // PrepareSortExpression. This rebuilds the field, order and column entries in
                // ViewState from it before items are created.
                ProcessSortExpression(SortExpression);
                PrepareSortExpression();
            }

            //read the state of the px supergrid header
            if (this.Page.Session[this.ID + "SGridHeader"] != null)
            {
                // The Session key is the control ID plus "SGridHeader". OnUnload writes the same
                // key, so header settings persist across requests for a grid with this ID.
                aSuperGridHeader = (PxSuperGridHeader)this.Page.Session[this.ID + "SGridHeader"];
            }
        }

        protected override void OnUnload(EventArgs e)
        {
            // Saved on every unload, so the next request's OnInit restores any header changes made
            // during this one.
            this.Page.Session[this.ID + "SGridHeader"] = aSuperGridHeader;
            base.OnUnload(e);
        }
        public void OnUnselect(object sender, EventArgs e)
        {
            // Click handler for the footer's lnkUnselect link, wired in OnItemCreated when the
            // multi-select footer is on.
            this.ClearSelection();
        } 

        /// <summary>
        /// Called when [item created].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e<see cref="System.Web.UI.WebControls.DataGridItemEventArgs"/> instance containing the event data.</param>
        public void OnItemCreated(object sender, DataGridItemEventArgs e)
        {
            //HEADER
            ListItemType elementType = e.Item.ItemType;
            if (elementType == ListItemType.Item || elementType == ListItemType.AlternatingItem)
            {
                //highlight the selected items
                DataRowView drv = (DataRowView)e.Item.DataItem;
                // DataItem is set only during data binding. When items are recreated from view
                // state it is null, and no highlight is applied. Select runs the filter over the
                // whole table, and the row is highlighted if it is among the results.
                if (drv != null && RowSelectFilter != "")
                {
                    if (Array.IndexOf(drv.Row.Table.Select(RowSelectFilter), drv.Row) != -1)
                        e.Item.BackColor = SelectBackColor;
                }

            }

            if (elementType == ListItemType.Pager)
            {
                // The pager row has a single cell that holds the page links.
                TableCell pagerCell = (TableCell)e.Item.Controls[0];

                // Update the style of each page button.
                for (int i = 0; i < pagerCell.Controls.Count; i += 2)
                {
                    // Steps by two to land on the page links and the current-page label, skipping
                    // the separators between them. Links become "[ n ]" and the current-page label
                    // becomes "Page n".
                    object item = pagerCell.Controls[i];
                    if (item is LinkButton)
                    {
                        LinkButton button = (LinkButton)item;
                        button.Text = "[ " + button.Text + " ]";
                        button.CssClass = PagerLinksCssClass;
                    }
                    else
                    {
                        Label label = (Label)item;
                        label.Text = "Page " + label.Text;
                        if (PagerCurrentPageCssClass == "")
                        {
                            label.ForeColor = Color.Blue;
                            label.Font.Bold = true;
                        }
                        else
                            label.CssClass = PagerCurrentPageCssClass;
                    }
                }
               
                // The count goes on the side opposite the pager's alignment: inserted first when
                // the pager is right-aligned, appended last otherwise. Nothing is added for an
                // empty query.
                if (VisibleRecordCount && PxDataSourceIdName != string.Empty)
                {
                    PxWebQuery xqu = this.GetPxWebQueryFromName(PxDataSourceIdName);
                    if (xqu.Count > 0)
                    {
                        LiteralControl lc = new LiteralControl();
                        if (this.PagerStyle.HorizontalAlign == HorizontalAlign.Right)
                        {
                            lc = new LiteralControl(string.Format("<table align='left' style='border-collapse:collapse;'><tr><td align='right'><b><font color='blue'>{0}</font></b> {1} &nbsp;&nbsp;&nbsp;</td></tr></table>", CaptionRecordCount, xqu.Count.ToString())); ;
                            pagerCell.Controls.AddAt(0, lc);
                        }
                        else
                        {
                            lc = new LiteralControl(string.Format("<table align='right' style='border-collapse:collapse;'><tr><td align='right'><b><font color='blue'>{0}</font></b> {1} &nbsp;&nbsp;&nbsp;</td></tr></table>", CaptionRecordCount, xqu.Count.ToString())); ;
                            pagerCell.Controls.Add(lc);
                        }
                    }
                }
            }

            if (elementType == ListItemType.Header)
            {
                for (int i = 0; i < Columns.Count; i++)
                {
                    TableCell hc = e.Item.Cells[i];

                    // Template columns default to an empty SortExpression, so only columns given
                    // one get the "Sort by" tooltip.
                    if (Columns[i].SortExpression != "")
                        hc.ToolTip = "Sort by: " + Columns[i].SortExpression;
                    // IsSortedByThisField compares with the raw expression of the last sort click.
                    // The marker therefore appears only on the column whose SortExpression was
                    // clicked, even when that expression covers several fields.
                    if (this.IsSortedByThisField(Columns[i].SortExpression) == true)
                    {

                        hc.ToolTip = "Sorted by: " + this.ViewState["CurrentSortExpression"].ToString();

                        // The marker text is " 6" when the first stored order is desc and " 5"
                        // otherwise, shown in the webdings font.
                        Label ascOrDesc = new Label();
                        ascOrDesc.Font.Name = "webdings";
                        ascOrDesc.Font.Size = FontUnit.XSmall;
                        ascOrDesc.Text = this.GetOrderSymbol();
                        hc.Controls.Add(ascOrDesc);
                    }
                }
            }
            ///
            ///Footer code start here
            ///
            if (elementType == ListItemType.Footer)
            {
                // The footer is shown only when PxVisibleButtons has an upper-case "I" (a
                // case-sensitive test), the grid is not read-only and no row is being edited. It
                // then collapses to one cell holding the Insert link, whose "Insert" command
                // bubbles to OnBubbleEvent, raises InsertCommand and so reaches MyDataGrid_Insert.
                TableCell hc = e.Item.Cells[0];
                if (PxVisibleButtons.IndexOf("I") != -1 && !ReadOnly)
                {
                    if (this.EditItemIndex == -1)
                    {
                        LinkButton lnkIB = new LinkButton();
                        lnkIB.ID = "insert_button";
                        lnkIB.CommandName = "Insert";
                        lnkIB.ToolTip = "Insert";
                        lnkIB.Text = TallaVel.PxCulture.GetText("sInsertButtonText");
                        hc.Controls.Add(lnkIB);
                        this.ShowFooter = true;

                        // Here we just remove all the columns so that the user then can adjust as needed in the datagrid design
                        for (int i = 1; i < Columns.Count; i++)
                        {
                            // Always removes the cell at position 1, so after Columns.Count - 1
                            // removals only the first cell is left. With 5 columns, four cells go
                            // and the remaining one spans 5.
                            e.Item.Cells.RemoveAt(1);
                        }

                        // Set the correct amount of column span now that we have the +/- only in the footer
                        hc.ColumnSpan = Columns.Count;

                        //Add style
                        FooterStyle.BackColor = Color.White;

                    }
                    else
                    {
                        this.ShowFooter = false;
                    }
                }
                else
                {
                    this.ShowFooter = false;
                }
            }

            //works only for multi select
            if (elementType == ListItemType.Footer && AllowMultiSelectFooter && AllowMultiSelect)
            {
                // Expects the footer to contain a LinkButton with ID lnkUnselect, whose click
                // clears every checkbox through OnUnselect.
                LinkButton lnkUnsel = (LinkButton)e.Item.FindControl("lnkUnselect");
                lnkUnsel.Click += new EventHandler(this.OnUnselect);

                this.ShowFooter = true;

                TableCell hc = e.Item.Cells[0];
                // Here we just remove all the columns so that the user then can adjust as needed in the datagrid design
                for (int i = e.Item.Cells.Count; i > 1; i--)
                {
                    // Counts down from the current cell count to 2 and removes the cell at
                    // position 1 each time, leaving only the first cell. With 4 cells, i runs 4,
                    // 3, 2, so there are three removals.
                    e.Item.Cells.RemoveAt(1);
                }

                // Set the correct amount of column span now that we have the +/- only in the footer
                hc.ColumnSpan = Columns.Count;
            }
      
        }
        /// <summary>
        /// Called when [sort command].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e<see cref="System.Web.UI.WebControls.DataGridSortCommandEventArgs"/> instance containing the event data.</param>
        public void OnSortCommand(object sender, DataGridSortCommandEventArgs e)
        {
            // Updates the stored field and order lists from the clicked column's expression,
            // toggling directions on a repeat click, and builds the combined expression. It then
            // applies that expression to the query's default view and rebinds through
            // OnUpdateView.
            this.ProcessSortExpression(e.SortExpression);
            this.PrepareSortExpression();

            if (PxDataSourceIdName != string.Empty)
            {
                //Fetch the data using the ExDataSource object
                PxWebQuery xqu = this.GetPxWebQueryFromName(PxDataSourceIdName);

                //Apply the sort expression before binding
                xqu.DataSource().DefaultView.Sort = SortExpression;
            }
            OnUpdateView(EventArgs.Empty);
        }

        /// <summary>
        /// Called when [page index changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e<see cref="System.Web.UI.WebControls.DataGridPageChangedEventArgs"/> instance containing the event data.</param>
        public void OnPageIndexChanged(object sender, DataGridPageChangedEventArgs e)
        {
            if (PxDataSourceIdName != string.Empty)
            {
                PxWebQuery xqu = this.GetPxWebQueryFromName(PxDataSourceIdName);
                // The first overall row of the new page (page 2 with PageSize 7 gives 14) is
                // converted by the query to its own item index and made current. CurrentPageIndex
                // is not set here; it comes from the query's RelItemIndex the next time
                // OnUpdateView runs.
                int iCurrItemIndex = xqu.GetItemIndexFromRelItemIndex(e.NewPageIndex * this.PageSize);
                xqu.ItemIndex = iCurrItemIndex;
            }
        }

        /// <summary>
        /// Puts a template column first in Columns. Its item template must supply the CheckBox that
        /// SelectedItems and ClearSelection read at cell 0 of each row.
        /// </summary>
        private void AddSelectColumn()
        {
            // Create the template column
            TemplateColumn column = new TemplateColumn();
            column.ItemStyle.BackColor = Color.SkyBlue;
            // Set the content for the template
            column.ItemTemplate = new PxSuperGridColumnTemplate();
            column.FooterTemplate = new PxSuperGridFooterTemplate();

            // Add the template column to the grid control's
            // columns collection
            this.Columns.AddAt(0, column);
        }

        /// <summary>
        /// Splits a comma list such as "Name, City DESC" into lower-cased fields and orders, here
        /// "name,city" and "asc,desc". A trailing " asc" is stripped, and items with neither suffix
        /// count as asc. When the fields equal the stored SortingFields and orders were stored, the
        /// stored orders are inverted instead, so a repeat click flips direction: stored "asc,desc"
        /// becomes "desc,asc". The raw expression is also kept as ColumnSortExpression for the
        /// header marker.
        /// </summary>
        private void ProcessSortExpression(string strNewSortExpr)
        {
            string strSortingFields = (string)ViewState["SortingFields"];
            string strSortingOrders = (string)ViewState["SortingOrders"];

            char[] arrDelimiters = { ',' };
            // Split the sort expression into columns.
            string[] arrColumnSortExpressions = strNewSortExpr.Split(arrDelimiters);
            this.ViewState["ColumnSortExpression"] = strNewSortExpr;

            string strCurrentSortField = "", strCurrentSortOrder = "";
            // For each column, append the current sorting direction.
            for (int i = 0; i < arrColumnSortExpressions.Length; i++)
            {
                string strCurrentSortExpression = arrColumnSortExpressions[i].ToLower().Trim();
                // Check if the current sort expression is explicitely
                // sorted in descending order.
                if (strCurrentSortExpression.EndsWith(" desc"))
                {
                    strCurrentSortOrder += "desc,";
                    int iLastIndexOfDesc = strCurrentSortExpression.LastIndexOf(" desc");
                    strCurrentSortField += strCurrentSortExpression.Substring(0,
                        iLastIndexOfDesc).Trim() + ",";
                }
                else
                {
                    // If the current sort expression is not already sorted
                    // in descending order, explicitely sort it in ascending
                    // order as some developers might explicitely specify
                    // sorting direction.
                    strCurrentSortOrder += "asc,";
                    try
                    {
                        // LastIndexOf returns -1 when there is no " asc" suffix, which makes
                        // Substring throw. The catch then keeps the whole item as the field name.
                        int iLastIndexOfAsc = strCurrentSortExpression.LastIndexOf(" asc");
                        strCurrentSortField += strCurrentSortExpression.Substring(0,
                            iLastIndexOfAsc).Trim() + ",";
                    }
                    catch
                    {
                        strCurrentSortField += strCurrentSortExpression + ",";
                    }
                }
            }

            // Remove the comma at the end.
            strCurrentSortField = strCurrentSortField.Trim(arrDelimiters);
            strCurrentSortOrder = strCurrentSortOrder.Trim(arrDelimiters);


            // If the newly specified sort expression applies on the same
            // columns, toggle their sorting direction; otherwise make the
            // sorting direction as specified by developer.
            if ((strCurrentSortField == strSortingFields) &&
                (strSortingOrders != ""))
            {
                // Get the list of sort orders.
                string[] arrCurrentSortOrder = strSortingOrders.Split(arrDelimiters);
                strCurrentSortOrder = "";
                for (int i = 0; i < arrCurrentSortOrder.Length; i++)
                {
                    if (arrCurrentSortOrder[i] == "desc")
                        strCurrentSortOrder += "asc,";
                    else
                        strCurrentSortOrder += "desc,";
                }
                // Remove the comma at the end.
                strCurrentSortOrder = strCurrentSortOrder.Trim(arrDelimiters);
            }
            ViewState["SortingFields"] = strCurrentSortField;
            ViewState["SortingOrders"] = strCurrentSortOrder;
        }
        /// <summary>
        /// Pairs the stored fields and orders position by position, in the form DataView.Sort
        /// accepts; "name,city" with "desc,asc" gives "name desc,city asc". If either list is
        /// absent from ViewState, the split throws, the exception is swallowed and an empty
        /// expression is stored.
        /// </summary>
        private void PrepareSortExpression()
        {
            string strSortExpression = "";

            // Put the sorted columns (fields and orders) in array string pair list.
            string strSortingFields = (string)ViewState["SortingFields"];
            string strSortingOrders = (string)ViewState["SortingOrders"];
            try
            {
                char[] arrDelimiters = { ',' };
                string[] arrSortingFields = strSortingFields.Split(arrDelimiters);
                string[] arrSortingOrders = strSortingOrders.Split(arrDelimiters);
                for (int i = 0; i < arrSortingFields.Length; i++)
                    strSortExpression = strSortExpression +
                        arrSortingFields[i] + " " + arrSortingOrders[i] + ",";
                // Remove the comma at the end.
                strSortExpression = strSortExpression.Trim(arrDelimiters);
            }
            catch
            {
            }
            // Save the sort expression so that it can be applied when user click Update button.
            this.ViewState["CurrentSortExpression"] = strSortExpression;
        }

        /// <summary>
        /// True only for the exact raw expression of the last clicked column. Before any sort the
        /// stored value is null, which never equals a column's expression.
        /// </summary>
        private bool IsSortedByThisField(string strSortExpression)
        {
            string strColumnSortExpression = (string)ViewState["ColumnSortExpression"];
            return (strSortExpression == strColumnSortExpression);
        }

        /// <summary>
        /// Called only after IsSortedByThisField has succeeded, by which point
        /// ProcessSortExpression has also stored SortingOrders. Only the first field's direction
        /// decides the marker.
        /// </summary>
        private string GetOrderSymbol()
        {
            string strSortingOrders = (string)ViewState["SortingOrders"];
            return (strSortingOrders.StartsWith("desc")) ? " 6" : " 5";
        }

     

        /// <summary>
        /// The base call first raises the standard DataGrid command events, whatever happens next.
        /// Any DataGridCommandEventArgs is then reported as handled, so it stops bubbling past the
        /// grid. The names Insert, ExSelect and Info, compared case-insensitively, also raise this
        /// grid's own events; ExSelect and Info first make the clicked row the SelectedIndex.
        /// </summary>
        protected override bool OnBubbleEvent(object source, EventArgs e)
        {
            // Handle event based on the type (the base raises ItemCommand and the Edit, Update, Cancel, Delete, Select, Sort and Page events).
            base.OnBubbleEvent(source, e);
            bool handled = false;

            if (e is DataGridCommandEventArgs)
            {
                DataGridCommandEventArgs dce = (DataGridCommandEventArgs)e;

                // Set event handled = true - as long as the base method isn't called it will continue to return true - means will continue working
                handled = true;

                string cmdName = dce.CommandName;
                if (cmdName.ToLower() == "Insert".ToLower())
                {
                    this.OnInsertCommand(dce);
                    return handled;
                }
                if (cmdName.ToLower() == "ExSelect".ToLower())
                {
                    this.SelectedIndex = dce.Item.ItemIndex;
                    this.OnExSelectedIndexChanged(dce);
                    return handled;
                }
                if (cmdName.ToLower() == "Info".ToLower())
                {
                    this.SelectedIndex = dce.Item.ItemIndex;
                    this.OnInfoCommand(dce);
                    return handled;
                }
            }
            return handled;
        }

        /// <summary>
        /// Key object for InsertCommand handlers in the control's Events list. A single static
        /// instance serves every grid, since each control has its own list.
        /// </summary>
        static readonly object EventInsertCommand = new object();

        /// <summary>
        /// Looks up the handlers stored under EventInsertCommand and calls them with the bubbled
        /// arguments. Nothing happens if none were added.
        /// </summary>
        protected virtual void OnInsertCommand(DataGridCommandEventArgs e)
        {
            DataGridCommandEventHandler insertCommandHandler = (DataGridCommandEventHandler)Events[EventInsertCommand];

            if (insertCommandHandler != null)
            {
                insertCommandHandler(this, e);
            }
        }

        /// <summary>
        /// Handlers are kept in Events rather than in a delegate field. CreateTemplatedPxSuperGrid
        /// subscribes MyDataGrid_Insert here.
        /// </summary>
        public event DataGridCommandEventHandler InsertCommand
        {
            add
            {
                Events.AddHandler(EventInsertCommand, value);
            }
            remove
            {
                Events.RemoveHandler(EventInsertCommand, value);
            }
        }
        //ExSelectedIndexChanged

        public event ExSelectedIndexChangedEventHandler ExSelectedIndexChanged;


        /// <summary>
        /// Fires the ExSelectedIndexChanged event.
        /// </summary>
        /// <param name="e">EventArg</param>
        protected virtual void OnExSelectedIndexChanged(DataGridCommandEventArgs e)
        {
            // Raised from OnBubbleEvent for ExSelect after SelectedIndex has been set to the
            // clicked row. PxSuperGrid_SelectedIndexChanged is attached in
            // CreateTemplatedPxSuperGrid.
            if (ExSelectedIndexChanged != null)
                ExSelectedIndexChanged(this, e);
        }

        public event InfoCommandEventHandler InfoCommand;

        /// <summary>
        /// Fires the InfoCommand event.
        /// </summary>
        /// <param name="e">EventArg</param>
        protected virtual void OnInfoCommand(DataGridCommandEventArgs e)
        {
            // Raised from OnBubbleEvent for Info after selecting the clicked row.
            // PxSuperGrid_InfoCommand is attached in CreateTemplatedPxSuperGrid.
            if (InfoCommand != null)
                InfoCommand(this, e);
        }

        /// <summary>
        /// Lets page code hand over the PxWebQuery directly by setting the ref argument.
        /// GetPxWebQueryFromName tries this before searching the control tree.
        /// </summary>
        public event LoadSenderObjectEventHandler LoadSenderObject;
        protected virtual void OnLoadSenderObject(ref object sender)
        {
            if (LoadSenderObject != null)
                LoadSenderObject(ref sender);
        }


        /// <summary>
        /// Creates the templated px super grid.
        /// </summary>
        private void CreateTemplatedPxSuperGrid()
        {
            // Returns at once when Columns already has entries, so it builds the columns and wires
            // the command handlers only when the grid has none. Column order is: the optional
            // select column, one button column for the row commands, then one template column per
            // shown field.
            if (this.Columns.Count != 0)
                return;
            //if multi select add the column select before
            if (this.AllowMultiSelect)
                AddSelectColumn();

            string strBtnText = "...";
            // Button text is null when no buttons are listed or the list is only "i". The button
            // column then gets width 0.
            if (string.IsNullOrEmpty(PxVisibleButtons) || (PxVisibleButtons.ToLower() == "i"))
            {
                strBtnText = null;
            }
            //structure
            TemplateColumn colSelInfoEdit = new TemplateColumn();
            // The item template contains the row
            colSelInfoEdit.ItemTemplate = new PxDynamicallyTemplatedPxSuperGrid(
                   ListItemType.Item, strBtnText, "Button", PxVisibleButtons, this);
            // And the header templates sets the column header
            colSelInfoEdit.HeaderTemplate = new PxDynamicallyTemplatedPxSuperGrid(
                   ListItemType.Header, strBtnText, "Button", "");
            // The same templates is used for edited rows with a different data
            // field to edit.
            colSelInfoEdit.EditItemTemplate = new PxDynamicallyTemplatedPxSuperGrid(
                   ListItemType.EditItem, strBtnText, "Button", "UC", this);

            colSelInfoEdit.HeaderStyle.CssClass = "crumbHeader";
            colSelInfoEdit.ItemStyle.CssClass = "content";
            if (string.IsNullOrEmpty(PxVisibleButtons) || (PxVisibleButtons.ToLower() == "i"))
                colSelInfoEdit.ItemStyle.Width = 0;
            else
            {
                // Width is 20 per button letter, not counting an upper-case "I" (the footer
                // insert), capped at three letters. "IED" gives 2 letters and 40; "EDUX" gives 3
                // and 60.
                int iLen = PxVisibleButtons.Length;
                if (PxVisibleButtons.IndexOf("I") != -1)
                    iLen--;
                if (iLen > 3)
                    iLen = 3;
                colSelInfoEdit.ItemStyle.Width = 20 * iLen;

            }
            // Finally, we're ready to add the column to the grid
            this.Columns.Add(colSelInfoEdit);

            // These handlers are wired only on this build path, together with the columns.
            this.EditCommand += new DataGridCommandEventHandler(MyDataGrid_Edit);
            this.InsertCommand += new DataGridCommandEventHandler(MyDataGrid_Insert);
            this.CancelCommand += new DataGridCommandEventHandler(MyDataGrid_Cancel);
            this.DeleteCommand += new DataGridCommandEventHandler(MyDataGrid_Delete);
            this.UpdateCommand += new DataGridCommandEventHandler(MyDataGrid_Update);

            this.ItemCommand += new DataGridCommandEventHandler(PxSuperGrid_ItemCommand);
            this.ExSelectedIndexChanged += new ExSelectedIndexChangedEventHandler(PxSuperGrid_SelectedIndexChanged);
            this.InfoCommand += new InfoCommandEventHandler(PxSuperGrid_InfoCommand);

            // The cast needs DataSource to be a DataTable here. The PxDataSource setter and
            // OnUpdateView assign the query's DataSource() before calling this method.
            DataTable dtb = (DataTable)this.DataSource;

            ArrayList arr = GetListFromVisibleFields();
            if (arr != null)
            {
                int iPos = -1;
                string aValue = string.Empty;
                int iColWidth=0;
                for (int j = 0; j < arr.Count; j++)
                {
                    aValue = arr[j].ToString();
                    iColWidth=0;
                    // An entry "name:150" gives width 150 and field "name". A non-zero header
                    // width for the field overrides the listed width, and for entries without a
                    // width it supplies one. Convert.ToInt32 throws FormatException on a
                    // non-numeric width.
                    iPos = aValue.IndexOf(":");
                    if (iPos != -1)
                    {
                        iColWidth = Convert.ToInt32(aValue.Substring(iPos + 1, aValue.Length - (iPos + 1)));
                        aValue = aValue.Substring(0, iPos);

                        if (Header[aValue].Width != 0)
                            iColWidth = Header[aValue].Width;

                    }
                    if (Header[aValue].Width != 0 && iColWidth == 0)
                        iColWidth = Header[aValue].Width;
                    // Fields not found in the table are skipped without error.
                    iPos = dtb.Columns.IndexOf(aValue);
                    if (iPos != -1)
                    {
                        TemplateColumn col = new TemplateColumn();
                        col.ItemTemplate = new PxDynamicallyTemplatedPxSuperGrid(
                           ListItemType.Item, dtb.Columns[iPos].ColumnName, dtb.Columns[iPos].DataType.Name, "", this);
                        
                        string strTitle = string.Empty;
                        // The header text for the column, when set, takes the place of the
                        // DataColumn caption.
                        if (string.IsNullOrEmpty(Header[dtb.Columns[iPos].ColumnName].Text))
                            strTitle = dtb.Columns[iPos].Caption;
                        else
                            strTitle = Header[dtb.Columns[iPos].ColumnName].Text;

                        col.HeaderTemplate = new PxDynamicallyTemplatedPxSuperGrid(
                          ListItemType.Header, dtb.Columns[iPos].ColumnName, dtb.Columns[iPos].DataType.Name, "",
                          strTitle, Header[dtb.Columns[iPos].ColumnName].ToolTip, Header[dtb.Columns[iPos].ColumnName].ReadOnly, Header[dtb.Columns[iPos].ColumnName].NoSort, this);
                        col.EditItemTemplate = new PxDynamicallyTemplatedPxSuperGrid(
                          ListItemType.EditItem, dtb.Columns[iPos].ColumnName, dtb.Columns[iPos].DataType.Name, "", Header[dtb.Columns[iPos].ColumnName].ReadOnly, this);
                        // A read-only DataColumn uses the display template in edit mode as well.
                        // MyDataGrid_Update then finds a Label for it and does not write its value
                        // back.
                        if (dtb.Columns[iPos].ReadOnly) // an Expression column of the query (fly combo, link ...) is shown, not written
                            col.EditItemTemplate = col.ItemTemplate;

                        // Falls back to 120 when neither the list nor the header gives a width.
                        if (iColWidth != 0)
                            col.HeaderStyle.Width = iColWidth;
                        else
                            col.HeaderStyle.Width = 120;

                        this.Columns.Add(col);

                    }
                }
            }
            else
            {
                // Without a VisibleFields list, every table column is shown at width 120 and
                // header widths are ignored. Header text, tooltip, read-only and no-sort still
                // apply.
                for (int i = 0; i < dtb.Columns.Count; i++)
                {
                    TemplateColumn col = new TemplateColumn();
                    col.ItemTemplate = new PxDynamicallyTemplatedPxSuperGrid(
                           ListItemType.Item, dtb.Columns[i].ColumnName, dtb.Columns[i].DataType.Name, "", this);

                    string strTitle = string.Empty;
                    if (string.IsNullOrEmpty(Header[dtb.Columns[i].ColumnName].Text))
                        strTitle = dtb.Columns[i].Caption;
                    else
                        strTitle = Header[dtb.Columns[i].ColumnName].Text;

                    col.HeaderTemplate = new PxDynamicallyTemplatedPxSuperGrid(
                        ListItemType.Header, dtb.Columns[i].ColumnName, dtb.Columns[i].DataType.Name, "",
                        strTitle, Header[dtb.Columns[i].ColumnName].ToolTip, Header[dtb.Columns[i].ColumnName].ReadOnly, Header[dtb.Columns[i].ColumnName].NoSort, this);
                    col.EditItemTemplate = new PxDynamicallyTemplatedPxSuperGrid(
                          ListItemType.EditItem, dtb.Columns[i].ColumnName, dtb.Columns[i].DataType.Name, "", Header[dtb.Columns[i].ColumnName].ReadOnly, this);
                    if (dtb.Columns[i].ReadOnly) // an Expression column of the query (fly combo, link ...) is shown, not written
                        col.EditItemTemplate = col.ItemTemplate;

                    
                    col.HeaderStyle.Width = 120;

                    this.Columns.Add(col);
                }

            }

        }
        /// <summary>
        /// Gets the width from visible fields.
        /// </summary>
        /// <param name="aFieldName">Name of a field.</param>
        /// <returns>if the aFieldName is  not available it returns -1</returns>
        public int GetWidthFromVisibleFields(string aFieldName)
        {
            // Matches names case-insensitively, and only among entries that carry ":width". A
            // listed field without a width, an empty list and an unknown field all return -1. For
            // "Name:150; City", "name" gives 150 and "city" gives -1.
            ArrayList arr = GetListFromVisibleFields();
            int iColWidth = -1;
            if (arr != null)
            {

                int i = -1;
                string aValue = string.Empty;
                for (int j = 0; j < arr.Count; j++)
                {
                    aValue = arr[j].ToString();
                    iColWidth = -1;
                    i = aValue.IndexOf(":");
                    if (i != -1)
                    {
                        iColWidth = Convert.ToInt32(aValue.Substring(i + 1, aValue.Length - (i + 1)));
                        aValue = aValue.Substring(0, i);

                        if (aValue.ToLower() == aFieldName.ToLower())
                            return iColWidth;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Gets the list from visible fields.
        /// </summary>
        /// <returns>ArrayList of visible fields</returns>
        public ArrayList GetListFromVisibleFields()
        {
            ArrayList arr;
            string strField;
            int i;

            // Returns null, not an empty list, when VisibleFields is empty. Callers treat null as
            // "show every column".
            if (String.IsNullOrEmpty(VisibleFields))
                return null;

            arr = new ArrayList();
            string astrVisibleFields = this.VisibleFields.ToLower();
            // A trailing ";" is added so the loop also takes the last entry: "Name:150; City"
            // becomes "name:150; city;" and yields "name:150" and "city". Duplicates are dropped
            // by whole entry, width suffix included, so "name" and "name:150" both stay.
            if (astrVisibleFields[astrVisibleFields.Length - 1].ToString() != ";")
                astrVisibleFields = astrVisibleFields + ";";

            while (astrVisibleFields.IndexOf(";") != -1)
            {
                i = astrVisibleFields.IndexOf(";");
                strField = astrVisibleFields.Substring(0, i);
                strField = strField.Trim();
                if (arr.IndexOf(strField) == -1)
                    arr.Add(strField);
                astrVisibleFields = astrVisibleFields.Substring(i + 1);
            }
            return arr;
        }
        /// <summary>
        /// Refreshes the data, then finds the clicked row in the query by the key text in the row's
        /// Label, whose ID is the key column name. Inline mode (no PxEditFormName) stores the key
        /// for MyDataGrid_Update, clears EditItemIndex, puts the query in edit state and rebinds;
        /// xqu_StateChange is where the edit row is set when the query reports sqEdit. Form mode
        /// does the same lookup and redirects unless the query is read-only.
        /// </summary>
        private void MyDataGrid_Edit(object sender, DataGridCommandEventArgs e)
        {
            if (PxEditFormName == null || PxEditFormName == "")
            {
                if (PxDataSourceIdName != string.Empty)
                {
                    PxWebQuery xqu = this.GetPxWebQueryFromName(PxDataSourceIdName);
                    string aPrimaryKey = ((Label)e.Item.FindControl(xqu.PK_Name)).Text;
                    xqu.RefreshDataAsInterval();
                    if (xqu.FindByIdPK(aPrimaryKey) != -1)
                    {
                        this.OldValuePrimaryKey = aPrimaryKey.ToString();
                        this.EditItemIndex = -1;
                        xqu.Edit();
                    }
                    else
                    {
                        // The row is no longer present, so the first row becomes current, or none
                        // when the query is empty, and the stored key is cleared.
                        if (xqu.Count == 0)
                            xqu.ItemIndex = -1;
                        else
                            xqu.ItemIndex = 0;

                        this.OldValuePrimaryKey = string.Empty;
                    }
                    PxDataSource = xqu;
                }
            }
            else
            {
                if (PxDataSourceIdName != string.Empty)
                {
                    PxWebQuery xqu = this.GetPxWebQueryFromName(PxDataSourceIdName);
                    xqu.CurrentPageName = xqu.GetCurrentPageName();
                    string aPrimaryKey = ((Label)e.Item.FindControl(xqu.PK_Name)).Text;
                    xqu.RefreshDataAsInterval();
                    if (xqu.FindByIdPK(aPrimaryKey) != -1)
                    {
                        this.OldValuePrimaryKey = aPrimaryKey.ToString();
                        xqu.Edit();
                        if (!xqu.InternalReadOnly)
                        {
                            // Response.Redirect ends the current response by default, so nothing
                            // after it runs in this request.
                            this.Page.Response.Redirect(PxEditFormName);
                        }
                    }
                    else
                    {
                        if (xqu.Count == 0)
                            xqu.ItemIndex = -1;
                        else
                            xqu.ItemIndex = 0;

                        this.OldValuePrimaryKey = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Reached from the footer Insert link through OnBubbleEvent and InsertCommand. It clears
        /// the sort on both the grid and the query's default view, inserts, and takes the new row's
        /// place to be the last one. With 15 rows and PageSize 7, index 14 is on page 2 as row 0,
        /// which becomes the edit row.
        /// </summary>
        private void MyDataGrid_Insert(object sender, DataGridCommandEventArgs e)
        {
            if (PxEditFormName == null || PxEditFormName == "")
            {
                if (PxDataSourceIdName != string.Empty)
                {
                    PxWebQuery xqu = this.GetPxWebQueryFromName(PxDataSourceIdName);
                    if (!xqu.InternalReadOnly)
                    {
                        xqu.RefreshDataAsInterval();
                        // When the filter is persisted sortExpression is not reset , not used by the developper..
                        this.SortExpression = "";
                        xqu.DataSource().DefaultView.Sort = SortExpression;

                        xqu.Insert();
                        // Takes the query's OldValuePrimaryKey, which MyDataGrid_Update later
                        // looks up to find the new row.
                        this.OldValuePrimaryKey = xqu.OldValuePrimaryKey;
                        int iRelItemIndex = xqu.Count - 1;
                        int iPage = iRelItemIndex / PageSize;
                        this.CurrentPageIndex = iPage;
                        this.EditItemIndex = iRelItemIndex - (iPage * this.PageSize);

                        PxDataSource = xqu;
                    }
                    else
                    {
                        // A read-only query gets only a message, with no insert and no rebind.
                        Component.WebMsgBox.ShowAJAX("Query is in ReadOnly state, can not be inserted !", this.Page);
                    }
                }
            }
            else
            {
                // Form mode does the same insert and page positioning but sets no EditItemIndex.
                // It rebinds, then redirects only when the query is writable.
                if (PxDataSourceIdName != string.Empty)
                {
                    PxWebQuery xqu = this.GetPxWebQueryFromName(PxDataSourceIdName);
                    xqu.RefreshDataAsInterval();
                    xqu.CurrentPageName = xqu.GetCurrentPageName();
                    // When the filter is persisted sortExpression is not reset , not used by the developper..
                    this.SortExpression = "";
                    xqu.DataSource().DefaultView.Sort = SortExpression;

                    xqu.Insert();
                    this.OldValuePrimaryKey = xqu.OldValuePrimaryKey;
                    int iRelItemIndex = xqu.Count - 1;
                    int iPage = iRelItemIndex / PageSize;
                    this.CurrentPageIndex = iPage;

                    PxDataSource = xqu;
                    if (!xqu.InternalReadOnly)
                    {
                        this.Page.Response.Redirect(PxEditFormName);
                    }
                }
            }
        }

        /// <summary>
        /// Cancels the query's pending edit or insert and drops the edit row and the stored key.
        /// When the current page holds a single item and is not page 0, it moves back one page
        /// before rebinding.
        /// </summary>
        private void MyDataGrid_Cancel(object sender, DataGridCommandEventArgs e)
        {
            if (PxDataSourceIdName != string.Empty)
            {
                IsPostUpdate = false;
                PxWebQuery xqu = this.GetPxWebQueryFromName(PxDataSourceIdName);
                xqu.Cancel();
                this.OldValuePrimaryKey = string.Empty;
                this.EditItemIndex = -1;

                if (this.Items.Count == 1)
                {
                    if (this.CurrentPageIndex != 0)
                        this.CurrentPageIndex -= 1;
                }

                PxDataSource = xqu;
                // Read by xqu_StateChange, whose sqCancel branch does not run while this is set.
                bDataGrid_Cancel = true;
                xqu.RefreshDataAsInterval();

            }
        }

        /// <summary>
        /// Refreshes the data, then looks up the clicked row by key, and deletes only if the row is
        /// found and the query is writable. If the remaining count equals the first index of the
        /// current page, that page is now empty and the grid steps back: page 2 with PageSize 7 and
        /// 14 rows left moves to page 1. A row that can no longer be found only repositions the
        /// query to its first row, or none.
        /// </summary>
        private void MyDataGrid_Delete(object sender, DataGridCommandEventArgs e)
        {
            if (PxDataSourceIdName != string.Empty)
            {
                PxWebQuery xqu = this.GetPxWebQueryFromName(PxDataSourceIdName);
                xqu.RefreshDataAsInterval();

                string aPrimaryKey = ((Label)e.Item.FindControl(xqu.PK_Name)).Text;
                if (xqu.FindByIdPK(aPrimaryKey) != -1)
                {
                    if (!xqu.InternalReadOnly)
                    {
                        xqu.Delete();
                        if (xqu.Count == this.CurrentPageIndex * this.PageSize)
                        {
                            if (this.CurrentPageIndex != 0)
                            {
                                this.CurrentPageIndex -= 1;
                            }
                        }
                    }
                    else
                    {
                        Component.WebMsgBox.ShowAJAX("Query is in ReadOnly state, can not be deleted !", this.Page);
                    }
                }
                else
                {
                    if (xqu.Count == 0)
                    {
                        xqu.ItemIndex = -1;
                    }
                    else
                    {
                        xqu.ItemIndex = 0;
                    }
                }

                this.EditItemIndex = -1;
                PxDataSource = xqu;

                this.DataBind();
            }
        }

        /// <summary>
        /// Works in two passes over the query's columns, limited to VisibleFields when that is set.
        /// The first pass reads each editor's text and validates it, collecting errors; any error
        /// shows the edit row again with IsPostUpdate set and writes nothing. Only when every field
        /// passes does the second pass copy values into Fields and post. If the row for
        /// OldValuePrimaryKey is gone, nothing is validated or written and the grid just leaves
        /// edit mode.
        /// </summary>
        private void MyDataGrid_Update(object sender, DataGridCommandEventArgs e)
        {
            this.IsPostUpdate = false;
            if (PxDataSourceIdName != string.Empty)
            {
                PxWebQuery xqu = this.GetPxWebQueryFromName(PxDataSourceIdName);
                xqu.RefreshDataAsInterval();


                if (xqu.FindByIdPK(OldValuePrimaryKey) != -1)
                {

                    ArrayList arr = GetListFromVisibleFields();

                    if (arr == null)
                    {
                        arr = new ArrayList();
                        for (int i = 0; i < xqu.Columns.Count; i++)
                        {
                            arr.Add(xqu.Columns[i].ColumnName.ToString());
                        }
                    }

                    for (int i = 0; i < arr.Count; i++)
                    {
                        // Strips ":width" suffixes so entries compare with column names. The
                        // entries came lower-cased from GetListFromVisibleFields, which matches
                        // the ToLower comparison below.
                        while (arr[i].ToString().IndexOf(":") != -1)
                        {
                            arr[i] = arr[i].ToString().Substring(0, arr[i].ToString().IndexOf(":"));
                        }

                    }

                    aListErrorValidationGrid.Clear();

                    for (int i = 0; i < xqu.Columns.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(VisibleFields))
                            if (arr.IndexOf(xqu.Columns[i].ColumnName.ToLower()) == -1)
                                continue;
                        
                        string strValue = null;

                        // Editor controls carry the column name as their ID, and the control type
                        // decides how the value is read. Drop-down values for query-backed lists
                        // are mapped through GetKeyFromParamWebQuery, and checkboxes are turned
                        // into stored values by GetKeyFromParamCheck.
                        if (e.Item.FindControl(xqu.Columns[i].ColumnName) is Label)
                        {

                            strValue = ((Label)e.Item.FindControl(xqu.Columns[i].ColumnName)).Text;
                        }
                        if (e.Item.FindControl(xqu.Columns[i].ColumnName) is TextBox)
                        {

                            strValue = ((TextBox)e.Item.FindControl(xqu.Columns[i].ColumnName)).Text;
                        }
                        if (e.Item.FindControl(xqu.Columns[i].ColumnName) is DropDownList)
                        {
                            strValue = ((DropDownList)e.Item.FindControl(xqu.Columns[i].ColumnName)).SelectedItem.Value;
                            if (xqu.IsFieldParamWebQuery(xqu.Columns[i].ColumnName))
                                    strValue = xqu.GetKeyFromParamWebQuery(xqu.Columns[i].ColumnName, strValue);
                        }
                        if (e.Item.FindControl(xqu.Columns[i].ColumnName) is CheckBox)
                        {
                            strValue = xqu.GetKeyFromParamCheck(xqu.Columns[i].ColumnName, ((CheckBox)e.Item.FindControl(xqu.Columns[i].ColumnName)).Checked);
                        }

                        string strError = string.Empty;
                        // Empty input goes to IsValidField as an empty string. Param-key fields
                        // are validated on their mapped key, and dates on the text with the grid's
                        // DateFormat.
                        if (string.IsNullOrEmpty(strValue))
                            strError = xqu.IsValidField(xqu.Columns[i].ColumnName, string.Empty, null); //field not mandatory
                        else if (xqu.IsFieldParamKey(xqu.Columns[i].ColumnName))
                            strError = xqu.IsValidField(xqu.Columns[i].ColumnName, xqu.GetKeyFromParamKey(xqu.Columns[i].ColumnName, strValue), null);
                        else if (xqu.IsFieldParamWebQuery(xqu.Columns[i].ColumnName))
                            strError = xqu.IsValidField(xqu.Columns[i].ColumnName, strValue, null); // the list's value is already the key
                        else if (xqu.IsFieldDate(xqu.Columns[i].ColumnName))
                        {

                            string strDate = strValue;
                            // When the culture's date format has no ". " sequence, ". " in the
                            // input is collapsed to "." before validation. ParseDate does the same
                            // before the value is written.
                            if (TallaVel.PxCulture.DateFormat.IndexOf(". ") == -1)
                            {
                                strDate = strDate.Replace(". ", ".");
                            }
                            strError = xqu.IsValidField(xqu.Columns[i].ColumnName, strDate, null, this.DateFormat);
                        }
                        else
                            strError = xqu.IsValidField(xqu.Columns[i].ColumnName, strValue, null);

                        if (!string.IsNullOrEmpty(strError))
                        {
                            aListErrorValidationGrid.Add(new ErrorValidationGrid(xqu.Columns[i].ColumnName, strError));
                        }
                    }
                    // Any error stops the post: IsPostUpdate stays true and the grid rebinds
                    // through PxDataSource with the edit row unchanged. Each field's message
                    // remains available through GetErrorValidationGridFromFieldName.
                    if (aListErrorValidationGrid.Item.Count > 0)
                    {
                        IsPostUpdate = true;
                        PxDataSource = xqu;
                        return;
                    }

                    for (int i = 0; i < xqu.Columns.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(VisibleFields))
                            if (arr.IndexOf(xqu.Columns[i].ColumnName.ToLower()) == -1)
                                continue;
                        
                        string strValue = null;

                        // Labels show values only, including read-only columns, and are not
                        // written back.
                        if (e.Item.FindControl(xqu.Columns[i].ColumnName) is Label)
                        {
                            continue;
                        }
                        if (e.Item.FindControl(xqu.Columns[i].ColumnName) is TextBox)
                        {

                            strValue = ((TextBox)e.Item.FindControl(xqu.Columns[i].ColumnName)).Text;
                        }
                        if (e.Item.FindControl(xqu.Columns[i].ColumnName) is DropDownList)
                        {
                            strValue = ((DropDownList)e.Item.FindControl(xqu.Columns[i].ColumnName)).SelectedItem.Value;
                            if (xqu.IsFieldParamWebQuery(xqu.Columns[i].ColumnName))
                                strValue = xqu.GetKeyFromParamWebQuery(xqu.Columns[i].ColumnName, strValue);
                        }
                        if (e.Item.FindControl(xqu.Columns[i].ColumnName) is CheckBox)
                        {
                            strValue = xqu.GetKeyFromParamCheck(xqu.Columns[i].ColumnName, ((CheckBox)e.Item.FindControl(xqu.Columns[i].ColumnName)).Checked);
                        }

                        // Empty input becomes DBNull, and date columns go through ParseDate, which
                        // throws FormatException on text matching neither accepted format. Other
                        // values are stored as strings. Fields is indexed by column position i,
                        // the same order as xqu.Columns.
                        if (string.IsNullOrEmpty(strValue))
                            xqu.Fields[i] = DBNull.Value;
                        else if (xqu.IsFieldDate(xqu.Columns[i].ColumnName))
                            xqu.Fields[i] = ParseDate(strValue);
                        else
                            xqu.Fields[i] = strValue;

                        
                    }

                    // The key is handed to the query, and bDataGrid_Update is raised before Post,
                    // so xqu_StateChange ignores an sqPost state while this grid is posting.
                    xqu.OldValuePrimaryKey = OldValuePrimaryKey;
                    bDataGrid_Update = true;
                    xqu.Post();
                }
                this.EditItemIndex = -1;
                IsPostUpdate = false;
                PxDataSource = xqu;
            }
        }

        /// <summary>
        /// Case-insensitive lookup of the first error recorded for a field in the last validation
        /// pass. Returns empty when the field passed or no validation has run in this request.
        /// </summary>
        internal string GetErrorValidationGridFromFieldName(string FieldName)
        {
            for (int i = 0; i < aListErrorValidationGrid.Item.Count; i++)
            {
                if (aListErrorValidationGrid.Item[i].aFieldName.ToLower() == FieldName.ToLower())
                {
                    return aListErrorValidationGrid.Item[i].aErrorText;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Refreshes the query and looks up the clicked row by its key text, read from the row's
        /// Label named after the key column.
        /// </summary>
        private void PxSuperGrid_SelectedIndexChanged(object sender, DataGridCommandEventArgs e)
        {

            if (PxDataSourceIdName != string.Empty)
            {


                PxWebQuery xqu = this.GetPxWebQueryFromName(PxDataSourceIdName);





                int curRow = xqu.Columns[xqu.PK_Name].Ordinal;
                string aPrimaryKey = ((Label)e.Item.FindControl(xqu.PK_Name)).Text;
                xqu.RefreshDataAsInterval();
                if (xqu.FindByIdPK(aPrimaryKey) != -1)
                {
                }
            }
        }

        /// <summary>
        /// Refreshes the data and looks up the clicked row by key. It redirects only when the row
        /// is found and an info page is configured.
        /// </summary>
        private void PxSuperGrid_InfoCommand(object sender, DataGridCommandEventArgs e)
        {

            if (PxDataSourceIdName != string.Empty)
            {
                PxWebQuery xqu = this.GetPxWebQueryFromName(PxDataSourceIdName);
                int curRow = xqu.Columns[xqu.PK_Name].Ordinal;
                string aPrimaryKey = ((Label)e.Item.FindControl(xqu.PK_Name)).Text;
                xqu.RefreshDataAsInterval();
                if (xqu.FindByIdPK(aPrimaryKey) != -1)
                {
                    if (PxInfoFormName != string.Empty)
                        this.Page.Response.Redirect(PxInfoFormName);
                }
            }
        }

        private void PxSuperGrid_ItemCommand(object source,
             DataGridCommandEventArgs e)
        {
            eUpdate = e;

        }



        /// <summary>
        /// Subscribed once in OnUpdateView. Whenever the query moves to another row, the grid
        /// repositions and rebinds.
        /// </summary>
        private void xqu_AfterScroll(object sender, EventArgs e)
        {
            OnUpdateView(EventArgs.Empty);
        }

        /// <summary>
        /// Reads a posted form value for a control inside this grid by name, and only on postback.
        /// It scans the form keys for one ending in "$" plus the name that also contains this
        /// grid's ID followed by "$", such as "grid1$ctl03$Price" for name "Price" in grid "grid1",
        /// and returns the first match's value. Returns an empty string when nothing matches, which
        /// is also what an unchecked checkbox gives, since browsers do not post it.
        /// </summary>
        internal string GetValueFromContext(string sName)
        {
            string strName;
            NameValueCollection coll = null;

            if (this.Page.IsPostBack)
            {
                coll = this.Context.Request.Form;
            }

            if (coll != null)
            {
                for (int i = 0; i < coll.AllKeys.Length; i++)
                {
                    if (coll.AllKeys[i].EndsWith("$" + sName))
                    {
                        if (coll.AllKeys[i].IndexOf(this.ID + "$") != -1)
                        {
                            strName = coll.AllKeys[i].ToString();
                            strName = coll[strName];
                            return strName;
                        }
                    }
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Reacts to the query changing state, including changes started outside this grid. sqEdit
        /// or sqInsert positions the grid on the query's current row and makes it the edit row
        /// inline, or redirects to the edit form. An sqPost not caused by MyDataGrid_Update copies
        /// the edit row's raw posted values into the query. An sqCancel not caused by
        /// MyDataGrid_Cancel leaves edit mode, and sqBrowse just rebinds.
        /// </summary>
        private void xqu_StateChange(object sender, EventArgs e)
        {
            string strName = null;

            if (PxDataSourceIdName != string.Empty)
            {
                PxWebQuery xqu = GetPxWebQueryFromName(PxDataSourceIdName);
                if ((xqu.StateQuery == PxWebQuery.eStateQuery.sqEdit) || (xqu.StateQuery == PxWebQuery.eStateQuery.sqInsert))
                {

                    int iRelItemIndex = xqu.RelItemIndex;
                    this.CurrentPageIndex = GetRelCurrentPageIndex(iRelItemIndex);
                    int iSelIndex = GetRelSelectedIndex(iRelItemIndex);
                    this.SelectedIndex = iSelIndex;
                    // The selected row and the edit row are the same row on the current page. A
                    // read-only grid then drops the edit row, so the record is only shown as
                    // selected.
                    this.EditItemIndex = iSelIndex;

                    this.CurrentPageIndex = GetRelCurrentPageIndex(iRelItemIndex);

                    if (PxEditFormName == null || PxEditFormName == "")
                    {
                        if (this.ReadOnly)
                        {
                            this.EditItemIndex = -1;
                        }
                        OnUpdateView(EventArgs.Empty);
                    }
                    else
                    {
                        this.Page.Response.Redirect(PxEditFormName);
                    }
                }

                if ((xqu.StateQuery == PxWebQuery.eStateQuery.sqPost) && !bDataGrid_Update)
                {
                    PxWebQuery xquDest = GetPxWebQueryFromName(PxDataSourceIdName);

                    // The row key is taken from the posted form, not from OldValuePrimaryKey. Only
                    // columns whose control in the current edit row is a TextBox, DropDownList or
                    // CheckBox are read, so EditItemIndex must point at a row of Items.
                    string strPK = GetValueFromContext(xquDest.PK_Name);
                    if (xquDest.FindByIdPK(strPK) != -1)
                    {
                        for (int i = 0; i < xquDest.Columns.Count; i++)
                        {
                            // only the columns edited in the grid's row are in the form
                            Control cEdit = this.Items[this.EditItemIndex].FindControl(xquDest.Columns[i].ColumnName);
                            if (!(cEdit is TextBox || cEdit is DropDownList || cEdit is CheckBox))
                                continue;
                            strName = GetValueFromContext(xquDest.Columns[i].ColumnName);

                            bool bOn = false;
                            if (xquDest.IsFieldParamCheck(xquDest.Columns[i].ColumnName))
                            {
                                // A checked box posts "on". An unchecked box is absent from the
                                // form and reads as empty, so it maps to false before
                                // GetKeyFromParamCheck turns the flag into the stored value.
                                if (strName.ToLower() == "on")
                                    bOn = true;
                                else
                                    bOn = false;
                                strName = xquDest.GetKeyFromParamCheck(xquDest.Columns[i].ColumnName, bOn);
                            }

                            // Empty text becomes DBNull. Query-backed lists map through
                            // GetKeyFromParamWebQuery, and dates go through ParseDate.
                            if (strName == "")
                                xquDest.Fields[i] = DBNull.Value;
                            else if (xquDest.IsFieldParamWebQuery(xquDest.Columns[i].ColumnName))
                                xquDest.Fields[i] = xquDest.GetKeyFromParamWebQuery(xquDest.Columns[i].ColumnName, strName);
                            else if (xquDest.IsFieldDate(xquDest.Columns[i].ColumnName))
                                xquDest.Fields[i] = ParseDate(strName);
                            else
                                xquDest.Fields[i] = strName;
                        }
                    }
                    EditItemIndex = -1;
                    PxDataSource = xquDest;
                }

                if ((xqu.StateQuery == PxWebQuery.eStateQuery.sqCancel) && !bDataGrid_Cancel)
                {
                    PxWebQuery xquDest = GetPxWebQueryFromName(PxDataSourceIdName);

                    this.EditItemIndex = -1;


                    // Same single-item page step-back as in MyDataGrid_Cancel.
                    if (this.Items.Count == 1)
                    {
                        if (this.CurrentPageIndex != 0)
                            this.CurrentPageIndex -= 1;
                    }

                    PxDataSource = xquDest;
                }

                if (xqu.StateQuery == PxWebQuery.eStateQuery.sqBrowse)
                {
                    OnUpdateView(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Subscribed once in OnUpdateView. Rebinds after the query deletes a row.
        /// </summary>
        private void xqu_AfterDelete(object sender, EventArgs e)
        {

            OnUpdateView(EventArgs.Empty);

        }

        /// <summary>
        /// Gets the PxWebQuery from name.
        /// </summary>
        /// <param name="PxDataSourceIdName">Name of the px data source id.</param>
        /// <returns></returns>
        public PxWebQuery GetPxWebQueryFromName(string PxDataSourceIdName)
        {
            // Lookup order: a query handed over by a LoadSenderObject handler; then FindControl on
            // the page's form; then each ContentPlaceHolder directly in the form; then
            // ContentPlaceHolders two levels inside any UpdatePanel directly in the form. The grid
            // registers itself as load sender with queries found in placeholders. Returns null
            // when nothing matches, and the casts throw if a control with that ID is not a
            // PxWebQuery. The parameter hides the property of the same name.
            object sender = null;
            OnLoadSenderObject(ref sender);
            PxWebQuery xqu = (PxWebQuery)sender;
            if (xqu != null)
                return xqu;


            xqu = (PxWebQuery)this.Page.Form.FindControl(PxDataSourceIdName);
            if (xqu == null)
            {
                for (int i = 0; i < this.Page.Form.Controls.Count; i++)
                {
                    if (this.Page.Form.Controls[i] is ContentPlaceHolder)
                    {
                        ContentPlaceHolder cph = (ContentPlaceHolder)this.Page.Form.Controls[i];
                        xqu = (PxWebQuery)cph.FindControl(PxDataSourceIdName);
                        if (xqu != null)
                        {
                            xqu.RegisterLoadObjectSender(this);
                            return xqu;
                        }
                    }
                    if (this.Page.Form.Controls[i] is UpdatePanel)
                    {
                        UpdatePanel up = (UpdatePanel)this.Page.Form.Controls[i];
                        for (int j = 0; j < up.Controls.Count; j++)
                        {
                            Control c = up.Controls[j];
                            for (int k = 0; k < c.Controls.Count; k++)
                            {
                                if (c.Controls[k] is ContentPlaceHolder)
                                {
                                    ContentPlaceHolder cph = (ContentPlaceHolder)c.Controls[k];
                                    xqu = (PxWebQuery)cph.FindControl(PxDataSourceIdName);
                                    if (xqu != null)
                                    {
                                        xqu.RegisterLoadObjectSender(this);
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

        /// <summary>
        /// Date format 
        /// </summary>
        public string DateFormat
        {
            // Format passed to date validation and tried first by ParseDate. Defaults to the
            // localized sDateFormat text when it has not been set.
            get
            {
                string Value = (string)ViewState["DateFormat"];
                if (Value == null)
                {
                    return TallaVel.PxCulture.GetText("sDateFormat");
                }
                else
                    return Value;
            }
            set
            {
                ViewState["DateFormat"] = value;
            }
        }

        // a date typed in DateFormat (or the culture's short date, as the validation reads it)
        private DateTime ParseDate(string Value)
        {
            // Accepts exactly DateFormat or the localized short date format under the current
            // culture. When the culture format lacks ". ", that sequence is first collapsed to "."
            // in the input. DateTime.ParseExact throws FormatException if neither format matches.
            if (TallaVel.PxCulture.DateFormat.IndexOf(". ") == -1)
                Value = Value.Replace(". ", ".");
            return DateTime.ParseExact(Value, new string[] { this.DateFormat, TallaVel.PxCulture.GetText("sDateShortFormat") }, TallaVel.PxCulture.CurrentCulture, System.Globalization.DateTimeStyles.None);
        }

        /// <summary>
        /// Saves the property to session.
        /// </summary>
        /// <param name="PropertyName">Name of the property.</param>
        /// <param name="Value">The value.</param>
        private void SavePropertyToSession(string PropertyName, string Value)
        {
            // The Session key is the control ID, a dot and the property name, such as
            // "grid1.CaptionRC". LoadPropertyFromSession builds the same key.
            string aProp = this.ID + "." + PropertyName;
            this.Page.Session[aProp] = Value;
        }

        /// <summary>
        /// Saves the property to session.
        /// </summary>
        /// <param name="PropertyName">Name of the property.</param>
        /// <param name="Value">The value.</param>
        private void SavePropertyToSession(string PropertyName, bool Value)
        {
            // Bool overload with the same key scheme; LoadBoolPropertyFromSession reads it back.
            string aProp = this.ID + "." + PropertyName;
            this.Page.Session[aProp] = Value;
        }
        #region Load Property From Session
        /// <summary>
        /// Loads the property from session.
        /// </summary>
        /// <param name="PropertyName">Name of the property.</param>
        /// <returns></returns>
        private string LoadPropertyFromSession(string PropertyName)
        {
            string aProp = this.ID + "." + PropertyName;
            // Returns null when nothing is stored, which CaptionRecordCount uses to fall back to
            // the localized caption. The cast throws if a non-string was stored under the key.
            return (string)this.Page.Session[aProp];
        }

        /// <summary>
        /// Loads the bool property from session.
        /// </summary>
        /// <param name="PropertyName">Name of the property.</param>
        /// <returns></returns>
        private bool LoadBoolPropertyFromSession(string PropertyName)
        {
            string aProp = this.ID + "." + PropertyName;
            // Entries that are not present read as false.
            if (this.Page.Session[aProp] == null)
                return false;
            else
                return (bool)this.Page.Session[aProp];
        }
        #endregion
        /// <summary>
        /// Stretches the pager cell across the grid. Controls[0] of a DataGrid is its rendered
        /// table, and the pager row's only cell gets a colspan equal to the cell count of row 1.
        /// The bottom pager is the last row and the top pager the first. Any exception, such as a
        /// table with fewer than two rows, is swallowed so rendering continues.
        /// </summary>
        private void PxSuperGrid_PreRender (object sender, EventArgs e)
        {
            try
            {
                //verifica daca mai exista alte controale de paginare
                DataGrid grdData = (DataGrid)sender;
                if (grdData.AllowPaging && grdData.AutoGenerateColumns == false)
                {
                    Table grdDataStyleObj = (Table)grdData.Controls[0];

                    if (grdData.PagerStyle.Position == PagerPosition.Bottom ||
                        grdData.PagerStyle.Position == PagerPosition.TopAndBottom)
                    {
                        grdDataStyleObj.Rows[grdDataStyleObj.Rows.Count - 1].Cells[0].Attributes.Add(
                            "colspan", grdDataStyleObj.Rows[1].Cells.Count.ToString());
                    }
                    if (grdData.PagerStyle.Position == PagerPosition.Top ||
                        grdData.PagerStyle.Position == PagerPosition.TopAndBottom)
                    {
                        grdDataStyleObj.Rows[0].Cells[0].Attributes.Add(
                            "colspan", grdDataStyleObj.Rows[1].Cells.Count.ToString());
                    }
                }
            }
            catch (Exception)
            {

            }
        }
    }


}
