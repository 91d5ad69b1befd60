/*
 * Renders a table of filter inputs (text boxes and drop-down lists) for a PxWebQuery found by id,
 * turns the chosen values into a SQL condition appended to a base select, and hands the resulting
 * select back to that query. Filters are registered with AddParamFilter, classified by RunAnalyze
 * from the query's parameter metadata, and recreated as child controls on every request; on
 * postback LoadValueFromContext copies the posted values into the filter list. The filter list and
 * the current and last-used extra SQL parts live in session under keys built from Name, restored
 * in OnInit on postback and saved in OnUnload. In OnPreRender, BuildSQLSelect composes
 * OutSQLSelect through CreatePartSQLWhere, and RebuilSqlSelectForWebQuery assigns it to the query
 * and reopens it when the text changed.
 */
using System;
using System.Web;
using System.Data;
using System.Text;
using System.Web.UI;
using System.Collections;
using System.Web.UI.WebControls;
using System.ComponentModel.Design;

namespace TallaVel
{
    /// <summary>
    /// Zoznam filter parametrov
    /// </summary>
    public class PxFilterView : CompositeControl
    {
        /// <summary>
        ///  Pomocny newobject v ktorom sa pockadzdauju priradene parametre filtra do databazy
        /// </summary>
        private ListParamFilter aListParamFilter = new ListParamFilter();
        /// <summary>
        /// Pomocny newobject v ktorom sa prikladaju dodatocne SQL podmienky
        /// </summary>
        private ParamsBuiltSQLEvent aParamsBuiltSQLEvent = new ParamsBuiltSQLEvent();
        /// <summary>
        /// Pomocny newobject v ktorom sa uchovavaju posledne pouzite SQL podmienky, pri kontrole zminy, pri refreshi datasource
        /// </summary>
        private ParamsBuiltSQLEvent aParamsBuiltSQLEventOld = new ParamsBuiltSQLEvent();
        /// <summary>
        /// Zoradi sa znovu vyplnena tabulka, ak sa zmenia podmienky filterov
        /// </summary>
        public event System.EventHandler Click;
        /// <summary>
        /// Ulozenie vstupneho SqlSelect do systemovej premannej v session
        /// </summary>
        private string sOutSQLSelect = string.Empty;
        /// <summary>
        /// akumulaciu SQL Select do systemovej premannej v session
        /// </summary>
        private bool bBuildSQLSelect = false;
        /// <summary>
        /// Zoznam tabuliek, z ktorych sa vytvarali podmienky
        /// </summary>
        private ArrayList aAllTableNames = new ArrayList();
        /// <summary>
        /// Generovat zaciatok tabulky
        /// </summary>
        public bool TableBegin = true;
        /// <summary>
        /// Generovat koniec tabulky
        /// </summary>
        public bool TableEnd = true;
        /// <summary>
        /// Prenesenie SQL selectu na vonkajsiu premennu pri kazdej zmene filtra (AddWhere=AddWhere + ... support)
        /// </summary>
        public event MonitorSQLSelectEventHandler MonitorSQLSelect = null;
        /// <summary>
        ///     Publikuje udalost MonitorSQLSelect na tvorcov zavolanim OnMonitorSQLSelect
        ///     tato metoda je public aby si ju mohli zavolat aj klienti, ktorí dedia z tejto triedy. Ak klient chce iba informovat o danej
        ///     udalosti, zvycajne volat metodu event, metoda invoke bude podla toho, ci udalost sleduje client alebo nie.
        /// </summary>
        /// <param name="sender">udalost</param>
        /// <param name="SQLSelect">Zmena v SQL SELECT</param>
        protected virtual void OnMonitorSQLSelect(object sender, string SQLSelect)
        {
            //  ak sa nedefinuje MonitorSQLSelect, classa debug porusi
            if (MonitorSQLSelect != null) MonitorSQLSelect(sender, SQLSelect);
        }
        /// <summary>
        /// Pouzite na zoradenie aj Classou
        /// </summary>
        /// <param name="e">System.EventArgs</param>
        protected virtual void OnClick(EventArgs e)
        {
            // ak sa nedefinuje click, debugova classa by padala
            if (Click != null)
            {
                Click(this, e);
            }
        }

        /// <summary>
        /// Zdroj dat pre generovanie parametrov
        /// </summary>
        public string PxDataSourceIdName
        {
            get
            {
                // ViewState keeps the id across postbacks; a missing entry reads as null and is
                // turned into string.Empty, which every caller in this class tests as "no data
                // source configured".
                string s = (string)this.ViewState["PxDataSourceIdName"];
                if (s == null)
                {
                    // ak nie je napleneny
                    return string.Empty;
                }
                else
                {
                    return s;
                }
            }
            set
            {
                this.ViewState["PxDataSourceIdName"] = value;
            }
        }
        /// <summary>
        /// Sample
        /// </summary>
        public PxWebQuery PxDataSource
        {
            set
            {
                // The setter records only value.ID, and only while no id is stored yet, so a
                // second assignment with a different query keeps the first id; the query object
                // itself is resolved later by name through GetPxWebQueryFromName.
                if (PxDataSourceIdName == string.Empty)
                {
                    PxDataSourceIdName = value.ID;
                }
            }
        }
        /// <summary>
        /// pokusi sa vyhladat v kontexte hodnotu daneho komponentu
        /// </summary>
        /// <param name="sName">je to meno webkomponentu</param>
        /// <returns></returns>
        private string GetValueFromContext(string sName)
        {
            string sValue;
            System.Collections.Specialized.NameValueCollection nvc = null;
            // Posted form fields are read only on a postback; on the first request nvc stays null
            // and the method falls through to string.Empty.
            if (this.Page.IsPostBack)
            {
                nvc = base.Context.Request.Form;
            }
            if (nvc != null)
            {
                // Keys are scanned in order and the first match wins. Example: with this.ID "flt1"
                // and sName "edtFilter_city_", the key "ctl00$Main$flt1$edtFilter_city_" ends with
                // "$edtFilter_city_" and contains "flt1$", so its posted value is returned.
                for (int i = 0; i < nvc.AllKeys.Length; i++)
                {
                    if (nvc.AllKeys[i].EndsWith("$" + sName))
                    {
                        // The ID test is a substring search anywhere in the key, not a check of
                        // the segment directly before the control name.
                        if (nvc.AllKeys[i].IndexOf(this.ID + "$") != -1)
                        {
                            sValue = nvc.AllKeys[i].ToString();
                            sValue = nvc[sValue];
                            return sValue;
                        }
                    }
                }
            }
            // Returned when nothing matched, so a filter whose control was not posted gets an
            // empty NewValue in LoadValueFromContext.
            return string.Empty;
        }

        /// <summary>
        /// Vrati objekt podla mena PxWebQuery
        /// </summary>
        /// <param name="PxDataSourceIdName"></param>
        /// <returns></returns>
        public PxWebQuery GetPxWebQueryFromName(string PxDataSourceIdName)
        {
            // First tries the form's own naming container. A found control that is not a
            // PxWebQuery makes the cast throw InvalidCastException rather than yield null.
            PxWebQuery pxq = (PxWebQuery)this.Page.Form.FindControl(PxDataSourceIdName);
            if (pxq == null)
            {
                // ak nesedi trafi vyhladat v ContentPlaceHolder - moj format ContentPlaceHolder
                for (int i = 0; i < this.Page.Form.Controls.Count; i++)
                {
                    // Fallback search: only direct children of the form that are
                    // ContentPlaceHolder controls are searched, plus, for UpdatePanel children,
                    // placeholders exactly two levels down (panel child, then that child's
                    // children); deeper nesting is not searched.
                    if (this.Page.Form.Controls[i] is ContentPlaceHolder)
                    {
                        ContentPlaceHolder cph = this.Page.Form.Controls[i] as ContentPlaceHolder;
                        pxq = (PxWebQuery)cph.FindControl(PxDataSourceIdName);
                        if (pxq != null)
                        {
                            return pxq;
                        }
                    }
                    if (this.Page.Form.Controls[i] is UpdatePanel)
                    {
                        UpdatePanel up = this.Page.Form.Controls[i] as UpdatePanel;
                        // Each child of the panel is walked and only that child's own children are
                        // tested for ContentPlaceHolder.
                        for (int j = 0; j < up.Controls.Count; j++)
                        {
                            Control control = up.Controls[j];
                            for (int k = 0; k < control.Controls.Count; k++)
                            {
                                if (control.Controls[k] is ContentPlaceHolder)
                                {
                                    ContentPlaceHolder cph = control.Controls[k] as ContentPlaceHolder;
                                    pxq = (PxWebQuery)cph.FindControl(PxDataSourceIdName);
                                    if (pxq != null)
                                    {
                                        return pxq;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Null when no match was found anywhere; CreateChildControls checks for this and then
            // renders captions without input controls.
            return pxq;
        }

        #region - Udalosti -
        /// <summary>
        /// Zaloha dat do session
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            // On a postback the session copies replace whatever the fields hold at this point,
            // including filters appended earlier in the same request; on the first request the
            // fields keep the objects created by their initializers.
            base.OnInit(e);
            // nacitat z Session
            if (!this.Page.IsPostBack) return;
            // Keys are Name plus a suffix. Name is read during Init, before ViewState is loaded,
            // so it resolves to a value set before Init or to the default "_" + UniqueID, which
            // stays the same between requests as long as the control tree does.
            if (this.Page.Session[Name + "ListParamFilter"] != null)
            {
                aListParamFilter = (ListParamFilter)this.Page.Session[Name + "ListParamFilter"];
            }
            if (this.Page.Session[Name + "ParamsBuiltSQLEvent"] != null)
            {
                aParamsBuiltSQLEvent = (ParamsBuiltSQLEvent)this.Page.Session[Name + "ParamsBuiltSQLEvent"];
            }
            if (this.Page.Session[Name + "ParamsBuiltSQLEventOld"] != null)
            {
                aParamsBuiltSQLEventOld = (ParamsBuiltSQLEvent)this.Page.Session[Name + "ParamsBuiltSQLEventOld"];
            }
        }
        /// <summary>
        /// Zaloha dat do session
        /// </summary>
        /// <param name="e"></param>
        protected override void OnUnload(EventArgs e)
        {
            // ulozit do Session
            this.Page.Session[Name + "ListParamFilter"] = aListParamFilter;
            // Saved on every request, including the first, so the next postback's OnInit finds the
            // filter list with its analysed types, the current values and the last-used extra SQL
            // parts.
            this.Page.Session[Name + "ParamsBuiltSQLEvent"] = aParamsBuiltSQLEvent;
            this.Page.Session[Name + "ParamsBuiltSQLEventOld"] = aParamsBuiltSQLEventOld;
            base.OnUnload(e);
        }
        /// <summary>
        /// Load a UPDATE, load values from querystring, DataBind 
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The flag is cleared so the output is recomputed from this request's values even if
            // OutSQLSelect was read earlier. Running BuildSQLSelect twice is not neutral: the
            // first run copies the extra SQL parts into the "old" copy, so a second run caused
            // only by those parts sees no change and yields empty output;
            // RebuilSqlSelectForWebQuery then reads the cached text.
            bBuildSQLSelect = false;
            BuildSQLSelect();
            RebuilSqlSelectForWebQuery();
        }

        /// <summary>
        /// Ak sa zmeni SQL SELECT a je nastaveny PxWebQuery, tak sa musi pregenerovat SQL SELECT pre datasource
        /// </summary>
        /// <param name="AddSelect"></param>
        /// <param name="AddFrom"></param>
        /// <param name="AddWhere"></param>
        public void RebuildSqlSelect(string AddSelect, string AddFrom, string AddWhere)
        {
            // All three parts are replaced, with null or empty as well, which makes this the way
            // to clear a WHERE set through AddParamFilterWhere (that method ignores empty input).
            aParamsBuiltSQLEvent.AddSelect = AddSelect;
            aParamsBuiltSQLEvent.AddFrom = AddFrom;
            aParamsBuiltSQLEvent.AddWhere = AddWhere;
            // Forces a fresh build right away instead of waiting for OnPreRender, then pushes the
            // result to the query.
            bBuildSQLSelect = false;
            BuildSQLSelect();
            RebuilSqlSelectForWebQuery();
        }

        /// <summary>
        ///  PxFilterView message to PxWebQuery (set ViewState / database refresh)
        /// </summary>
        public void RebuilSqlSelectForWebQuery()
        {
            PxWebQuery pxq;
            // Zapis do database podla oldOut a aktuálle Out a SQLSelect z PxQuery
            if (!string.IsNullOrEmpty(OrigSQLSelect))
            {
                if (!string.IsNullOrEmpty(OutSQLSelect))
                {
                    if (PxDataSourceIdName != string.Empty)
                    {
                        pxq = GetPxWebQueryFromName(PxDataSourceIdName);
                        // The query is reassigned and reopened only when the text differs, so an
                        // unchanged filter does not reload data. MonitorSQLSelect subscribers
                        // receive the new select before it is assigned.
                        if (pxq.SQLSelect != OutSQLSelect)
                        {
                            OnMonitorSQLSelect(this, OutSQLSelect);
                            pxq.SQLSelect = OutSQLSelect;
                            pxq.ReOpen();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Name
        /// </summary>
        public virtual string Name
        {
            get
            {
                // Default name example: UniqueID "ctl00$Main$flt1" gives "_ctl00$Main$flt1". The
                // default is written back to ViewState so later reads return the same string; it
                // prefixes every session key this control uses, so two instances with the same
                // Name share session state.
                string s = (string)this.ViewState["Name"];
                if (s == null)
                {
                    string u = GetUniqueName();
                    this.ViewState["Name"] = u;
                    return u;
                }
                else
                {
                    return s;
                }
            }
            set
            {
                this.ViewState["Name"] = value;
            }
        }
        /// <summary>
        /// Get unique name from UniqueID
        /// </summary>
        /// <returns></returns>
        private string GetUniqueName()
        {
            StringBuilder sn = new StringBuilder("");
            sn.Append("_");
            sn.Append(UniqueID);
            return sn.ToString();
        }
        /// <summary>
        /// Creates the actual user interface for the control by generating controls.
        /// Vrati obdlznik so zadefinovanymi poliami
        /// </summary>
        protected override void CreateChildControls()
        {
            // The query is resolved only when an id is set; with no query the rows get captions
            // but no inputs, and RunAnalyze leaves the filter types unset.
            PxWebQuery pxq = null;
            if (PxDataSourceIdName != string.Empty)
            {
                pxq = GetPxWebQueryFromName(PxDataSourceIdName);
            }
            // First request: each filter is classified against the query's parameter metadata;
            // posted values do not exist yet.
            if (!this.Page.IsPostBack) 
                RunAnalyze(pxq); 
            else
            {
                // POST back kto zmeni filter, vsetci sa prepocitavaju FilterView sa kazdy prepocitava, pretoze IsPostBack !!!!
                if (aListParamFilter.Item.Count > 0)
                {
                    // An empty TypeKompo on the first filter means analysis has not produced a
                    // type yet (for example the query was not found earlier), so analysis is
                    // retried; otherwise the posted values are read. Only the first item is
                    // checked, and a request that retries analysis does not read posted values.
                    if (string.IsNullOrEmpty(aListParamFilter.Item[0].TypeKompo)) RunAnalyze(pxq); 
                    else 
                        LoadValueFromContext();
                }
            }

            if (aListParamFilter != null)
            {
                if (aListParamFilter.Item.Count > 0)
                {
                    // TableBegin and TableEnd let several controls share one HTML table; the tags
                    // are written only when there is at least one filter.
                    if (TableBegin)
                    {
                        LiteralControl lcTableBegin = new LiteralControl("<table>");
                        this.Controls.Add(lcTableBegin);
                    }
                }
                for (int i = 0; i < aListParamFilter.Item.Count; i++)
                {
                    // Each filter becomes a row: caption label, a cell separator, then a text box
                    // for type "E" or a drop-down list for type "C".
                    LiteralControl lcRowBegin = new LiteralControl("<tr><td>");
                    this.Controls.Add(lcRowBegin);
                    Label lblCaption = new Label();
                    lblCaption.Text = aListParamFilter.Item[i].Caption;
                    lblCaption.ToolTip = "Label";
                    // View state is off for captions and inputs; their content is rebuilt from the
                    // filter list on every request.
                    lblCaption.EnableViewState = false;
                    this.Controls.Add(lblCaption);
                    LiteralControl lcCellBegin = new LiteralControl("<td>");
                    this.Controls.Add(lcCellBegin);
                    if (pxq != null)
                    {
                        // Only types "E" and "C" produce an input; any other value, including
                        // empty, leaves the cell without one.
                        if (aListParamFilter.Item[i].TypeKompo == "E")
                        {
                            TextBox edtFilter = new TextBox();
                            // AutoPostBack posts the page when the text changes, which leads to
                            // LoadValueFromContext and a rebuilt select on that postback.
                            edtFilter.AutoPostBack = true;
                            edtFilter.ToolTip = "Edit";
                            edtFilter.EnableViewState = false;
                            // This ID must equal the name LoadValueFromContext builds, because
                            // posted values are looked up by it. Example: FieldName "f51;f52" and
                            // ParentFieldName "p" give "edtFilter_f51_f52_p".
                            edtFilter.ID = "edtFilter_" + aListParamFilter.Item[i].FieldName.Replace(";", "_") + "_" + aListParamFilter.Item[i].ParentFieldName;
                            edtFilter.Text = aListParamFilter.Item[i].NewValue;
                            edtFilter.Font.Name = "verdana";
                            edtFilter.Font.Size = FontUnit.XSmall;
                            edtFilter.Style["Border"] = "solid 1px #7f9db9";
                            this.Controls.Add(edtFilter);
                        }
                        if (aListParamFilter.Item[i].TypeKompo == "C")
                        {
                            DropDownList cmbFilter = new DropDownList();
                            cmbFilter.AutoPostBack = true;
                            cmbFilter.ToolTip = "Edit";
                            cmbFilter.EnableViewState = false;
                            cmbFilter.ID = "edtFilter_" + aListParamFilter.Item[i].FieldName.Replace(";", "_") + "_" + aListParamFilter.Item[i].ParentFieldName;
                            cmbFilter.Font.Name = "verdana";
                            cmbFilter.Font.Size = FontUnit.XSmall;
                            cmbFilter.Style["Border"] = "solid 1px #7f9db9";
                            // NewValue goes by ref: for fly-combo lists LoadList resets it to
                            // ChooseValueText when the stored value is not among the loaded items,
                            // and that reset stays in the filter list that BuildSQLSelect reads
                            // afterwards.
                            LoadList(aListParamFilter.Item[i].FieldName, cmbFilter, aListParamFilter.Item[i].ChooseValueText, aListParamFilter.Item[i].ParentFieldName, ref aListParamFilter.Item[i].NewValue, pxq, aListParamFilter.Item[i].MiddleFieldName,aListParamFilter.Item[i].WebQueryNameDetail);
                            this.Controls.Add(cmbFilter);
                        }
                    }

                    LiteralControl lcBreak = new LiteralControl("<br />");
                    this.Controls.Add(lcBreak);
                }
                if (aListParamFilter.Item.Count > 0)
                {
                    if (TableEnd)
                    {
                        LiteralControl lcTableEnd = new LiteralControl("</table>");
                        this.Controls.Add(lcTableEnd);
                    }
                }
            }
            base.CreateChildControls();
        }
        #endregion

        #region - Metody -
        /// <summary>
        /// Prida filter rucne
        /// </summary>
        public void AddParamFilter(string aFieldName, string aCaption)
        {
            // Overload with no parent field and no default value (both empty strings).
            AddParamFilter(aFieldName, aCaption, string.Empty, string.Empty);
        }
        /// <summary>
        /// Prida filter rucne
        /// </summary>
        public void AddParamFilter(string aFieldName, string aCaption, string aFieldNameParent)
        {
            // Overload with a parent field and an empty default value.
            AddParamFilter(aFieldName, aCaption, aFieldNameParent, string.Empty);
        }
        /// <summary>
        /// Prida filter rucne
        /// </summary>
        public void AddParamFilter(string aFieldName, string aCaption, string aFieldNameParent, string aDefaultValue)
        {
            // The ParamFilter fills itself from the arguments and the list only appends, so call
            // order decides row order and adding the same field twice produces two rows. A filter
            // appended on a postback after OnInit is added to the restored list.
            ParamFilter aParamFilter = new ParamFilter();
            aParamFilter.AddParamFilter(aFieldName, aCaption, aFieldNameParent, aDefaultValue);
            aListParamFilter.Add(aParamFilter);
        }

        /// <summary>
        /// pridava ine vieci SQL where podmienky s table selectu do WHERE
        /// </summary>
        /// <param name="aAddWhere"></param>
        public void AddParamFilterWhere(string aAddWhere)
        {
            // Null or empty input is ignored, so this cannot clear an existing condition; a
            // non-empty value replaces, not extends, the previous extra WHERE. BuildSQLSelect
            // notices the change because it differs from the last-used copy.
            if (!string.IsNullOrEmpty(aAddWhere))
            {
                aParamsBuiltSQLEvent.AddWhere = aAddWhere;
            }
        }
        #endregion

        #region - Privatne metody -
        /// <summary>
        /// Vykona analyzu a nastavy parametre Kompo
        /// </summary>
        /// <param name="PxWQuery"></param>
        private void RunAnalyze(PxWebQuery PxWQuery)
        {
            // Restore generate table Name to SQL for not -1-;-2-;  CreatePartSQLWhere
            GenerateTableNameToSQL = false;
            // The table-prefix flag was reset to false just above and is switched on only when
            // some filter is a web-query field with a parent, because that case joins another
            // table; the flag lives in session, so later builds follow it too. With a null query
            // nothing is classified.
            if (PxWQuery != null)
            {
                // Kinds are tried in order: key list, web query, fly combo, repeated-column group,
                // then plain edit; the first kind the query reports for the field decides.
                // TypeKompo "C" renders a drop-down list and "E" a text box, and TypeAddParam is
                // set to "K", "W" or "F" after the kind the list came from.
                for (int i = 0; i < aListParamFilter.Item.Count; i++)
                {
                    string aFieldNameCopy = aListParamFilter.Item[i].FieldName;
                    if (PxWQuery.IsFieldParamKey(aFieldNameCopy))
                    {
                        aListParamFilter.Item[i].TypeKompo = "C";
                        aListParamFilter.Item[i].TypeAddParam = "K";
                        aListParamFilter.Item[i].TableName = PxWQuery.TableName;
                    }
                    else
                    {
                        if (PxWQuery.IsFieldParamWebQuery(aFieldNameCopy))
                        {
                            // A web-query field with no parent lists its values directly from the
                            // main query's parameter.
                            if (string.IsNullOrEmpty(aListParamFilter.Item[i].ParentFieldName))
                            {
                                aListParamFilter.Item[i].TypeKompo = "C";
                                aListParamFilter.Item[i].TypeAddParam = "W";
                                aListParamFilter.Item[i].TableName = PxWQuery.TableName;
                            }
                            else
                            {
                                // ak je spravne nastaveny ParentFieldNa
                                // tak ten WebQuery (temp) je vzdy siroky - je v aj vdetaile
                                GenerateTableNameToSQL = true;
                                // With a parent, the field points to another query named by the
                                // main query's parameter; that query's table becomes the filter's
                                // table, and RunAnalyzeDetailFromFieldNameParent picks the control
                                // type and middle field by looking for the parent among its
                                // columns.
                                string xn = PxWQuery.GetNameCisQueryFromParamWebQuery(aListParamFilter.Item[i].FieldName);
                                PxWebQuery aPxWebQueryCis = GetPxWebQueryFromName(xn);
                                aListParamFilter.Item[i].WebQueryNameDetail=xn;
                                aListParamFilter.Item[i].TableName = aPxWebQueryCis.TableName;
                                // continuuje vcisoznamniku
                                // vykonat nasledujuce akcie pri RunAnalyze
                                RunAnalyzeDetailFromFieldNameParent(aListParamFilter.Item[i].ParentFieldName, ref aListParamFilter.Item[i].TypeKompo, ref aListParamFilter.Item[i].TypeAddParam, aPxWebQueryCis,ref aListParamFilter.Item[i].MiddleFieldName);
                                // The repeat count comes from the referenced query for the middle
                                // field found above; an empty middle field is passed as it is.
                                aListParamFilter.Item[i].RepeatField =aPxWebQueryCis.GetMaxCountRepeatFromParamGreatWebQuery(aListParamFilter.Item[i].MiddleFieldName);
                            }
                        }
                        else
                        {
                            if (PxWQuery.IsFieldParamFlyComboBox(aFieldNameCopy))
                            {
                                // The default parent applied below is element 0 of
                                // GetKeyFieldsParamFlyComboBox and is stored in the filter, so the
                                // control ID built from it stays the same on later requests.
                                aListParamFilter.Item[i].TypeKompo = "C";
                                aListParamFilter.Item[i].TypeAddParam = "F";
                                aListParamFilter.Item[i].TableName = PxWQuery.TableName;
                                // without a parent the filter lists the fly combo's first level
                                if (string.IsNullOrEmpty(aListParamFilter.Item[i].ParentFieldName)) aListParamFilter.Item[i].ParentFieldName = PxWQuery.GetKeyFieldsParamFlyComboBox(aFieldNameCopy)[0].ToString();
                            }
                            else
                            {
                                // Necislovane teda je to 51;52 
                                if (PxWQuery.IsFieldParamGreatWebQuery(aFieldNameCopy))
                                {
                                    // to sa nesmie prejavit pri detaile
                                    aListParamFilter.Item[i].RepeatField = PxWQuery.GetMaxCountRepeatFromParamGreatWebQuery(aFieldNameCopy);
                                    // Names come back as a ";" list; GetListFromStr with true
                                    // drops the last character of each name. Example:
                                    // "f51;f52;f53" gives "f5" three times, and appending "1"
                                    // rebuilds the first repeated column "f51".
                                    string aAllFieldNames = PxWQuery.GetEditAllFieldNamesFromParamGreatWebQuery(aFieldNameCopy);
                                    string aAllFieldNamesCopy = PxWQuery.GetEditAllFieldNamesFromParamGreatWebQuery(aFieldNameCopy);
                                    ArrayList sa = null;
                                    sa=GetListFromStr(aAllFieldNamesCopy, true);
                                    // -1- vytvorim temp pole pre diferenciaciu 51;52; rozobratie na jednodrive, aj polia -1- jedno po druhom sa hlada s tym ako nizsie pre -1-
                                    for (int j=0;j<sa.Count;j++)
                                    {
                                        string aNM = aListParamFilter.Item[i].ParentFieldName;
                                        // Compared in lower case with the filter's parent: the
                                        // parent picks which repeated group the filter targets,
                                        // and the type then follows that group's first column. The
                                        // loop does not stop on a match, so a later fly-combo
                                        // group can still overwrite the type chosen here.
                                        if (sa[j].ToString().ToLower()+"1" == aNM.ToLower())
                                        {
                                            if (PxWQuery.IsFieldParamKey(sa[j].ToString().ToLower()+"1"))
                                            {
                                                aListParamFilter.Item[i].TypeKompo = "C";
                                                aListParamFilter.Item[i].TypeAddParam = "K";
                                                aListParamFilter.Item[i].TableName = PxWQuery.TableName;
                                            }
                                            else
                                            {
                                                if (PxWQuery.IsFieldParamWebQuery(sa[j].ToString().ToLower() + "1"))
                                                {
                                                    aListParamFilter.Item[i].TypeKompo = "C";
                                                    aListParamFilter.Item[i].TypeAddParam = "W";
                                                    aListParamFilter.Item[i].TableName = PxWQuery.TableName;
                                                }
                                                else
                                                {
                                                    // A matching group that is neither key list nor web
                                                    // query becomes a plain text box.
                                                    aListParamFilter.Item[i].TypeKompo = "E";
                                                    aListParamFilter.Item[i].TypeAddParam = "";
                                                    aListParamFilter.Item[i].TableName = PxWQuery.TableName;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // A non-matching group backed by a fly combo still
                                            // switches the filter to a drop-down list, although
                                            // its parent names a different group.
                                            if (PxWQuery.IsFieldParamFlyComboBox(sa[j].ToString().ToLower() + "1"))
                                            {
                                                aListParamFilter.Item[i].TypeKompo = "C";
                                                aListParamFilter.Item[i].TypeAddParam = "F";
                                                aListParamFilter.Item[i].TableName = PxWQuery.TableName;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // No parameter metadata at all: free-text field with a text
                                    // box.
                                    aListParamFilter.Item[i].TypeKompo = "E";
                                    aListParamFilter.Item[i].TypeAddParam = "";
                                    aListParamFilter.Item[i].TableName = PxWQuery.TableName;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        ///  Load hodnot do DropDowlnList s defaultom nastavi prvy prvok
        /// </summary>
        /// <param name="cmbCombo">DropDownList</param>
        private void LoadList(
                                string aFieldName,
                                DropDownList cmbCombo,
                                string aChooseValueText,
                                string aParentFieldName,
                                ref string aNewValue,
                                PxWebQuery pxq,
                                string aMiddleFieldName,
                                string aWebQueryNameDetail
            )
        {
            // Kinds are tested with separate if statements, so a field the query reports under
            // several kinds receives items from each. Key-list branch: clears the list, puts
            // ChooseValueText first as the "no filter" entry, then the values from
            // GetListFromParamKey.
            if (pxq.IsFieldParamKey(aFieldName))
            {
                // Tu treba vykonitr analyzu podla delimited ,
                string[] sa = pxq.GetListFromParamKey(aFieldName);
                // platne hodnoty pre SQLSending toto nas zaujima to co spusta select realny
                cmbCombo.Items.Clear();
                cmbCombo.Items.Add(aChooseValueText);
                for (int i = 0; i < sa.Length; i++)
                {
                    // C meno, H hodnota
                    cmbCombo.Items.Add(sa[i]);
                }
                // The choose entry was added just above, so the count is at least one and
                // selection goes by value in the else branch.
                if (cmbCombo.Items.Count == 0)
                {
                    cmbCombo.SelectedIndex = -1;
                }
                else
                {
                    // FindByValue returns null when NewValue is not an item; IndexOf(null) is then
                    // -1, nothing is selected and the drop-down shows its first entry, the choose
                    // text.
                    cmbCombo.SelectedIndex = cmbCombo.Items.IndexOf(cmbCombo.Items.FindByValue(aNewValue));
                }
            }
            if (pxq.IsFieldParamWebQuery(aFieldName))
            {
                // Without a parent the items come from the main query's web-query parameter; with
                // a parent the query named in WebQueryNameDetail is used instead, recursing on the
                // middle field.
                if (string.IsNullOrEmpty(aParentFieldName))
                {
                    string[] sa = pxq.GetListFromParamWebQuery(aFieldName);
                    // platne hodnoty pre SQLSending toto nas zaujima to co spusta select realny
                    cmbCombo.Items.Clear();
                    cmbCombo.Items.Add(aChooseValueText);
                    for (int i = 0; i < sa.Length; i++)
                    {
                        // C meno, H hodnota
                        cmbCombo.Items.Add(sa[i]);
                    }

                    cmbCombo.SelectedIndex = cmbCombo.Items.IndexOf(cmbCombo.Items.FindByValue(aNewValue));
                }
                else
                {
                    // toto robim preto aby som vedel naplnit zodpovedajuci datasource
                    PxWebQuery aPxWQdetail = GetPxWebQueryFromName(aWebQueryNameDetail);
                    // The recursive call passes empty middle and detail names, so it fills the
                    // list from the referenced query's own parameter for the middle field.
                    LoadList(aMiddleFieldName, cmbCombo, aChooseValueText, aParentFieldName, ref aNewValue,aPxWQdetail,string.Empty,string.Empty);
                }
            }
            if (pxq.IsFieldParamFlyComboBox(aFieldName))
            {
                string aFieldNameFlyCmbFieldValueList=string.Empty;
                string aFieldNameFlyCmbFieldKeyList=string.Empty;
                string aFieldNameFlyCmbFieldLastValueList=string.Empty;
                string aTableNameFlyCmb=string.Empty;
                //Chceme riesit kaskadovy filter flyCMB, a visi visi
                pxq.GetParamFlyComboBox(aFieldName, out aFieldNameFlyCmbFieldValueList, out aFieldNameFlyCmbFieldKeyList, out aFieldNameFlyCmbFieldLastValueList, out aTableNameFlyCmb);
                // je to zastupnk muze to by klidne aj 50
                string xCopy=aFieldNameFlyCmbFieldValueList.ToLower();
                // Makes the last level name end in ";" too, since the test below looks for parent
                // + ";". The string must be non-empty, as Length - 1 would be -1.
                if (xCopy[xCopy.Length - 1].ToString() != ";") xCopy = xCopy + ";";
                string aParentFieldNameFlyCmb=aParentFieldName.ToLower()+ ";";
                PxWebQuery pxq_FlyCmb = GetPxWebQueryFromName(aTableNameFlyCmb);
                //------- filter -----------
                string aFilterPartWhere=string.Empty;
                //----------------
                ArrayList aFlyCmbFieldKeyList = null;
                ArrayList aFlyCmbFieldValueList = null;
                aFlyCmbFieldKeyList = GetListFromStr(aFieldNameFlyCmbFieldLastValueList, false);
                aFlyCmbFieldValueList = GetListFromStrLower(aFieldNameFlyCmbFieldValueList, false);
                // The parent's position in the level list decides how many earlier levels narrow
                // the list. Example: levels "country;region;city", columns "c_id;r_id;t_id" and
                // parent "city" give index 2, and the loop builds c_id like 'X' and r_id like 'Y'
                // from this field's filters whose parents are "country" and "region". The parent
                // must be listed: index -1 makes aFlyCmbFieldKeyList[iIndexFlyCmb] throw
                // ArgumentOutOfRangeException.
                int iIndexFlyCmb = aFlyCmbFieldValueList.IndexOf(aParentFieldName.ToLower());
                // tu idem nazad
                if (xCopy.ToLower().IndexOf(aParentFieldNameFlyCmb) != -1)
                {
                    // musi tu byt mensik ako iIndexFlyCmb pretoze hodnota 51;52;53;54
                    // dame vsetky hodnota 1..iIndexFlyCmb ako filter
                    for (int x = 0; x < iIndexFlyCmb; x++)
                    {
                        if (x == 0)
                        {
                            // Each earlier level's value comes from GetLastValueFlyCMB and is
                            // escaped before quoting; an unset level contributes its choose text
                            // and an unknown one an empty string.
                            aFilterPartWhere = aFilterPartWhere + aFlyCmbFieldKeyList[x].ToString() + " like '" + EscapeSqlLiteral(GetLastValueFlyCMB(aFieldName, aFlyCmbFieldValueList[x].ToString())) + "'";
                        }
                        else
                        {
                            aFilterPartWhere = aFilterPartWhere + " and " + aFlyCmbFieldKeyList[x].ToString() + " like '" + EscapeSqlLiteral(GetLastValueFlyCMB(aFieldName, aFlyCmbFieldValueList[x].ToString())) + "'";
                        }
                    }
                }
                // The list for the parent's level is fetched for that level's column, narrowed by
                // the filter built above (empty at the first level).
                ArrayList sa = pxq.GetListFromParamFlyComboBox(aFieldName, aFlyCmbFieldKeyList[iIndexFlyCmb].ToString(), aFilterPartWhere);
                if (sa != null)
                {
                    // platne hodnoty pre SQLSending toto nas zaujima to co spusta select realny
                    cmbCombo.Items.Add(aChooseValueText);
                    for (int i = 0; i < sa.Count; i++)
                    {
                        // C meno, H hodnota
                        cmbCombo.Items.Add(sa[i].ToString());
                    }
                }
                // A stored value absent from the fetched items is reset through the ref parameter
                // to ChooseValueText, which BuildSQLSelect treats as "no condition"; a change at a
                // higher level therefore clears lower levels whose old value no longer fits.
                if (sa == null || sa.IndexOf(aNewValue) == -1) aNewValue = aChooseValueText;
                cmbCombo.SelectedIndex = cmbCombo.Items.IndexOf(cmbCombo.Items.FindByValue(aNewValue));
            }
            // Repeated-column group: for the group whose first column is the parent, the list is
            // loaded for that parent column itself; other groups backed by a fly combo are loaded
            // as a cascade.
            if (pxq.IsFieldParamGreatWebQuery(aFieldName))
            {
                string aAllFieldNames = pxq.GetEditAllFieldNamesFromParamGreatWebQuery(aFieldName);
                ArrayList a = null;
                a=GetListFromStr(aAllFieldNames,true);
                for (int i = 0; i < a.Count; i++)
                {
                    // idem loadnut dalsi ak to co sa hlada je v zozname 51;52;53;54 ale mozno aj viac ako toto !!!!
                    // ak som to nasiel, idem hladat podla hodnota 50;51;52;. teda 51;52;53;54 +'50;
                    // ak nenajdem tak to co mam nahlavlu iba prepisujem

                    if (a[i].ToString().ToLower() + "1" == aParentFieldName.ToLower())
                    {
                        // Recursion passes an empty parent, so the parent column is handled by its
                        // own kind (key list, web query, fly combo).
                        LoadList(aParentFieldName,cmbCombo,aChooseValueText, string.Empty, ref aNewValue, pxq, aMiddleFieldName, aWebQueryNameDetail);
                    }
                    else
                    {
                        if (pxq.IsFieldParamFlyComboBox(a[i].ToString() + "1"))
                        {
                            //Chceme riesit kaskadovy filter flyCMB, a visi visi
                              string aFieldNameFlyCmbFieldValueList=string.Empty;
                              string aFieldNameFlyCmbFieldKeyList=string.Empty;
                              string aFieldNameFlyCmbFieldLastValueList=string.Empty;
                              string aTableNameFlyCmb=string.Empty;
                             // Same cascade as the fly-combo branch, but for the group's first
                             // column; here the lists keep their case, the parent is searched
                             // case-sensitively, and earlier-level values are looked up under this
                             // group field's name.
                             pxq.GetParamFlyComboBox(a[i].ToString() + "1", out aFieldNameFlyCmbFieldValueList, out aFieldNameFlyCmbFieldKeyList, out aFieldNameFlyCmbFieldLastValueList, out aTableNameFlyCmb);
                             // je to zastupnk muze to by klidne aj 50
                              string xCopy = aFieldNameFlyCmbFieldValueList.ToLower();
                            if (xCopy[xCopy.Length - 1].ToString() != ";") xCopy = xCopy + ";";
                            string aParentFieldNameFlyCmb = aParentFieldName.ToLower() + ";";
                            PxWebQuery pxq_FlyCmb = GetPxWebQueryFromName(aTableNameFlyCmb);
                            //------- filter -----------
                            string aFilterPartWhere = string.Empty;
                            //----------------
                            ArrayList aFlyCmbFieldKeyList = null;
                            ArrayList aFlyCmbFieldValueList = null;
                            aFlyCmbFieldKeyList = GetListFromStr(aFieldNameFlyCmbFieldLastValueList, false);
                            aFlyCmbFieldValueList = GetListFromStr(aFieldNameFlyCmbFieldValueList, false);
                            int iIndexFlyCmb = aFlyCmbFieldValueList.IndexOf(aParentFieldName.ToString());
                            // tu idem nazad
                            if (xCopy.ToLower().IndexOf(aParentFieldNameFlyCmb) != -1)
                            {
                                // musi tu byt mensik ako iIndexFlyCmb pretoze hodnota 51;52;53;54
                                // dame vsetky hodnota 1..iIndexFlyCmb ako filter
                                for (int x = 0; x < iIndexFlyCmb; x++)
                                {
                                    if (x == 0)
                                    {
                                        aFilterPartWhere = aFilterPartWhere + aFlyCmbFieldKeyList[x].ToString() + " like '" + EscapeSqlLiteral(GetLastValueFlyCMB(aFieldName, aFlyCmbFieldValueList[x].ToString())) + "'";
                                    }
                                    else
                                    {
                                        aFilterPartWhere = aFilterPartWhere + " and " + aFlyCmbFieldKeyList[x].ToString() + " like '" + EscapeSqlLiteral(GetLastValueFlyCMB(aFieldName, aFlyCmbFieldValueList[x].ToString())) + "'";
                                    }
                                }
                            }
                            // Same index as iIndexFlyCmb; it selects the column for the parent's
                            // level.
                            int iFlyCmb = aFlyCmbFieldValueList.IndexOf(aParentFieldName.ToString());
                            ArrayList sa = pxq.GetListFromParamFlyComboBox(a[i].ToString() + "1", aFlyCmbFieldKeyList[iFlyCmb].ToString(), aFilterPartWhere);
                            if (sa != null)
                            {
                                // platne hodnoty pre SQLSending toto nas zaujima to co spusta select realny
                                cmbCombo.Items.Add(aChooseValueText);
                                for (int j = 0; j < sa.Count; j++)
                                {
                                    // C meno, H hodnota
                                    cmbCombo.Items.Add(sa[j].ToString());
                                }
                            }
                            // As in the fly-combo branch, a value absent from the new items is
                            // reset to the choose text. Items are appended without clearing, so
                            // several matching groups add to one list.
                            if (sa == null || sa.IndexOf(aNewValue) == -1) aNewValue = aChooseValueText;
                            cmbCombo.SelectedIndex = cmbCombo.Items.IndexOf(cmbCombo.Items.FindByValue(aNewValue));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ziska posledne nastavene hodnoty podla aFieldName Parent
        /// </summary>
        /// <param name="aFieldName"></param>
        /// <param name="aParentFieldName"></param>
        /// <returns></returns>
        private string GetLastValueFlyCMB(string aFieldName, string aParentFieldName)
        {
            // Scans the filter list for the first entry whose field (or middle field) and parent
            // equal the arguments, ignoring case. An entry with an empty value yields its
            // ChooseValueText, which the cascade filters then compare with "like"; no entry at all
            // yields an empty string.
            for (int i = 0; i < aListParamFilter.Item.Count; i++)
            {
                if (aListParamFilter.Item[i].FieldName.ToLower() == aFieldName.ToLower() && aListParamFilter.Item[i].ParentFieldName.ToLower() == aParentFieldName.ToLower())
                {
                    if (string.IsNullOrEmpty(aListParamFilter.Item[i].NewValue))
                        return aListParamFilter.Item[i].ChooseValueText;
                    else
                        return aListParamFilter.Item[i].NewValue;
                }
                // A filter can also match through its MiddleFieldName, which RunAnalyze fills for
                // web-query fields that have a parent.
                if (!string.IsNullOrEmpty(aListParamFilter.Item[i].MiddleFieldName))
                {
                    if (aListParamFilter.Item[i].MiddleFieldName.ToLower() == aFieldName.ToLower() && aListParamFilter.Item[i].ParentFieldName.ToLower() == aParentFieldName.ToLower())
                    {
                        if (string.IsNullOrEmpty(aListParamFilter.Item[i].NewValue))
                            return aListParamFilter.Item[i].ChooseValueText;
                        else
                            return aListParamFilter.Item[i].NewValue;
                    }
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// zdvoji apostrofy v textovej hodnote vkladanej do SQL podmienky
        /// </summary>
        /// <param name="aValue"></param>
        /// <returns></returns>
        private static string EscapeSqlLiteral(string aValue)
        {
            // Doubles each apostrophe so the value can sit inside '...' in a generated condition:
            // O'Neil becomes O''Neil. Null stays null.
            if (aValue == null) return null;
            return aValue.Replace("'", "''");
        }
        /// <summary>
        /// upravi textovu hodnotu pre SQL podmienku podla typu servera (mysql pouziva aj spatne lomitko)
        /// </summary>
        /// <param name="aValue"></param>
        /// <param name="aServerName"></param>
        /// <returns></returns>
        private static string EscapeSqlLiteral(string aValue, string aServerName)
        {
            string s = EscapeSqlLiteral(aValue);
            // For a server named "mysqlserver" (any case) backslashes are doubled as well: a\b'
            // becomes a\\b''. Other server names get only the apostrophe doubling.
            if (s != null && aServerName != null && aServerName.ToLower() == "mysqlserver") s = s.Replace("\\", "\\\\");
            return s;
        }
        /// <summary>
        /// Splits a ";" list into an ArrayList, adding a trailing ";" when missing; with
        /// LastCharDelete each item loses its final character. Example: "f51;f52" gives
        /// ["f51","f52"], or ["f5","f5"] with LastCharDelete. Case is kept, and the input must be
        /// non-empty because its last character is read.
        /// </summary>
        private ArrayList GetListFromStr(string aAllFieldNames, bool LastCharDelete)
        {
            ArrayList l = new ArrayList();
            string aAddFieldNames = aAllFieldNames.ToString();
            // zabezpecenie ak nieje ; na konci textu
            char aN = aAddFieldNames[aAddFieldNames.Length - 1];
            if (aN.ToString()!=";") aAddFieldNames += ";";
            int xn;
            // Each pass takes the text up to the next ";"; the guaranteed trailing ";" makes the
            // last item count and leaves an empty remainder that ends the loop.
            while (aAddFieldNames.IndexOf(";") != -1)
            {
                xn = aAddFieldNames.IndexOf(";");
                if(LastCharDelete) l.Add(aAddFieldNames.Substring(0, xn - 1)); else l.Add(aAddFieldNames.Substring(0, xn));
                aAddFieldNames = aAddFieldNames.Substring(xn + 1, aAddFieldNames.Length - xn - 1);
            }
            return l;
        }
        /// <summary>
        /// Same split as GetListFromStr, but the text is lowered first so items compare directly
        /// with lowered field names.
        /// </summary>
        private ArrayList GetListFromStrLower(string aAllFieldNames, bool LastCharDelete)
        {
            ArrayList l = new ArrayList();
            string aAddFieldNames = aAllFieldNames.ToLower();
            char aN = aAddFieldNames[aAddFieldNames.Length - 1];
            if (aN.ToString() != ";") aAddFieldNames += ";";
            // zabezpecenie ak nieje ; na konci textu
            int xn;
            while (aAddFieldNames.IndexOf(";") != -1)
            {
                xn = aAddFieldNames.IndexOf(";");
                if (LastCharDelete) l.Add(aAddFieldNames.Substring(0, xn - 1)); else l.Add(aAddFieldNames.Substring(0, xn));
                aAddFieldNames = aAddFieldNames.Substring(xn + 1, aAddFieldNames.Length - xn - 1);
            }
            return l;
        }
        /// <summary>
        /// Comma variant, lowered; items are not trimmed, so "a,b" gives ["a","b"] while "a, b"
        /// gives ["a"," b"].
        /// </summary>
        private ArrayList GetListFromDelimitComma(string aAllFieldNames, bool LastCharDelete)
        {
            ArrayList l = new ArrayList();
            string aAddFieldNames = aAllFieldNames.ToLower();
        char aN = aAddFieldNames[aAddFieldNames.Length - 1];
            if (aN.ToString() != ",") aAddFieldNames += ",";
            // zabezpecenie ak nieje , na konci textu
            int xn;
            while (aAddFieldNames.IndexOf(",") != -1)
            {
                xn = aAddFieldNames.IndexOf(",");
                if (LastCharDelete) l.Add(aAddFieldNames.Substring(0, xn - 1)); else l.Add(aAddFieldNames.Substring(0, xn));
                aAddFieldNames = aAddFieldNames.Substring(xn + 1, aAddFieldNames.Length - xn - 1);
            }
            return l;
        }
        /// <summary>
        /// Space variant, lowered, used to split search text into words: "Jan Novak" gives
        /// ["jan","novak"]. Consecutive spaces produce an empty item.
        /// </summary>
        private ArrayList GetListDelSpaceFromStr(string aAllFieldNames, bool LastCharDelete)
        {
            ArrayList l = new ArrayList();
            string aAddFieldNames = aAllFieldNames.ToLower();
            char aN = aAddFieldNames[aAddFieldNames.Length - 1];
            if (aN.ToString() != " ") aAddFieldNames += " ";
            // zabezpecenie ak nieje medzera na konci textu
            int xn;
            while (aAddFieldNames.IndexOf(" ") != -1)
            {
                xn = aAddFieldNames.IndexOf(" ");
                if (LastCharDelete) l.Add(aAddFieldNames.Substring(0, xn - 1)); else l.Add(aAddFieldNames.Substring(0, xn));
                aAddFieldNames = aAddFieldNames.Substring(xn + 1, aAddFieldNames.Length - xn - 1);
            }
            return l;
        }
        #endregion
        /// <summary>
        /// Nacitam hodnoty z kontextu
        /// </summary>
        private void LoadValueFromContext()
        {
            // The previous NewValue moves to OldValue before the posted value is read;
            // BuildSQLSelect compares the two to decide whether the select must be rebuilt. The
            // posted name is built exactly like the control ID in CreateChildControls.
            for (int i = 0; i < aListParamFilter.Item.Count; i++)
            {
                aListParamFilter.Item[i].OldValue = aListParamFilter.Item[i].NewValue;
                aListParamFilter.Item[i].NewValue = GetValueFromContext("edtFilter_" + aListParamFilter.Item[i].FieldName.Replace(";", "_") + "_" + aListParamFilter.Item[i].ParentFieldName);
            }
        }

        /// <summary>
        /// Pôvodná query z ktorej sa zostavuje zápis do DataBázy
        /// </summary>
        public string OrigSQLSelect
        {
            set
            {
                // Kept in session under Name + ".OrigSQLSelect", outside the objects restored by
                // OnInit, so once set it survives postbacks; until then it reads null and
                // RebuilSqlSelectForWebQuery does nothing.
                SavePropertyToSession("OrigSQLSelect", value);
            }
            get
            {
                return LoadPropertyFromSession("OrigSQLSelect");
            }
        }

        /// <summary>
        /// Zost2va sa z odvodenou podmienkou where z filtrovania, ak je to prazdny string bude to povazovane ze je bez filtra
        /// </summary>
        public string OutSQLSelect
        {
            get
            {
                // bBuildSQLSelect is a plain field, so each request starts unbuilt; the first read
                // builds and later reads return the cached text. An empty result means the last
                // build found no change, not necessarily that no filter is set.
                if (bBuildSQLSelect) return sOutSQLSelect; else
                {
                    BuildSQLSelect();
                    return sOutSQLSelect;
                }
            }
        }
        /// <summary>
        /// Pri generovani SQL podmienok pouzi z referencnej tabuliky name alebo nie, pouziva sa privatne pri analyze
        /// </summary>
        internal bool GenerateTableNameToSQL
        {
            get
            {
                // Session-backed, default false; RunAnalyze sets it, and CreatePartSQLWhere and
                // BuildSQLSelect read it to decide on "table." prefixes and the joined-table
                // rewrite.
                return LoadBoolPropertyFromSession("GenTblName");
            }
            set
            {
                SavePropertyToSession("GenTblName", value);
            }
        }
        /// <summary>
        /// ulozenie hodnoty do SESSION
        /// </summary>
        /// <param name="PropertyName"></param>
        /// <param name="Value"></param>
        private void SavePropertyToSession(string PropertyName, string Value)
        {
            // Key example: Name "_ctl00$flt1" and property "OrigSQLSelect" give
            // "_ctl00$flt1.OrigSQLSelect"; the dot keeps these keys apart from the OnInit keys,
            // which have no separator.
            string s = Name + "." + PropertyName;
            this.Page.Session[s] = Value;
        }
        /// <summary>
        /// napnite z session
        /// </summary>
        /// <param name="PropertyName"></param>
        /// <returns></returns>
        private string LoadPropertyFromSession(string PropertyName)
        {
            string s = Name + "." + PropertyName;
            // Null when the key is missing; a non-string stored value makes the cast throw.
            return (string)this.Page.Session[s];
        }
        /// <summary>
        /// napnite z session
        /// </summary>
        /// <param name="PropertyName"></param>
        /// <returns></returns>
        private bool LoadBoolPropertyFromSession(string PropertyName)
        {
            string s = Name + "." + PropertyName;
            // A missing key reads as false; a present value must be a boxed bool to unbox.
            if (this.Page.Session[s] == null) return false; else
                return (bool)this.Page.Session[s];
        }
        /// <summary>
        /// ulozenie hodnoty do SESSION
        /// </summary>
        /// <param name="PropertyName"></param>
        /// <param name="Value"></param>
        private void SavePropertyToSession(string PropertyName, bool Value)
        {
            // Bool overload with the same key format as the string one, so one property has to be
            // written with one type throughout.
            string s = Name + "." + PropertyName;
            this.Page.Session[s] = Value;
        }
        /// <summary>
        /// zostavi vystup na zaklade dat - nastavuje OutSQLSelect
        /// </summary>
        private void BuildSQLSelect()
        {
            StringBuilder sb = new StringBuilder();
            string partWhere = string.Empty;
            bBuildSQLSelect = false;
            bool bRebuild = false;
            string aFieldNameCis = string.Empty;
            // Zistim, ci sa rebuild isql

            for (int i = 0; i < aListParamFilter.Item.Count; i++)
            {
                // A rebuild is needed when any filter's value changed since the previous request
                // (OldValue is filled by LoadValueFromContext) or when any extra SQL part differs
                // from the copy the last build used.
                if (aListParamFilter.Item[i].NewValue != aListParamFilter.Item[i].OldValue)
                {
                    bRebuild = true;
                }
            }

            // AddSelect and AddFrom take part only in this change test; the output appends
            // AddWhere but never AddSelect or AddFrom.
            if (aParamsBuiltSQLEvent.AddSelect != aParamsBuiltSQLEventOld.AddSelect
                ||
                aParamsBuiltSQLEvent.AddFrom != aParamsBuiltSQLEventOld.AddFrom
                ||
                aParamsBuiltSQLEvent.AddWhere != aParamsBuiltSQLEventOld.AddWhere
            )
            {
                bRebuild = true;
            }


            if (bRebuild)
            {
                // Filter conditions need the main query; without a data-source id only AddWhere
                // contributes.
                if (PxDataSourceIdName != string.Empty)
                {
                    PxWebQuery pxq = GetPxWebQueryFromName(PxDataSourceIdName);
                    // aFieldNameCis takes the main query's table name, used later as the column
                    // prefix when other tables are joined.
                    aFieldNameCis = pxq.TableName;
                    for (int i = 0; i < aListParamFilter.Item.Count; i++)
                    {
                        // Text boxes ("E") add a condition only when non-empty and use the like
                        // form; drop-down filters add one whenever the value differs from
                        // ChooseValueText and use the "=" form, unless CreatePartSQLWhere switches
                        // to like itself.
                        if (aListParamFilter.Item[i].TypeKompo == "E")
                        {
                            // ak je prazdny neriesim 
                            if (!string.IsNullOrEmpty(aListParamFilter.Item[i].NewValue))
                            {
                                partWhere = CreatePartSQLWhere(aListParamFilter.Item[i].FieldName, aListParamFilter.Item[i].ParentFieldName, aListParamFilter.Item[i].NewValue, aListParamFilter.Item[i].RepeatField, pxq, true, aListParamFilter.Item[i].FindModeVarchar,aListParamFilter.Item[i].TableName);
                                // CreatePartSQLWhere can return empty or null (no key for the
                                // value, no matching row); such filters are skipped, so no
                                // dangling " and " appears.
                                if (!string.IsNullOrEmpty(partWhere))
                                {
                                    if (sb.Length != 0) sb.Append(" and ");
                                    sb.Append(partWhere);
                                }
                            }

                        }
                        else
                        {
                            if (aListParamFilter.Item[i].NewValue != aListParamFilter.Item[i].ChooseValueText)
                            {
                                partWhere = CreatePartSQLWhere(aListParamFilter.Item[i].FieldName, aListParamFilter.Item[i].ParentFieldName, aListParamFilter.Item[i].NewValue, aListParamFilter.Item[i].RepeatField, pxq, false, aListParamFilter.Item[i].FindModeVarchar,aListParamFilter.Item[i].TableName);
                                if (!string.IsNullOrEmpty(partWhere))
                                {
                                    if (sb.Length != 0) sb.Append(" and ");
                                    sb.Append(partWhere);
                                }
                            }
                        }
                    }
                }
                // priamy pristup na WHERE
                if (!string.IsNullOrEmpty(aParamsBuiltSQLEvent.AddWhere))
                {
                    // AddWhere is appended as given, after the filter conditions.
                    if (!string.IsNullOrEmpty(sb.ToString())) sb.Append(" and ");
                    sb.Append(aParamsBuiltSQLEvent.AddWhere);
                }
                if (aParamsBuiltSQLEvent.AddSelect != aParamsBuiltSQLEventOld.AddSelect
                || aParamsBuiltSQLEvent.AddFrom != aParamsBuiltSQLEventOld.AddFrom
                || aParamsBuiltSQLEvent.AddWhere != aParamsBuiltSQLEventOld.AddWhere
                )
                {
                    // Copying the parts into the "old" copy marks them as used, so later builds
                    // rebuild for them only if they change again.
                    aParamsBuiltSQLEventOld.AddSelect = aParamsBuiltSQLEvent.AddSelect;
                    aParamsBuiltSQLEventOld.AddFrom = aParamsBuiltSQLEvent.AddFrom;
                    aParamsBuiltSQLEventOld.AddWhere = aParamsBuiltSQLEvent.AddWhere;
                }
            }
            // nastavime output
            bBuildSQLSelect = true;
            // teraz postavim aSQLSelect a nastavim podmienku PArt Where
            StringBuilder sbb = new StringBuilder();
            // Without a rebuild sbb stays empty and so does the output. With one, the base select
            // comes from session and the conditions are attached. Example: base "select a from T"
            // and condition "name = 1" give "select a from T where name = 1"; base "select a from
            // T where b=1" gives "select a from T where b=1 and name = 1".
            if (bRebuild)
            {
                sbb.Append(OrigSQLSelect);
                if (!string.IsNullOrEmpty(sb.ToString()))
                {
                    string aX = OrigSQLSelect.ToLower();
                    // The test looks for " where" anywhere in the lowered base text.
                    if (aX.IndexOf(" where") == -1)
                    {
                        sbb.Append(" where ");
                    }
                    else
                    {
                        sbb.Append(" and ");
                    }
                    sbb.Append(sb.ToString());
                }
                // Akumuluj ostatne tabulky z ktorych sa vytvarali podmienky       
                if (GenerateTableNameToSQL)
                {
                    // When conditions reference other tables, the statement is split into select
                    // list, from list and where text at the first "select", "from" and "where" in
                    // the lowered text. Example: "select a,b from T where x=1" gives "a,b", "T"
                    // and "x=1".
                    string aXTbl = sbb.ToString().ToLower();
                    string aSelect = sbb.ToString().Substring(aXTbl.IndexOf("select") + 7, aXTbl.IndexOf("from") - 1 - 7);
                    string aFrom = string.Empty;
                    if (aXTbl.IndexOf("where") != -1)
                        aFrom = sbb.ToString().Substring(aXTbl.IndexOf("from") + 5, aXTbl.IndexOf("where") - 1 - (aXTbl.IndexOf("from") + 5));
                    else
                        aFrom = sbb.ToString().Substring(aXTbl.IndexOf("from") + 5, aXTbl.Length - (aXTbl.IndexOf("from") + 5));
                    string aWhere = string.Empty;
                    if (aXTbl.IndexOf("where") != -1)
                        aWhere = sbb.ToString().Substring(aXTbl.IndexOf("where") + 6, aXTbl.Length - (aXTbl.IndexOf("where") + 6));
                    else
                        aWhere = string.Empty;
                    //  Budem uchovavat tabulky aj pri rebuild, len sa nesmu opakovat
                    for (int i = 0; i < aAllTableNames.Count; i++)
                    {
                        // Each table collected by CreatePartSQLWhere during this request is added
                        // to the from list with ", "; aAllTableNames is a plain field, so it
                        // starts empty on each request.
                        aFrom = aFrom + ", " + aAllTableNames[i].ToString();
                    }
                    if (aAllTableNames.Count > 0)
                    {
                        // With extra tables, each select column is prefixed with the main table so
                        // the names stay unambiguous: "a,b" with table T becomes "T.a, T.b" (the
                        // column names are lowered by the split).
                        ArrayList al = GetListFromDelimitComma(aSelect, false);
                        aSelect = string.Empty;
                        for (int i = 0; i < al.Count; i++)
                        {
                            aSelect = aSelect + aFieldNameCis + "." + al[i].ToString();
                            if (i + 1 != al.Count) aSelect += ", ";
                        }
                    }
                    // The statement is reassembled from the pieces; " where " is left out when
                    // there was no where text.
                    sbb = new StringBuilder("select " + aSelect + " from " + aFrom + (string.IsNullOrEmpty(aWhere) ? "" : " where " + aWhere));
                }
            }
            // nastavim vystup ako OutSQLSelect    
            sOutSQLSelect = sbb.ToString();
        }
        /// <summary>
        /// vytvori SQL Where podmienky
        /// </summary>
        /// <param name="aFieldName">Jedno pole nazov v DataSource</param>
        /// <param name="aNewValue">Hodnota na podla ktorej sa bude filtrovat</param>
        /// <param name="pxq">PxQuery</param>
        /// <param name="bAddLike">Ak je pole nepostojovske</param>
        /// <returns></returns>
        private string CreatePartSQLWhere(string aFieldName, string aParentFieldName, string aNewValue, int iRepeatField, PxWebQuery pxq, bool bAddLike, PxFilterView.FindModeVarchar aFindModeVarchar,string aTableName)
        {
            // Returns one condition for a filter, picked by the parameter kind of aFieldName in
            // pxq: key list, web query with or without parent, fly combo, repeated-column group or
            // plain text. Several branches recurse with another field or query. An empty result
            // means "no condition".
            string result = string.Empty;

                // nikam sa nepyta index
                // ABCD=1,EFGH=2  

                if (pxq.IsFieldParamKey(aFieldName))
                {
                    // ak netvori string tak right zostane OracleException: ORA-00907: chýbajúca pravá zátvorka
                    string xN = pxq.GetKeyFromParamKey(aFieldName, aNewValue);
                    // The shown value is mapped back to its key; a value without a key gives no
                    // condition.
                    if (string.IsNullOrEmpty(xN))
                        return string.Empty;
                    else
                    {
                        StringBuilder sb = new StringBuilder();
                        // A repeat count above 1 tests the same key against numbered copies of the
                        // column, built by replacing the field name's last character with 1..n.
                        // Example: field "col1", repeat 3, key 7 give (col1 = 7 or col2 = 7 or
                        // col3 = 7); with bAddLike each test becomes col1 like '7'.
                        if (iRepeatField > 1) sb.Append("(");
                        for (int i = 1; i < iRepeatField + 1; i++)
                        {
                            if (iRepeatField > 1)
                            {
                            // The filter's table is prefixed when joined tables are in play,
                            // matching the prefixed select list BuildSQLSelect builds.
                            if (GenerateTableNameToSQL)
                            {
                                sb.Append(aTableName);
                                sb.Append(".");
                            }
                                sb.Append(aFieldName.Substring(0, aFieldName.Length - 1).ToString());
                                sb.Append(i.ToString());
                            }
                            else
                            {
                            if (GenerateTableNameToSQL)
                            {
                                sb.Append(aTableName);
                                sb.Append(".");
                            }
                                sb.Append(aFieldName);
                            }
                            // The "=" form writes the key unquoted; the like form wraps it in
                            // quotes.
                            if (bAddLike) sb.Append(" like '"); else sb.Append(" = ");
                            sb.Append(xN);
                            if (bAddLike) sb.Append("'");
                            if (i != iRepeatField) sb.Append(" or ");
                        }
                        if (iRepeatField > 1) sb.Append(")");
                        result = sb.ToString();
                        return result;
                    }
                }
                else
                {
                    if (pxq.IsFieldParamWebQuery(aFieldName))
                    {
                        if (!string.IsNullOrEmpty(aParentFieldName))
                        {
                            // Web query with a parent: the condition is built against the
                            // referenced query, in the like form, and then joined back to the main
                            // table.
                            bAddLike = true;
                            // v detaile hladam podla hodnoty v 51-54 uz podla cisloznamnika - rozparsujem =>51;52;53;54
                            // nasledne najdem podla odpovedajuceho cislo a vezmem KEY-hodnotu z drobnych cislo v detaile
                            // a vratim to ako SELECT X from DETAIL where VALUE="xY"
                            string aFieldNameCis = pxq.GetNameCisQueryFromParamWebQuery(aFieldName);
                            PxWebQuery pxq_cis = GetPxWebQueryFromName(aFieldNameCis);
                            string aPFieldNameCis = aParentFieldName;
                            string aCFieldNameCis = string.Empty;
                            // GetPathCisFromFieldName looks for the parent among the referenced
                            // query's repeated-column groups; when found, aCFieldNameCis holds
                            // that group's column and the recursion filters on it with the parent
                            // as its parent, otherwise the parent column itself is filtered with a
                            // repeat of 1.
                            GetPathCisFromFieldName(ref aPFieldNameCis, ref aCFieldNameCis, pxq_cis);
                            if (!string.IsNullOrEmpty(aCFieldNameCis))
                            {
                                result = CreatePartSQLWhere(aCFieldNameCis.ToString().ToLower(), aPFieldNameCis.ToString().ToLower(), aNewValue, iRepeatField, pxq_cis, bAddLike, aFindModeVarchar, aTableName);
                            }
                            else
                            {
                                result = CreatePartSQLWhere(aPFieldNameCis.ToString().ToLower(), aCFieldNameCis.ToString().ToLower(), aNewValue, 1, pxq_cis, bAddLike, aFindModeVarchar, aTableName);
                            }
                            // A non-empty condition is followed by the join between the main field
                            // and the referenced table's primary key, and the filter's table is
                            // recorded once for the FROM list.
                            if (!string.IsNullOrEmpty(result)) result += GetRelationsMiddleTables(pxq, pxq_cis, aFieldName);
                            if(!string.IsNullOrEmpty(result) && aAllTableNames.IndexOf(aTableName)==-1) aAllTableNames.Add(aTableName);
                            return result;
                        }
                        else
                        {
                            // ak nieje v PARENT nic - pripada len ak to nieje ceciohlavebny parameter
                            // ak je vplyv na 51;52;53;54 pre diferenciaciu vieviel  51,52,53,54 sa pouziva table max repeat,
                            // odpoveda presnemu repeat v tabulkach
                            string xN = pxq.GetKeyFromParamWebQuery(aFieldName, aNewValue);
                            if (string.IsNullOrEmpty(xN))
                                return string.Empty;
                            else
                            {
                                StringBuilder sb = new StringBuilder();
                                if (iRepeatField > 1) sb.Append("(");
                                for (int i = 1; i < iRepeatField + 1; i++)
                                {
                                    if (iRepeatField > 1)
                                    {
                            if (GenerateTableNameToSQL)
                            {
                                        sb.Append(aTableName);
                                        sb.Append(".");
                                    }
                                        sb.Append(aFieldName.Substring(0, aFieldName.Length - 1).ToString());
                                        sb.Append(i.ToString());
                                    }
                                    else
                                    {
                            if (GenerateTableNameToSQL)
                            {
                                        sb.Append(aTableName);
                                        sb.Append(".");
                                    }
                                        sb.Append(aFieldName);
                                    }
                                    if (bAddLike) sb.Append(" like '"); else sb.Append(" = ");
                                    sb.Append(xN);
                                    if (bAddLike) sb.Append("'");
                                    if (i != iRepeatField) sb.Append(" or ");
                                }
                                if (iRepeatField > 1) sb.Append(")");
                                result = sb.ToString();
                                return result;
                            }
                        }
                    }
                    else
                    {
                        if (pxq.IsFieldParamFlyComboBox(aFieldName))
                        {
                            string aFieldNameFlyCmbFieldValueList = string.Empty;
                            string aFieldNameFlyCmbFieldKeyList = string.Empty;
                            string aFieldNameFlyCmbFieldLastValueList = string.Empty;
                            string aTableNameFlyCmb = string.Empty;

                            //Chceme riesit kaskadovy filter flyCMB, a visi visi
                            pxq.GetParamFlyComboBox(aFieldName, out aFieldNameFlyCmbFieldValueList, out aFieldNameFlyCmbFieldKeyList, out aFieldNameFlyCmbFieldLastValueList, out aTableNameFlyCmb);
                            // je to zastupnk muze to by klidne aj 50
                            string xCopy = aFieldNameFlyCmbFieldLastValueList.ToLower();
                            if (xCopy[xCopy.Length - 1].ToString() != ";") xCopy = xCopy + ";";
                            string aParentFieldNameFlyCmb = aParentFieldName.ToLower() + ";";
                            PxWebQuery pxq_FlyCmb = GetPxWebQueryFromName(aTableNameFlyCmb);
                            //------- filter -----------
                            string aFilterPartWhere = string.Empty;
                            //----------------
                            ArrayList aFlyCmbFieldKeyList = null;
                            ArrayList aFlyCmbFieldValueList = null;
                            ArrayList aFlyCmbFieldLastValueList = null;
                            // The three lists are read by position: aFlyCmbFieldKeyList holds the
                            // filter columns (from the last-value string), aFlyCmbFieldValueList
                            // the lowered level names, and aFlyCmbFieldLastValueList the lowered
                            // columns whose value becomes the key.
                            aFlyCmbFieldKeyList = GetListFromStr(aFieldNameFlyCmbFieldLastValueList, false);
                            aFlyCmbFieldValueList = GetListFromStrLower(aFieldNameFlyCmbFieldValueList, false);
                            aFlyCmbFieldLastValueList = GetListFromStrLower(aFieldNameFlyCmbFieldKeyList, false);
                            string xP = aParentFieldName.ToString();
                            string aGetValueKey=string.Empty;
                            // ako nema sa namapovat idem na kljc
                            int iIndexFlyCmb = aFlyCmbFieldValueList.IndexOf(aParentFieldName.ToLower());
                            // The filter covers levels 0 through the parent's level inclusive, so
                            // the row found below agrees with every selected level, the current
                            // one included.
                            aFilterPartWhere = GetFilterForFlyCmbPartWhere(aFlyCmbFieldKeyList, aFlyCmbFieldValueList, iIndexFlyCmb, aFieldName);
                            // this is only for where clousure
                            if (pxq_FlyCmb != null)
                            {
                            // tu sa ide brat hodnota SQLSelect bud original alebo vybudovany
                            DataRow[] dr = pxq_FlyCmb.DataSource().Select(aFilterPartWhere);
                            // Rows come from the fly-combo query's loaded data through
                            // DataTable.Select; no matching row means no condition, and only the
                            // first matching row is used.
                            if (dr.Length == 0) return string.Empty;
                            DataRow drN = dr[0];
                            // The key is read from the column named at the parent's position in
                            // the lowered key list.
                            aGetValueKey = drN[aFlyCmbFieldLastValueList[iIndexFlyCmb].ToString().ToLower()].ToString();
                            }
                            bool aAddLike=false;
                            if(!string.IsNullOrEmpty(aGetValueKey))
                            {
                                // When the main query's column named by the parent holds strings,
                                // the condition uses like with quotes, otherwise "=". Example:
                                // parent "region" and key 5 give region = 5 for an integer column
                                // and region like '5' for a string column.
                                if(pxq.DataSource().Columns[xP].DataType==typeof(string)) aAddLike=true;
                            StringBuilder sb = new StringBuilder();
                            if(GenerateTableNameToSQL) 
                            {
                                sb.Append(aTableName);
                                sb.Append(".");
                            }
                                sb.Append(xP);
                                if (aAddLike) sb.Append(" like '"); else sb.Append(" = ");
                                sb.Append(aGetValueKey);
                                if (aAddLike) sb.Append("'");
                                result =sb.ToString();
                                return result;
                            }
                            // Reached when the fly-combo query was not found or the key came out
                            // empty.
                            return string.Empty;
                        }
                        else
                        {
                            // zlozitejsi stav 51;52
                            // teraz je to cele skonstruovane
                            if (pxq.IsFieldParamGreatWebQuery(aFieldName))
                            {
                                string aAllFieldNames = pxq.GetEditAllFieldNamesFromParamGreatWebQuery(aFieldName);
                                ArrayList a = null;
                                // Repeated-column group: names are split with their last character
                                // dropped, as in RunAnalyze.
                                a = GetListFromStr(aAllFieldNames, true);
                                for (int i = 0; i < a.Count; i++)
                                {
                                    // idem loadnut dalsi ak to co sa hlada je v zozname 51;52;53;54 ale mozno aj viac ako toto !!!!
                                    // ak som to nasiel, idem hladat podla hodnota 50;51;52;. teda 51;52;53;54 +'50;
                                    // ak nenajdem tak to co mam nahlavlu iba prepisujem
                                    if (a[i].ToString().ToLower() +"1" == aParentFieldName.ToLower())
                                    {
                                        // If the parent is this group's first column, the
                                        // condition is built for that column in like form with the
                                        // same repeat count and returned.
                                        bAddLike = true;
                                        // CreatePartSQLWhere rekurzia bude
                                        result = CreatePartSQLWhere(a[i].ToString()+"1", string.Empty, aNewValue, iRepeatField, pxq, bAddLike, aFindModeVarchar,aTableName);
                                        return result;
                                    }
                                    else
                                    {
                            // Otherwise the first group backed by a fly combo settles the result,
                            // whether a condition or empty.
                            if (pxq.IsFieldParamFlyComboBox(a[i].ToString() + "1"))
                                        {
                                            // co vlastne to znemame - to ze je to v 51;52;53;54
                            // ale nevieme vobec, ci niektore z tych ukazovatelov 51-54 je v aParentFieldName 
                                            string aFieldNameFlyCmbFieldValueList = string.Empty;
                            string aFieldNameFlyCmbFieldKeyList = string.Empty;
                            string aFieldNameFlyCmbFieldLastValueList = string.Empty;
                            string aTableNameFlyCmb = string.Empty;
                            //Chceme riesit kaskadovy filter flyCMB, a visi visi
                            pxq.GetParamFlyComboBox(a[i].ToString().ToLower() + "1", out aFieldNameFlyCmbFieldValueList, out aFieldNameFlyCmbFieldKeyList, out aFieldNameFlyCmbFieldLastValueList, out aTableNameFlyCmb);
                            // je to zastupnk muze to by klidne aj 50
                            string xCopy = aFieldNameFlyCmbFieldLastValueList.ToLower();
                            if (xCopy[xCopy.Length - 1].ToString() != ";") xCopy = xCopy + ";";
                            string aParentFieldNameFlyCmb = aParentFieldName.Substring(0,aParentFieldName.Length-1).ToLower() + ";";
                            PxWebQuery pxq_FlyCmb = GetPxWebQueryFromName(aTableNameFlyCmb);
                            //------- filter -----------
                            string aFilterPartWhere = string.Empty;
                            //----------------
                            ArrayList aFlyCmbFieldKeyList = null;
                            ArrayList aFlyCmbFieldValueList = null;
                            ArrayList aFlyCmbFieldLastValueList = null;
                            aFlyCmbFieldKeyList = GetListFromStr(aFieldNameFlyCmbFieldLastValueList, false);
                            aFlyCmbFieldValueList = GetListFromStr(aFieldNameFlyCmbFieldValueList, false);
                            aFlyCmbFieldLastValueList = GetListFromStr(aFieldNameFlyCmbFieldKeyList, false);
                            string xP = aParentFieldName.ToLower();
                            // ake nema sa namapovat idem na klic
                            int iIndexFlyCmb = aFlyCmbFieldValueList.IndexOf(aParentFieldName.ToString());
                            // Here the level list keeps its case and the parent is looked up
                            // case-sensitively.
                            aFilterPartWhere = GetFilterForFlyCmbPartWhere(aFlyCmbFieldKeyList, aFlyCmbFieldValueList, iIndexFlyCmb, aFieldName);
                            // this is only for where clousure
                            string aGetValueKey=string.Empty;
                            if (pxq_FlyCmb != null)
                            {
                            // tu sa ide brat hodnota SQLSelect bud original alebo vybudovany
                            DataRow[] dr = pxq_FlyCmb.DataSource().Select(aFilterPartWhere);
                            if (dr.Length == 0) return string.Empty;
                            DataRow drN = dr[0];
                            // The key is read from the fly-combo row's column named by the parent
                            // minus its last character, lowered.
                            aGetValueKey = drN[xP.Substring(0,xP.Length-1).ToLower()].ToString();
                            }
                            if(!string.IsNullOrEmpty(aGetValueKey))
                            {
                                StringBuilder sb = new StringBuilder();
                                sb.Append("(");
                                // Every numbered copy of the parent column is tested against the
                                // key. Example: parent "reg1", repeat 3, key 9 give (reg1 = 9 or
                                // reg2 = 9 or reg3 = 9).
                                for (int j = 1; j < iRepeatField + 1; j++)
                                {
                            if (GenerateTableNameToSQL)
                            {
                                    sb.Append(aTableName);
                                    sb.Append(".");
                                }
                                    sb.Append(xP.Substring(0, xP.Length - 1).ToLower());  
                                    sb.Append(j.ToString());
                                    sb.Append(" = ");
                                    sb.Append(aGetValueKey);
                                    if (j != iRepeatField) sb.Append(" or ");
                                }
                                sb.Append(")");
                                result = sb.ToString();
                                return result;
                            }
                            return string.Empty;
                                        }
                                    }
                                }
                                // No group matched: null is returned, which BuildSQLSelect treats
                                // like empty.
                                return null;
                            }
                            else
                            {
                                // posledny krok, ak nenajdem hladat dalej, neda sa splitnut
                                if (aFieldName.IndexOf(";") == -1)
                                {
                                    // Plain text field. An empty value gives no condition;
                                    // otherwise each numbered copy (or the field itself when the
                                    // repeat count is 1) gets a case-insensitive pattern test,
                                    // joined with " or ".
                                    if (string.IsNullOrEmpty(aNewValue)) return string.Empty;
                                    StringBuilder sb = new StringBuilder();
                                    if (iRepeatField > 1) sb.Append("(");
                                    for (int i = 1; i < iRepeatField + 1; i++)
                                    {
                                        if (iRepeatField == 1)
                                        {
                                            // The column side depends on pxq.ServerName: "oracle"
                                            // wraps it with TransOra; "mssqlserver", "firebird"
                                            // and "mysqlserver" wrap it in Lower(...); any other
                                            // name, "interbase" included, uses the column
                                            // unchanged.
                                            if (pxq.ServerName.ToLower() == "oracle")
                                            {
                            if (GenerateTableNameToSQL)
                            {
                                                sb.Append(TransOra(aTableName+"."+aFieldName));
                                            }else
                                            sb.Append(TransOra(aFieldName));
                                            }
                                            else
                                            {
                                                if (pxq.ServerName.ToLower() == "mssqlserver" || pxq.ServerName.ToLower() == "firebird" || pxq.ServerName.ToLower() == "mysqlserver") sb.Append("Lower(");
                            if (GenerateTableNameToSQL)
                            {
                                            sb.Append(aTableName);
                                            sb.Append(".");
                                            }
                                            sb.Append(aFieldName);
                                                if (pxq.ServerName.ToLower() == "mssqlserver" || pxq.ServerName.ToLower() == "firebird" || pxq.ServerName.ToLower() == "mysqlserver") sb.Append(")");
                                            }
                                        }
                                        else
                                        {
                                            if (pxq.ServerName.ToLower() == "oracle")
                                            {
                            if (GenerateTableNameToSQL)
                            {
                                                sb.Append(TransOra(aTableName+"."+aFieldName.Substring(0, aFieldName.Length - 1).ToString() + i.ToString()));
                                            }else
                                            sb.Append(TransOra(aFieldName.Substring(0, aFieldName.Length - 1).ToString() + i.ToString()));
                                            }
                                            else
                                            {
                                                if (pxq.ServerName.ToLower() == "mssqlserver" || pxq.ServerName.ToLower() == "firebird" || pxq.ServerName.ToLower() == "mysqlserver") sb.Append("Lower(");
                            if (GenerateTableNameToSQL)
                            {
                                            sb.Append(aTableName);
                                            sb.Append(".");
                                            }
                                            sb.Append(aFieldName.Substring(0, aFieldName.Length - 1).ToString() + i.ToString());
                                                if (pxq.ServerName.ToLower() == "mssqlserver" || pxq.ServerName.ToLower() == "firebird" || pxq.ServerName.ToLower() == "mysqlserver") sb.Append(")");
                                            }
                                        }
                                        // InterBase uses CONTAINING, which matches anywhere, so no
                                        // % wildcards are added for it; other servers use like
                                        // with wildcards chosen by aFindModeVarchar.
                                        if (pxq.ServerName.ToLower() == "interbase") sb.Append(" CONTAINING '"); else sb.Append(" like '");
                                        if (pxq.ServerName.ToLower() != "interbase")
                                        {
                                            // Leading % for fvFindAll and fvFindFromLast, trailing
                                            // % for fvFindAll and fvFindFromFirst. Example on
                                            // "mssqlserver" with field "name", value O'Ne and
                                            // fvFindAll: Lower(name) like '%o''ne%'.
                                            if(aFindModeVarchar==PxFilterView.FindModeVarchar.fvFindAll || aFindModeVarchar==PxFilterView.FindModeVarchar.fvFindFromLast)
                                            sb.Append("%");
                                        }
                                        // The value is escaped and lowered to match the lowered
                                        // column; for Oracle it also goes through RemoveDiacritics
                                        // to pair with the translate on the column side, while the
                                        // MySQL path doubles backslashes too.
                                        if (pxq.ServerName.ToLower() == "oracle") sb.Append(EscapeSqlLiteral(aNewValue).ToLower().RemoveDiacritics()); else sb.Append(EscapeSqlLiteral(aNewValue, pxq.ServerName).ToLower());
                                        if (pxq.ServerName.ToLower() != "interbase")
                                        {
                                            if(aFindModeVarchar==PxFilterView.FindModeVarchar.fvFindAll || aFindModeVarchar==PxFilterView.FindModeVarchar.fvFindFromFirst)
                                            sb.Append("%");
                                        }
                                        sb.Append("'");
                                        if (i != iRepeatField) sb.Append(" or ");
                                    }
                                    if (iRepeatField > 1) sb.Append(")");
                                    result = sb.ToString();
                                }
                                else
                                {
                            string xAll=aFieldName;
                                    if (xAll[xAll.Length - 1].ToString() != ";") xAll = xAll + ";";
                                    // Field containing ";": several columns are searched for
                                    // several words; the columns come from the field name and the
                                    // words from the value split on spaces.
                                    ArrayList aList = GetListFromStr(xAll, false);
                            string xVal=aNewValue;
                                    if (xVal[xVal.Length - 1].ToString() != " ") xVal = xVal + " ";
                                    // A trailing space is ensured so the last word is kept; the
                                    // value must be non-empty.
                                    ArrayList aListSpace = GetListDelSpaceFromStr(xVal, false);
                                    StringBuilder sb = new StringBuilder();
                                    // bude dvojite ( 1  and 2 ) or ( 3 and 4 ) kde 3 je pride po 1 alebo 2
                                    sb.Append("(");
                            int iSpace=0;
                            int iFromSpace=0;                    
                                // With w words, group i pairs column j with word (i + j) mod w, so
                                // every rotation of the words over the columns is tried. Example:
                                // columns "first;last", value "Jan Novak", "mssqlserver",
                                // fvFindAll give ((Lower(first) like '%jan%' and Lower(last) like
                                // '%novak%') or (Lower(first) like '%novak%' and Lower(last) like
                                // '%jan%')).
                                for(int i=0;i<aListSpace.Count;i++)
                                    {
                                        if(aListSpace.Count>1) sb.Append("(");
                                      for (int j = 0; j < aList.Count; j++)
                                  {
                                      iSpace=iFromSpace+j;
                                      while(iSpace>aListSpace.Count-1) iSpace=iSpace-aListSpace.Count;
                                    if (pxq.ServerName.ToLower() == "oracle")
                                    {
                            if (GenerateTableNameToSQL)
                            {
                                        sb.Append(TransOra(aTableName+"."+aList[j].ToString()));
                                        }else
                                        sb.Append(TransOra(aList[j].ToString()));
                                    }
                                    else
                                    {
                                        if (pxq.ServerName.ToLower() == "mssqlserver" || pxq.ServerName.ToLower() == "firebird" || pxq.ServerName.ToLower() == "mysqlserver") sb.Append("Lower(");
                            if (GenerateTableNameToSQL)
                            {
                                        sb.Append(aTableName);
                                        sb.Append(".");
                                    }
                                        sb.Append(aList[j].ToString());
                                        if (pxq.ServerName.ToLower() == "mssqlserver" || pxq.ServerName.ToLower() == "firebird" || pxq.ServerName.ToLower() == "mysqlserver") sb.Append(")");
                                    }
                                    if (pxq.ServerName.ToLower() == "interbase") sb.Append(" CONTAINING '"); else sb.Append(" like '");
                                        if (pxq.ServerName.ToLower() != "interbase")
                                        {
                                            if(aFindModeVarchar==PxFilterView.FindModeVarchar.fvFindAll || aFindModeVarchar==PxFilterView.FindModeVarchar.fvFindFromLast)
                                            sb.Append("%");
                                        }
                                    if (pxq.ServerName.ToLower() == "oracle") sb.Append(EscapeSqlLiteral(aListSpace[iSpace].ToString()).ToLower().RemoveDiacritics()); else sb.Append(EscapeSqlLiteral(aListSpace[iSpace].ToString(), pxq.ServerName).ToLower());
                                        if (pxq.ServerName.ToLower() != "interbase")
                                        {
                                            if(aFindModeVarchar==PxFilterView.FindModeVarchar.fvFindAll || aFindModeVarchar==PxFilterView.FindModeVarchar.fvFindFromFirst)
                                            sb.Append("%");
                                        }
                                    sb.Append("'");
                                    if (j != aList.Count - 1)
                                    {
                                        // With a single word the columns are alternatives joined
                                        // with " or ", as in (Lower(first) like '%jan%' or
                                        // Lower(last) like '%jan%'); with several words every
                                        // column in a group must match its word.
                                        if (aListSpace.Count == 1)
                                            sb.Append(" or ");
                                            else
                                            sb.Append(" and ");
                                    }
                                  }
                                    if(aListSpace.Count>1) sb.Append(")");
                                   if(i!=aListSpace.Count-1) sb.Append(" or ");
                                  iFromSpace++;
                                    }
                                    sb.Append(")");
                                    result = sb.ToString();
                                }
                                return result;
                            }
                        }
                    }
                }
        }
        /// <summary>
        ///  Vrati filter pre max hodnota iIndexFlyCmb, -1
        /// </summary>
        /// <param name="aFlyCmbFieldValueList"></param>
        /// <param name="aFlyCmbFieldKeyList"></param>
        /// <param name="iIndexFlyCmb"></param>
        /// <param name="aFieldName"></param>
        /// <returns></returns>
        private string GetFilterForFlyCmbPartWhere(ArrayList aFlyCmbFieldValueList, ArrayList aFlyCmbFieldKeyList, int iIndexFlyCmb,string aFieldName)
        {
            string aFilterPartWhere=string.Empty;
            string aLastValue=string.Empty;
            string aKey = string.Empty;
            // Builds "column like 'value'" for levels 0 through iIndexFlyCmb, joined with " and ";
            // an index of -1 yields an empty filter. Callers pass the column list first and the
            // level-name list second, so in the body the column comes from aFlyCmbFieldValueList
            // and the level from aFlyCmbFieldKeyList. Example: columns "c_id;r_id", levels
            // "country;region", index 1 and values X, Y give c_id like 'X' and r_id like 'Y'.
            for (int i = 0; i < iIndexFlyCmb+1; i++)
            {
                aKey=aFlyCmbFieldKeyList[i].ToString();
                // The level's current value comes from the filter for (aFieldName, level); an
                // unmatched level gives an empty literal.
                aLastValue = EscapeSqlLiteral(GetLastValueFlyCMB(aFieldName,aKey));
                if (string.IsNullOrEmpty(aFilterPartWhere))
                {
                    aFilterPartWhere = aFilterPartWhere + aFlyCmbFieldValueList[i].ToString().ToLower() + " like '" + aLastValue + "'";
                }
                else
                {
                    aFilterPartWhere = aFilterPartWhere + " and " + aFlyCmbFieldValueList[i].ToString().ToLower() + " like '" + aLastValue + "'";
                }
            }
            return aFilterPartWhere;
        }
        /// <summary>
        /// Vytvori podmienky where pre Relacne tabulky
        /// </summary>
        /// <param name="pxq">Detail</param>
        /// <param name="xqu_cis">Cisloznamok</param>
        /// <param name="aFieldName">Pole detail</param>
        /// <returns></returns>
        private string GetRelationsMiddleTables(PxWebQuery pxq, PxWebQuery xqu_cis, string aFieldName)
        {
            // Produces the join text appended to a detail condition: main table.field = referenced
            // table.primary key. Example: tables D and C, field "cid" and key "id" give " and
            // D.cid=C.id"; the leading " and " lets it follow the condition directly.
            StringBuilder sb = new StringBuilder();
            sb.Append(" and ");
            sb.Append(pxq.TableName);
            sb.Append(".");
            sb.Append(aFieldName);
            sb.Append("=");
            sb.Append(xqu_cis.TableName);
            sb.Append(".");
            sb.Append(xqu_cis.PK_Name);
            return sb.ToString();
        }
        /// <summary>
        ///  Ziska kost cesty referenceIntegrity 
        /// </summary>
        /// <param name="xqu_cis"></param>
        /// <param name="aFieldNameCis"></param>
        /// <returns></returns>
        private bool GetPathCisFromFieldName(ref string aFieldNameCis, ref string aFieldNameParentCis, PxWebQuery xqu_cis)
        {
            if (xqu_cis != null)
            {
                // The referenced query's columns are walked in order; the first repeated-column
                // group containing the wanted field wins, either as its first column or through a
                // fly combo whose key list contains the field minus its last character. That
                // column goes into aFieldNameParentCis and true is returned; otherwise both refs
                // stay untouched and false is returned.
                for (int i = 0; i < xqu_cis.DataSource().Columns.Count; i++)
                {
                    string aNM = xqu_cis.DataSource().Columns[i].ColumnName.ToString();
                    if (xqu_cis.IsFieldParamGreatWebQuery(aNM))
                    {
                        string aAllFieldNames = xqu_cis.GetEditAllFieldNamesFromParamGreatWebQuery(aNM);
                        ArrayList a = null;
                        a=GetListFromStr(aAllFieldNames, true);
                        for (int j = 0; j < a.Count; j++)
                        {
                            // Only the group name is lowered before "1" is appended; aFieldNameCis
                            // is compared case-sensitively as passed.
                            if (a[j].ToString().ToLower() +"1"== aFieldNameCis)
                            {
                                aFieldNameParentCis = aNM;
                                return true;
                            }
                            else
                            {
                                if (xqu_cis.IsFieldParamFlyComboBox(a[j].ToString() + "1"))
                                {
                                    //Chceme riesit kaskadovy filter flyCMB, a visi visi
                                    string aFieldNameFlyCmbFieldValueList=string.Empty;
                                    string aFieldNameFlyCmbFieldKeyList=string.Empty;
                                    string aFieldNameFlyCmbFieldLastValueList=string.Empty;
                                    string aTableNameFlyCmb=string.Empty;
                                    xqu_cis.GetParamFlyComboBox(a[j].ToString().ToLower() + "1", out aFieldNameFlyCmbFieldValueList, out aFieldNameFlyCmbFieldKeyList, out aFieldNameFlyCmbFieldLastValueList, out aTableNameFlyCmb);
                                    // je to zastupnk muze to by klidne aj 50
                                    string xCopy = aFieldNameFlyCmbFieldKeyList.ToLower();
                                    if (xCopy[xCopy.Length - 1].ToString() != ";") xCopy = xCopy + ";";
                                    // Example: aFieldNameCis "reg1" gives "reg;", searched as a
                                    // substring of the fly combo's key list with ";" appended.
                                    string aParentFieldNameFlyCmb = aFieldNameCis.Substring(0,aFieldNameCis.Length-1).ToLower() + ";";
                                    if (xCopy.IndexOf(aParentFieldNameFlyCmb) != -1)
                                    {
                                        aFieldNameParentCis = aNM;
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        ///  V parametri aFieldNameCis je sloupec z tabulky detail (sloupec Cislo) Query1 IN -1- v tejto metode podla delayed -1-;-2 najde delimovane polia Query2, potom spravi Query1 z Query2 s roznymi aliasmi IN nech sa da jedna query neskor do where dat 
        /// </summary>
        /// <param name="aFieldNameCis"></param>
        /// <param name="TypeKompo"></param>
        /// <param name="TypeAddParam"></param>
        /// <param name="xqu_cis"></param>
        /// <returns></returns>
        private bool RunAnalyzeDetailFromFieldNameParent(string aFieldNameCis, ref string TypeKompo, ref string TypeAddParam, PxWebQuery xqu_cis,ref string aMiddleFieldName)
        {
            // Decides how a detail filter renders by locating its parent among the referenced
            // query's columns: a repeated group whose first column is the parent gives ("C","W");
            // a fly combo whose key list, or for a column outside any group its last-value list,
            // contains the parent minus its last character gives ("C","F"). The matching column
            // becomes the middle field and true is returned.
            if (xqu_cis != null)
            {
                for (int i = 0; i < xqu_cis.DataSource().Columns.Count; i++)
                {
                    string aNM = xqu_cis.DataSource().Columns[i].ColumnName.ToString();
                    if (xqu_cis.IsFieldParamGreatWebQuery(aNM))
                    {
                        string aAllFieldNames = xqu_cis.GetEditAllFieldNamesFromParamGreatWebQuery(aNM);
                        ArrayList a = null;
                        a=GetListFromStr(aAllFieldNames, true);
                        for (int j = 0; j < a.Count; j++)
                        {
                            if (a[j].ToString().ToLower() + "1" == aFieldNameCis) // toto je porovnavanie v pripade -1-;-2- najdesa hodnota 51-54 ak je v zozname
                            {
                                TypeKompo = "C";
                                TypeAddParam = "W";
                                aMiddleFieldName=aNM;
                                return true;
                            }
                            else
                            {
                                if (xqu_cis.IsFieldParamFlyComboBox(a[j].ToString() + "1"))
                                {
                                    //Chceme riesit kaskadovy filter flyCMB, a visi visi
                                  string aFieldNameFlyCmbFieldValueList=string.Empty;
                                   string aFieldNameFlyCmbFieldKeyList=string.Empty;
                                   string aFieldNameFlyCmbFieldLastValueList=string.Empty;
                                    string aTableNameFlyCmb=string.Empty;
                                    xqu_cis.GetParamFlyComboBox(a[j].ToString().ToLower() + "1", out aFieldNameFlyCmbFieldValueList, out aFieldNameFlyCmbFieldKeyList, out aFieldNameFlyCmbFieldLastValueList, out aTableNameFlyCmb);
                                    // je to zastupnk muze to by klidne aj 50
                                    string xCopy = aFieldNameFlyCmbFieldKeyList.ToLower();
                                    if (xCopy[xCopy.Length - 1].ToString() != ";") xCopy = xCopy + ";";
                                    string aParentFieldNameFlyCmb = aFieldNameCis.Substring(0,aFieldNameCis.Length-1).ToLower() + ";";
                                    if (xCopy.IndexOf(aParentFieldNameFlyCmb) != -1)
                                    {
                                        TypeKompo = "C";
                                        TypeAddParam = "F";
                                        aMiddleFieldName=aNM;
                                        return true;
                                    }
                                }
                                else
                                {
                                    // Non-matching entries set the edit type but scanning
                                    // continues; when nothing matches, the values left by the last
                                    // column examined remain and false is returned.
                                    TypeKompo = "E";
                                    TypeAddParam = "";
                                }
                            }
                        }
                    }
                    else
                    {
                        if (xqu_cis.IsFieldParamFlyComboBox(aNM.ToString()))
                        {
                            //Chceme riesit kaskadovy filter flyCMB, a visi visi
                            string aFieldNameFlyCmbFieldValueList = string.Empty;
                            string aFieldNameFlyCmbFieldKeyList = string.Empty;
                            string aFieldNameFlyCmbFieldLastValueList = string.Empty;
                            string aTableNameFlyCmb = string.Empty;
                                    xqu_cis.GetParamFlyComboBox(aNM.ToString().ToLower(), out aFieldNameFlyCmbFieldValueList, out aFieldNameFlyCmbFieldKeyList, out aFieldNameFlyCmbFieldLastValueList, out aTableNameFlyCmb);
                            string xCopy = aFieldNameFlyCmbFieldLastValueList.ToLower();
                            if (xCopy[xCopy.Length - 1].ToString() != ";") xCopy = xCopy + ";";
                            string aParentFieldNameFlyCmb = aFieldNameCis.Substring(0,aFieldNameCis.Length-1).ToLower() + ";";
                            if (xCopy.IndexOf(aParentFieldNameFlyCmb) != -1)
                            {
                                TypeKompo = "C";
                                TypeAddParam = "F";
                                aMiddleFieldName=aNM;
                                return true;
                            }
                        }
                        else
                        {
                            TypeKompo = "E";
                            TypeAddParam = "";
                            aMiddleFieldName="";
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Builds an Oracle expression that lowers the column and passes it through TRANSLATE,
        /// which replaces each character of the second argument with the character at the same
        /// position in the third, so the column can be compared with a value passed through
        /// RemoveDiacritics.
        /// </summary>
        private string TransOra(string aFieldName)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("translate(LOWER(");
            sb.Append(aFieldName);
            sb.Append("),'áéíóöőúüűľščťžřňďĺý','aeiooouuulsctzrndly_')");
            return sb.ToString();
        }

        /// <summary>
        /// Chooses where % wildcards go in the like patterns of text filters built by
        /// CreatePartSQLWhere; servers named "interbase" use CONTAINING and ignore it.
        /// </summary>
        public enum FindModeVarchar
        {
            fvFindAll = 1, // LIKE '%A%'
            fvFindFromFirst = 2,// LIKE 'A%'
            fvFindFromLast = 3 // LIKE '%A'
        }
    }

}
