/*
 * Renders a time picker as two-character text boxes for hour, minute and second, with the base
 * class's AM/PM drop-down. The base tokenizer creates the inputs through the Add overrides, and
 * only the designator list needs binding. LoadPostData feeds the posted box texts to the base
 * ParsePostData. SetChildProperties then either writes the selected time into the boxes or, after
 * an invalid post, writes back exactly what the user typed.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TallaVel
{
	internal class MultipleTextBoxTimePicker : MultipleInputTimePicker
	{
		TextBox hourInput;
		TextBox minuteInput;
		TextBox secondInput;

		public MultipleTextBoxTimePicker(TimePicker baseControl)
			: base(baseControl)
		{ }

		protected override void AddHourInput(String token)
		{
			// A repeated hour token in the format is output as literal text; only the first one
			// gets a box.
			if (!HasHourInput)
			{
				HourInput =
					AddInputToParentControlCollection("Hour", new TextBox());
				HourToken = token;
			}
			else
			{
				AddLiteral(token);
			}
		}

		/// <summary>
		/// Each box is limited to two characters, enough for any hour, minute or second. The base
		/// overload then sets the ID and adds the box to the control.
		/// </summary>
		protected TextBox AddInputToParentControlCollection(String id, TextBox control)
		{
			control.Columns = 2;
			control.MaxLength = 2;
			return (TextBox)base.AddInputToParentControlCollection(id, control);
		}

		protected override void AddMinuteInput(String token)
		{
			if (!HasMinuteInput)
			{
				MinuteInput =
					AddInputToParentControlCollection("Minute", new TextBox());
				MinuteToken = token;
			}
			else
			{
				AddLiteral(token);
			}
		}

		protected override void AddSecondInput(String token)
		{
			if (!HasSecondInput)
			{
				SecondInput =
					AddInputToParentControlCollection("Second", new TextBox());
				SecondToken = token;
			}
			else
			{
				AddLiteral(token);
			}
		}

		/// <summary>
		/// Text boxes need no items, so only the designator drop-down is filled.
		/// </summary>
		public override void BindInputControls()
		{
			// DesignatorInput
			if (HasDesignatorInput)
			{
				Helpers.BindDesignatorInput(DesignatorInput, DesignatorToken);
			}
		}

		/// <summary>
		/// Absent inputs pass null, which the base parser counts as 0 for that field.
		/// </summary>
		public override bool LoadPostData(NameValueCollection postCollection)
		{
			String postedHourText = HasHourInput ? postCollection[HourInput.UniqueID] : null;
			String postedMinuteText = HasMinuteInput ? postCollection[MinuteInput.UniqueID] : null;
			String postedSecondText = HasSecondInput ? postCollection[SecondInput.UniqueID] : null;
			String postedDesignationText = HasDesignatorInput ? postCollection[DesignatorInput.UniqueID] : null;
			return ParsePostData(postedHourText, postedMinuteText, postedSecondText, postedDesignationText);
		}

		public override void SetChildProperties()
		{
			// HourInput
			if (HasHourInput)
			{
				PreRenderInput(HourInput, BaseControl.HourStyle);
			}

			// MinuteInput
			if (HasMinuteInput)
			{
				PreRenderInput(MinuteInput, BaseControl.MinuteStyle);
			}

			// SecondInput
			if (HasSecondInput)
			{
				PreRenderInput(SecondInput, BaseControl.SecondStyle);
			}

			// DesignatorInput
			if (HasDesignatorInput)
			{
				PreRenderInput(DesignatorInput, BaseControl.DesignatorStyle);
			}

            // Value
            if (BaseControl.IsTime)
            {
                if (!BaseControl.IsNull)
				{
					// The time span's ticks become a DateTime on the first day, so formatting with
					// the stored tokens yields its hour, minute and second. A one-letter token
					// gets % so that DateTime.ToString reads it as a custom format; for 15:05, h
					// gives 3.
					var postedTime = new DateTime(BaseControl.SelectedTime.Ticks);

                    if (HasHourInput)
                    {
                        HourInput.Text = 
							postedTime.ToString(HourToken.Length == 1 ? "%" + HourToken : HourToken);
                    }

                    if (HasMinuteInput)
                    {
                        MinuteInput.Text = 
							postedTime.ToString(MinuteToken.Length == 1 ? "%" + MinuteToken : MinuteToken);
                    }

                    if (HasSecondInput)
                    {
                        SecondInput.Text =
							postedTime.ToString(SecondToken.Length == 1 ? "%" + SecondToken : SecondToken);
                    }

					if (HasDesignatorInput)
					{
						Helpers.SetDropDownListsSelectedValue(DesignatorInput,
							postedTime.ToString(DesignatorToken.Length == 1 ? "%" + DesignatorToken : DesignatorToken));
					}
				}
                else
                {
                    // Set to NullText

                    if (HasHourInput)
                    {
                        HourInput.Text = HourNullText;
                    }

                    if (HasMinuteInput)
                    {
                        MinuteInput.Text = MinuteNullText;
                    }

                    if (HasSecondInput)
                    {
                        SecondInput.Text = SecondNullText;
                    }
                }
			}
			else
			{
				// IsTime false means the last post failed to parse, so each box is refilled from
				// the raw form value to keep the user's entry. This reads HttpContext.Current and
				// so needs an active request.
				if (HasHourInput)
				{
					HourInput.Text = HttpContext.Current.Request.Form[HourInput.UniqueID];
				}

				if (HasMinuteInput)
				{
					MinuteInput.Text = HttpContext.Current.Request.Form[MinuteInput.UniqueID];
				}

				if (HasSecondInput)
				{
					SecondInput.Text = HttpContext.Current.Request.Form[SecondInput.UniqueID];
				}

				if (HasDesignatorInput)
				{
					String selectedValue = HttpContext.Current.Request.Form[DesignatorInput.UniqueID];
					foreach (ListItem item in DesignatorInput.Items)
					{
						// Marks exactly the designator item whose value was posted and clears
						// every other, leaving none selected if nothing matches.
						item.Selected = item.Value == selectedValue;
					}
				}
			}
		}

        protected bool HasDesignatorInput
        {
            get
            {
				bool retVal = !(DesignatorInput == null);
				return retVal;
            }
        }

		protected override bool HasHourInput
        {
            get
            {
				bool retVal = !(HourInput == null);
				return retVal;
            }
        }

		protected override bool HasMinuteInput
        {
            get
            {
				bool retVal = !(MinuteInput == null);
				return retVal;
            }
        }

		protected override bool HasSecondInput
        {
            get
            {
                bool retVal = !(SecondInput == null);
				return retVal;
            }
        }

		protected TextBox HourInput
		{
			get { return hourInput; }
			set { hourInput = value; }
		}

		/// <summary>
		/// Yields hourInput:"&lt;ClientID&gt;", and the like for each present input, with every
		/// pair followed by a comma.
		/// </summary>
		public override String InputJavaScriptArgs
		{
			get
			{
				String retVal = String.Empty;
				if (HasHourInput)
				{
					retVal = retVal + "hourInput:\"" + HourInput.ClientID + "\",";
				}

				if (HasMinuteInput)
				{
					retVal = retVal + "minuteInput:\"" + MinuteInput.ClientID + "\",";
				}

				if (HasSecondInput)
				{
					retVal = retVal + "secondInput:\"" + SecondInput.ClientID + "\",";
				}

				if (HasDesignatorInput)
				{
					retVal = retVal + "designatorInput:\"" + DesignatorInput.ClientID + "\",";
				}

				return retVal;
			}
		}

		protected TextBox MinuteInput
		{
			get { return minuteInput; }
			set { minuteInput = value; }
		}

		protected TextBox SecondInput
		{
			get { return secondInput; }
			set { secondInput = value; }
		}
	}
}
