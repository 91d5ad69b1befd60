/*
 * A single-line text box web control that can also render a caption label, a button, a right-hand
 * note or validation message, and optional table markup around them, and can bind its Text to one
 * field of a PxWebQuery found on the page by ID. CreateChildControls first loads the field's value
 * from the query, then builds the labels and button, which are never added to Controls and appear
 * only because Render writes them. The PxDataSource setter subscribes to the query's
 * BeforeValidPost, BeforePost and StateChange events, which validate Text, write it back into the
 * field and switch ReadOnly with the query state. Most settings live in ViewState, while the
 * public fields and the encryption and hiding flags do not. A click on the button reaches
 * RaisePostBackEvent, which raises Click and then Command.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Design;
using System.Data;
using System.Drawing;
using System.Collections.Specialized;
using System.Threading;
using System.Security.Permissions;
using TallaVel;

namespace TallaVel
{
     [ControlValueProperty("Text")]
     [DefaultBindingProperty("Text")]    
     [DefaultProperty("Caption")]
     [AspNetHostingPermission(SecurityAction.Demand, Level = AspNetHostingPermissionLevel.Minimal)]
     [ValidationPropertyAttribute("Text")]
     [ToolboxBitmap(typeof(TallaVel.PxEdit))]
    public class PxEdit : TextBox, IPostBackEventHandler
	{
		#region Ctor.
		/// <summary>
		/// Render indexes this array with (int)AlignLabel, so the label cell's align attribute
		/// depends on the enum's integer value being 0, 1 or 2.
		/// </summary>
		internal static string[] AlignString = new string[] {"left", "center", "right" };
		/// <summary>
		/// Caption returns this text while nothing is stored, and the data-loading methods compare
		/// Caption with it to decide whether to replace it with the column's caption.
		/// </summary>
		const string cCaptionText = "Caption: ";

		/// <summary>
		/// Created in CreateChildControls, so it is null before then; the Caption and RCaption
		/// setters check for that before touching the labels.
		/// </summary>
		private Label fLabel;
		/// <summary>
		/// Render fills this label itself, with ValidError in red or RCaption in black.
		/// </summary>
		private Label fRLabel;
		private Button fButton;
		/// <summary>
		/// Backing delegate for Click, replaced as a whole by the compare-and-swap loops in the
		/// event accessors.
		/// </summary>
		private EventHandler clickHandler;
		private static readonly object EventClick;
		private static readonly object EventCommand;
		/// <summary>
		/// Public fields are not kept in ViewState, so these settings must be set again on every
		/// request; ValidError is filled by value_BeforeValidPost and shown by Render.
		/// </summary>
		public bool CaptionOnTop = false; //umiesc label nad edit - true
		public string ValidError = string.Empty; //komunikat walidacji
		public bool TableBegin = false; //tworzy tabele <table> + wiersz <tr> + <td>
		public bool TableEnd = false;    //dodaje  </td></tr> <tr> + <td>, wiersz po kontorolce bedzie w komorce tabeli 
		public bool AddTdToLabel = false;
		public bool AddOnlyTdToLabel = false;

		private bool bEncryptText = false;
		private bool bHideEmptyText = false;


		/// <summary>
		/// VisibleLabel is stored explicitly because its getter reads a missing ViewState entry as
		/// false.
		/// </summary>
		public PxEdit()
		{
			if (Caption == null) Caption = "Caption";
			if (Text == null) Text = "Text";
			VisibleLabel = true; //wyświetlaj domyslnie caption
			AutoPostBack = false;
		}

		public PxEdit(string sCaption, string sText)
		{
			Caption = sCaption;
			Text = sText;
			VisibleLabel = true; //wyświetlaj domyslnie caption
			AutoPostBack = false;
		}
		public PxEdit(string sCaption, string sText, bool bAddTableRow)
		{
			Caption = sCaption;
			Text = sText;
			AddTableRow = bAddTableRow;
			VisibleLabel = true; //wyświetlaj domyslnie caption
			AutoPostBack = false;
		}

		public PxEdit(string sCaption, string sText, bool bAddTableRow, bool bTableBegin, bool bTableEnd)
		{
			Caption = sCaption;
			Text = sText;
			AddTableRow = bAddTableRow;
			TableBegin = bTableBegin; //tworzy tabele <table> + wiersz <tr> + <td>
			TableEnd = bTableEnd;   //dodaje  </td></tr> <tr> + <td>, wiersz po kontorolce bedzie w komorce tabeli 
			VisibleLabel = true; //wyświetlaj domyslnie caption
			AutoPostBack = false;
		}

		/// <summary>
		/// Any non-empty sButtonText also switches VisibleButton on, through the ButtonText setter.
		/// </summary>
		public PxEdit(string sCaption, string sText, bool bAddTableRow, bool bTableBegin, bool bTableEnd, string sButtonText)
		{
			Caption = sCaption;
			Text = sText;
			AddTableRow = bAddTableRow;
			TableBegin = bTableBegin; //tworzy tabele <table> + wiersz <tr> + <td>
			TableEnd = bTableEnd;   //dodaje  </td></tr> <tr> + <td>, wiersz po kontorolce bedzie w komorce tabeli 
            ButtonText = sButtonText;
			VisibleLabel = true; //wyświetlaj domyslnie caption
			AutoPostBack = false;
		}

		/// <summary>
		/// Searches the form, then each top-level ContentPlaceHolder, then ContentPlaceHolders two
		/// levels down inside each top-level UpdatePanel, and returns the first match. It returns
		/// null when nothing matches, and the cast throws if the control found is not a PxWebQuery.
		/// </summary>
		public PxWebQuery GetPxWebQueryFromName(string PxDataSourceIdName)
		{
			PxWebQuery xqu;


			
				// FindControl looks only inside the form's naming container, and a
				// ContentPlaceHolder starts a new one, so the loops below search inside each of
				// them by hand.
				xqu = (PxWebQuery)this.Page.Form.FindControl(PxDataSourceIdName);
				if (xqu == null)
				{
					for (int i = 0; i < this.Page.Form.Controls.Count; i++)
					{
                        
						if (this.Page.Form.Controls[i] is ContentPlaceHolder)
						{

							ContentPlaceHolder placeHolder = this.Page.Form.Controls[i] as ContentPlaceHolder;
							xqu = (PxWebQuery)placeHolder.FindControl(PxDataSourceIdName);

							if (xqu != null)
							{
								return xqu;
							}
						}
						// The panel's direct children are containers, so a ContentPlaceHolder is
						// looked for one level below each of them.
						if (this.Page.Form.Controls[i] is UpdatePanel)
						{
							UpdatePanel updatePanel = this.Page.Form.Controls[i] as UpdatePanel;
							for (int j = 0; j < updatePanel.Controls.Count; j++)
							{
								Control panelChild = updatePanel.Controls[j];
								for (int k = 0; k < panelChild.Controls.Count; k++)
								{
									if (panelChild.Controls[k] is ContentPlaceHolder)
									{

										ContentPlaceHolder placeHolder = panelChild.Controls[k] as ContentPlaceHolder;
										xqu = (PxWebQuery)placeHolder.FindControl(PxDataSourceIdName);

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

		#region AspControl
        protected override void CreateChildControls()
        {

            

            // Runs before the label is built, so a Caption replaced from the column caption is
            // already in place when the label text is composed.
            LoadDataFromPxWebQuery();

            fLabel = new Label();
			fLabel.ID = "lbl" + this.UniqueID;
			fLabel.EnableViewState = false;

			fRLabel = new Label();
			fRLabel.ID = "lblR" + this.UniqueID;
			fRLabel.EnableViewState = false;

			// Only CaptionOnTop without AddTableRow puts a line break after the caption; both
			// other branches add the same spacing.
			if (AddTableRow)
			{
				fLabel.Text = Caption + "&nbsp;&nbsp";
			}
			else if (CaptionOnTop)
				fLabel.Text = Caption + "<br>";
			else fLabel.Text = Caption + "&nbsp;&nbsp";
 
			fLabel.Font.Bold = false;
			// For example, CssClass "edit" gives the label class "edit-label" and the right label
			// class "edit-rlabel".
			if (!string.IsNullOrEmpty(this.CssClass)) fLabel.CssClass = this.CssClass + "-label";
			if (!string.IsNullOrEmpty(this.CssClass)) fRLabel.CssClass = this.CssClass + "-rlabel";
			
            
			// Inline font and border are used only when no CSS class takes over the styling.
			if (string.IsNullOrEmpty(this.CssClass))
			{
				this.Font.Name = "verdana";
				this.Font.Size = FontUnit.XSmall;
				this.Style["Border"] = "solid 1px #7f9db9";
			}

			fButton = new Button(); // also when ButtonText or VisibleButton turns it on later
			// RaisePostBackEvent looks for this same key in the posted form, so the two strings
			// must stay identical.
			fButton.ID = "pxbtn" + this.UniqueID + "_EEE";
			fButton.Text = ButtonText;
		  
        }
        public override bool ReadOnly
        {
            get
            {
                return base.ReadOnly;
            }
            set
            {
                base.ReadOnly = value;
            }
        }

		public bool EncryptText
		{
			get
			{
				return bEncryptText;
			}
			set
			{
				bEncryptText = value;
			}

		}

		public bool HideEmptyText
		{
			get
			{
				return bHideEmptyText;
			}
			set
			{
				bHideEmptyText = value;
			}

		}
		/// <summary>
		/// When HideEmptyText is on, Visible follows Text on every request, and a hidden control
		/// skips Render entirely.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (HideEmptyText)
			{
				if (string.IsNullOrEmpty(Text))
					this.Visible = false;
				else
					this.Visible = true;
			}
		}

		/// <summary>
		/// With AddTableRow, AddTdToLabel or AddOnlyTdToLabel, the caption goes in one cell and the
		/// editor, button and message in the next; otherwise label, box and button are written
		/// inline.
		/// </summary>
		protected override void Render(HtmlTextWriter writer)
		{
			// Without a CSS class, the background is white when disabled or editable, and beige
			// only when enabled and read-only.
			if (string.IsNullOrEmpty(this.CssClass))
			{
				if (!Enabled)
				{
					this.BackColor = System.Drawing.Color.White;
				}
				else if (!ReadOnly)
					this.BackColor = System.Drawing.Color.White;
				else  this.BackColor = System.Drawing.Color.Beige;
			}
			// The button follows ReadOnly, so it cannot be clicked while the field is locked.
			if (VisibleButton)
				fButton.Enabled = !ReadOnly;

			if (AddTableRow || AddTdToLabel || AddOnlyTdToLabel )
			{
				string szAlignWidth = string.Empty;

				// CaptionWidth 120 gives "style='width:120px; vertical-align:middle'"; with
				// CaptionWidth 0 and TableBegin set, 180px is used, and otherwise no style is
				// written.
				if (CaptionWidth != 0)
					szAlignWidth = string.Format("style='width:{0}px; vertical-align:middle'", CaptionWidth);
				if (string.IsNullOrEmpty(szAlignWidth) && TableBegin)
					szAlignWidth = string.Format("style='width:{0}px; vertical-align:middle'", 180);

				
				
				LiteralControl TableBeginRow;
				// For example, with TableBegin set and AlignLabel at index 2, this writes
				// "<table><tr><td align=right " followed by the style and ">".
				if (TableBegin)
					TableBeginRow = new LiteralControl(string.Format("<table><tr><td align={0} " + szAlignWidth + ">", AlignString[(int)AlignLabel]));
				else
					TableBeginRow = new LiteralControl(string.Format("<tr><td align={0} " + szAlignWidth + ">", AlignString[(int)AlignLabel]));

				// AddOnlyTdToLabel leaves out the opening row and cell, while the label and the
				// following cell are still written.
				if (!AddOnlyTdToLabel)
					TableBeginRow.RenderControl(writer);
				
				if (VisibleLabel)
				{
					fLabel.RenderControl(writer);
				}

				LiteralControl td = new LiteralControl("<td style='vertical-align:middle'>");
				td.RenderControl(writer);

				// With a validation message, the editor and message sit in a nested table, which
				// the block after the button closes.
				if (!string.IsNullOrEmpty(ValidError))
				{
					LiteralControl Tt = new LiteralControl("<table border=0 margin=0 pading=0><tr><td>");
					Tt.RenderControl(writer);
				}

				if (ReadOnly) ForeColor = System.Drawing.Color.Gray;


				base.Render(writer);

				if (VisibleButton)
				{
					fButton.RenderControl(writer);
				}
				if (!string.IsNullOrEmpty(ValidError))
				{
					LiteralControl Tt = new LiteralControl("<td>");
					Tt.RenderControl(writer);
					fRLabel.Text = ValidError;
					fRLabel.ForeColor = System.Drawing.Color.Red;
					fRLabel.RenderControl(writer);
					LiteralControl T = new LiteralControl("</table>");
					T.RenderControl(writer);
				}
				else
				{
					// RCaption is shown only when there is no validation message.
					if (!string.IsNullOrEmpty(RCaption))
					{
						fRLabel.Text = RCaption;
						fRLabel.ForeColor = System.Drawing.Color.Black;
						fRLabel.RenderControl(writer);
					}
				}
				// The closing cells are written only in AddTableRow mode, and TableEnd closes the
				// table that a TableBegin control opened.
				if (!(AddTdToLabel || AddOnlyTdToLabel))
				{
					LiteralControl TD = new LiteralControl("<td>");
					TD.RenderControl(writer);

					LiteralControl TdNew = new LiteralControl("<td>");
					TdNew.RenderControl(writer);

					LiteralControl Tend;
					if (TableEnd)
						Tend = new LiteralControl("</table>");
					else
						Tend = new LiteralControl("");

					Tend.RenderControl(writer);
				}
			}
			else
			{

				if (VisibleLabel)
					fLabel.RenderControl(writer);
				
				if (ReadOnly) ForeColor = System.Drawing.Color.Gray;
				base.Render(writer);

				if (VisibleButton)
				{
					fButton.RenderControl(writer);
				}

			}
		}

		#endregion
		#region Button

        /// <summary>
        /// Delegates are immutable, so each add builds a new combined delegate and swaps it in only
        /// if clickHandler still holds the value read; if another thread changed it in between, the
        /// loop retries with the newer value.
        /// </summary>
        public event EventHandler Click
		{
			add
			{
				EventHandler onClickDelegate = clickHandler;

				EventHandler newOnClickDelegate;
				do
				{
                    newOnClickDelegate = onClickDelegate;
                    EventHandler combinedOnClickDelegate =
                        (EventHandler)Delegate.Combine(
                            newOnClickDelegate, value);

                    onClickDelegate =
                        Interlocked.CompareExchange(
                            ref clickHandler,
                            combinedOnClickDelegate, newOnClickDelegate);

                } while (onClickDelegate != newOnClickDelegate);
			}
			// Same retry loop as add, using Delegate.Remove; removing a handler that was never
			// added leaves the list as it was.
			remove
			{
				EventHandler onClickDelegate;
				onClickDelegate = clickHandler;

				EventHandler newOnClickDelegate;
				do
				{
                    newOnClickDelegate = onClickDelegate;
                    EventHandler removedOnClickDelegate =
                        (EventHandler)Delegate.Remove(
                            newOnClickDelegate, value);

                    onClickDelegate =
                        Interlocked.CompareExchange(
                            ref clickHandler, 
                            removedOnClickDelegate, newOnClickDelegate);

                } while (onClickDelegate != newOnClickDelegate);
			}
		}

        protected virtual void OnClick(EventArgs e)
		{
			if (clickHandler != null)
			{

                clickHandler(this, e);
			}
		}

		/// <summary>
		/// Passed with Command through CommandEventArgs; a missing ViewState entry reads as an
		/// empty string.
		/// </summary>
		public string CommandArgument
		{
			get
			{
				string szCommandArgument =
					(string)ViewState["CommandArgument"];
				if (szCommandArgument != null)
				{
					return szCommandArgument;
				}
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
				string szCommandName =
					(string)ViewState["CommandName"];
				if (szCommandName != null)
				{
					return szCommandName;
				}
				return string.Empty;
			}
			set
			{
				ViewState["CommandName"] = value;
			}
		}

		/// <summary>
		/// Kept in ViewState with an empty-string default, as the other command settings are.
		/// </summary>
		public virtual string OnClientClick
		{
			get
			{
				string szOnClientClick =
					(string)ViewState["OnClientClick"];
				if (szOnClientClick == null)
				{
					return string.Empty;
				}
				return szOnClientClick;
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
				string szPostBackUrl =
					(string)ViewState["PostBackUrl"];
				if (szPostBackUrl != null)
				{
					return szPostBackUrl;
				}
				return string.Empty;
			}
			set
			{
				ViewState["PostBackUrl"] = value;
			}
		}

        /// <summary>
        /// Handlers go in the control's Events list under the EventCommand key, which OnCommand
        /// reads back.
        /// </summary>
        public event CommandEventHandler Command
		{
			add
			{
				Events.AddHandler(PxEdit.EventCommand, value);
			}
			remove
			{
				Events.RemoveHandler(PxEdit.EventCommand, value);
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Passes VisibleButton to PxUtil.RegisterButtonClick on every load, so that call sees
			// whether the button is shown in this request.
			PxUtil.RegisterButtonClick(this, VisibleButton);
		}

		/// <summary>
		/// Validates first when CausesValidation is set, then looks in the posted form for the
		/// button's key. Only a clicked submit button sends its name and value, so that key is
		/// present only when this button was pressed; its value, the button's text, becomes
		/// ButtonText, and then Click and Command are raised in that order.
		/// </summary>
		protected virtual void RaisePostBackEvent(string eventArgument)
		{
			if (CausesValidation)
			{
				Page.Validate(ValidationGroup);
			}

			NameValueCollection nvc;
			nvc = null;
			if (Page.IsPostBack)
			{
				nvc = Context.Request.Form;
			}

			if (nvc != null)
			{
				if (nvc["pxbtn" + this.UniqueID + "_EEE"] != null)
				{
					string newText = nvc["pxbtn" + this.UniqueID + "_EEE"];
					if (!ButtonText.Equals(newText, StringComparison.Ordinal))
						ButtonText = newText;
					OnClick(EventArgs.Empty);
					OnCommand(new CommandEventArgs(CommandName, CommandArgument));
				}
			}
		}

		/// <summary>
		/// The interface call goes to the protected virtual method, so subclasses can override the
		/// handling.
		/// </summary>
		void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
		{
			this.RaisePostBackEvent(eventArgument);
		}

		/// <summary>
		/// Invokes Command handlers and then bubbles the same arguments up to parent controls, for
		/// example a data-bound container.
		/// </summary>
		protected virtual void OnCommand(CommandEventArgs e)
		{
            CommandEventHandler commandHandler =
                (CommandEventHandler)Events[PxEdit.EventCommand];
			if (commandHandler != null)
			{
				commandHandler(this, e);
			}
			RaiseBubbleEvent(this, e);
		}

		/// <summary>
		/// With nothing stored, the getter returns "ButtonText" while the button is visible and an
		/// empty string otherwise.
		/// </summary>
		public string ButtonText
		{
			get
			{
				string szButtonText = (string)ViewState["ButtonText"];
				if (szButtonText != null)
				{
					return szButtonText;
				}
				else
				{
					if (VisibleButton)
						return szButtonText = "ButtonText";//default if Visible
					else return string.Empty;
				}
			}
			set
			{
				ViewState["ButtonText"] = value;
				// Setting an empty string does not hide the button; only VisibleButton = false
				// does.
				if (value != "") VisibleButton = true;
				if (fButton != null) fButton.Text = value;
			}

		}

		#endregion
		#region Label
		/// <summary>
		/// With nothing stored, the getter returns cCaptionText, never null.
		/// </summary>
		public string Caption
		{
			get
			{
				string szCaption = (string)ViewState["Caption"];
				if (szCaption != null)
				{
					return szCaption;
				}
				else
				{
					return cCaptionText;
				}
			}
			set
			{
				ViewState["Caption"] = value;
				// Rebuilds the label text with the same rules as CreateChildControls, so a change
				// after the children exist still appears.
				if (fLabel != null)
				{
					if (AddTableRow)
					{
						fLabel.Text = Caption + "&nbsp;&nbsp";
					}
					else if (CaptionOnTop)
						fLabel.Text = Caption + "<br>";
					else fLabel.Text = Caption + "&nbsp;&nbsp";
				}
			}
		}

		public string RCaption
		{
			get
			{
				string szCaption = (string)ViewState["RCaption"];
				if (szCaption != null)
				{
					return szCaption;
				}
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
					else if (CaptionOnTop)
						fRLabel.Text = RCaption + "<br>";
					else fRLabel.Text = RCaption + "&nbsp;&nbsp";
				}
			}
		}
		/// <summary>
		/// A missing entry reads as false. Turning the button on turns AutoPostBack off, so editing
		/// the text no longer posts the page back and the button does instead.
		/// </summary>
		public bool VisibleButton
		{
			get
			{
				Object obj = ViewState["VisibleButton"];

				return ((obj != null) && (bool)obj);
			}
			set
			{
				ViewState["VisibleButton"] = value;
				if (value) AutoPostBack = false;
			}
		}

		public bool VisibleLabel
		{
			get
			{
				Object obj = ViewState["VisibleLabel"];

				return ((obj != null) && (bool)obj);
			}
			set
			{
				ViewState["VisibleLabel"] = value;
			}
		}

		/// <summary>
		/// Width of the caption cell in pixels; 0 means no width is written unless TableBegin
		/// supplies 180.
		/// </summary>
		public int CaptionWidth
		{
			get
			{
				Object obj = ViewState["CaptionWidth"];

				if (obj != null) return (int)obj;
				else return 0;
			}
			set { ViewState["CaptionWidth"] = value; }
		}

		public bool AddTableRow
		{
			get
			{
				Object obj = ViewState["AddTableRow"];

				return ((obj != null) && (bool)obj);
			}
			set
			{
				ViewState["AddTableRow"] = value;
				// Assigning Caption to itself reruns the Caption setter, which rebuilds the label
				// text for the new table mode.
				Caption = Caption;
			}
		}
		#endregion

		#region PxWebQuery

        /// <summary>
        /// Set-only. The first assignment stores the query's ID and subscribes to its events. When
        /// an ID is already stored, for example after a postback restored it from ViewState, the
        /// query is found again by that name and subscribed instead of value. Subscriptions are not
        /// kept between requests, so this must be assigned on each request, and each assignment
        /// adds the handlers again.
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
		/// Only a visible, enabled control is checked. An empty box is checked as an empty string,
		/// a lookup field by the key matching the shown text, a date field against
		/// PxCulture.DateFormat, and any other field as raw text. A non-empty result marks the row
		/// as not postable and stores the message for Render.
		/// </summary>
		void value_BeforeValidPost(object sender, EventArgs e)
		{

			string szValidError;

			if (Visible && Enabled)
			{
				if (PxDataSourceIdName != string.Empty)
				{
					PxWebQuery xqu = GetPxWebQueryFromName(PxDataSourceIdName);

					if (string.IsNullOrEmpty(Text))
						szValidError = xqu.IsValidField(FieldName, string.Empty);
					else
						if (xqu.IsFieldParamWebQuery(FieldName))
							szValidError = xqu.IsValidField(FieldName, xqu.GetKeyFromParamWebQuery(FieldName, Text));
						else
							if (xqu.IsFieldDate(FieldName))
							{
								string trimdate = Text;
								// When the date format has no spaces, all spaces are taken out of
								// the input so the exact-format check does not fail on them.
								if (PxCulture.DateFormat.IndexOf(" ") == -1) //dla formatow w polskiej wersji sa bez spacji dlatego usuwam
								{
									trimdate = trimdate.Replace(" ", "");
								}
								szValidError = xqu.IsValidField(FieldName, trimdate, null, PxCulture.DateFormat);
							}

							else szValidError = xqu.IsValidField(FieldName, Text);





					if (!string.IsNullOrEmpty(szValidError))
					{
						xqu.IsValidRowToPost = false;
						ValidError = szValidError;
					}
				}
			}
		}

		/// <summary>
		/// Copies Text into the field before the query posts: empty becomes DBNull, a lookup field
		/// gets the key, a byte-array column gets PxUtil.StrToByteArray(Text), and any other field
		/// gets Text, encrypted first when EncryptText is on.
		/// </summary>
		void PxWebQuery_BeforePost(object sender, EventArgs e)
		{
			if (Visible && Enabled)
			{
				if (PxDataSourceIdName != string.Empty)
				{
					PxWebQuery xqu = GetPxWebQueryFromName(PxDataSourceIdName);
					if (Text == "")
						xqu.Fields[FieldName] = System.DBNull.Value;
					else
						if (xqu.IsFieldParamWebQuery(FieldName))
							xqu.Fields[FieldName] = xqu.GetKeyFromParamWebQuery(FieldName, Text);
						else if ((xqu.DataSource().Columns[FieldName].DataType == typeof(System.Byte[])))
						{
							xqu.Fields[FieldName] =  PxUtil.StrToByteArray(Text);
						}
						else
						{ // umoliwia zapis wartosci poza karta bezposrednio za pomoca kodu
							if (!bEncryptText)
								xqu.Fields[FieldName] = Text;
							else xqu.Fields[FieldName] = Component.TripleDESEncryption.Encrypt(Text, false);
						}


				}
			}
		}

		public string PxDataSourceIdName
		{
			get
			{
				string szPxDataSourceIdName = (string)ViewState["PxDataSourceIdName"];
				if (szPxDataSourceIdName == null)
				{
					return string.Empty;
				}
				return szPxDataSourceIdName;
			}
			set
			{
				ViewState["PxDataSourceIdName"] = value;
			}
		}


		public string FieldName
		{
			get
			{
				string szFieldName = (string)ViewState["FieldName"];
				if (szFieldName == null)
				{
					return string.Empty;
				}
				return szFieldName;
			}
			set
			{
				ViewState["FieldName"] = value;
			}
		}

		/// <summary>
		/// Stored as an int and cast back, and right-justify is the default when nothing is stored.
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
				ViewState["AlignLabel"] = (int)value;
			}
		}
		#endregion

		#region private
		/// <summary>
		/// Skips loading on a postback while the query is inserting or editing, so the value the
		/// user posted is not replaced by the stored one.
		/// </summary>
		private void LoadDataFromPxWebQuery()
		{
			
            if (PxDataSourceIdName != string.Empty)
			{
                PxWebQuery xqu = GetPxWebQueryFromName(PxDataSourceIdName);
				{

					if (this.Page.IsPostBack && (xqu.StateQuery == PxWebQuery.eStateQuery.sqInsert || xqu.StateQuery == PxWebQuery.eStateQuery.sqEdit)) //pobieranie wartosci Text z WebQuery gdy nie findajac PostBack
					{
					}
					else
					{
						// The primary key field is drawn narrow and grey, and stays read-only.
						if (FieldName.ToLower() == xqu.PK_Name.ToLower())
						{
							Width = 55;
							ForeColor = System.Drawing.Color.DarkGray;
						}
						// Editable only while the query is inserting or editing and the field is
						// not the key; in any other state it is read-only.
						if (xqu.StateQuery == PxWebQuery.eStateQuery.sqInsert || xqu.StateQuery == PxWebQuery.eStateQuery.sqEdit)
						{
							if (FieldName.ToLower() == xqu.PK_Name.ToLower())
							{
								ReadOnly = true;
							}
							else
								ReadOnly = false;
						}
						else
							ReadOnly = true;

						if (Caption == cCaptionText)
							Caption = xqu.Columns[FieldName].Caption;
						// With no rows the box is emptied; otherwise the current row's value is
						// shown, a lookup field by its display value, a blob through
						// PxUtil.ByteArrayToStr, and an encrypted field after Decrypt.
						if (xqu.Count > 0)
						{
							if (xqu.IsFieldParamWebQuery(FieldName))
								Text = xqu.GetValueFromParamWebQuery(FieldName, xqu.Fields[FieldName].ToString());
							else if (xqu.IsFieldBlob(FieldName))
							{
								if (xqu.Fields[FieldName] != System.DBNull.Value)
									Text = PxUtil.ByteArrayToStr((byte[])xqu.Fields[FieldName]);
								else
									Text = string.Empty;
							}
							else if (!bEncryptText)
								Text = xqu.IsFieldDate(FieldName) && xqu.Fields[FieldName] != System.DBNull.Value ? ((DateTime)xqu.Fields[FieldName]).ToString(PxCulture.DateFormat) : xqu.Fields[FieldName].ToString();
							else
							{
								Text = Component.TripleDESEncryption.Decrypt(xqu.Fields[FieldName].ToString(), false);
							}
						}
						else Text = string.Empty;
					}
				}

            }
        }

		/// <summary>
		/// Runs when the query changes state. On insert or edit, the key field is read-only and all
		/// other fields are editable; in any other state the box is read-only. On insert, non-key
		/// fields reload their value and caption from the new row, while on edit Text is left
		/// unchanged.
		/// </summary>
		void xqu_StateChange(object sender, EventArgs e)
		{
            if (PxDataSourceIdName != string.Empty)
			{
                PxWebQuery xqu = GetPxWebQueryFromName(PxDataSourceIdName);
				{
					if (xqu.StateQuery == PxWebQuery.eStateQuery.sqInsert || xqu.StateQuery == PxWebQuery.eStateQuery.sqEdit)
					{
						if (FieldName.ToLower() == xqu.PK_Name.ToLower())
						{
							ReadOnly = true;
							if (xqu.StateQuery == PxWebQuery.eStateQuery.sqInsert) Text = xqu.Fields[FieldName].ToString(); // the new key, not the last record's
						}
						else
						{
							ReadOnly = false;

							if (xqu.StateQuery == PxWebQuery.eStateQuery.sqInsert)
							{
								if (Caption == cCaptionText)
									Caption = xqu.Columns[FieldName].Caption;

								if (xqu.IsFieldParamWebQuery(FieldName))
									Text = xqu.GetValueFromParamWebQuery(FieldName, xqu.Fields[FieldName].ToString());
								else if (xqu.IsFieldBlob(FieldName))
								{
									if (xqu.Fields[FieldName] != System.DBNull.Value)
										Text = PxUtil.ByteArrayToStr((byte[])xqu.Fields[FieldName]);
									else
										Text = string.Empty;
								}
								else if (!bEncryptText)
									Text = xqu.IsFieldDate(FieldName) && xqu.Fields[FieldName] != System.DBNull.Value ? ((DateTime)xqu.Fields[FieldName]).ToString(PxCulture.DateFormat) : xqu.Fields[FieldName].ToString();
								else
								{
									Text = Component.TripleDESEncryption.Decrypt(xqu.Fields[FieldName].ToString(), false);
								}
							}
						}
					}
					else
						ReadOnly = true;

				}

			}
		}

		#endregion

	}



}
