/*
 * Renders a paged HTML table from one of two sources: a PxWebQuery control found on the page by
 * its ID, or an SQLCoreQuery opened from ConnectString and SQLSelect. On postback, OnInit restores
 * the configuration and paging state from Session, and OnUnload writes it back after every
 * request, so the values carry from one request to the next. OnLoad reads the pager link that
 * caused the postback to set PageIndex. If no fields exist yet, OnLoad also builds the field list
 * from the source's columns, filtered by VisibleFields. Render lets CreateFields handlers change
 * the fields, then picks the horizontal, vertical or multi-column layout, fills a Table through
 * the header, data and pager builders, and writes it unless it is empty and EmptyTableNotVisible
 * is set. The CalculatePageIndex and DrawCell events let a page change which rows are shown and
 * the HTML of each cell.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Drawing;
using System.Text;
using System.Security.Permissions;
using System.Globalization;
using System.Web.UI.Design;
using Component;
namespace TallaVel {
	#region One Grid implementation

	/// <summary>
	/// ParseChildren(true) makes nested markup elements such as HeaderStyle or ItemStyle be read as
	/// property values, not as child controls.
	/// </summary>
	[
		ToolboxData("<{0}:PxSmartGrid runat=server></{0}:PxSmartGrid>"),
		ParseChildren(true), 
		AspNetHostingPermission(SecurityAction.Demand,Level = AspNetHostingPermissionLevel.Minimal),
		AspNetHostingPermission(SecurityAction.InheritanceDemand,Level = AspNetHostingPermissionLevel.Minimal)
	]
	public class PxSmartGrid : WebControl 
	{
		/// <summary>
		/// Horizontal gives one header row plus one table row per record. Vertical gives, for each
		/// record, one two-cell row per field, with the caption on the left and the value on the
		/// right.
		/// </summary>
		public enum enumOrientationHeader : int {Horizontal=0,Vertical=1}
		private const string CRLF = "\r\n";
		#region Private virables
		private bool AllowPaging = true;
		
		/// <summary>
		/// Column definitions in display order; index j in every render loop is the position in
		/// this collection.
		/// </summary>
		private PxSmartGridFields aFields = new PxSmartGridFields();

		string FPxDataSourceIdName = string.Empty;
		string FVisibleFields = string.Empty;
		/// <summary>
		/// Null means not set yet; the DateFormat getter then fills it once from the culture text
		/// "sDateFormat".
		/// </summary>
		string FDateFormat = null;
		int FPageSize = 10;
		/// <summary>
		/// Zero-based; -1 means no page chosen yet, which CalculatePageCount and the SQL builders
		/// turn into 0. Pager links use one-based numbers and OnLoad subtracts 1.
		/// </summary>
		int FPageIndex = -1;
		/// <summary>
		/// -1 until a count is computed; while it is -1, the pager check loop in OnLoad does not
		/// run.
		/// </summary>
		int FPageCount = -1;
		string FConnectString = string.Empty;
		string FSQLSelect = string.Empty;
		/// <summary>
		/// Format pattern whose {0} takes the control ID; with "_n" appended it becomes the
		/// __EVENTTARGET of pager link n, which OnLoad compares against.
		/// </summary>
		string cntPager = "${0}$SmartPager$01";
		/// <summary>
		/// Number of records placed side by side in one table row in the horizontal PxWebQuery
		/// layout; 1 selects the ordinary one-record-per-row layout.
		/// </summary>
		int FMultiColumns = 1;
		enumOrientationHeader FOrientationHeader = enumOrientationHeader.Horizontal;
		string FCaption = string.Empty;
		private TableItemStyle _headerStyle;
		/// <summary>
		/// Widths of the caption cell (left) and the value cell (right) in the vertical layouts.
		/// </summary>
		Unit FLeftColWidth = Unit.Pixel(0);
		Unit FRightColWidth = Unit.Pixel(0);
		bool FEmptyTableNotVisible = false;
		/// <summary>
		/// Reader for the SQL source. InitSQLCoreQuery creates and opens it, the SQL builders close
		/// it after reading all rows, and OnUnload closes it again if it still exists.
		/// </summary>
		Component.SQLCoreQuery quData;

		#endregion

		#region public construction
		public PxSmartGrid()
		{
			AllowPaging = true;
			PageSize = 10;
		}
		#endregion

		public PxSmartGridFields Fields
		{
			set
			{
				aFields = value;
			}
			get
			{
				return aFields;
			}
		}

		#region public properties
		public int FieldCount
		{
			get
			{
				return aFields.Count;
			}
		}

		public int MultiColumns
		{
			set
			{
				FMultiColumns = value;
			}
			get
			{
				return FMultiColumns;
			}
		}
		/// <summary>
		/// Keeps only the ID of the given query control, not the object; GetPxWebQueryFromName
		/// looks the control up by that ID each time it is needed. A control with a null ID leaves
		/// the previous name unchanged, and a null value throws when .ID is read.
		/// </summary>
		public PxWebQuery PxDataSource
		{
			set
			{
				if (value.ID != null)
				{
					this.PxDataSourceIdName = value.ID;
				}
			}
		}
		public string PxDataSourceIdName
		{
			set
			{
				FPxDataSourceIdName = value;
			}
			get
			{
				return FPxDataSourceIdName;
			}
		}

		public string VisibleFields
		{
			set
			{
				FVisibleFields = value;
			}
			get
			{
				return FVisibleFields;
			}
		}

		/// <summary>
		/// Lazily filled from PxCulture the first time it is read, so a value set in markup or
		/// restored from Session takes precedence.
		/// </summary>
		public string DateFormat
		{
			set
			{
				FDateFormat = value;
			}
			get
			{
				if(FDateFormat == null)
				{
					FDateFormat = PxCulture.GetText("sDateFormat");
					return FDateFormat;

				}
				else
					return FDateFormat;
			}
		}
		public int PageSize
		{
			set
			{
				FPageSize = value;
			}
			get
			{
				return FPageSize;
			}
		}
		public int PageIndex
		{
			set
			{
				FPageIndex = value;
			}
			get
			{
				return FPageIndex;
			}
		}		
		public int PageCount
		{
			set
			{
				FPageCount = value;
			}
			get
			{
				return FPageCount;
			}
		}
		/// <summary>
		/// Only the SQL reader is consulted; in PxWebQuery mode, or before a reader has been
		/// opened, this stays false.
		/// </summary>
		public bool HasRows
		{
			get
			{
				bool bHasRows = false;
				if(quData != null && quData.HasRows())
				{
					bHasRows = true;
				}
				return bHasRows;
			}
		}
		#endregion
		#region Common Load Store
		/// <summary>
		/// Every field added here starts visible; FieldParam is the tag chosen by GetFieldParam
		/// (empty for plain values), and a width of 0 leaves the cell width unset.
		/// </summary>
		private void AddField(string aFieldName, string aCaption, string aFieldType, string aFieldParam, bool aVisible, int aFieldWidth)
		{
			PxSmartGridField MyField = new PxSmartGridField();
			MyField.FieldName = aFieldName;
			MyField.Caption = aCaption;
			MyField.FieldType = aFieldType;
			MyField.FieldParam = aFieldParam;
			MyField.Visible = aVisible;
			MyField.FieldWidth = aFieldWidth;
			aFields.Add(MyField);
		}
		// the grid's state is kept in Session per page: another page's grid may have the same ID
		private string SessionKey
		{
			// For example, path "~/Orders.aspx" and ID "Grid1" give the prefix
			// "~/Orders.aspxGrid1", to which each stored property name is appended.
			get { return Page.AppRelativeVirtualPath + this.ID; }
		}
		/// <summary>
		/// Markup values are already applied when Init runs, so on postback each Session entry that
		/// exists overwrites them. Numbers, the enum and the Units were stored as strings by
		/// OnUnload, so they are parsed back here. Units are parsed with the current culture. Style
		/// objects are restored as the stored instances.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// On a first request, leftover Session values from an earlier visit are ignored, so
			// the markup settings win; OnUnload then overwrites the Session entries.
			if (!Page.IsPostBack) return;
			string sKey = SessionKey;

			if (Page.Session[sKey + "PxSmartGridFields"] != null)
			{
				aFields = (PxSmartGridFields)Page.Session[sKey + "PxSmartGridFields"];
			}
			if (Page.Session[sKey + "PxDataSourceIdName"] != null)
			{
				FPxDataSourceIdName = (string)Page.Session[sKey + "PxDataSourceIdName"];
			}
			if (Page.Session[sKey + "VisibleFields"] != null)
			{
				FVisibleFields = (string)Page.Session[sKey + "VisibleFields"];
			}
			if (Page.Session[sKey + "DateFormat"] != null)
			{
				FDateFormat = (string)Page.Session[sKey + "DateFormat"];
			}
			if (Page.Session[sKey + "PageSize"] != null)
			{
				FPageSize = Convert.ToInt32(Page.Session[sKey + "PageSize"]);
			}
			if (Page.Session[sKey + "PageIndex"] != null)
			{
				FPageIndex = Convert.ToInt32(Page.Session[sKey + "PageIndex"]);
			}			
			if (Page.Session[sKey + "PageCount"] != null)
			{
				FPageCount = Convert.ToInt32(Page.Session[sKey + "PageCount"]);
			}
			if (Page.Session[sKey + "HeaderStyle"] != null)
			{
				HeaderStyle = (System.Web.UI.WebControls.TableItemStyle)Page.Session[sKey + "HeaderStyle"];
			}
			if (Page.Session[sKey + "ItemStyle"] != null)
			{
				ItemStyle = (System.Web.UI.WebControls.TableItemStyle)Page.Session[sKey + "ItemStyle"];
			}
			if (Page.Session[sKey + "AlternatingItemStyle"] != null)
			{
				AlternatingItemStyle = (System.Web.UI.WebControls.TableItemStyle)Page.Session[sKey + "AlternatingItemStyle"];
			}
			if (Page.Session[sKey + "PagerStyle"] != null)
			{
				PagerStyle = (System.Web.UI.WebControls.TableItemStyle)Page.Session[sKey + "PagerStyle"];
			}
			if (Page.Session[sKey + "TblStyle"] != null)
			{
				TblStyle = (System.Web.UI.WebControls.TableStyle)Page.Session[sKey + "TblStyle"];
			}
			if (Page.Session[sKey + "OrientationHeader"] != null)
			{
				OrientationHeader = (enumOrientationHeader)Enum.Parse(typeof(enumOrientationHeader), Page.Session[sKey + "OrientationHeader"].ToString());
			}
			if (Page.Session[sKey + "RightColWidth"] != null)
			{
				RightColWidth = Unit.Parse(Page.Session[sKey + "RightColWidth"].ToString(), CultureInfo.CurrentCulture);
			}
			if (Page.Session[sKey + "LeftColWidth"] != null)
			{
				LeftColWidth = Unit.Parse(Page.Session[sKey + "LeftColWidth"].ToString(), CultureInfo.CurrentCulture);
			}
			if (Page.Session[sKey + "EmptyTableNotVisible"] != null)
			{
				EmptyTableNotVisible =Convert.ToBoolean(Page.Session[sKey + "EmptyTableNotVisible"]);
			}
			if (Page.Session[sKey + "MultiColumns"] != null)
			{
				MultiColumns = Convert.ToInt32(Page.Session[sKey + "MultiColumns"]);
			}
		}

		/// <summary>
		/// Runs on every request, including the first, so the next postback's OnInit finds current
		/// values. The reader is closed first because Session only keeps state, not the open
		/// connection. A null FDateFormat is stored as null, which OnInit then skips.
		/// </summary>
		protected override void OnUnload(EventArgs e)
		{
			base.OnUnload (e);
			if(quData!=null) quData.Close();
			string sKey = SessionKey;

			Page.Session[sKey + "PxSmartGridFields"] = aFields;
			Page.Session[sKey + "PxDataSourceIdName"] = FPxDataSourceIdName;
			Page.Session[sKey + "VisibleFields"] = FVisibleFields;
			Page.Session[sKey + "DateFormat"] = FDateFormat;
			Page.Session[sKey + "PageSize"] = FPageSize.ToString();
			Page.Session[sKey + "PageIndex"] = FPageIndex.ToString();
			Page.Session[sKey + "PageCount"] = FPageCount.ToString();

			Page.Session[sKey + "HeaderStyle"] = HeaderStyle;
			Page.Session[sKey + "ItemStyle"] = ItemStyle;
			Page.Session[sKey + "AlternatingItemStyle"] = AlternatingItemStyle;
			Page.Session[sKey + "PagerStyle"] = PagerStyle;
			Page.Session[sKey + "TblStyle"] = TblStyle;
			Page.Session[sKey + "OrientationHeader"] = OrientationHeader.ToString();
			Page.Session[sKey + "RightColWidth"] = RightColWidth.ToString();
			Page.Session[sKey + "LeftColWidth"] = LeftColWidth.ToString();
			Page.Session[sKey + "EmptyTableNotVisible"] = EmptyTableNotVisible.ToString();
			Page.Session[sKey + "MultiColumns"] = MultiColumns.ToString();
		}
		/// <summary>
		/// Runs after OnInit has restored PageCount from Session, so the loop below checks one link
		/// per page of the previous render.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			//Тут будет обработчик для пэйджера
			for(int iLinkIndex=1; iLinkIndex<this.PageCount+1; iLinkIndex++)
			{
				// For example, with ID "Grid1", page link 3 posts target "$Grid1$SmartPager$01_3"
				// and argument "3", which sets PageIndex to 2.
				string QEvent = string.Format("{0}_{1}", cntPagerID() ,iLinkIndex);
				if( Page.Request.Form["__EVENTTARGET"] == QEvent )
				{
					string sEvargument = Page.Request.Form["__EVENTARGUMENT"];
					// The argument is the one-based page number written by CreateLinkForPager; a
					// non-numeric argument makes Convert.ToInt32 throw.
					this.PageIndex = Convert.ToInt32(sEvargument)-1;
				}
			}
			//Создадим структуру полей
			if( FieldCount == 0 )
			{
				//Во первых определим нужно ли создавать структуру колонки
				//по PxDataSource или по тому SQLText который нам предложен
				if( string.IsNullOrEmpty(this.SQLSelect) && string.IsNullOrEmpty(this.ConnectString) )
				{
					// The structure is built only while the collection is empty. On postback the
					// fields restored from Session keep it non-empty, so columns are derived once
					// and then reused. Setting either SQLSelect or ConnectString selects the SQL
					// source.
					CreateStructureOfFields();
				}
				else
				{
					CreateStructureOfFieldsFromSQLCoreQuery();
				}
			}
		}
		#endregion
		#region Pagination
		/// <summary>
		/// Ceiling division of the query's row count by PageSize: for example, 25 rows with
		/// PageSize 10 give 2, plus 1 for the remainder, so 3 pages. bNullRow stays true when the
		/// query control is not found or has no rows. A PageSize of 0 would make the division
		/// throw.
		/// </summary>
		private void CalculatePageCount(ref bool bNullRow)
		{
			PxWebQuery myPxWebQuery = GetPxWebQueryFromName(PxDataSourceIdName);
			bNullRow = true;
			if(myPxWebQuery != null)
			{
				int iCount = myPxWebQuery.Count;
				PageCount = iCount/PageSize;
				if(iCount%PageSize != 0)
				{
					PageCount += 1;
				}
				if(PageIndex == -1)
					PageIndex = 0;

				if(iCount>0)
					bNullRow = false;
			}
		}
		/// <summary>
		/// Same ceiling division as CalculatePageCount, but the count comes from the rows the SQL
		/// builder actually read. It is called after the data rows are built, so CalculatePageIndex
		/// handlers in SQL mode see the PageCount of the previous request.
		/// </summary>
		private void CalculatePageCountForSQLCoreQuery(int iCount)
		{
				PageCount = iCount/PageSize;
				if(iCount%PageSize != 0)
				{
					PageCount += 1;
				}
				if(PageIndex == -1)
					PageIndex = 0;
		}
		
		// calculate for page
		public event CalculatePageIndexEventHandler CalculatePageIndex;
		/// <summary>
		/// All three values are passed by reference. Without a handler they keep their starting
		/// values, so the selected page and the shown page both equal PageIndex.
		/// </summary>
		protected virtual void OnCalculatePageIndex(object sender, EventArgs e, 
														ref int LoadDataFromIndex,  ref int ViewIndex,  ref int PageCount)
		{
			if(CalculatePageIndex != null) CalculatePageIndex(this, e, ref LoadDataFromIndex, ref ViewIndex, ref PageCount);
		}
		#endregion
		#region Events
		public event CreateFieldsEventHandler CreateFields;
		/// <summary>
		/// The collection is passed by reference, so a handler may edit it or replace it; Render
		/// stores whatever comes back into Fields.
		/// </summary>
		protected virtual void OnCreateFields(object sender, EventArgs e, ref PxSmartGridFields Fields)
		{
			 if(CreateFields != null) CreateFields(this, e, ref Fields);
		}
		public event DrawCellEventHandler DrawCell;
		/// <summary>
		/// Value arrives already HTML-encoded or formatted by GetParamData, and whatever the
		/// handler leaves in it is written into the cell as raw HTML.
		/// </summary>
		protected virtual void OnDrawCell(object sender, DataRow DataRow, string FieldName, ref string Value)
		{
			 if(DrawCell != null) DrawCell(this, DataRow, FieldName, ref Value);
		}
		#endregion
		#region Заполнение таблицы грида из объекта PxWebQuery
		/// <summary>
		/// Lowercases the list, splits it on ';', trims each entry and drops duplicates, keeping
		/// first-seen order. For example, "Name; Age:50;name" gives "name" and "age:50". An entry
		/// may carry ":width", which callers split off. Returns null when VisibleFields is empty,
		/// which callers take to mean all columns.
		/// </summary>
		private ArrayList GetListFromVisibleFields()
		{
			ArrayList List;
			string sField;
			int ipos;
			if (string.IsNullOrEmpty(VisibleFields)) return null;

			List = new ArrayList();
			string sVisibleFields = this.VisibleFields.ToLower();
			// Appends a closing ';' when missing, so the loop below also picks up the last entry.
			if (sVisibleFields[sVisibleFields.Length-1].ToString() != ";") sVisibleFields += ";";
			while(sVisibleFields.IndexOf(";") != -1)
			{
				ipos = sVisibleFields.IndexOf(";");
				sField = sVisibleFields.Substring(0, ipos);
				sField = sField.Trim();
				if(List.IndexOf(sField)==-1) List.Add(sField);
				sVisibleFields = sVisibleFields.Substring(ipos+1);
			}
			return List;
		}
		/// <summary>
		/// The checks run in a fixed order and the first match wins, so a field the query reports
		/// as both a key and a date gets "ParamKey". A field matching none gets an empty string and
		/// is rendered as plain encoded text.
		/// </summary>
		private string GetFieldParam(PxWebQuery PxWQuery, string FieldName)
		{
			if (PxWQuery.IsFieldParamKey(FieldName))
			{
				return "ParamKey";
			}
			if (PxWQuery.IsFieldParamWebQuery(FieldName))
			{
				return "ParamWebQuery";
			}
			if (PxWQuery.IsFieldParamCheck(FieldName))
			{
				return "ParamCheck";
			}
			if (PxWQuery.IsFieldParamGreatWebQuery(FieldName))
			{
				return "ParamGreatWebQuery";
			}
			if (PxWQuery.IsFieldParamFlyComboBox(FieldName))
			{
				return "ParamFlyComboBox";
			}
			if (PxWQuery.IsFieldParamLink(FieldName))
			{
				return "ParamLink";
			}
			if (PxWQuery.IsFieldParamDynamicField(FieldName))
			{
				return "ParamDynamicField";
			}
			if (PxWQuery.IsFieldDate(FieldName))
			{
				return "FieldDate";
			}
			if (PxWQuery.IsFieldParamRadioList(FieldName))
			{
				return "ParamRadioList";
			}
			return string.Empty;
		}
		/// <summary>
		/// Turns a raw cell string into cell HTML according to the tag from GetFieldParam.
		/// "ParamKey" and any unknown tag are HTML-encoded, and "ParamCheck" is returned unchanged.
		/// A date is parsed with Convert.ToDateTime under the current culture and reformatted with
		/// DateFormat; an empty date stays empty. The remaining tags are resolved by the query
		/// control's own lookup methods.
		/// </summary>
		private string GetParamData(PxWebQuery PxWQuery, string aCellData, string aFieldParam, string FieldName)
		{
			if ( aFieldParam == "ParamKey" )
			{
				return HttpUtility.HtmlEncode(aCellData);
			}
			if( aFieldParam == "ParamWebQuery")
			{				
				return PxWQuery.GetValueFromParamWebQuery(FieldName ,aCellData);
			}
			if( aFieldParam == "ParamCheck")
			{				
				return aCellData;
			}
			if( aFieldParam == "ParamGreatWebQuery")
			{				
				return PxWQuery.GetValueFromParamGreatWebQueryForGrid(FieldName ,aCellData);
			}
			if( aFieldParam == "ParamFlyComboBox")
			{				
				return PxWQuery.GetValueFromParamFlyComboBox(FieldName ,aCellData);
			}
			if( aFieldParam == "ParamLink")
			{				
				return PxWQuery.GetValueFromParamLinkForGrid(FieldName ,aCellData);
			}
			if( aFieldParam == "ParamDynamicField")
			{				
				return PxWQuery.GetValueFromParamDynamicFieldForGrid(FieldName ,aCellData);
			}
			if ( aFieldParam == "FieldDate" )
			{
				if (!string.IsNullOrEmpty(aCellData))
				{
					return Convert.ToDateTime(aCellData).ToString(this.DateFormat);
				}
				else
				{
					return aCellData;
				}
			}
			if( aFieldParam == "ParamRadioList")
			{				
				return PxWQuery.GetValueFromParamRadioList(FieldName, aCellData);
			}
			return HttpUtility.HtmlEncode(aCellData);
		}
		/// <summary>
		/// With a VisibleFields list, columns follow the list's order, and names not found in the
		/// query's table are skipped silently. Without a list, every column is added in table order
		/// with width 0. Captions come from the DataColumn captions.
		/// </summary>
		private void CreateStructureOfFields()
		{
			PxWebQuery myPxWebQuery = GetPxWebQueryFromName(PxDataSourceIdName);
			if(myPxWebQuery!= null)
			{
				DataTable myTable = myPxWebQuery.DataSource();
				ArrayList List = GetListFromVisibleFields();
				if (List != null)
				{
					//Получим позицию
					int i = -1;
					string sPosName = string.Empty;
					int iFieldWidth = 0;
					for (int j = 0; j < List.Count; j ++)
					{
						sPosName = List[j].ToString();
						iFieldWidth = 0;
                        // Entries look like "name" or "name:width"; the text after the first colon
                        // must be an integer, or Convert.ToInt32 throws.
                        i = sPosName.IndexOf( ":" );


                        if( i != -1)
                        {
                            iFieldWidth = System.Convert.ToInt32(sPosName.Substring(i+1, sPosName.Length-(i+1) ) );
                            sPosName= sPosName.Substring(0, i);
                        }


                        i = myTable.Columns.IndexOf(sPosName);
                        if (i != -1)
                        {
                            string CellType = GetFieldParam(myPxWebQuery, myTable.Columns[i].ColumnName);
                            AddField(myTable.Columns[i].ColumnName, myTable.Columns[i].Caption, myTable.Columns[i].DataType.Name, CellType, true, iFieldWidth);
                        }
					}
				}
				else
				{
					for (int j = 0; j < myTable.Columns.Count; j ++)
					{
						string CellType = GetFieldParam(myPxWebQuery, myTable.Columns[j].ColumnName);
						AddField(myTable.Columns[j].ColumnName, myTable.Columns[j].Caption, myTable.Columns[j].DataType.Name, CellType, true, 0);
					}
				}
			}
		}
		#endregion
		#region Отриисовка передатчика в стилях основного грида
		/// <summary>
		/// Adds an optional caption row spanning all fields, then one header cell per field.
		/// </summary>
		private void GetHeaderTableEx(HtmlTextWriter writer, Table tb)
		{
			int i = -2;
			if (!string.IsNullOrEmpty(Caption) )
			{
				TableRow row = new TableRow();
				// The caption row uses index 0 in its IDs, and data rows start at index 2
				// (iRowCount+2), so the generated IDs of the caption, header and data rows do not
				// collide.
				row.ID = string.Format("{0}_crow{1}_{2}", this.ID, (i+2).ToString(), 0);
				TableCell cell = new TableCell();
				cell.ID = string.Format("{0}_chcell{1}_{2}", this.ID, (i+2).ToString(), 0);
				// A copy of HeaderStyle is centered, so the shared HeaderStyle object itself is
				// not changed.
				TableItemStyle myCSSStyle = new TableItemStyle();
				myCSSStyle.CopyFrom(HeaderStyle);
				myCSSStyle.HorizontalAlign = HorizontalAlign.Center;
				cell.ApplyStyle(myCSSStyle);
				cell.Attributes.Add("colspan", FieldCount.ToString());
				row.Cells.Add(cell);
				cell.Text = string.Format(this.Caption, (i+1));
				tb.Rows.Add(row);
			}

			TableRow myrow = new TableRow();
			myrow.ID = string.Format("{0}_row0", this.ID);
			for(int j=0; j<FieldCount; j++)
			{
				TableCell mycell = new TableCell();
				mycell.ID = string.Format("{0}_cell0_{1}", this.ID, j.ToString());
				mycell.Text = Fields[j].Caption;
				mycell.ApplyStyle(HeaderStyle);

				myrow.Cells.Add(mycell);
				// Set after ApplyStyle, so the field's alignment overrides any alignment in
				// HeaderStyle.
				mycell.HorizontalAlign = Fields[j].Align;
			}
			tb.Rows.Add(myrow);
		}
		/// <summary>
		/// Scans every row of the query's DefaultView and builds table rows only for positions in
		/// the selected page. For example, PageSize 10 and SelectPageIndex 2 give positions 20 to
		/// 29. iCountRow returns the total number of rows scanned, not the number shown; the pager
		/// uses it for its row ID.
		/// </summary>
		private void GetDataTableEx(HtmlTextWriter writer, Table tb, ref int iCountRow)
		{
			PxWebQuery myPxWebQuery = GetPxWebQueryFromName(PxDataSourceIdName);
		   	int iRowCount = 0;
			bool bAlternatingRow = false;
			if (myPxWebQuery != null)
			{
				//Да тут выбирается индекс который не обязательно равен текущей странице PageIndex у, грида 
				int SelectPageIndex = PageIndex;
				int ViewPageIndex = PageIndex;
				int TmpPageCount = PageCount;
				OnCalculatePageIndex(this, EventArgs.Empty, ref SelectPageIndex, ref ViewPageIndex, ref  TmpPageCount);
				// The handler's view index and page count go back into the grid, so the pager
				// shows them, while SelectPageIndex alone decides which data rows are built.
				PageIndex = ViewPageIndex;
				PageCount = TmpPageCount;
				int lowIndex = SelectPageIndex*PageSize;
				int HighIndex = lowIndex+PageSize;
				DataView dvRows = myPxWebQuery.DataSource().DefaultView;
				int iView = 0;
				while(iView < dvRows.Count)
				{
					if((iRowCount >= lowIndex) && (iRowCount < HighIndex ))
					{
						TableRow myrow = new TableRow();
						myrow.ID = string.Format("{0}_row{1}", this.ID, (iRowCount+2).ToString());
						for(int j=0; j<FieldCount; j++)
						{
							TableCell mycell = new TableCell();
							mycell.ID = string.Format("{0}_cell{1}_{2}", this.ID, (iRowCount+2).ToString(), j.ToString());
							if(!bAlternatingRow)
							{
								mycell.ApplyStyle(ItemStyle);
							}
							else
							{
								mycell.ApplyStyle(AlternatingItemStyle);
							}
							myrow.Cells.Add(mycell);
							mycell.HorizontalAlign = Fields[j].Align;
						  //Тут мы можем сделать еще событие которым можно будет перекрыть
						  // поведение вывода содержимого ячеек грида
						  string FValue = string.Empty;
						  string FieldName = Fields[j].FieldName;						  
						  if(string.IsNullOrEmpty(Fields[j].FieldParam))
						  {
							  FValue = HttpUtility.HtmlEncode(dvRows[iView].Row[Fields[j].FieldName].ToString());
						  }
						  else
						  {
							  FValue =  GetParamData(myPxWebQuery, dvRows[iView].Row[Fields[j].FieldName].ToString(), Fields[j].FieldParam, Fields[j].FieldName); 
						  }
						  if( DrawCell != null)
						  {
							  OnDrawCell(this, dvRows[iView].Row,  Fields[j].FieldName, ref FValue);
						  }
						  mycell.Text = FValue;
						}
						tb.Rows.Add(myrow);
					}
					iView++;
					iRowCount ++;
					
					// The toggle runs for every scanned row, including skipped ones, so the
					// shading depends on the absolute row position: row 20 is even and gets
					// ItemStyle.
					if(!bAlternatingRow)
						bAlternatingRow = true;
					else
						bAlternatingRow = false;
				}
			}
			iCountRow = iRowCount;
		}
		/// <summary>
		/// Builds one pager cell with a window of up to ten page links. For example, PageIndex 12
		/// (page 13) of 25 gives the window 11 to 20. The output is a "..." link to page 10, links
		/// 11 to 20 with 13 shown as plain "Page 13", then a "..." link to page 21. The row is
		/// added even when there is only one page.
		/// </summary>
		private void GetPagerTableEx(HtmlTextWriter writer, Table tb, int iCountRow)
		{
			int LowInterval;
			int HighInterval = 0 ;
			TableRow myrow = new TableRow();
			myrow.ID = string.Format("{0}_row{1}", this.ID, (iCountRow+2).ToString());
			TableCell mycell = new TableCell();
			mycell.ID = string.Format("{0}_cell{1}_{2}", this.ID, (iCountRow+2).ToString(), "0");
			StringBuilder strbBuilder = new StringBuilder();
			strbBuilder.Append("&nbsp;");
			GetIntervalForPage(this.PageIndex+1, this.PageCount, out LowInterval, out HighInterval);
			if(LowInterval != 0)
			{
				strbBuilder.Append(this.CreateLinkForPager("...", LowInterval));
				strbBuilder.Append("&nbsp;");
			}
			for(int i = LowInterval+1; i < HighInterval+1; i++)
			{
				if(i != this.PageIndex+1)
				{
					strbBuilder.Append(this.CreateLinkForPager(i.ToString(), i));
				}
				else
				{
					strbBuilder.Append("Page&nbsp;");
					strbBuilder.Append(i.ToString());
				}
				if(i !=this.PageCount) strbBuilder.Append("&nbsp;");
			}
			if(HighInterval != this.PageCount)strbBuilder.Append(this.CreateLinkForPager("...", HighInterval+1));
			mycell.Text = strbBuilder.ToString();
			
			if (MultiColumns == 1)
			{
				mycell.ColumnSpan = FieldCount;
			}
			else
			{
				// The pager spans all cells of a row; in the multi-column layout a row holds
				// FieldCount cells per record slot.
				mycell.ColumnSpan = FieldCount*MultiColumns;
			}			
			myrow.ApplyStyle(PagerStyle);
			myrow.Cells.Add(mycell);			
			tb.Rows.Add(myrow);
		}
		/// <summary>
		/// Moves the one-based page down in steps of 10 while it is above 10, counting the steps
		/// into the low bound. For example, page 10 stays in window 0 to 10, while page 11 gives
		/// low 10 and high 20. The high bound is capped at the page count, so 13 pages give 10 to
		/// 13.
		/// </summary>
		private void GetIntervalForPage(int  iPageIndex, int iPageCount, out int iLowInterval, out int iHighInterval )
		{
			iLowInterval = iHighInterval = 0;
			while(iPageIndex>10)
			{
				iPageIndex-=10;
				iLowInterval++;
			}
			iLowInterval = iLowInterval*10;
			iHighInterval = iLowInterval+10;
			if(iHighInterval>iPageCount)
				iHighInterval = iPageCount;
		}
		#endregion
		//Тут мы заново описываем функции построения таблицы при работе с SQLCoreQuery
		#region Заполнение таблицы грида из объекта SQLCoreQuery
		private void GetDataTableExForSQLCoreQuery(HtmlTextWriter writer, Table tb, ref int iCountRow)
		{			
		   	// Reads the whole forward-only result to count its rows, building table rows only for
		   	// positions in the selected page.
		   	int iRowCount = 0;
			bool bAlternatingRow = false;
			string FValue = string.Empty;
			// Reuses a reader already opened by OnLoad or Render; PageIndex -1 becomes 0 here
			// because in SQL mode no earlier count step sets it.
			if(quData==null) InitSQLCoreQuery();
			if(PageIndex == -1) PageIndex = 0;
			if (quData != null)
			{
				//Да тут выбирается индекс который не обязательно равен текущей странице PageIndex у, грида 
				int SelectPageIndex = PageIndex;
				int ViewPageIndex = PageIndex;
				int TmpPageCount = PageCount;
				OnCalculatePageIndex(this, EventArgs.Empty, ref SelectPageIndex, ref ViewPageIndex, ref  TmpPageCount);
				PageIndex = ViewPageIndex;
				PageCount = TmpPageCount;
				int lowIndex = SelectPageIndex*PageSize;
				int HighIndex = lowIndex+PageSize;
				while(quData.Read())
				{
					if((iRowCount >= lowIndex) && (iRowCount < HighIndex ))
					{
						TableRow myrow = new TableRow();
						myrow.ID = string.Format("{0}_row{1}", this.ID, (iRowCount+2).ToString());
						DataRow dr = null;
						if (DrawCell != null)
						{
							// The DataRow handed to DrawCell is built only when a handler exists;
							// otherwise the handler argument stays null.
							dr = GetEventRow(quData);
						}
						for(int j=0; j<Fields.Count; j++)
						{
							TableCell mycell = new TableCell();
							mycell.ID = string.Format("{0}_cell{1}_{2}", this.ID, (iRowCount+2).ToString(), j.ToString());
							if(!bAlternatingRow)
							{
								mycell.ApplyStyle(ItemStyle);
							}
							else
							{
								mycell.ApplyStyle(AlternatingItemStyle);
							}
							myrow.Cells.Add(mycell);
							mycell.HorizontalAlign = Fields[j].Align;
							FValue = string.Empty;
							string FieldName = Fields[j].FieldName;
							// Unlike the PxWebQuery path, values from SQL are never passed through
							// GetParamData; they are always HTML-encoded text.
							FValue = HttpUtility.HtmlEncode(quData.Fields(FieldName).ToString());
							if( DrawCell != null)
							{
								OnDrawCell(this, dr,  FieldName, ref FValue);
							}
							mycell.Text = FValue;
						}
						tb.Rows.Add(myrow);
					}
					iRowCount ++;
					if(!bAlternatingRow)
						bAlternatingRow = true;
					else
						bAlternatingRow = false;
				}
			}
			iCountRow = iRowCount;
			if(quData!=null) quData.Close();
		}
		/// <summary>
		/// Copies the current reader record into a detached one-row DataTable with every column
		/// typed as string, so DrawCell handlers get a DataRow in both source modes. Values are
		/// read from the quData field.
		/// </summary>
		private DataRow GetEventRow(Component.SQLCoreQuery quSQLData)
		{
			DataTable tDataTable = new DataTable(); 
			tDataTable.Clear();
			DataRow myDataRow = tDataTable.NewRow();
			for(int i = 0; i < quData.FieldCount; i++ )
			{
				string  Name = quData.FieldName(i).ToString();
				myDataRow.Table.Columns.Add(Name, typeof(string));
				myDataRow[Name] =  quData.Fields(Name).ToString();
			}
			return myDataRow;
		}
		/// <summary>
		/// For each record in the page, adds an optional caption row, then one two-cell row per
		/// field. The caption's {0} gets the one-based record number, so record 20 with caption
		/// "Record {0}" shows "Record 21". The shading toggles per field row, not per record.
		/// </summary>
		private void GetDataTableExForSQLCoreQuery_Vertical(HtmlTextWriter writer, Table tb, ref int iCountRow)
		{			
		   	int iRowCount = 0;
			bool bAlternatingRow = false;
			string FValue = string.Empty;
			if(quData==null) InitSQLCoreQuery();
			if(PageIndex == -1) PageIndex = 0;
			if (quData != null)
			{
				//Да тут выбирается индекс который не обязательно равен текущей странице PageIndex у, грида 
				int SelectPageIndex = PageIndex;
				int ViewPageIndex = PageIndex;
				int TmpPageCount = PageCount;
				OnCalculatePageIndex(this, EventArgs.Empty, ref SelectPageIndex, ref ViewPageIndex, ref  TmpPageCount);
				PageIndex = ViewPageIndex;
				PageCount = TmpPageCount;
				int lowIndex = SelectPageIndex*PageSize;
				int HighIndex = lowIndex+PageSize;
				while(quData.Read())
				{
					if((iRowCount >= lowIndex) && (iRowCount < HighIndex ))
					{
						//Тут какой-то текст заголовка
						if (!string.IsNullOrEmpty(Caption) )
						{
							TableRow row = new TableRow();
							row.ID = string.Format("{0}_crow{1}_{2}", this.ID, (iRowCount+2).ToString(), 0);
							TableCell cell = new TableCell();
							cell.ID = string.Format("{0}_chcell{1}_{2}", this.ID, (iRowCount+2).ToString(), 0);
							TableItemStyle myCSSStyle = new TableItemStyle();
							myCSSStyle.CopyFrom(HeaderStyle);
							myCSSStyle.HorizontalAlign = HorizontalAlign.Center;
							cell.ApplyStyle(myCSSStyle);
							cell.Attributes.Add("colspan", "2");
							row.Cells.Add(cell);
							cell.Text = string.Format(this.Caption, (iRowCount+1));
							tb.Rows.Add(row);
						}
						DataRow dr = null;
						if (DrawCell != null)
						{
							dr = GetEventRow(quData);
						}
						for(int j=0; j<Fields.Count; j++)
						{
							TableRow myrow = new TableRow();
							myrow.ID = string.Format("{0}_row{1}_{2}", this.ID, (iRowCount+2).ToString(), j);
							TableCell hcell = new TableCell();
							hcell.ID = string.Format("{0}_hcell{1}_{2}", this.ID, (iRowCount+2).ToString(), j.ToString());
							hcell.Width = LeftColWidth; 
							hcell.ApplyStyle(HeaderStyle);							
							myrow.Cells.Add(hcell);
							hcell.HorizontalAlign = Fields[j].Align;
							hcell.Text = Fields[j].Caption;
							TableCell cell = new TableCell();
							cell.ID = string.Format("{0}_cell{1}_{2}", this.ID, (iRowCount+2).ToString(), j.ToString());
							cell.Width = RightColWidth;
							if(!bAlternatingRow)
							{
								cell.ApplyStyle(ItemStyle);
							}
							else
							{
								cell.ApplyStyle(AlternatingItemStyle);
							}							
							myrow.Cells.Add(cell);
							cell.HorizontalAlign = Fields[j].Align;
							FValue = string.Empty;
							string FieldName = Fields[j].FieldName;
							FValue = HttpUtility.HtmlEncode(quData.Fields(FieldName).ToString());
							if( DrawCell != null)
							{
								OnDrawCell(this, dr,  FieldName, ref FValue);
							}
							cell.Text = FValue;
							tb.Rows.Add(myrow);
							if(!bAlternatingRow)
								bAlternatingRow = true;
							else
								bAlternatingRow = false;
						}
					}
					iRowCount ++;
				}
			}
			iCountRow = iRowCount;
			if(quData!=null) quData.Close();
		}
		/// <summary>
		/// Same vertical layout as the SQL version, but the data comes from the PxWebQuery
		/// DefaultView and each value goes through GetParamData when its field has a tag.
		/// </summary>
		private void GetDataTableEx_Vertical(HtmlTextWriter writer, Table tb, ref int iCountRow)
		{
			PxWebQuery myPxWebQuery = GetPxWebQueryFromName(PxDataSourceIdName);
			StringBuilder sbWhere = new StringBuilder();
		   	int iRowCount = 0;
			bool bAlternatingRow = false;
			if (myPxWebQuery != null)
			{
				//Да тут выбирается индекс который не обязательно равен текущей странице PageIndex у, грида 
				int SelectPageIndex = PageIndex;
				int ViewPageIndex = PageIndex;
				int TmpPageCount = PageCount;
				OnCalculatePageIndex(this, EventArgs.Empty, ref SelectPageIndex, ref ViewPageIndex, ref  TmpPageCount);
				PageIndex = ViewPageIndex;
				PageCount = TmpPageCount;
				int lowIndex = SelectPageIndex*PageSize;
				int HighIndex = lowIndex+PageSize;
				DataView dvRows = myPxWebQuery.DataSource().DefaultView;
				int iView = 0;
				while(iView < dvRows.Count)
				{
					if((iRowCount >= lowIndex) && (iRowCount < HighIndex ))
					{
						//Тут какой-то текст заголовка
						if (!string.IsNullOrEmpty(Caption) )
						{
							TableRow row = new TableRow();
							row.ID = string.Format("{0}_crow{1}_{2}", this.ID, (iRowCount+2).ToString(), 0);
							TableCell cell = new TableCell();
							cell.ID = string.Format("{0}_chcell{1}_{2}", this.ID, (iRowCount+2).ToString(), 0);
							TableItemStyle myCSSStyle = new TableItemStyle();
							myCSSStyle.CopyFrom(HeaderStyle);
							myCSSStyle.HorizontalAlign = HorizontalAlign.Center;
							cell.ApplyStyle(myCSSStyle);
							cell.Attributes.Add("colspan", "2");
							row.Cells.Add(cell);
							cell.Text = string.Format(this.Caption, (iRowCount+1));
							tb.Rows.Add(row);
						}
						for(int j=0; j<FieldCount; j++)
						{
							TableRow myrow = new TableRow();
							myrow.ID = string.Format("{0}_row{1}_{2}", this.ID, (iRowCount+2).ToString(), j);
							TableCell hcell = new TableCell();
							hcell.ID = string.Format("{0}_hcell{1}_{2}", this.ID, (iRowCount+2).ToString(), j.ToString());
							hcell.Width = LeftColWidth; 
							hcell.ApplyStyle(HeaderStyle);							
							myrow.Cells.Add(hcell);
							hcell.HorizontalAlign = Fields[j].Align;
							hcell.Text = Fields[j].Caption;
							TableCell cell = new TableCell();
							cell.ID = string.Format("{0}_cell{1}_{2}", this.ID, (iRowCount+2).ToString(), j.ToString());
							cell.Width = RightColWidth;
							if(!bAlternatingRow)
							{
								cell.ApplyStyle(ItemStyle);
							}
							else
							{
								cell.ApplyStyle(AlternatingItemStyle);
							}							
							myrow.Cells.Add(cell);
							cell.HorizontalAlign = Fields[j].Align;
						    //Тут мы можем сделать еще событие которым можно будет перекрыть
						    // поведение вывода содержимого ячеек грида
						    string FValue = string.Empty;
						    if(string.IsNullOrEmpty(Fields[j].FieldParam))
						    {
							    FValue = HttpUtility.HtmlEncode(dvRows[iView].Row[Fields[j].FieldName].ToString());
						    }
						    else
						    {
							    FValue =  GetParamData(myPxWebQuery, dvRows[iView].Row[Fields[j].FieldName].ToString(), Fields[j].FieldParam, Fields[j].FieldName); 
						    }
						  if( DrawCell != null)
						  {
							  OnDrawCell(this, dvRows[iView].Row,  Fields[j].FieldName, ref FValue);
						  }
						  cell.Text = FValue;
						  tb.Rows.Add(myrow);
						  if(!bAlternatingRow)
							  bAlternatingRow = true;
						  else
							  bAlternatingRow = false;
						}
					}
					iView++;
					iRowCount ++;
				}
			}
			iCountRow = iRowCount;
		}
		

		#endregion
		#region Работа с пэйджером

		/// <summary>
		/// Used both as the postback target prefix checked in OnLoad and, with '$' replaced by '_',
		/// as the HTML ID prefix of the links.
		/// </summary>
		private string cntPagerID()
		{
			return string.Format(cntPager,this.ID);
		}

		/// <summary>
		/// The call to GetPostBackEventReference is made for its side effect of having the page
		/// emit the __doPostBack script; its return value is discarded. The anchor posts the link
		/// target and the page number, which OnLoad reads from __EVENTTARGET and __EVENTARGUMENT.
		/// For example, page 3 renders as "[&amp;nbsp;3&amp;nbsp;]", while "..." gets no spaces.
		/// </summary>
		private string CreateLinkForPager(string TextOfLink, int iLinkIndex)
		{
			StringBuilder sbLink = new StringBuilder();
			Page.ClientScript.GetPostBackEventReference(this, string.Empty);

			sbLink.Append("<a href=\"javascript:__doPostBack('");
			sbLink.Append(cntPagerID());
			sbLink.Append("_");
			sbLink.Append(iLinkIndex.ToString());
			sbLink.Append("','");
			sbLink.Append(iLinkIndex.ToString());
			sbLink.Append("')\" ");
			sbLink.Append(" ID=\"");
			sbLink.Append(cntPagerID().Replace("$","_"));
			sbLink.Append("_");
			sbLink.Append(iLinkIndex.ToString());
			sbLink.Append("\"");
			sbLink.Append(">[");
			if(TextOfLink != "...")sbLink.Append("&nbsp;");
			sbLink.Append(TextOfLink);
			if(TextOfLink != "...")sbLink.Append("&nbsp;");
			sbLink.Append("]</a>");

			return sbLink.ToString();
		}
		#endregion
		#region  Создание объекта для CoreSQLQuery
		/// <summary>
		/// Each call creates and opens a new reader and replaces the field, so a previous reader
		/// should already be closed.
		/// </summary>
		private void InitSQLCoreQuery()
		{
			quData = new Component.SQLCoreQuery();
			quData.ConnectString = this.ConnectString;
			quData.SQLText = this.SQLSelect;
			quData.Open();
		}
		/// <summary>
		/// Leaves the reader open and unread, so Render on the same request finds quData set and
		/// reads from it without opening it again. Captions equal the field names, and no field
		/// gets a tag, so GetParamData is never used for SQL columns.
		/// </summary>
		private void CreateStructureOfFieldsFromSQLCoreQuery()
		{
			InitSQLCoreQuery();

			ArrayList List = GetListFromVisibleFields();
			int iFieldWidth = 0;
			if(List != null)
			{
				//Получим позицию
				int i = -1;
				string sPosName = string.Empty;
				for( int j = 0; j < List.Count; j++)
				{
					sPosName = List[j].ToString();
					iFieldWidth = 0;
					i = sPosName.IndexOf( ":" );
					if( i != -1)
					{
						iFieldWidth = System.Convert.ToInt32(sPosName.Substring(i+1, sPosName.Length-(i+1) ) );
						sPosName= sPosName.Substring(0, i);
					}

					// Field names come from the lowercased VisibleFields list.
					i = quData.IndexOf(sPosName);
					if(i != -1 )
					{
						string CellType = string.Empty;
						AddField(quData.FieldName(i), quData.FieldName(i),quData.FieldType(i).ToString() ,CellType  , true, iFieldWidth);
					}
				}
			}
			else
			{
				for( int j = 0; j < quData.FieldCount; j++)
				{
					string CellType = string.Empty;
					AddField(quData.FieldName(j), quData.FieldName(j),quData.FieldType(j).ToString() ,CellType  , true, iFieldWidth);
				}
			}
		}
		#endregion
		#region Отрисовка собственно переопределение в стандартные  компоненты
		protected override void Render(HtmlTextWriter writer)
		{
			int iCountRow=0;
			bool bNullRow = true;
			// WebControl.Render writes the control's own outer element first; the table built
			// below is written after it, not inside it.
			base.Render(writer);
			PxSmartGridFields myFields = this.Fields;
			// Handlers run before any layout step, so field changes they make apply to this render
			// and are saved to Session in OnUnload.
			this.OnCreateFields(this, EventArgs.Empty, ref myFields);
			this.Fields = myFields;
			Table tb = new Table();
			tb.ID =this.ID;
			tb.ApplyStyle(this.TblStyle);
			// Added on top of TblStyle on every render, so cell borders always collapse.
			tb.Style["border-collapse"] ="collapse";
			if(OrientationHeader == enumOrientationHeader.Horizontal)
			{
				if( string.IsNullOrEmpty(this.SQLSelect) && string.IsNullOrEmpty(this.ConnectString) )
				{
					CalculatePageCount(ref bNullRow);
					if (MultiColumns == 1)
					{
						// When the query has no rows and EmptyTableNotVisible is set, the builders
						// are skipped. The multi-column branch always builds, and only the final
						// check decides whether the table is written.
						if (!(bNullRow && EmptyTableNotVisible) )
						{
							GetHeaderTableEx(writer, tb);
							GetDataTableEx(writer, tb, ref iCountRow);
							GetPagerTableEx(writer, tb, iCountRow);
						}
					}
					else
					{
						GetDataTableEx_MultiColumns(writer, tb, ref iCountRow);
						GetPagerTableEx(writer, tb, iCountRow);
					}
				}
				else
				{
					if(quData==null) InitSQLCoreQuery();
					if(quData!=null && quData.HasRows())
					{
						GetHeaderTableEx(writer, tb);
						GetDataTableExForSQLCoreQuery(writer, tb, ref iCountRow);
						// In SQL mode the row count is known only after the data builder has read
						// every row, so the page count is computed after the rows and before the
						// pager.
						CalculatePageCountForSQLCoreQuery(iCountRow);
						GetPagerTableEx(writer, tb, iCountRow);
						bNullRow = false;
					}
					else
					{
						bNullRow = true;
					}
				}
			}
			else
			{
				//Тут в цикле будет пробежка по таблице и для каждой строки
				//будет создаваться 2 ячейки для хидера и содержимого ячейки
				//и в дальнейшем будет формироваться как бы nвертикальная таблица
				if( string.IsNullOrEmpty(this.SQLSelect) && string.IsNullOrEmpty(this.ConnectString) )
				{
					CalculatePageCount(ref bNullRow);
					if (!(bNullRow && EmptyTableNotVisible) )
					{
						GetDataTableEx_Vertical(writer, tb, ref iCountRow);
						GetPagerTableEx(writer, tb, iCountRow);
					}
				}
				else
				{
					if(quData==null) InitSQLCoreQuery();
					if(quData!=null && quData.HasRows())
					{
						GetDataTableExForSQLCoreQuery_Vertical(writer, tb, ref iCountRow);
						CalculatePageCountForSQLCoreQuery(iCountRow);
						GetPagerTableEx(writer, tb, iCountRow);
						bNullRow = false;
					}
					else
					{
						bNullRow = true;
					}
				}
			}
			// bNullRow covers both sources: no PxWebQuery rows, or no SQL rows.
			if (!(bNullRow && EmptyTableNotVisible) ) tb.RenderControl(writer);
		}
		#endregion
		#region Вспомогательные функции
		/// <summary>
		/// Searches the form's naming container, then each ContentPlaceHolder directly under the
		/// form, then ContentPlaceHolders found two levels below each UpdatePanel directly under
		/// the form. Returns null when nothing matches; a found control of another type makes the
		/// cast throw.
		/// </summary>
		private PxWebQuery GetPxWebQueryFromName(string PxDataSourceIdName)
		{
			PxWebQuery myPxWebQuery = (PxWebQuery)this.Page.Form.FindControl(PxDataSourceIdName);
			if(myPxWebQuery == null)
			{
				for(int i =0; i < Page.Form.Controls.Count; i ++)
				{
                    if (this.Page.Form.Controls[i] is ContentPlaceHolder)
                    {
                        ContentPlaceHolder myCH = (ContentPlaceHolder)this.Page.Form.Controls[i];
                        myPxWebQuery = (PxWebQuery)myCH.FindControl(PxDataSourceIdName);
                        
                        if (myPxWebQuery != null)
                        {
                            return myPxWebQuery;
                        }
                    }
                    if (this.Page.Form.Controls[i] is UpdatePanel)
                    {
                        UpdatePanel before_myUP = (UpdatePanel)this.Page.Form.Controls[i];
                        for (int y = 0; y < before_myUP.Controls.Count; y++)
                        {
                            Control myUP = before_myUP.Controls[y];

                            for(int t = 0; t < myUP.Controls.Count; t ++)
                            {
                                if(myUP.Controls[t] is ContentPlaceHolder)
                                {
                                    ContentPlaceHolder myCH = (ContentPlaceHolder)myUP.Controls[t];
                                    myPxWebQuery = (PxWebQuery)myCH.FindControl(PxDataSourceIdName);

                                    if (myPxWebQuery != null)
                                    {
                                        return myPxWebQuery;
                                    }
                                }
                            }
                        }
                    }
				}
			}

			return myPxWebQuery;
		}
		/// <summary>
		/// Walks up the parents and returns the UniqueID of the nearest ContentPlaceHolder with '$'
		/// replaced by '_', or an empty string when there is none.
		/// </summary>
		private string IsControlInContent()
		{
			Control Parent = this.Parent;
			while(Parent != null)
			{
				if(Parent is ContentPlaceHolder && Parent != null)
				{
					return ((ContentPlaceHolder)Parent).UniqueID.Replace("$", "_").ToString();
				}
				Parent = Parent.Parent;
			}
			return string.Empty;
		}
		#endregion
		#region New layout for propertyes grids comes here
		/// <summary>
		/// Created on first read, so the builders can apply it without null checks. The instance is
		/// stored in Session by OnUnload and restored by OnInit.
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty), Category("Styles"), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content), 
		TypeConverter(typeof(ExpandableObjectConverter)), NotifyParentProperty(true), 
		Bindable(true)]
		public virtual TableItemStyle HeaderStyle
		{
			get
			{
				if (this._headerStyle == null)
				{
					this._headerStyle = new TableItemStyle();
				}
				return this._headerStyle;
			}
			set
			{
				this._headerStyle = value;
			}
		}
		TableItemStyle _ItemStyle;
		[PersistenceMode(PersistenceMode.InnerProperty), Category("Styles"), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content), 
		TypeConverter(typeof(ExpandableObjectConverter)), NotifyParentProperty(true), 
		Bindable(true)]
		public virtual TableItemStyle ItemStyle
		{
			get
			{
				if (this._ItemStyle == null)
				{
					this._ItemStyle = new TableItemStyle();
				}
				return this._ItemStyle;
			}
			set
			{
				this._ItemStyle = value;
			}
		}
		TableItemStyle _AlternatingItemStyle;
		[PersistenceMode(PersistenceMode.InnerProperty), Category("Styles"), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content), 
		TypeConverter(typeof(ExpandableObjectConverter)), NotifyParentProperty(true), 
		Bindable(true)]
		public virtual TableItemStyle AlternatingItemStyle
		{
			get
			{
				if (this._AlternatingItemStyle == null)
				{
					this._AlternatingItemStyle = new TableItemStyle();
				}
				return this._AlternatingItemStyle;
			}
			set
			{
				this._AlternatingItemStyle = value;
			}
		}
		
		TableItemStyle _PagerStyle;
		[PersistenceMode(PersistenceMode.InnerProperty), Category("Styles"), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content), 
		TypeConverter(typeof(ExpandableObjectConverter)), NotifyParentProperty(true), 
		Bindable(true)]
		public virtual TableItemStyle PagerStyle
		{
			get
			{
				if (this._PagerStyle == null)
				{
					this._PagerStyle = new TableItemStyle();
				}
				return this._PagerStyle;
			}
			set
			{
				this._PagerStyle = value;
			}
		}

		TableStyle _TblStyle;
		/// <summary>
		/// One TableStyle holds all the table-level appearance. Render applies it to the Table, and
		/// it is saved to Session as one object; the pass-through properties below read and write
		/// it.
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty), Category("Styles"), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content), 
		TypeConverter(typeof(ExpandableObjectConverter)), NotifyParentProperty(true), 
		Bindable(true)]
		TableStyle TblStyle
		{
			get
			{
				if (this._TblStyle == null)
				{
					this._TblStyle = new TableStyle();
				}
				return this._TblStyle;
			}
			set
			{
				this._TblStyle = value;
			}
		}
		/// <summary>
		/// These members hide WebControl's same-named properties, so values set on them go into
		/// TblStyle rather than the control's own style. DefaultValue is designer metadata only and
		/// sets nothing.
		/// </summary>
		[DefaultValue(0)]
		public virtual int CellPadding
		{
			set
			{
				this.TblStyle.CellPadding = value;
			}
			get
			{
				return this.TblStyle.CellPadding;
			}
		}
		[DefaultValue(2)]
		public virtual int CellSpacing
		{
			set
			{
				this.TblStyle.CellSpacing = value;
			}
			get
			{
				return this.TblStyle.CellSpacing;
			}
		}

		[DefaultValue(1)]
		public virtual Unit BorderWidth
		{
			set
			{
				this.TblStyle.BorderWidth = value;
			}
			get
			{
				return this.TblStyle.BorderWidth;
			}
		}

		[DefaultValue(0)]
		public virtual Color BorderColor
		{
			set
			{
				this.TblStyle.BorderColor = value;
			}
			get
			{
				return this.TblStyle.BorderColor;
			}
		}		

		[DefaultValue(0)]
		public virtual Color BackColor
		{
			set
			{
				this.TblStyle.BackColor = value;
			}
			get
			{
				return this.TblStyle.BackColor;
			}
		}

		[DefaultValue(0)]
		public virtual Color ForeColor
		{
			set
			{
				this.TblStyle.ForeColor = value;
			}
			get
			{
				return this.TblStyle.ForeColor;
			}
		}
		[DefaultValue(300)]
		public virtual Unit Height
		{
			set
			{
				this.TblStyle.Height = value;
			}
			get
			{
				return this.TblStyle.Height;
			}
		}

		[DefaultValue(400)]
		public virtual Unit Width
		{
			set
			{
				this.TblStyle.Width = value;
			}
			get
			{
				return this.TblStyle.Width;
			}
		}
		public virtual GridLines GridLines
		{
			set
			{
				this.TblStyle.GridLines = value;
			}
			get
			{
				return this.TblStyle.GridLines;
			}
		}
		/// <summary>
		/// Exposes the font of TblStyle, so font sub-properties set in markup land on the rendered
		/// table.
		/// </summary>
		public virtual FontInfo Font
		{
			get
			{
				return this.TblStyle.Font;
			}
		}
		public virtual string CssClass
		{
			set
			{
				this.TblStyle.CssClass = value;
			}
			get
			{
				return this.TblStyle.CssClass;
			}
		}
		public virtual string BackImageUrl
		{
			set
			{
				this.TblStyle.BackImageUrl = value;
			}
			get
			{
				return this.TblStyle.BackImageUrl;
			}
		}
		public virtual HorizontalAlign HorizontalAlign
		{
			set
			{
				this.TblStyle.HorizontalAlign = value;
			}
			get
			{
				return this.TblStyle.HorizontalAlign;
			}
		}
		[DefaultValue(0)]
		public virtual BorderStyle BorderStyle
		{
			set
			{
				this.TblStyle.BorderStyle  = value;
			}
			get
			{
				return this.TblStyle.BorderStyle;
			}
		}
		#endregion 
		#region Новые свойствам
		/// <summary>
		/// Setting either this or ConnectString switches OnLoad and Render from the PxWebQuery
		/// source to the SQL source.
		/// </summary>
		public string SQLSelect
		{
			set
			{
				FSQLSelect = value;
			}
			get
			{
				return FSQLSelect;
			}
		}

		public string ConnectString
		{
			set
			{
				FConnectString = value;
			}
			get
			{
				return FConnectString;
			}
		}
		/// <summary>
		/// Ориентация заголовка таблицы грида
		/// указывает каким образом будет формироваться заголовок 
		/// вертикально или горизонтально
		/// </summary>
		public enumOrientationHeader OrientationHeader
		{
			set
			{
				FOrientationHeader = value;
			}
			get
			{
				return FOrientationHeader;
			}
		}
		/// <summary>
		/// Caption для таблицы которая перерисовывается от объекта smart грида
		/// можно использовать тэг {} для пересылки номер страницы 
		/// </summary>
		public string Caption
		{
			set
			{
				FCaption = value;
			}
			get
			{
				return FCaption;
			}
		}

		/// <summary>
		/// Установка константной ширины для левого заголовка
		/// свойства вертикальной таблицы
		/// </summary>
		[DefaultValue(1)]
		public virtual Unit LeftColWidth
		{
			set
			{
				FLeftColWidth = value;
			}
			get
			{
				return FLeftColWidth;
			}
		}

		/// <summary>
		/// Установка константной ширины для правой колонки
		/// свойства вертикальной таблицы
		/// </summary>
		public virtual Unit RightColWidth
		{
			set
			{
				FRightColWidth = value;
			}
			get
			{
				return FRightColWidth;
			}
		}

		/// <summary>
		/// Устанавливает какая видимость у таблицы если она пуста
		/// </summary>
		[DefaultValue(false)]
		public virtual bool EmptyTableNotVisible          // Параметр Not - это собственно TRUE FALSE
		{
			set
			{
				FEmptyTableNotVisible = value;
			}
			get
			{
				return FEmptyTableNotVisible; 
			}
		}
		#endregion

#region Поддержка MultiColumns
		/// <summary>
		/// Each table row takes MultiColumns consecutive records, each filling FieldCount cells.
		/// For example, PageSize 10 and MultiColumns 3 on page 0 give rows of records 0-2, 3-5 and
		/// 6-8. The last row holds record 9 plus two groups of empty cells, because positions 10
		/// and 11 fall outside the page.
		/// </summary>
		private void GetDataTableEx_MultiColumns(HtmlTextWriter writer, Table tb, ref int iCountRow)
		{
			PxWebQuery myPxWebQuery = GetPxWebQueryFromName(PxDataSourceIdName);
			StringBuilder Buffer = new StringBuilder();
		   	int iRowCount = 0;
			bool bAlternatingRow = false;
			if (myPxWebQuery != null)
			{
				//Да тут выбирается индекс который не обязательно равен текущей странице PageIndex у, грида 
                int SelectPageIndex = PageIndex;
                int ViewPageIndex = PageIndex;
                int TmpPageCount = PageCount;
                OnCalculatePageIndex(this, EventArgs.Empty, ref SelectPageIndex, ref ViewPageIndex, ref  TmpPageCount);
                PageIndex = ViewPageIndex;
                PageCount = TmpPageCount;
				int lowIndex = SelectPageIndex*PageSize;
				int HighIndex = lowIndex+PageSize;
				DataView dvRows = myPxWebQuery.DataSource().DefaultView;
				int iView = 0;
				while(iView < dvRows.Count)
				{
					if((iRowCount >= lowIndex) && (iRowCount < HighIndex ))
					{
						TableRow myrow = new TableRow();
						myrow.ID = string.Format("{0}_row{1}", this.ID, (iRowCount+2).ToString());
						for(int j=0; j < this.MultiColumns; j++)
						{
							//Тут мы будем смотреть что касается того, что мы
							//не перешли пределы строки в записях
							//так то сделано выше
							//Теперь нужно проверить условие снаружи для того что бы 
							//зашлепить переход на какое либо значение

							if( !(iRowCount >= lowIndex && iRowCount < HighIndex ) || iView >= dvRows.Count)
							{
								for(int iCellIndex=0; iCellIndex < this.FieldCount; iCellIndex++)
								{
									TableCell mycell = new TableCell();
									mycell.ID = string.Format("{0}_cell{1}_{2}", this.ID, (iRowCount+2).ToString(), j.ToString());
									if(!bAlternatingRow)
									{
										mycell.ApplyStyle(ItemStyle);
									}
									else
									{
										mycell.ApplyStyle(AlternatingItemStyle);
									}
									myrow.Cells.Add(mycell);
								}
							}
							else
							{								
								//Тут нужно сделать так что бы мы пробежали еще и 
								//FieldCount для каждой из строк
								for(int iCellIndex=0; iCellIndex < this.FieldCount; iCellIndex ++)
								{


									TableCell mycell = new TableCell();
									mycell.ID = string.Format("{0}_cell{1}_{2}", this.ID, (iRowCount+2).ToString(), iCellIndex.ToString());
									if(!bAlternatingRow)
									{
										mycell.ApplyStyle(ItemStyle);
									}
									else
									{
										mycell.ApplyStyle(AlternatingItemStyle);
									}
									myrow.Cells.Add(mycell);
									mycell.HorizontalAlign = Fields[iCellIndex].Align;
                                    mycell.Width = (Unit)this.Fields[iCellIndex].FieldWidth;
								  //Тут мы можем сделать еще событие которым можно будет перекрыть
								  // поведение вывода содержимого ячеек грида
								  string FValue = string.Empty;
								  if(string.IsNullOrEmpty(Fields[iCellIndex].FieldParam))
								  {
									  FValue = HttpUtility.HtmlEncode(dvRows[iView].Row[Fields[iCellIndex].FieldName].ToString());
								  }
								  else
								  {
									  FValue =  GetParamData(myPxWebQuery, dvRows[iView].Row[Fields[iCellIndex].FieldName].ToString(), Fields[iCellIndex].FieldParam, Fields[iCellIndex].FieldName); 
								  }
								  if( DrawCell != null)
								  {
									  OnDrawCell(this, dvRows[iView].Row,  Fields[iCellIndex].FieldName, ref FValue);
								  }
								  mycell.Text = FValue; 
								}
							}
							// The row's last slot does not advance here, because the outer loop's
							// own increment below moves past it.
							if(j < (this.MultiColumns-1))
							{
							 iView++;
							 iRowCount ++;
							}
						  }
						  tb.Rows.Add(myrow);
						}
						iView++;
						iRowCount ++;
						// The shading toggles once per outer iteration, so it alternates per table
						// row on the page.
						if(!bAlternatingRow)
							bAlternatingRow = true;
						else
							bAlternatingRow = false;
				}
			}
			// Counts the positions consumed, including empty slots, so it can exceed the number of
			// records; the pager uses it only for its row ID.
			iCountRow = iRowCount;
		}
		#endregion
	}
	#endregion 
}
