/*
 * Renders a time picker as separate drop-down lists for hour, minute and second, plus the AM/PM
 * list held by the base class. The base class creates the lists while tokenizing the time format
 * and records each list's format token. BindInputControls then fills each list with numbers
 * stepped by the configured increment, padded when the token is longer than one character. On
 * postback LoadPostData passes each list's posted value to the base ParsePostData.
 * SetChildProperties later styles the lists and selects the entries that match SelectedTime or the
 * null texts.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TallaVel
{
	internal class MultipleDropDownTimePicker : MultipleInputTimePicker
	{
		DropDownList hourInput;
		DropDownList minuteInput;
		DropDownList secondInput;

		public MultipleDropDownTimePicker(TimePicker baseControl)
			: base(baseControl)
		{ }

		protected override void AddHourInput(String timeFormat)
		{
			// Only the first hour token creates a list; a repeated hour token in the format is
			// emitted as plain text instead.
			if (!HasHourInput)
			{
				HourInput =
					(DropDownList)AddInputToParentControlCollection("Hour", new DropDownList());
				HourToken = timeFormat;
			}
			else
			{
				AddLiteral(timeFormat);
			}
		}

		/// <summary>
		/// Fills the list with lowerBound, lowerBound+increment and so on, stopping below
		/// upperBound, which is exclusive. With bounds 0 and 60, increment 15 and padding, this
		/// gives 00, 15, 30, 45. A zero or negative increment leaves the list empty, since the loop
		/// could never reach upperBound.
		/// </summary>
		protected void AddIncrementedListItems(DropDownList dropDownList,
			int lowerBound, int upperBound, int increment,
			bool padSingleDigits)
		{
			dropDownList.Items.Clear();
			if (increment > 0)
			{
				for (int index = lowerBound; index < upperBound; index += increment)
				{
					// Padding only adds a leading zero below 10, so 5 becomes 05 while 12 is
					// unchanged.
					dropDownList.Items.Add(padSingleDigits && index < 10 ? "0" + index : index.ToString());
				}
			}
		}

		protected override void AddMinuteInput(String timeFormat)
		{
			if (!HasMinuteInput)
			{
				MinuteInput =
					(DropDownList)AddInputToParentControlCollection("Minute", new DropDownList());
				MinuteToken = timeFormat;
			}
			else
			{
				AddLiteral(timeFormat);
			}
		}

		protected override void AddSecondInput(String timeFormat)
		{
			if (!HasSecondInput)
			{
				SecondInput =
					(DropDownList)AddInputToParentControlCollection("Second", new DropDownList());
				SecondToken = timeFormat;
			}
			else
			{
				AddLiteral(timeFormat);
			}
		}

		public override void BindInputControls()
		{	
			// DesignatorInput
			if (HasDesignatorInput)
			{
				Helpers.BindDesignatorInput(DesignatorInput, DesignatorToken);
			}

			// HourInput
			bool addedHourNullText = true;
			bool addedMinuteNullText = true;
			bool addedSecondNullText = true;
			if (HasHourInput)
			{
				// A 12-hour list runs 1 through 12, because upper bound 13 is exclusive. A 24-hour
				// list starts at MinimumTime's hour, or at 0 when no minimum is set.
				int lowerBound = 1;
				if (Is24Hour)
				{
					lowerBound = BaseControl.MinimumTime == TimeSpan.MinValue ?
						0 : BaseControl.MinimumTime.Hours;
				}
				int upperBound = 13;
				if (Is24Hour)
				{
					// An unset maximum, or one whose hour is 0, gives bound 24 and so the full 0
					// to 23 range.
					upperBound = BaseControl.MaximumTime.Hours == 0 ||
						BaseControl.MaximumTime == TimeSpan.MaxValue ?
						24 : BaseControl.MaximumTime.Hours;
					// Account for max time less than max hour time
					if (BaseControl.MaximumTime < TimeSpan.MaxValue && upperBound < 24)
					{
						// The bound is exclusive, so one is added to keep the maximum's own hour.
						// A MaximumTime of 17:30 gives bound 18 and a last entry of 17.
						upperBound++;
					}
				}
				// A token such as hh or HH pads to two digits; h or H does not.
				bool padSingleDigits = HourToken.Length > 1;
				// -1 marks an unset increment. The defaults are 1 hour, 15 minutes and 1 second.
				int hourIncrement = BaseControl.HourIncrement == -1 ? 1 : BaseControl.HourIncrement;
				AddIncrementedListItems(HourInput,
					lowerBound, upperBound, hourIncrement, padSingleDigits);
				addedHourNullText = !Helpers.IsNullOrEmpty(HourNullText);
			}

			// MinuteInput
			if (HasMinuteInput)
			{
				int lowerBound = 0;
				int upperBound = 60;
				bool padSingleDigits = MinuteToken.Length > 1;
				int minuteIncrement = BaseControl.MinuteIncrement == -1 ? 15 : BaseControl.MinuteIncrement;
				AddIncrementedListItems(MinuteInput,
					lowerBound, upperBound, minuteIncrement, padSingleDigits);
				addedMinuteNullText = !Helpers.IsNullOrEmpty(MinuteNullText);
			}

			// SecondInput
			if (HasSecondInput)
			{
				int lowerBound = 0;
				int upperBound = 60;
				bool padSingleDigits = SecondToken.Length > 1;
				int secondIncrement = BaseControl.SecondIncrement == -1 ? 1 : BaseControl.SecondIncrement;
				AddIncrementedListItems(SecondInput,
					lowerBound, upperBound, secondIncrement, padSingleDigits);
				addedSecondNullText = !Helpers.IsNullOrEmpty(SecondNullText);
			}

			// Nullable + NullTexts
			if (BaseControl.Nullable && addedHourNullText && addedMinuteNullText && addedSecondNullText)
			{
				if (HasHourInput)
				{
					HourInput.Items.Insert(0, HourNullText);
				}
				if (HasMinuteInput)
				{
					MinuteInput.Items.Insert(0, MinuteNullText);
				}
				if (HasSecondInput)
				{
					SecondInput.Items.Insert(0, SecondNullText);
				}
			}
		}

		public override bool LoadPostData(NameValueCollection postCollection)
		{
			// An absent input contributes null, which ParseInt in the base class turns into 0.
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

			if (BaseControl.IsTime)
			{
				if (!BaseControl.IsNull)
				{
					// Adding one day leaves the hour, minute, second and designator fields of the
					// formatted value unchanged.
					var selectedTime = new DateTime(BaseControl.SelectedTime.Ticks).AddDays(1);

					if (HasHourInput)
					{

						// DateTime.ToString would read a one-letter format such as h as a standard
						// format specifier, so % is prefixed to force a custom one. The result
						// must equal a list item's text, which follows the same padding rule as
						// when binding.
						Helpers.SetDropDownListsSelectedValue(HourInput,
							selectedTime.ToString(HourToken.Length == 1 ? "%" + HourToken : HourToken));
					}
					if (HasMinuteInput)
					{

						Helpers.SetDropDownListsSelectedValue(MinuteInput,
							selectedTime.ToString(MinuteToken.Length == 1 ? "%" + MinuteToken : MinuteToken));
					}

					if (HasSecondInput)
					{
						Helpers.SetDropDownListsSelectedValue(SecondInput,
							selectedTime.ToString(SecondToken.Length == 1 ? "%" + SecondToken : SecondToken));
					}

					if (HasDesignatorInput)
					{

						Helpers.SetDropDownListsSelectedValue(DesignatorInput,
							selectedTime.ToString(DesignatorToken.Length == 1 ? "%" + DesignatorToken : DesignatorToken));
					}
				}
				else
				{
					// A null time selects each list's null entry only when the control is
					// Nullable. Otherwise no selection is set here.
					if (BaseControl.Nullable)
					{
						if (HasHourInput)
						{
							Helpers.SetDropDownListsSelectedValue(HourInput, HourNullText);
						}
						if (HasMinuteInput)
						{
							Helpers.SetDropDownListsSelectedValue(MinuteInput, MinuteNullText);
						}
						if (HasSecondInput)
						{
							Helpers.SetDropDownListsSelectedValue(SecondInput, SecondNullText);
						}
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

		protected DropDownList HourInput
		{
			get { return hourInput; }
			set { hourInput = value; }
		}

		/// <summary>
		/// Builds key:"ClientID" pairs for the inputs that exist, in hour, minute, second,
		/// designator order. Every pair, including the last, ends with a comma.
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

		protected DropDownList MinuteInput
		{
			get { return minuteInput; }
			set { minuteInput = value; }
		}

		protected DropDownList SecondInput
		{
			get { return secondInput; }
			set { secondInput = value; }
		}
	}
}
