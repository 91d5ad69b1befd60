/*
 * Renders a time picker as one free-text box. The base class parses the posted text against the
 * expanded time format. SetChildProperties shows the selected time, the null text, or, after an
 * invalid post, the raw text the user entered.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TallaVel
{
	internal class SingleTextBoxTimePicker : SingleInputTimePicker
	{
		protected string text;
		TextBox input;

		public SingleTextBoxTimePicker(TimePicker baseControl)
			: base(baseControl)
		{
			text = string.Empty;
		}

		protected override void AddInput(String formatString)
		{
			Input =
				(TextBox)AddInputToParentControlCollection("Time", new TextBox());
		}

		/// <summary>
		/// A text box has no items to bind.
		/// </summary>
		public override void BindInputControls()
		{			
		}
		
		public override bool LoadPostData(NameValueCollection postCollection)
		{
			String postedText = postCollection[Input.UniqueID];
			return ParsePostData(postedText);
		}

		public override void SetChildProperties()
		{
			// Input
			PreRenderInput(Input);

            // Value
            if (BaseControl.IsTime)
            {
                if (!BaseControl.IsNull)
				{
					var text = new DateTime(BaseControl.SelectedTime.Ticks)
						.ToString(BaseControl.ExpandedTimeFormat, BaseControl.FormatInfo);
					Input.Text = text;
				}
				else
				{
					Input.Text = GetSpecificNullTimeText();
				}
			}
			else
			{
				// IsTime false means the posted text did not parse, so it is shown again unchanged
				// for the user to correct.
				Input.Text = Text;
			}
		}

		protected TextBox Input
		{
			get { return input; }
			set { input = value; }
		}

		public override String InputJavaScriptArgs
		{
			get
			{
				return "input:\"" + Input.ClientID + "\",";
			}
		}

		/// <summary>
		/// Reads the raw posted value straight from the current request's form, so it needs
		/// HttpContext.Current and an input that has already been created.
		/// </summary>
		[Browsable(false)]
		[Description("Gets the exact string value entered by user. Use the SelectedTime or SelectedValue properties to Set/Get the value time of the TimePicker.")]
		internal String Text
		{
			get
			{
				return HttpContext.Current.Request.Form[Input.UniqueID];
			}
		}
	}
}
