/*
 * Serves as the base for time pickers with one input holding the whole time. CreateChildControls
 * clears the control, lets the subclass add its single input, and then binds it. ParsePostData
 * reads the posted text back with DateTime.ParseExact, using the same expanded format and format
 * info. It stores TimeSpan.MinValue for a null or unparsable entry.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TallaVel
{
	internal abstract class SingleInputTimePicker : TimePickerDisplayTypeActionBase
	{
		protected SingleInputTimePicker(TimePicker baseControl)
			: base(baseControl)
		{ }

		protected abstract void AddInput(String formatString);

		protected WebControl AddInputToParentControlCollection(String id, WebControl control)
		{
			control.ID = id;
			BaseControl.Controls.Add(control);
			return control;
		}

		public override void CreateChildControls()
		{
			BaseControl.Controls.Clear();
			AddInput(BaseControl.ExpandedTimeFormat);
			BindInputControls();
		}

		/// <summary>
		/// A {0} in NullTimeText is replaced by the whole expanded format, so "({0})" with h:mm tt
		/// gives "(h:mm tt)".
		/// </summary>
		protected String GetSpecificNullTimeText()
		{
			String retVal = BaseControl.NullTimeText;
			if (retVal.IndexOf("{0}") != -1)
			{
				// retVal contains the '{0}' token so use it
				return String.Format(retVal, BaseControl.ExpandedTimeFormat);
			}

			// retVal does not contains the '{0}' token so just return it
			return retVal;
		}

		/// <summary>
		/// Both the raw NullTimeText and its formatted form count as null, so posting either string
		/// clears the time.
		/// </summary>
		protected bool IsSpecificNullTimeText(String text)
		{
			return (text == BaseControl.NullTimeText || text == GetSpecificNullTimeText());
		}

		protected int ParseInt(String numberText, String nullText, ref bool validPostedTime)
		{
			if (numberText != null && !(numberText.Length == 0 || numberText == nullText))
			{
				try
				{
					int retVal = Convert.ToInt32(numberText);
					return retVal;
				}
				catch
				{
					validPostedTime = false;
					return -1;
				}
			}

			return 0;
		}

		public bool ParsePostData(String postedText)
		{
			TimeSpan result;
			TimeSpan original = BaseControl.SelectedTime;
			Boolean validPostedTime = true;

			if (!BaseControl.Enabled)
			{
				return false;
			}
			else if (IsSpecificNullTimeText(postedText))
			{
				result = TimeSpan.MinValue;
			}
			else
			{
				try
				{
					// Only the time of day of the parsed value is kept. Null text, or text that
					// does not match the format exactly, throws and is caught below.
					result = DateTime.ParseExact(
							postedText,
							BaseControl.ExpandedTimeFormat,
							BaseControl.FormatInfo).TimeOfDay;
				}
				catch
				{
					result = TimeSpan.MinValue;
					validPostedTime = false;
				}
			}

			BaseControl.SelectedTime = result;
			BaseControl.SetIsTime(validPostedTime);
			return result != original;
		}
	}
}
