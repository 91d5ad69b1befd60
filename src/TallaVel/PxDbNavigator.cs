/*
 * A composite web control that shows a row of image buttons to move through and edit the records
 * of a PxWebQuery, which it finds on the page by ID. CreateChildControls builds one ImageButton
 * for each letter in PxVisibleButtons. A click on a child button bubbles up through OnBubbleEvent,
 * which raises Click; the constructor has wired Click to PxDbNavig_Click, which turns the button's
 * CommandArgument into a call on the query. At render time SetEnableButtons works out from the
 * query's state which letters are allowed, and Render draws each visible button, disabling any
 * that is not allowed. The settings live in ViewState, so they survive postbacks.
 */
using System;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace TallaVel
{
    public class PxDbNavigator : System.Web.UI.WebControls.CompositeControl
    {
        public PxDbNavigator()
        {
            // By default only the four navigation buttons are shown; because the setter
            // upper-cases, letters given in lower case later still match.
            this.PxVisibleButtons = "FRNL";
            // Multicast delegates run in subscription order, so this handler acts on the query
            // before any handler the page adds later.
            this.Click += new System.EventHandler(PxDbNavig_Click);
        }

        /// <summary>
        /// Each button sends one of these names as its CommandArgument via ToString, and
        /// PxDbNavig_Click compares the received string against the same names.
        /// </summary>
        public enum dbNavigButtonState
        {
            nbFirst,
            nbPrior,
            nbNext,
            nbLast,
            nbInsert,
            nbEdit,
            nbDelete,
            nbPost,
            nbCancel,
            nbRefresh
        }

        /// <summary>
        /// rfSoft refreshes through ReOpen, while rfHard calls Close(true) then Open; RefreshType
        /// falls back to rfSoft when unset.
        /// </summary>
        public enum dbRefreshType
        {
            rfHard,
            rfSoft
        }

        /// <summary>
        /// Raised by OnClick whenever a child button's "Click" command bubbles up; the event args
        /// are the button's CommandEventArgs.
        /// </summary>
        public event EventHandler Click;       
        private ImageButton btnFirst = null;
        private ImageButton btnPrior = null;
        private ImageButton btnNext = null;
        private ImageButton btnLast = null;
        private ImageButton btnInsert = null;
        private ImageButton btnEdit = null;
        private ImageButton btnDelete = null;
        private ImageButton btnPost = null;
        private ImageButton btnCancel = null;
        private ImageButton btnRefresh = null;
        /// <summary>
        /// Holds the letters of the buttons currently allowed, rebuilt by SetEnableButtons on each
        /// render. It stays empty when no data source name is set, and then Render disables every
        /// visible button.
        /// </summary>
        private string EnableButtons = string.Empty;

        /// <summary>
        /// Does nothing unless PxDataSourceIdName is set. Otherwise it resolves the query and calls
        /// RefreshDataAsInterval for every command, then performs the one action whose enum name
        /// equals the CommandArgument.
        /// </summary>
        private void PxDbNavig_Click(object sender, EventArgs e)
        {
            if (PxDataSourceIdName != string.Empty)
            {
                PxWebQuery query = GetPxWebQueryFromName(PxDataSourceIdName);
                query.RefreshDataAsInterval();                
                CommandEventArgs ce = e as CommandEventArgs;
                // The enum names are distinct, so at most one of the following comparisons
                // matches; an unknown argument runs no action.
                string val = ce.CommandArgument.ToString();
                if (val == dbNavigButtonState.nbFirst.ToString()) query.First();
                if (val == dbNavigButtonState.nbPrior.ToString()) query.Prior();
                if (val == dbNavigButtonState.nbNext.ToString()) query.Next();
                if (val == dbNavigButtonState.nbLast.ToString()) query.Last();
                if (val == dbNavigButtonState.nbInsert.ToString()) query.Insert();
                if (val == dbNavigButtonState.nbEdit.ToString()) query.Edit();
                if (val == dbNavigButtonState.nbDelete.ToString()) query.Delete();
                if (val == dbNavigButtonState.nbPost.ToString()) query.Post();
                if (val == dbNavigButtonState.nbCancel.ToString()) query.Cancel();
                // Refresh is the only command whose effect depends on RefreshType.
                if (val == dbNavigButtonState.nbRefresh.ToString())
                {
                    if(this.RefreshType == dbRefreshType.rfSoft) query.ReOpen();
                    else
                    {
                        query.Close(true);
                        query.Open(); 
                    }   
                }
            }
        }

        /// <summary>
        /// Click is non-null from construction on, because the constructor subscribes
        /// PxDbNavig_Click; the check covers a handler list emptied by removal.
        /// </summary>
        protected virtual void OnClick(EventArgs e)
        {
            if (Click != null)
            {
                Click(this, e);
            }
        }

        /// <summary>
        /// Every child button uses CommandName "Click", so their commands are handled here.
        /// Returning true stops further bubbling, while any other event returns false and keeps
        /// travelling up to parent controls.
        /// </summary>
        protected override bool OnBubbleEvent(object source, EventArgs args)
        {
            CommandEventArgs ce = args as CommandEventArgs;
            if (ce != null)
            {
                if (ce.CommandName == "Click")
                {
                    OnClick(args);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Membership is tested with IndexOf, so order and repeats do not matter: "NF" and "FFN"
        /// both show First and Next, always in the fixed order F R N L I E D P C H. An unset value
        /// reads as empty, which creates no buttons.
        /// </summary>
        public string PxVisibleButtons
        {
            get {
                string v = (string)this.ViewState["PxVisibleButtons"];
                if (v == null) { return string.Empty; }
                return v; 
            }
            set { this.ViewState["PxVisibleButtons"] = value.ToUpper(); }
        }

        /// <summary>
        /// An alias that reads and writes the same ViewState entry as PxVisibleButtons.
        /// </summary>
        public string VisibleButtons
        {
            get { return PxVisibleButtons; }
            set { PxVisibleButtons = value; }
        }
                    
        public dbRefreshType RefreshType
        {
            get
            {
                if (this.ViewState["RefreshType"] != null)
                {
                    return (dbRefreshType)this.ViewState["RefreshType"];
                }
                else { return dbRefreshType.rfSoft; }
            }
            set
            {
                this.ViewState["RefreshType"] = value;
            }
        }

        /// <summary>
        /// Buttons are built from the current PxVisibleButtons. A letter added after this point has
        /// no button to render, because Render skips null fields, while a letter removed later
        /// hides its button.
        /// </summary>
        protected override void CreateChildControls()
        {
           CreateCompo();
           base.CreateChildControls();
        }

        /// <summary>
        /// Gives 26 pixels per distinct visible letter plus 4. For example, "FRNL" gives 4 * 26 + 4
        /// = 108, and "FFRN" counts F once and gives 3 * 26 + 4 = 82.
        /// </summary>
        private int CountWidthNavig()
        {
                int widtBtnNavig = 0;
                if (PxVisibleButtons.IndexOf("F") != -1) widtBtnNavig += 1;
                if (PxVisibleButtons.IndexOf("R") != -1) widtBtnNavig += 1;
                if (PxVisibleButtons.IndexOf("N") != -1) widtBtnNavig += 1;
                if (PxVisibleButtons.IndexOf("L") != -1) widtBtnNavig += 1;
                if (PxVisibleButtons.IndexOf("I") != -1) widtBtnNavig += 1;
                if (PxVisibleButtons.IndexOf("E") != -1) widtBtnNavig += 1;
                if (PxVisibleButtons.IndexOf("D") != -1) widtBtnNavig += 1;
                if (PxVisibleButtons.IndexOf("P") != -1) widtBtnNavig += 1;
                if (PxVisibleButtons.IndexOf("C") != -1) widtBtnNavig += 1;
                if (PxVisibleButtons.IndexOf("H") != -1) widtBtnNavig += 1;
                return widtBtnNavig * 26 + 4;
        }
        
        /// <summary>
        /// SetEnableButtons must run first so that EnableButtons reflects the query's state at
        /// render time rather than at creation time.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            SetEnableButtons();
            if (AddTable == true)
            {
                // The table is 26 pixels high and as wide as CountWidthNavig gives for the visible
                // buttons.
                LiteralControl tabStart = new LiteralControl(string.Format(
                    "<table style='border-collapse: collapse;' height={0} width={1}><tr><td>", 26, CountWidthNavig()));
                tabStart.RenderControl(writer);
            }  

            // Each block renders a button only if it was created and its letter is still visible.
            // A button whose letter is missing from EnableButtons is disabled and swapped to its
            // "d_" image; since buttons are rebuilt each request with the normal image and have
            // view state off, this change lasts only for the current render.
            if (btnFirst != null)
            {
                if (PxVisibleButtons.IndexOf("F") != -1)
                {
                    if (EnableButtons.IndexOf("F") == -1) { btnFirst.Enabled = false;
                        btnFirst.ImageUrl = "~/images/DbNavig/d_first.png"; }
                    btnFirst.RenderControl(writer);
                }
                
            }
            if (btnPrior != null)
            {
                if (PxVisibleButtons.IndexOf("R") != -1)
                {
                    if (EnableButtons.IndexOf("R") == -1) { btnPrior.Enabled = false;
                        btnPrior.ImageUrl = "~/images/DbNavig/d_previous.png"; }
                    btnPrior.RenderControl(writer);
                }
                
            }
            if (btnNext != null)
            {
                if (PxVisibleButtons.IndexOf("N") != -1)
                {
                    if (EnableButtons.IndexOf("N") == -1) { btnNext.Enabled = false;
                        btnNext.ImageUrl = "~/images/DbNavig/d_next.png"; }
                    btnNext.RenderControl(writer);
                }
            }
            if (btnLast != null)
            {
                if (PxVisibleButtons.IndexOf("L") != -1)
                {
                    if (EnableButtons.IndexOf("L") == -1) { btnLast.Enabled = false;
                        btnLast.ImageUrl = "~/images/DbNavig/d_last.png"; }
                    btnLast.RenderControl(writer);
                }
            }
            if (btnInsert != null)
            {
                if (PxVisibleButtons.IndexOf("I") != -1)
                {
                    if (EnableButtons.IndexOf("I") == -1) { btnInsert.Enabled = false;
                        btnInsert.ImageUrl = "~/images/DbNavig/d_insert.png"; }
                    btnInsert.RenderControl(writer);
                }
            }
            if (btnEdit != null)
            {
                if (PxVisibleButtons.IndexOf("E") != -1)
                {
                    if (EnableButtons.IndexOf("E") == -1) { btnEdit.Enabled = false;
                        btnEdit.ImageUrl = "~/images/DbNavig/d_edit.png"; }
                    btnEdit.RenderControl(writer);
                }
            }
            if (btnDelete != null)
            {
                if (PxVisibleButtons.IndexOf("D") != -1)
                {
                    if (EnableButtons.IndexOf("D") == -1) { btnDelete.Enabled = false;
                        btnDelete.ImageUrl = "~/images/DbNavig/d_delete.png"; }
                    btnDelete.RenderControl(writer);
                }
            }
            if (btnPost != null)
            {
                if (PxVisibleButtons.IndexOf("P") != -1)
                {
                    if (EnableButtons.IndexOf("P") == -1) { btnPost.Enabled = false;
                        btnPost.ImageUrl = "~/images/DbNavig/d_post.png"; }
                    btnPost.RenderControl(writer);
                }
            }
            if (btnCancel != null)
            {
                if (PxVisibleButtons.IndexOf("C") != -1)
                {
                    if (EnableButtons.IndexOf("C") == -1) { btnCancel.Enabled = false;
                        btnCancel.ImageUrl = "~/images/DbNavig/d_cancel.png"; }
                    btnCancel.RenderControl(writer);
                }
            }
            if (btnRefresh != null)
            {
                if (PxVisibleButtons.IndexOf("H") != -1)
                {
                    if (EnableButtons.IndexOf("H") == -1) { btnRefresh.Enabled = false;
                        btnRefresh.ImageUrl = "~/images/DbNavig/d_refresh.png"; }
                    btnRefresh.RenderControl(writer);
                }
            }
            // Only the closing table tag is written to end the wrapper.
            if (AddTable == true)
            {
                LiteralControl tabStop = new LiteralControl("</table>");
                tabStop.RenderControl(writer);
            }
        }

        /// <summary>
        /// Builds EnableButtons from the query in layered steps, where each later step only
        /// switches buttons off. For example, in browse state with 5 rows at RelItemIndex 4 and an
        /// active query, First, Prior, Insert, Edit and Delete stay on, Next and Last go off, and
        /// the result is "FRIEDH".
        /// </summary>
        private void SetEnableButtons()
        {
            if (PxDataSourceIdName != string.Empty)
            {
                // A name that matches no control yields null here.
                PxWebQuery query = GetPxWebQueryFromName(PxDataSourceIdName);
                bool btfirst = false;
                bool btPrior = false;
                bool btNext = false;
                bool btLast = false;
                bool btInsert = false;
                bool btEdit = false;
                bool btDelete = false;
                bool btPost = false;
                bool btCancel = false;
                bool btRefresh = false;
                // Refresh follows only query.Active; none of the later steps, including the
                // disabled-control step, switch it off.
                if (query.Active == true) btRefresh = true;
                else btRefresh = false;
                // While a record is being edited or inserted, only Post and Cancel (and Refresh
                // when active) are allowed.
                if (((query.StateQuery == PxWebQuery.eStateQuery.sqEdit)) || (query.StateQuery == PxWebQuery.eStateQuery.sqInsert))
                {
                    btfirst = false;
                    btPrior = false;
                    btNext = false;
                    btLast = false;
                    btInsert = false;
                    btEdit = false;
                    btDelete = false;
                    btPost = true;
                    btCancel = true;
                }
                else
                {
                    btfirst = true;
                    btPrior = true;
                    btNext = true;
                    btLast = true;
                    btInsert = true;
                    btEdit = true;
                    btDelete = true;
                    btPost = false;
                    btCancel = false;
                    // At the first row, moving back is meaningless, so First and Prior are
                    // switched off.
                    if (query.RelItemIndex == 0)
                    {
                        btfirst = false;
                        btPrior = false;
                    }                    
                    // The last row is judged against the DataSource's DefaultView count; with a
                    // single row, RelItemIndex 0 meets both this condition and the one above.
                    if (query.RelItemIndex == query.DataSource().DefaultView.Count - 1)
                    {
                        btNext = false;
                        btLast = false;
                    }
                }
                // An empty query can neither navigate nor delete, whatever its state; Insert,
                // Post, Cancel and Refresh keep their earlier values.
                if (query.Count == 0)
                {
                    btfirst = false;
                    btPrior = false;
                    btNext = false;
                    btLast = false;
                    btDelete = false;
                }
                // With exactly one row, all four navigation buttons are off, even if RelItemIndex
                // did not match either end.
                if (query.Count == 1)
                {
                    btfirst = false;
                    btPrior = false;
                    btNext = false;
                    btLast = false;
                }
                // A disabled navigator blocks every action except Refresh.
                if (this.Enabled == false)
                {
                    btfirst = false;
                    btPrior = false;
                    btNext = false;
                    btLast = false;
                    btInsert = false;
                    btEdit = false;
                    btDelete = false;
                    btPost = false;
                    btCancel = false;
                }

                // Letters are appended in the fixed button order, although Render only tests
                // membership.
                StringBuilder sb = new StringBuilder();
                if (btfirst == true) sb.Append("F");
                if (btPrior == true) sb.Append("R");
                if (btNext == true) sb.Append("N");
                if (btLast == true) sb.Append("L");
                if (btInsert == true) sb.Append("I");
                if (btEdit == true) sb.Append("E");
                if (btDelete == true) sb.Append("D");
                if (btPost == true) sb.Append("P");
                if (btCancel == true) sb.Append("C");
                if (btRefresh == true) sb.Append("H");
                EnableButtons = sb.ToString();
            }
        }


        /// <summary>
        /// Each visible letter gets its own ImageButton with CommandName "Click", its enum name as
        /// CommandArgument, its normal image and view state off. Only btnFirst is given an explicit
        /// ID; the others rely on automatically generated IDs, which depend on the order in which
        /// they are added.
        /// </summary>
        private void CreateCompo()
        {
            if (PxVisibleButtons.IndexOf("F") != -1)
            {
                this.btnFirst = new ImageButton();
                this.btnFirst.CommandName = "Click";
                this.btnFirst.CommandArgument = dbNavigButtonState.nbFirst.ToString();            
                this.btnFirst.ImageUrl = "~/images/DbNavig/first.png";
                this.btnFirst.ToolTip = "First";
                this.btnFirst.EnableViewState = false;
                this.btnFirst.ID = "btnFirst";
                Controls.Add(btnFirst);
            }
            if (PxVisibleButtons.IndexOf("R") != -1)
            {
                this.btnPrior = new ImageButton();
                this.btnPrior.CommandName = "Click";
                this.btnPrior.CommandArgument = dbNavigButtonState.nbPrior.ToString();
                this.btnPrior.ImageUrl = "~/images/DbNavig/previous.png";
                this.btnPrior.ToolTip = "Prior";
                this.btnPrior.EnableViewState = false;
                Controls.Add(btnPrior);
            }
            if (PxVisibleButtons.IndexOf("N") != -1)
            {
                this.btnNext = new ImageButton();
                this.btnNext.CommandName = "Click";
                this.btnNext.CommandArgument = dbNavigButtonState.nbNext.ToString();
                this.btnNext.ImageUrl = "~/images/DbNavig/next.png";
                this.btnNext.ToolTip = "Next";
                this.btnNext.EnableViewState = false;
                Controls.Add(btnNext);
            }
            if (PxVisibleButtons.IndexOf("L") != -1)
            {
                this.btnLast = new ImageButton();
                this.btnLast.CommandName = "Click";
                this.btnLast.CommandArgument = dbNavigButtonState.nbLast.ToString();
                this.btnLast.ImageUrl = "~/images/DbNavig/last.png";
                this.btnLast.ToolTip = "Last";
                this.btnLast.EnableViewState = false;
                Controls.Add(btnLast);
            }
            if (PxVisibleButtons.IndexOf("I") != -1)
            {
                this.btnInsert = new ImageButton();
                this.btnInsert.CommandName = "Click";
                this.btnInsert.CommandArgument = dbNavigButtonState.nbInsert.ToString();
                this.btnInsert.ImageUrl = "~/images/DbNavig/insert.png";
                this.btnInsert.ToolTip = "Insert";
                this.btnInsert.EnableViewState = false;
                Controls.Add(btnInsert);
            }
            if (PxVisibleButtons.IndexOf("E") != -1)
            {
                this.btnEdit = new ImageButton();
                this.btnEdit.CommandName = "Click";
                this.btnEdit.CommandArgument = dbNavigButtonState.nbEdit.ToString();
                this.btnEdit.ImageUrl = "~/images/DbNavig/edit.png";
                this.btnEdit.ToolTip = "Edit";
                this.btnEdit.EnableViewState = false;
                Controls.Add(btnEdit);
            }
            if (PxVisibleButtons.IndexOf("D") != -1)
            {
                // The text looked up by PxCulture.GetText becomes the Delete button's
                // OnClientClick, which is emitted as client-side script and runs before the
                // postback.
                string mess = string.Empty;
                mess = PxCulture.GetText("sDeleteDialogText");
                this.btnDelete = new ImageButton();
                this.btnDelete.CommandName = "Click";
                this.btnDelete.CommandArgument = dbNavigButtonState.nbDelete.ToString();
                this.btnDelete.OnClientClick = mess;
                this.btnDelete.ImageUrl = "~/images/DbNavig/delete.png";
                this.btnDelete.ToolTip = "Delete";
                this.btnDelete.EnableViewState = false;
                Controls.Add(btnDelete);
            }
            if (PxVisibleButtons.IndexOf("P") != -1)
            {
                this.btnPost = new ImageButton();
                this.btnPost.CommandName = "Click";
                this.btnPost.CommandArgument = dbNavigButtonState.nbPost.ToString();
                this.btnPost.ImageUrl = "~/images/DbNavig/post.png";
                this.btnPost.ToolTip = "Post";
                this.btnPost.EnableViewState = false;
                Controls.Add(btnPost);
            }
            if (PxVisibleButtons.IndexOf("C") != -1)
            {
                this.btnCancel = new ImageButton();
                this.btnCancel.CommandName = "Click";
                this.btnCancel.CommandArgument = dbNavigButtonState.nbCancel.ToString();
                this.btnCancel.ImageUrl = "~/images/DbNavig/cancel.png";
                this.btnCancel.ToolTip = "Cancel";
                this.btnCancel.EnableViewState = false;
                Controls.Add(btnCancel);
            }
            if (PxVisibleButtons.IndexOf("H") != -1)
            {
                this.btnRefresh = new ImageButton();
                this.btnRefresh.CommandName = "Click";
                this.btnRefresh.CommandArgument = dbNavigButtonState.nbRefresh.ToString();
                this.btnRefresh.ImageUrl = "~/images/DbNavig/refresh.png";
                this.btnRefresh.ToolTip = "Refresh";
                this.btnRefresh.EnableViewState = false;
                Controls.Add(btnRefresh);
            }
        }

        /// <summary>
        /// Holds the ID of the PxWebQuery to control. While it is empty, clicks are ignored and
        /// every button renders disabled.
        /// </summary>
        public string PxDataSourceIdName
        {
            get
            {
                string v = (string)ViewState["PxDataSourceIdName"];
                if (v == null)
                {
                    return string.Empty;
                }

                return v;
            }
            set
            {
                ViewState["PxDataSourceIdName"] = value;
            }
        }

        /// <summary>
        /// Defaults to false, in which case the buttons are written without a surrounding table.
        /// </summary>
        public bool AddTable
        {
            get
            {
                if (ViewState["AddTable"] == null)
                {
                    return false;
                }

                return (bool)ViewState["AddTable"];
            }
            set
            {
                ViewState["AddTable"] = value;
            }
        }

        /// <summary>
        /// Write-only. It stores the query's ID only when no name is set yet, so a name given
        /// explicitly, or by an earlier assignment, is kept.
        /// </summary>
        public PxWebQuery PxDataSource
        {
            set
            {
                if (PxDataSourceIdName == string.Empty)
                {
                    PxDataSourceIdName = value.ID;
                }
            }
        }

        /// <summary>
        /// Uses its parameter, which shadows the property of the same name. It first searches the
        /// form's naming container, then each ContentPlaceHolder that is a direct child of the
        /// form, then ContentPlaceHolders that are grandchildren of an UpdatePanel directly inside
        /// the form. It returns the first match, or null if none is found. A control with the ID
        /// that is not a PxWebQuery makes the cast throw InvalidCastException.
        /// </summary>
        public PxWebQuery GetPxWebQueryFromName(string PxDataSourceIdName)
        {
            PxWebQuery web = (PxWebQuery)this.Page.Form.FindControl(PxDataSourceIdName);
            if (web == null)
            {
                // FindControl does not look inside child naming containers such as
                // ContentPlaceHolder, so these are searched one by one.
                for (int i = 0; i < this.Page.Form.Controls.Count; i++)
                {
                    if (this.Page.Form.Controls[i] is ContentPlaceHolder)
                    {
                        ContentPlaceHolder cph = (ContentPlaceHolder)this.Page.Form.Controls[i];
                        web = (PxWebQuery)cph.FindControl(PxDataSourceIdName);
                        if (web != null)
                        {
                            return web;
                        }
                    }
                    if (this.Page.Form.Controls[i] is UpdatePanel)
                    {
                        UpdatePanel up = (UpdatePanel)this.Page.Form.Controls[i];
                        // Only two levels under each UpdatePanel are examined: its children, then
                        // their children, for a ContentPlaceHolder.
                        for (int j = 0; j < up.Controls.Count; j++)
                        {
                            System.Web.UI.Control contr = up.Controls[j];
                            for (int k = 0; k < contr.Controls.Count; k++)
                            {
                                if (contr.Controls[k] is ContentPlaceHolder)
                                {
                                    ContentPlaceHolder cph = (ContentPlaceHolder)contr.Controls[k];
                                    web = (PxWebQuery)cph.FindControl(PxDataSourceIdName);
                                    if (web != null)
                                    {
                                        return web;
                                    }
                                }
                            }
                        }
                    }   
                }
            }
            return web;
        }
    }
}
