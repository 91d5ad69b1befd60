using System.ComponentModel;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Collections.Specialized;

namespace TallaVel
{
	internal abstract class TimePickerDisplayTypeActionBase
	{
		#region Declarations

		TimePicker baseControl;

		#endregion

		#region Functions

		protected TimePickerDisplayTypeActionBase(TimePicker baseControl)
		{
			BaseControl = baseControl;
		}

		/// <summary>
		/// Used to merge the TimePicker.InputStyle with the current time part style
		/// </summary>
		/// <param name="style">time part style</param>
		/// <returns>merged style</returns>
		protected Style MergeWithInputStyle(Style style)
		{
			Style returnStyle = new Style();

			//merge the time part style
			if (style != null)
			{
				returnStyle.MergeWith(style);
			}

			//merge the input style
			returnStyle.MergeWith(BaseControl.InputStyle);

			return returnStyle;
		}

		protected void PreRenderInput(WebControl webControl)
		{
			// With no time part style, the control receives only TimePicker.InputStyle.
			PreRenderInput(webControl, null);
		}

		/// <summary>
		/// OVERLOADED: Sets up properties on the child controls at PreRender stage.
		/// </summary>
		/// <param name="webControl"></param>
		/// <param name="timePartStyle"></param>
		protected void PreRenderInput(WebControl webControl, Style timePartStyle)
		{
			//TextBox
			TextBox tb = webControl as TextBox;
			if (tb != null)
			{
				tb.AutoPostBack = BaseControl.AutoPostBack;
				tb.ReadOnly = BaseControl.ReadOnly;
			}

			//DropDownList
			DropDownList ddl = webControl as DropDownList;
			// A DropDownList gets AutoPostBack but not ReadOnly, so a read-only TimePicker still
			// allows selection in its drop-down lists.
			if (ddl != null)
			{
				ddl.AutoPostBack = BaseControl.AutoPostBack;
			}

			// ApplyStyle overwrites the control's existing style values with any the merged style
			// sets.
			webControl.ApplyStyle(MergeWithInputStyle(timePartStyle));
			webControl.Enabled = BaseControl.Enabled;
			webControl.ToolTip = BaseControl.ToolTip;
			webControl.TabIndex = BaseControl.TabIndex;
		}

		#endregion

		#region Properties

		public abstract string InputJavaScriptArgs { get; }

		protected TimePicker BaseControl
		{
			get { return baseControl; }
			set { baseControl = value; }
		}

		#endregion

		#region Methods

		public abstract void BindInputControls();
		public abstract void CreateChildControls();
		public abstract bool LoadPostData(NameValueCollection postCollection);
		public abstract void SetChildProperties();

		#endregion
	}
}
