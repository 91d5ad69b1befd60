/*
 * Builds a composite web control that shows a PxWebQuery's repeated field groups as stacked rows.
 * The repeated columns are named by a base name plus a row number, such as CITY1 and CITY2. While
 * the query is in Insert or Edit state each row gets editors; in other states it gets labels.
 * CreateChildControls reads the base names and row limit from the query's parameters and keeps the
 * row numbers to show in the ViewState list TableView. It then builds a panel of HTML table
 * literals and child controls whose IDs join base name and row number. Insert and delete image
 * buttons bubble commands to OnBubbleEvent, which raises Click; the handler attached in the
 * constructor changes TableView and rebuilds the children, while handlers attached through
 * PxDataSource validate and write posted values into the query or rebuild rows when its state or
 * record changes.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.ComponentModel.Design;
using System.Collections;
using System.ComponentModel.Design.Serialization;
using System.Collections.Specialized;

namespace TallaVel
{
    /// <summary>
    /// A PxGreatRepeater control is if more the PxEdit, PxComboBox  every another type fields 
    /// from the PxWebQuery. A PxGreatRepeater control is a composite control.
    /// </summary>
    public class PxGreatRepeater : System.Web.UI.WebControls.CompositeControl
    {
        /// <summary>
        /// Text of the first item put into every combo box; BeforePost and GetValue treat a posted
        /// value equal to it like an empty one, so it is never written into a field as data.
        /// </summary>
        const string sZvolteHodnotu = "Zvoľte hodnotu";

        /// <summary>
        /// Occurs when the insert or delete button is pressed.
        /// </summary>
        public event System.EventHandler Click;

        /// <summary>
        /// determines whether they begins new group controls a table (<TABLE>)
        /// </summary>
        public bool TableBegin = false;
        /// <summary>
        /// determines whether they end group controls a table (</TABLE>)
        /// </summary>
        public bool TableEnd = false;
        // the editors read the posted form only when the page was already in edit, not when the query has just changed its state
        private bool bFromForm = true;

        /// <summary>
        /// Constructor default
        /// </summary>
        public PxGreatRepeater()
        {
            // Default button letters, stored upper-cased in ViewState through the setter like the
            // other settings of this control.
            PxVisibleButtons = "PMC";
            // Subscribed in the constructor, so this handler is the first on the event and has
            // already changed TableView and rebuilt the rows before any handler the page adds
            // later runs.
            this.Click += new System.EventHandler(this.PxGreatRepeater_Click);
            // Width in pixels; CreateChildControls copies it into the panel and into both HTML
            // tables, and an empty label takes a third of it.
            this.Width = 300;
        }

        /// <summary>
        /// FieldNames are defined for the GreatRepeater  
        /// they are magnitude PxEdits, PxComboBox, PxFlyComboBox, PxJSDatePicker ..
        /// </summary>
        /// <example> 
        /// test_int; test_date; test_chkbox; company_id; company_id
        /// A PxGreatRepeater control will contain the five controls and in every 
        /// first will be Caption
        /// in every next lines will be only control
        /// </example>
        private string EditAllFieldNames
        {
            get
            {
                // Holds the upper-cased, semicolon-separated base field names that
                // InitializationComponent loads from the query; before that it is an empty string.
                string r = (string)ViewState["EditAllFieldNames"];
                return (r == null) ? string.Empty : r; // default value
            }
            set
            {
                // Stored upper-cased, so every column name built from it, such as CITY plus a row
                // id, is upper case too.
                ViewState["EditAllFieldNames"] = value.ToUpper();
            }
        }
        /// <summary>
        /// Number of lines to display the PxGreatRepeater
        /// </summary>
        private int MaxCountRepeat
        {
            get
            {
                string r = (string)ViewState["MaxCountRepeat"];
                // Kept as a string in ViewState; with nothing stored one row is allowed, so
                // GetNewIdForTableView can still add row 1 on a fresh control.
                return (r == null) ? 1 : Convert.ToInt32(r); // default value
            }
            set
            {
                ViewState["MaxCountRepeat"] = value.ToString();
            }
        }

        /// <summary>
        /// Name of the field from the PxWebQurey whick listen events: "Click" a "Click_nbDelete"
        /// </summary>
        public string FieldName
        {
            get
            {
                string r = (string)ViewState["FieldName"];
                return (r == null) ? string.Empty : r; // default value
            }
            set
            {
                // Stored upper-cased; it names the query column whose caption becomes the header
                // and whose parameters supply the field list and the row limit.
                ViewState["FieldName"] = value.ToUpper();
            }
        }
              
        /// <summary>
        /// If is the EditAllFieldNames (returns the ArrayList all defined field names
        /// </summary>
        private ArrayList EditAllFieldNamesToArrayList()
        {
            // Splits EditAllFieldNames on ';' into an ArrayList of trimmed names, in their stored
            // order.
            ArrayList r = new ArrayList();
            int i;
            string nm;
            string s = EditAllFieldNames;
            // The list must not be empty here; a trailing ';' is added only when missing, so
            // afterwards every name is followed by exactly one separator.
            if (s[s.Length - 1].ToString() != (";")) s += ";";
            while (s.IndexOf(";") != -1)
            {
                i = s.IndexOf(";");
                // Length i - 1 drops the character just before each ';': "CITY1;ZIP1" becomes
                // "CITY1;ZIP1;" and yields CITY and then ZIP.
                nm = s.Substring(0, i - 1);
                nm = nm.Trim();
                r.Add(nm);
                // Continues after the separator, so the loop ends once no ';' is left in the
                // remainder.
                s = s.Substring(i + 1);
            }
            return r;
        }

        /// <summary>
        /// Event PxGreatRepeater if occur.
        /// </summary>
        void PxGreatRepeater_Click(object sender, System.EventArgs e)
        {
            // Bubbled button clicks arrive here with the CommandEventArgs of the ImageButton,
            // whose argument is "nbInsert" for the insert button and the row id for a delete
            // button.
            CommandEventArgs newargs = e as CommandEventArgs;
            string sCommandName = newargs.CommandName.ToString();
            string sCommandArgument = newargs.CommandArgument.ToString();
            short i;

            // A button press for the entry of the new record
            if (sCommandName == "Click")
            {
                // Adds the smallest free row number up to MaxCountRepeat; once the limit is
                // reached the insert click changes nothing.
                GetNewIdForTableView();
            }
            // A button press for the deleting the record
            if (sCommandName == "Click_nbDelete")
            {
                if (TableDelete == null) TableDelete = new ArrayList();

                // The argument is the row id of the pressed delete button; removing it from
                // TableView hides the row, and BeforePost later sets that row's fields to DBNull.
                for (i = 0; i < TableView.Count; i++)
                {
                    if (TableView[i].ToString() == sCommandArgument)
                    {
                        TableView.RemoveAt(i);
                    }
                }
                // After delete the record sets all values in combobox
                ClearValueToFlyComboBox(sCommandArgument);
            }
            // Recreation of the controls the PxGreatRepeater
            // The event "Click" in the PxComboBox, PxEditCurrency, PxEditInteger, PxEditDecimal, PxJSDatePicker
            // controls will be handled after that
            Controls.Clear();
            // Clearing the children and building them again lets CreateChildControls run on the
            // changed TableView; bFromForm is still true, so the remaining editors keep their
            // posted values.
            RecreateChildControls();
        }

        /// <summary>
        /// Sets all values in combobox to null which have the name or number sender 
        /// in the end field name and whose field values are stored in another dataset
        /// </summary>
        private void ClearValueToFlyComboBox(string IdFlyCmb)
        {
            // Gets the PxWebQuery
            PxWebQuery Dso = GetPxWebQueryFromName(this.PxDataSourceIdName);
            // Gets all field names 
            ArrayList ArrFieldNames = EditAllFieldNamesToArrayList();
            // Filled only for fly combo fields, from the query's parameter for that field.
            ArrayList ArrKeyFields = null;

            int i;
            // Goes over all field names
            for (i = 0; i < ArrFieldNames.Count; i++)
            {
                // Fly combo columns are named base name plus row id, e.g. CUST plus "2" gives
                // CUST2; only such columns of the deleted row are touched.
                if (Dso.IsFieldParamFlyComboBox(ArrFieldNames[i].ToString() + IdFlyCmb))
                {
                    // The query supplies the key fields tied to that fly combo field; each is set
                    // to DBNull in the current record so the deleted row leaves no key value
                    // behind.
                    ArrKeyFields = Dso.GetKeyFieldsParamFlyComboBox(ArrFieldNames[i].ToString() + IdFlyCmb);
                    int iMxCnReps = MaxCountRepeat;
                    for (int j = 1; j < MaxCountRepeat + 1; j++)
                    {
                        for (int k = 0; k < ArrKeyFields.Count; k++)
                        {
                            Dso.Fields[ArrKeyFields[k].ToString()] = DBNull.Value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a new identificator in table of integers from the 1.
        /// </summary>
        private void GetNewIdForTableView()
        {
            // Searches upward from 1 for the first number found in neither TableView nor
            // TableDelete; ids are stored as strings, so both lookups compare text.
            int iValue = 1;
            bool bEndWhile = true;
            // TableView must not be null here; nothing is added once its count has reached
            // MaxCountRepeat.
            if (TableView.Count < MaxCountRepeat)
            {
                bEndWhile = true;
                while (bEndWhile)
                {
                    if (TableView.IndexOf(iValue.ToString()) != -1)
                    {
                        iValue++;
                    }
                    else
                    {
                        if (TableDelete == null) TableDelete = new ArrayList();
                        if (TableDelete.IndexOf(iValue.ToString()) != -1)
                        {
                            iValue++;
                        }
                        else
                        {
                            bEndWhile = false;
                            // Appended at the end, so rows show in TableView order: with ["1","3"]
                            // and limit 3, "2" is found and the list becomes ["1","3","2"], shown
                            // as rows 1, 3, 2.
                            TableView.Add(iValue.ToString());
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Called when the Click event will be handled by the clients.
        /// </summary>
        protected virtual void OnClick(EventArgs e)
        {
            // Raises Click with the bubbled CommandEventArgs; the constructor's
            // PxGreatRepeater_Click runs first among its handlers.
            if (Click != null)
            {
                Click(this, e);
            }
        }

        /// <summary>
        /// User control events are bubbled to the container of the user control. 
        /// Because of this behavior there is special handling required for user controls that handle events. 
        /// These controls must override the OnBubbleEvent protected method and determine which events 
        /// should be bubbled up to the container by setting the Handled property on the EventArgs object.
        /// </summary>
        protected override bool OnBubbleEvent(object source, EventArgs args)
        {

            // Only CommandEventArgs can carry the insert and delete commands; any other bubbled
            // event passes on to the container because the method returns false.
            CommandEventArgs ce = args as CommandEventArgs;
            if (ce != null)
            {
                // Handle events
                // "Click" a "Click_nbDelete" 
                if (ce.CommandName == "Click")
                {
                    // Returning true stops the command here, so the page learns of the click only
                    // through the Click event.
                    OnClick(args);
                    return true;
                }
                if (ce.CommandName == "Click_nbDelete")
                {
                    // The delete command takes the same path as insert; PxGreatRepeater_Click
                    // tells them apart by the command name.
                    OnClick(args);
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Determines and stores the status buttons visibility in the state
        /// nb = Navigation Buttons
        /// P = PRED buttons (The Record before)
        /// M = SLED buttons  (The Record After)
        /// C = DELET button (Cancel)
        /// </summary>
        public string PxVisibleButtons
        {
            get
            {
                string r = (string)ViewState["PxVisibleButtons"];
                return (r == null) ? string.Empty : r; // default value
            }
            set
            {
                // Stored upper-cased; the constructor sets "PMC" as the default.
                ViewState["PxVisibleButtons"] = value.ToUpper();
            }
        }
        /// <summary>
        /// Contains identificators controls the PxGreatRepeater which show from the items down
        /// </summary>
        private ArrayList TableView
        {
            get
            {
                // The new list is discarded at once; the getter returns whatever ViewState holds,
                // or null when nothing was stored, so callers create the list before use.
                ArrayList r = new ArrayList();
                // StateBag returns the stored reference, so Add and RemoveAt on the result change
                // the list kept in ViewState without assigning it back.
                r = (ArrayList)ViewState["TableView"];
                return (r == null) ? null : r; // default value with no name
            }
            set
            {
                ViewState["TableView"] = value;
            }
        }
        /// <summary>
        /// Contains identificators controls the PxGreatRepeater  which will delete from the items
        /// </summary>
        private ArrayList TableDelete
        {
            get
            {
                // Like TableView, null until a caller creates it; GetNewIdForTableView never hands
                // out an id that is in this list.
                ArrayList r = new ArrayList();
                r = (ArrayList)ViewState["TableDelete"];
                return (r == null) ? null : r; // default value with no name
            }
            set
            {
                ViewState["TableDelete"] = value;
            }
        }

        /// <summary>
        /// The method is called before the rendering phase. 
        /// It builds a PxGreatRepeater control from the PxEdit, PxComboBox, PxEditCurrency, PxEditInteger, PxEditDecimal, PxJSDatePicker elements.
        /// </summary>
        protected override void CreateChildControls()
        {
            // Without a data source name nothing is built and only the base implementation runs.
            if (PxDataSourceIdName != string.Empty)
            {
                // Must run before the field list is read: it loads EditAllFieldNames and
                // MaxCountRepeat from the query parameter named by FieldName.
                InitializationComponent();

                // Looked up by ID on every build; the query supplies field values, captions and
                // the state that decides between editors and labels.
                PxWebQuery Dso = GetPxWebQueryFromName(this.PxDataSourceIdName);
                string NameField = null;
                ArrayList ArrFieldNames = EditAllFieldNamesToArrayList();

                // creation Panel
                Panel pnl = new Panel();
                // SetValidErrorToComponent finds the panel by exactly this ID, so the two must
                // change together.
                pnl.ID = this.ID + "$gtrPanel";
                pnl.BackColor = System.Drawing.Color.LightBlue;
                pnl.Width = this.Width;
                pnl.BorderWidth = 1;
                pnl.BorderStyle = BorderStyle.Dotted;
                pnl.BorderColor = System.Drawing.Color.Silver;
                this.Controls.Add(pnl);

                Literal ltr = new Literal();
                // Opens a three-cell header table: 10% for the insert button, 80% for the caption
                // and 10% left empty.
                ltr.Text = "<TABLE WIDTH=" + this.Width.ToString() + "><TR><TD WIDTH=10%>";
                pnl.Controls.Add(ltr);

                // If the PxWebQuery is in the editing mode adds a button "Add" in the PxGreatRepeater 
                if ((Dso.StateQuery == PxWebQuery.eStateQuery.sqInsert) || (Dso.StateQuery == PxWebQuery.eStateQuery.sqEdit))
                {
                    ImageButton nbInsert = new ImageButton();
                    // Command name "Click" is what OnBubbleEvent and PxGreatRepeater_Click treat
                    // as adding a row.
                    nbInsert.CommandName = "Click";
                    nbInsert.CommandArgument = "nbInsert";
                    nbInsert.ImageUrl = "~/images/DbNavig/insert.png";
                    nbInsert.ToolTip = "Insert";
                    // A CssClass of "rep" gives "rep-button-insert"; with no class the button gets
                    // no CSS class.
                    if (!String.IsNullOrEmpty(CssClass)) nbInsert.CssClass = CssClass + "-button-insert";
                    pnl.Controls.Add(nbInsert);
                    
                }
              
                // Adds the caption PxGreatRepeater to the top 
                Literal ltr2 = new Literal();
                ltr2.Text = "<TD ALIGN='CENTER' WIDTH=80%>";
                pnl.Controls.Add(ltr2);
                
                Label lb = new Label();
                // The header text and tooltip are the caption of the column named by FieldName
                // itself.
                lb.Text = Dso.Columns[FieldName].Caption;
                lb.ToolTip = Dso.Columns[FieldName].Caption;
                // A CSS class replaces the inline font settings; without one the caption is set to
                // medium size and bold.
                if (!String.IsNullOrEmpty(CssClass))
                {
                    lb.CssClass = CssClass + "-caption";
                }
                else
                {
                    lb.Font.Size = FontUnit.Medium;
                    lb.Font.Bold = true;
                }
                pnl.Controls.Add(lb);
                

                // Closing to the HTML TABLE in the caption area in the PxGreatRepeater   
                Literal ltr1 = new Literal();
                // Closes the header table and opens the table that holds all rows.
                ltr1.Text = "<TD WIDTH=10%></TABLE>" + "  <TABLE WIDTH=" + this.Width.ToString() + ">";
                pnl.Controls.Add(ltr1);

                // This loop is intended to determine whether the records yet exist
                if (!bFromForm) TableView = new ArrayList(); // the rows of the record the query has moved to
                // On the first request or after the query changed state or record, each row number
                // from 1 to the limit is listed when any of its fields has a non-empty display
                // value; on other postbacks TableView stays as ViewState restored it.
                for (short n1 = 1; n1 < MaxCountRepeat + 1; n1++)
                {
                    if ((!Page.IsPostBack || !bFromForm) && Dso.Count > 0)
                    {
                        for (short n2 = 0; n2 < ArrFieldNames.Count; n2++)
                        {
                            string sNameValue = string.Empty;
                            NameField = ArrFieldNames[n2].ToString() + n1.ToString();
                            if (Dso.IsFieldParamWebQuery(NameField))
                            {
                                // Parameter-driven fields are checked by their display value
                                // rather than by the stored key.
                                sNameValue = Dso.GetValueFromParamWebQuery(NameField, Dso.Fields[NameField].ToString());
                            }
                            else if (Dso.IsFieldParamFlyComboBox(NameField))
                            {
                                sNameValue = Dso.GetValueFromParamFlyComboBox(NameField, Dso.Fields[NameField].ToString());
                            }
                            else
                            {
                                sNameValue = Dso.Fields[NameField].ToString();
                            }
                            // Example: with limit 3 and only ZIP2 filled in the current record,
                            // TableView becomes ["2"].
                            if ((sNameValue != "") && (sNameValue != string.Empty))
                            {
                                if (TableView == null) TableView = new ArrayList();
                                // A row with several filled fields is still listed only once.
                                if (TableView.IndexOf(n1.ToString()) == -1)
                                {
                                    TableView.Add(n1.ToString());
                                }
                            }
                        }
                    }
                }

                if (TableView == null) TableView = new ArrayList();
                // Makes sure at least one row is shown: an empty list receives the lowest free
                // number, normally "1".
                if (TableView.Count == 0)
                {
                    // Obtains the new identifier in table of integers from 1
                    GetNewIdForTableView();
                }
                
                // In this cycle the controls PxJSDatePicker, PxEditCurrency, PxEditInteger, PxEditDecimal, PxComboBox 
                // or PxEdit are placed
                for (short j = 1; j < TableView.Count + 1; j++)
                {
                    // j is a position in TableView; TableView[j - 1] is the row id that names the
                    // row's columns and controls.
                    Literal ltr21 = new Literal();
                    if ((Dso.StateQuery == PxWebQuery.eStateQuery.sqInsert) || (Dso.StateQuery == PxWebQuery.eStateQuery.sqEdit))
                    {
                        // Edit states draw a visible rule between rows; browse states draw it in
                        // white.
                        ltr21.Text = "<TR><TD valign='Top' COLSPAN=5  HEIGHT='2px'><HR />";
                    }
                    else
                    {
                        ltr21.Text = "<TR><TD COLSPAN=5 HEIGHT='2px'><HR style='COLOR:white;WIDTH=100%;' />";
                    }
                    pnl.Controls.Add(ltr21);

                    for (short z = 0; z < ArrFieldNames.Count; z++)
                    {
                        // Both stay false, so no child opens or closes a table of its own.
                        bool bTB = false;
                        bool bTE = false;
                        // Example: base name CITY with row id "2" gives the query column CITY2.
                        NameField = ArrFieldNames[z].ToString() + TableView[j - 1].ToString();
                        // The same example gives the control ID "$CITY_2"; inside this naming
                        // container the posted name then contains "$$CITY_2", which
                        // GetValueFromContext searches for.
                        string nmCntFN = "$" + ArrFieldNames[z].ToString() + "_" + TableView[j - 1].ToString();
                        if ((Dso.StateQuery == PxWebQuery.eStateQuery.sqInsert) || (Dso.StateQuery == PxWebQuery.eStateQuery.sqEdit))
                        {
                            // The declaration the classes controls PxJSDatePicker, PxEditCurrency, PxEditInteger, PxEditDecimal, PxComboBox, PxEdit
                            PxComboBox cmb = null;
                            PxEdit edt = null;
                            PxFlyComboBox fcb = null;
                            PxJSDatePicker jsp = null;
                            
                            // The display editing objects
                            if (Dso.IsFieldParamKey(NameField) || Dso.IsFieldParamWebQuery(NameField))
                            {
                                cmb = new PxComboBox();
                                cmb.Caption = Dso.Columns[NameField].Caption;
                                cmb.ID = nmCntFN;
                                cmb.Text = "";
                                cmb.AddTableRow = true;
                                cmb.TableBegin = bTB;
                                cmb.TableEnd = bTE;
                                // With view state off, the combo receives its items and selection
                                // afresh on every build from the lists and values filled in below.
                                cmb.EnableViewState = false;
                                if (!String.IsNullOrEmpty(CssClass)) cmb.CssClass = CssClass;
                            }
                            else
                            {
                                if (Dso.IsFieldParamFlyComboBox(NameField))
                                {
                                    fcb = new PxFlyComboBox();
                                    fcb.ID = nmCntFN;
                                    fcb.PxDataSource = Dso;
                                    fcb.FieldName = NameField;
                                    // Passes on whether this build reads posted values or query
                                    // fields; the repeater leaves fly combo and date values to
                                    // these controls.
                                    fcb.bFromForm = bFromForm;
                                    if (!String.IsNullOrEmpty(CssClass)) fcb.CssClass = CssClass;
                                }
                                else
                                {
                                    if (Dso.IsFieldDate(NameField))
                                    {
                                        jsp = new PxJSDatePicker();
                                        jsp.ID = nmCntFN;
                                        jsp.PxDataSource = Dso;
                                        jsp.FieldName = NameField;
                                        jsp.AddTableRow = true;
                                        jsp.TableBegin = bTB;
                                        jsp.TableEnd = bTE;
                                        // Uses the same format as the labels in browse states and
                                        // as ValidToField for date fields.
                                        jsp.DateFormat = DateFormat;
                                        jsp.bFromForm = bFromForm;
                                        if (!String.IsNullOrEmpty(CssClass)) jsp.CssClass = CssClass;
                                    }
                                    else
                                    {
                                        edt = new PxEdit();
                                        edt.Caption = Dso.Columns[NameField].Caption;
                                        edt.ID = nmCntFN;
                                        edt.AddTableRow = true;
                                        edt.TableBegin = bTB;
                                        edt.TableEnd = bTE;
                                        // With view state off, the edit's text comes only from the
                                        // posted value or the query field assigned below.
                                        edt.EnableViewState = false;
                                        if (!String.IsNullOrEmpty(CssClass)) edt.CssClass = CssClass;
                                    }
                                }
                            }
                            
                            // On an ordinary postback the editors show what was posted; on the
                            // first request or after a state or record change they show the
                            // current record.
                            if (Page.IsPostBack && bFromForm)
                            {
                                if (Dso.IsFieldParamKey(NameField) || Dso.IsFieldParamWebQuery(NameField))
                                {
                                    if (Dso.IsFieldParamKey(NameField))
                                    {
                                        cmb.Items.Clear();
                                        // Index 0 is the placeholder: a posted placeholder selects
                                        // it again, and a value that matches no item makes IndexOf
                                        // return -1.
                                        cmb.Items.Add(sZvolteHodnotu);
                                        String[] VlsList = Dso.GetListFromParamKey(NameField);
                                        for (int i = 0; i < VlsList.Length; i++)
                                        {
                                            cmb.Items.Add(VlsList[i]);
                                        }
                                        cmb.SelectedIndex = cmb.Items.IndexOf(cmb.Items.FindByValue(GetValueFromContext(cmb.ID)));
                                    }
                                    else
                                    {
                                        if (Dso.IsFieldParamWebQuery(NameField))
                                        {
                                            cmb.Items.Clear();
                                            cmb.Items.Add(sZvolteHodnotu);
                                            String[] VlsList = Dso.GetListFromParamWebQuery(NameField);
                                            for (int i = 0; i < VlsList.Length; i++)
                                            {
                                                cmb.Items.Add(VlsList[i]);
                                            }
                                            cmb.SelectedIndex = cmb.Items.IndexOf(cmb.Items.FindByValue(GetValueFromContext(cmb.ID)));
                                        }
                                    }

                                }
                                else
                                {
                                    // Fly combos and date pickers received bFromForm above and are
                                    // left to fill themselves.
                                    if (Dso.IsFieldParamFlyComboBox(NameField))
                                    {
                                        // empty
                                    }
                                    else
                                    {
                                        if (Dso.IsFieldDate(NameField))
                                        {
                                            // empty
                                        }
                                        else
                                        {
                                            // Edits show the raw posted text for their control ID.
                                            edt.Text = GetValueFromContext(edt.ID);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (Dso.IsFieldParamKey(NameField))
                                {
                                    cmb.Items.Clear();
                                    cmb.Items.Add(sZvolteHodnotu);
                                    String[] VlsList = Dso.GetListFromParamKey(NameField);
                                    for (int i = 0; i < VlsList.Length; i++)
                                    {
                                        cmb.Items.Add(VlsList[i]);
                                    }
                                    // Key parameter fields match the stored field value directly
                                    // against the item values.
                                    cmb.SelectedIndex = cmb.Items.IndexOf(cmb.Items.FindByValue(Dso.Fields[NameField].ToString()));
                                }
                                else
                                {
                                    if (Dso.IsFieldParamWebQuery(NameField))
                                    {
                                        cmb.Items.Clear();
                                        cmb.Items.Add(sZvolteHodnotu);
                                        String[] VlsList = Dso.GetListFromParamWebQuery(NameField);
                                        for (int i = 0; i < VlsList.Length; i++)
                                        {
                                            cmb.Items.Add(VlsList[i]);
                                        }
                                        // Web-query parameter fields store a key; it is turned
                                        // into its display value before the items are matched.
                                        cmb.SelectedIndex = cmb.Items.IndexOf(cmb.Items.FindByValue(Dso.GetValueFromParamWebQuery(NameField, Dso.Fields[NameField].ToString())));
                                    }
                                    else
                                    {
                                        if (Dso.IsFieldParamFlyComboBox(NameField))
                                        {
                                            // empty
                                        }
                                        else
                                        {
                                            if (Dso.IsFieldDate(NameField))
                                            {
                                                // empty
                                            }
                                            else
                                            {
                                                // Other fields show the text form of the stored
                                                // value.
                                                edt.Text = Dso.Fields[NameField].ToString();
                                            }
                                        }    
                                    }
                                }
                            }
                            // Adds the control in the same type order used to create it, so the
                            // variable added is the one that was set.
                            if (Dso.IsFieldParamKey(NameField) || Dso.IsFieldParamWebQuery(NameField))
                            {
                                pnl.Controls.Add(cmb);
                            }
                            else
                            {
                                if (Dso.IsFieldParamFlyComboBox(NameField))
                                {
                                    Literal ltrRowBegin = new Literal();
                                    // The fly combo gets its own row start literal; the other
                                    // editors are given AddTableRow instead.
                                    ltrRowBegin.Text = "<TR><TD valign='Top' colspan=2>";
                                    pnl.Controls.Add(ltrRowBegin);
                                    pnl.Controls.Add(fcb);
                                }
                                else
                                {
                                    if (Dso.IsFieldDate(NameField))
                                    {
                                        pnl.Controls.Add(jsp);
                                        // its children read the posted date at once: the post data does not find them by the id with '$'
                                        jsp.Controls.GetEnumerator();
                                    }
                                    else
                                    {
                                        pnl.Controls.Add(edt);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // In browse states fly combo fields still get a PxFlyComboBox,
                            // configured without bFromForm; every other field becomes a label.
                            if (Dso.IsFieldParamFlyComboBox(NameField))
                            {
                                PxFlyComboBox fcb = new PxFlyComboBox();
                                fcb.ID = nmCntFN;
                                fcb.PxDataSource = Dso;
                                fcb.FieldName = NameField;
                                fcb.AddTableRow = true;
                                if (!String.IsNullOrEmpty(CssClass)) fcb.CssClass = CssClass;
                                pnl.Controls.Add(fcb);
                            }
                            else
                            {
                                PxLabel lb1 = new PxLabel();
                                lb1.Caption = Dso.Columns[NameField].Caption;
                                // Label IDs take the form RepeaterID$CITY2_0_2, built from column
                                // name, field position and row id, unlike the editor IDs.
                                lb1.ID = this.ID + "$" + NameField + "_" + z.ToString() + "_" + TableView[j - 1].ToString();
                                lb1.AddTableRow = true;
                                lb1.TableBegin = bTB;
                                lb1.TableEnd = bTE;
                                if (!String.IsNullOrEmpty(CssClass)) lb1.CssClass = CssClass;
                                pnl.Controls.Add(lb1);

                                // With no records there is no current row to read, so the label
                                // stays empty.
                                if (Dso.Count == 0)
                                {
                                    lb1.Text = string.Empty;
                                }
                                else if (Dso.IsFieldParamWebQuery(NameField))
                                {
                                    lb1.Text = Dso.GetValueFromParamWebQuery(NameField, Dso.Fields[NameField].ToString());
                                }
                                else
                                {
                                    // Non-null dates are formatted with DateFormat; a DBNull value
                                    // falls through to ToString, which gives an empty string.
                                    lb1.Text = Dso.IsFieldDate(NameField) && Dso.Fields[NameField] != DBNull.Value ? ((DateTime)Dso.Fields[NameField]).ToString(DateFormat) : Dso.Fields[NameField].ToString();
                                }
                                if (String.IsNullOrEmpty(lb1.Text))
                                {
                                    // An empty label still keeps some width: with Width 300 it
                                    // becomes 100 pixels.
                                    double dW = this.Width.Value / 3;
                                    lb1.Width = (int)dW;
                                }
                            }
                        }
                        
                        Literal ltrLtr = new Literal();
                        // Each field is followed by one more cell, which holds the delete button
                        // for the first field in edit states.
                        ltrLtr.Text = "<TD valign='top'>";
                        pnl.Controls.Add(ltrLtr);

                        string sTV_j = string.Empty;
                        // Only the first field of a row carries the delete button, so each row has
                        // one.
                        if (z == 0)
                        {
                            if ((Dso.StateQuery == PxWebQuery.eStateQuery.sqInsert) || (Dso.StateQuery == PxWebQuery.eStateQuery.sqEdit))
                            {
                                sTV_j = TableView[j - 1].ToString();
                                ImageButton nbDelete = new ImageButton();
                                nbDelete.CommandName = "Click_nbDelete";
                                // The row id travels as CommandArgument; PxGreatRepeater_Click
                                // removes that id from TableView.
                                nbDelete.CommandArgument = sTV_j;
                                // The browser asks for confirmation first; cancelling returns
                                // false and no postback is sent.
                                nbDelete.OnClientClick = "return confirm('Are you sure delete the record?')";
                                nbDelete.ImageUrl = "~/images/DbNavig/delete.png";
                                nbDelete.ToolTip = "Delete";
                                if (!String.IsNullOrEmpty(CssClass)) nbDelete.CssClass = CssClass + "-button-delete";
                                pnl.Controls.Add(nbDelete);                                
                            }
                        }
                    }
                }
                // Closing to the HTML TABLE in the all with the PxGreatRepeater.
                Literal ltr4 = new Literal();
                // Closes the rows table opened after the header.
                ltr4.Text = "</TABLE>";
                pnl.Controls.Add(ltr4);
            }

            // Runs whether or not a data source name is set.
            base.CreateChildControls();
        }

        /// <summary>
        /// Get the edit fields names and the count lines to display the PxGreatRepeater
        /// </summary>
        private void InitializationComponent()
        {
            if (PxDataSourceIdName != string.Empty)
            {
                PxWebQuery Dso = GetPxWebQueryFromName(this.PxDataSourceIdName);
                // Only a column with the great repeater parameter supplies settings; otherwise the
                // earlier ViewState values or the defaults (no names, one row) remain.
                if (Dso.IsFieldParamGreatWebQuery(this.FieldName))
                {
                    EditAllFieldNames = Dso.GetEditAllFieldNamesFromParamGreatWebQuery(this.FieldName);
                    int i = Dso.GetMaxCountRepeatFromParamGreatWebQuery(this.FieldName);
                    MaxCountRepeat = i;
                }
            }
        }

     
    /// <summary>
        /// IdName the source PxWebQuery
        /// </summary>
        public string PxDataSourceIdName
        {
            get
            {
                string r = (string)ViewState["PxDataSourceIdName"];
                return (r == null) ? string.Empty : r; // default value 
            }
            set
            {
                ViewState["PxDataSourceIdName"] = value;
            }
        }

        /// <summary>
        /// Set as the source PxWebQuery
        /// </summary>
        public PxWebQuery PxDataSource
        {
            set
            {
                // The first assignment stores the query ID and attaches the handlers to the given
                // query.
                if (PxDataSourceIdName == string.Empty)
                {
                    // Only the ID is kept, in ViewState; every later use finds the query again
                    // through GetPxWebQueryFromName.
                    PxDataSourceIdName = value.ID;
                    value.BeforeValidPost += new BeforeValidPostEventHandler(value_BeforeValidPost);
                    value.BeforePost += new BeforePostEventHandler(this.PxWebQuery_BeforePost);
                    value.StateChange += new StateChangeEventHandler(this.Dso_StateChange);
                    // AfterScroll shares the state change handler, so moving to another record
                    // also rebuilds the rows from that record.
                    value.AfterScroll += new AfterScrollEventHandler(this.Dso_StateChange);
                }
                else
                {
                    // Once an ID is known, such as one restored from ViewState, the handlers go to
                    // the query found by that ID and the passed value is not used; each assignment
                    // attaches them once more.
                    if (PxDataSourceIdName != string.Empty)
                    {
                        PxWebQuery Dso = GetPxWebQueryFromName(this.PxDataSourceIdName);
                        Dso.BeforeValidPost += new BeforeValidPostEventHandler(this.value_BeforeValidPost);
                        Dso.BeforePost += new BeforePostEventHandler(this.PxWebQuery_BeforePost);
                        Dso.StateChange += new StateChangeEventHandler(this.Dso_StateChange);
                        Dso.AfterScroll += new AfterScrollEventHandler(this.Dso_StateChange);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the rows when the PxWebQuery changes its state or record: labels in browse, editors in Edit and Insert
        /// </summary>
        void Dso_StateChange(object sender, EventArgs e)
        {
            // An inactive query has no current record to show, so the rows are left as they are.
            if (!((PxWebQuery)sender).Active)
                return;
            // Only this handler clears bFromForm; as a plain field it starts as true again on the
            // next request.
            bFromForm = false;
            Controls.Clear();
            // Rebuilding now replaces the editors of the earlier build with ones loaded from the
            // query's current record.
            RecreateChildControls();
        }

        /// <summary>
        /// The event for the validation valid data which input in PxEdit controls
        /// </summary>
        void value_BeforeValidPost(object sender, EventArgs e)
        {
            // Validates the posted value of every shown row and field before the record is posted,
            // reporting errors on the matching controls.
            if (PxDataSourceIdName != string.Empty)
            {
                PxWebQuery Dso = GetPxWebQueryFromName(PxDataSourceIdName);

                ArrayList ArrFieldNames = EditAllFieldNamesToArrayList();
               
                // i runs over positions; positions past TableView.Count are skipped, so only shown
                // rows are validated, and TableView must exist here.
                for (int i = 1; i < MaxCountRepeat + 1; i++)
                {
                    for (int j = 0; j < ArrFieldNames.Count; j++)
                    {
                        if (i < (TableView.Count + 1))
                        {
                            string Fn = ArrFieldNames[j].ToString() + TableView[i - 1].ToString();
                            // Matches the editor ID built in CreateChildControls, e.g. "$CITY_2"
                            // for column CITY2.
                            string CmpN = "$" + ArrFieldNames[j].ToString() + "_" + TableView[i - 1].ToString();
                            string sValue = GetValueFromContext(CmpN);

                            // Empty values skip the key lookups and are validated unchanged.
                            if (sValue == string.Empty)
                            {
                                ValidToField(Dso, Fn, CmpN, sValue);
                            }
                            else
                            {
                                if (Dso.IsFieldParamWebQuery(Fn))
                                {
                                    // The posted display text is turned into the key the field
                                    // stores before it is validated.
                                    string ssValue = Dso.GetKeyFromParamWebQuery(Fn, sValue);
                                    ValidToField(Dso, Fn, CmpN, ssValue);
                                }
                                else
                                {
                                    // Fly combo values are not validated here.
                                    if (Dso.IsFieldParamFlyComboBox(Fn))
                                    {
                                        // empty
                                    }
                                    else
                                    {
                                        if (Dso.IsFieldParamKey(Fn))
                                        {
                                            // Key parameter fields are validated on the key found
                                            // for the posted text.
                                            string ssValue = Dso.GetKeyFromParamKey(Fn, sValue);
                                            ValidToField(Dso, Fn, CmpN, ssValue);
                                        }
                                        else
                                        {
                                            ValidToField(Dso, Fn, CmpN, sValue);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Validates value
        /// </summary>
        /// <param name="xqu">The PxWebQuery object</param>
        /// <param name="FieldName">Field name validates</param>
        /// <param name="sCmpName">Name of the control which displays the value Name of the control which displays the value</param>
        /// <param name="sValue">Validate value</param>
        private bool ValidToField(PxWebQuery xqu, string FieldName, string sCmpName, string sValue)
        {
            string sRs = string.Empty;
            // Date fields are validated against DateFormat, the format the date pickers and labels
            // use.
            if (xqu.IsFieldDate(FieldName))
            {
                sRs = xqu.IsValidField(FieldName, sValue, null, DateFormat);
            }
            else sRs = xqu.IsValidField(FieldName, sValue, null);
                
            // A non-empty result is the error text: it is shown on the row's control and
            // IsValidRowToPost is set to false on the query.
            if (!String.IsNullOrEmpty(sRs))
            {
                SetValidErrorToComponent(sCmpName, sRs);
                xqu.IsValidRowToPost = false;
                return false;
            }
            else return true;
        }

        /// <summary>
        /// Validation by value before record is stored
        /// </summary>
        /// <param name="CmpName">Control name for an error message</param>
        /// <param name="ValidError">The error message</param>
        private void SetValidErrorToComponent(string CmpName, string ValidError)
        {
            for (int i = 0; i < Controls.Count; i++)
            {
                // Finds the panel by the ID given in CreateChildControls, then the child whose ID
                // equals CmpName, e.g. "$CITY_2".
                if (Controls[i].ID == this.ID + "$gtrPanel")
                {
                    Panel pnl = (Panel)Controls[i];
                    for (int j = 0; j < pnl.Controls.Count; j++)
                    {
                        if (pnl.Controls[j].ID == CmpName)
                        {
                            // Only PxEdit and PxComboBox receive the message; a matching fly combo
                            // or date picker gets none.
                            if (pnl.Controls[j] is PxEdit)
                            {
                                PxEdit edtTmp = (PxEdit)pnl.Controls[j];
                                edtTmp.ValidError = ValidError;
                            }
                            if (pnl.Controls[j] is PxComboBox)
                            {
                                PxComboBox edtTmp = (PxComboBox)pnl.Controls[j];
                                edtTmp.ValidError = ValidError;
                            }

                            // Control IDs in the panel are unique, so the search stops at the
                            // first match.
                            break; // end of the loop and method
                        }
                    }
                    break; // end of the loop and method
                }
            }
        }

        /// <summary>
        /// This event is handled and the text of the selected item assigned to the Value field.
        /// </summary>
        void PxWebQuery_BeforePost(object sender, EventArgs e)
        {
           
            // A hidden repeater writes nothing into the record.
            if (this.Visible)
            {
                if (PxDataSourceIdName != string.Empty)
                {
                    // Gets the PxWebQuery
                    PxWebQuery Dso = GetPxWebQueryFromName(PxDataSourceIdName);

                    // Gets all field names 
                    ArrayList ArrFieldNames = EditAllFieldNamesToArrayList();

                    // Here i is a row number, checked by value against TableView, unlike
                    // BeforeValidPost, which walks positions.
                    for (int i = 1; i < MaxCountRepeat + 1; i++)
                    {
                        // Goes over all field names
                        for (int j = 0; j < ArrFieldNames.Count; j++)
                        {
                            if (TableView.IndexOf(i.ToString()) != -1)
                            {
                                // Example: field CITY in row 2 reads the post under "$CITY_2" and
                                // writes column CITY2.
                                string sValue = GetValueFromContext("$" + ArrFieldNames[j].ToString() + "_" + i.ToString());

                                // Empty input or the placeholder clears the field, except for fly
                                // combo fields, which are left untouched.
                                if ((sValue == string.Empty) || (sValue == sZvolteHodnotu))
                                {
                                    if (Dso.IsFieldParamFlyComboBox(ArrFieldNames[j].ToString() + i.ToString()))
                                    {
                                        // Skip
                                    }
                                    else
                                    {
                                        Dso.Fields[ArrFieldNames[j].ToString() + i.ToString()] = DBNull.Value;
                                    }
                                }
                                else
                                {
                                    if (Dso.IsFieldParamWebQuery(ArrFieldNames[j].ToString() + i.ToString()))
                                    {
                                        // The posted display text is stored as its key.
                                        Dso.Fields[ArrFieldNames[j].ToString() + i.ToString()] = Dso.GetKeyFromParamWebQuery(ArrFieldNames[j].ToString() + i.ToString(), sValue);
                                    }
                                    else
                                    {
                                        // Fly combo and date fields are not written from the post
                                        // here.
                                        if (Dso.IsFieldParamFlyComboBox(ArrFieldNames[j].ToString() + i.ToString()) || Dso.IsFieldDate(ArrFieldNames[j].ToString() + i.ToString()))
                                        {
                                            // empty
                                        }
                                        else
                                        {
                                            Dso.Fields[ArrFieldNames[j].ToString() + i.ToString()] = sValue;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Rows missing from TableView, such as deleted ones, are cleared:
                                // with limit 3 and TableView ["1","3"], every row 2 field except
                                // fly combos becomes DBNull.
                                if (Dso.IsFieldParamFlyComboBox(ArrFieldNames[j].ToString() + i.ToString()))
                                {
                                    // empty
                                }
                                else Dso.Fields[ArrFieldNames[j].ToString() + i.ToString()] = DBNull.Value;
                            }
                        }
                    }

                }
            }
        }


        /// <summary>
        /// Gets the field value from him name and get the name defining the key (SSS_QVALUE).
        /// </summary>
        /// <param name="aFieldName">example (QVALUE - Vaule;)</param>
        /// <example> aFieldName = "NAME(QVALUE)"; aNumberRepeaterPanel = 1; return "DUMMY"</example>
        public string GetValue(string aFieldName, int aNumberRepeaterPanel)
        {
            // aFieldName is a base name plus one trailing character, optionally followed by ';'
            // and the key name passed to a fly combo.
            string NameDefKey = string.Empty;
            if (aFieldName.IndexOf(";") != -1)
            {
                if (aFieldName[aFieldName.Length - 1].ToString() != (";")) aFieldName += ";";
                int i = aFieldName.IndexOf(";");
                // Example: "CITY1;KEY" becomes "CITY1;KEY;", giving NameDefKey "KEY" and
                // aFieldName "CITY1".
                NameDefKey = aFieldName.Substring(i + 1, aFieldName.Length - (i + 2)).Trim();
                aFieldName = aFieldName.Substring(0, i).Trim();
            }
            // Drops the last character, the same cut EditAllFieldNamesToArrayList makes, so
            // "CITY1" becomes "CITY".
            aFieldName = aFieldName.Substring(0, aFieldName.Length - 1).Trim();

            ArrayList ArrFieldNames = EditAllFieldNamesToArrayList();
            string CmpName = string.Empty;

            if (this.Visible)
            {
                if (PxDataSourceIdName != string.Empty)
                {
                    PxWebQuery Dso = GetPxWebQueryFromName(this.PxDataSourceIdName);

                    for (int i = 0; i < ArrFieldNames.Count; i++)
                    {
                        // Names are compared case-insensitively, so callers need not match the
                        // upper-cased stored names.
                        if (ArrFieldNames[i].ToString().ToLower() == aFieldName.ToLower())
                        {
                            // aNumberRepeaterPanel is a zero-based position in TableView; a
                            // position beyond the shown rows returns an empty string.
                            if (aNumberRepeaterPanel < TableView.Count)
                            {
                                CmpName = "$" + ArrFieldNames[i].ToString() + "_" + TableView[aNumberRepeaterPanel].ToString();
                                string sValue = GetValueFromContext(CmpName);

                                // Nothing posted, or the placeholder, counts as no value.
                                if ((sValue == string.Empty) || (sValue == sZvolteHodnotu))
                                {
                                    return string.Empty;
                                }
                                else
                                {
                                    // The fly combo test builds the column name from position plus
                                    // one, not from the row id at that position.
                                    if (Dso.IsFieldParamFlyComboBox(ArrFieldNames[i].ToString() + (aNumberRepeaterPanel + 1).ToString()))
                                    {
                                        PxFlyComboBox fcb = GetFlyComboBoxFromName(CmpName);
                                        // The fly combo returns the value for NameDefKey; if the
                                        // combo is not found the method falls through to an empty
                                        // result.
                                        if (fcb != null) return fcb.GetValue(NameDefKey);
                                    }
                                    else
                                    {
                                        return sValue;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return string.Empty;

        }

        /// <summary>
        /// Date format
        /// </summary>
        public string DateFormat
        {
            get
            {
                string r = (string)ViewState["DateFormat"];
                if (r == null)
                {
                    // Without a stored format, culture "en-US" gives "MM/dd/yyyy" and any other
                    // culture gives "dd.MM.yyyy".
                    return (PxCulture.CurrentCulture.ToString() == "en-US") ? "MM/dd/yyyy" : "dd.MM.yyyy"; // default value
                }
                else
                {
                    return r;
                }

            }
            set
            {
                ViewState["DateFormat"] = value;
            }
        }

        /// <summary>
        /// Find and returns the PxWebQuery object by IdName
        /// </summary>
        public PxWebQuery GetPxWebQueryFromName(string PxDataSourceIdName)
        {
            // Searches the form first; a control with this ID that is not a PxWebQuery makes the
            // cast throw.
            PxWebQuery Dso = (PxWebQuery)Page.Form.FindControl(PxDataSourceIdName);
            if (Dso == null)
            {
                // Then looks inside ContentPlaceHolders directly under the form, and inside
                // ContentPlaceHolders two levels below an UpdatePanel.
                for (int i = 0; i < Page.Form.Controls.Count; i++)
                {
                    if (Page.Form.Controls[i] is ContentPlaceHolder)
                    {
                        ContentPlaceHolder oCp = Page.Form.Controls[i] as ContentPlaceHolder;
                        Dso = (PxWebQuery)oCp.FindControl(PxDataSourceIdName);
                        if (Dso != null)
                        {
                            return Dso;
                        }
                    }
                    if (Page.Form.Controls[i] is UpdatePanel)
                    {
                        UpdatePanel oCp = Page.Form.Controls[i] as UpdatePanel;

                        for (int j1 = 0; j1 < oCp.Controls.Count; j1++)
                        {
                            Control cc1 = oCp.Controls[j1];
                            for (int j2 = 0; j2 < cc1.Controls.Count; j2++)
                            {
                                if (cc1.Controls[j2] is ContentPlaceHolder)
                                {
                                    ContentPlaceHolder ocp2 = cc1.Controls[j2] as ContentPlaceHolder;
                                    Dso = (PxWebQuery)ocp2.FindControl(PxDataSourceIdName);
                                    if (Dso != null)
                                    {
                                        return Dso;
                                    }
                                }
                            }
                        }
                    }
                }

            }
            // Null when none of these places holds the ID.
            return Dso;
        }

        
        /// <summary>
        /// Find and returns the PxFlyComboBox object by IdName
        /// </summary>
        public PxFlyComboBox GetFlyComboBoxFromName(string PxDataSourceIdName)
        {
            // First checks this repeater's own panels, comparing IDs case-insensitively; the
            // parameter is the combo's ID, e.g. "$CUST_2".
            for (int i = 0; i < Controls.Count; i++)
            {
                if (Controls[i] is Panel)
                {
                    Panel pnl = Controls[i] as Panel;
                    for (int j = 0; j < pnl.Controls.Count; j++)
                    {
                        if (pnl.Controls[j] is PxFlyComboBox)
                        {
                            PxFlyComboBox fcb = pnl.Controls[j] as PxFlyComboBox;
                            if (fcb.ID.ToLower() == PxDataSourceIdName.ToLower())
                            {
                                return fcb;
                            }
                        }
                    }
                }
            }

            PxFlyComboBox fcbFound = null;
            // Then searches ContentPlaceHolders under the form with FindControl, and repeaters
            // inside ContentPlaceHolders below an UpdatePanel, looking one level into their
            // panels.
            for (int i = 0; i < this.Page.Form.Controls.Count; i++)
            {
                if (this.Page.Form.Controls[i] is ContentPlaceHolder)
                {
                    ContentPlaceHolder oCp = this.Page.Form.Controls[i] as ContentPlaceHolder;
                    fcbFound = (PxFlyComboBox)oCp.FindControl(PxDataSourceIdName);
                    if (fcbFound != null)
                    {
                        return fcbFound;
                    }
                }
                if (this.Page.Form.Controls[i] is UpdatePanel)
                {
                    UpdatePanel oCp = this.Page.Form.Controls[i] as UpdatePanel;

                    for (int j1 = 0; j1 < oCp.Controls.Count; j1++)
                    {
                        Control cc1 = oCp.Controls[j1];
                        for (int j2 = 0; j2 < cc1.Controls.Count; j2++)
                        {
                            if (cc1.Controls[j2] is ContentPlaceHolder)
                            {
                                ContentPlaceHolder ocp2 = cc1.Controls[j2] as ContentPlaceHolder;
                                for (int r = 0; r < ocp2.Controls.Count; r++)
                                {
                                    if (ocp2.Controls[r] is PxGreatRepeater)
                                    {
                                        PxGreatRepeater gtr = ocp2.Controls[r] as PxGreatRepeater;
                                        for (int gt1 = 0; gt1 < gtr.Controls.Count; gt1++)
                                        {
                                            if (gtr.Controls[gt1] is Panel)
                                            {
                                                Panel pnl = gtr.Controls[gt1] as Panel;
                                                for (int pnl1 = 0; pnl1 < pnl.Controls.Count; pnl1++)
                                                {
                                                    if (pnl.Controls[pnl1] is PxFlyComboBox)
                                                    {
                                                        PxFlyComboBox fcb = pnl.Controls[pnl1] as PxFlyComboBox;
                                                        if (fcb.ID.ToLower() == PxDataSourceIdName.ToLower())
                                                        {
                                                            return fcb;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Null when no combo with that ID was found anywhere.
            return fcbFound;
        }
     

        /// <summary>
        /// Returns the data which have been inserted in the PxEdit controls
        /// </summary>
        private string GetValueFromContext(string sName)
        {
            string CmpVl;
            NameValueCollection e = null;
            // Only a postback has form data; on the first request every lookup returns an empty
            // string.
            if (Page.IsPostBack) e = Context.Request.Form;
            if (e != null)
            {
                for (int i = 0; i < e.AllKeys.Length; i++)
                {
                    // Matching is by substring: the key must contain "$" plus sName and this
                    // control's ID followed by '$', so "$CITY_2" needs "$$CITY_2"; the first such
                    // key in form order wins, and "$CITY_1" would also match a "$$CITY_10" key.
                    if (e.AllKeys[i].IndexOf("$" + sName) != -1)
                    {
                        if (e.AllKeys[i].IndexOf(this.ID + "$") != -1)
                        {
                            CmpVl = e.AllKeys[i].ToString();
                            CmpVl = e[CmpVl];
                            return CmpVl;
                        }
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Determines whether a PxGreatRepeater control should display the table columns for the entry items
        /// </summary>
        public bool AddTableRow
        {
            get
            {
                object oValue = ViewState["AddTableRow"];
                // Defaults to false when nothing is stored in ViewState.
                return ((oValue == null) ? false : (bool)oValue);
            }
            set
            {
                ViewState["AddTableRow"] = value;
            }
        }

        /// <summary>
        /// It controls the appearance control. 
        /// It declares the name of the CSS class of the control.
        /// </summary>
        public override string CssClass
        {
            get
            {
                // Stored in ViewState; CreateChildControls copies it to the children and adds
                // suffixes such as "-caption" for the header label.
                string r = (string)ViewState["CssClass"];
                return (r == null) ? string.Empty : r; // default value 
            }

            set
            {
                ViewState["CssClass"] = value;
            }
        }

        /// <summary>
        /// Display mode of the PxGreatRepeater
        /// </summary>
        public enum PxGreatRepeaterModeToView : int
        {
            /// <summary>
            /// Members carry explicit numeric values starting at 0.
            /// </summary>
            mvNormal = 0,
            mvListNumber = 1,
            mvItemWrap = 2,
        }

        /// <summary>
        /// Operation over the PxGreatRepeater rows
        /// </summary>
        public enum PxGreatRepeaterOperation : int
        {
            /// <summary>
            /// Members carry explicit numeric values starting at 0.
            /// </summary>
            roPlus = 0,
            roMinus = 1,
            roClearAll = 2,
        }

    }
}
