/*
 * Wraps a SQL select in an ASP.NET control that keeps the result rows in a DataTable between
 * requests, so pages can browse, search, edit, insert and delete them. OnInit restores the table,
 * the parameter and lookup lists and the query state from Session, or from the application Cache
 * when Cached is set, all keyed by Name. OnUnload writes them back, or drops them after Close.
 * Open fills the table through Component.SQLCoreQuery. Edit or Insert followed by Post, and
 * Delete, first change the row in memory; the table's row events then build and run the matching
 * UPDATE, INSERT or DELETE while RunEvent is true.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;
using Component;

namespace TallaVel
{
    /// <summary>
    /// Implementing IPostBackDataHandler makes the page hand this control the value posted under
    /// its UniqueID. That value is the hidden input written by Render, so LoadPostData and
    /// RaisePostDataChangedEvent can update Value and raise ValueChanged.
    /// </summary>
    public class PxWebQuery : Control, IPostBackDataHandler
    {
        /// <summary>
        /// Static key object for the Control.Events list. All instances share the key, but each
        /// control keeps its own handlers in its own Events collection, so no per-instance delegate
        /// field is needed.
        /// </summary>
        private static readonly object EventValueChanged = new object();

        /// <summary>
        /// Handlers live in Control.Events under EventValueChanged. SaveValueViewState reads that
        /// entry to decide whether Value must stay in view state, so subscribing here also changes
        /// what is saved.
        /// </summary>
        public event EventHandler ValueChanged
        {
            add
            {
                Events.AddHandler(EventValueChanged, value);
            }

            remove
            {
                Events.RemoveHandler(EventValueChanged, value);
            }
        }

        /// <summary>
        /// EmptyControlCollection rejects any attempt to add a child control, which keeps the
        /// control's output to the single hidden input that Render writes.
        /// </summary>
        protected override ControlCollection CreateControlCollection()
        {
            return new EmptyControlCollection(this);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Focus()
        {
            // Focus has no meaning for a hidden input, so any call fails at run time with
            // NotSupportedException rather than being ignored.
            throw new NotSupportedException("NoFocusSupport");
        }

        [EditorBrowsable(EditorBrowsableState.Never), DefaultValue(false)]
        public override bool EnableTheming
        {
            get
            {
                return false;
            }

            set
            {
                throw new NotSupportedException("NoThemingSupport");
            }
        }

        /// <summary>
        /// Decides whether Value must survive in view state, which OnPreRender uses. Three cases
        /// need it: a ValueChanged handler must compare old against posted values; an invisible
        /// control is not rendered, so no hidden input posts the value back; and a subclass may
        /// rely on it. For example, a visible plain PxWebQuery with no handlers gets false, and the
        /// hidden field alone carries Value.
        /// </summary>
        bool SaveValueViewState
        {
            get
            {
                if (Events[EventValueChanged] != null || Visible == false || this.GetType() != typeof(TallaVel.PxWebQuery))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Like EnableTheming, SkinID is fixed at the empty string and any assignment throws, so no
        /// skin can be named for this control.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), DefaultValue("")]
        public override string SkinID
        {
            get
            {
                return string.Empty;
            }

            set
            {
                throw new NotSupportedException("NoThemingSupport");
            }
        }

        /// <summary>
        /// Value lives in ViewState under "Value". A missing entry reads as the empty string, so
        /// Render, LoadPostData and callers never see null from the getter.
        /// </summary>
        public virtual string Value
        {
            get
            {
                string s = (string)ViewState["Value"];
                if (s == null)
                {
                    return String.Empty;
                }
                return s;
            }

            set
            {
                ViewState["Value"] = value;
            }
        }

        /// <summary>
        /// Compares the stored Value with the posted one using ordinal, case-sensitive comparison.
        /// When they differ it stores the posted text and returns true, which makes the page call
        /// RaisePostDataChangedEvent later in the life cycle. If the key is absent from the post,
        /// s2 is null, which never equals s1, so Value is cleared and true is returned.
        /// </summary>
        protected virtual bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string s1 = this.Value;
            string s2 = postCollection[postDataKey];
            if (!s1.Equals(s2, StringComparison.Ordinal))
            {
                this.Value = s2;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Rebuilds this request's state from what OnUnload stored on the previous request. The
        /// lists, then the table, come from Session or Cache under Name plus a fixed suffix. Next
        /// come the current row and the StateQuery, and last an optional timed refresh. Nothing
        /// runs in the designer, because the designer has no Session or Cache to read.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            string sServerName;

            base.OnInit(e);

            if (DesignMode == false)
            {
                // RunEvent starts false so that nothing touched while restoring can reach the row
                // handlers and send SQL. It is switched on again only when a stored table is
                // actually found.
                RunEvent = false;
                // Reading ServerName refreshes _ServerName and _IdServerName from Session.
                // FinalRunSQLEdit, FinalRunSQLInsert and FinalRunSQLDelete compare _IdServerName
                // directly, so it must be loaded before any row event can fire.
                sServerName = ServerName;

                // Session path: each list is replaced only when a stored copy exists; otherwise
                // the empty list made by the constructor stays. As a result, entries registered
                // before OnInit on a later request are replaced by the stored list.
                if (Cached == false)
                {
                    if (Page.Session[Name + "ListParam"] != null)
                        aListParam = (ListParam)Page.Session[Name + "ListParam"];

                    if (Page.Session[Name + "ListParamDynamicField"] != null)
                        aListParamDynamicField = (ListParamDynamicField)Page.Session[Name + "ListParamDynamicField"];

                    if (Page.Session[Name + "ListParamLink"] != null)
                        aListParamLink = (ListParamLink)Page.Session[Name + "ListParamLink"];

                    if (Page.Session[Name + "ListParamKey"] != null)
                        aListParamKey = (ListParamKey)Page.Session[Name + "ListParamKey"];

                    if (Page.Session[Name + "ListParamCheck"] != null)
                        aListParamCheck = (ListParamCheck)Page.Session[Name + "ListParamCheck"];

                    if (Page.Session[Name + "ListParamCheckList"] != null)
                        aListParamCheckList = (ListParamCheckList)Page.Session[Name + "ListParamCheckList"];

                    if (Page.Session[Name + "ListParamRadioList"] != null)
                        aListParamRadioList = (ListParamRadioList)Page.Session[Name + "ListParamRadioList"];

                    if (Page.Session[Name + "ListParamWebQuery"] != null)
                        aListParamWebQuery = (ListParamWebQuery)Page.Session[Name + "ListParamWebQuery"];

                    if (Page.Session[Name + "ListParamGreatWebQuery"] != null)
                        aListParamGreatWebQuery = (ListParamGreatWebQuery)Page.Session[Name + "ListParamGreatWebQuery"];

                    if (Page.Session[Name + "ListParamFlyComboBox"] != null)
                        aListParamFlyComboBox = (ListParamFlyComboBox)Page.Session[Name + "ListParamFlyComboBox"];

                    if (Page.Session[Name + "ListParamValidation"] != null)
                        aListParamValidation = (ListParamValidation)Page.Session[Name + "ListParamValidation"];

                    if (Page.Session[Name + "ListStructTbl"] != null)
                        aListStructTbl = (Component.ListStructTbl)Page.Session[Name + "ListStructTbl"];

                    if (Page.Session[Name + "ListStructTblFromDataReader"] != null)
                        aListStructTblFromDataReader = (Component.ListStructTblFromDataReader)Page.Session[Name + "ListStructTblFromDataReader"];
                }
                else
                {
                    // Cache path: the Cache is shared by the whole application and the keys carry
                    // only Name. Every user of a control with the same Name therefore reads and
                    // writes the same lists.
                    if (Page.Cache[Name + "ListParam"] != null)
                        aListParam = (ListParam)Page.Cache[Name + "ListParam"];

                    if (Page.Cache[Name + "ListParamDynamicField"] != null)
                        aListParamDynamicField = (ListParamDynamicField)Page.Cache[Name + "ListParamDynamicField"];

                    if (Page.Cache[Name + "ListParamLink"] != null)
                        aListParamLink = (ListParamLink)Page.Cache[Name + "ListParamLink"];

                    if (Page.Cache[Name + "ListParamKey"] != null)
                        aListParamKey = (ListParamKey)Page.Cache[Name + "ListParamKey"];

                    if (Page.Cache[Name + "ListParamCheck"] != null)
                        aListParamCheck = (ListParamCheck)Page.Cache[Name + "ListParamCheck"];

                    if (Page.Cache[Name + "ListParamCheckList"] != null)
                        aListParamCheckList = (ListParamCheckList)Page.Cache[Name + "ListParamCheckList"];

                    if (Page.Cache[Name + "ListParamRadioList"] != null)
                        aListParamRadioList = (ListParamRadioList)Page.Cache[Name + "ListParamRadioList"];

                    if (Page.Cache[Name + "ListParamWebQuery"] != null)
                        aListParamWebQuery = (ListParamWebQuery)Page.Cache[Name + "ListParamWebQuery"];

                    if (Page.Cache[Name + "ListParamGreatWebQuery"] != null)
                        aListParamGreatWebQuery = (ListParamGreatWebQuery)Page.Cache[Name + "ListParamGreatWebQuery"];

                    if (Page.Cache[Name + "ListParamFlyComboBox"] != null)
                        aListParamFlyComboBox = (ListParamFlyComboBox)Page.Cache[Name + "ListParamFlyComboBox"];

                    if (Page.Cache[Name + "ListParamValidation"] != null)
                        aListParamValidation = (ListParamValidation)Page.Cache[Name + "ListParamValidation"];

                    if (Page.Cache[Name + "ListStructTbl"] != null)
                        aListStructTbl = (Component.ListStructTbl)Page.Cache[Name + "ListStructTbl"];

                    if (Page.Cache[Name + "ListStructTblFromDataReader"] != null)
                        aListStructTblFromDataReader = (Component.ListStructTblFromDataReader)Page.Cache[Name + "ListStructTblFromDataReader"];

                }

                if (Cached == false)
                {
                    // In Session mode the stored DataTable object itself is reused. OnUnload
                    // unhooked its row events from the control instance of the previous request,
                    // so they are hooked again to this instance.
                    if (Page.Session[Name + "dtTable"] != null)
                    {
                        dtTable = (DataTable)Page.Session[Name + "dtTable"];
                        dtTable.RowChanging += new System.Data.DataRowChangeEventHandler(this.dtTable_RowChanging);
                        dtTable.RowChanged += new System.Data.DataRowChangeEventHandler(this.dtTable_RowChanged);
                        dtTable.RowDeleting += new System.Data.DataRowChangeEventHandler(this.dtTable_RowDeleting);
                        // Count is a cached value kept in Session. Resetting it from the restored
                        // rows keeps the navigation bounds (Next, Last, the ItemIndex setter) in
                        // line with the table actually in hand.
                        Count = dtTable.Rows.Count;
                        RunEvent = true;
                    }
                }
                else
                {
                    if (Page.Cache[Name + "dtTable"] != null)
                    {
                        // a copy of its own: requests of other users take the same table from Cache at the same time
                        dtTable = ((DataTable)Page.Cache[Name + "dtTable"]).Copy();
                        // The copy gets fresh handlers for this control instance, in the same way
                        // as the Session branch.
                        dtTable.RowChanging += new System.Data.DataRowChangeEventHandler(this.dtTable_RowChanging);
                        dtTable.RowChanged += new System.Data.DataRowChangeEventHandler(this.dtTable_RowChanged);
                        dtTable.RowDeleting += new System.Data.DataRowChangeEventHandler(this.dtTable_RowDeleting);
                        Count = dtTable.Rows.Count;
                        RunEvent = true;
                    }
                }

                // When neither store held a table, the query is marked closed in the StateQuery
                // value kept in Session.
                if (dtTable == null)
                    StateQuery = eStateQuery.sqClose;

                // The current row is re-established from the ItemIndex stored in Session, because
                // trInternalRow itself is not persisted between requests.
                if (dtTable.Rows.Count > 0)
                    trInternalRow = dtTable.Rows[ItemIndex];

                // This key, with no dot, is the one OnUnload writes at the end of each request. It
                // is separate from the Name + ".StateQuery" key that the StateQuery property uses.
                // Restoring it overwrites the property's value.
                if (Page.Session[Name + "StateQuery"] != null)
                {
                    StateQuery = (eStateQuery)(Page.Session[Name + "StateQuery"]);
                    string sCurrentPageName = GetCurrentPageName();
                    string sPreviuousPage = (string)(Page.Session["PreviuousPage"]);

                    // A pending insert is cancelled when the user reached this page from a
                    // different page (PreviuousPage, written by OnUnload) and this page is the one
                    // recorded as the control's own. This drops a half-added row left behind by
                    // navigation.
                    if (StateQuery == eStateQuery.sqInsert)
                    {
                        if (sCurrentPageName != sPreviuousPage)
                        {
                            if (CurrentPageName == sCurrentPageName)
                            {
                                Cancel();
                            }
                        }
                    }
                }

                // The refresh check runs unless auto-refresh on init is disabled, but always runs
                // for read-only queries. RefreshDataAsInterval still applies its own
                // AutomaticRefresh flag and interval test, so this call alone does not reload
                // anything.
                if (DisableAutoRefreshOnInit == false || InternalReadOnly == true)
                {
                    RefreshDataAsInterval();
                }
            }
        }

        /// <summary>
        /// Persists or discards this request's state, then unhooks the row handlers. After Close()
        /// has set bClose, the table entry is removed and the lists are not written back; otherwise
        /// the table and all thirteen lists are stored for the next OnInit. The page names and
        /// StateQuery are written in both cases.
        /// </summary>
        protected override void OnUnload(EventArgs e)
        {
            if (bClose)
            {
                // Only the table entry is cleared here. In Cache mode the list entries stay until
                // their expiry, because Close(true) below nulls only the Session entries.
                if (Cached == false)
                    Page.Session[Name + "dtTable"] = null;
                else
                    Page.Cache.Remove(Name + "dtTable");
            }
            else
            {
                // The table is stored even when it has no columns or rows, so the next OnInit
                // always finds an entry for a control that was not closed.
                if (Cached == false)
                    Page.Session[Name + "dtTable"] = dtTable;
                else
                    SetCache(Name + "dtTable", dtTable);
            }

            // Lists are skipped when closing, because Close(true) at the end of this method clears
            // them and nulls their Session entries anyway.
            if (bClose == false)
            {
                if (Cached == false)
                {
                    Page.Session[Name + "ListParam"] = aListParam;
                    Page.Session[Name + "ListParamDynamicField"] = aListParamDynamicField;
                    Page.Session[Name + "ListParamLink"] = aListParamLink;
                    Page.Session[Name + "ListParamKey"] = aListParamKey;
                    Page.Session[Name + "ListParamCheck"] = aListParamCheck;
                    Page.Session[Name + "ListParamCheckList"] = aListParamCheckList;
                    Page.Session[Name + "ListParamRadioList"] = aListParamRadioList;
                    Page.Session[Name + "ListParamWebQuery"] = aListParamWebQuery;
                    Page.Session[Name + "ListParamGreatWebQuery"] = aListParamGreatWebQuery;
                    Page.Session[Name + "ListParamFlyComboBox"] = aListParamFlyComboBox;
                    Page.Session[Name + "ListParamValidation"] = aListParamValidation;
                    Page.Session[Name + "ListStructTbl"] = aListStructTbl;
                    Page.Session[Name + "ListStructTblFromDataReader"] = aListStructTblFromDataReader;
                }
                else
                {
                    SetCache(Name + "ListParam", aListParam);
                    SetCache(Name + "ListParamDynamicField", aListParamDynamicField);
                    SetCache(Name + "ListParamLink", aListParamLink);
                    SetCache(Name + "ListParamKey", aListParamKey);
                    SetCache(Name + "ListParamCheck", aListParamCheck);
                    SetCache(Name + "ListParamCheckList", aListParamCheckList);
                    SetCache(Name + "ListParamRadioList", aListParamRadioList);
                    SetCache(Name + "ListParamWebQuery", aListParamWebQuery);
                    SetCache(Name + "ListParamGreatWebQuery", aListParamGreatWebQuery);
                    SetCache(Name + "ListParamFlyComboBox", aListParamFlyComboBox);
                    SetCache(Name + "ListParamValidation", aListParamValidation);
                    SetCache(Name + "ListStructTbl", aListStructTbl);
                    SetCache(Name + "ListStructTblFromDataReader", aListStructTblFromDataReader);
                }
            }

            // Reading CurrentPageName stores the current page name under the control's key the
            // first time it is read. From then on it names the page the control belongs to, which
            // OnInit compares with PreviuousPage.
            string sCurrentPageName = GetCurrentPageName();
            if (CurrentPageName == null)
                CurrentPageName = sCurrentPageName;

            // StateQuery is stored as the enum value under a key without a dot; OnInit casts it
            // back. PreviuousPage is shared by all controls in the Session and always names the
            // page just served.
            Page.Session[Name + "StateQuery"] = StateQuery;
            Page.Session["PreviuousPage"] = sCurrentPageName;

            // base.OnUnload runs before the deferred clean-up, so the full clean-up below happens
            // after the control's normal unload work.
            base.OnUnload(e);

            if (bClose)
            {
                // This is where a deferred Close() actually clears the table, the lists and the
                // Session entries. bReOpen is reset so a later Open loads the structure again.
                Close(true);
                bReOpen = false;
            }

            // the table kept in Session/Cache writes through the query of the request that takes it (OnInit)
            dtTable.RowChanging -= this.dtTable_RowChanging;
            // The handlers are removed from the stored table so the next request can attach its
            // own instance. Without this, the old instance would stay subscribed next to the new
            // one.
            dtTable.RowChanged -= this.dtTable_RowChanged;
            dtTable.RowDeleting -= this.dtTable_RowDeleting;
        }

        /// <summary>
        /// Entries get an absolute expiry sixty minutes from now and no sliding expiration. Every
        /// OnUnload inserts again and restarts that hour, so an entry lapses only after an hour
        /// with no requests that store it.
        /// </summary>
        private void SetCache(string KeyName, object KeyValue)
        {
            Page.Cache.Insert(KeyName, KeyValue, null, DateTime.Now.AddMinutes(60), TimeSpan.Zero);
        }

        /// <summary>
        /// On the first GET no navigation method has run yet, so AfterScroll is raised here to let
        /// bound controls fill from the current row. Postbacks rely on the navigation and edit
        /// methods to raise it.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (!Page.IsPostBack)
                OnAfterScroll(EventArgs.Empty);
        }

        /// <summary>
        /// Outside the designer the output is a single hidden input. Its name is UniqueID, which is
        /// the key LoadPostData later receives the posted value under. The value attribute is left
        /// out when Value is empty. In the designer a bold caption is shown instead.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            if (DesignMode == false)
            {
                string sAttrValue = this.UniqueID;

                if (Page != null)
                {
                    // VerifyRenderingInServerForm throws unless the control sits inside a
                    // server-side form, which a hidden input needs in order to be posted.
                    // RegisterForEventValidation lets the posted value pass ASP.NET event
                    // validation.
                    Page.VerifyRenderingInServerForm(this);
                    Page.ClientScript.RegisterForEventValidation(sAttrValue);
                }
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
                if (sAttrValue != null)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Name, sAttrValue);
                }
                if (ID != null)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Id, this.ClientID);
                }
                sAttrValue = this.Value;
                if (sAttrValue.Length > 0)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Value, sAttrValue);
                }
                writer.RenderBeginTag(HtmlTextWriterTag.Input);
                writer.RenderEndTag();
            }
            else
            {
                base.Render(writer);
                LiteralControl aLiteralControl = new System.Web.UI.LiteralControl("<b>PxWebQuery:</b><br />");
                aLiteralControl.RenderControl(writer);
            }
        }

        /// <summary>
        /// When SaveValueViewState is false, Value is marked not dirty so it is left out of the
        /// saved view state. The hidden input then carries it alone, which keeps the page's view
        /// state smaller.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (!SaveValueViewState)
            {
                ViewState.SetItemDirty("Value", false);
            }
        }

        /// <summary>
        /// The explicit interface members forward to protected virtual methods so subclasses can
        /// override post-data handling without re-implementing the interface.
        /// </summary>
        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            return LoadPostData(postDataKey, postCollection);
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
            RaisePostDataChangedEvent();
        }

        /// <summary>
        /// Reads the handler from Events each time, so subscriptions added or removed through
        /// ValueChanged take effect immediately. With no subscribers it does nothing.
        /// </summary>
        protected virtual void OnValueChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EventValueChanged];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void RaisePostDataChangedEvent()
        {
            OnValueChanged(EventArgs.Empty);
        }
        #region Definition public, internal, and private types.
        /// <summary>
        /// The rows of the query. In Session mode it is the same object across requests. Row events
        /// are attached in the constructor and in OnInit and removed in OnUnload, because those
        /// events are what send SQL to the database.
        /// </summary>
        private DataTable dtTable;
        private Int32 iItemIndex;
        /// <summary>
        /// Current row, exposed through Fields. The navigation methods, the ItemIndex setter and
        /// the find methods keep it pointing at dtTable.Rows[ItemIndex].
        /// </summary>
        private DataRow trInternalRow;
        /// <summary>
        /// True only while ReOpen runs. Open then skips reloading the table structure, re-creating
        /// columns and refilling ParamKey lookups, and reuses the existing columns.
        /// </summary>
        private bool bReOpen = false;
        /// <summary>
        /// Set by Close() to ask OnUnload to discard the stored state at the end of the request
        /// instead of saving it.
        /// </summary>
        private bool bClose = false;
        /// <summary>
        /// Cache of the server name. The ServerName getter refills it from Session when it is empty
        /// and falls back to the first eServerName value.
        /// </summary>
        private string _ServerName;
        /// <summary>
        /// Position of the server name among the eServerNameFull values, or -1 when none matches.
        /// The generated SQL uses it to pick the parameter marker and, for one server type, the
        /// extra RETURNING clause of inserts.
        /// </summary>
        private Int32 _IdServerName;
        /// <summary>
        /// Instance reference to the shared type map, read by OracleTypeToCSharp and
        /// CSharpTypeToOracle.
        /// </summary>
        private string[,] cOracleTypeMapToCSharp;

        /// <summary>
        /// Rows of {database type name, C# type name}. Lookups scan it in order and return the
        /// first match, so the reverse lookup of "String" gives "CHAR" and of "Decimal" gives
        /// "FLOAT", the earliest rows holding those names.
        /// </summary>
        private static readonly string[,] cOracleTypeMapToCSharpDefault =
        {
			    {"ANYDATA", "object" },
			    {"BFILE", "byte[]" },
			    {"BLOB", "byte[]" },
			    {"CHAR", "String" },
			    {"CLOB", "String" },
			    {"DATE", "DateTime" },
			    {"FLOAT", "Decimal" },
			    {"INTEGER", "Decimal" },
			    {"INTERVAL YEAR TO MONTH", "int" },
			    {"INTERVAL DAY TO SECOND", "TimeSpan" },
			    {"LONG", "String" },
			    {"LONGRAW", "byte[]" },
			    {"NCHAR", "String" },
			    {"NCLOB", "String" },
			    {"NUMBER", "Decimal" },
			    {"NVARCHAR2", "String" },
			    {"RAW", "byte[]" },
			    {"ROWID", "String" },
			    {"UROWID", "String" },
			    {"TIMESTAMP", "DateTime" },
			    {"TIMESTAMP WITH TIME ZONE", "DateTime" },
			    {"TIMESTAMP WITH LOCAL TIME ZONE", "DateTime" },
			    {"UNSIGNEDINTEGER", "Decimal" },
			    {"VARCHAR2", "String" }
		};

        private const Int32 Oracle_Long_Raw_Size = 0x00200000;
        private const Int32 Oracle_Blob_Size = 0x00400000;
        #endregion

        /// <summary>
        /// The thirteen lists are restored in OnInit, saved in OnUnload, cleared in Close(true),
        /// and consulted when the query loads rows, builds columns, translates lookup values and
        /// validates fields.
        /// </summary>
        private ListParam aListParam;
        private ListParamDynamicField aListParamDynamicField;
        private ListParamLink aListParamLink;
        private ListParamKey aListParamKey;
        private ListParamCheck aListParamCheck;
        private ListParamCheckList aListParamCheckList;
        private ListParamRadioList aListParamRadioList;
        private ListParamWebQuery aListParamWebQuery;
        private ListParamGreatWebQuery aListParamGreatWebQuery;
        private ListParamFlyComboBox aListParamFlyComboBox;
        private ListParamValidation aListParamValidation;
        private Component.ListStructTbl aListStructTbl;
        private Component.ListStructTblFromDataReader aListStructTblFromDataReader;
        /// <summary>
        /// Post resets this to true and then raises BeforeValidPost. A handler sets it to false to
        /// stop the post. GoBackPreviousPage also redirects only while it is true.
        /// </summary>
        public Boolean IsValidRowToPost = true;
        /// <summary>
        /// Per-instance flags that are not persisted, so they start false on every request and
        /// describe only the moves made during this request.
        /// </summary>
        private Boolean bEof = false;
        private Boolean bBof = false;

        /// <summary>
        /// Gives each instance empty lists and an empty table with the row handlers attached. When
        /// the control is created in code without a page, it borrows the current HTTP handler as
        /// its Page, so the Session-backed properties have somewhere to read from.
        /// </summary>
        public PxWebQuery()
        {
            iItemIndex = 0;
            trInternalRow = null;
            bReOpen = false;
            bClose = false;

            _ServerName = string.Empty;
            _IdServerName = -1;

            // Create an array that maps Oracle data types to C# types
            cOracleTypeMapToCSharp = cOracleTypeMapToCSharpDefault;

            this.aListParam = new ListParam();
            this.aListParamDynamicField = new ListParamDynamicField();
            this.aListParamLink = new ListParamLink();
            this.aListParamKey = new ListParamKey();
            this.aListParamCheck = new ListParamCheck();
            this.aListParamCheckList = new ListParamCheckList();
            this.aListParamRadioList = new ListParamRadioList();
            this.aListParamWebQuery = new ListParamWebQuery();
            this.aListParamGreatWebQuery = new ListParamGreatWebQuery();
            this.aListParamFlyComboBox = new ListParamFlyComboBox();
            this.aListParamValidation = new ListParamValidation();
            this.aListStructTbl = new Component.ListStructTbl();
            this.aListStructTblFromDataReader = new Component.ListStructTblFromDataReader();

            //
            // DataTable
            //
            dtTable = new System.Data.DataTable();
            dtTable.RowChanging += new System.Data.DataRowChangeEventHandler(this.dtTable_RowChanging);
            dtTable.RowChanged += new System.Data.DataRowChangeEventHandler(this.dtTable_RowChanged);
            dtTable.RowDeleting += new System.Data.DataRowChangeEventHandler(this.dtTable_RowDeleting);

            if (this.Page == null)
            {
                this.Page = HttpContext.Current.Handler as System.Web.UI.Page;
                // Name keys every Session and Cache entry of this control, so two controls with
                // the same Name share all stored state.
                this.Name = this.UniqueID;
            }
        }

        /// <summary>
        /// Returns the live table, not a copy. Changes made through it fire the same row events as
        /// the control's own methods and can reach the database while RunEvent is true.
        /// </summary>
        public System.Data.DataTable DataSource()
        {
            return dtTable;
        }

        /// <summary>
        /// The setter also parses the FROM clause through SetTableName, so TableName and SchemaName
        /// follow each new select. Set SQLSelect before Open and before relying on the generated
        /// SQL.
        /// </summary>
        public string SQLSelect
        {
            get { return LoadPropertyFromSession("SQLSelect"); }
            set
            {
                SavePropertyToSession("SQLSelect", value);
                SetTableName(value);
            }
        }

        /// <summary>
        /// Stored per control in Session and passed to every SQLCoreQuery this control creates,
        /// including those for structure loading, sequences and uniqueness checks.
        /// </summary>
        public string ConnectString
        {
            get { return LoadPropertyFromSession("ConnectString"); }
            set { SavePropertyToSession("ConnectString", value); }
        }

        /// <summary>
        /// Falls back to "ASCII" when nothing is stored. IsValidField passes it to the length and
        /// custom checks of PxValidation.
        /// </summary>
        public string CharacterCode
        {
            get
            {
                string sCharacterCode = LoadPropertyFromSession("CharCode");

                if (string.IsNullOrEmpty(sCharacterCode))
                    return "ASCII";
                else
                    return sCharacterCode;
            }
            set { SavePropertyToSession("CharCode", value); }
        }


        /// <summary>
        /// When null, FinalRunSQLInsert generates the INSERT itself. When set, only the column list
        /// between the first "(" and "values" is parsed, through GetFieldNameFromSQLInsert, to
        /// decide which parameters to bind.
        /// </summary>
        public string SQLInsert
        {
            get
            {
                return LoadPropertyFromSession("SQLInsert");
            }
            set
            {
                SavePropertyToSession("SQLInsert", value);
            }
        }

        /// <summary>
        /// When null, FinalRunSQLEdit generates the UPDATE. When set, the assignments between "set
        /// " and "where" are parsed by GetFieldNameFromSQLEdit to find the parameter names.
        /// </summary>
        public string SQLEdit
        {
            get { return LoadPropertyFromSession("SQLEdit"); }
            set { SavePropertyToSession("SQLEdit", value); }
        }

        /// <summary>
        /// When null, FinalRunSQLDelete generates a delete by primary key. Either way the only
        /// bound parameter is the primary key value captured in OldValuePrimaryKey.
        /// </summary>
        public string SQLDelete
        {
            get { return LoadPropertyFromSession("SQLDelete"); }
            set { SavePropertyToSession("SQLDelete", value); }
        }

        /// <summary>
        /// The primary key value as it was before editing. Edit, Insert and dtTable_RowDeleting
        /// capture it; Post and Cancel clear it. Update and delete statements bind it, so a changed
        /// key still targets the original row.
        /// </summary>
        internal string OldValuePrimaryKey
        {
            get { return LoadPropertyFromSession("OldValPK"); }
            set { SavePropertyToSession("OldValPK", value); }
        }

        /// <summary>
        /// Set by SetTableName from SQLSelect. It is used for the generated SQL, for loading the
        /// table structure in Open and, when PK_Name is "id", in the derived sequence name.
        /// </summary>
        public string TableName
        {
            get { return LoadPropertyFromSession("TableName"); }
            set { SavePropertyToSession("TableName", value); }
        }

        /// <summary>
        /// Filled only when the FROM target contains a dot. Open then loads the structure of
        /// SchemaName + "." + TableName instead of the bare table name.
        /// </summary>
        public string SchemaName
        {
            get { return LoadPropertyFromSession("SchemaName"); }
            set { SavePropertyToSession("SchemaName", value); }
        }

        /// <summary>
        /// Filled by LoadStructTableFromDbEx during Open, or set to "IdRecNum" when no key column
        /// is found. GetCountPK counts its comma-separated parts, but most lookups use it as one
        /// column name.
        /// </summary>
        public string PK_Name
        {
            get { return LoadPropertyFromSession("PK_Name"); }
            set { SavePropertyToSession("PK_Name", value); }
        }

        /// <summary>
        /// When set, it is used as-is as the sequence name for new keys instead of the name derived
        /// from PK_Name and TableName.
        /// </summary>
        public string SequenceName
        {
            get { return LoadPropertyFromSession("SequenceName"); }
            set { SavePropertyToSession("SequenceName", value); }
        }

        /// <summary>
        /// The first read stores the current page name. Later reads return that stored value even
        /// on other pages, which is how OnInit and GoBackPreviousPage know the control's own page.
        /// Close(true) clears it.
        /// </summary>
        public string CurrentPageName
        {
            get
            {
                string sCurrentPage = LoadPropertyFromSession("CurrentPageName");
                if (null == sCurrentPage)
                {
                    sCurrentPage = GetCurrentPageName();
                    CurrentPageName = sCurrentPage;
                }
                return sCurrentPage;
            }
            set { SavePropertyToSession("CurrentPageName", value); }
        }

        /// <summary>
        /// Blocks Edit, Insert and Delete, which show a message box instead. Column creation sets
        /// it according to whether a real key was found, and Open forces it true when ReadOnly is
        /// set.
        /// </summary>
        internal bool InternalReadOnly
        {
            get { return LoadBoolPropertyFromSession("InternalReadOnly"); }
            set { SavePropertyToSession("InternalReadOnly", value); }
        }

        /// <summary>
        /// A user setting that Open copies into InternalReadOnly after loading. It cannot make a
        /// query editable once InternalReadOnly is true.
        /// </summary>
        public bool ReadOnly
        {
            get { return LoadBoolPropertyFromSession("ReadOnly"); }
            set { SavePropertyToSession("ReadOnly", value); }
        }

        /// <summary>
        /// Gates the row event handlers. Methods turn it off around in-memory steps that must not
        /// reach the database, such as adding the blank row in Insert or removing rows in Cancel
        /// and Delete, and turn it on again afterwards. A missing entry reads as false.
        /// </summary>
        internal bool RunEvent
        {
            get { return LoadBoolPropertyFromSession("RunEvent"); }
            set { SavePropertyToSession("RunEvent", value); }
        }

        /// <summary>
        /// Stored under the short key "DARefreshOI". OnInit skips the timed refresh when it is
        /// true, unless the query is read-only.
        /// </summary>
        internal bool DisableAutoRefreshOnInit
        {
            get { return LoadBoolPropertyFromSession("DARefreshOI"); }
            set { SavePropertyToSession("DARefreshOI", value); }
        }

        #region eStateQuery

        /// <summary>
        /// States of the query. Only some are kept between calls: browse, edit, insert, cancel,
        /// delete and close. The move states (first, prior, next, last) and post last only within a
        /// single method, which ends in sqBrowse.
        /// </summary>
        public enum eStateQuery
        {
            sqBrowse, sqSelect, sqEdit, sqInsert, sqPost, sqDelete, sqFirst, sqPrior,
            sqNext, sqLast, sqCancel, sqRefresh, sqClose
        }

        #endregion eStateQuery

        /// <summary>
        /// Stored as the integer text of the enum, for example sqInsert as "4". Enum.Parse accepts
        /// that numeric text and returns the member. A missing entry reads as sqBrowse.
        /// </summary>
        public PxWebQuery.eStateQuery StateQuery
        {
            get
            {
                if (LoadPropertyFromSession("StateQuery") != null)
                    return (eStateQuery)System.Enum.Parse(typeof(eStateQuery),
                    LoadPropertyFromSession("StateQuery"));
                else
                    return eStateQuery.sqBrowse;
            }
            set
            {
                int iValue = (int)value;
                SavePropertyToSession("StateQuery", iValue.ToString());
            }
        }

        /// <summary>
        /// Remembers the state in force before Edit, Insert or Post changed it. dtTable_RowChanged
        /// reads it on a Commit to choose between FinalRunSQLInsert and FinalRunSQLEdit.
        /// </summary>
        public PxWebQuery.eStateQuery StateQueryPrevious
        {
            get
            {
                if (LoadPropertyFromSession("StateQueryPrevious") != null)
                    return (eStateQuery)System.Enum.Parse(typeof(eStateQuery),
                    LoadPropertyFromSession("StateQueryPrevious"));
                else
                    return eStateQuery.sqBrowse;
            }
            set
            {
                int iValue = (int)value;
                SavePropertyToSession("StateQueryPrevious", iValue.ToString());
            }
        }

        /// <summary>
        /// Row count cached in Session rather than read from the table. Open, Insert, Cancel,
        /// Delete and OnInit refresh it, and the navigation methods use it as their bound. A
        /// missing entry reads as 0.
        /// </summary>
        public int Count
        {
            get
            {
                string sCount = LoadPropertyFromSession("Count");

                if (sCount == null)
                    return 0;
                else
                    return Convert.ToInt32(sCount);
            }
            set { SavePropertyToSession("Count", value.ToString()); }
        }

        /// <summary>
        /// An empty or missing entry reads as 0, which is also the position of the first row.
        /// </summary>
        public int ItemIndex
        {
            get
            {
                string sItemIndex = LoadPropertyFromSession("ItemIndex");

                if (string.IsNullOrEmpty(sItemIndex))
                    return 0;
                else
                    return Convert.ToInt32(sItemIndex);
            }
            // Runs only when the index or the current row changes. A pending edit or insert is
            // cancelled first, and BeforeScroll and AfterScroll are raised around the move. A
            // value outside 0 to Count-1 still raises both events but stores nothing: with Count
            // 5, assigning 7 leaves ItemIndex unchanged.
            set
            {
                if ((value != ItemIndex) || (trInternalRow != dtTable.Rows[value]))
                {
                    // Cancel sets StateQuery to sqCancel before it re-assigns ItemIndex, so this
                    // check does not call Cancel a second time. Insert turns RunEvent off while it
                    // assigns the new row's index for the same reason.
                    if ((StateQuery == eStateQuery.sqEdit || StateQuery == eStateQuery.sqInsert) &&
                        (RunEvent == true))
                        Cancel();

                    OnBeforeScroll(EventArgs.Empty);

                    if (value > -1 && value < this.Count)
                    {
                        if (trInternalRow != dtTable.Rows[value])
                        {
                            trInternalRow = dtTable.Rows[value];
                        }

                        SavePropertyToSession("ItemIndex", value.ToString());
                    }

                    OnAfterScroll(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Stored as "T" or "F" in Session. It chooses between per-user Session storage and the
        /// shared application Cache for the table and lists, so it must keep the same value across
        /// the requests of a query's life.
        /// </summary>
        public bool Cached
        {
            get
            {
                if (LoadPropertyFromSession("Cached") != null)
                {
                    if (LoadPropertyFromSession("Cached") == "T")
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                    return false;
            }
            set
            {
                string sValue = "F";
                if (value == true)
                    sValue = "T";

                SavePropertyToSession("Cached", sValue);
            }
        }

        /// <summary>
        /// True once the table has columns, that is after Open has built them. Close(true) removes
        /// all columns, so it reports false again. ValidParamWebQuery checks names only against an
        /// active lookup query.
        /// </summary>
        public Boolean Active
        {
            get
            {
                if (dtTable != null)
                {
                    if (dtTable.Columns.Count > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Nothing happens while SQLSelect is null. The first Open loads the table structure from
        /// the database and the reader, builds columns and loads the lookup parameters. Every Open
        /// then validates the lookup names, reads all rows into dtTable, updates Count and the
        /// current row, records the refresh time, returns to sqBrowse, and raises AfterOpen and
        /// AfterScroll.
        /// </summary>
        public void Open()
        {
            if (SQLSelect != null)
            {
                bClose = false;
                OnBeforeOpen(EventArgs.Empty);
                // ParamKey lookup tables are filled only on the first load, because the stored row
                // values are translated through them; ReOpen reuses them.
                if (bReOpen == false)
                    LoadParamKeyCiselniky();

                Component.SQLCoreQuery quSelTable = new Component.SQLCoreQuery();
                quSelTable.ServerName = ServerName;
                quSelTable.ConnectString = ConnectString;
                quSelTable.SQLText = SQLSelect;

                // Parameters registered through AddParam are bound to the select here, so they
                // must be added before Open or ReOpen.
                AddParamInternal(quSelTable);

                quSelTable.Open();

                try
                {
                    if (bReOpen == false)
                    {
                        // PxCulture.CurrentCulture governs how the table compares strings and
                        // parses values in Select filters and sorts.
                        dtTable.Locale = PxCulture.CurrentCulture;

                        if (string.IsNullOrEmpty(SchemaName))
                        {
                            LoadStructTableFromDbEx(TableName);
                        }
                        else
                        {
                            LoadStructTableFromDbEx(SchemaName + "." + TableName);
                        }
                        // Field names, types and map names come from the open reader.
                        // CreateColumnsDtTableEx and most field lookups below rely on this list.
                        LoadStructTableFromDataReaderEx(quSelTable);

                        CreateColumnsDtTableEx();

                        // Lookup parameters are loaded only after columns exist, so their loaders
                        // can see them. AfterCreateField is raised last so handlers see the
                        // finished column set.
                        if (aListStructTblFromDataReader != null)
                        {
                            LoadParamGreatWebQuery(this);
                            LoadParamLink(this);
                            LoadParamFlyComboBox(this);
                            LoadParamDynamicField(this);
                            OnAfterCreateField(EventArgs.Empty);
                        }
                    }

                    // Runs after the columns exist, because it checks the ParamKey and
                    // ParamWebQuery field names against them and throws on a name that is not a
                    // column.
                    ValidCodeLists();

                    // Sequence for the synthetic IdRecNum key; rows get 1, 2, 3 and so on in
                    // reader order.
                    int id = 1;
                    bool bJePrvniZaznam = false;

                    while (quSelTable.Read())
                    {
                        bJePrvniZaznam = true;

                        // Columns are built from the reader only when no reader structure was
                        // loaded and the table is still empty, on the first row read.
                        if (dtTable.Columns.Count == 0 && aListStructTblFromDataReader == null)
                            CreateColumnsDtTableFromCoreQuery(quSelTable);

                        DataRow orow = dtTable.NewRow();

                        for (int l = 0; l < quSelTable.FieldCount; l++)
                        {
                            // ParamKey fields store the looked-up value rather than the raw
                            // database value. For a "decimal" field the looked-up text is
                            // converted to decimal, and an empty result leaves the cell DBNull.
                            if (IsFieldParamKey(quSelTable.FieldName(l)))
                            {
                                string sFieldType = GetFieldType(quSelTable.FieldName(l));
                                if (GetFieldType(quSelTable.FieldName(l)) == "decimal")
                                {
                                    string sTempValue = GetValueFromParamKey(quSelTable.FieldName(l), quSelTable.Fields(l).ToString());
                                    if (string.IsNullOrEmpty(sTempValue) == false)
                                        orow[l] = Convert.ToDecimal(sTempValue);
                                }
                                else
                                {
                                    orow[l] = GetValueFromParamKey(quSelTable.FieldName(l), quSelTable.Fields(l).ToString());
                                }
                            }
                            else if (IsFieldBlob(quSelTable.FieldName(l)))
                            {
                                orow[l] = quSelTable.LoadBlobFromField(l);
                            }
                            else
                                orow[l] = quSelTable.Fields(l);
                        }
                        // Numbering applies only to read-only tables whose key is the synthetic
                        // IdRecNum column that column creation adds when no real key exists.
                        if (InternalReadOnly == true)
                        {
                            if (PK_Name == "IdRecNum")
                            {
                                orow["IdRecNum"] = id;
                                id++;
                            }
                        }
                        dtTable.Rows.Add(orow);
                    }

                    // An empty result still needs columns, so they are built from the reader
                    // schema when no row triggered it above.
                    if ((bJePrvniZaznam == false) && (dtTable.Columns.Count == 0) && (aListStructTblFromDataReader == null))
                        CreateColumnsDtTableFromCoreQuery(quSelTable);

                    // Marks every loaded row as unchanged, so later RejectChanges and
                    // AcceptChanges calls work from the loaded values.
                    dtTable.AcceptChanges();

                    int iCount = dtTable.Rows.Count;
                    Count = iCount;

                    if (Count == 0)
                    {
                        bEof = true;
                        bBof = true;
                    }

                    if (ReadOnly)
                        InternalReadOnly = true;

                    // An ItemIndex kept from an earlier load may lie past the new end. It is reset
                    // to the first row through the setter, which raises the scroll events.
                    if (iCount > 0)
                    {
                        if (ItemIndex >= Count)
                            ItemIndex = 0;

                        trInternalRow = dtTable.Rows[ItemIndex];
                    }
                    RunEvent = true;
                }
                finally
                {
                    // The reader is closed even when loading rows throws, for example from
                    // ValidCodeLists or a failed conversion.
                    quSelTable.Close();
                }

                // RefreshDataAsInterval measures the refresh interval from this moment.
                LastQueryRefresh = DateTime.Now;
                StateQuery = eStateQuery.sqBrowse;
                OnAfterOpen(EventArgs.Empty);
                OnAfterScroll(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Builds the columns straight from the open reader when no reader structure list exists.
        /// ParamKey fields take their type from the key definition, defaulting to String. Columns
        /// marked "PK" in the table structure become the primary key; with none, an Int32 IdRecNum
        /// column is added as the key. This path sets InternalReadOnly true in both cases, so such
        /// a table cannot be edited through Edit, Insert or Delete.
        /// </summary>
        private void CreateColumnsDtTableFromCoreQuery(Component.SQLCoreQuery quSelTable)
        {
            int id = 0;
            // The key array has one slot per comma-separated part of PK_Name: "ID" gives 1 slot,
            // "A,B" gives 2.
            System.Data.DataColumn[] dgcK = new System.Data.DataColumn[this.GetCountPK(PK_Name)];
            System.Data.DataColumn dgcField;

            for (int i = 0; i < quSelTable.FieldCount; i++)
            {
                dgcField = new
                System.Data.DataColumn();

                dgcField.ColumnName = quSelTable.FieldName(i).ToString();
                dgcField.DataType = quSelTable.FieldType(i);

                // A ParamKey field holds translated values, so its column type comes from the key
                // definition, not from the database field.
                if (IsFieldParamKey(quSelTable.FieldName(i).ToString()))
                {
                    int iFieldLenght = 0;
                    Type tFieldType = null;

                    GetTypeFromParamKey(quSelTable.FieldName(i).ToString(), out tFieldType, out iFieldLenght);

                    if (tFieldType == null)
                    {
                        tFieldType = Type.GetType("System.String");
                        iFieldLenght = 50;
                    }

                    dgcField.DataType = tFieldType;
                }

                if (dtTable == null)
                    dtTable = new
                    System.Data.DataTable();

                dtTable.Columns.Add(dgcField);

                string sFieldName = quSelTable.FieldName(i);

                // Names are matched case-insensitively, and each column fills at most one key
                // slot, thanks to the break.
                for (int j = 0; j < aListStructTbl.Item.Count; j++)
                {
                    if (aListStructTbl.Item[j].FieldName.ToLower() == sFieldName.ToLower() && aListStructTbl.Item[j].PrimaryKey == "PK")
                    {
                        dgcK[id] = dgcField;
                        id++;
                        dgcField.Unique = true;
                        break;
                    }
                }
            }

            if (id > 0)
            {
                dtTable.PrimaryKey = dgcK;
                InternalReadOnly = true;
            }
            else
            {
                // The fallback key column is added after all reader columns, so reader field
                // positions still match column ordinals when Open fills rows by index.
                System.Data.DataColumn idKeyColumn = new System.Data.DataColumn();
                idKeyColumn.DataType = typeof(System.Int32);
                idKeyColumn.ColumnName = "IdRecNum";
                dgcK[id] = idKeyColumn;
                idKeyColumn.Unique = true;
                // the column is made the key column 
                dtTable.Columns.Add(idKeyColumn);

                dtTable.PrimaryKey = dgcK;
                InternalReadOnly = true;
                PK_Name = "IdRecNum";
            }

            // The lookup parameters are loaded here as well, because on this path Open's own
            // loading block is skipped.
            LoadParamGreatWebQuery(this);
            LoadParamLink(this);
            LoadParamFlyComboBox(this);
            LoadParamDynamicField(this);

            OnAfterCreateField(EventArgs.Empty);
        }

        /// <summary>
        /// Copies every parameter registered with AddParam into the select query in registration
        /// order. For a "blob" type it also passes the field subtype from the table structure,
        /// looked up by parameter name.
        /// </summary>
        private void AddParamInternal(Component.SQLCoreQuery quSelTable)
        {
            string sParameterName, aDbType, sFieldSubType;
            int iSize;

            if (aListParam.Item.Count > 0)
            {
                sFieldSubType = string.Empty;
                sParameterName = string.Empty;
                aDbType = string.Empty;
                iSize = 0;

                for (int i = 0; i < aListParam.Item.Count; i++)
                {
                    sParameterName = aListParam.Item[i].aParameterName.ToString();
                    aDbType = aListParam.Item[i].aDbType.ToString();
                    iSize = aListParam.Item[i].aSize;

                    sFieldSubType = string.Empty;
                    if (aDbType.ToLower() == "blob")
                        sFieldSubType = GetFieldSubType(sParameterName);

                    quSelTable.AddParameter(sParameterName, aDbType, iSize,
                        aListParam.Item[i].aSourceColumn, aListParam.Item[i].aValue, sFieldSubType);
                }
            }
        }

        /// <summary>
        /// Reloads the rows but keeps the columns and the structure: the table is emptied, the
        /// counters reset, and Open runs with bReOpen set. RunEvent is false while the rows are
        /// cleared, and Open switches it back on. A DataException resets bReOpen before being
        /// rethrown.
        /// </summary>
        public void ReOpen()
        {
            bReOpen = true;
            RunEvent = false;
            try
            {
                dtTable.Clear();
                dtTable.AcceptChanges();

                Count = 0;
                bEof = false;
                bBof = false;

                Open();

                bReOpen = false;
                OnStateChange(EventArgs.Empty);
            }
            catch (DataException)
            {
                bReOpen = false;
                throw;
            }
        }

        /// <summary>
        /// Only schedules the close. OnUnload sees bClose, drops the stored table and lists, and
        /// calls Close(true) at the end of the request.
        /// </summary>
        public void Close()
        {
            bClose = true;
        }

        /// <summary>
        /// With CleanNow true the query is emptied immediately. Rows, key, sort, filter and columns
        /// are removed; every list is cleared and its Session entry nulled; the index, count, key
        /// name and page name are reset. The control is then disposed and AfterClose raised. A
        /// DataException during this is only written to the console.
        /// </summary>
        public void Close(bool CleanNow)
        {
            if (CleanNow == false)
            {
                Close();
            }
            else
            {
                // RunEvent is turned off first so that clearing the rows cannot send statements to
                // the database through the row handlers.
                RunEvent = false;
                OnBeforeClose(EventArgs.Empty);

                int iColIndex;
                try
                {
                    bClose = true;
                    dtTable.Clear();

                    dtTable.AcceptChanges();
                    dtTable.PrimaryKey = null;
                    dtTable.DefaultView.Sort = string.Empty;
                    dtTable.DefaultView.RowFilter = string.Empty;
                    // Columns are removed from the last to the first, so each remaining index
                    // stays valid while the loop removes the others.
                    for (iColIndex = dtTable.Columns.Count - 1; iColIndex > -1; iColIndex--)
                    {
                        dtTable.Columns.Remove(dtTable.Columns[iColIndex]);
                    }

                    dtTable.AcceptChanges();

                    aListParam.Clear();
                    aListParamDynamicField.Clear();
                    aListParamLink.Clear();
                    aListParamKey.Clear();
                    aListParamCheck.Clear();
                    aListParamCheckList.Clear();
                    aListParamRadioList.Clear();
                    aListParamWebQuery.Clear();
                    aListParamGreatWebQuery.Clear();
                    aListParamFlyComboBox.Clear();
                    aListParamValidation.Clear();
                    aListStructTbl.Clear();
                    aListStructTblFromDataReader.Clear();

                    // Clear fields which are list object
                    aListStructTbl = null;
                    aListStructTblFromDataReader = null;

                    Page.Session[Name + "ListParam"] = null;
                    Page.Session[Name + "ListParamDynamicField"] = null;
                    Page.Session[Name + "ListParamLink"] = null;
                    Page.Session[Name + "ListParamKey"] = null;
                    Page.Session[Name + "ListParamCheck"] = null;
                    Page.Session[Name + "ListParamCheckList"] = null;
                    Page.Session[Name + "ListParamRadioList"] = null;
                    Page.Session[Name + "ListParamWebQuery"] = null;
                    Page.Session[Name + "ListParamGreatWebQuery"] = null;
                    Page.Session[Name + "ListParamFlyComboBox"] = null;
                    Page.Session[Name + "ListParamValidation"] = null;
                    Page.Session[Name + "ListStructTbl"] = null;
                    Page.Session[Name + "ListStructTblFromDataReader"] = null;

                    // Assigned through the setter, which raises the scroll events; -1 is out of
                    // range, so no index is stored.
                    ItemIndex = -1;
                    PK_Name = null;
                    Count = 0;

                    CurrentPageName = null;
                    StateQueryPrevious = eStateQuery.sqBrowse;
                    bReOpen = false;

                    this.Dispose();

                    OnAfterClose(EventArgs.Empty);
                }
                catch (DataException eError)
                {
                    Console.WriteLine("Exception of type {0} occurred.",
                                eError.GetType());
                }
            }
        }

        /// <summary>
        /// Keys take the form Name + "." + PropertyName: with Name "_qu1" the select is stored
        /// under "_qu1.SQLSelect". The dot keeps these keys apart from the table and list keys used
        /// by OnInit and OnUnload.
        /// </summary>
        private void SavePropertyToSession(string PropertyName, string Value)
        {
            string sKey = this.Name + "." + PropertyName;
            Page.Session[sKey] = Value;
        }

        private void SavePropertyToSession(string PropertyName, bool Value)
        {
            string sKey = this.Name + "." + PropertyName;
            Page.Session[sKey] = Value;
        }

        private void SavePropertyToSession(string PropertyName, DateTime Value)
        {
            string sKey = this.Name + "." + PropertyName;
            Page.Session[sKey] = Value;
        }

        /// <summary>
        /// Casts the stored object to string. A property must always be read back through the
        /// overload matching how it was saved: a bool stored by the bool overload cannot be read
        /// here.
        /// </summary>
        private string LoadPropertyFromSession(string PropertyName)
        {
            string sKey = this.Name + "." + PropertyName;
            return (string)Page.Session[sKey];
        }

        /// <summary>
        /// A missing entry reads as false, which is the default of every bool property that uses
        /// it, such as RunEvent, ReadOnly and AutomaticRefresh.
        /// </summary>
        private bool LoadBoolPropertyFromSession(string PropertyName)
        {
            string sKey = this.Name + "." + PropertyName;

            if (Page.Session[sKey] == null)
                return false;

            return (bool)Page.Session[sKey];
        }

        /// <summary>
        /// A missing entry reads as DateTime.MinValue, which RefreshDataAsInterval treats as "never
        /// refreshed".
        /// </summary>
        private DateTime LoadDatePropertyFromSession(string PropertyName)
        {
            string sKey = this.Name + "." + PropertyName;

            if (Page.Session[sKey] == null)
                return DateTime.MinValue;

            return (DateTime)Page.Session[sKey];
        }

        private void SavePropertyASToSession(string PropertyName, string[,] Value)
        {
            string sKey = this.Name + "." + PropertyName;
            Page.Session[sKey] = Value;
        }

        private string[,] LoadPropertyASFromSession(string PropertyName)
        {
            string sKey = this.Name + "." + PropertyName;
            return (string[,])Page.Session[sKey];
        }

        /// <summary>
        /// Uses a separate SQLCoreQuery on the same server and connection to read the named table's
        /// structure. It replaces aListStructTbl and sets PK_Name from what that call reports.
        /// </summary>
        private void LoadStructTableFromDbEx(string TableName)
        {
            Component.SQLCoreQuery quSelTable = new Component.SQLCoreQuery();
            quSelTable.ServerName = ServerName;
            quSelTable.ConnectString = ConnectString;

            string sPK_Name = string.Empty;

            quSelTable.LoadStructTableFromDb(TableName, out sPK_Name, out aListStructTbl);

            PK_Name = sPK_Name;
        }

        /// <summary>
        /// Fills aListStructTblFromDataReader with the field list of the already-open select
        /// reader.
        /// </summary>
        private void LoadStructTableFromDataReaderEx(Component.SQLCoreQuery query)
        {
            query.LoadStructTableFromDataReader(out aListStructTblFromDataReader);
        }

        /// <summary>
        /// Builds the default Name as "_" plus the ID, or the UniqueID when ID is empty: ID
        /// "quOrders" gives "_quOrders".
        /// </summary>
        private string GetUniqueName()
        {
            StringBuilder sQueryNameUnique = new StringBuilder("");
            sQueryNameUnique.Append("_");
            if (string.IsNullOrEmpty(this.ID))
                sQueryNameUnique.Append(this.UniqueID);
            else
                sQueryNameUnique.Append(this.ID);

            return sQueryNameUnique.ToString();
        }

        /// <summary>
        /// Takes the last segment of the request path through FileInfo.Name, which only parses the
        /// string: "/shop/Orders.aspx" gives "Orders.aspx".
        /// </summary>
        public string GetCurrentPageName()
        {
            string sUrl = System.Web.HttpContext.Current.Request.Url.AbsolutePath;
            System.IO.FileInfo fi = new System.IO.FileInfo(sUrl);
            string sPageName = fi.Name;
            return sPageName;
        }

        /// <summary>
        /// Kept in ViewState so postbacks of the same page find the same Session keys. The first
        /// read generates it through GetUniqueName and stores it.
        /// </summary>
        public virtual string Name
        {
            get
            {
                string sName = (String)ViewState["Name"];
                if (sName == null)
                {
                    string sNameNew = GetUniqueName();
                    ViewState["Name"] = sNameNew;
                    return sNameNew;
                }
                else
                    return sName;
            }
            set { ViewState["Name"] = value; }
        }

        #region Functions for PK_Name and Full Table Name

        /// <summary>
        /// SetTableName(string) is used in PxWebQuery.cs SQLSelect property for set table 
        /// name and schema name. 
        /// This is important in insert and other operations.
        /// </summary>        
        private void SetTableName(string value)
        {
            // Starts as the length of " from " but is replaced below by the length of whichever
            // FROM spelling matched.
            int iLen = 6;
            // Only the lower-case copy is searched. The table name itself is cut from the original
            // text, so its case is kept.
            string sShortText = value.ToLower();

            int iFind = -1;
            int iFindOld = -1;

            ArrayList ArFromList = new System.Collections.ArrayList();
            ArFromList.Add(" from ");
            ArFromList.Add(" from\r\n");
            ArFromList.Add("\r\nfrom\r\n");
            ArFromList.Add("\r\nfrom ");

            // Searches start at index 1, so a FROM at the very start of the text is not found.
            iFind = sShortText.IndexOf(ArFromList[0].ToString(), 1);
            int iFindList = 0;
            // Keeps the earliest position among the four spellings. When the first spelling is
            // absent (-1), any later result replaces it: for example, no " from " but "\r\nfrom "
            // at 30 gives 30.
            for (int i = 1; i < ArFromList.Count; i++)
            {
                iFindOld = sShortText.IndexOf(ArFromList[i].ToString(), 1);

                if (iFindOld < iFind && iFindOld != -1 || iFind == -1)
                {
                    iFind = iFindOld;
                    iFindList = i;
                }
            }

            iLen = ArFromList[iFindList].ToString().Length;

            // Everything after the matched FROM. For "select a, b from sales.orders o where x=1"
            // this is "sales.orders o where x=1".
            string sTempFrom = value.Substring(iFind + iLen, value.Length - (iFind + iLen));
            sTempFrom = sTempFrom.Trim();
            // The name is cut at the first space, then at a comma, "(" or ")": "sales.orders o
            // where x=1" becomes "sales.orders".
            iFind = sTempFrom.IndexOf(" ", 1);
            if (iFind != -1)
            {
                sTempFrom = sTempFrom.Substring(0, iFind);
                sTempFrom = sTempFrom.Trim();
            }

            iFind = sTempFrom.IndexOf(",", 1);
            if (iFind != -1)
            {
                sTempFrom = sTempFrom.Substring(0, iFind);
                sTempFrom = sTempFrom.Trim();
            }

            iFind = sTempFrom.IndexOf("(", 1);
            if (iFind != -1)
            {
                sTempFrom = sTempFrom.Substring(0, iFind);
                sTempFrom = sTempFrom.Trim();
            }

            iFind = sTempFrom.IndexOf(")", 1);
            if (iFind != -1)
            {
                sTempFrom = sTempFrom.Substring(0, iFind);
                sTempFrom = sTempFrom.Trim();
            }

            // A dot splits off the schema: "sales.orders" gives SchemaName "sales" and TableName
            // "orders". Without a dot SchemaName is not written, so an earlier value stays in
            // Session.
            iFind = sTempFrom.IndexOf(".", 1);
            if (iFind != -1)
            {
                SchemaName = sTempFrom.Substring(0, iFind);
                sTempFrom = sTempFrom.Substring(iFind + 1, sTempFrom.Length - (iFind + 1));
                sTempFrom = sTempFrom.Trim();
            }

            TableName = sTempFrom;
        }

        /// <summary>
        /// Builds the columns from the reader structure list. Type names become CLR types;
        /// "longtext" fields and ParamKey fields get unlimited length; ParamKey fields take the
        /// key's type. A column is a key when the table structure marks either its field name or
        /// its map name "PK". A real key makes the query editable; otherwise an IdRecNum key is
        /// added and the query becomes read-only.
        /// </summary>
        private void CreateColumnsDtTableEx()
        {
            string sFieldType = null;
            int id = 0;
            System.Data.DataColumn[] dgcK = new System.Data.DataColumn[this.GetCountPK(PK_Name)];
            System.Collections.ArrayList ArFields = GetFieldNameFromSQLSelect("S");
            System.Data.DataColumn dgcField;

            if (aListStructTblFromDataReader != null)
            {
                for (int i = 0; i < aListStructTblFromDataReader.Item.Count; i++)
                {
                    dgcField = new System.Data.DataColumn();

                    sFieldType = aListStructTblFromDataReader.Item[i].FieldType;
                    // The byte array type is assigned directly with typeof. Every other type name
                    // goes through Type.GetType.
                    if (sFieldType == "System.Byte[]")
                        dgcField.DataType = typeof(byte[]);
                    else
                        dgcField.DataType = Type.GetType(sFieldType);

                    dgcField.ColumnName = aListStructTblFromDataReader.Item[i].FieldName;

                    // A "longtext" field in the database structure lifts the length limit of its
                    // column.
                    for (int j = 0; j < aListStructTbl.Item.Count; j++)
                    {
                        if (aListStructTbl.Item[j].FieldName.ToLower() == dgcField.ColumnName.ToLower())
                        {
                            if (aListStructTbl.Item[j].FieldType.ToLower() == "longtext")
                                dgcField.MaxLength = -1;
                        }
                    }

                    if (IsFieldParamKey(dgcField.ColumnName))
                    {
                        int iFieldLenght = 0;
                        Type tFieldType = null;

                        GetTypeFromParamKey(dgcField.ColumnName, out tFieldType, out iFieldLenght);

                        if (tFieldType == null)
                        {
                            tFieldType = Type.GetType("System.String");
                            iFieldLenght = 50;
                        }

                        dgcField.DataType = tFieldType;
                        // ParamKey columns hold looked-up values of unknown length, so their
                        // length limit is removed.
                        dgcField.MaxLength = -1;
                    }

                    if (dtTable == null)
                        dtTable = new System.Data.DataTable();

                    dtTable.Columns.Add(dgcField);

                    string sFieldName = aListStructTblFromDataReader.Item[i].FieldName;
                    string sMapName = aListStructTblFromDataReader.Item[i].MapName;

                    // Both the reader's field name and its map name are tried, so an aliased
                    // column still becomes a key when its underlying field is one.
                    for (int j = 0; j < aListStructTbl.Item.Count; j++)
                    {
                        if (aListStructTbl.Item[j].FieldName.ToLower() == sFieldName.ToLower() && aListStructTbl.Item[j].PrimaryKey == "PK")
                        {
                            dgcK[id] = dgcField;
                            id++;
                            dgcField.Unique = true;
                            break;
                        }

                        if (aListStructTbl.Item[j].FieldName.ToLower() == sMapName.ToLower() && aListStructTbl.Item[j].PrimaryKey == "PK")
                        {
                            dgcK[id] = dgcField;
                            id++;
                            dgcField.Unique = true;
                            break;
                        }
                    }
                }

                // A key found in the structure makes the table editable, in contrast to
                // CreateColumnsDtTableFromCoreQuery.
                if (id > 0)
                {
                    dtTable.PrimaryKey = dgcK;
                    InternalReadOnly = false;
                }
                else
                {
                    dgcField = new System.Data.DataColumn();
                    dgcField.DataType = typeof(System.Int32);
                    dgcField.ColumnName = "IdRecNum";
                    dgcK[id] = dgcField;
                    dgcField.Unique = true;
                    dtTable.Columns.Add(dgcField);

                    dtTable.PrimaryKey = dgcK;
                    InternalReadOnly = true;
                    PK_Name = "IdRecNum";
                }
            }
        }

        /// <summary>
        /// With "S" it returns every field name of the reader, in order. Otherwise it returns the
        /// fields that also exist in the table structure and whose dtTable column is writable,
        /// keeping only the first field for each map name. That second list feeds the generated
        /// UPDATE and INSERT.
        /// </summary>
        System.Collections.ArrayList GetFieldNameFromSQLSelect(string aCommand)
        {
            System.Collections.ArrayList ArFieldsSelect = new System.Collections.ArrayList();

            string sTempValue;
            if (aCommand == "S")
            {
                if (aListStructTblFromDataReader != null)
                {
                    for (int i = 0; i < aListStructTblFromDataReader.Item.Count; i++)
                    {
                        sTempValue = aListStructTblFromDataReader.Item[i].FieldName;
                        ArFieldsSelect.Add(sTempValue);
                    }
                }
            }
            else
            {
                ArrayList ArMapName = new ArrayList();
                string sMapName = string.Empty;
                for (int i = 0; i < aListStructTblFromDataReader.Item.Count; i++)
                {
                    sTempValue = aListStructTblFromDataReader.Item[i].FieldName;
                    sMapName = aListStructTblFromDataReader.Item[i].MapName.ToLower();

                    for (int j = 0; j < aListStructTbl.Item.Count; j++)
                    {
                        if (aListStructTbl.Item[j].FieldName.ToLower() == sTempValue.ToLower())
                        {
                            // A second reader field with the same map name, such as one column
                            // selected twice under two aliases, is skipped so each database column
                            // is written once.
                            if (ArMapName.IndexOf(sMapName) == -1)
                            {
                                if (this.Columns[sTempValue].ReadOnly == false)
                                {
                                    ArFieldsSelect.Add(sTempValue);
                                    ArMapName.Add(sMapName);
                                }
                            }
                        }
                    }
                }
            }

            return ArFieldsSelect;
        }

        /// <summary>
        /// Extracts target column names from SQLEdit, lower-cased. "update t set a=:a, b=:b where
        /// id=:idwhkey" gives ["a", "b"]. The text between "set " and "where" is split on commas,
        /// and each part is cut at "=".
        /// </summary>
        System.Collections.ArrayList GetFieldNameFromSQLEdit()
        {
            System.Collections.ArrayList ArFieldsEdit = new System.Collections.ArrayList();

            string sEdit = SQLEdit.ToLower();
            int iFind = sEdit.IndexOf("set ");
            if (iFind != -1)
                sEdit = sEdit.Substring(iFind + 4);

            iFind = sEdit.IndexOf("where");
            if (iFind != -1)
                sEdit = sEdit.Substring(0, iFind);

            // A trailing comma lets the loop below treat the last assignment like the others.
            sEdit = sEdit.Trim() + ",";

            while (sEdit.IndexOf(",") != -1)
            {
                iFind = sEdit.IndexOf(",");
                string sTempValue = sEdit.Substring(0, iFind).Split('=')[0];
                sTempValue = sTempValue.Trim();
                ArFieldsEdit.Add(sTempValue);
                sEdit = sEdit.Substring(iFind + 1);
            }

            return ArFieldsEdit;
        }

        /// <summary>
        /// Extracts the column list of SQLInsert, lower-cased. "insert into t (a, b) values (:a,
        /// :b)" gives "a, b) ", then "a, b" after trimming the ")", and finally ["a", "b"].
        /// </summary>
        System.Collections.ArrayList GetFieldNameFromSQLInsert()
        {
            System.Collections.ArrayList ArFieldsInsert = new System.Collections.ArrayList();

            string sInsert = SQLInsert.ToLower();
            int iFind = sInsert.IndexOf("(");
            if (iFind != -1)
                sInsert = sInsert.Substring(iFind + 1);

            iFind = sInsert.IndexOf("values");
            if (iFind != -1)
                sInsert = sInsert.Substring(0, iFind);

            sInsert = sInsert.Trim().TrimEnd(')') + ",";

            while (sInsert.IndexOf(",") != -1)
            {
                iFind = sInsert.IndexOf(",");
                string sTempValue = sInsert.Substring(0, iFind);
                sTempValue = sTempValue.Trim();
                ArFieldsInsert.Add(sTempValue);
                sInsert = sInsert.Substring(iFind + 1);
            }

            return ArFieldsInsert;
        }

        /// <summary>
        /// Counts the comma-separated parts of the key name. "ID" gives 1 and "A,B" gives 2. A null
        /// or empty name still gives 1, because appending "," leaves one comma to count.
        /// </summary>
        private int GetCountPK(string sPK_Name)
        {
            sPK_Name = sPK_Name + ",";

            int id = 0;
            int iFind = 0;
            while (sPK_Name.IndexOf(",") != -1)
            {
                iFind = sPK_Name.IndexOf(",");

                if (iFind > -1)
                {
                    sPK_Name = sPK_Name.Substring(iFind + 1);
                    id = id + 1;
                }
            }

            return id;
        }

        /// <summary>
        /// If string is an Oracle type, return C# type, else return String.Empty
        /// </summary>
        /// <param name="TypeName"></param>
        /// <returns></returns>
        private string OracleTypeToCSharp(string TypeName)
        {
            for (int iType = 0; iType < cOracleTypeMapToCSharp.Length / 2; iType++)
            {
                if (TypeName == this.cOracleTypeMapToCSharp[iType, 0])
                {
                    return this.cOracleTypeMapToCSharp[iType, 1];
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Reverse of OracleTypeToCSharp: the first row whose C# name matches wins.
        /// </summary>
        private string CSharpTypeToOracle(string TypeName)
        {

            for (int iType = 0; iType < cOracleTypeMapToCSharp.Length / 2; iType++)
            {
                if (TypeName == this.cOracleTypeMapToCSharp[iType, 1])
                {
                    return this.cOracleTypeMapToCSharp[iType, 0];
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Returns the database type of the field from the table structure, lower-cased, or the
        /// empty string when the field is not in the structure.
        /// </summary>
        private string GetFieldTypeFromFieldName(string FieldName)
        {
            for (int i = 0; i < aListStructTbl.Item.Count; i++)
            {
                if (aListStructTbl.Item[i].FieldName.ToLower() == FieldName.ToLower())
                {
                    return aListStructTbl.Item[i].FieldType.ToLower();
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Same case-insensitive search as GetFieldTypeFromFieldName, returning the lower-cased
        /// subtype used for blob parameters.
        /// </summary>
        private string GetFieldSubType(string FieldName)
        {
            for (int i = 0; i < aListStructTbl.Item.Count; i++)
            {
                if (aListStructTbl.Item[i].FieldName.ToLower() == FieldName.ToLower())
                {
                    return aListStructTbl.Item[i].FieldSubType.ToLower();
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Turns a select field name into the map name that statements bind parameters by. The
        /// field names of the reader structure are searched first, then its map names. The empty
        /// string is returned when neither matches.
        /// </summary>
        private string GetMapFieldNameEx(string FieldName)
        {
            for (int i = 0; i < aListStructTblFromDataReader.Item.Count; i++)
            {
                if (aListStructTblFromDataReader.Item[i].FieldName.ToLower() == FieldName.ToLower())
                {
                    return aListStructTblFromDataReader.Item[i].MapName.ToString();
                }
            }

            for (int i = 0; i < aListStructTblFromDataReader.Item.Count; i++)
            {
                if (aListStructTblFromDataReader.Item[i].MapName.ToLower() == FieldName.ToLower())
                {
                    return aListStructTblFromDataReader.Item[i].MapName.ToString();
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Reads the reader structure's maximum length for the field, or 0 when the field is
        /// unknown; statement parameters take their size from it.
        /// </summary>
        private int GetLengthFromFieldNameEx(string FieldName)
        {
            for (int i = 0; i < aListStructTblFromDataReader.Item.Count; i++)
            {
                if (aListStructTblFromDataReader.Item[i].FieldName.ToLower() == FieldName.ToLower())
                {
                    return Convert.ToInt32(aListStructTblFromDataReader.Item[i].MaxLength);
                }
            }

            return 0;
        }

        /// <summary>
        /// Reads the field from the event's row as text for a statement parameter. Blobs pass
        /// through PxUtil.ByteArrayToStr, and DBNull gives the empty string. A ParamKey field is
        /// turned back from its displayed value into its key, the reverse of the translation Open
        /// applies.
        /// </summary>
        private string GetValueFromFieldName(string FieldName, System.Data.DataRowChangeEventArgs e)
        {
            int iPosFieldName = dtTable.Columns.IndexOf(FieldName);
            string sTempValue = string.Empty;

            if (IsFieldBlob(FieldName))
            {
                if (!(e.Row.ItemArray.GetValue(iPosFieldName) == DBNull.Value))
                {
                    byte[] sValue = (byte[])e.Row.ItemArray.GetValue(iPosFieldName);

                    if (sValue != null)
                        sTempValue = PxUtil.ByteArrayToStr(sValue);
                }
            }
            else
            {
                sTempValue = e.Row.ItemArray.GetValue(iPosFieldName).ToString();
            }

            if (sTempValue == "" || sTempValue == null)
            {
                return string.Empty;
            }
            else
            {
                if (IsFieldParamKey(FieldName))
                {
                    return GetKeyFromParamKey(FieldName, sTempValue);
                }
                else
                {
                    return sTempValue;
                }
            }
        }

        #region Event dtTable_RowChanging
        /// <summary>
        /// dtTable_RowChanging
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dtTable_RowChanging(object sender, System.Data.DataRowChangeEventArgs e)
        {
        }
        #endregion

        #region Event dtTable_RowChanged
        /// <summary>
        /// dtTable_RowChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dtTable_RowChanged(object sender, System.Data.DataRowChangeEventArgs e)
        {
            // Only a Commit, raised when Post calls AcceptChanges on the row, sends SQL, and only
            // while RunEvent is true. Insert's own Add and AcceptChanges run with RunEvent off, so
            // the blank row is not written until Post.
            if (RunEvent)
            {
                string aeAction = e.Action.ToString();
                if (aeAction == "Commit")
                {
                    // StateQueryPrevious was set by Post to the edit or insert state just before
                    // AcceptChanges. In any other previous state, such as sqBrowse, the commit
                    // writes nothing.
                    if (StateQueryPrevious == eStateQuery.sqInsert)
                    {
                        FinalRunSQLInsert(e);
                    }
                    else if (StateQueryPrevious == eStateQuery.sqEdit)
                    {
                        FinalRunSQLEdit(e);
                    }
                }
            }
        }
        #endregion

        #region Event dtTable_RowDeleting
        /// <summary>
        /// dtTable_RowDeleting
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dtTable_RowDeleting(object sender, System.Data.DataRowChangeEventArgs e)
        {
            // DataRow.Delete raises this event before the row is marked deleted, so the row's key
            // value can still be read. The single column named PK_Name supplies that value.
            if (RunEvent)
            {
                string sTempValue = e.Action.ToString();
                if (sTempValue == "Delete")
                {
                    int id = dtTable.Columns[PK_Name].Ordinal;
                    // The key is captured before the delete statement is built, because
                    // FinalRunSQLDelete binds OldValuePrimaryKey rather than reading the row.
                    OldValuePrimaryKey = e.Row.ItemArray.GetValue(id).ToString();

                    FinalRunSQLDelete(e);
                }
            }
        }
        #endregion

        #endregion

        #region Method Section

        #region Commands Section
        /// <summary>
        /// Edit Method
        /// </summary>
        public void Edit()
        {
            // Only editable queries can enter edit mode; a read-only one shows a message box
            // through WebMsgBox instead. An empty table switches to Insert, since there is no row
            // to edit.
            if (InternalReadOnly == false)
            {
                if (Count != 0)
                {
                    OnBeforeEdit(EventArgs.Empty);
                    // The previous state and the original key are saved before any field changes.
                    // Post relies on the state, and the UPDATE's whkey parameter uses the key to
                    // find the row even if the key is edited.
                    StateQueryPrevious = this.StateQuery;
                    StateQuery = eStateQuery.sqEdit;
                    OldValuePrimaryKey = trInternalRow[PK_Name].ToString();
                    OnAfterEdit(EventArgs.Empty);
                    OnStateChange(EventArgs.Empty);
                }
                else
                {
                    Insert();
                }
            }
            else
            {
                Component.WebMsgBox.ShowAJAX("Query is in ReadOnly state, can not be edited !", this.Page);
            }
        }

        /// <summary>
        /// Insert Method
        /// </summary>
        public void Insert()
        {
            // Adds a blank row with a new key from the sequence and makes it current. RunEvent is
            // off while the row is added and accepted, so nothing reaches the database yet, and
            // the ItemIndex setter does not cancel the new insert. The INSERT runs later, when
            // Post commits the row.
            if (InternalReadOnly == false)
            {
                StateQueryPrevious = this.StateQuery;
                StateQuery = eStateQuery.sqInsert;
                OnBeforeInsert(EventArgs.Empty);
                trInternalRow = dtTable.NewRow();

                // GetNewIdPkFromSequence is tried twice; -1 means both attempts failed.
                trInternalRow[PK_Name] = GetNewIdPkFromSequence();

                OldValuePrimaryKey = trInternalRow[PK_Name].ToString();
                RunEvent = false;
                dtTable.Rows.Add(trInternalRow);
                trInternalRow.AcceptChanges();
                Count = dtTable.Rows.Count;
                this.ItemIndex = dtTable.Rows.IndexOf(trInternalRow);
                RunEvent = true;
                OnAfterInsert(EventArgs.Empty);
                OnStateChange(EventArgs.Empty);
            }
            else
            {
                Component.WebMsgBox.ShowAJAX("Query is in ReadOnly state, can not be inserted !", this.Page);
            }
        }

        /// <summary>
        /// Post Method
        /// </summary>
        public void Post()
        {
            // Does nothing outside edit or insert. BeforeValidPost handlers can veto by setting
            // IsValidRowToPost false, and only then are BeforePost and the commit skipped.
            if (StateQuery == eStateQuery.sqEdit || StateQuery == eStateQuery.sqInsert)
            {
                IsValidRowToPost = true;
                OnBeforeValidPost(EventArgs.Empty);

                if (IsValidRowToPost == true)
                {
                    OnBeforePost(EventArgs.Empty);
                    // StateQueryPrevious must be set before AcceptChanges, because
                    // dtTable_RowChanged reads it on the Commit to decide between INSERT and
                    // UPDATE.
                    StateQueryPrevious = this.StateQuery;
                    StateQuery = eStateQuery.sqPost;
                    OnStateChange(EventArgs.Empty);
                    // This AcceptChanges fires RowChanged with Commit while RunEvent is true,
                    // which is what runs FinalRunSQLInsert or FinalRunSQLEdit.
                    trInternalRow.AcceptChanges();
                    OldValuePrimaryKey = string.Empty;
                    StateQuery = eStateQuery.sqBrowse;
                    OnAfterPost(EventArgs.Empty);
                    OnAfterScroll(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Cancel Method
        /// </summary>
        public void Cancel()
        {
            // Undoes field changes on the current row; for an insert it also removes the added row
            // without touching the database. With Count 0 it does nothing.
            if (Count > 0)
            {
                OnBeforeCancel(EventArgs.Empty);
                eStateQuery PreviousStateQuery = StateQuery;
                // sqCancel is set before the index is re-assigned below, so the ItemIndex setter
                // does not call Cancel again.
                StateQuery = eStateQuery.sqCancel;
                trInternalRow.RejectChanges();
                OldValuePrimaryKey = string.Empty;

                // The new row was never written, so it is removed in memory with RunEvent off. If
                // it was the last row the index steps back one: Count 6 with index 5 becomes Count
                // 5 and index 4. Otherwise the same index is assigned again so the row now in that
                // position becomes current.
                if (PreviousStateQuery == eStateQuery.sqInsert)
                {
                    RunEvent = false;
                    trInternalRow.Delete();
                    trInternalRow.AcceptChanges();
                    Count = dtTable.Rows.Count;
                    if (ItemIndex == Count)
                    {
                        ItemIndex -= 1;
                    }
                    else
                    {
                        int iIndex = ItemIndex;
                        this.ItemIndex = iIndex;
                    }
                    RunEvent = true;
                }
                OnStateChange(EventArgs.Empty);
                StateQuery = eStateQuery.sqBrowse;
                OnAfterCancel(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Delete Method
        /// </summary>
        public void Delete()
        {
            // RowDeleting fires inside Delete while RunEvent is still true, so the DELETE
            // statement runs first. The following AcceptChanges runs with RunEvent off and removes
            // the row from the table.
            if (InternalReadOnly == false)
            {
                if (Count != 0)
                {
                    OnBeforeDelete(EventArgs.Empty);
                    StateQuery = eStateQuery.sqDelete;
                    dtTable.Rows[ItemIndex].Delete();
                    RunEvent = false;
                    dtTable.Rows[ItemIndex].AcceptChanges();
                    Count = dtTable.Rows.Count;
                    // When the removed row was last, the index moves back one. Otherwise the same
                    // index is assigned again, and the setter picks up the row that moved into
                    // that position.
                    if (ItemIndex == dtTable.Rows.Count)
                    {
                        ItemIndex -= 1;
                    }
                    else
                    {
                        int iIndex = ItemIndex;
                        this.ItemIndex = iIndex;
                    }
                    RunEvent = true;
                    OnAfterDelete(EventArgs.Empty);
                    StateQuery = eStateQuery.sqBrowse;
                }
            }
            else
            {
                Component.WebMsgBox.ShowAJAX("Query is in ReadOnly state, can not be deleted !", this.Page);
            }
        }

        /// <summary>
        /// First Method
        /// </summary>
        public void First()
        {
            // Moves to the first row. A pending edit or insert is posted first. Without a sort the
            // first row is table position 0; with a sort it is the first row of DefaultView, which
            // GetIndexSort maps back to a table position. The ItemIndex setter raises the scroll
            // events too, so handlers may see them twice.
            if (Count > 0)
            {
                if (StateQuery == eStateQuery.sqEdit || StateQuery == eStateQuery.sqInsert)
                    Post();

                OnBeforeScroll(EventArgs.Empty);
                StateQuery = eStateQuery.sqFirst;

                if (dtTable.DefaultView.Sort == "")
                {
                    if (ItemIndex > 0)
                    {
                        ItemIndex = 0;
                    }
                }
                else
                {
                    ItemIndex =
                    GetIndexSort("F");
                }

                trInternalRow = dtTable.Rows[ItemIndex];

                StateQuery = eStateQuery.sqBrowse;
                OnAfterScroll(EventArgs.Empty);
                bEof = false;
            }
            else
            {
                // With no rows both ends are reached at once.
                bEof = true;
                bBof = true;
            }
        }

        /// <summary>
        /// Prior Method
        /// </summary>
        public void Prior()
        {
            // Moves back one row, or sets Bof when already at the first one. Under a sort it moves
            // back one row in DefaultView order.
            if (Count > 0)
            {

                if (StateQuery == eStateQuery.sqEdit || StateQuery == eStateQuery.sqInsert)
                    Post();

                OnBeforeScroll(EventArgs.Empty);
                StateQuery = eStateQuery.sqPrior;
                if (dtTable.DefaultView.Sort == "")
                {
                    if (ItemIndex > 0)
                    {
                        ItemIndex -= 1;
                    }
                    else
                        bBof = true;
                }
                else
                {
                    ItemIndex =
                    GetIndexSort("P");
                }

                trInternalRow = dtTable.Rows[ItemIndex];

                StateQuery = eStateQuery.sqBrowse;
                OnAfterScroll(EventArgs.Empty);
            }
            else
            {
                bEof = true;
                bBof = true;
            }
        }

        /// <summary>
        /// Next Method
        /// </summary>
        public void Next()
        {
            // Moves forward one row, or sets Eof at the last one. Under a sort GetIndexSort sets
            // Eof when the view's last row is reached.
            if (Count > 0)
            {

                if (StateQuery == eStateQuery.sqEdit || StateQuery == eStateQuery.sqInsert)
                    Post();

                OnBeforeScroll(EventArgs.Empty);
                StateQuery = eStateQuery.sqNext;

                if (dtTable.DefaultView.Sort == "")
                {
                    if (ItemIndex < Count - 1)
                    {
                        ItemIndex += 1;
                    }
                    else
                        bEof = true;
                }
                else
                {
                    ItemIndex =
                    GetIndexSort("N");
                }

                trInternalRow = dtTable.Rows[ItemIndex];

                StateQuery = eStateQuery.sqBrowse;
                OnAfterScroll(EventArgs.Empty);
            }
            else
            {
                bEof = true;
                bBof = true;
            }
        }

        /// <summary>
        /// Last Method
        /// </summary>
        public void Last()
        {
            // Moves to the last row in table order, or in DefaultView order when a sort is set,
            // posting any pending edit first.
            if (Count > 0)
            {
                if (StateQuery == eStateQuery.sqEdit || StateQuery == eStateQuery.sqInsert)
                    Post();

                OnBeforeScroll(EventArgs.Empty);
                StateQuery = eStateQuery.sqLast;
                if (dtTable.DefaultView.Sort == "")
                {
                    if (ItemIndex < Count - 1)
                    {
                        ItemIndex = Count - 1;
                    }
                }
                else
                {
                    ItemIndex =
                    GetIndexSort("L");
                }

                trInternalRow = dtTable.Rows[ItemIndex];

                StateQuery = eStateQuery.sqBrowse;
                OnAfterScroll(EventArgs.Empty);
                bBof = false;
            }
            else
            {
                bEof = true;
                bBof = true;
            }
        }

        /// <summary>
        /// The flags are not persisted, so they describe only moves made during the current
        /// request.
        /// </summary>
        public bool Eof()
        {
            return bEof;
        }

        public bool Bof()
        {
            return bBof;
        }

        #endregion

        #region Move Method
        /// <summary>
        /// RelItemIndex Property
        /// </summary>
        public int RelItemIndex
        {
            // Position of the current row within DefaultView, found by comparing key values as
            // text. With table keys 10, 20, 30 and a descending sort, the view is 30, 20, 10, so
            // current row 0 (key 10) gives 2. Returns -1 when the view is empty or filters the row
            // out.
            get
            {
                // Current selected item based on the actual filter and sort
                System.Data.DataView dvView = dtTable.DefaultView;

                if (dvView.Count > 0)
                {
                    System.Data.DataTable dtTempTable = dvView.ToTable(false, new string[] { PK_Name });
                    if (dtTable.Rows.Count > 0)
                    {
                        string sTempValue = dtTable.Rows[ItemIndex][PK_Name].ToString();

                        for (int i = 0; i < dtTempTable.Rows.Count; i++)
                        {
                            if (dtTempTable.Rows[i][PK_Name].ToString() == sTempValue)
                            {
                                return i;
                            }
                        }
                    }
                }

                return -1;
            }
        }

        /// <summary>
        /// GetItemIndexFromRelItemIndex(int) 
        /// Return master index of the row at the given index of the sorted view
        /// </summary>
        /// <param name="Index"></param>
        /// <returns></returns>
        public int GetItemIndexFromRelItemIndex(int Index)
        {
            // Reverse of RelItemIndex. In the view 30, 20, 10, index 0 holds key 30, which sits at
            // table position 2, so 2 is returned. Returns -1 when no table row has that key.
            System.Data.DataView dvView = dtTable.DefaultView;
            System.Data.DataTable dtTempTable = dvView.ToTable(false, new string[] { PK_Name });

            string sTempValue = dtTempTable.Rows[Index][PK_Name].ToString();

            for (int i = 0; i < dtTable.Rows.Count; i++)
            {
                if (dtTable.Rows[i][PK_Name].ToString() == sTempValue)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Moves within DefaultView order: "N" next, "P" previous, "F" first, "L" last. At an edge
        /// the position stays put and Eof or Bof is set. For example, with the view 30, 20, 10 and
        /// current key 20, "N" lands on key 10, the last row, so Eof becomes true. The target key
        /// is then located in the table by pFindByIdPK, which sets ItemIndex.
        /// </summary>
        private int GetIndexSort(string Move)
        {
            System.Data.DataView dvView = dtTable.DefaultView;
            System.Data.DataTable dtTempTable = dvView.ToTable(false, new string[] { PK_Name });

            string sTempValue = dtTable.Rows[ItemIndex][PK_Name].ToString();

            for (int i = 0; i < dtTempTable.Rows.Count; i++)
            {
                if (dtTempTable.Rows[i][PK_Name].ToString() == sTempValue)
                {
                    int iIndex = i;

                    if (Move == "N" && iIndex < dtTempTable.Rows.Count - 1)
                        iIndex++;

                    if (Move == "P" && iIndex > 0)
                        iIndex--;

                    if (Move == "F" && iIndex > 0)
                        iIndex = 0;

                    if (Move == "L" && iIndex > -1)
                        iIndex = dtTempTable.Rows.Count - 1;

                    string sPKValue = dtTempTable.Rows[iIndex][PK_Name].ToString();

                    if (Move == "N" && iIndex == dtTempTable.Rows.Count - 1)
                        bEof = true;

                    if (Move == "P" && iIndex == 0)
                        bBof = true;

                    return pFindByIdPK(sPKValue);
                }
            }

            return -1;
        }

        public void Refresh()
        {
            // Same as ReOpen: the rows are reloaded but the columns and lookup setup are kept.
            ReOpen();
        }

        public System.Data.DataRow Fields
        {
            // The current row itself. Assigning it does not change ItemIndex, so the two can point
            // at different rows until the next move.
            get { return trInternalRow; }
            set { trInternalRow = value; }
        }

        public FieldsIDKey FieldsID
        {
            get
            {
                // A fresh FieldsIDKey is built around the current row on each read.
                FieldsIDKey aFieldsIDKey = new FieldsIDKey(this, trInternalRow);
                return aFieldsIDKey;
            }
            set
            {
                FieldsIDKey aFieldsIDKey = new FieldsIDKey(this, trInternalRow);
                aFieldsIDKey = value;
            }
        }

        /// <summary>
        /// Finds the row by primary key through Rows.Find, which needs dtTable.PrimaryKey set. A
        /// linear scan then finds its table position, and the ItemIndex setter moves there. Returns
        /// the new index, or -1 for an empty value or an unknown key. AfterScroll is raised in both
        /// cases.
        /// </summary>
        private int pFindByIdPK(string value)
        {
            DataRow dFoundRow;
            DataRow dTemp;

            if (value != string.Empty)
            {
                dFoundRow = dtTable.Rows.Find(value);
                dTemp = null;

                if (dFoundRow != null)
                {
                    trInternalRow = dFoundRow;

                    for (int i = 0; i < dtTable.Rows.Count; i++)
                    {
                        dTemp = dtTable.Rows[i];
                        if (dTemp[PK_Name].Equals(trInternalRow[PK_Name]))
                        {
                            ItemIndex = i;
                            break;
                        }
                    }

                    OnAfterScroll(EventArgs.Empty);
                    return ItemIndex;
                }
            }

            OnAfterScroll(EventArgs.Empty);
            return -1;
        }

        /// <summary>
        /// pFind string
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private int pFind(string value, string sFieldName)
        {
            DataRow[] drFoundRow = null;
            DataRow dTemp;

            if (DataSource().Columns[sFieldName].DataType == typeof(string))
            {
                // The row is located by its first row with an equal field value. With duplicate
                // values that is the earliest such row.
                drFoundRow = dtTable.Select(sFieldName + " Like '" + value.Replace("'", "''") + "'");
            }
            else
            {
                drFoundRow = dtTable.Select(sFieldName + " = '" + value.Replace("'", "''") + "'");
            }

            dTemp = null;

            if (drFoundRow.Length == 0)
                return -1;

            if (drFoundRow[0] != null)
            {
                trInternalRow = drFoundRow[0];

                for (int i = 0; i < dtTable.Rows.Count; i++)
                {
                    dTemp = dtTable.Rows[i];
                    if (dTemp[sFieldName].Equals(trInternalRow[sFieldName]))
                    {
                        ItemIndex = i;
                        break;
                    }
                }

                return ItemIndex;
            }
            else
            {
                OnAfterScroll(EventArgs.Empty);
                return -1;
            }
        }

        /// <summary>
        /// pFind int
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private int pFind(int value, string sFieldName)
        {
            DataRow[] drFoundRow = dtTable.Select(sFieldName + " = " + value.ToString());
            DataRow dTemp = null;

            if (drFoundRow.Length == 0)
                return -1;

            if (drFoundRow[0] != null)
            {
                trInternalRow = drFoundRow[0];

                for (int i = 0; i < dtTable.Rows.Count; i++)
                {
                    dTemp = dtTable.Rows[i];
                    if (dTemp[sFieldName].Equals(trInternalRow[sFieldName]))
                    {
                        ItemIndex = i;
                        break;
                    }
                }

                return ItemIndex;
            }
            else
            {
                OnAfterScroll(EventArgs.Empty);
                return -1;
            }
        }

        /// <summary>
        /// pFind double
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private int pFind(double value, string sFieldName)
        {
            // Invariant culture keeps "." as the decimal separator in the filter: 1.5 is written
            // as 1.5 and never as 1,5.
            DataRow[] drFoundRow = dtTable.Select(sFieldName + " = " + value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            DataRow dTemp = null;

            if (drFoundRow.Length == 0)
                return -1;

            if (drFoundRow[0] != null)
            {
                trInternalRow = drFoundRow[0];

                for (int i = 0; i < dtTable.Rows.Count; i++)
                {
                    dTemp = dtTable.Rows[i];
                    if (dTemp[sFieldName].Equals(trInternalRow[sFieldName]))
                    {
                        ItemIndex = i;
                        break;
                    }
                }

                return ItemIndex;
            }
            else
            {
                OnAfterScroll(EventArgs.Empty);
                return -1;
            }
        }

        /// <summary>
        /// The public find methods raise BeforeScroll before searching. AfterScroll then comes from
        /// the ItemIndex setter or from pFindByIdPK.
        /// </summary>
        public Int32 FindByIdPK(Int32 value)
        {
            OnBeforeScroll(EventArgs.Empty);
            return pFindByIdPK(value.ToString());
        }

        public Int32 FindByIdPK(string value)
        {
            OnBeforeScroll(EventArgs.Empty);
            return pFindByIdPK(value);
        }

        public Int32 Find(string SearchValue, string sFieldName)
        {
            OnBeforeScroll(EventArgs.Empty);
            return pFind(SearchValue, sFieldName);
        }

        public Int32 Find(Int32 SearchValue, string sFieldName)
        {
            OnBeforeScroll(EventArgs.Empty);
            return pFind(SearchValue, sFieldName);
        }

        public Int32 Find(Double SearchValue, string sFieldName)
        {
            OnBeforeScroll(EventArgs.Empty);
            return pFind(SearchValue, sFieldName);
        }

        /// <summary>
        /// A result of -1 from the first attempt is retried once; a second -1 is returned to the
        /// caller as the new key.
        /// </summary>
        private Int32 GetNewIdPkFromSequence()
        {
            Int32 iID = GetNewIdPkFromSequencePart();
            if (iID == -1)
            {
                iID = GetNewIdPkFromSequencePart();
            }
            return iID;
        }

        /// <summary>
        /// Uses SequenceName when set. Otherwise the name is "seq_" + PK_Name, with TableName
        /// appended when the key is named "id" in any case: key "ID" on table "orders" gives
        /// "seq_IDorders", while key "order_id" gives "seq_order_id".
        /// </summary>
        private Int32 GetNewIdPkFromSequencePart()
        {
            StringBuilder sSequence = new
            System.Text.StringBuilder();

            if (!string.IsNullOrEmpty(SequenceName))
            {
                sSequence.Append(SequenceName);
            }
            else
            {
                sSequence.Append("seq_");

                // clasic posibility, where ID is PK
                if (PK_Name.ToLower() == "id")
                {
                    sSequence.Append(PK_Name);
                    sSequence.Append(TableName);
                }
                else
                {
                    sSequence.Append(PK_Name);
                }
            }

            Component.SQLCoreQuery quSelTable = new Component.SQLCoreQuery();
            quSelTable.ServerName = ServerName;
            quSelTable.ConnectString = ConnectString;

            return quSelTable.GetIdFromSequence(sSequence.ToString());
        }

        #endregion

        /// <summary>
        /// The live column collection of dtTable; ValidCodeLists and GetFieldNameFromSQLSelect
        /// check names and the ReadOnly flag against it.
        /// </summary>
        public DataColumnCollection Columns
        {
            get { return this.dtTable.Columns; }
        }

        /// <summary>
        /// Builds a new detached copy of the table on every read. Fields bound to FlyComboBox,
        /// GreatWebQuery, WebQuery, DynamicField or RadioList become String columns filled with
        /// display text; other columns copy type, string length and values. Cost grows with rows
        /// times columns, so callers should keep the result rather than read it repeatedly.
        /// </summary>
        public DataTable VirtualTable
        {
            get
            {
                DataTable dtResult = new DataTable();

                #region Add Creating Columns

                int id = 0;
                DataColumn[] dgcK = new DataColumn[this.GetCountPK(PK_Name)];

                for (int i = 0; i < dtTable.Columns.Count; i++)
                {
                    DataColumn dgcField = new DataColumn();

                    string sFieldName = dtTable.Columns[i].ColumnName;

                    if (this.IsFieldParamFlyComboBox(sFieldName) ||
                         this.IsFieldParamGreatWebQuery(sFieldName) ||
                          this.IsFieldParamWebQuery(sFieldName) ||
                           this.IsFieldParamDynamicField(sFieldName) ||
                            this.IsFieldParamRadioList(sFieldName))
                    {
                        dgcField.DataType = typeof(String);
                    }
                    else
                    {
                        dgcField.DataType = dtTable.Columns[i].DataType;
                        if (dtTable.Columns[i].DataType == typeof(string))
                            dgcField.MaxLength = dtTable.Columns[i].MaxLength;

                        // Only the column named PK_Name keeps its uniqueness and is made non-null;
                        // lookup-bound columns are never treated as the key here.
                        if (sFieldName.ToLower() == PK_Name.ToLower())
                        {
                            dgcField.Unique = dtTable.Columns[i].Unique;
                            dgcField.AllowDBNull = false;
                        }
                    }

                    dgcField.ColumnName = dtTable.Columns[i].ColumnName;

                    dtResult.Columns.Add(dgcField);

                    // Key columns are chosen from the table structure's "PK" marks, as in column
                    // creation.
                    for (int j = 0; j < aListStructTbl.Item.Count; j++)
                    {
                        if (aListStructTbl.Item[j].FieldName.ToLower() == sFieldName.ToLower() && aListStructTbl.Item[j].PrimaryKey == "PK")
                        {
                            dgcK[id] = dgcField;
                            id++;
                            dgcField.Unique = true;
                        }
                    }
                }

                dtResult.PrimaryKey = dgcK;
                #endregion

                #region Add Creating Rows
                for (int i = 0; i < dtTable.Rows.Count; i++)
                {
                    DataRow dgrField = dtResult.NewRow();

                    for (int j = 0; j < dtTable.Columns.Count; j++)
                    {
                        string sFieldName = dtTable.Columns[j].ColumnName;

                        if (this.IsFieldParamFlyComboBox(sFieldName))
                        {
                            dgrField[j] = GetValueFromParamFlyComboBoxText(
                                sFieldName, dtTable.Rows[i].ItemArray.GetValue(j).ToString());
                        }
                        else if (this.IsFieldParamGreatWebQuery(sFieldName))
                        {
                            dgrField[j] = GetValueFromParamGreatWebQueryForText(
                                sFieldName, dtTable.Rows[i].ItemArray.GetValue(j).ToString());
                        }
                        else if (this.IsFieldParamWebQuery(sFieldName))
                        {
                            dgrField[j] = GetValueFromParamWebQuery(
                                sFieldName, dtTable.Rows[i].ItemArray.GetValue(j).ToString());
                        }
                        else if (this.IsFieldParamDynamicField(sFieldName))
                        {
                            dgrField[j] = GetValueFromParamDynamicFieldForText(
                                sFieldName, dtTable.Rows[i].ItemArray.GetValue(j).ToString());
                        }
                        else if (this.IsFieldParamRadioList(sFieldName))
                        {
                            dgrField[j] = GetValueFromParamRadioList(
                                sFieldName, dtTable.Rows[i].ItemArray.GetValue(j).ToString());
                        }
                        else
                            dgrField[j] = dtTable.Rows[i].ItemArray.GetValue(j);
                    }
                    dtResult.Rows.Add(dgrField);
                }

                // The copy is returned with all rows unchanged, so edits to it can be tracked
                // separately from dtTable.
                dtResult.AcceptChanges();
                #endregion

                return dtResult;
            }
        }

        /// <summary>
        /// Returns, as text, the FieldNameOut value of the first row whose FieldNameIn matches.
        /// String columns use Like, so wildcards in ValueIn apply. The empty string is returned
        /// when no row matches.
        /// </summary>
        public string GetValueFromKey(string FieldNameIn, string ValueIn, string FieldNameOut)
        {
            DataRow[] rows = null;

            if (DataSource().Columns[FieldNameIn].DataType == typeof(string))
                rows = DataSource().Select(FieldNameIn + " like '" + ValueIn.Replace("'", "''") + "'");
            else
                rows = DataSource().Select(FieldNameIn + " = '" + ValueIn.Replace("'", "''") + "'");

            if (rows.Length > 0)
            {
                int ipos = DataSource().Columns[FieldNameOut].Ordinal;
                return rows[0].ItemArray.GetValue(ipos).ToString();
            }
            else
                return string.Empty;
        }

        public string GetValueFromKey(string FieldNameIn, int ValueIn, string FieldNameOut)
        {
            DataRow[] rows = null;

            // Numeric overload: the number is placed unquoted in the filter.
            rows = DataSource().Select(FieldNameIn + " = " + ValueIn.ToString());
            if (rows.Length > 0)
            {
                int ipos = DataSource().Columns[FieldNameOut].Ordinal;
                return rows[0].ItemArray.GetValue(ipos).ToString();
            }
            else
                return string.Empty;
        }

        public string GetValueFromKey(string FieldNameIn, double ValueIn, string FieldNameOut)
        {
            DataRow[] rows = null;

            rows = DataSource().Select(FieldNameIn + " = " + ValueIn.ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (rows.Length > 0)
            {
                int ipos = DataSource().Columns[FieldNameOut].Ordinal;
                return rows[0].ItemArray.GetValue(ipos).ToString();
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Sends the lookup to the ParamKey or ParamWebQuery entry registered for FieldName, in
        /// that order of checks. FlyComboBox fields and unregistered fields give the empty string.
        /// </summary>
        public string GetValueFromStructKey(string FieldName, string FieldNameIn, string ValueIn, string FieldNameOut)
        {
            if (this.IsFieldParamKey(FieldName))
            {
                if (aListParamKey != null)
                {
                    for (int i = 0; i < aListParamKey.Item.Count; i++)
                    {
                        if (aListParamKey.Item[i].FieldName.ToLower() == FieldName.ToLower())
                        {
                            return aListParamKey.Item[i].GetValueFromKey(FieldNameIn, ValueIn, FieldNameOut);
                        }
                    }
                }
                return string.Empty;
            }
            else if (this.IsFieldParamWebQuery(FieldName))
            {
                if (aListParamWebQuery != null)
                {
                    for (int i = 0; i < aListParamWebQuery.Item.Count; i++)
                    {
                        if (aListParamWebQuery.Item[i].FieldName.ToLower() == FieldName.ToLower())
                        {
                            return aListParamWebQuery.Item[i].GetValueFromKey(FieldNameIn, ValueIn, FieldNameOut, this);
                        }
                    }
                    return string.Empty;
                }
                else
                    return string.Empty;
            }
            else if (this.IsFieldParamFlyComboBox(FieldName))
            {
                return string.Empty;
            }

            return string.Empty;
        }

        /// <summary>
        /// Runs the UPDATE for a committed edit. Without SQLEdit the statement is generated from
        /// GetFieldNameFromSQLSelect. For one server type with fields NAME and PRICE and key ID it
        /// reads "update orders set  NAME=:NAME, PRICE=:PRICE where ID=:IDwhkey". Each field is
        /// bound by map name to its current row value, and the whkey parameter carries
        /// OldValuePrimaryKey. Returns the affected row count.
        /// </summary>
        private int FinalRunSQLEdit(
            System.Data.DataRowChangeEventArgs e)
        {
            System.Text.StringBuilder aBuilder = new System.Text.StringBuilder();
            string sTempValue = SQLEdit;
            System.Collections.ArrayList ArFields;

            if (SQLEdit == null)
            {
                aBuilder.Append("update ");
                aBuilder.Append(TableName);
                aBuilder.Append(" set ");

                ArFields = GetFieldNameFromSQLSelect(string.Empty);

                for (Int32 i = 0; i < ArFields.Count; i++)
                {
                    // The last field is written without a trailing comma, so the list joins
                    // cleanly with " where ".
                    if (i + 1 == ArFields.Count)
                    {
                        aBuilder.Append(" ");
                        aBuilder.Append(ArFields[i]);
                        // The parameter marker depends on the server: ":" for Oracle, "@" for SQL
                        // Server, MySQL and Azure, and "?" for ODBC. Each marker is followed by
                        // the field name.
                        if (this._IdServerName == (Int32)Component.SQLCoreQuery.eServerNameFull.Oracle)
                            aBuilder.Append("=:");
                        if (this._IdServerName == (Int32)Component.SQLCoreQuery.eServerNameFull.MsSqlServer)
                            aBuilder.Append("=@");
                        if (this._IdServerName == (Int32)Component.SQLCoreQuery.eServerNameFull.ODBC)
                            aBuilder.Append("=?");
                        if (this._IdServerName == (Int32)Component.SQLCoreQuery.eServerNameFull.MySQLServer)
                            aBuilder.Append("=@");
                        if (this._IdServerName == (Int32)Component.SQLCoreQuery.eServerNameFull.AzureServerDatabase)
                            aBuilder.Append("=@");
                        
                        aBuilder.Append(ArFields[i]);
                    }
                    else
                    {
                        aBuilder.Append(" ");
                        aBuilder.Append(ArFields[i]);
                        if (this._IdServerName == (Int32)Component.SQLCoreQuery.eServerNameFull.Oracle)
                            aBuilder.Append("=:");
                        if (this._IdServerName == (Int32)Component.SQLCoreQuery.eServerNameFull.MsSqlServer)
                            aBuilder.Append("=@");
                        if (this._IdServerName == (Int32)Component.SQLCoreQuery.eServerNameFull.ODBC)
                            aBuilder.Append("=?");
                        if (this._IdServerName == (Int32)Component.SQLCoreQuery.eServerNameFull.MySQLServer)
                            aBuilder.Append("=@");
                        if (this._IdServerName == (Int32)Component.SQLCoreQuery.eServerNameFull.AzureServerDatabase)
                            aBuilder.Append("=@");
                        
                        aBuilder.Append(ArFields[i]);
                        aBuilder.Append(",");
                    }
                }

                aBuilder.Append(" where ");

                aBuilder.Append(PK_Name.ToString());
                if (this._IdServerName == (Int32)Component.SQLCoreQuery.eServerNameFull.Oracle)
                    aBuilder.Append("=:");
                if (this._IdServerName == (Int32)Component.SQLCoreQuery.eServerNameFull.MsSqlServer)
                    aBuilder.Append("=@");
                if (this._IdServerName == (Int32)Component.SQLCoreQuery.eServerNameFull.ODBC)
                    aBuilder.Append("=?");
                if (this._IdServerName == (Int32)Component.SQLCoreQuery.eServerNameFull.MySQLServer)
                    aBuilder.Append("=@");
                if (this._IdServerName == (Int32)Component.SQLCoreQuery.eServerNameFull.AzureServerDatabase)
                    aBuilder.Append("=@");
                
                // The key parameter is named PK_Name + "whkey" so it cannot collide with the
                // parameter that writes a new value into the key column itself.
                if (this._IdServerName == (int)Component.SQLCoreQuery.eServerNameFull.Oracle ||
                    this._IdServerName == (int)Component.SQLCoreQuery.eServerNameFull.MsSqlServer ||
                    this._IdServerName == (int)Component.SQLCoreQuery.eServerNameFull.ODBC ||
                    this._IdServerName == (int)Component.SQLCoreQuery.eServerNameFull.AzureServerDatabase ||
                    this._IdServerName == (int)Component.SQLCoreQuery.eServerNameFull.MySQLServer)
                    aBuilder.Append(PK_Name.ToString() + "whkey");

                sTempValue = aBuilder.ToString();
            }
            else
            {
                // With a custom SQLEdit only the parameter names come from it; its text is used
                // unchanged.
                ArFields = GetFieldNameFromSQLEdit();
            }

            // Command Text
            Component.SQLCoreQuery
            quSelTable = new Component.SQLCoreQuery();
            quSelTable.ServerName = ServerName;
            Int32 iFieldLenght = 0;
            quSelTable.ConnectString = ConnectString;
            quSelTable.SQLText = sTempValue;

            // Parameters
            string sMapName;
            string sFieldType;
            string sFieldSubType;

            for (Int32 i = 0; i < ArFields.Count; i++)
            {
                // Statement names are turned into map names, and the map names drive the parameter
                // name, type, size and value lookup.
                sMapName = ArFields[i].ToString();
                sMapName = GetMapFieldNameEx(sMapName);

                sFieldType = GetFieldTypeFromFieldName(sMapName);
                iFieldLenght = GetLengthFromFieldNameEx(sMapName);
                sFieldSubType = string.Empty;
                if (sFieldType.ToLower() == "blob")
                    sFieldSubType = GetFieldSubType(sMapName);

                quSelTable.AddParameter(sMapName, sFieldType, iFieldLenght,
                    sMapName, GetValueFromFieldName(sMapName, e), sFieldSubType);
            }

            // adding whkey parameter from primary key
            sMapName = string.Empty;
            sMapName = PK_Name;
            sMapName = GetMapFieldNameEx(sMapName);
            sFieldType = GetFieldTypeFromFieldName(sMapName);
            iFieldLenght = GetLengthFromFieldNameEx(sMapName);
            // The whkey parameter is bound only for the five listed server types, to match the
            // generated WHERE clause.
            if (this._IdServerName == (int)Component.SQLCoreQuery.eServerNameFull.Oracle ||
                this._IdServerName == (int)Component.SQLCoreQuery.eServerNameFull.MsSqlServer ||
                this._IdServerName == (int)Component.SQLCoreQuery.eServerNameFull.ODBC ||
                this._IdServerName == (int)Component.SQLCoreQuery.eServerNameFull.AzureServerDatabase ||
                this._IdServerName == (int)Component.SQLCoreQuery.eServerNameFull.MySQLServer)
            {
                sMapName = PK_Name + "whkey";
                quSelTable.AddParameter(sMapName, sFieldType, iFieldLenght,
                    sMapName, OldValuePrimaryKey, string.Empty);
            }

            return quSelTable.ExecuteNonQuery();
        }

        /// <summary>
        /// Runs the INSERT for a committed new row. Without SQLInsert it is generated as "insert
        /// into T (a, b)  values(:a, :b) "; for Oracle "returning id into :id" is appended with the
        /// key name lower-cased. Every field is bound to its current row value, and Oracle also
        /// binds the key parameter. Returns the affected row count.
        /// </summary>
        private int FinalRunSQLInsert(
            System.Data.DataRowChangeEventArgs e)
        {
            System.Text.StringBuilder aBuilder = new System.Text.StringBuilder();
            System.Text.StringBuilder aBuilderValues = new System.Text.StringBuilder();
            string sTempValue = SQLInsert;
            System.Collections.ArrayList ArFields;

            if (SQLInsert == null)
            {

                aBuilder.Append("insert into ");
                aBuilder.Append(TableName);
                aBuilder.Append(" (");
                aBuilderValues.Append(" values(");

                ArFields = GetFieldNameFromSQLSelect(string.Empty);

                for (Int32 i = 0; i < ArFields.Count; i++)
                {
                    // The last field gets no separator in either the column list or the values
                    // list.
                    if (i + 1 == ArFields.Count)
                    {
                        aBuilder.Append(ArFields[i]);
                        if (this._IdServerName == (Int32)Component.SQLCoreQuery.eServerNameFull.Oracle)
                            aBuilderValues.Append(":");
                        if (this._IdServerName == (Int32)Component.SQLCoreQuery.eServerNameFull.MsSqlServer)
                            aBuilderValues.Append("@");
                        if (this._IdServerName == (Int32)Component.SQLCoreQuery.eServerNameFull.ODBC)
                            aBuilderValues.Append("?");
                        if (this._IdServerName == (Int32)Component.SQLCoreQuery.eServerNameFull.MySQLServer)
                            aBuilderValues.Append("@");
                        if (this._IdServerName == (Int32)Component.SQLCoreQuery.eServerNameFull.AzureServerDatabase)
                            aBuilderValues.Append("@");
                        aBuilderValues.Append(ArFields[i]);
                    }
                    else
                    {
                        aBuilder.Append(ArFields[i]);
                        aBuilder.Append(", ");
                        if (this._IdServerName == (Int32)Component.SQLCoreQuery.eServerNameFull.Oracle)
                            aBuilderValues.Append(":");
                        if (this._IdServerName == (Int32)Component.SQLCoreQuery.eServerNameFull.MsSqlServer)
                            aBuilderValues.Append("@");
                        if (this._IdServerName == (Int32)Component.SQLCoreQuery.eServerNameFull.ODBC)
                            aBuilderValues.Append("?");
                        if (this._IdServerName == (Int32)Component.SQLCoreQuery.eServerNameFull.MySQLServer)
                            aBuilderValues.Append("@");
                        if (this._IdServerName == (Int32)Component.SQLCoreQuery.eServerNameFull.AzureServerDatabase)
                            aBuilderValues.Append("@");
                        aBuilderValues.Append(ArFields[i]);
                        aBuilderValues.Append(", ");
                    }
                }
                aBuilder.Append(") ");
                aBuilderValues.Append(") ");
                aBuilder.Append(aBuilderValues.ToString());

                if (this._IdServerName == (Int32)Component.SQLCoreQuery.eServerNameFull.Oracle)
                {
                    aBuilder.Append("returning ");
                    aBuilder.Append(PK_Name.ToLower());
                    aBuilder.Append(" into :");
                    aBuilder.Append(PK_Name.ToLower());
                }

                sTempValue = aBuilder.ToString();
            }
            else
            {
                ArFields = GetFieldNameFromSQLInsert();
            }

            Component.SQLCoreQuery
            quSelTable = new Component.SQLCoreQuery();
            quSelTable.ServerName = ServerName;

            Int32 iFieldLenght = 0;
            quSelTable.ConnectString = ConnectString;
            quSelTable.SQLText = sTempValue;

            string sMapName;
            string sFieldType;
            string sFieldSubType;

            for (Int32 i = 0; i < ArFields.Count; i++)
            {
                sMapName = ArFields[i].ToString();
                sMapName = GetMapFieldNameEx(sMapName);

                sFieldType = GetFieldTypeFromFieldName(sMapName);
                iFieldLenght = GetLengthFromFieldNameEx(sMapName);
                sFieldSubType = string.Empty;
                if (sFieldType.ToLower() == "blob")
                    sFieldSubType = GetFieldSubType(sMapName);

                quSelTable.AddParameter(sMapName, sFieldType, iFieldLenght,
                    sMapName, GetValueFromFieldName(sMapName, e), sFieldSubType);
            }

            // Only the Oracle statement contains the RETURNING clause, so only there is the key
            // bound as an extra parameter taken from the row's key value.
            if (this._IdServerName == (Int32)Component.SQLCoreQuery.eServerNameFull.Oracle)
            {
                sMapName = PK_Name;
                sMapName = GetMapFieldNameEx(sMapName);
                sFieldType = GetFieldTypeFromFieldName(sMapName);
                iFieldLenght = GetLengthFromFieldNameEx(sMapName);
                quSelTable.AddParameter(sMapName, sFieldType, iFieldLenght,
                    sMapName, GetValueFromFieldName(sMapName, e), string.Empty);
            }

            return quSelTable.ExecuteNonQuery();
        }

        /// <summary>
        /// Runs the DELETE for a row being removed. The generated form is "delete from T where
        /// ID=:ID", with the server's marker, and the one parameter carries OldValuePrimaryKey,
        /// which dtTable_RowDeleting set just before. Returns the affected row count.
        /// </summary>
        private int FinalRunSQLDelete(
            System.Data.DataRowChangeEventArgs e)
        {
            System.Text.StringBuilder aBuilder = new System.Text.StringBuilder();
            string sTempValue = SQLDelete;

            if (sTempValue == null)
            {
                aBuilder.Append("delete from ");
                aBuilder.Append(TableName);
                aBuilder.Append(" where ");

                aBuilder.Append(PK_Name);
                if (this._IdServerName == (Int32)Component.SQLCoreQuery.eServerNameFull.Oracle)
                    aBuilder.Append("=:");
                if (this._IdServerName == (Int32)Component.SQLCoreQuery.eServerNameFull.MsSqlServer)
                    aBuilder.Append("=@");
                if (this._IdServerName == (Int32)Component.SQLCoreQuery.eServerNameFull.ODBC)
                    aBuilder.Append("=?");
                if (this._IdServerName == (Int32)Component.SQLCoreQuery.eServerNameFull.MySQLServer)
                    aBuilder.Append("=@");
                if (this._IdServerName == (Int32)Component.SQLCoreQuery.eServerNameFull.AzureServerDatabase)
                    aBuilder.Append("=@");
                
                aBuilder.Append(PK_Name);

                sTempValue = aBuilder.ToString();
            }

            Component.SQLCoreQuery
            quSelTable = new Component.SQLCoreQuery();
            quSelTable.ServerName = ServerName;
            Int32 iFieldLenght = 0;

            quSelTable.ConnectString = ConnectString;
            quSelTable.SQLText = sTempValue;

            string sMapName;
            string sFieldType;

            // PK field
            sMapName = PK_Name;
            // Type and length come from the table and reader structures through the key's map
            // name, as in the other statements.
            sMapName = GetMapFieldNameEx(sMapName);

            sFieldType = GetFieldTypeFromFieldName(sMapName);
            iFieldLenght = GetLengthFromFieldNameEx(sMapName);
            quSelTable.AddParameter(sMapName, sFieldType, iFieldLenght,
                sMapName, OldValuePrimaryKey, string.Empty);

            return quSelTable.ExecuteNonQuery();
        }

        private int FinalRunSQLRefresh(
            System.Data.DataRowChangeEventArgs e)
        {
            return -1;
        }

        #endregion

        #region Event section
        #region OnBeforeInsert Event
        /// <summary>
        /// Triggered when the row is in StateQuery Insert and
        /// before add new data from fields to data control
        /// </summary>
        public event BeforeInsertEventHandler BeforeInsert;

        /// <summary>
        /// Triggered after the row goes in StateQuery Insert and
        /// before add new data from fields to data control
        /// </summary>
        protected virtual void OnBeforeInsert(EventArgs e)
        {
            // Raised by Insert after the state becomes sqInsert and before the blank row is
            // created.
            if (BeforeInsert != null)
                BeforeInsert(this, e);
        }
        #endregion

        #region OnAfterInsert Event
        /// <summary>
        /// Triggered when the row is in StateQuery Insert and
        /// after add new data from fields to data control
        /// </summary>
        public event AfterInsertEventHandler AfterInsert;

        /// <summary>
        /// Triggered when the row is in StateQuery Insert and
        /// after add new data from fields to data control
        /// </summary>
        protected virtual void OnAfterInsert(EventArgs e)
        {
            if (AfterInsert != null)
                AfterInsert(this, e);
        }
        #endregion

        #region OnBeforePost Event
        /// <summary>
        /// Triggered before edited or new data from data control
        /// are saved to actual row
        /// </summary>
        public event BeforePostEventHandler BeforePost;

        /// <summary>
        /// Triggered before edited or new data from data control
        /// are saved to actual row
        /// </summary>
        protected virtual void OnBeforePost(EventArgs e)
        {
            // Raised by Post only after BeforeValidPost left IsValidRowToPost true, and before the
            // row is committed.
            if (BeforePost != null)
                BeforePost(this, e);
        }
        #endregion

        #region OnBeforeValidPost Event
        /// <summary>
        /// Triggered before edited or new data from data control
        /// are saved to actual row
        /// </summary>
        public event BeforeValidPostEventHandler BeforeValidPost;

        /// <summary>
        /// Triggered before edited or new data from data control
        /// are saved to actual row
        /// </summary>
        protected virtual void OnBeforeValidPost(EventArgs e)
        {
            // Raised first in Post, with IsValidRowToPost just reset to true; a handler that sets
            // it to false cancels the post.
            if (BeforeValidPost != null)
                BeforeValidPost(this, e);
        }
        #endregion

        #region OnAfterPost Event
        /// <summary>
        /// Triggered when the edited or new data from data control
        /// are saved to actual row
        /// </summary>
        public event AfterPostEventHandler AfterPost;

        /// <summary>
        /// Triggered when the edited or new data from data control
        /// are saved to actual row
        /// </summary>
        protected virtual void OnAfterPost(EventArgs e)
        {
            // Raised after the commit has run its INSERT or UPDATE and the state is back to
            // sqBrowse, followed by AfterScroll.
            if (AfterPost != null)
                AfterPost(this, e);
        }
        #endregion

        #region OnBeforeEdit Event
        /// <summary>
        /// Triggered when row change to StateQuery Edit
        /// </summary>
        public event BeforeEditEventHandler BeforeEdit;

        /// <summary>
        /// Triggered when row change to StateQuery Edit
        /// </summary>
        protected virtual void OnBeforeEdit(EventArgs e)
        {
            // Raised by Edit before the state changes, while StateQuery still holds the previous
            // state.
            if (BeforeEdit != null)
                BeforeEdit(this, e);
        }
        #endregion

        #region OnAfterEdit Event
        /// <summary>
        /// Triggered when row is in StateQuery Edit
        /// </summary>
        public event AfterEditEventHandler AfterEdit;

        /// <summary>
        /// Triggered when row is in StateQuery Edit
        /// </summary>
        protected virtual void OnAfterEdit(EventArgs e)
        {
            // Raised after the state becomes sqEdit and OldValuePrimaryKey holds the row's
            // original key.
            if (AfterEdit != null)
                AfterEdit(this, e);
        }
        #endregion

        #region OnBeforeOpen Event
        /// <summary>
        /// Triggered when row is close and before is open
        /// </summary>
        public event BeforeOpenEventHandler BeforeOpen;

        /// <summary>
        /// Triggered when row is close and before is open
        /// </summary>
        protected virtual void OnBeforeOpen(EventArgs e)
        {
            // Raised by Open before the ParamKey lookups are filled and the select is run; it also
            // runs on every ReOpen.
            if (BeforeOpen != null)
                BeforeOpen(this, e);
        }
        #endregion

        #region OnAfterOpen Event
        /// <summary>
        /// Triggered when row is open and query is open
        /// </summary>
        public event AfterOpenEventHandler AfterOpen;

        /// <summary>
        /// Triggered when row is open and query is open
        /// </summary>
        protected virtual void OnAfterOpen(EventArgs e)
        {
            // Raised at the end of Open, after rows, Count and the current row are set and the
            // state is sqBrowse.
            if (AfterOpen != null)
                AfterOpen(this, e);
        }
        #endregion

        #region OnBeforeClose Event
        /// <summary>
        /// Triggered when before is query close
        /// </summary>
        public event BeforeCloseEventHandler BeforeClose;

        /// <summary>
        /// Triggered when before is query close
        /// </summary>
        protected virtual void OnBeforeClose(EventArgs e)
        {
            // Raised by Close(true) after RunEvent is turned off and before anything is cleared.
            if (BeforeClose != null)
                BeforeClose(this, e);
        }
        #endregion

        #region OnAfterClose Event
        /// <summary>
        /// Triggered after is query close
        /// </summary>
        public event AfterCloseEventHandler AfterClose;

        /// <summary>
        /// Triggered after is query close
        /// </summary>
        protected virtual void OnAfterClose(EventArgs e)
        {
            // Raised by Close(true) after the table, lists and Session entries are cleared and the
            // control is disposed.
            if (AfterClose != null)
                AfterClose(this, e);
        }
        #endregion

        #region OnBeforeScroll Event
        /// <summary>
        /// Triggered when any move method is called
        /// </summary>
        public event BeforeScrollEventHandler BeforeScroll;

        /// <summary>
        /// Triggered when any move method is called
        /// </summary>
        protected virtual void OnBeforeScroll(EventArgs e)
        {
            // Raised by the ItemIndex setter, by every navigation method and by the public find
            // methods; a single move can raise it more than once.
            if (BeforeScroll != null)
                BeforeScroll(this, e);
        }
        #endregion

        #region OnAfterScroll Event
        /// <summary>
        /// Triggered after actual move row method is called
        /// </summary>
        public event AfterScrollEventHandler AfterScroll;

        /// <summary>
        /// Triggered after actual move row method is called
        /// </summary>
        protected virtual void OnAfterScroll(EventArgs e)
        {
            // Also raised on the first GET by OnLoad and after Open and Post, so handlers can
            // refill bound controls from Fields.
            if (AfterScroll != null)
                AfterScroll(this, e);
        }
        #endregion

        #region OnBeforeDelete Event
        /// <summary>
        /// Triggered when row is in state StateQuery Delete
        /// </summary>
        public event BeforeDeleteEventHandler BeforeDelete;

        /// <summary>
        /// Triggered when row is in state StateQuery Delete
        /// </summary>
        protected virtual void OnBeforeDelete(EventArgs e)
        {
            // Raised by Delete before the row is deleted and its DELETE statement runs.
            if (BeforeDelete != null)
                BeforeDelete(this, e);
        }
        #endregion

        #region OnAfterDelete Event
        /// <summary>
        /// Triggered when row is deleted in memory table
        /// </summary>
        public event AfterDeleteEventHandler AfterDelete;

        /// <summary>
        /// Triggered when row is deleted in memory table
        /// </summary>
        protected virtual void OnAfterDelete(EventArgs e)
        {
            // Raised after the row is gone from the table, Count is updated and the index
            // adjusted, while StateQuery is still sqDelete.
            if (AfterDelete != null)
                AfterDelete(this, e);
        }
        #endregion

        #region OnBeforeCancel Event
        /// <summary>
        /// Triggered when row is clear state StateQuery New, Modify or Delete
        /// </summary>
        public event BeforeCancelEventHandler BeforeCancel;

        /// <summary>
        /// Triggered when row is clear state StateQuery New, Modify or Delete
        /// </summary>
        protected virtual void OnBeforeCancel(EventArgs e)
        {
            // Raised by Cancel only when the table has rows, before the current row's changes are
            // rejected.
            if (BeforeCancel != null)
                BeforeCancel(this, e);
        }
        #endregion

        #region OnAfterCancel Event
        /// <summary>
        /// Triggered when row is cleard state StateQuery New, Modify or Delete
        /// </summary>
        public event AfterCancelEventHandler AfterCancel;

        /// <summary>
        /// Triggered when row is cleard state StateQuery New, Modify or Delete
        /// </summary>
        protected virtual void OnAfterCancel(EventArgs e)
        {
            // Raised after the state has returned to sqBrowse, and for a cancelled insert after
            // the blank row was removed.
            if (AfterCancel != null)
                AfterCancel(this, e);
        }
        #endregion

        #region OnAfterCreateField
        /// <summary>
        /// Triggered after Table fields are created
        /// </summary>
        public event AfterCreateFieldEventHandler AfterCreateField;

        /// <summary>
        /// Triggered when Table fields are created
        /// </summary>
        protected virtual void OnAfterCreateField(EventArgs e)
        {
            // Raised once the columns and the lookup parameters are set up, on the first Open or
            // when columns are built from the reader.
            if (AfterCreateField != null)
                AfterCreateField(this, e);
        }

        #endregion

        #region OnStateChange
        /// <summary>
        /// Triggered when state of the query changes
        /// </summary>
        public event StateChangeEventHandler StateChange;

        /// <summary>
        /// Triggered when state of the query changes
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnStateChange(EventArgs e)
        {
            // Raised by Edit, Insert, Post, Cancel and ReOpen; Delete and the navigation methods
            // do not raise it.
            if (StateChange != null)
                StateChange(this, e);
        }
        #endregion

        #endregion

        #region Method for navigate back

        /// <summary>
        /// Redirects to the page recorded in CurrentPageName, a bare file name resolved relative to
        /// the current URL, but only when the last post was not vetoed.
        /// </summary>
        public void GoBackPreviousPage()
        {
            if (IsValidRowToPost)
                Page.Response.Redirect(CurrentPageName);
        }

        #endregion

        /// <summary>
        /// Returns true when the field holds binary large object data
        /// </summary>
        /// <param name="aFieldName"></param>
        /// <returns></returns>
        public bool IsFieldBlob(string aFieldName)
        {
            string ftFieldType = string.Empty;
            string ftFieldSubType = string.Empty;

            for (int i = 0; i < aListStructTbl.Item.Count; i++)
            {
                if (aListStructTbl.Item[i].FieldName.ToLower() == aFieldName.ToLower())
                {
                    ftFieldType = aListStructTbl.Item[i].FieldType.ToLower();
                    ftFieldSubType = aListStructTbl.Item[i].FieldSubType.ToLower();

                    if (ftFieldType == "blob" && ftFieldSubType == string.Empty)
                        return true;

                    if (ftFieldType == "image")
                        return true;

                    if (ftFieldType == "tinyblob" || ftFieldType == "mediumblob" || ftFieldType == "longblob")
                        return true;

                    if (ftFieldType == "blob" && ftFieldSubType == "0")
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the first matching structure type, lower-cased, or the empty string; Open
        /// compares it with "decimal" when translating ParamKey fields.
        /// </summary>
        public string GetFieldType(string aFieldName)
        {
            string ftFieldType = string.Empty;

            for (int i = 0; i < aListStructTbl.Item.Count; i++)
            {
                if (aListStructTbl.Item[i].FieldName.ToLower() == aFieldName.ToLower())
                {
                    ftFieldType = aListStructTbl.Item[i].FieldType.ToLower();
                    return ftFieldType;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Registers a FlyComboBox lookup for a field. Lists restored in OnInit replace those made
        /// by the constructor, so on a postback such registrations must come after OnInit to take
        /// part.
        /// </summary>
        public void AddParamFlyComboBox(string aFieldName, string aKeyFields, string aValueFields,
            string aFieldToView, string aPxWebQueryName, string aModeToView)
        {
            ParamFlyComboBox aParamFlyComboBox = new
            ParamFlyComboBox();
            aParamFlyComboBox.AddParamFlyComboBox(aFieldName, aKeyFields, aValueFields,
                aFieldToView, aPxWebQueryName, aModeToView);
            aListParamFlyComboBox.Add(aParamFlyComboBox);
        }

        public void AddParamFlyComboBox(string aFieldName, string aKeyFields, string aKeyDetailFields, string aValueFields,
            string aFieldToView, string aPxWebQueryName, string aModeToView)
        {
            ParamFlyComboBox aParamFlyComboBox = new
            ParamFlyComboBox();
            aParamFlyComboBox.AddParamFlyComboBox(aFieldName, aKeyFields, aKeyDetailFields, aValueFields,
                aFieldToView, aPxWebQueryName, aModeToView);
            aListParamFlyComboBox.Add(aParamFlyComboBox);
        }

        /// <summary>
        /// Matching by field name is case-insensitive here and in every other IsFieldParam check.
        /// </summary>
        public bool IsFieldParamFlyComboBox(string FieldName)
        {
            bool bFlag = false;

            if (aListParamFlyComboBox != null)
            {
                for (int i = 0; i < aListParamFlyComboBox.Item.Count; i++)
                {
                    if (aListParamFlyComboBox.Item[i].FieldName.ToLower() == FieldName.ToLower())
                    {
                        bFlag = true;
                        break;
                    }
                }
            }

            return bFlag;
        }

        /// <summary>
        /// All out values start empty, so an unregistered field yields four empty strings; the
        /// first matching entry supplies them.
        /// </summary>
        public void GetParamFlyComboBox(string FieldName, out string aKeyFields, out string aKeyDetailFields,
            out string aValueFields, out string aWebQueryName_Detail)
        {
            aKeyFields = string.Empty;
            aKeyDetailFields = string.Empty;
            aValueFields = string.Empty;
            aWebQueryName_Detail = string.Empty;

            if (aListParamFlyComboBox != null)
            {
                for (int i = 0; i < aListParamFlyComboBox.Item.Count; i++)
                {
                    if (aListParamFlyComboBox.Item[i].FieldName.ToLower() == FieldName.ToLower())
                    {
                        aKeyFields = aListParamFlyComboBox.Item[i].KeyFields;
                        aKeyDetailFields = aListParamFlyComboBox.Item[i].KeyDetailFields;
                        aValueFields = aListParamFlyComboBox.Item[i].ValueFields;
                        aWebQueryName_Detail = aListParamFlyComboBox.Item[i].PxWebQueryName;

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Delegates to the first matching entry, passing this control so the entry can reach the
        /// related query; the empty string is returned when no entry matches.
        /// </summary>
        public string GetValueFromParamFlyComboBox(string FieldName, string ValueKey)
        {
            string sValueField = string.Empty;

            if (aListParamFlyComboBox != null)
            {
                ParamFlyComboBox aParamFlyComboBox = new ParamFlyComboBox();

                for (int i = 0; i < aListParamFlyComboBox.Item.Count; i++)
                {
                    if (aListParamFlyComboBox.Item[i].FieldName.ToLower() == FieldName.ToLower())
                    {
                        return aListParamFlyComboBox.Item[i].GetValueFromKeyValue(ValueKey, this);
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Text variant used by VirtualTable to fill display columns.
        /// </summary>
        private string GetValueFromParamFlyComboBoxText(string FieldName, string ValueKey)
        {
            string sValueField = string.Empty;

            if (aListParamFlyComboBox != null)
            {
                ParamFlyComboBox aParamFlyComboBox = new ParamFlyComboBox();

                for (int i = 0; i < aListParamFlyComboBox.Item.Count; i++)
                {
                    if (aListParamFlyComboBox.Item[i].FieldName.ToLower() == FieldName.ToLower())
                    {
                        return aListParamFlyComboBox.Item[i].GetValueFromKeyValueText(ValueKey, this);
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Hands this control to every FlyComboBox entry, in registration order, once columns
        /// exist.
        /// </summary>
        private void LoadParamFlyComboBox(PxWebQuery oSender)
        {
            for (int i = 0; i < aListParamFlyComboBox.Item.Count; i++)
            {
                aListParamFlyComboBox.Item[i].LoadParamFlyComboBox(oSender);
            }
        }

        public System.Collections.ArrayList
        GetListFromParamFlyComboBox(string FieldName, string ViewFieldName, string Filter)
        {
            for (int i = 0; i < aListParamFlyComboBox.Item.Count; i++)
            {
                if (aListParamFlyComboBox.Item[i].FieldName.ToLower() == FieldName.ToLower())
                {
                    return aListParamFlyComboBox.Item[i].GetListFromFieldToView(this, ViewFieldName, Filter);
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the key fields of the last matching entry, lower-cased and split on ";":
        /// "ID;Code" gives ["id", "code"]. A trailing ";" is added when missing so the loop also
        /// picks up the last name. Returns null when no entry matches or the entry has no key
        /// fields.
        /// </summary>
        public System.Collections.ArrayList
        GetKeyFieldsParamFlyComboBox(string FieldName)
        {
            string sKeyFields = string.Empty;
            System.Collections.ArrayList ar_sKeyFields = null;

            for (int i = 0; i < aListParamFlyComboBox.Item.Count; i++)
            {
                if (aListParamFlyComboBox.Item[i].FieldName.ToLower() == FieldName.ToLower())
                {
                    sKeyFields = aListParamFlyComboBox.Item[i].KeyFields;
                }
            }

            if (sKeyFields != string.Empty)
            {
                ar_sKeyFields = new System.Collections.ArrayList();
                string sTemp = sKeyFields.ToLower();

                if (sTemp[sTemp.Length - 1].ToString() != ";")
                    sTemp += ";";

                while (sTemp.IndexOf(";") != -1)
                {
                    int iFind = sTemp.IndexOf(";");
                    ar_sKeyFields.Add(sTemp.Substring(0, iFind));
                    sTemp = sTemp.Substring(iFind + 1, sTemp.Length - iFind - 1);

                }

                return ar_sKeyFields;
            }

            return null;
        }

        #region ParamLink Functions

        /// <summary>
        /// Registers a ParamLink for a field, with its text field, file field, path and extension;
        /// LoadParamLink later hands this control to each entry.
        /// </summary>
        public void AddParamLink(string aFieldName, string aFieldNameText, string aFieldNameFile,
            string aPathFile, string aExtensionFile)
        {
            ParamLink aParamLink = new
            ParamLink();
            aParamLink.AddParamLink(aFieldName, aFieldNameText, aFieldNameFile,
                aPathFile, aExtensionFile);
            aListParamLink.Add(aParamLink);
        }

        public bool IsFieldParamLink(string FieldName)
        {
            bool bFlag = false;

            if (aListParamLink != null)
            {
                for (int i = 0; i < aListParamLink.Item.Count; i++)
                {
                    if (aListParamLink.Item[i].aFieldName.ToLower() == FieldName.ToLower())
                    {
                        bFlag = true;
                        break;
                    }
                }
            }

            return bFlag;
        }

        /// <summary>
        /// Delegates to the first matching ParamLink entry with this control, or returns the empty
        /// string.
        /// </summary>
        public string GetValueFromParamLinkForGrid(string FieldName, string ValueKey)
        {
            string sValueField = string.Empty;

            if (aListParamLink != null)
            {
                for (int i = 0; i < aListParamLink.Item.Count; i++)
                {
                    if (aListParamLink.Item[i].aFieldName.ToLower() == FieldName.ToLower())
                    {
                        return aListParamLink.Item[i].GetValueParamLink(ValueKey, this);
                    }
                }
            }

            return string.Empty;
        }
        #endregion

        #region ParamDynamicField Functions
        /// <summary>
        /// Registers a callback that computes the value of a field on demand; both
        /// GetValueFromParamDynamicField methods invoke it.
        /// </summary>
        public void AddParamDynamicField(string aFieldName,
            ParamDynamicFieldEventHandler aMethodName)
        {
            ParamDynamicField aParamDynamicField = new
            ParamDynamicField();
            aParamDynamicField.AddParamDynamicField(aFieldName, aMethodName);
            aListParamDynamicField.Add(aParamDynamicField);
        }

        public bool IsFieldParamDynamicField(string FieldName)
        {
            bool bFlag = false;

            if (aListParamDynamicField != null)
            {
                for (int i = 0; i < aListParamDynamicField.Item.Count; i++)
                {
                    if (aListParamDynamicField.Item[i].aFieldName.ToLower() == FieldName.ToLower())
                    {
                        bFlag = true;
                        break;
                    }
                }
            }

            return bFlag;
        }

        /// <summary>
        /// Finds the row whose key equals ValueKey and notes whether it is the current row. The
        /// registered callback then receives that row and the flag, and rewrites ValueKey through
        /// ref; the rewritten text is returned. An unregistered field gives the empty string.
        /// </summary>
        public string GetValueFromParamDynamicFieldForGrid(string FieldName, string ValueKey)
        {
            string sValueField = string.Empty;

            System.Data.DataRow trInternalDTRow = DataSource().Rows.Find(ValueKey);
            string sPKValue = Fields[PK_Name].ToString();
            bool bIsInternalRow = false;

            if (trInternalDTRow[PK_Name].ToString() == sPKValue)
                bIsInternalRow = true;

            if (aListParamDynamicField != null)
            {
                for (int i = 0; i < aListParamDynamicField.Item.Count; i++)
                {
                    if (aListParamDynamicField.Item[i].aFieldName.ToLower() == FieldName.ToLower())
                    {
                        aListParamDynamicField.Item[i].aAction(this, trInternalDTRow,
                            bIsInternalRow, ref ValueKey);

                        return ValueKey;
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Like the grid variant, but ValueKey is replaced by "TEXT" before the callback runs, so
        /// the callback can tell that plain text is wanted.
        /// </summary>
        public string GetValueFromParamDynamicFieldForText(string FieldName, string ValueKey)
        {
            string sValueField = string.Empty;

            System.Data.DataRow trInternalDTRow = DataSource().Rows.Find(ValueKey);
            string sPKValue = Fields[PK_Name].ToString();
            bool bIsInternalRow = false;

            if (trInternalDTRow[PK_Name].ToString() == sPKValue)
                bIsInternalRow = true;

            ValueKey = "TEXT";

            if (aListParamDynamicField != null)
            {
                for (int i = 0; i < aListParamDynamicField.Item.Count; i++)
                {
                    if (aListParamDynamicField.Item[i].aFieldName.ToLower() == FieldName.ToLower())
                    {
                        aListParamDynamicField.Item[i].aAction(this, trInternalDTRow,
                            bIsInternalRow, ref ValueKey);

                        return ValueKey;
                    }
                }
            }

            return string.Empty;
        }
        #endregion

        #region ParamKey Functions

        /// <summary>
        /// Registers a ParamKey lookup for a field. Open fills its lookup table through FillTable
        /// and stores translated values in that field's column.
        /// </summary>
        public void AddParamKey(string aFieldName, string aFieldNameKey, string aFieldNameValue,
            string aFieldToView, string aFieldToDB, string aSQLText)
        {
            ParamKey aParamKey = new ParamKey();
            aParamKey.AddParamKey(aFieldName, aFieldNameKey, aFieldNameValue,
                aFieldToView, aFieldToDB, aSQLText);
            aListParamKey.Add(aParamKey);
        }

        /// <summary>
        /// Short form: the value field is shown and the key field is written to the database.
        /// </summary>
        public void AddParamKey(string aFieldName, string aFieldNameKey, string aFieldNameValue, string aSQLText)
        {
            AddParamKey(aFieldName, aFieldNameKey, aFieldNameValue,
                aFieldNameValue, aFieldNameKey, aSQLText);
        }

        /// <summary>
        /// Throws ArgumentException when a ParamKey field is not a column of this query, though
        /// that check is skipped while there are no columns. It also throws when a ParamWebQuery
        /// field is not a column, whether or not columns exist yet.
        /// </summary>
        private void ValidCodeLists()
        {
            string sTemp = string.Empty;

            if (aListParamKey != null)
            {
                for (int i = 0; i < aListParamKey.Item.Count; i++)
                {
                    sTemp = aListParamKey.Item[i].FieldName;

                    if (this.Columns.Count != 0)
                    {
                        if (this.Columns.IndexOf(sTemp) == -1)
                        {
                            throw new
                            System.ArgumentException(string.Format("Parameter aFieldName = '{0}' must have name like from columns name of PxWebQuery !!!", sTemp),
                                "PxWebQuery.AddParamKey(...) error.");
                        }
                    }
                }
            }

            if (aListParamWebQuery != null)
            {
                for (int i = 0; i < aListParamWebQuery.Item.Count; i++)
                {
                    sTemp = aListParamWebQuery.Item[i].FieldName;
                    if (this.Columns.IndexOf(sTemp) == -1)
                        throw new
                        System.ArgumentException(string.Format("Parameter aFieldName = '{0}' must have name like from columns name of PxWebQuery !!!", sTemp),
                            "PxWebQuery.AddParamWebQuery(...) error.");
                }
            }
        }

        public bool IsFieldParamKey(string FieldName)
        {
            bool bFlag = false;

            if (aListParamKey != null)
            {
                for (int i = 0; i < aListParamKey.Item.Count; i++)
                {
                    if (aListParamKey.Item[i].FieldName.ToLower() == FieldName.ToLower())
                    {
                        bFlag = true;
                        break;
                    }
                }
            }

            return bFlag;
        }

        /// <summary>
        /// Translates a key into its displayed value through the first matching entry. Unlike most
        /// lookups here it returns null, not the empty string, when the field has no entry.
        /// </summary>
        public string GetValueFromParamKey(string FieldName, string ValueKey)
        {
            string sValueField = string.Empty;

            if (aListParamKey != null)
            {
                ParamKey aParamKey = new ParamKey();

                for (int i = 0; i < aListParamKey.Item.Count; i++)
                {
                    if (aListParamKey.Item[i].FieldName.ToLower() == FieldName.ToLower())
                    {
                        return aListParamKey.Item[i].GetValueFromKeyValue(ValueKey);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The results arrive through the out parameters, and the return value is always the empty
        /// string. Every matching entry is visited, so the last one wins. The type stays null when
        /// none matches, and the column builders then fall back to String.
        /// </summary>
        public string GetTypeFromParamKey(string FieldName, out Type tFieldType, out Int32 iFieldLenght)
        {
            tFieldType = null;
            iFieldLenght = 0;

            string sValueField = string.Empty;

            if (aListParamKey != null)
            {
                ParamKey aParamKey = new ParamKey();

                for (int i = 0; i < aListParamKey.Item.Count; i++)
                {
                    if (aListParamKey.Item[i].FieldName.ToLower() == FieldName.ToLower())
                    {
                        aListParamKey.Item[i].GetTypeValueFromFieldToView(out tFieldType, out iFieldLenght);
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Every ParamKey entry fills its table from this query's connection string and server
        /// name. Open calls this before reading rows, because the rows are translated through these
        /// tables.
        /// </summary>
        private void LoadParamKeyCiselniky()
        {
            for (int i = 0; i < aListParamKey.Item.Count; i++)
            {
                aListParamKey.Item[i].FillTable(ConnectString, ServerName);
            }
        }
        #endregion

        /// <summary>
        /// The loaders below give each registered entry a reference to this control, in
        /// registration order, once columns exist.
        /// </summary>
        private void LoadParamGreatWebQuery(PxWebQuery oSender)
        {
            for (int i = 0; i < aListParamGreatWebQuery.Item.Count; i++)
            {
                aListParamGreatWebQuery.Item[i].
                LoadParamGreatWebQuery(oSender);
            }
        }

        private void LoadParamLink(PxWebQuery oSender)
        {
            for (int i = 0; i < aListParamLink.Item.Count; i++)
            {
                aListParamLink.Item[i].LoadParamLink(oSender);
            }
        }

        private void LoadParamDynamicField(PxWebQuery oSender)
        {
            for (int i = 0; i < aListParamDynamicField.Item.Count; i++)
            {
                aListParamDynamicField.Item[i].LoadParamDynamicField(oSender);
            }
        }

        /// <summary>
        /// Reverse of GetValueFromParamKey: turns a displayed value back into the key written to
        /// the database, or the empty string when no entry matches.
        /// </summary>
        public string GetKeyFromParamKey(string FieldName, string ValueKey)
        {
            string sValueField = string.Empty;

            if (aListParamKey != null)
            {
                ParamKey aParamKey = new ParamKey();

                for (int i = 0; i < aListParamKey.Item.Count; i++)
                {
                    if (aListParamKey.Item[i].FieldName.ToLower() == FieldName.ToLower())
                    {
                        return aListParamKey.Item[i].GetKeyValueFromValue(ValueKey);
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the display list of the first matching ParamKey entry, or null when none
        /// matches.
        /// </summary>
        public string[] GetListFromParamKey(string FieldName)
        {
            for (int i = 0; i < aListParamKey.Item.Count; i++)
            {
                if (aListParamKey.Item[i].FieldName.ToLower() == FieldName.ToLower())
                {
                    return aListParamKey.Item[i].GetListFromFieldToView();
                }
            }

            return null;
        }

        #region ParamWebQuery Functions

        /// <summary>
        /// Registers a lookup into another PxWebQuery, named by its control ID. The entry is added
        /// only after ValidParamWebQuery accepts the names, and the names are checked only when
        /// that query is already open.
        /// </summary>
        public void AddParamWebQuery(string aFieldName, string aFieldNameKey, string aFieldNameValue,
            string aFieldToView, string aFieldToDB, string aPxWebQueryName)
        {
            if (ValidParamWebQuery(aFieldNameKey, aFieldNameValue,
                aFieldToView, aFieldToDB, aPxWebQueryName))
            {
                ParamWebQuery aParamWebQuery = new ParamWebQuery();
                aParamWebQuery.AddParamWebQuery(aFieldName, aFieldNameKey,
                    aFieldNameValue, aFieldToView, aFieldToDB, aPxWebQueryName);
                aListParamWebQuery.Add(aParamWebQuery);
            }
        }

        /// <summary>
        /// Overload taking the lookup query itself; only its ID is stored, and
        /// GetPxWebQueryFromName finds the control again by that ID.
        /// </summary>
        public void AddParamWebQuery(string aFieldName, string aFieldNameKey, string aFieldNameValue,
            string aFieldToView, string aFieldToDB, PxWebQuery aPxWebQuery)
        {
            AddParamWebQuery(aFieldName, aFieldNameKey, aFieldNameValue,
                aFieldToView, aFieldToDB, aPxWebQuery.ID);
        }

        /// <summary>
        /// Short form: the value field is shown and the key field is written to the database.
        /// </summary>
        public void AddParamWebQuery(string aFieldName, string aFieldNameKey, string aFieldNameValue, string aPxWebQueryName)
        {
            AddParamWebQuery(aFieldName, aFieldNameKey, aFieldNameValue,
                aFieldNameValue, aFieldNameKey, aPxWebQueryName);
        }

        public void AddParamWebQuery(string aFieldName, string aFieldNameKey, string aFieldNameValue, PxWebQuery aPxWebQuery)
        {
            AddParamWebQuery(aFieldName, aFieldNameKey, aFieldNameValue,
                aFieldNameValue, aFieldNameKey, aPxWebQuery.ID);
        }

        /// <summary>
        /// Either returns true or throws ArgumentException. For an open lookup query the key and
        /// value fields must be its columns, and the view and database fields must each equal the
        /// key or the value field, case-insensitively. For example, with key "ID" and value "Name",
        /// the view field "name" passes but "Code" throws.
        /// </summary>
        private bool ValidParamWebQuery(string aFieldNameKey, string aFieldNameValue,
            string aFieldToView, string aFieldToDB, string aPxWebQueryName)
        {
            PxWebQuery aWebQuery = this.GetPxWebQueryFromName(aPxWebQueryName);

            if (aWebQuery.Active)
            {
                if (aWebQuery.Columns.IndexOf(aFieldNameKey) == -1)
                {
                    throw new
                    System.ArgumentException(string.Format("Parameter aFieldNameKey = '{0}' of AddParamWebQuery() cannot exists in Code List of PxWebQuery !!!",
                    aFieldNameKey),
                        "PxWebQuery.AddParamWebQuery(...) error.");
                }

                if (aWebQuery.Columns.IndexOf(aFieldNameValue) == -1)
                {
                    throw new
                    System.ArgumentException(string.Format("Parameter aFieldNameValue = '{0}' of AddParamWebQuery() cannot exists in Code List of PxWebQuery !!!",
                    aFieldNameValue),
                        "PxWebQuery.AddParamWebQuery(...) error.");
                }

                if (aFieldToView.ToLower() != aFieldNameKey.ToLower()
                    && aFieldToView.ToLower() != aFieldNameValue.ToLower())
                {
                    throw new
                    System.ArgumentException(string.Format("Parameter aFieldToView = '{0}' of AddParamWebQuery() must have a name like aFieldNameKey or aFieldNameValue!!!",
                    aFieldNameValue),
                        "PxWebQuery.AddParamWebQuery(...) error.");
                }

                if (aFieldToDB.ToLower() != aFieldNameKey.ToLower()
                    && aFieldToDB.ToLower() != aFieldNameValue.ToLower())
                {
                    throw new
                    System.ArgumentException(string.Format("Parameter aFieldToDB = '{0}' of AddParamWebQuery() must have a name like aFieldNameKey or aFieldNameValue!!!",
                    aFieldNameValue),
                        "PxWebQuery.AddParamWebQuery(...) error.");
                }
            }
            return true;
        }

        public bool IsFieldParamWebQuery(string FieldName)
        {
            bool bFlag = false;

            if (aListParamWebQuery != null)
            {
                for (int i = 0; i < aListParamWebQuery.Item.Count; i++)
                {
                    if (aListParamWebQuery.Item[i].FieldName.ToLower() == FieldName.ToLower())
                    {
                        bFlag = true;
                        break;
                    }
                }
            }

            return bFlag;
        }

        /// <summary>
        /// Returns the ID of the lookup query registered for the field, or the empty string.
        /// </summary>
        public string GetNameCisQueryFromParamWebQuery(string FieldName)
        {
            string sValueField = string.Empty;

            if (aListParamWebQuery != null)
            {
                for (int i = 0; i < aListParamWebQuery.Item.Count; i++)
                {
                    if (aListParamWebQuery.Item[i].FieldName.ToLower() == FieldName.ToLower())
                    {
                        sValueField = aListParamWebQuery.Item[i].PxWebQueryName;
                        break;
                    }
                }
            }

            return sValueField;
        }

        /// <summary>
        /// Translates a stored key into the displayed value through the first matching entry, which
        /// reads the lookup query found from this control.
        /// </summary>
        public string GetValueFromParamWebQuery(string FieldName, string ValueKey)
        {
            string sValueField = string.Empty;

            if (aListParamWebQuery != null)
            {
                ParamWebQuery aParamWebQuery = new ParamWebQuery();

                for (int i = 0; i < aListParamWebQuery.Item.Count; i++)
                {
                    if (aListParamWebQuery.Item[i].FieldName.ToLower() == FieldName.ToLower())
                    {
                        return aListParamWebQuery.Item[i].GetValueFromKeyValue(ValueKey, this);
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Reverse of GetValueFromParamWebQuery: displayed value back to key.
        /// </summary>
        public string GetKeyFromParamWebQuery(string FieldName, string ValueKey)
        {
            string sValueField = string.Empty;

            if (aListParamWebQuery != null)
            {
                for (int i = 0; i < aListParamWebQuery.Item.Count; i++)
                {
                    if (aListParamWebQuery.Item[i].FieldName.ToLower() == FieldName.ToLower())
                    {
                        return aListParamWebQuery.Item[i].GetKeyFromValueKey(ValueKey, this);
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the display list of the first matching entry, or null when the field has no
        /// entry; the overload below passes a filter through.
        /// </summary>
        public string[] GetListFromParamWebQuery(string FieldName)
        {
            for (int i = 0; i < aListParamWebQuery.Item.Count; i++)
            {
                if (aListParamWebQuery.Item[i].FieldName.ToLower() == FieldName.ToLower())
                {
                    return aListParamWebQuery.Item[i].GetListFromFieldToView(this);
                }
            }

            return null;
        }

        public string[] GetListFromParamWebQuery(string FieldName, string Filter)
        {
            for (int i = 0; i < aListParamWebQuery.Item.Count; i++)
            {
                if (aListParamWebQuery.Item[i].FieldName.ToLower() == FieldName.ToLower())
                {
                    return aListParamWebQuery.Item[i].GetListFromFieldToView(this, Filter);
                }
            }

            return null;
        }

        #endregion

        #region ParamGreatWebQuery Functions

        /// <summary>
        /// Registers a GreatWebQuery entry with its editable field names, display expression,
        /// repeat limit and view mode.
        /// </summary>
        public void AddParamGreatWebQuery(string aFieldName, string eEditAllFieldNames,
            string ExpresionToView, short aMaxRepeatCount, string ModeToView)
        {
            ParamGreatWebQuery aParamGreatWebQuery =
            new ParamGreatWebQuery();
            aParamGreatWebQuery.AddParamGreatWebQuery(aFieldName,
                eEditAllFieldNames, ExpresionToView, aMaxRepeatCount, ModeToView);
            aListParamGreatWebQuery.Add(aParamGreatWebQuery);
        }

        public bool IsFieldParamGreatWebQuery(string FieldName)
        {
            bool bFlag = false;

            if (aListParamGreatWebQuery != null)
            {
                for (int i = 0; i < aListParamGreatWebQuery.Item.Count; i++)
                {
                    if (aListParamGreatWebQuery.Item[i].FieldName.ToLower() == FieldName.ToLower())
                    {
                        bFlag = true;
                        break;
                    }
                }
            }

            return bFlag;
        }

        /// <summary>
        /// The grid variant passes an empty mode and the text variant "TEXT", so one entry method
        /// can produce either form.
        /// </summary>
        public string GetValueFromParamGreatWebQueryForGrid(string FieldName, string ValueKey)
        {
            string sValueField = string.Empty;

            if (aListParamGreatWebQuery != null)
            {
                for (int i = 0; i < aListParamGreatWebQuery.Item.Count; i++)
                {
                    if (aListParamGreatWebQuery.Item[i].FieldName.ToLower() == FieldName.ToLower())
                    {
                        return aListParamGreatWebQuery.Item[i].GetValueFromKeyValue(ValueKey, this, string.Empty);
                    }
                }
            }

            return string.Empty;
        }

        public string GetValueFromParamGreatWebQueryForText(string FieldName, string ValueKey)
        {
            string sValueField = string.Empty;

            if (aListParamGreatWebQuery != null)
            {
                for (int i = 0; i < aListParamGreatWebQuery.Item.Count; i++)
                {
                    if (aListParamGreatWebQuery.Item[i].FieldName.ToLower() == FieldName.ToLower())
                    {
                        return aListParamGreatWebQuery.Item[i].GetValueFromKeyValue(ValueKey, this, "TEXT");
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the registered editable field names, or the empty string when the field has no
        /// entry.
        /// </summary>
        public string GetEditAllFieldNamesFromParamGreatWebQuery(string FieldName)
        {
            string sValueField = string.Empty;
            ParamGreatWebQuery aParamGreatWebQuery;

            if (aListParamGreatWebQuery != null)
            {
                aParamGreatWebQuery = new ParamGreatWebQuery();

                for (int i = 0; i < aListParamGreatWebQuery.Item.Count; i++)
                {
                    if (aListParamGreatWebQuery.Item[i].FieldName.ToLower() == FieldName.ToLower())
                    {
                        return aListParamGreatWebQuery.Item[i].EditAllFieldNames;
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the registered repeat limit, or 0 when the field has no entry.
        /// </summary>
        public Int32 GetMaxCountRepeatFromParamGreatWebQuery(string FieldName)
        {
            ParamGreatWebQuery aParamGreatWebQuery;

            if (aListParamGreatWebQuery != null)
            {
                aParamGreatWebQuery = new ParamGreatWebQuery();

                for (int i = 0; i < aListParamGreatWebQuery.Item.Count; i++)
                {
                    if (aListParamGreatWebQuery.Item[i].FieldName.ToLower() == FieldName.ToLower())
                    {
                        return aListParamGreatWebQuery.Item[i].MaxRepeatCount;
                    }
                }
            }

            return 0;
        }
        #endregion

        #region ParamAll UPDATE, INSERT, DELETE Functions
        /// <summary>
        /// Registers a parameter for the select; Open binds all of them, in order, through
        /// AddParamInternal.
        /// </summary>
        public void AddParam(string aParameterName, string aDbType, Int32 aSize,
            string aSourceColumn, string aValue, string aFieldSubType)
        {
            Param aParam = new Param();
            aParam.AddParam(aParameterName, aDbType, aSize, aSourceColumn, aValue, aFieldSubType);
            aListParam.Add(aParam);
        }

        /// <summary>
        /// The typed overloads store the value as text through ToString, which uses the current
        /// culture: 1.5 becomes "1,5" where the comma is the decimal separator, and dates take the
        /// culture's format.
        /// </summary>
        public void AddParam(string aParameterName, string aDbType, int aSize, string aSourceColumn, int aValue)
        {
            Param aParam = new Param();
            aParam.AddParam(aParameterName, aDbType, aSize,
                aSourceColumn, aValue.ToString(), string.Empty);
            aListParam.Add(aParam);
        }

        public void AddParam(string aParameterName, string aDbType, int aSize, string aSourceColumn, float aValue)
        {
            Param aParam = new Param();
            aParam.AddParam(aParameterName, aDbType, aSize,
                aSourceColumn, aValue.ToString(), string.Empty);
            aListParam.Add(aParam);
        }

        public void AddParam(string aParameterName, string aDbType, int aSize, string aSourceColumn, double aValue)
        {
            Param aParam = new Param();
            aParam.AddParam(aParameterName, aDbType, aSize,
                aSourceColumn, aValue.ToString(), string.Empty);
            aListParam.Add(aParam);
        }

        public void AddParam(string aParameterName, string aDbType, int aSize, string aSourceColumn, decimal aValue)
        {
            Param aParam = new Param();
            aParam.AddParam(aParameterName, aDbType, aSize,
                aSourceColumn, aValue.ToString(), string.Empty);
            aListParam.Add(aParam);
        }

        public void AddParam(string aParameterName, string aDbType, int aSize, string aSourceColumn, DateTime aValue)
        {
            Param aParam = new Param();
            aParam.AddParam(aParameterName, aDbType, aSize,
                aSourceColumn, aValue.ToString(), string.Empty);
            aListParam.Add(aParam);
        }

        public void AddParam(string aParameterName, string aDbType, int aSize, string aSourceColumn, String aValue)
        {
            AddParam(aParameterName, aDbType, aSize, aSourceColumn, aValue, string.Empty);
        }
        #endregion

        #region ParamCheck Functions

        /// <summary>
        /// Registers the stored values that mean checked and unchecked for a field; the shorter
        /// overload passes false for the item check-box view flag.
        /// </summary>
        public void AddParamCheck(string aFieldName, string aCheckedValue, string aUnCheckedValue, bool aItemCheckBoxView, bool aEditReadOnly)
        {
            ParamCheck aParamCheck = new ParamCheck();
            aParamCheck.AddParamCheck(aFieldName, aCheckedValue, aUnCheckedValue, aItemCheckBoxView, aEditReadOnly);
            aListParamCheck.Add(aParamCheck);
        }

        public void AddParamCheck(string aFieldName, string aCheckedValue, string aUnCheckedValue, bool aEditReadOnly)
        {
            ParamCheck aParamCheck = new ParamCheck();
            aParamCheck.AddParamCheck(aFieldName, aCheckedValue, aUnCheckedValue, false, aEditReadOnly);
            aListParamCheck.Add(aParamCheck);
        }

        public bool IsFieldParamCheck(string FieldName)
        {
            bool bFlag = false;

            if (aListParamCheck != null)
            {
                for (int i = 0; i < aListParamCheck.Item.Count; i++)
                {
                    if (aListParamCheck.Item[i].FieldName.ToLower() == FieldName.ToLower())
                    {
                        bFlag = true;
                        break;
                    }
                }
            }

            return bFlag;
        }

        /// <summary>
        /// True only when ValueKey equals the checked value, ignoring case: with checked value "A",
        /// "a" gives true. The unchecked value and any other text give false.
        /// </summary>
        public bool GetValueFromParamCheck(string FieldName, string ValueKey)
        {
            bool bValueField = false;

            if (aListParamCheck != null)
            {
                for (int i = 0; i < aListParamCheck.Item.Count; i++)
                {
                    if (aListParamCheck.Item[i].FieldName.ToLower() == FieldName.ToLower())
                    {
                        if (aListParamCheck.Item[i].CheckedValue.ToLower() == ValueKey.ToLower())
                        {
                            bValueField = true;
                            break;
                        }

                        if (aListParamCheck.Item[i].UnCheckedValue.ToLower() == ValueKey.ToLower())
                        {
                            bValueField = false;
                            break;
                        }
                    }
                }
            }

            return bValueField;
        }

        /// <summary>
        /// Reverse of GetValueFromParamCheck: true gives the checked value, false the unchecked
        /// one, or the empty string when the field has no entry.
        /// </summary>
        public string GetKeyFromParamCheck(string FieldName, bool KeyValue)
        {
            string sValueField = string.Empty;

            if (aListParamCheck != null)
            {
                for (int i = 0; i < aListParamCheck.Item.Count; i++)
                {
                    if (aListParamCheck.Item[i].FieldName.ToLower() == FieldName.ToLower())
                    {
                        if (KeyValue == true)
                        {
                            sValueField = aListParamCheck.Item[i].CheckedValue;
                            break;
                        }

                        if (KeyValue == false)
                        {
                            sValueField = aListParamCheck.Item[i].UnCheckedValue;
                            break;
                        }
                    }
                }
            }

            return sValueField;
        }

        /// <summary>
        /// The ref arguments are left untouched when no entry matches; with several matches the
        /// last one wins.
        /// </summary>
        public void GetCheckedAndUnCheckedValue(string FieldName, ref string aCheckedValue,
            ref string aUnCheckedValue)
        {
            if (aListParamCheck != null)
            {
                for (int i = 0; i < aListParamCheck.Item.Count; i++)
                {
                    if (aListParamCheck.Item[i].FieldName.ToLower() == FieldName.ToLower())
                    {
                        aCheckedValue = aListParamCheck.Item[i].CheckedValue;
                        aUnCheckedValue = aListParamCheck.Item[i].UnCheckedValue;
                    }
                }
            }
        }

        #endregion

        #region ParamCheckList Functions

        /// <summary>
        /// Registers a check list bound to another query by name; the short overload leaves view
        /// and database fields to ParamCheckList.
        /// </summary>
        public void AddParamCheckList(string aFieldName, string aFieldNameKey, string aFieldNameValue,
            string aFieldToView, string aFieldToDB, string aPxWebQueryName)
        {
            ParamCheckList aParamCheckList =
            new ParamCheckList();
            aParamCheckList.AddParamCheckList(aFieldName, aFieldNameKey,
                aFieldNameValue, aFieldToView, aFieldToDB, aPxWebQueryName);
            aListParamCheckList.Add(aParamCheckList);
        }

        public void AddParamCheckList(string aFieldName, string aFieldNameKey,
            string aFieldNameValue, string aPxWebQueryName)
        {
            ParamCheckList aParamCheckList =
            new ParamCheckList();
            aParamCheckList.AddParamCheckList(aFieldName, aFieldNameKey, aFieldNameValue, aPxWebQueryName);
            aListParamCheckList.Add(aParamCheckList);
        }

        public bool IsFieldParamCheckList(string FieldName)
        {
            bool bFlag = false;

            if (aListParamCheckList != null)
            {
                for (int i = 0; i < aListParamCheckList.Item.Count; i++)
                {
                    if (aListParamCheckList.Item[i].FieldName.ToLower() == FieldName.ToLower())
                    {
                        bFlag = true;
                        break;
                    }
                }
            }

            return bFlag;
        }

        /// <summary>
        /// Returns the filtered display list of the first matching entry, or null.
        /// </summary>
        public string[] GetListFromParamCheckList(string FieldName, string Filter)
        {
            for (int i = 0; i < aListParamCheckList.Item.Count; i++)
            {
                if (aListParamCheckList.Item[i].FieldName.ToLower() == FieldName.ToLower())
                {
                    return aListParamCheckList.Item[i].GetListFromFieldToView(this, Filter);
                }
            }

            return null;
        }
        #endregion

        #region ParamRadioList Functions

        /// <summary>
        /// Registers a radio list with its data keys and values and the fields to show and store.
        /// </summary>
        public void AddParamRadioList(string aFieldName, string aDataKey, string aDataValue, string aFieldToView, string aFieldToDB)
        {
            ParamRadioList aParamRadioList =
            new ParamRadioList();
            aParamRadioList.AddParamRadioList(aFieldName, aDataKey, aDataValue, aFieldToView, aFieldToDB);
            aListParamRadioList.Add(aParamRadioList);
        }

        public bool IsFieldParamRadioList(string FieldName)
        {
            bool bFlag = false;

            if (aListParamRadioList != null)
            {
                for (int i = 0; i < aListParamRadioList.Item.Count; i++)
                {
                    if (aListParamRadioList.Item[i].FieldName.ToLower() == FieldName.ToLower())
                    {
                        bFlag = true;
                        break;
                    }
                }
            }

            return bFlag;
        }

        /// <summary>
        /// Returns the first matching entry's asData array, or null when the field has no entry.
        /// </summary>
        public string[] GetListFromParamRadioList(string FieldName, string Filter)
        {
            for (int i = 0; i < aListParamRadioList.Item.Count; i++)
            {
                if (aListParamRadioList.Item[i].FieldName.ToLower() == FieldName.ToLower())
                {
                    return aListParamRadioList.Item[i].asData;
                }
            }

            return null;
        }

        /// <summary>
        /// Translates a stored key to its radio text; GetKeyFromParamRadioList does the reverse.
        /// Both return the empty string for an unregistered field.
        /// </summary>
        public string GetValueFromParamRadioList(string FieldName, string ValueKey)
        {
            for (int i = 0; i < aListParamRadioList.Item.Count; i++)
            {
                if (aListParamRadioList.Item[i].FieldName.ToLower() == FieldName.ToLower())
                {
                    return aListParamRadioList.Item[i].GetValueFromParamRadioList(ValueKey);
                }
            }
            return string.Empty;
        }

        public string GetKeyFromParamRadioList(string FieldName, string ValueKey)
        {
            for (int i = 0; i < aListParamRadioList.Item.Count; i++)
            {
                if (aListParamRadioList.Item[i].FieldName.ToLower() == FieldName.ToLower())
                {
                    return aListParamRadioList.Item[i].GetKeyFromParamRadioList(ValueKey);
                }
            }
            return string.Empty;
        }
        #endregion

        #region ParamValidation Functions

        /// <summary>
        /// Registers an extra validation for a field, named by its validation test text such as
        /// "vtIsUnique". IsValidField runs all such entries after the automatic checks.
        /// </summary>
        public void AddParamValidation(string aFieldName, string aEnumValidationTest,
            Int32 aMinMaxValue)
        {
            ParamValidation aParamValidation =
            new ParamValidation();
            aParamValidation.AddParamValidation(aFieldName, aEnumValidationTest, string.Empty,
                aMinMaxValue, string.Empty);
            aListParamValidation.Add(aParamValidation);
        }

        public void AddParamValidation(string aFieldName, string aEnumValidationTest)
        {
            ParamValidation aParamValidation =
            new ParamValidation();
            aParamValidation.AddParamValidation(aFieldName, aEnumValidationTest, string.Empty,
                0, string.Empty);
            aListParamValidation.Add(aParamValidation);
        }

        public void AddParamValidation(string aFieldName, string aEnumValidationTest,
            string aRegularExpression, Int32 aMinMaxValue, string aErrorMsg)
        {
            ParamValidation aParamValidation =
            new ParamValidation();
            aParamValidation.AddParamValidation(aFieldName, aEnumValidationTest, aRegularExpression,
                aMinMaxValue, aErrorMsg);
            aListParamValidation.Add(aParamValidation);
        }

        public string IsValidField(string aFieldName, string aValue)
        {
            return IsValidField(aFieldName, aValue, null, string.Empty);
        }

        public string IsValidField(string aFieldName, string aValue, object aListValidation)
        {
            return IsValidField(aFieldName, aValue, aListValidation, string.Empty);
        }

        /// <summary>
        /// First applies checks derived from the reader structure: not null, string length,
        /// integer, real number, date and uniqueness. Then every registered entry for the field is
        /// run. Messages are joined with " &amp;nbsp;" and prefixed with "&amp;nbsp;*&amp;nbsp;"
        /// for display in HTML; an empty result means the value passed every check.
        /// </summary>
        public string IsValidField(string aFieldName, string aValue, object aListValidation,
        string FormatDate)
        {
            bool bIsNotNull = false;
            Int32 iMaxLengthField = 0;
            bool bIsFieldNumber = false;
            bool bIsFieldRealNumber = false;
            bool bIsFieldDateTime = false;
            bool bIsFieldUnique = false;
            string sMsg = string.Empty;
            StringBuilder asbMsg = new StringBuilder();

            GetInfoFromFieldName(aFieldName, out bIsNotNull, out iMaxLengthField,
                out bIsFieldNumber, out bIsFieldRealNumber, out bIsFieldDateTime, out bIsFieldUnique);

            PxValidation aValidation = new PxValidation();
            if (bIsNotNull)
            {
                sMsg = aValidation.IsValid(aValue, "vtIsNotNull", "", 0);
                if (!string.IsNullOrEmpty(sMsg))
                    asbMsg.Append(sMsg + " &nbsp;");
            }

            if (iMaxLengthField != 0)
            {
                sMsg = aValidation.IsValid(aValue, "vtValidToLengthString", "", iMaxLengthField,
                string.Empty, CharacterCode);

                if (!string.IsNullOrEmpty(sMsg))
                    asbMsg.Append(sMsg + " &nbsp;");
            }

            if (bIsFieldNumber)
            {
                sMsg = aValidation.IsValid(aValue, "vtValidToNumber", "", 0);
                if (!string.IsNullOrEmpty(sMsg))
                    asbMsg.Append(sMsg + " &nbsp;");
            }

            if (bIsFieldRealNumber)
            {
                sMsg = aValidation.IsValid(aValue, "vtValidToFloat", "", 0);
                if (!string.IsNullOrEmpty(sMsg))
                    asbMsg.Append(sMsg + " &nbsp;");
            }

            if (bIsFieldDateTime)
            {
                sMsg = aValidation.IsValid(aValue, "vtValidToDateTime", "", 0,
                FormatDate, string.Empty);
                if (!string.IsNullOrEmpty(sMsg))
                    asbMsg.Append(sMsg + " &nbsp;");
            }

            if (bIsFieldUnique)
            {
                sMsg = IsValidUnique(aFieldName, aValue);
                if (!string.IsNullOrEmpty(sMsg))
                    asbMsg.Append(sMsg + " &nbsp;");
            }

            // For registered entries, iMaxLengthField is reused to carry each entry's MinMaxValue
            // into the validator.
            for (int i = 0; i < aListParamValidation.Item.Count; i++)
            {
                if (aListParamValidation.Item[i].FieldName.ToLower() == aFieldName.ToLower())
                {
                    iMaxLengthField = aListParamValidation.Item[i].MinMaxValue;

                    // "vtIsUnique" is handled here against the database instead of by
                    // PxValidation.
                    if (aListParamValidation.Item[i].EnumValidationTest.ToLower() == "vtIsUnique".ToLower())
                    {
                        sMsg = IsValidUnique(aFieldName, aValue);
                    }
                    else
                    {
                        sMsg = aValidation.IsValid(aValue,
                        aListParamValidation.Item[i].EnumValidationTest.ToString(),
                        aListParamValidation.Item[i].RegularExpression.ToString(), iMaxLengthField,
                        FormatDate, CharacterCode);
                    }

                    // A non-empty ErrorMsg on the entry replaces the validator's own message, but
                    // only when that check failed.
                    if (!string.IsNullOrEmpty(sMsg))
                    {
                        if (!string.IsNullOrEmpty(aListParamValidation.Item[i].ErrorMsg))
                            sMsg = aListParamValidation.Item[i].ErrorMsg;
                    }

                    if (!string.IsNullOrEmpty(sMsg))
                        asbMsg.Append(sMsg + " &nbsp;");
                }
            }

            if (asbMsg.Length != 0)
                asbMsg.Insert(0, "&nbsp;*&nbsp;");

            return asbMsg.ToString();
        }

        /// <summary>
        /// Marker matching the generated statements: ":" for Oracle, "?" for ODBC, "@" for every
        /// other server.
        /// </summary>
        private string GetParameterPrefix()
        {
            Int32 iIdServerName = IdServerName;

            if (iIdServerName == (Int32)Component.SQLCoreQuery.eServerNameFull.Oracle)
                return ":";
            if (iIdServerName == (Int32)Component.SQLCoreQuery.eServerNameFull.ODBC)
                return "?";

            return "@";
        }

        public string IsValidUnique(string aFieldName, string aValue)
        {
            bool isThere = false;
            string sPKName = this.PK_Name;
            string sPKValue = this.Fields[this.PK_Name].ToString();
            string sPrefix = GetParameterPrefix();
            string sPKParamName = sPKName + "whkey";

            StringBuilder aBuilder = new StringBuilder();
            aBuilder.Append("select ");
            aBuilder.Append(aFieldName);
            aBuilder.Append(" from ");
            aBuilder.Append(TableName);
            aBuilder.Append(" where ");
            if (DataSource().Columns[aFieldName].DataType == typeof(string))
            {
                aBuilder.Append(aFieldName);
                aBuilder.Append(" Like ");
                aBuilder.Append(sPrefix);
                aBuilder.Append(aFieldName);
                aBuilder.Append(" and not ");
            }
            else
            {
                aBuilder.Append(aFieldName);
                aBuilder.Append("=");
                aBuilder.Append(sPrefix);
                aBuilder.Append(aFieldName);
                aBuilder.Append(" and not ");

            }

            if (DataSource().Columns[sPKName].DataType == typeof(string))
            {
                aBuilder.Append(sPKName);
                aBuilder.Append(" Like ");
                aBuilder.Append(sPrefix);
                aBuilder.Append(sPKParamName);
            }
            else
            {
                aBuilder.Append(sPKName);
                aBuilder.Append("=");
                aBuilder.Append(sPrefix);
                aBuilder.Append(sPKParamName);
            }


            Component.SQLCoreQuery
            quSelTable = new Component.SQLCoreQuery();
            quSelTable.ServerName = ServerName;
            quSelTable.ConnectString = ConnectString;
            quSelTable.SQLText = aBuilder.ToString();

            string sMapName = GetMapFieldNameEx(aFieldName);
            quSelTable.AddParameter(aFieldName, GetFieldTypeFromFieldName(sMapName),
                GetLengthFromFieldNameEx(sMapName), aFieldName, aValue, string.Empty);

            sMapName = GetMapFieldNameEx(sPKName);
            quSelTable.AddParameter(sPKParamName, GetFieldTypeFromFieldName(sMapName),
                GetLengthFromFieldNameEx(sMapName), sPKParamName, sPKValue, string.Empty);

            quSelTable.Open();

            while (quSelTable.Read())
            {
                if (quSelTable.Fields(aFieldName).ToString().ToLower() == aValue.ToLower())
                {
                    isThere = true;
                    break;
                }
            }

            // The reader is closed only after the loop, so a throw while reading leaves it open.
            quSelTable.Close();

            if (isThere)
            {
                return PxCulture.GetText("sIsUnique");
            }

            return string.Empty;
        }

        /// <summary>
        /// Sets the validation flags from the reader structure's type name for the field. Strings
        /// get their maximum length; DbIsNull "false" means required; decimal, double and single
        /// are real numbers; the signed and unsigned integer types are whole numbers; Unique "true"
        /// asks for a uniqueness check. All flags stay false for an unknown field, and the last
        /// match wins.
        /// </summary>
        private void GetInfoFromFieldName(string aFieldName,
            out bool bIsNotNull, out Int32 iMaxLengthField,
            out bool bIsFieldNumber, out bool bIsFieldRealNumber,
            out bool bIsFieldDateTime, out bool bIsFieldUnique)
        {
            bIsNotNull = false;
            iMaxLengthField = 0;
            bIsFieldNumber = false;
            bIsFieldDateTime = false;
            bIsFieldRealNumber = false;
            bIsFieldUnique = false;

            for (int i = 0; i < aListStructTblFromDataReader.Item.Count; i++)
            {
                if (aListStructTblFromDataReader.Item[i].FieldName.ToLower() == aFieldName.ToLower())
                {
                    string sType = aListStructTblFromDataReader.Item[i].FieldType.ToLower();
                    if (sType == "system.string")
                    {
                        iMaxLengthField = Convert.ToInt32(aListStructTblFromDataReader.Item[i].MaxLength);
                    }
                    else
                    {
                        iMaxLengthField = 0;
                    }

                    if (aListStructTblFromDataReader.Item[i].DbIsNull.ToLower() == "false")
                    {
                        bIsNotNull = true;
                    }
                    else
                    {
                        bIsNotNull = false;
                    }

                    if (sType == "system.decimal" || sType == "system.double" || sType == "system.single")
                    {
                        bIsFieldRealNumber = true;
                    }
                    else
                    {
                        bIsFieldRealNumber = false;
                    }

                    if (sType == "system.sbyte" || sType == "system.int16"
                        || sType == "system.int32" || sType == "system.int64"
                        || sType == "system.byte" || sType == "system.uint16"
                        || sType == "system.uint32" || sType == "system.uint64")
                    {
                        bIsFieldNumber = true;
                    }
                    else
                    {
                        bIsFieldNumber = false;
                    }

                    if (sType == "system.datetime")
                    {
                        bIsFieldDateTime = true;
                    }
                    else
                    {
                        bIsFieldDateTime = false;
                    }

                    if (aListStructTblFromDataReader.Item[i].Unique.ToLower() == "true")
                    {
                        bIsFieldUnique = true;
                    }
                    else
                    {
                        bIsFieldUnique = false;
                    }
                }
            }
        }

        /// <summary>
        /// True when the reader structure types the field as System.DateTime, matched
        /// case-insensitively.
        /// </summary>
        public bool IsFieldDate(string aFieldName)
        {
            for (int i = 0; i < aListStructTblFromDataReader.Item.Count; i++)
            {
                if (aListStructTblFromDataReader.Item[i].FieldName.ToLower() == aFieldName.ToLower())
                {
                    string sType = aListStructTblFromDataReader.Item[i].FieldType.ToLower();
                    if (sType == "system.datetime")
                    {
                        return true;
                    }

                }
            }

            return false;
        }

        #endregion ParamValidation Functions

        /// <summary>
        /// Looks up another query by control ID. The form is searched first, then each
        /// ContentPlaceHolder directly on the form, then ContentPlaceHolders two levels down inside
        /// UpdatePanels on the form. Returns null when nothing is found. A control with that ID
        /// that is not a PxWebQuery makes the cast throw InvalidCastException.
        /// </summary>
        public PxWebQuery GetPxWebQueryFromName(string PxDataSourceIdName)
        {
            PxWebQuery aPxDataSourceGlobal;

            aPxDataSourceGlobal = (PxWebQuery)Page.Form.FindControl(PxDataSourceIdName);

            // the control may sit in a ContentPlaceHolder of a master page
            if (aPxDataSourceGlobal == null)
            {
                for (int iCount = 0; iCount < Page.Form.Controls.Count; iCount++)
                {
                    if (Page.Form.Controls[iCount] is System.Web.UI.WebControls.ContentPlaceHolder)
                    {
                        System.Web.UI.WebControls.ContentPlaceHolder cpHolder = Page.Form.Controls[iCount] as
                        System.Web.UI.WebControls.ContentPlaceHolder;
                        aPxDataSourceGlobal = (PxWebQuery)cpHolder.FindControl(PxDataSourceIdName);
                        if (aPxDataSourceGlobal != null)
                        {
                            return aPxDataSourceGlobal;
                        }
                    }

                    if (Page.Form.Controls[iCount] is System.Web.UI.UpdatePanel)
                    {
                        System.Web.UI.UpdatePanel updatePanelTemp = Page.Form.Controls[iCount] as
                        System.Web.UI.UpdatePanel;

                        for (int iCountUpdatePanel = 0; iCountUpdatePanel < updatePanelTemp.Controls.Count;
                            iCountUpdatePanel++)
                        {
                            System.Web.UI.Control cControl = updatePanelTemp.Controls[iCountUpdatePanel];

                            for (int iContent = 0; iContent < cControl.Controls.Count; iContent++)
                            {
                                if (cControl.Controls[iContent] is System.Web.UI.WebControls.ContentPlaceHolder)
                                {
                                    System.Web.UI.WebControls.ContentPlaceHolder cpHolder =
                                        cControl.Controls[iContent] as System.Web.UI.WebControls.ContentPlaceHolder;
                                    aPxDataSourceGlobal = (PxWebQuery)cpHolder.FindControl(PxDataSourceIdName);
                                    if (aPxDataSourceGlobal != null)
                                    {
                                        return aPxDataSourceGlobal;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return aPxDataSourceGlobal;
        }

        /// <summary>
        /// Hands this query back through the ref argument. RegisterLoadObjectSender subscribes this
        /// method to a PxSuperGrid, so the grid can obtain its data source on demand.
        /// </summary>
        public void LoadObjectSender(ref object ref_obj)
        {
            ref_obj = this;
        }

        public void RegisterLoadObjectSender(PxSuperGrid Sender)
        {
            Sender.LoadSenderObject += new LoadSenderObjectEventHandler(LoadObjectSender);
        }

        #region ServerName Functions
        public string ServerName
        {
            // Filled on first read from Session, falling back to the first eServerName value when
            // nothing is stored. Every read also recomputes _IdServerName, which is why OnInit
            // reads this property before any statement can be built.
            get
            {
                if (string.IsNullOrEmpty(_ServerName))
                {
                    _ServerName = LoadPropertyFromSession("ServerName");
                }

                if (string.IsNullOrEmpty(_ServerName))
                {
                    System.Array ArObject = System.Enum.GetValues(typeof(Component.SQLCoreQuery.eServerName));
                    _ServerName = ArObject.GetValue(0).ToString();
                }

                _IdServerName = GetIdServerNameFromServerName(_ServerName);

                return _ServerName;
            }
            // Accepts only names found in eServerName, compared case-insensitively; any other
            // text, such as a misspelled name, is replaced by the first value. The stored text
            // keeps the caller's casing.
            set
            {
                System.Array ArObject = System.Enum.GetValues(typeof(Component.SQLCoreQuery.eServerName));
                int iLen = ArObject.Length;
                string sTempValue;
                bool bOk = false;

                for (int i = 0; i < iLen; i++)
                {
                    sTempValue = ArObject.GetValue(i).ToString();
                    if (value.ToLower() == sTempValue.ToLower())
                    {
                        _ServerName = value;
                        _IdServerName = GetIdServerNameFromServerName(_ServerName);
                        bOk = true;
                        break;
                    }
                }

                if (bOk == false)
                {
                    _ServerName = ArObject.GetValue(0).ToString();
                    _IdServerName = GetIdServerNameFromServerName(_ServerName);
                }

                SavePropertyToSession("ServerName", _ServerName);
            }
        }

        /// <summary>
        /// Returns the position of the matching name among the eServerNameFull values, compared
        /// case-insensitively, or -1 when none matches.
        /// </summary>
        private Int32 GetIdServerNameFromServerName(string sServerName)
        {
            System.Array ArObject = System.Enum.GetValues(typeof(Component.SQLCoreQuery.eServerNameFull));
            string sTemp;
            Int32 iId = -1;

            for (int i = 0; i < ArObject.Length; i++)
            {
                sTemp = ArObject.GetValue(i).ToString();
                if (sServerName.ToLower() == sTemp.ToLower())
                {
                    iId = i;
                    break;
                }
            }

            return iId;
        }

        /// <summary>
        /// Same search as GetIdServerNameFromServerName but starting from 0, so an unknown name
        /// gives 0 here instead of -1. GetParameterPrefix relies on it.
        /// </summary>
        private Int32 IdServerName
        {
            get
            {
                string sTemp = "";
                _IdServerName = 0;

                _ServerName = this.ServerName;
                System.Array ArObject = System.Enum.GetValues(typeof(Component.SQLCoreQuery.eServerNameFull));

                for (int i = 0; i < ArObject.Length; i++)
                {
                    sTemp = ArObject.GetValue(i).ToString();
                    if (_ServerName.ToLower() == sTemp.ToLower())
                    {
                        _IdServerName = i;
                        break;
                    }
                }

                return _IdServerName;
            }
        }

        #endregion

        #region ValidPlus Functions

        /// <summary>
        /// Written by Open and by RefreshDataAsInterval; a missing entry reads as
        /// DateTime.MinValue.
        /// </summary>
        private DateTime LastQueryRefresh
        {
            get { return LoadDatePropertyFromSession("_LastQueryRefresh"); }
            set { SavePropertyToSession("_LastQueryRefresh", value); }
        }

        /// <summary>
        /// -1 marks "not loaded yet" for this instance; the getter fills it from Session on first
        /// use.
        /// </summary>
        private int _IntervalQueryRefresh = -1;

        /// <summary>
        /// Seconds between timed refreshes. It is 120 when nothing is stored, and that default is
        /// not written back to Session.
        /// </summary>
        public int IntervalQueryRefresh
        {
            get
            {
                if (_IntervalQueryRefresh == -1)
                {
                    string sTemp = LoadPropertyFromSession("_IntervalQueryRefresh");
                    if (string.IsNullOrEmpty(sTemp))
                    {
                        _IntervalQueryRefresh = 120;
                        return _IntervalQueryRefresh;
                    }
                    else
                    {
                        _IntervalQueryRefresh = Convert.ToInt32(sTemp);
                        return Convert.ToInt32(sTemp);
                    }
                }
                else
                    return _IntervalQueryRefresh;
            }
            set
            {
                _IntervalQueryRefresh = value;
                SavePropertyToSession("_IntervalQueryRefresh", _IntervalQueryRefresh.ToString());
            }
        }

        /// <summary>
        /// Reloads the rows when AutomaticRefresh is on, no edit or insert is pending, and more
        /// than IntervalQueryRefresh seconds have passed since the last refresh. With 120, a
        /// refresh 150 s ago triggers a reload, while 90 s does nothing. The current key is
        /// remembered and found again after the reload, falling back to the first row. A stored
        /// time of MinValue gives an interval of 0 and never triggers.
        /// </summary>
        public void RefreshDataAsInterval()
        {
            DateTime dtTemp = LastQueryRefresh;

            double dInterval = 0;
            dtTemp = this.LastQueryRefresh;
            if (dtTemp != DateTime.MinValue)
            {
                TimeSpan ts = DateTime.Now - dtTemp;
                dInterval = ts.TotalSeconds;
            }
            else
                dInterval = 0;

            if (this.AutomaticRefresh == true)
            {
                if ((StateQuery != eStateQuery.sqEdit) && (StateQuery != eStateQuery.sqInsert))
                {
                    if (dInterval > IntervalQueryRefresh)
                    {
                        int iPK = -1;

                        // The current key must convert to Int32, because FindByIdPK is called with
                        // the integer form after the reload.
                        if (Count != 0)
                            iPK = Convert.ToInt32(this.Fields[PK_Name]);

                        ReOpen();

                        if ((Count != 0) && (iPK != -1))
                        {
                            if (this.FindByIdPK(iPK) == -1)
                            {
                                if (Count != 0)
                                {
                                    this.ItemIndex = 0;
                                }
                            }
                        }
                        else
                        {
                            if (Count != 0)
                            {
                                this.ItemIndex = 0;
                            }
                        }

                        // Restarts the interval from now, after the reload and the repositioning.
                        LastQueryRefresh = DateTime.Now;
                    }
                }
            }
        }

        /// <summary>
        /// Off when never set, so timed refresh happens only for queries that turn it on.
        /// </summary>
        public bool AutomaticRefresh
        {
            get
            {
                return LoadBoolPropertyFromSession("AutomaticRefresh");
            }
            set
            {
                SavePropertyToSession("AutomaticRefresh", value);
            }
        }

        /// <summary>
        /// Returns a fixed version text followed by the current ServerName, so reading it also
        /// refreshes the server name fields.
        /// </summary>
        public string Version
        {
            get
            {
                return "v.1.70.01 for " + ServerName;
            }
        }
        #endregion
    }
}
