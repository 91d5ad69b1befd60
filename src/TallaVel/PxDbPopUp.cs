/*
 * A single server control that renders a clickable image with a hidden, sized div, and serves its
 * own popup data as a JavaScript object literal. In PreRender it registers three embedded scripts
 * as client script blocks. When the page is requested again with the hook query key equal to this
 * control's ID, OnLoad hands the request to ProcessRequest and ends the response, so only data
 * text is returned. GetJSONData first raises LoadData, then either builds the literal from the
 * PxWebQuery named by PxDataSourceIdName or returns the fixed json text. All settings live in
 * ViewState, and a value equal to its default is stored as null.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text;
using System.ComponentModel; // Not needed in a web site project
using System.ComponentModel.Design;  // Not needed in a web site project
using System.Collections; // Not needed in a web site project
using System.Data;
using System.Web;

[assembly: WebResource("TallaVel.Scripts.popup.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.pxdbpopup.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.jquery-1.5.1.min.js", "text/javascript")]

namespace TallaVel
{
    /// <summary>
    /// The popup controls
    /// To get your custom control started, override OnLoad, 
    /// OnPreRender, and Render. OnLoad allows you to get
    /// information about other controls on the page and this 
    /// control. OnPreRender allows you to make any modifications
    /// before showing the output (rendering) and Render is where
    /// you output what you want shown.
    /// </summary>
    [DefaultProperty("Caption"), ToolboxData("<{0}:PxDbPopUp runat=server></{0}:PxDbPopUp>")]

    public class PxDbPopUp : LiteralControl
    {
        /// <summary>
        /// Query-string key checked in OnLoad; its value must equal this control's ID for the
        /// request to be answered with data instead of the page.
        /// </summary>
        private const string constUploadScript = "Hook_To_PxDbPopUp_HttpHandler";

        /// <summary>
        /// Defaults returned by the getters when ViewState holds no entry; the matching setters
        /// store null for these exact values, so defaults never occupy view state.
        /// </summary>
        private const string cNullCaption = "Caption:";
        private const int cNullStateWidth = 300;
        private const int cNullStateHeight = 200;
        private const int cNullStatePageSize = 6;
        private const string cNullBackColor = "#4169e1";
        private const string cNullButtonImageUrl = "images/Unselected.gif";

        /// <summary>
        /// An empty SelectFieldName makes GetFilter return an empty string, and makes
        /// GetJSONDataFromWebQuery send every table row unfiltered.
        /// </summary>
        private string cNullSelectFieldName = string.Empty;
        private const string cNullCaptionSelectField = "Caption:";
        /// <summary>
        /// Default for ValueSelectField; while it stays empty, the L-list loop can only pick a
        /// preselected group through the key lookup.
        /// </summary>
        private string cNullValueSelectField = string.Empty;

        private const int cNullStateTop = 100;
        private const int cNullStateLeft = 100;

        private const string sConstForm = @"<h2>Zvolte meno osoby:</h2><table border=1 name=""""><tr id=""tr0""><TD><img name=""img1"" onclick=""check('tr0')"" src=""images/Selected.gif"" alt=""select row"" /> </TD><td onclick=""check('tr0')"">Peter</td><td onclick=""check('tr0')"">Programátor</td></tr><tr id=""tr1""><TD><img name=""img1"" onclick=""check('tr1')"" src=""images/Selected.gif"" alt=""select row"" /> </TD><td onclick=""check('tr1')"">Juraj</td><td onclick=""check('tr1')"">Maliar</td></tr><tr id=""tr2""><TD><img name=""img1"" onclick=""check('tr2')"" src=""images/Selected.gif"" alt=""select row"" /> </TD><td onclick=""check('tr2')"">Zdeno</td><td onclick=""check('tr2')"">šofér</td></tr></table><input type=""button"" value=""OK2"" onClick=""GetSelRow(0);""><input type=""button"" value=""Storno"" onClick=""Popup.hide('modal');"">";

        private const string jsonCombo = @"{Caption:""Choose a name"",
               Width:300,
               Height:200, 
               Top:100,
               Left:100, 
               ColCount:2,
               RowCount:3,  
               PageSize:6,
               BackColor:""#4169e1"",
               ImgUrl:""images/Unselected.gif"",
               OutIdFieldName:-1,
               OutKompoName:"""",             
               CaptTable: [""Name"",""Profession""],
               SelRowCount:0,
               R: [
                {D:[""Juraj"",""Dentist""]},
                {D:[""Peter"",""Programer""]},
                {D:[""Zdeno"",""Backer""]}] 
               }";

        /// <summary>
        /// Fixed object literal that GetJSONData returns when PxDataSourceIdName is empty. It uses
        /// the same keys GetJSONDataFromWebQuery writes, and its keys are unquoted, so it is
        /// JavaScript object syntax rather than strict JSON.
        /// </summary>
        private const string json = @"{Caption:""Choose a name"",
               Width:300,
               Height:200,
               Top:100,
               Left:100, 
               ColCount:3,
               RowCount:3,  
               PageSize:6,
               BackColor:""#4169e1"",
               ImgUrl:""images/Unselected.gif"",
               OutIdFieldName:-1,
               OutKompoName:"""",             
               CaptTable: [""Name"",""Profession"",""Group""],
               CaptSelField :""Zvoľte skupinu:"", 
               ValueSelField :""Skupina 2."", 
               SelRowCount:2,  
               R: [
                {D:[""Juraj"",""Dentist"",""Skupina 1.""]},
                {D:[""Peter"",""Programer"",""Skupina 1.""]},
                {D:[""Zdeno"",""Backer"",""Skupina 2.""]}],
               L: [  
                 {D:[""1"",""Skupina 1.""]},
                 {D:[""2"",""Skupina 2.""]},]
               }";

        // LiteralControl turns the view state off: the properties below keep theirs
        public PxDbPopUp()
        {
            EnableViewState = true;
        }

        /// <summary>
        /// Gets or sets headline text for the dialog.
        /// </summary>
        public string Caption
        {
            get
            {
                string s = (string)ViewState["Caption"];
                if (s == null)
                {                    
                    return cNullCaption;
                }
                else
                {
                    return s;
                }
            }
            set
            {
                // Assigning the default removes the entry, and the getter then falls back to
                // cNullCaption. Any other text is stored and round-trips through view state.
                if (value != cNullCaption)
                    ViewState["Caption"] = value;
                else
                    ViewState["Caption"] = null;
            }
        }

        /// <summary>
        /// Gets or sets the designer-specified field name that is the popup ID field.
        /// </summary>
        public string OutFieldName
        {
            get
            {
                // Matched case-insensitively against the visible column names to compute
                // OutIdFieldName; with no match the emitted ordinal stays -1.
                string s = (string)ViewState["OutFieldName"];
                if (s == null)
                {
                    return string.Empty;
                }
                else
                {
                    return s;
                }
            }
            set
            {
                ViewState["OutFieldName"] = value;
            }
        }

        /// <summary>
        /// Written only by the OutKomponentName setter and sent unchanged as OutKompoName in the
        /// data literal.
        /// </summary>
        private string OutKompoName
        {
            get
            {
                string s = (string)ViewState["OutKompoName"];
                if (s == null)
                {
                    return string.Empty;
                }
                else
                {
                    return s;
                }
            }
            set
            {
                ViewState["OutKompoName"] = value;
            }
        }

        /// <summary>
        /// Specifies the control to insert popup ID value into.
        /// </summary>
        public object OutKomponentName
        {
            // Converts a target control into an id string. For PxEdit, TextBox, PxMemo and
            // PxComboBox the control's ID is used, prefixed with the ContentPlaceHolder name plus
            // "_" when there is one. For example, placeholder UniqueID "ctl00$Main" and TextBox
            // "txtName" give "ctl00_Main_txtName".
            set
            {
                // The prefix comes from this popup's own ancestor chain, not from the target's, so
                // both controls are assumed to sit in the same placeholder.
                string ContentName = IsControlInContent();
                StringBuilder tmpOutKompoName = new StringBuilder();
                if (!string.IsNullOrEmpty(ContentName))
                {
                    tmpOutKompoName.Append(ContentName + "_");
                }
                if (value is PxEdit)
                {
                    if (string.IsNullOrEmpty(ContentName))
                    {
                        OutKompoName = (value as PxEdit).ID;
                    }
                    else
                    {
                        tmpOutKompoName.Append((value as PxEdit).ID);
                        OutKompoName = tmpOutKompoName.ToString();
                    }
                }
                else
                {
                    if (value is TextBox)
                    {
                        if (string.IsNullOrEmpty(ContentName))
                        {
                            OutKompoName = (value as TextBox).ID;
                        }
                        else
                        {
                            tmpOutKompoName.Append((value as TextBox).ID);
                            OutKompoName = tmpOutKompoName.ToString();
                        }
                    }
                    else
                    {
                        if (value is PxMemo)
                        {
                            if (string.IsNullOrEmpty(ContentName))
                            {
                                OutKompoName = (value as PxMemo).ID;
                            }
                            else
                            {
                                tmpOutKompoName.Append((value as PxMemo).ID);
                                OutKompoName = tmpOutKompoName.ToString();
                            }
                        }
                        else
                        {
                            if (value is PxComboBox)
                            {
                                if (string.IsNullOrEmpty(ContentName))
                                {
                                    OutKompoName = (value as PxComboBox).ID;
                                }
                                else
                                {
                                    tmpOutKompoName.Append((value as PxComboBox).ID);
                                    OutKompoName = tmpOutKompoName.ToString();
                                }
                            }
                            else
                            {
                                // A string is stored verbatim with no placeholder prefix, so the
                                // caller must pass the complete client id. Any other object is
                                // stored through its ToString result.
                                if (value is string)
                                {
                                    OutKompoName = value as string;
                                }
                                else
                                    OutKompoName = value.ToString();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the color used for body style:background-color
        /// </summary>
        public string BackColor
        {
            get
            {
                string s = (string)ViewState["BackColor"];
                if (s == null)
                {
                    return cNullBackColor;
                }
                else
                {
                    return s;
                }
            }
            set
            {
                if (value != cNullBackColor)
                    ViewState["BackColor"] = value;
                else
                    ViewState["BackColor"] = null;
            }
        }

        /// <summary>
        /// Gets or sets horizontal size of popup borders
        /// </summary>
        public int Width
        {
            get
            {
                if (ViewState["Width"] == null)
                {                    
                    return cNullStateWidth;
                }
                else
                {
                    return (int)ViewState["Width"];
                }
            }
            set
            {
                // For example, setting 450 stores 450 and the getter unboxes it with (int).
                // Setting 300 clears the entry, and the getter returns cNullStateWidth, which is
                // also 300.
                if (value != cNullStateWidth)
                    ViewState["Width"] = value;
                else
                    ViewState["Width"] = null;
            }
        }

        /// <summary>
        /// Gets or sets the height of popup borders.
        /// </summary>
        public int Height
        {
            get
            {
                if (ViewState["Height"] == null)
                {                    
                    return cNullStateHeight;
                }
                else
                {
                    return (int)ViewState["Height"];
                }
            }
            set
            {
                if (value != cNullStateHeight)
                    ViewState["Height"] = value;
                else
                    ViewState["Height"] = null;
            }
        }

        /// <summary>
        /// Gets or sets vertical distance of popup borders
        /// from upper edge of view port.
        /// </summary>
        public int Top
        {
            get
            {
                if (ViewState["Top"] == null)
                {                    
                    return cNullStateTop;
                }
                else
                {
                    return (int)ViewState["Top"];
                }
            }
            set
            {
                if (value != cNullStateTop)
                    ViewState["Top"] = value;
                else
                    ViewState["Top"] = null;
            }
        }

        /// <summary>
        /// Gets or sets horizontal distance of popup borders
        /// from left edge of view port.
        /// </summary>
        public int Left
        {
            get
            {
                if (ViewState["Left"] == null)
                {
                    return cNullStateLeft;
                }
                else
                {
                    return (int)ViewState["Left"];
                }
            }
            set
            {
                if (value != cNullStateLeft)
                    ViewState["Left"] = value;
                else
                    ViewState["Left"] = null;
            }
        }

        /// <summary>
        /// Gets or sets maximum nuber of rows
        /// popup can display (at a time).
        /// </summary>
        public int PageSize
        {
            // Only forwarded in the data literal as PageSize; nothing on the server side pages the
            // rows.
            get
            {
                if (ViewState["PageSize"] == null)
                {
                    return cNullStatePageSize;
                }
                else
                {
                    return (int)ViewState["PageSize"];
                }
            }
            set
            {
                if (value != cNullStatePageSize)
                    ViewState["PageSize"] = value;
                else
                    ViewState["PageSize"] = null;
            }
        }

        /// <summary>
        /// Specifies Web Query data source.
        /// </summary>
        public PxWebQuery PxDataSource
        {
            // Keeps just the query's ID, and only while no name is set yet, so a later assignment
            // is ignored. The query object itself is looked up again by name on every data
            // request.
            set
            {
                if (PxDataSourceIdName == string.Empty)
                {
                    PxDataSourceIdName = value.ID;
                }
            }
        }

        /// <summary>
        /// A non-empty name switches GetJSONData from the fixed json to data built from the named
        /// PxWebQuery.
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
                else
                {
                    return s;
                }
            }
            set
            {
                ViewState["PxDataSourceIdName"] = value;
            }
        }

        /// <summary>
        /// Sets all the columns that the popup dialog displays.
        /// Columns are formated for display in popup. Each columum's
        /// caption that corresponds name of that columm is in table [name]_Caption.
        /// Set value of this column in semicolon-delimited format, like so:
        /// name;priezvisko;titul_pred_menom
        /// </summary>
        public string VisibleFields
        {
            // When empty, GetJSONDataFromWebQuery uses every column of the data source in table
            // order.
            get
            {
                string s = (string)ViewState["VisibleFields"];
                if (s == null)
                {
                    return string.Empty;
                }
                else
                {
                    return s;
                }
            }
            set
            {
                ViewState["VisibleFields"] = value;
            }
        }

        /// <summary>
        /// Gets or sets path (URL) for image that serves
        /// as popup trigger.
        /// </summary>
        public string ButtonImageUrl
        {
            get
            {
                string s = (string)ViewState["ButtonImageUrl"];
                if (s == null)
                {
                    return cNullButtonImageUrl;
                }
                else
                {
                    return s;
                }
            }
            set
            {
                if (value != cNullButtonImageUrl)
                    ViewState["ButtonImageUrl"] = value;
                else
                    ViewState["ButtonImageUrl"] = null;
            }
        }

        /// <summary>
        /// Specify name of the field name to match parent's
        /// searched string when calling the popup dialog.
        /// </summary>
        public string SelectFieldName
        {
            // Names the column used to group and filter rows. When it is empty, every row is
            // returned and no filter value is sent to the client script.
            get
            {
                string s = (string)ViewState["SelectFieldName"];
                if (s == null)
                {
                    return cNullSelectFieldName;
                }
                else
                {
                    return s;
                }
            }
            set
            {
                if (value != cNullSelectFieldName)
                    ViewState["SelectFieldName"] = value;
                else
                    ViewState["SelectFieldName"] = null;
            }
        }

        /// <summary>
        /// Gets or sets field value for identifying field with
        /// the caption for listing on popup dialog (the user chooses
        /// string in this column and it's value stored in PopupField
        /// property value.
        /// </summary>
        public string CaptionSelectField
        {
            // Sent as CaptSelField, but only when a FilterValue arrives with the data request.
            get
            {
                string s = (string)ViewState["CaptionSelectField"];
                if (s == null)
                {
                    return cNullCaptionSelectField;
                }
                else
                {
                    return s;
                }
            }
            set
            {
                if (value != cNullCaptionSelectField)
                    ViewState["CaptionSelectField"] = value;
                else
                    ViewState["CaptionSelectField"] = null;
            }
        }

        /// <summary>
        /// Gets or sets the value of input field (CaptionSelectField)
        /// upon which the popup is called directly from website (without
        /// being posted to server.
        /// </summary>
        public string ValueSelectField
        {
            // Compared against select-field values while the L list is built, to find which group
            // and primary key to preselect when the key lookup gave nothing.
            get
            {
                string s = (string)ViewState["ValueSelectField"];
                if (s == null)
                {
                    return cNullValueSelectField;
                }
                else
                {
                    return s;
                }
            }
            set
            {
                if (value != cNullValueSelectField)
                    ViewState["ValueSelectField"] = value;
                else
                    ViewState["ValueSelectField"] = null;
            }
        }

        /// <summary>
        /// OnLoad event
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            // Raises this control's Load event before the hook check, so Load handlers also run on
            // data requests.
            base.OnLoad(e);

            // Check for "hook" that signifies a Form Post Request
            string o_sUploadTag = this.Page.Request.QueryString[constUploadScript];

            // Write out the JSON data for the request
            if (o_sUploadTag == this.ID.ToString())
            {
                // Response.End stops the page lifecycle, so Render never runs and the body holds
                // only what ProcessRequest wrote; in classic ASP.NET it does this by aborting the
                // thread.
                ProcessRequest(this.Context);
                this.Context.Response.End();
            }
        }

        /// <summary>
        /// Writes data only when LoadData=1 is in the query string; otherwise the body stays empty.
        /// The whole string is built before Write, so an exception leaves just "0" in the response.
        /// </summary>
        public void ProcessRequest(System.Web.HttpContext context)
        {

            try
            {
                if (context.Request.QueryString["LoadData"] == "1")
                {
                    // Read from the page request, which is the same request as context when called
                    // from OnLoad.
                    string FilterValue = this.Page.Request.QueryString["FilterValue"];
                    context.Response.Write(GetJSONData(FilterValue));
                    context.Response.Flush();
                }
            }
            catch (System.Exception)
            {
                // A client gets "0" here for any failure, including a missing column name or a
                // failed lookup cast.
                context.Response.Write("0");
                context.Response.Flush();
            }
        }

        public string GetJSONData(string FilterValue)
        {
            // LoadData is raised before PxDataSourceIdName is checked, so handlers can still set
            // the data source, columns or selection for this request.
            OnLoadData(null);  // Nastavim userove premenne

            // With no data source name, the caller always receives the fixed json text, whatever
            // the filter value.
            if (!string.IsNullOrEmpty(PxDataSourceIdName))
            {
                return GetJSONDataFromWebQuery(FilterValue);
            }
            else
            {
                return json;
            }

        }

        /// <summary>
        /// Builds the literal in four stages: header settings, the column list with its captions,
        /// an optional L list of distinct select-field values, then the R rows. Everything after
        /// OutKompoName depends on the query being found.
        /// </summary>
        private string GetJSONDataFromWebQuery(string FilterValue)
        {

            StringBuilder RequestBuilder = new StringBuilder();

            // Strings pass through JavaScriptStringEncode so quotes and backslashes in values
            // cannot end the literal early; numbers are written as they are.
            RequestBuilder.Append("{Caption:\"" + HttpUtility.JavaScriptStringEncode(Caption) + "\",");
            RequestBuilder.Append("\r\nWidth:" + Width.ToString() + ",");
            RequestBuilder.Append("\r\nHeight:" + Height.ToString() + ",");
            RequestBuilder.Append("\r\nTop:" + Top.ToString() + ",");
            RequestBuilder.Append("\r\nLeft:" + Left.ToString() + ",");
            RequestBuilder.Append("\r\nPageSize:" + PageSize.ToString() + ",");
            RequestBuilder.Append("\r\nBackColor:\"" + HttpUtility.JavaScriptStringEncode(BackColor) + "\",");
            RequestBuilder.Append("\r\nOutKompoName:\"" + HttpUtility.JavaScriptStringEncode(OutKompoName) + "\",");

            // Looked up by name on each call through the form, content placeholders and update
            // panels.
            PxWebQuery wqData = GetPxWebQueryFromName(PxDataSourceIdName);

            if (wqData != null)
            {
                // For columns Id, Name and Group with VisibleFields empty, this loop yields
                // "Id;Name;Group;".
                string s_VisibleFields = VisibleFields;
                if (string.IsNullOrEmpty(VisibleFields))
                {
                    int c_Columns = wqData.DataSource().Columns.Count;
                    for (int i = 0; i < c_Columns; i++)
                    {
                        s_VisibleFields += wqData.DataSource().Columns[i].ColumnName.ToString() + ';';
                    }
                }
                string ListColumnName = s_VisibleFields;
                // Guarantees a trailing separator, so the last name is cut off like the others.
                if (ListColumnName[ListColumnName.Length - 1].ToString() != ";") ListColumnName += ";";
                // The result is trimmed, keeps first-seen order and has duplicates removed; its
                // positions define the column order of CaptTable and of each R row.
                ArrayList OrdListColumnName = GetListFromFieldValue(ListColumnName);
                int OutPopUpOrdinal = -1;

                // The last match wins. For visible names "Id;Name;" and OutFieldName "name",
                // OutIdFieldName becomes 1.
                for (int i = 0; i < OrdListColumnName.Count; i++)
                {
                    if (OrdListColumnName[i].ToString().ToLower() == OutFieldName.ToLower())
                        OutPopUpOrdinal = i;
                }

                RequestBuilder.Append("\r\nOutIdFieldName:" + OutPopUpOrdinal.ToString() + ",");

                // ColCount counts distinct visible names, not the table's columns.
                RequestBuilder.Append("\r\nColCount:" + OrdListColumnName.Count.ToString() + ",");
                RequestBuilder.Append("\r\nCaptTable: [");
                for (int i = 0; i < OrdListColumnName.Count; i++)
                {
                    // DataColumn.Caption falls back to ColumnName when no caption was set. A
                    // visible name that is not in the table yields a null column here, and the
                    // exception surfaces as "0" from ProcessRequest.
                    RequestBuilder.Append("\"" + HttpUtility.JavaScriptStringEncode(wqData.DataSource().Columns[OrdListColumnName[i].ToString()].Caption) + "\"");
                    if (i != OrdListColumnName.Count - 1) RequestBuilder.Append(",");
                }
                RequestBuilder.Append(" ],");

                // Sent as ValueSelField unless the filter branch below replaces it.
                string PkFilterValue = "-1";

                // The client's FilterValue is treated as a primary-key value. The L list and the
                // ValueSelField keys are emitted only in this branch.
                if (!string.IsNullOrEmpty(FilterValue) && wqData.DataSource().Columns[SelectFieldName].Ordinal != -1)
                {
                    DataRow[] DataRow = null;

                    // Vytiahne value z pk controlu
                    string KeyValue = wqData.GetValueFromKey(wqData.PK_Name, FilterValue, SelectFieldName);

                    // The client's original value is kept as PkFilterValue before FilterValue is
                    // swapped for the looked-up select-field value. An empty lookup clears
                    // FilterValue so the fallbacks below can fill it.
                    PkFilterValue = FilterValue;

                    if (!string.IsNullOrEmpty(KeyValue)) FilterValue = KeyValue;
                    else
                    {
                        FilterValue = string.Empty;
                    }

                    // All rows are taken, sorted by the select field: "like '%'" for string
                    // columns and "1=1" otherwise. The sort is what lets the first row of each
                    // distinct value be the one emitted.
                    if (wqData.DataSource().Columns[SelectFieldName].DataType == typeof(string))
                        DataRow = wqData.DataSource().Select(SelectFieldName + " like '%'", SelectFieldName);
                    else
                        DataRow = wqData.DataSource().Select("1=1", SelectFieldName);


                    // Each L entry is [primary key, select value] from the first sorted row with
                    // that value. For example, rows (1,"A"), (2,"A"), (3,"B") give two entries,
                    // ["1","A"] and ["3","B"].
                    RequestBuilder.Append("\r\nL: [");
                    int SelRows = DataRow.Length;
                    ArrayList VisbleField = new ArrayList();
                    ArrayList FilterField = new ArrayList();
                    VisbleField.Add(wqData.PK_Name);
                    VisbleField.Add(SelectFieldName);
                    int SelRowCount = 0;
                    string firstvalue = string.Empty;
                    for (int i = 0; i < SelRows; i++)
                    {
                        int FilterFieldOrdinal = wqData.DataSource().Columns.IndexOf(SelectFieldName);
                        if (!FilterField.Contains(DataRow[i].ItemArray.GetValue(FilterFieldOrdinal).ToString()))
                        {
                            // A comma goes before every entry except the first; SelRowCount counts
                            // the entries already written.
                            if (SelRowCount != 0) RequestBuilder.Append(",");
                            RequestBuilder.Append("\r\n{D:[");
                            for (int j = 0; j < VisbleField.Count; j++)
                            {
                                int ColumnOrdinal = wqData.DataSource().Columns.IndexOf(VisbleField[j].ToString());
                                RequestBuilder.Append("\"" + HttpUtility.JavaScriptStringEncode(DataRow[i].ItemArray.GetValue(ColumnOrdinal).ToString()) + "\"");

                                // Vytiahol som PK podla Value
                                if (VisbleField[j].ToString() == SelectFieldName &&
                                    DataRow[i].ItemArray.GetValue(ColumnOrdinal).ToString() == ValueSelectField && string.IsNullOrEmpty(FilterValue))
                                {
                                    // Only when the key lookup produced nothing: the first row
                                    // whose select value equals ValueSelectField supplies both the
                                    // filter value and the PK sent back as ValueSelField.
                                    FilterValue = DataRow[i].ItemArray.GetValue(FilterFieldOrdinal).ToString();
                                    PkFilterValue = DataRow[i].ItemArray.GetValue(wqData.DataSource().Columns.IndexOf(wqData.PK_Name)).ToString();
                                }

                                // Vytiahol som Value podla PK
                                string PKValue = wqData.GetValueFromKey(SelectFieldName, ValueSelectField, wqData.PK_Name);

                                if (j != VisbleField.Count - 1) RequestBuilder.Append(",");
                            }
                            SelRowCount++;
                            // Remembers the first distinct value in sort order, as a last fallback
                            // for filtering R.
                            if (string.IsNullOrEmpty(firstvalue)) firstvalue = DataRow[i].ItemArray.GetValue(FilterFieldOrdinal).ToString();
                            FilterField.Add(DataRow[i].ItemArray.GetValue(FilterFieldOrdinal).ToString());
                            RequestBuilder.Append("]}");
                        }
                    }

                    // If neither the key lookup nor ValueSelectField matched, R is filtered by the
                    // first group rather than by an empty value.
                    if (string.IsNullOrEmpty(FilterValue)) FilterValue = firstvalue;

                    RequestBuilder.Append("],");
                    // SelRowCount equals the number of distinct select-field values written to L.
                    RequestBuilder.Append("\r\nSelRowCount:" + SelRowCount.ToString() + ",");
                    RequestBuilder.Append("\r\nCaptSelField:\"" + HttpUtility.JavaScriptStringEncode(CaptionSelectField) + "\",");
                    // ValueSelField carries a primary-key value: the client's FilterValue, the PK
                    // of the ValueSelectField match, or "-1".
                    RequestBuilder.Append("\r\nValueSelField:\"" + HttpUtility.JavaScriptStringEncode(PkFilterValue) + "\",");
                }
                else
                {
                    // Without a FilterValue, no L, CaptSelField or ValueSelField keys are written;
                    // only SelRowCount 0 is.
                    RequestBuilder.Append("\r\nSelRowCount:0" + ",");
                }

                int Rows = wqData.DataSource().Rows.Count;
                // With no select field, R holds every table row in table order, and RowCount
                // equals the table's row count.
                if (string.IsNullOrEmpty(SelectFieldName))
                {
                    RequestBuilder.Append("\r\nRowCount:" + wqData.DataSource().Rows.Count.ToString() + ",");
                    RequestBuilder.Append("\r\nR: [");
                    for (int i = 0; i < Rows; i++)
                    {
                        RequestBuilder.Append("\r\n{D:[");
                        for (int j = 0; j < OrdListColumnName.Count; j++)
                        {
                            int ColumnOrdinal = wqData.DataSource().Columns.IndexOf(OrdListColumnName[j].ToString());
                            RequestBuilder.Append("\"" + HttpUtility.JavaScriptStringEncode(wqData.DataSource().Rows[i].ItemArray.GetValue(ColumnOrdinal).ToString()) + "\"");
                            if (j != OrdListColumnName.Count - 1) RequestBuilder.Append(",");
                        }
                        RequestBuilder.Append("]}");

                        // Posledny riadok nevkladaj carku.
                        if (i != Rows - 1) RequestBuilder.Append(",");
                    }

                }
                else
                {

                    // Rows are filtered by the resolved FilterValue, sorted by the select field,
                    // and emitted with the visible columns in OrdListColumnName order.
                    DataRow[] DataRow = null;
                    string KeyValue = FilterValue;
                    // For string columns, single quotes are doubled and LIKE without wildcards
                    // acts as equality, so "O'Brien" becomes like 'O''Brien'. For other types, an
                    // empty value gives no rows, and any other value is placed unquoted after "=",
                    // for example "GroupId = 5".
                    if (wqData.DataSource().Columns[SelectFieldName].DataType == typeof(string))
                        DataRow = wqData.DataSource().Select(SelectFieldName + " like '" + (KeyValue ?? string.Empty).Replace("'", "''") + "'", SelectFieldName);
                    else if (string.IsNullOrEmpty(KeyValue))
                        DataRow = new DataRow[0];
                    else
                        DataRow = wqData.DataSource().Select(SelectFieldName + " = " + KeyValue, SelectFieldName);

                    RequestBuilder.Append("\r\nRowCount:" + DataRow.Length.ToString() + ",");
                    RequestBuilder.Append("\r\nR: [");
                    for (int i = 0; i < DataRow.Length; i++)
                    {
                        // A comma goes before every row except the first, so the array has no
                        // trailing comma.
                        if (i != 0) RequestBuilder.Append(",");
                        RequestBuilder.Append("\r\n{D:[");
                        for (int j = 0; j < OrdListColumnName.Count; j++)
                        {
                            int ColumnOrdinal = wqData.DataSource().Columns.IndexOf(OrdListColumnName[j].ToString());
                            RequestBuilder.Append("\"" + HttpUtility.JavaScriptStringEncode(DataRow[i].ItemArray.GetValue(ColumnOrdinal).ToString()) + "\"");
                            if (j != OrdListColumnName.Count - 1) RequestBuilder.Append(",");
                        }
                        RequestBuilder.Append("]}");
                    }
                }
                // Closes the R array and the outer object opened with "{Caption:".
                RequestBuilder.Append("]}");
            }

            return RequestBuilder.ToString();

        }

        /// <summary>
        /// Vrati pole fieldnames separated ";"
        /// </summary>
        /// <returns>ArrayList</returns>
        private ArrayList GetListFromFieldValue(string sFieldValue)
        {
            // Null or empty input returns null. "a; b;a" gives [a, b], and "a;;b" gives [a, "",
            // b], because an empty segment is kept once like any other name.
            if (string.IsNullOrEmpty(sFieldValue)) return null;

            ArrayList LColumnName = new ArrayList();
            string s;
            int n;

            string spom = sFieldValue;
            if (spom[spom.Length - 1].ToString() != ";") spom += ";";
            while (spom.IndexOf(";") != -1)
            {
                n = spom.IndexOf(";");
                s = spom.Substring(0, n);
                s = s.Trim();
                // ArrayList.IndexOf compares case-sensitively, so "Name" and "name" both stay in
                // the list.
                if (LColumnName.IndexOf(s) == -1) LColumnName.Add(s);
                spom = spom.Substring(n + 1);
            }

            return LColumnName;
        }

        /// <summary>
        /// Returns "-1" when a select field is set, otherwise empty; this becomes the third
        /// argument of the client LoadDataFSCS call.
        /// </summary>
        private string GetFilter()
        {
            if (!string.IsNullOrEmpty(SelectFieldName))
            {
                return "-1";
            }
            return string.Empty;
        }

        /// <summary>
        /// Wraps the URL of an embedded resource in a script tag; the name must match one of the
        /// WebResource attributes declared for the assembly.
        /// </summary>
        private string GetJSScriptPopUp(string PathResource)
        {
            StringBuilder sScriptFormSubmit = new StringBuilder();
            sScriptFormSubmit.Append("\r\n<script type='text/javascript' src='");
            // e.g., http://localhost:1290/tallavel/webresource.axd?d=1Ka9rUh1NfrXQWbukV....
            string s = this.Page.ClientScript.GetWebResourceUrl(GetType(), PathResource).ToString();

            sScriptFormSubmit.Append(s);

            sScriptFormSubmit.Append("'>\r\n</script>\r\n");
            return sScriptFormSubmit.ToString();
        }

        private void SetJSLinkPopUpToWeb(string PathResource)
        {
            // The header script element is added once, keyed by a control ID equal to the resource
            // name.
            if (this.Page.Header.FindControl(PathResource) == null)
            {
                HtmlGenericControl JSScriptFormSubmit = new HtmlGenericControl();
                JSScriptFormSubmit.ID = PathResource;
                JSScriptFormSubmit.TagName = "script";
                JSScriptFormSubmit.Attributes.Add("type", "text/javascript");
                JSScriptFormSubmit.Attributes.Add("src", this.Page.ClientScript.GetWebResourceUrl(GetType(), "PxChart.FusionCharts.FusionCharts.js").ToString());
                this.Page.Header.Controls.Add(JSScriptFormSubmit);
            }
        }

        /// <summary>
        /// RegisterClientScriptBlock ignores a second block with the same type and key, so several
        /// popups on one page still emit each script once.
        /// </summary>
        private void RegisterJSScriptPopUp(string PathResource)
        {
            if (!this.Page.ClientScript.IsClientScriptBlockRegistered(PathResource))
            {
                this.Page.ClientScript.RegisterClientScriptBlock(
                    GetType(), PathResource, GetJSScriptPopUp(PathResource));
            }

        }

        /// <summary>
        /// Blocks are output in registration order: popup.js, then pxdbpopup.js, then jQuery. The
        /// returned empty string is not used.
        /// </summary>
        private string GetAllJSScriptPopUp()
        {
            RegisterJSScriptPopUp("TallaVel.Scripts.popup.js");
            RegisterJSScriptPopUp("TallaVel.Scripts.pxdbpopup.js");
            RegisterJSScriptPopUp("TallaVel.Scripts.jquery-1.5.1.min.js");

            return string.Empty;
        }

        /// <summary>
        /// Registration happens in PreRender, before the page writes its script blocks. On hook
        /// requests it never runs, because OnLoad has already ended the response.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            GetAllJSScriptPopUp();
        }

        private string GetFinalJSScriptDbPopUp()
        {
            // Sposob, ako ziskat url z resourcov
            string sImgPath = this.Page.ClientScript.GetWebResourceUrl(GetType(), "PxUploader.uploadobj.cancel.png").ToString();
            // If "~/" is still present in the resolved path, the first two characters are dropped,
            // so "~/Pages/A.aspx" becomes "Pages/A.aspx".
            string sPath = this.Page.ResolveUrl(this.Page.AppRelativeVirtualPath);
            if (sPath.IndexOf("~/") != -1) sPath = sPath.Substring(2);

            StringBuilder sScriptFormSubmit = new StringBuilder();

            string sFilter = GetFilter();

            // Passes the control ID that OnLoad compares with the hook value, the page path and
            // the GetFilter result to the client LoadDataFSCS function.
            string LoadDataFSCS = "LoadDataFSCS('" + this.ID.ToString() + "','" + sPath + "','" +
                                    sFilter + "')";

            sScriptFormSubmit.Append("<img name=\"img1\" src=\"" + ButtonImageUrl +
                        "\" onclick=\"" + LoadDataFSCS + "\" style=\"vertical-align:middle;\"/>\r\n");
            // The div id is "px_modal01_" plus the control ID, so each popup on a page gets its
            // own container. It starts hidden, sized from Width and Height in pixels.
            sScriptFormSubmit.Append("<div id=\"px_modal01_" +
                        this.ID.ToString() + "\" style=\"border:1px solid black;  padding:0px; font-size:100%; text-align:center;display:none;width:" +
                         Width.ToString() + "px;height:" + Height.ToString() + "px;\">\r\n");
            sScriptFormSubmit.Append("</div>\r\n");

            return sScriptFormSubmit.ToString();
        }

        /// <summary>
        /// The markup is built at render time, so property changes made up to rendering are
        /// reflected; LiteralControl.Render then writes Text as it is.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            StringBuilder JSScript = new StringBuilder();
            StringBuilder htmlCommands = new StringBuilder();

            htmlCommands.Append("\r\n<!-- START Code Block for PxDbPopUp -->\r\n");
            htmlCommands.Append(GetFinalJSScriptDbPopUp());
            htmlCommands.Append("\r\n<!-- STOP Code Block for PxDbPopUp -->\r\n");

            this.Text = htmlCommands.ToString();

            base.Render(writer);
        }

        /// <summary>
        /// Looks in order at the form's own naming scope, then each ContentPlaceHolder directly in
        /// the form, then placeholders two levels inside UpdatePanels that sit directly in the
        /// form. It returns null when none has the name. A found control that is not a PxWebQuery
        /// makes the cast throw.
        /// </summary>
        private PxWebQuery GetPxWebQueryFromName(string PxDataSourceIdName)
        {
            PxWebQuery Data = (PxWebQuery)this.Page.Form.FindControl(PxDataSourceIdName);
            if (Data == null)
            {
                // Reached only when the form-level FindControl missed, because a control inside a
                // placeholder lives in that placeholder's naming scope.
                for (int i = 0; i < this.Page.Form.Controls.Count; i++)
                {
                    // contentplaceholder
                    if (this.Page.Form.Controls[i] is ContentPlaceHolder)
                    {
                        ContentPlaceHolder cphData1 = (ContentPlaceHolder)this.Page.Form.Controls[i];
                        Data = (PxWebQuery)cphData1.FindControl(PxDataSourceIdName);
                        if (Data != null)
                        {
                            return Data;
                        }
                    }

                    // updatepanel
                    if (this.Page.Form.Controls[i] is UpdatePanel)
                    {
                        // Only the children of an UpdatePanel's direct children are inspected,
                        // which matches the panel's content template container holding the
                        // placeholder.
                        UpdatePanel up = (UpdatePanel)this.Page.Form.Controls[i];
                        for (int j = 0; j < up.Controls.Count; j++)
                        {
                            Control c = up.Controls[j];
                            for (int k = 0; k < c.Controls.Count; k++)
                            {
                                if (c.Controls[k] is ContentPlaceHolder)
                                {
                                    ContentPlaceHolder cphData1 = (ContentPlaceHolder)c.Controls[k];
                                    Data = (PxWebQuery)cphData1.FindControl(PxDataSourceIdName);
                                    if (Data != null)
                                    {
                                        return Data;
                                    }

                                }
                            }
                        }

                    }
                }
            }
            return Data;
        }

        /// <summary>
        /// Returns the nearest ContentPlaceHolder ancestor's UniqueID with "$" turned into "_", for
        /// example "ctl00$MainContent" becomes "ctl00_MainContent", or empty when there is none.
        /// </summary>
        private string IsControlInContent()
        {
            Control temp = this.Parent;
            while (temp != null)
            {
                if (temp is System.Web.UI.WebControls.ContentPlaceHolder)
                {
                    return ((ContentPlaceHolder)temp).UniqueID.Replace("$", "_").ToString();
                }
                temp = temp.Parent;
            }
            return string.Empty;
        }

        /// <summary>
        /// Occurs when the control is about to load the data 
        /// in order to render it's popup window.
        /// </summary>
        public event LoadDataEventHandler LoadData;

        /// <summary>
        /// Raises the OnLoadData event
        /// </summary>
        protected virtual void OnLoadData(EventArgs e)
        {
            // Raised with null arguments from GetJSONData on every data request; with no
            // subscribers it does nothing.
            if (LoadData != null)
                LoadData(this, e);
        }
    }
}
