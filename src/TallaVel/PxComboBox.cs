/*
 * A drop-down list web control that draws a caption label, the list, an optional button and a
 * right-hand label, optionally wrapped in table-row markup. It binds to a PxWebQuery, found on the
 * page by the ID kept in view state, and fills its items from that query's parameter lists.
 * Through the query's events it validates the choice before posting, writes the chosen key or
 * value back into the query's field, and reloads its read-only state and items when the query
 * changes state. Most settings live in ViewState so they survive postbacks. The layout flags and
 * validation message are plain fields and must be set on every request. A posted button raises
 * Click and then Command.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Drawing;

[assembly: TagPrefix("TallaVel", "TallaVel")]

namespace TallaVel
{
    [ToolboxData("<{0}:PxComboBox runat=server></{0}:PxComboBox>")]
    public class PxComboBox : DropDownList, IPostBackEventHandler
    {
        /// <summary>
        /// Child controls are built in CreateChildControls and are null before it runs, which is
        /// why the Caption, RCaption and ButtonText setters check them before writing through.
        /// </summary>
        private Label fLabel = null;
        private Label fRLabel = null;
        private Button fButton = null;
        public string CaptionCssClass = "";
        /// <summary>
        /// Only used when AddTableRow is false: the caption then ends with "&lt;br&gt;" instead of
        /// non-breaking spaces, which puts it above the list.
        /// </summary>
        public bool CaptionOnTop = false;
        /// <summary>
        /// Set only by value_BeforeValidPost. In the table layout, a non-empty message wraps the
        /// list in a nested table and shows the message in red in place of RCaption.
        /// </summary>
        public string ValidError = String.Empty; // ukladam chybu v OnBeforeValidPost kvoli stateQuery in 2 postBack je 
        // ViewState na clientovi (eStateQuery.sqNothing = 0) -  na serveri by som musel ukladat do ViewState

        private static readonly object EventClick = new object();
        /// <summary>
        /// Key under which Command handlers are stored in the control's Events list; OnCommand
        /// reads them back with the same key.
        /// </summary>
        private static readonly Object EventCommand = new object();

        /// <summary>
        /// True only while Refresh runs. It lets LoadDataFromPxWebQuery reload even on a postback
        /// in insert or edit state.
        /// </summary>
        private bool bRefresh = false;


        /// <summary>
        /// These layout flags are read only by Render's table branch and are not kept in view
        /// state. TableBegin opens a "&lt;table&gt;" and gives a 180px label cell when CaptionWidth
        /// is 0. TableEnd closes the table. AddTdToLabel skips the trailing cells. AddOnlyTdToLabel
        /// also skips the row start.
        /// </summary>
        public bool TableBegin = false;
        public bool TableEnd = false;
        public bool AddTdToLabel = false;
        public bool AddOnlyTdToLabel = false;

        /// <summary>
        /// VisibleLabel has to be set explicitly because its getter returns false when unset.
        /// AutoPostBack is switched off so that changing the selection does not post the page by
        /// itself.
        /// </summary>
        public PxComboBox()
        {
            if (Caption == null)
                Caption = "Caption: ";
            if (Text == null)
                Text = "Text";
            this.VisibleLabel = true;
            this.AutoPostBack = false;
        }

        /// <summary>
        /// Konštruktor
        /// </summary>
        /// <param name="sCaption"></param>
        /// <param name="sText"></param>
        public PxComboBox(string sCaption, string sText)
        {
            this.Caption = sCaption;
            this.Text = sText;
            this.VisibleLabel = true;
            this.AutoPostBack = false;
        }
        /// <summary>
        /// Konštruktor
        /// </summary>
        /// <param name="sCaption"></param>
        /// <param name="sText"></param>
        /// <param name="bAddTableRow"></param>
        public PxComboBox(string sCaption, string sText, bool bAddTableRow)
        {
            this.Caption = sCaption;
            this.Text = sText;
            // The AddTableRow setter rewrites Caption to refresh the label, but fLabel does not
            // exist yet here, so only the stored values change.
            this.AddTableRow = bAddTableRow;
            this.VisibleLabel = true;
            this.AutoPostBack = false;
        }

        /// <summary>
        /// Konštruktor
        /// </summary>
        /// <param name="sCaption"></param>
        /// <param name="sText"></param>
        /// <param name="bAddTableRow"></param>
        /// <param name="bTableBegin"></param>
        /// <param name="bTableEnd"></param>
        public PxComboBox(string sCaption, string sText, bool bAddTableRow, bool bTableBegin, bool bTableEnd)
        {
            this.Caption = sCaption;
            this.Text = sText;
            this.AddTableRow = bAddTableRow;
            this.TableBegin = bTableBegin;
            this.TableEnd = bTableEnd;
            this.VisibleLabel = true;
            this.AutoPostBack = false;
        }
        /// <summary>
        /// Konštruktor
        /// </summary>
        /// <param name="sCaption"></param>
        /// <param name="sText"></param>
        /// <param name="bAddTableRow"></param>
        /// <param name="bTableBegin"></param>
        /// <param name="bTableEnd"></param>
        /// <param name="sButtonText"></param>
        public PxComboBox(string sCaption, string sText, bool bAddTableRow, bool bTableBegin, bool bTableEnd, string sButtonText)
        {
            this.Caption = sCaption;
            this.Text = sText;
            this.AddTableRow = bAddTableRow;
            this.TableBegin = bTableBegin;
            this.TableEnd = bTableEnd;
            // A non-empty ButtonText also turns VisibleButton on, which in turn forces
            // AutoPostBack off.
            this.ButtonText = sButtonText;
            this.VisibleLabel = true;
            this.AutoPostBack = false;
        }

        protected override void CreateChildControls()
        {
            // Data is loaded first, so ReadOnly and a caption taken from the query column are
            // already in place when the label text is built below.
            LoadDataFromPxWebQuery();

            this.fLabel = new Label();
            // Label IDs are derived from UniqueID so that each instance gets distinct child IDs.
            // View state is off because Render sets the label texts again on every request.
            this.fLabel.ID = "lbl" + this.UniqueID;
            this.fLabel.EnableViewState = false;

            this.fRLabel = new Label();
            this.fRLabel.ID = "lblR" + this.UniqueID;
            this.fRLabel.EnableViewState = false;

            // The caption suffix follows the same rule as the Caption setter: non-breaking spaces
            // for table rows or inline layout, and a line break when CaptionOnTop is set outside a
            // table row.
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
            fLabel.Font.Bold = false;

            // A CssClass of "combo" gives the labels "combo-label" and "combo-rlabel". Without a
            // CssClass, the inline font and border below are applied instead.
            if (!String.IsNullOrEmpty(CssClass))
                this.fLabel.CssClass = CssClass + "-label";

            if (!String.IsNullOrEmpty(CssClass))
                this.fRLabel.CssClass = CssClass + "-rlabel";


            if (String.IsNullOrEmpty(CssClass))
            {
                this.Font.Name = "verdana";
                this.Font.Size = FontUnit.XSmall;
                this.Style["Border"] = "solid 1px #7f9db9";
            }


            fButton = new Button(); // also when ButtonText or VisibleButton turns it on later
            // RaisePostBackEvent looks for this same "pxbtn" + UniqueID + "_EEE" pattern among the
            // posted form fields.
            fButton.ID = "pxbtn" + this.UniqueID + "_EEE";
            fButton.Text = ButtonText;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Without a CssClass, the background is white except for an enabled list marked
            // ReadOnly, which turns beige; this choice is made before Enabled is overwritten
            // below.
            if (String.IsNullOrEmpty(CssClass))
            {
                if (!this.Enabled)
                {
                    this.BackColor = Color.White;
                }
                else
                {
                    if (!ReadOnly)
                        this.BackColor = Color.White;
                    else
                        this.BackColor = Color.Beige;
                }
            }

            if (VisibleButton)
                this.fButton.Enabled = !ReadOnly;

            // A ReadOnly list is rendered disabled, and so is its button when shown, so the
            // browser does not let the user change it.
            this.Enabled = !ReadOnly;

            if (AddTableRow || AddTdToLabel || AddOnlyTdToLabel)
            {
                string s = String.Empty;

                // CaptionWidth 150 gives "style='width:150px;vertical-align:middle'"; 0 leaves the
                // style empty unless TableBegin supplies the 180px default.
                if (CaptionWidth != 0)
                    s = String.Format("style='width:{0}px;vertical-align:middle'", CaptionWidth);



                if (String.IsNullOrEmpty(s) && this.TableBegin)
                    s = String.Format("style='width:{0}px;vertical-align:middle'", 180);

                LiteralControl lcRowBegin;
                // The label cell's align attribute is taken from PxEdit.AlignString at the integer
                // value of AlignLabel.
                if (this.TableBegin)
                    lcRowBegin = new LiteralControl(String.Format("<table><tr><td align={0} " + s + ">", PxEdit.AlignString[(int)AlignLabel])); //AlignLabel
                else
                    lcRowBegin = new LiteralControl(String.Format("<tr><td align={0} " + s + ">", PxEdit.AlignString[(int)AlignLabel])); //AlignLabel

                // With AddOnlyTdToLabel, the table and row start are left to the surrounding
                // markup, and only the label and the following cells are written.
                if (!this.AddOnlyTdToLabel)
                    lcRowBegin.RenderControl(writer);

                if (this.VisibleLabel)
                {
                    this.fLabel.RenderControl(writer);
                }


                // The list, the button and any message or RCaption go into this second cell after
                // the label.
                LiteralControl lcTdFirst = new LiteralControl("<td style='vertical-align:middle'>");
                lcTdFirst.RenderControl(writer);

                // A validation message wraps the list in a one-row nested table, so the red
                // message can sit in its own cell to the right; the "</table>" at 352 closes it.
                if (!String.IsNullOrEmpty(ValidError))
                {
                    LiteralControl lc = new LiteralControl("<table border=0 margin=0 pading=0><tr><td>");
                    lc.RenderControl(writer);
                }

                base.Render(writer);

                if (VisibleButton)
                {
                    this.fButton.RenderControl(writer);
                }

                if (!String.IsNullOrEmpty(ValidError))
                {
                    LiteralControl lcTdValid = new LiteralControl("<td>");
                    lcTdValid.RenderControl(writer);

                    fRLabel.Text = ValidError;
                    fRLabel.ForeColor = Color.Red;
                    fRLabel.RenderControl(writer);

                    LiteralControl lcValidTableEnd = new LiteralControl("</table>");
                    lcValidTableEnd.RenderControl(writer);
                }
                else
                {
                    // RCaption is shown only when there is no validation message, and it is drawn
                    // in black.
                    if (!String.IsNullOrEmpty(RCaption))
                    {
                        fRLabel.Text = RCaption;
                        fRLabel.ForeColor = Color.Black;
                        fRLabel.RenderControl(writer);
                    }


                }

                // Unless a td-only mode is set, two more cells are opened and the outer table is
                // closed only when TableEnd is set, so a group of controls can share one table.
                if (!AddTdToLabel && !AddOnlyTdToLabel)
                {
                    LiteralControl lcTd = new LiteralControl("<td>");
                    lcTd.RenderControl(writer);

                    LiteralControl lcTdNext = new LiteralControl("<td>");
                    lcTdNext.RenderControl(writer);


                    LiteralControl lcTableEnd;
                    if (this.TableEnd)
                        lcTableEnd = new LiteralControl("</table>");
                    else
                        lcTableEnd = new LiteralControl("");

                    lcTableEnd.RenderControl(writer);
                }

            }
            else
            {
                // The inline layout draws label, list and button one after another; RCaption and
                // ValidError are not rendered in this branch.
                if (this.VisibleLabel)
                    this.fLabel.RenderControl(writer);

                base.Render(writer);
                if (VisibleButton)
                {
                    this.fButton.RenderControl(writer);
                }
            }
        }

        public event EventHandler Click;

        /// <summary>
        /// Raises Click only when handlers are attached; RaisePostBackEvent calls it before
        /// OnCommand.
        /// </summary>
        protected virtual void OnClick(EventArgs e)
        {
            if (this.Click != null)
            {
                this.Click(this, e);
            }
        }


        /// <summary>
        /// CommandArgument and CommandName default to empty strings and are passed in the
        /// CommandEventArgs that RaisePostBackEvent builds for OnCommand.
        /// </summary>
        public string CommandArgument
        {
            get
            {
                string text = (string)base.ViewState["CommandArgument"];
                if (text != null)
                {
                    return text;
                }
                return string.Empty;
            }
            set
            {
                base.ViewState["CommandArgument"] = value;
            }
        }

        public string CommandName
        {
            get
            {
                string text = (string)base.ViewState["CommandName"];
                if (text != null)
                {
                    return text;
                }
                return string.Empty;
            }
            set
            {
                base.ViewState["CommandName"] = value;
            }
        }

        /// <summary>
        /// Placeholder text put first in every list this control loads. When the selected value
        /// equals it, the field is treated as empty: validated with an empty value and written as
        /// DBNull. A real list value equal to this text is therefore indistinguishable from no
        /// choice.
        /// </summary>
        public string ChooseValueText
        {
            get
            {
                string text = (string)base.ViewState["ChooseValueText"];
                if (text != null)
                {
                    return text;
                }
                return PxCulture.GetText("sChooseValue");
            }

            set
            {
                base.ViewState["ChooseValueText"] = value;
            }


        }


        /// <summary>
        /// False when unset. It is set from the query state in LoadDataFromPxWebQuery and
        /// xqu_StateChange, and Render turns it into Enabled and the button's enabled state.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                object obj = base.ViewState["ReadOnly"];
                return obj != null && (bool)obj;
            }
            set
            {
                base.ViewState["ReadOnly"] = value;
            }
        }

        public virtual string OnClientClick
        {
            get
            {
                string text = (string)base.ViewState["OnClientClick"];
                if (text == null)
                {
                    return string.Empty;
                }
                return text;
            }
            set
            {
                base.ViewState["OnClientClick"] = value;
            }
        }



        public virtual string PostBackUrl
        {
            get
            {
                string text = (string)base.ViewState["PostBackUrl"];
                if (text != null)
                {
                    return text;
                }
                return string.Empty;
            }
            set
            {
                base.ViewState["PostBackUrl"] = value;
            }
        }




        /// <summary>
        /// Defaults to taRightJustify. The value is stored as an int and cast back to the enum on
        /// read.
        /// </summary>
        public enumAlignLabel AlignLabel
        {
            get
            {
                if (this.ViewState["AlignLabel"] == null)
                {
                    return enumAlignLabel.taRightJustify;
                }
                else
                {
                    return (enumAlignLabel)this.ViewState["AlignLabel"];
                }
            }
            set
            {
                this.ViewState["AlignLabel"] = (int)value;
            }
        }


        /// <summary>
        /// Occurs when a command button is clicked.
        /// </summary>
        public event CommandEventHandler Command
        {
            // Handlers go into the Events list rather than a field, under the EventCommand key.
            add
            {
                Events.AddHandler(EventCommand, value);
            }
            remove
            {
                Events.RemoveHandler(EventCommand, value);
            }
        }



        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Runs after the base load on every request, telling PxUtil whether the button is
            // visible.
            PxUtil.RegisterButtonClick(this, VisibleButton);
        }

        /// <summary>
        /// Validation runs first when CausesValidation is set, so Page.IsValid is known before
        /// Click and Command handlers run. Click and Command fire only when the posted form
        /// contains the button field; a postback without it does nothing here.
        /// </summary>
        protected virtual void RaisePostBackEvent(string eventArgument)
        {
            if (this.CausesValidation)
            {
                this.Page.Validate(this.ValidationGroup);
            }

            /**************************************************************
             * postback je v OnClick(EventArgs.Empty)
             **************************************************************/

            System.Collections.Specialized.NameValueCollection nameValueCollection = null;
            if (this.Page.IsPostBack)
            {
                nameValueCollection = base.Context.Request.Form; //post data
            }

            if (nameValueCollection != null)
            {
                if (nameValueCollection["pxbtn" + this.UniqueID + "_EEE"] != null)
                {
                    string buttonText = nameValueCollection["pxbtn" + this.UniqueID + "_EEE"];
                    // A submit button posts its caption as its value. A caption that differs from
                    // the stored ButtonText is kept, which also makes VisibleButton true.
                    if (!this.ButtonText.Equals(buttonText)) //pri prvom postbacu pre ButtonText klienta
                        this.ButtonText = buttonText;
                    this.OnClick(EventArgs.Empty);
                    this.OnCommand(new CommandEventArgs(this.CommandName, this.CommandArgument));
                }

            }

        }

        /// <summary>
        /// The explicit interface member forwards to the protected virtual method so that a
        /// subclass can override the handling.
        /// </summary>
        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            this.RaisePostBackEvent(eventArgument);
        }

        /// <summary>
        /// Raises the Command event and bubbles it up to the parent controls.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnCommand(CommandEventArgs e)
        {
            CommandEventHandler commandEventHandler = (CommandEventHandler)base.Events[EventCommand];
            if (commandEventHandler != null)
            {
                commandEventHandler(this, e);
            }
            base.RaiseBubbleEvent(this, e);
        }

        /// <summary>
        /// Defaults to "Text" when nothing is stored.
        /// </summary>
        public string Text
        {
            get
            {
                string text = (string)base.ViewState["Text"];

                if (text != null)
                {
                    return text;
                }
                return text = "Text";

            }
            set
            {
                base.ViewState["Text"] = value;
            }
        }

        public string ButtonText
        {
            get
            {
                // When unset, the getter returns "ButtonText" while the button is visible and an
                // empty string otherwise. Setting an empty string does not hide the button.
                object obj = ViewState["ButtonText"];
                String s;
                if (obj != null)
                {
                    s = (String)obj;
                    return s;
                }
                else
                {
                    if (VisibleButton)
                        return "ButtonText";
                    else
                        return String.Empty;
                }
            }
            set
            {
                ViewState["ButtonText"] = value;
                if (value != "")
                    this.VisibleButton = true;

                if (this.fButton != null)
                    this.fButton.Text = value;
            }
        }

        /// <summary>
        /// Defaults to "Caption: ". LoadDataFromPxWebQuery and xqu_StateChange compare against that
        /// exact text to decide whether to replace it with the query column's caption.
        /// </summary>
        public string Caption
        {
            get
            {
                string text = (string)base.ViewState["Caption"];
                if (text != null)
                {
                    return text;
                }
                return "Caption: ";
            }
            set
            {
                // Once the label exists, its text is rebuilt at once with the same suffix rule as
                // in CreateChildControls.
                base.ViewState["Caption"] = value;
                if (this.fLabel != null)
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
        }
        /// <summary>
        /// Right-hand text shown after the list in the table layout when there is no validation
        /// message; empty when unset.
        /// </summary>
        public string RCaption
        {
            get
            {
                string text = (string)base.ViewState["RCaption"];
                if (text != null)
                {
                    return text;
                }
                return string.Empty;
            }
            set
            {
                base.ViewState["RCaption"] = value;
                if (this.fRLabel != null)
                {
                    if (AddTableRow)
                    {
                        fRLabel.Text = RCaption + "&nbsp;&nbsp";
                    }
                    else
                    {
                        if (CaptionOnTop)
                            fRLabel.Text = RCaption + "<br>";
                        else
                            fRLabel.Text = RCaption + "&nbsp;&nbsp";
                    }
                }

            }
        }


        /// <summary>
        /// False when unset. Turning it on forces AutoPostBack off, so with a button the list posts
        /// back only through the button; turning it off leaves AutoPostBack unchanged.
        /// </summary>
        public bool VisibleButton
        {
            get
            {
                object obj = ViewState["VisibleButton"];
                return obj != null && (bool)obj;
            }
            set
            {
                ViewState["VisibleButton"] = value;
                if (value)
                    this.AutoPostBack = false;
            }

        }




        /// <summary>
        /// False when unset; every constructor sets it to true.
        /// </summary>
        public bool VisibleLabel
        {
            get
            {
                object obj = ViewState["VisibleLabel"];
                return obj != null && (bool)obj;
            }
            set
            {
                ViewState["VisibleLabel"] = value;
            }

        }

        /// <summary>
        /// Width in pixels of the label cell in the table layout; 0, the default, means no explicit
        /// width.
        /// </summary>
        public Int32 CaptionWidth
        {
            get
            {
                object obj = ViewState["CaptionWidth"];
                if (obj != null)
                    return (Int32)obj;
                else
                    return 0;
            }
            set
            {
                ViewState["CaptionWidth"] = value;
            }

        }


        public bool AddTableRow
        {
            get
            {
                object obj = ViewState["AddTableRow"];
                return obj != null && (bool)obj;
            }
            set
            {
                ViewState["AddTableRow"] = value;
                // Assigning Caption to itself runs its setter, which rebuilds the label text with
                // the suffix that the new AddTableRow value calls for.
                this.Caption = this.Caption;
            }
        }



        /// <summary>
        /// Set PxDataSource
        /// </summary>
        public PxWebQuery PxDataSource
        {
            // Event subscriptions are not kept between requests, so this setter has to run on
            // every request. The first time, it stores the query's ID and subscribes to the passed
            // query. Once an ID is stored, it subscribes to the query found by that ID instead of
            // the passed instance.
            set
            {
                PxWebQuery xqu;

                if (PxDataSourceIdName == String.Empty)
                {
                    PxDataSourceIdName = value.ID;

                    value.BeforeValidPost += new BeforeValidPostEventHandler(value_BeforeValidPost);
                    value.BeforePost += new BeforePostEventHandler(PxWebQuery_BeforePost);
                    value.StateChange += new StateChangeEventHandler(xqu_StateChange);
                }
                else
                {
                    if (PxDataSourceIdName != String.Empty)
                    {
                        xqu = GetPxWebQueryFromName(PxDataSourceIdName);

                        xqu.BeforeValidPost += new BeforeValidPostEventHandler(value_BeforeValidPost);
                        xqu.BeforePost += new BeforePostEventHandler(PxWebQuery_BeforePost);
                        xqu.StateChange += new StateChangeEventHandler(xqu_StateChange);
                    }
                }
            }
        }

        /// <summary>
        /// Only a visible, enabled control validates. An empty list or an empty selection is
        /// checked as an empty value. A field from a parameter web query is checked with the key
        /// that GetKeyFromParamWebQuery maps from the selected text. A ParamKey field is checked
        /// with the key from GetKeyFromParamKey. Any other field uses the raw selected value, and
        /// the placeholder counts as empty.
        /// </summary>
        private void value_BeforeValidPost(object sender, EventArgs e)
        {
            if (this.Visible && this.Enabled)
            {
                String sr;
                if (PxDataSourceIdName != String.Empty)
                {
                    PxWebQuery xqu = GetPxWebQueryFromName(PxDataSourceIdName);
                    if (this.Items.Count == 0 || this.SelectedItem.Value == "")
                        sr = xqu.IsValidField(FieldName, String.Empty);
                    else if (xqu.IsFieldParamWebQuery(FieldName))
                    {
                        if (this.SelectedItem.Value == ChooseValueText)
                            sr = xqu.IsValidField(FieldName, String.Empty);
                        else
                            sr = xqu.IsValidField(FieldName, xqu.GetKeyFromParamWebQuery(FieldName, this.SelectedItem.Value));
                    }
                    else //nie je cudzi kluc na editorID tabulku, odkazuju sa na ParamKey zoznam
                    {
                        if (this.SelectedItem.Value == ChooseValueText)
                            sr = xqu.IsValidField(FieldName, String.Empty);
                        else
                        {
                            String k = xqu.IsFieldParamKey(FieldName) ? xqu.GetKeyFromParamKey(FieldName, this.SelectedItem.Value) : this.SelectedItem.Value;

                            sr = xqu.IsValidField(FieldName, k);
                        }
                    }


                    // A non-empty result blocks the row from posting and keeps the message for
                    // Render to show beside the list.
                    if (!String.IsNullOrEmpty(sr))
                    {
                        xqu.IsValidRowToPost = false;
                        ValidError = sr;
                    }
                }

            }
        }

        /// <summary>
        /// Writes the selection into the query's field just before posting. No items, an empty
        /// value or the placeholder store DBNull. A parameter web query field stores the key mapped
        /// from the selected text. Any other field stores the selected value as it is.
        /// </summary>
        private void PxWebQuery_BeforePost(object sender, EventArgs e)
        {
            PxWebQuery xqu;

            if (this.Visible && this.Enabled)
            {
                if (PxDataSourceIdName != String.Empty)
                {
                    xqu = GetPxWebQueryFromName(PxDataSourceIdName);

                    if (this.Items.Count == 0) // ak neexistuje vo VIEW je chyba
                    {
                        xqu.Fields[FieldName] = System.DBNull.Value;
                    }
                    else
                    {

                        if (this.SelectedItem.Value == "")
                            xqu.Fields[FieldName] = System.DBNull.Value;
                        else
                        {
                            if (xqu.IsFieldParamWebQuery(FieldName))
                            {
                                if (this.SelectedItem.Value == ChooseValueText)
                                    xqu.Fields[FieldName] = System.DBNull.Value;
                                else
                                    xqu.Fields[FieldName] = xqu.GetKeyFromParamWebQuery(FieldName, this.SelectedItem.Value);
                            }
                            else
                            {
                                //ide o ParamKey nir tiez parametrový WebQuery uloží sa Value
                                if (this.SelectedItem.Value == ChooseValueText)
                                    xqu.Fields[FieldName] = System.DBNull.Value;
                                else
                                    xqu.Fields[FieldName] = this.SelectedItem.Value;
                            }

                        }
                    }

                }

            }
        }


        /// <summary>
        /// Name of the bound PxWebQuery. While it is empty, loading, validation, posting and
        /// state-change handling do nothing.
        /// </summary>
        public String PxDataSourceIdName
        {
            get
            {
                String s = (String)ViewState["PxDataSourceIdName"];
                if (s == null)
                {
                    return String.Empty;
                }
                return s;
            }
            set
            {
                ViewState["PxDataSourceIdName"] = value;
            }
        }

        public String FieldName
        {
            get
            {
                String s = (String)ViewState["FieldName"];
                if (s == null)
                {
                    return String.Empty;
                }
                return s;
            }
            set
            {
                ViewState["FieldName"] = value;
            }
        }

        /// <summary>
        /// Stored upper-cased, so "abc" is kept as "ABC". When non-empty, it is passed to
        /// GetListFromParamWebQuery to narrow the loaded list.
        /// </summary>
        public String Filter
        {
            get
            {
                String s = (String)ViewState["Filter"];
                if (s == null)
                {
                    return String.Empty;
                }
                return s;
            }
            set
            {
                ViewState["Filter"] = value.ToUpper();
            }
        }



        /// <summary>
        /// Reloading is skipped on a postback while the query is in insert or edit state, unless
        /// Refresh set bRefresh. The items and selection then stay as they came back with the
        /// postback. Outside insert and edit the list is always ReadOnly; inside them it follows
        /// Enabled.
        /// </summary>
        private void LoadDataFromPxWebQuery()
        {
            if (PxDataSourceIdName != String.Empty)
            {
                PxWebQuery xqu = GetPxWebQueryFromName(PxDataSourceIdName);

                if (!(this.Page.IsPostBack && (xqu.StateQuery == PxWebQuery.eStateQuery.sqInsert || xqu.StateQuery == PxWebQuery.eStateQuery.sqEdit) && !bRefresh))
                {
                    if (!(xqu.StateQuery == PxWebQuery.eStateQuery.sqInsert || xqu.StateQuery == PxWebQuery.eStateQuery.sqEdit))
                    {
                        this.ReadOnly = true;
                    }
                    else
                    {
                        if (this.Enabled)
                            this.ReadOnly = false;
                        else
                            this.ReadOnly = true;
                    }

                    // Replaces only the default caption, so a caption set explicitly is kept.
                    if (this.Caption == "Caption: ")
                        this.Caption = xqu.Columns[FieldName].Caption;

                    String[] list;
                    // Items become the placeholder followed by the ParamKey list, so the list
                    // {"A","B"} gives [placeholder, A, B]. A field value "B" selects index 2. With
                    // no rows, or a value not in the list, the index becomes -1, because
                    // FindByValue returns null and IndexOf(null) gives -1.
                    if (xqu.IsFieldParamKey(FieldName))
                    {
                        list = xqu.GetListFromParamKey(FieldName);
                        this.Items.Clear();
                        this.Items.Add(ChooseValueText);
                        for (int i = 0; i < list.Length; i++)
                        {
                            this.Items.Add(list[i]);
                        }

                        if (xqu.Count == 0)
                        {
                            this.SelectedIndex = -1;
                        }
                        else
                        {
                            this.SelectedIndex = this.Items.IndexOf(this.Items.FindByValue(xqu.Fields[FieldName].ToString()));
                        }


                    }

                    // This branch can run after the ParamKey branch; it clears the items again.
                    // The selection maps the stored key to its display text through
                    // GetValueFromParamWebQuery. The selection is left alone when the query has no
                    // rows.
                    if (xqu.IsFieldParamWebQuery(FieldName))
                    {
                        list = null;
                        if (String.IsNullOrEmpty(this.Filter))
                        {
                            list = xqu.GetListFromParamWebQuery(FieldName);
                        }
                        else
                        {
                            list = xqu.GetListFromParamWebQuery(FieldName, this.Filter);
                        }

                        this.Items.Clear();
                        this.Items.Add(ChooseValueText);
                        for (int i = 0; i < list.Length; i++)
                        {
                            this.Items.Add(list[i]);
                        }
                        if (xqu.Count > 0)
                        {
                            this.SelectedIndex = this.Items.IndexOf(this.Items.FindByValue(xqu.GetValueFromParamWebQuery(FieldName, xqu.Fields[FieldName].ToString())));
                        }
                    }



                }
            }

        }

        /// <summary>
        /// perform to reload combobox data from PxDataSource
        /// </summary>
        public void Refresh()
        {
            // The flag is set only for this call so the reload happens even on an insert or edit
            // postback, and it is cleared again afterwards.
            bRefresh = true;
            LoadDataFromPxWebQuery();
            bRefresh = false;
        }

        /// <summary>
        /// Return PxWebQuery from ID
        /// </summary>
        public PxWebQuery GetPxWebQueryFromName(String PxDataSourceIdName)
        {
            PxWebQuery xqu = (PxWebQuery)this.Page.Form.FindControl(PxDataSourceIdName);//found query if exists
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

                        for (int j = 0; j < up.Controls.Count; j++)
                        {
                            Control ctrl = up.Controls[j];

                            for (int k = 0; k < ctrl.Controls.Count; k++)
                            {
                                if (ctrl.Controls[k] is ContentPlaceHolder)
                                {
                                    ContentPlaceHolder cph = ctrl.Controls[k] as ContentPlaceHolder;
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


            return xqu;

        }
        /// <summary>
        /// Every state change recomputes ReadOnly as LoadDataFromPxWebQuery does. Only entering
        /// insert state reloads the caption and items, selecting whatever the field currently
        /// holds; edit state updates ReadOnly alone.
        /// </summary>
        void xqu_StateChange(object sender, EventArgs e)
        {
            if (PxDataSourceIdName != String.Empty)
            {
                PxWebQuery xqu = GetPxWebQueryFromName(PxDataSourceIdName);

                if (!(xqu.StateQuery == PxWebQuery.eStateQuery.sqInsert || xqu.StateQuery == PxWebQuery.eStateQuery.sqEdit))
                {
                    this.ReadOnly = true;
                }
                else
                {
                    if (this.Enabled)
                        this.ReadOnly = false;
                    else
                        this.ReadOnly = true;

                    if (xqu.StateQuery == PxWebQuery.eStateQuery.sqInsert)
                    {
                        if (this.Caption == "Caption: ")
                            this.Caption = xqu.Columns[FieldName].Caption;

                        String[] list;
                        if (xqu.IsFieldParamKey(FieldName))
                        {
                            list = xqu.GetListFromParamKey(FieldName);
                            this.Items.Clear();
                            this.Items.Add(ChooseValueText);
                            for (int i = 0; i < list.Length; i++)
                            {
                                this.Items.Add(list[i]);
                            }
                            this.SelectedIndex = this.Items.IndexOf(this.Items.FindByValue(xqu.Fields[FieldName].ToString()));
                        }

                        if (xqu.IsFieldParamWebQuery(FieldName))
                        {
                            if (String.IsNullOrEmpty(this.Filter))
                                list = xqu.GetListFromParamWebQuery(FieldName);
                            else
                                list = xqu.GetListFromParamWebQuery(FieldName, this.Filter);
                            this.Items.Clear();
                            this.Items.Add(ChooseValueText);
                            for (int i = 0; i < list.Length; i++)
                            {
                                this.Items.Add(list[i]);
                            }
                            this.SelectedIndex = this.Items.IndexOf(this.Items.FindByValue(xqu.GetValueFromParamWebQuery(FieldName, xqu.Fields[FieldName].ToString())));
                        }

                    }
                }


            }

        }
    }
}
