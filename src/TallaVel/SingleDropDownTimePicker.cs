/*
 * Renders a time picker as a single drop-down of formatted times. BindInputControls fills it
 * either from the control's own Items or by stepping from the minimum to the maximum time.
 * SetChildProperties selects the entry whose text equals the selected time formatted the same way.
 * The base class parses the posted entry text with that same format and format info.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TallaVel
{
	internal class SingleDropDownTimePicker : SingleInputTimePicker
	{
		DropDownList input;

		public SingleDropDownTimePicker(TimePicker baseControl)
			: base(baseControl)
		{ }

		protected override void AddInput(String formatString)
		{
			Input =
				(DropDownList)AddInputToParentControlCollection("Time", new DropDownList());
		}

		public override void BindInputControls()
		{	
			// Times are placed on DateTime.MinValue's date so that they can be stepped and
			// compared. An unset maximum becomes midnight of the next day.
			DateTime minimumTime = DateTime.MinValue +
					(BaseControl.MinimumTime == TimeSpan.MinValue ? new TimeSpan(0, 0, 0) : BaseControl.MinimumTime);
			DateTime maximumTime = DateTime.MinValue +
					(BaseControl.MaximumTime == TimeSpan.MaxValue ? new TimeSpan(24, 0, 0) : BaseControl.MaximumTime);

			Input.Items.Clear();

			// With no increments, minimum or maximum set, 30-minute steps from 00:00 up to the
			// next midnight give 48 entries, the last being 23:30.
			int hourIncrement = BaseControl.HourIncrement == -1 ? 0 : BaseControl.HourIncrement;
			int minuteIncrement = BaseControl.MinuteIncrement == -1 ? 30 : BaseControl.MinuteIncrement;
			int secondIncrement = BaseControl.SecondIncrement == -1 ? 0 : BaseControl.SecondIncrement;

			// Explicit Items take precedence over generated times.
			if (BaseControl.Items.Count > 0)
			{
				foreach (ListItem item in BaseControl.Items)
				{
					Input.Items.Add(item);
				}
			}
			else if (hourIncrement != 0 || minuteIncrement != 0 || secondIncrement != 0)
			{
				// This loop runs only when some increment is non-zero, since all-zero steps would
				// never advance. The maximum itself is excluded.
				while (minimumTime < maximumTime)
				{
					Input.Items.Add(minimumTime.ToString(BaseControl.ExpandedTimeFormat, BaseControl.FormatInfo));
					minimumTime = minimumTime.AddHours(hourIncrement).AddMinutes(minuteIncrement).AddSeconds(secondIncrement);
				}
			}

			if (BaseControl.Nullable)
			{
				// The null entry goes first, above the times or items.
				Input.Items.Insert(0, GetSpecificNullTimeText());
			}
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

			// Set the text value
			if (BaseControl.IsTime)
            {
                if (!BaseControl.IsNull)
                {
					String text = new DateTime(BaseControl.SelectedTime.Ticks)
						.ToString(BaseControl.ExpandedTimeFormat, BaseControl.FormatInfo);
					Helpers.SetDropDownListsSelectedValue(Input, text);
                }
                else
                {
					if (BaseControl.Nullable)
					{
						Helpers.SetDropDownListsSelectedValue(Input, GetSpecificNullTimeText());
					}
				}
			}
		}

		protected DropDownList Input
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
	}
}
