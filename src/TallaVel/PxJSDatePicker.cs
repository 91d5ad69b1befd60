/*
 * Binds one date field of a PxWebQuery, found by ID, to a composite control made of a caption
 * label, a JSDatePicker and a right-hand label. On postback, CreateChildControls reads the typed
 * text from Request.Form into fValueJSDatePicker. Assigning PxDataSource subscribes to the query's
 * BeforeValidPost, BeforePost and StateChange events: the first validates that text, the second
 * writes it into the record, the third resets ReadOnly and the date. RenderContents first calls
 * LoadDataFromPxWebQuery to settle SelectedDate, ReadOnly and ValidError, then writes the
 * children, either inline or wrapped in table markup. Settings live in ViewState, and
 * DateTime.MinValue stands for "no date".
 */
using System.ComponentModel;
using System.Web;
using System.Web.UI.WebControls;
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Web.UI;
using System.Collections.Specialized;

namespace TallaVel
{
  /// <summary>
  /// Children are built once in CreateChildControls and then written by hand in RenderContents, so
  /// their order in Controls does not decide the output.
  /// </summary>
  public class PxJSDatePicker : CompositeControl, INamingContainer
  {
    /// <summary>
    /// Null until CreateChildControls runs; LoadDataFromPxWebQuery and RenderContents use it
    /// directly, so child controls must exist before rendering.
    /// </summary>
    JSDatePicker jsPicker;
    Label fLabel;
    Label fRLabel;
    public bool CaptionOnTop = false;

    // variable for correct validation
    string fValueJSDatePicker;
    /// <summary>
    /// When non-empty, RenderContents shows this text in red in place of RCaption; it is filled by
    /// BeforeValidPost or by the postback branch of LoadDataFromPxWebQuery.
    /// </summary>
    public string ValidError = string.Empty;
    public bool TableBegin = false;
    public bool TableEnd = false;
    public bool AddTdToLabel = false;
    public bool AddOnlyTdToLabel = false;
    // false: the date is the record's, the query having just changed its state (set by PxGreatRepeater)
    internal bool bFromForm = true;

    public PxJSDatePicker()
    {
      if (Caption == null) Caption = "Caption: ";
      VisibleLabel = true;
      // Width is copied to the inner picker in CreateChildControls.
      this.Width = 40;
    }
    public PxJSDatePicker(string sCaption, string sDateValue, bool bAddTableRow, bool bTableBegin, bool bTableEnd, string sButtonText)
    {
      this.Caption = sCaption;
      // Convert.ToDateTime parses with the current culture and throws FormatException on text it
      // cannot read; a null string gives DateTime.MinValue.
      this.SelectedDate = Convert.ToDateTime(sDateValue);
      // The AddTableRow setter reassigns Caption, so the label suffix follows this flag.
      this.AddTableRow = bAddTableRow;
      this.TableBegin = bTableBegin;
      this.TableEnd = bTableEnd;
      VisibleLabel = true;
      this.Width = 40;
    }
    /// <summary>
    /// Method FindControl in Page.Form not found controls in PlaceHolders, search in container
    /// </summary>

    public PxWebQuery GetPxWebQueryFromName(string PxDataSourceIdName)
    {
      // The fallback looks in each top-level ContentPlaceHolder of the form, then in
      // ContentPlaceHolders two levels inside a top-level UpdatePanel (panel, its child, the
      // placeholder). It returns null when nothing is found, and the callers below use the result
      // at once, so the stored ID must resolve.
      PxWebQuery xqu = (PxWebQuery)this.Page.Form.FindControl(PxDataSourceIdName);

      if (xqu == null)
      {
        for (int i = 0; i < this.Page.Form.Controls.Count; i++)
        {
          if (this.Page.Form.Controls[i] is ContentPlaceHolder)
          {
            ContentPlaceHolder CNT = this.Page.Form.Controls[i] as ContentPlaceHolder;
            xqu = (PxWebQuery)CNT.FindControl(PxDataSourceIdName);
            if (xqu != null) return xqu;
          }

          if (this.Page.Form.Controls[i] is UpdatePanel)
          {
            UpdatePanel UPP = this.Page.Form.Controls[i] as UpdatePanel;
            for (int k = 0; k < UPP.Controls.Count; k++)
            {
              Control UPC = UPP.Controls[k];
              for (int j = 0; j < UPC.Controls.Count; j++)
              {
                if (UPC.Controls[j] is ContentPlaceHolder)
                {
                  ContentPlaceHolder CNT = UPC.Controls[j] as ContentPlaceHolder;
                  xqu = (PxWebQuery)CNT.FindControl(PxDataSourceIdName);
                  if (xqu != null) return xqu;
                }
              }
            }
          }

        }

      }
      return xqu;
    }

    public string Caption
    {
      get
      {
        // The literal "Caption: " is both the fallback and the marker that no caption was set;
        // LoadDataFromPxWebQuery and xqu_StateChange replace it with the column caption.
        string Get_Caption = (string)ViewState["Caption"];
        if (Get_Caption != null)
        {
          return Get_Caption;
        }
        else
        {
          string taDefault = "Caption: ";
          return taDefault;
        }
      }
      set
      {
        ViewState["Caption"] = value;
        // Keeps an already-built label in step: "<br>" puts the picker below the caption only
        // outside table mode, otherwise two non-breaking spaces follow.
        if (fLabel != null)
        {
          if (AddTableRow) fLabel.Text = Caption + "&nbsp;&nbsp";
          else
            if (CaptionOnTop) fLabel.Text = Caption + "<br>";
            else fLabel.Text = Caption + "&nbsp;&nbsp";
        }
      }
    }

    public string RCaption
    {
      get
      {
        // An empty RCaption means nothing is shown to the right of the picker unless there is a
        // validation error.
        string sRCaption = (string)ViewState["RCaption"];
        if (sRCaption != null)
        {
          return sRCaption;
        }
        else
          return string.Empty;
      }
      set 
      {
        ViewState["RCaption"] = value;
        if (fRLabel != null)
        {
          if (AddTableRow) fRLabel.Text = RCaption + "&nbsp;&nbsp";
          else
            if (CaptionOnTop) fRLabel.Text = RCaption + "<br>";
            else fRLabel.Text = RCaption + "&nbsp;&nbsp";
        }
      }
    }

    public bool VisibleLabel
    {
      get
      {
        object oVisibleLabel = ViewState["VisibleLabel"];
        // A missing entry reads as false, so both constructors set it to true.
        return ((oVisibleLabel != null) && ((bool)oVisibleLabel));
      }
      set
      {
        ViewState["VisibleLabel"] = value;
      }
    }

    public int CaptionWidth
    {
      get
      {
        object oCaptionWidth = ViewState["CaptionWidth"];
        // Zero means no explicit width; in table mode with TableBegin a 180px width is used
        // instead.
        if (oCaptionWidth != null) return (int)oCaptionWidth;
        else return 0;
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
        object o = ViewState["AddTableRow"];
        return ((o != null) && ((bool)o));
      }
      set 
      { 
        ViewState["AddTableRow"] = value;
        // Re-running the Caption setter refreshes the label suffix for the new row mode.
        Caption = Caption;
      }
    }

    public enumAlignLabel AlignLabel
    {
      get
      {
        // The value is stored as an int and unboxed back to the enum; RenderContents uses its int
        // value as an index into PxEdit.AlignString.
        if (ViewState["AlignLabel"] == null) return enumAlignLabel.taRightJustify;
        else
        {
          enumAlignLabel oAlignLabel = (enumAlignLabel)ViewState["AlignLabel"];
          return oAlignLabel;
        }
      }
      set
      {
        ViewState["AlignLabel"] = (int)value;
      }
    }

    public bool ReadOnly
    {
      get
      {
        // Recomputed from the query state by LoadDataFromPxWebQuery and xqu_StateChange, then
        // copied to the picker in RenderContents.
        object o = ViewState["ReadOnly"];
        return ((o != null) && ((bool)o));
      }
      set
      {
        ViewState["ReadOnly"] = value;
      }
    }

    public string DateFormat
    {
      get
      {
        string sDateFormat = (string)ViewState["DateFormat"];
        // With no format of its own, the control follows PxCulture.DateFormat.
        if (sDateFormat == null) return PxCulture.DateFormat; else return sDateFormat;
      }
      set
      {
        ViewState["DateFormat"] = value;
      }
    }
    
    /// <summary>
    /// Write-only. The first assignment stores the query ID and subscribes to value. Once an ID is
    /// stored (as after a postback, since it lives in ViewState), later assignments ignore value,
    /// look the query up by that ID and subscribe again; each assignment adds one more set of
    /// handlers.
    /// </summary>
    public PxWebQuery PxDataSource
    {
      set
      {
        // if not set, first initialization
        if (PxDataSourceIdName == string.Empty)
        {
          PxDataSourceIdName = value.ID;
          value.BeforeValidPost += new BeforeValidPostEventHandler(value_BeforeValidPost);
          value.BeforePost += new BeforePostEventHandler(PxWebQuery_BeforePost);
          value.StateChange += new StateChangeEventHandler(xqu_StateChange);
        }
        else
        {
          if (PxDataSourceIdName != string.Empty)
          {
            PxWebQuery xqu = GetPxWebQueryFromName(PxDataSourceIdName);
            xqu.BeforeValidPost += new BeforeValidPostEventHandler(value_BeforeValidPost);
            xqu.BeforePost += new BeforePostEventHandler(PxWebQuery_BeforePost);
            xqu.StateChange += new StateChangeEventHandler(xqu_StateChange);
          }
        }
      }
    }

    /// <summary>
    /// Runs before the query posts a row. Hidden or disabled pickers are skipped. Empty text is
    /// still passed to IsValidField. For parameter fields the typed display text is first mapped to
    /// its key, and any error marks the row as not postable and keeps the message for rendering.
    /// </summary>
    void value_BeforeValidPost(object sender, EventArgs e)
    {
      // check validation before post, if not valid row, not post row before try
      if (this.Visible && this.Enabled)
      {
        if (PxDataSourceIdName != string.Empty)
        {
          PxWebQuery xqu = GetPxWebQueryFromName(PxDataSourceIdName);
          string sError;

          if (string.IsNullOrEmpty(fValueJSDatePicker)) sError = xqu.IsValidField(FieldName, fValueJSDatePicker, null, DateFormat);
          else
            if (xqu.IsFieldParamWebQuery(FieldName)) sError = xqu.IsValidField(FieldName, xqu.GetKeyFromParamWebQuery(FieldName, fValueJSDatePicker), null, DateFormat);
            else sError = xqu.IsValidField(FieldName, fValueJSDatePicker, null, DateFormat);

          if (!string.IsNullOrEmpty(sError))
          {
            xqu.IsValidRowToPost = false;
            ValidError = sError;
          }
        }
      }
    }

    /// <summary>
    /// Writes the typed text into the record: empty becomes DBNull, a parameter field gets its key,
    /// and any other text goes through ParseDate, which throws FormatException when the text
    /// matches none of its formats.
    /// </summary>
    private void PxWebQuery_BeforePost(object sender, EventArgs e)
    {
      if (this.Visible && this.Enabled)
      {
        if (PxDataSourceIdName != string.Empty)
        {
          PxWebQuery xqu = GetPxWebQueryFromName(PxDataSourceIdName);
          if (string.IsNullOrEmpty(fValueJSDatePicker)) xqu.Fields[FieldName] = DBNull.Value;
          else
            if (xqu.IsFieldParamWebQuery(FieldName)) xqu.Fields[FieldName] = xqu.GetKeyFromParamWebQuery(FieldName, fValueJSDatePicker);
            else xqu.Fields[FieldName] = ParseDate(fValueJSDatePicker);
        }
      }
    }

    /// <summary>
    /// An empty name means no query is bound. All query work is then skipped, and
    /// CreateChildControls treats the posted date as the control's own.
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
        else return s;
      }
      set { ViewState["PxDataSourceIdName"] = value; }
    }

    public string FieldName
    {
      get
      {
        // Compared to the query's PK_Name without regard to case, so the key column is always
        // shown read-only.
        string s = (string)ViewState["FieldName"];
        if (s == null)
        {
          return string.Empty;
        }
        else return s;
      }
      set { ViewState["FieldName"] = value; }
    }

    /// <summary>
    /// A non-empty class makes the picker use JSDatePicker(CssClass) and gives the labels the
    /// "-label" and "-rlabel" classes. It also stops RenderContents from setting background
    /// colours.
    /// </summary>
    public override string CssClass
    {
      get
      {
        string s = (string)ViewState["CssClass"];
        if (s == null)
        {
          return string.Empty;
        }
        else return s;
      }
      set { ViewState["CssClass"] = value; }
    }

    /// <summary>
    /// Chooses between showing the record and keeping what the user typed. The record branch is
    /// taken on a first request, when bFromForm is false, when the control is disabled, when the
    /// query is in neither insert nor edit, or when the query has just gone from browse to insert.
    /// For example, a postback with the query in edit and an enabled control falls to the else
    /// branch and keeps the posted text.
    /// </summary>
    private void LoadDataFromPxWebQuery()
    {
      if (PxDataSourceIdName != string.Empty)
      {
        PxWebQuery xqu = GetPxWebQueryFromName(PxDataSourceIdName);
        if (!((this.Page.IsPostBack) && bFromForm && ((this.Enabled)) && ((xqu.StateQuery == PxWebQuery.eStateQuery.sqInsert) || (xqu.StateQuery == PxWebQuery.eStateQuery.sqEdit))) || ((xqu.StateQueryPrevious == PxWebQuery.eStateQuery.sqBrowse) && (xqu.StateQuery == PxWebQuery.eStateQuery.sqInsert)))
        {
          // The previous state is shared on the query, so controls rendered later in the same
          // request no longer see a browse-to-insert change.
          xqu.StateQueryPrevious = PxWebQuery.eStateQuery.sqInsert;

          // The primary-key field is greyed and locked in the inner picker, apart from the
          // ReadOnly property below.
          if (FieldName.ToLower() == xqu.PK_Name.ToLower())
          {
            jsPicker.ReadOnly = true;
            jsPicker.Width = 40;
            jsPicker.ForeColor = Color.DarkGray;
          }

          // if not edit or insert, read only
          if ((xqu.StateQuery == PxWebQuery.eStateQuery.sqInsert) || (xqu.StateQuery == PxWebQuery.eStateQuery.sqEdit)) 
          {
            // if primary key, read only
            if (FieldName.ToLower() == xqu.PK_Name.ToLower()) 
            {
              ReadOnly = true;
            }
            else 
            {
              if (this.Enabled) ReadOnly = false;
              else ReadOnly = true;
            }
          }
          else
          {
            ReadOnly = true;
          }

          // Only the default caption is replaced, so a caption set by the page survives.
          if (Caption == "Caption: ")
            Caption = xqu.Columns[FieldName].Caption;

          // For parameter fields the stored key is turned back into its display value before
          // conversion.
          if (xqu.IsFieldParamWebQuery(FieldName)) SelectedDate = Convert.ToDateTime(xqu.GetValueFromParamWebQuery(FieldName, xqu.Fields[FieldName].ToString()));
          else
          {
            // An empty result set shows no date.
            if (xqu.Count == 0)
            {
              SelectedDate = DateTime.MinValue; 
            }
            else
            {
              // A DBNull field turns into an empty string here and so shows no date.
              if (!string.IsNullOrEmpty(xqu.Fields[FieldName].ToString()))
              {
                DateTime d;
                d= Convert.ToDateTime(xqu.Fields[FieldName]);
                SelectedDate = d;
              }
              else
              {
                SelectedDate = DateTime.MinValue;
              }
            }
          }
        }
        else
        {
          // A postback that keeps the user's input: the date comes from the form, not from the
          // record.
          if ((this.Page.IsPostBack) && !((xqu.StateQuery == PxWebQuery.eStateQuery.sqInsert) && (xqu.StateQuery == PxWebQuery.eStateQuery.sqEdit)))
          {
            // fValueJSDatePicker is not kept in ViewState, so it is read from Request.Form again.
            fValueJSDatePicker = GetValueFromContext(this.UniqueID + "_PxJSDatePicker");

            if (Caption == "Caption: ")
              Caption = xqu.Columns[FieldName].Caption;

            if (xqu.IsFieldParamWebQuery(FieldName)) SelectedDate = Convert.ToDateTime(xqu.GetValueFromParamWebQuery(FieldName, fValueJSDatePicker));
            else
            {
              // Invalid text is kept in the picker with isInvalidDate set, so the user sees what
              // they typed next to the error, while SelectedDate becomes MinValue.
              if (!string.IsNullOrEmpty(fValueJSDatePicker))
              {
                jsPicker.isInvalidDate = false;
                ValidError = string.Empty;
                ValidError = xqu.IsValidField(FieldName, fValueJSDatePicker, null, DateFormat);

                if (string.IsNullOrEmpty(ValidError)) SelectedDate = ParseDate(fValueJSDatePicker);
                else
                {
                  SelectedDate = DateTime.MinValue;
                  jsPicker.isInvalidDate = true;
                  jsPicker.text = fValueJSDatePicker;
                }
              }
              else
              {
                SelectedDate = DateTime.MinValue;
              }
            }

          }
        }
      }
    }

    /// <summary>
    /// Runs when the query changes state. Insert or edit unlocks non-key fields of an enabled
    /// control; edit then loads the record's date, and insert clears it to MinValue. Any other
    /// state locks the field.
    /// </summary>
    void xqu_StateChange(object sender, EventArgs e)
    {
      if (PxDataSourceIdName != string.Empty)
      {
        PxWebQuery xqu = GetPxWebQueryFromName(PxDataSourceIdName);        
        // if not edit or insert, read only
        if ((xqu.StateQuery == PxWebQuery.eStateQuery.sqInsert) || (xqu.StateQuery == PxWebQuery.eStateQuery.sqEdit))
        {
          // if primary key, read only
          if (FieldName.ToLower() == xqu.PK_Name.ToLower())
          {
            ReadOnly = true;
          }
          else 
          {
            if (this.Enabled) ReadOnly = false;
            else ReadOnly = true;

            if (xqu.StateQuery == PxWebQuery.eStateQuery.sqEdit)
            {
              if (Caption == "Caption: ")
                Caption = xqu.Columns[FieldName].Caption;

              if (xqu.IsFieldParamWebQuery(FieldName)) SelectedDate = Convert.ToDateTime(xqu.GetValueFromParamWebQuery(FieldName, xqu.Fields[FieldName].ToString()));
              else
              {
                if (!string.IsNullOrEmpty(xqu.Fields[FieldName].ToString()))
                {
                  DateTime d;
                  d = Convert.ToDateTime(xqu.Fields[FieldName]);
                  SelectedDate = d;
                }
                else
                {
                  SelectedDate = DateTime.MinValue;
                }
              }
            }
            else
            {
              SelectedDate = DateTime.MinValue;
            }
          }
        }
        else
        {
          ReadOnly = true;
        }
      }
    }

    // a posted date as the validation reads it: in DateFormat, or in the culture's short format when DateFormat is the culture's
    private DateTime ParseDate(string sValue)
    {
      // Formats are tried as a set: DateFormat, the culture's short date, and short date plus a
      // space and short time. DateTimeStyles.None rejects surrounding spaces, and text matching
      // none of them throws FormatException.
      string[] formats = { DateFormat, PxCulture.GetText("sDateShortFormat"), PxCulture.GetText("sDateShortFormat") + " " + PxCulture.GetText("sTimeShortFormat") };
      return DateTime.ParseExact(sValue, formats, new System.Globalization.CultureInfo(PxCulture.CurrentCulture.ToString()), System.Globalization.DateTimeStyles.None);
    }

    /// <summary>
    /// Only on postback does this scan the posted form, taking the first key that contains both "$"
    /// + sName and this.ID + "$". For example, the key "dp1$dp1_PxJSDatePicker" matches for sName
    /// "dp1_PxJSDatePicker" and ID "dp1". With no match it returns an empty string.
    /// </summary>
    private string GetValueFromContext(string sName)
    {
      string name;
      NameValueCollection ButtForms = null;

      if (this.Page.IsPostBack)
      {
        ButtForms = base.Context.Request.Form;
      }

      if (ButtForms != null)
      {
        for (int i = 0; i < ButtForms.AllKeys.Length; i++)
        {
          if (ButtForms.AllKeys[i].IndexOf("$" + sName) != -1)
          {
            if (ButtForms.AllKeys[i].IndexOf(this.ID + "$") != -1)
            {
              name = ButtForms.AllKeys[i].ToString();
              name = ButtForms[name];
              return name;
            }
          }
        }
      }

      return string.Empty;
    }

    protected override void CreateChildControls()
    {
      if (this.Page.IsPostBack)
      {
        // The typed text is read before anything else, so the query's event handlers and
        // LoadDataFromPxWebQuery find it in fValueJSDatePicker.
        fValueJSDatePicker = GetValueFromContext(this.UniqueID + "_PxJSDatePicker");
      }

      fLabel = new Label();
      // Label IDs come from UniqueID and their view state is off, because their text is rebuilt on
      // every request.
      fLabel.ID = "lbl" + UniqueID;
      fLabel.EnableViewState = false;
      fRLabel = new Label();
      fRLabel.ID = "lblR" + UniqueID;
      fRLabel.EnableViewState = false;
      if (AddTableRow) fLabel.Text = Caption + "&nbsp;&nbsp";
      else
        if (CaptionOnTop) fLabel.Text = Caption + "<br>";
        else fLabel.Text = Caption + "&nbsp;&nbsp";

      fLabel.Font.Bold = false;
      if (!string.IsNullOrEmpty(CssClass)) fLabel.CssClass = CssClass + "-label";
      if (!string.IsNullOrEmpty(CssClass)) fRLabel.CssClass = CssClass + "-rlabel";

      Controls.Add(fLabel);

      if (!string.IsNullOrEmpty(CssClass)) jsPicker = new JSDatePicker(CssClass);
      else jsPicker = new JSDatePicker();
      // The picker's ID holds this control's UniqueID; GetValueFromContext searches the form for
      // that same name.
      jsPicker.ID = this.UniqueID + "_PxJSDatePicker";
      jsPicker.SelectedDate = SelectedDate;
      jsPicker.Width = this.Width;

      // with no PxDataSource the posted date is the control's own
      if (this.Page.IsPostBack && PxDataSourceIdName == string.Empty)
      {
        // With no query, the text is checked with PxValidation.isDateEx2 before ParseDate, so bad
        // input gives MinValue and stays visible as typed instead of throwing.
        if (string.IsNullOrEmpty(fValueJSDatePicker)) SelectedDate = DateTime.MinValue;
        else if (PxValidation.isDateEx2(fValueJSDatePicker, DateFormat)) SelectedDate = ParseDate(fValueJSDatePicker);
        else
        {
          SelectedDate = DateTime.MinValue;
          jsPicker.isInvalidDate = true;
          jsPicker.text = fValueJSDatePicker;
        }
      }

      Controls.Add(jsPicker);
      Controls.Add(fRLabel);
      
      // Base processing runs only after all three children are in Controls.
      base.CreateChildControls();
    }

    protected override void RenderContents(HtmlTextWriter output)
    {
      // Loading from the query first means ReadOnly, SelectedDate and ValidError are current
      // before anything is written.
      LoadDataFromPxWebQuery();
      if (string.IsNullOrEmpty(CssClass))
      {
        if (!this.Enabled)
        {
          jsPicker.BackColor = Color.White;
        }
        else
        {
          // Without a CssClass, editable and disabled pickers get a white background and read-only
          // ones a beige background.
          if (!ReadOnly) jsPicker.BackColor = Color.White; else jsPicker.BackColor = Color.Beige;
        }
      }


      // The inner picker stays enabled; locking is done only through its ReadOnly flag.
      jsPicker.Enabled = true;
      jsPicker.ReadOnly = ReadOnly;
      if (!string.IsNullOrEmpty(DateFormat)) jsPicker.DateFormat = DateFormat;
      jsPicker.SelectedDate = SelectedDate;

      // Table mode writes: an opening "<table>" when TableBegin; "<tr><td>" with alignment, unless
      // AddOnlyTdToLabel; the label; a new cell; the picker; the error or right caption; then
      // closing cells and, with TableEnd, "</table>".
      if ((AddTableRow) || (AddTdToLabel) || (AddOnlyTdToLabel))
      {
        string s = string.Empty;
        if (CaptionWidth != 0) s = string.Format("style='width:{0}px; vertical-align:middle'", CaptionWidth);
        // CaptionWidth 120 gives width:120px; CaptionWidth 0 with TableBegin falls back to
        // width:180px; otherwise no style is written.
        if ((string.IsNullOrEmpty(s)) && (TableBegin)) s = string.Format("style='width:{0}px; vertical-align:middle'", 180);

        LiteralControl l;
        if (TableBegin) l = new LiteralControl(string.Format("<table margin=0px pading=0px><tr><td align={0} " + s + ">", PxEdit.AlignString[(int)AlignLabel]));
        else l = new LiteralControl(string.Format("<tr><td align={0} " + s + ">", PxEdit.AlignString[(int)AlignLabel]));

        if (!AddOnlyTdToLabel) l.RenderControl(output);

        if ((VisibleLabel)   )
        {
          fLabel.RenderControl(output);
        }


        LiteralControl c = new LiteralControl("<td style='vertical-align:middle'>");

        c.RenderControl(output);

        if (!string.IsNullOrEmpty(ValidError))
        {
          // When there is an error, the picker and its message sit in a nested table whose picker
          // cell is 138px wide.
          LiteralControl lt1 = new LiteralControl("<table border=0 margin=0 pading=0><tr><td width=138px>");
          lt1.RenderControl(output);
        }

        jsPicker.RenderControl(output);


        if (!string.IsNullOrEmpty(ValidError))
        {
          LiteralControl lt0 = new LiteralControl("<td>");
          lt0.RenderControl(output);

          // The error text replaces RCaption and is shown in red; RCaption is shown in black only
          // when there is no error.
          fRLabel.Text = ValidError;
          fRLabel.ForeColor = Color.Red;
          fRLabel.RenderControl(output);

          LiteralControl lt2 = new LiteralControl("</table>");
          lt2.RenderControl(output);

        }
        else
        {
          if (!string.IsNullOrEmpty(RCaption))
          {
            fRLabel.Text = RCaption;
            fRLabel.ForeColor = Color.Black;
            fRLabel.RenderControl(output);
          }
        }



        // With AddTdToLabel or AddOnlyTdToLabel the row is left open for the surrounding markup to
        // close.
        if ((AddTdToLabel) || (AddOnlyTdToLabel))
        {
        }
        else
        {
          LiteralControl lt = new LiteralControl("<td>");
          lt.RenderControl(output);

          LiteralControl lt1 = new LiteralControl("<td>");
          lt1.RenderControl(output);

          LiteralControl l2;
          if (TableEnd) l2 = new LiteralControl("</table>");
          else l2 = new LiteralControl("");
          l2.RenderControl(output);
        }
      }
      else
      {
        // Inline mode writes the optional label, the picker, and then the error or right caption,
        // with no table markup.
        if (VisibleLabel)
        {
          fLabel.RenderControl(output);
        }
        jsPicker.RenderControl(output);


        if (!string.IsNullOrEmpty(ValidError))
        {
          fRLabel.Text = ValidError;
          fRLabel.ForeColor = Color.Red;
          fRLabel.RenderControl(output);
        }
        else
        {
          if (!string.IsNullOrEmpty(RCaption))
          {
            fRLabel.Text = RCaption;
            fRLabel.ForeColor = Color.Black;
            fRLabel.RenderControl(output);
          }
        }
      }
    }

    public DateTime SelectedDate
    {
      get
      {
        // A missing entry, or any value on MinValue's day, reads as exactly MinValue; MinValue
        // plus ten hours therefore returns MinValue.
        object oSelectedDate = ViewState["SelectedDate"];
        DateTime dtSelectedDate = (oSelectedDate == null) ? DateTime.MinValue : Convert.ToDateTime(oSelectedDate);
        if (dtSelectedDate.Date == DateTime.MinValue)
        {
          return DateTime.MinValue;
        }
        else return dtSelectedDate;
      }
      set
      {
        ViewState["SelectedDate"] = value;
      }
    }

  }
}
