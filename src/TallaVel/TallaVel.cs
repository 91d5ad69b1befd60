/*
 * Shared helpers and types for a set of ASP.NET Web Forms controls. It covers UTF-8 string and
 * byte conversion, queuing an editor's button postback, rendering a hit counter as a PNG image,
 * and a key/value list stored as one "key=value;key=value" string. It also declares enums and
 * delegates for grids, pickers, dataset events and login checks. PxCounter is set up through its
 * properties, and then GetImageCounter draws one bordered cell per digit through DrawNum.
 * PxStringList reads and writes its whole contents through its Text property.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Drawing;
using System.IO;

namespace TallaVel
{
    #region Objects
    public static class PxUtil
    {
        /// <summary>
        /// Unlike ByteArrayToStr, a null string goes straight to Encoding.GetBytes, which throws
        /// ArgumentNullException for it.
        /// </summary>
        public static byte[] StrToByteArray(string str)
        {
            System.Text.Encoding encoding = System.Text.Encoding.UTF8;
            return encoding.GetBytes(str);
        }
        public static string ByteArrayToStr(byte[] str)
        {
            // A null array gives back null rather than an empty string.
            if (str != null)
            {
                System.Text.Encoding encoding = System.Text.Encoding.UTF8;
                return encoding.GetString(str);
            }
            else
                return null;
        }
        // the button of an editor (pxbtn<UniqueID>_EEE) was clicked: its Click and Command come with the page's postback events
        internal static void RegisterButtonClick(Control control, bool visibleButton)
        {
            // The named form field is posted only when that button submitted the form. The cast
            // means the control must implement IPostBackEventHandler, or it throws
            // InvalidCastException; once registered, the page calls the control's
            // RaisePostBackEvent.
            if (visibleButton && control.Page.IsPostBack && control.Page.Request.Form["pxbtn" + control.UniqueID + "_EEE"] != null)
                control.Page.RegisterRequiresRaiseEvent((IPostBackEventHandler)control);
        }

    }
	public class PxCounter
	{
		private string _FontColor;
		public string FontColor
		{
			get
			{
				return _FontColor;
			}
			set
			{
				_FontColor = value;
			}	
		}
		private string _BackColor;
		public string BackColor
		{
			get
			{
				return _BackColor;
			}
			set
			{
				_BackColor = value;
			}	
		}
		private string _BorderColor;
		public string BorderColor
		{
			get
			{
				return _BorderColor;
			}
			set
			{
				_BorderColor = value;
			}	
		}
		private int _MaxNumOfDisplay;
		public int MaxNumOfDisplay
		{
			get
			{
				return _MaxNumOfDisplay;
			}
			set
			{				
				_MaxNumOfDisplay=value;
			}	
		}
		private int _Value;
		public int Value
		{
			get
			{
				return _Value;
			}
			set
			{
				_Value=value;
			}	
		}
		private int _CellWidth;
		public int CellWidth
		{
			get
			{
				return _CellWidth;
			}
			set
			{
				_CellWidth=value;
			}	
		}
		private int _CellHeight;
		public int CellHeight
		{
			get
			{
				return _CellHeight;
			}
			set
			{
				_CellHeight=value;
			}	
		}
		private int _FontSize;
		public int FontSize
		{
			get
			{
				return _FontSize;
			}
			set
			{
				_FontSize=value;
			}	
		}
		/// <summary>
		/// Thirty zeros, the same length as the digit cap that GetImageCounter applies.
		/// </summary>
		internal string sNull="000000000000000000000000000000";//zero for null value to show


		/// <summary>
		/// Defaults give ten digits showing 1 in 15x20 pixel cells. The colors are HTML hex
		/// strings, which ColorTranslator.FromHtml parses when the image is drawn.
		/// </summary>
		public PxCounter()		
		{
			MaxNumOfDisplay=10;	
			Value=1;
			FontColor="#E52B50";
			BackColor="#C9FFE5";
			BorderColor="#00308F";
			CellWidth=15;
			CellHeight=20;
			FontSize=12;
		}
		public byte[] GetImageCounter()
		{									
			// The cap is written back through the property, so it stays after this call.
			if(MaxNumOfDisplay > 30)
				MaxNumOfDisplay=30;
			// PadLeft only pads and never truncates. Value 1234 with MaxNumOfDisplay 6 gives
			// "001234" and an image 6*15 = 90 pixels wide, but a value longer than the cap widens
			// the image instead.
			string sValue = Value.ToString().PadLeft(MaxNumOfDisplay, '0');			
			int picWidth = CellWidth * sValue.Length;			
			int picHeight = CellHeight;
			// A CellWidth or CellHeight of zero or less makes the Bitmap constructor throw
			// ArgumentException.
			Bitmap pic = new Bitmap(picWidth, picHeight);				
			Graphics g = Graphics.FromImage(pic);				
			System.Drawing.Brush b = new SolidBrush(ColorTranslator.FromHtml(BackColor));				

			// The whole image gets the background color first, so the cell borders and digits are
			// drawn over it.
			g.FillRectangle(b, 0 , 0, pic.Width, pic.Height);			
			for(int i=0; i<sValue.Length; i++)
		    {			
				// Each character of the padded string goes into the cell with the same index,
				// counted from the left.
				DrawNum(g, i, sValue.Substring(i,1), BorderColor, FontColor);
			}			
			System.IO.MemoryStream ms = new System.IO.MemoryStream();								
			// ToArray copies the PNG bytes out of the stream, so the returned buffer stays valid
			// after the stream is disposed below.
			pic.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
			byte[] buffer = ms.ToArray();
			// Dispose of objects
			ms.Dispose();
			b.Dispose();
			g.Dispose();
			pic.Dispose();
			return buffer;				
		}				
		/// <summary>
		/// A 1-pixel pen makes DrawRectangle cover width+1 pixels. With a rectangle CellWidth-1
		/// wide, cell i spans CellWidth*i through CellWidth*i+CellWidth-1; with CellWidth 15 and
		/// i=2 that is x 30 to 44, so neighbouring borders don't overlap. The Graphics it was given
		/// is returned unchanged.
		/// </summary>
		private Graphics DrawNum(System.Drawing.Graphics g, int xPos, string Num, string sRectColor, string sFontColor)		
		{
			Pen p = new Pen(ColorTranslator.FromHtml(sRectColor), 1);
			//change the rect Width for zoom  cell 
			Rectangle r = new Rectangle(CellWidth*xPos, 0, CellWidth-1, CellHeight-1);
			g.DrawRectangle(p, r);

			string drawString=Num;
			// FontSize is in points. The digit is drawn from the cell's top-left corner at y=1
			// with a default StringFormat, so it is not centred, and a large FontSize spills past
			// the cell.
			System.Drawing.Font drawFont=new System.Drawing.Font("Courier", FontSize);
			System.Drawing.SolidBrush drawBrush = new System.Drawing.SolidBrush(ColorTranslator.FromHtml(sFontColor));						
			float x=0 + (CellWidth*xPos);
			float y=1;
			System.Drawing.StringFormat drawFormat=new System.Drawing.StringFormat();
			g.DrawString(drawString,drawFont,drawBrush,x,y,drawFormat);
			// Dispose of objects
			drawFont.Dispose();
			drawBrush.Dispose();
			drawFormat.Dispose();
			p.Dispose();

			return g;
		}
	}
    /// <summary>
    /// A string-to-string dictionary that the Text property turns into, or rebuilds from, one
    /// "key=value;key=value" string.
    /// </summary>
    public class PxStringList : Dictionary<string, string>
    {
        public PxStringList()
            : base()
        {
        }

      
        public string Text
        {
            get
            {
                return DictionaryToText(this);
            }
            set
            {
                TextToDictionary(value, this);
            }
        }

        /// <summary>
        /// Pairs come out in the dictionary's enumeration order and are written as they are. A ';'
        /// in a key or value, or an '=' in a key, will split differently when read back through
        /// Text.
        /// </summary>
        private string DictionaryToText(PxStringList dctData)
        {
            System.Text.StringBuilder s = new System.Text.StringBuilder();

            bool FirstLine = true;

            foreach (KeyValuePair<string, string> valuePair in dctData)
            {
                if (FirstLine)
                {
                    s.Append(valuePair.Key + "=" + valuePair.Value);
                    FirstLine = false;
                }
                else
                    s.Append(";" + valuePair.Key + "=" + valuePair.Value);
            }

            return s.ToString();
        }


        private void TextToDictionary(string txtData, PxStringList dictData)
        {

            // Clearing first means that setting Text replaces the contents instead of merging into
            // them.
            dictData.Clear();

            string[] stringCols = txtData.Split(';');

            for (int i = 0; i < stringCols.Length; i++)
            {
                // Empty segments are skipped, so "a=1;;b=2" and a trailing ';' both read cleanly.
                if (stringCols[i].Length == 0)
                    continue;

                // A count of 2 keeps any later '=' in the value: "url=a=b" gives key "url" and
                // value "a=b". A segment without '=' gets an empty value.
                string[] stringPair = stringCols[i].Split(new char[] { '=' }, 2);

                // A repeated key makes Add throw ArgumentException, and the pairs read before it
                // stay in the dictionary.
                dictData.Add(stringPair[0], stringPair.Length > 1 ? stringPair[1] : string.Empty);
            }
        }        
    }
	#endregion

    public enum ResourceLocationType
    {
        None,
        Inline,
        File,
        Embedded
    }

    public enum ButtonPosition
    {
        Left,
        Right
    }

    public enum TimePickerDisplayType
    {
        MultipleTextBox,
        SingleTextBox,
        MultipleDropDownList,
        SingleDropDownList
    }


    public enum DatePickerDisplayType
    {
        TextBoxAndButton,
        TextBoxAndHyperLink,
        TextBoxAndImage,
        TextBox,
        LabelAndButton,
        LabelAndHyperLink,
        LabelAndImage,
        Label,
        Button,
        HyperLink,
        Image
    }


    public delegate void ExSelectedIndexChangedEventHandler(object sender, DataGridCommandEventArgs e);
    public delegate void InfoCommandEventHandler(object sender, DataGridCommandEventArgs e);

    public delegate void StateChangeEventHandler(object sender, EventArgs e);
    /// <summary>
    /// The three ref ints let a handler replace the load index, view index and page count that the
    /// caller then uses.
    /// </summary>
    public delegate void CalculatePageIndexEventHandler(object sender, System.EventArgs e, ref int LoadDataFromIndex, ref int ViewIndex, ref int PageCount);
    public delegate void LoadDataEventHandler(object sender, System.EventArgs e);
    /// <summary>
    /// Passed by ref, so a handler may swap in a different field collection.
    /// </summary>
    public delegate void CreateFieldsEventHandler(object sender, System.EventArgs e, ref PxSmartGridFields Fields);

    /// <summary>
    /// A handler can rewrite the text for this row and field through the ref Value.
    /// </summary>
    public delegate void DrawCellEventHandler(object sender, DataRow DataRow, string FieldName, ref string Value);
    public delegate void ParamDynamicFieldEventHandler(object sender, DataRow DataRow, bool SelectedRow, ref string Value);

    public delegate void AfterCloseEventHandler(object sender, System.EventArgs e);
    public delegate void BeforeCloseEventHandler(object sender, System.EventArgs e);

    public delegate void MonitorSQLSelectEventHandler(object sender, string SQLSelect);

    public delegate void AfterOpenEventHandler(object sender, System.EventArgs e);
    public delegate void BeforeOpenEventHandler(object sender, System.EventArgs e);

    public delegate void AfterScrollEventHandler(object sender, System.EventArgs e);
    public delegate void BeforeScrollEventHandler(object sender, System.EventArgs e);

    public delegate void AfterEditEventHandler(object sender, System.EventArgs e);
    public delegate void BeforeEditEventHandler(object sender, System.EventArgs e);

    public delegate void AfterInsertEventHandler(object sender, System.EventArgs e);
    [AspNetHostingPermission(System.Security.Permissions.SecurityAction.Demand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(System.Security.Permissions.SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public delegate void BeforeInsertEventHandler(object sender, System.EventArgs e);

    public delegate void AfterDeleteEventHandler(object sender, System.EventArgs e);
    public delegate void BeforeDeleteEventHandler(object sender, System.EventArgs e);


    public delegate void AfterPostEventHandler(object sender, System.EventArgs e);
    public delegate void BeforePostEventHandler(object sender, System.EventArgs e);
    public delegate void BeforeValidPostEventHandler(object sender, System.EventArgs e);

    public delegate void AfterCancelEventHandler(object sender, System.EventArgs e);
    public delegate void BeforeCancelEventHandler(object sender, System.EventArgs e);

    /// <summary>
    /// A handler reports its decision through AcceptLogin and, when it rejects the login, a message
    /// through ErrorMsg.
    /// </summary>
    public delegate void ValidateLoginEventHandler(object sender, System.EventArgs e, string LoginName, string Passwd, ref bool AcceptLogin, ref string ErrorMsg);


    /// <summary>
    /// The explicit values 0 to 2 keep each member's numeric value fixed wherever it is stored or
    /// cast.
    /// </summary>
    public enum enumAlignLabel
    {
        taLeftJustify = 0,
        taCenter = 1,
        taRightJustify = 2,
    }

    /// <summary>
    /// The handler receives the sender by reference and may replace it with another object.
    /// </summary>
    public delegate void LoadSenderObjectEventHandler(ref object sender);
    public delegate void AfterCreateFieldEventHandler(object sender, System.EventArgs e);

    public delegate void BeforeRenderEventHandler(object sender, System.EventArgs e);
}
