/*
 * Serves as the base for time pickers that use one input per time component. CreateChildControls
 * splits the expanded time format into tokens. It creates an input for the first hour, minute,
 * second and designator token and a literal for everything else, then calls the derived
 * BindInputControls. ParsePostData turns the posted component texts into a TimeSpan stored on the
 * control, using TimeSpan.MinValue for a null or unparsable time.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TallaVel
{
	internal abstract class MultipleInputTimePicker : TimePickerDisplayTypeActionBase
	{
		/// <summary>
		/// The AM/PM input is a drop-down in every derived picker. The token fields hold the format
		/// token captured for each input and start empty.
		/// </summary>
		DropDownList designatorInput;
		string designatorToken;
		string hourToken;
		string minuteToken;
		string secondToken;

		protected MultipleInputTimePicker(TimePicker baseControl)
			: base(baseControl)
		{
			hourToken = string.Empty;
			minuteToken = string.Empty;
			secondToken = string.Empty;
			designatorToken = string.Empty;
		}

		protected abstract void AddHourInput(string token);

		protected void AddDesignatorInput(string token)
		{
			if (!HasDesignatorInput)
			{
				
				DesignatorInput =
					(DropDownList)AddInputToParentControlCollection("Designator", new DropDownList());
				DesignatorToken = token;
			}
			else
			{
				AddLiteral(token);
			}
		}

		protected WebControl AddInputToParentControlCollection(String id, WebControl control)
		{
			control.ID = id;
			BaseControl.Controls.Add(control);
			return control;
		}

		protected void AddLiteral(String text)
		{
			// In design mode a whitespace-only literal becomes &nbsp; so that the gap between
			// inputs stays visible in HTML.
			if (Helpers.IsNullOrEmpty(text.Trim()) && BaseControl.DesignMode)
			{
				text = "&nbsp;";
			}
			BaseControl.Controls.Add(new LiteralControl(text));
		}

		protected abstract void AddMinuteInput(string token);

		protected abstract void AddSecondInput(string token);

		public override void CreateChildControls()
		{
			// Existing child controls are removed before the inputs are rebuilt from the format.
			BaseControl.Controls.Clear();

			FormatTokenizer formatTokenizer = new FormatTokenizer(BaseControl.ExpandedTimeFormat);
			String[] tokens = formatTokenizer.ToStringArray();
			for (int i = 0; i < tokens.Length; i++)
			{
				String token = tokens[i];
				// Dispatch is on the lower-cased first character, so H and h both create the hour
				// input, and the original token is kept for Is24Hour. Tokens hh, :, mm, tt yield
				// an hour input, a literal ':', a minute input and a designator list.
				char tokenChar = token.ToLower()[0];
				switch (tokenChar)
				{
					case 'h':
						AddHourInput(token);
						break;
					case 'm':
						AddMinuteInput(token);
						break;
					case 's':
						AddSecondInput(token);
						break;
					case 't':
						AddDesignatorInput(token);
						break;
					default:
						AddLiteral(token);
						break;
				}
			}

			// Binding runs after all inputs exist, because it reads the tokens and inputs captured
			// above.
			BindInputControls();
		}

		protected abstract bool HasHourInput
		{
			get;
		}

		protected abstract bool HasMinuteInput
		{
			get;
		}

		protected abstract bool HasSecondInput
		{
			get;
		}

		protected DropDownList DesignatorInput
		{
			get { return designatorInput; }
			set { designatorInput = value; }
		}

		protected String DesignatorToken
		{
			get { return designatorToken; }
			set { designatorToken = value; }
		}

		protected bool HasDesignatorInput
		{
			get
			{
				bool retVal = !(DesignatorInput == null);
				return retVal;
			}
		}

		protected String HourNullText
		{
			get
			{
				String retVal = GetSpecificNullTimeText(HourToken);
				return retVal;
			}
		}

		protected String HourToken
		{
			get { return hourToken; }
			set { hourToken = value; }
		}

		protected bool Is24Hour
		{
			get
			{
				// 24-hour mode depends only on an uppercase H starting the hour token. Without an
				// hour input it is false.
				bool retVal = (hourToken != null && hourToken.Length > 0 && hourToken[0] == 'H');
				return retVal;
			}
		}

		protected String MinuteNullText
		{
			get
			{
				String retVal = GetSpecificNullTimeText(MinuteToken);
				return retVal;
			}
		}

		protected String MinuteToken
		{
			get { return minuteToken; }
			set { minuteToken = value; }
		}

		protected String SecondNullText
		{
			get
			{
				String retVal = GetSpecificNullTimeText(SecondToken);
				return retVal;
			}
		}

		protected String SecondToken
		{
			get { return secondToken; }
			set { secondToken = value; }
		}

		/// <summary>
		/// When NullTimeText contains {0}, the token is substituted: "-{0}-" with token mm gives
		/// "-mm-". Otherwise every input shares the plain text.
		/// </summary>
		protected String GetSpecificNullTimeText(String token)
		{
			String baseRetVal = BaseControl.NullTimeText;
			if (baseRetVal.IndexOf("{0}") != -1)
			{
				return String.Format(baseRetVal, token);
			}

			return baseRetVal;
		}

		protected bool IsSpecificNullTimeText(String text, String token)
		{
			String nullText = BaseControl.NullTimeText;
			String specificNullText = GetSpecificNullTimeText(token);
			return (text == nullText || text == specificNullText);
		}

		/// <summary>
		/// Null text yields 0. Text that Convert.ToInt32 rejects clears validPostedTime and yields
		/// -1.
		/// </summary>
		protected int ParseInt(String numberText, String nullText, ref bool validPostedTime)
		{
			if (numberText != null && !(numberText.Length == 0 && numberText == nullText))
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

		public bool ParsePostData(String postedHourText, String postedMinuteText, String postedSecondText, String postedDesignatorText)
		{
			TimeSpan result;
			TimeSpan original = BaseControl.SelectedTime;
			Boolean validPostedTime = true;

			if (!BaseControl.Enabled)
			{
				return false;
			}
			else if (postedHourText == HourNullText && postedMinuteText == MinuteNullText &&
				postedSecondText == SecondNullText)
			{
				result = TimeSpan.MinValue;
			}
			else
			{
				var hour = ParseInt(postedHourText, HourNullText, ref validPostedTime);
				var minute = ParseInt(postedMinuteText, MinuteNullText, ref validPostedTime);
				var second = ParseInt(postedSecondText, SecondNullText, ref validPostedTime);

				if (validPostedTime)
				{
					// For 12-hour input, 12 AM becomes 0 and a PM hour other than 12 gains 12. So
					// 3 PM gives 15, and 12 PM stays 12.
					if (!Is24Hour && postedDesignatorText != null)
					{
						if (postedDesignatorText == BaseControl.FormatInfo.AMDesignator && hour == 12)
						{
							hour = 0;
						}
						else if (postedDesignatorText == BaseControl.FormatInfo.PMDesignator && hour != 12)
						{
							hour += 12;
						}
					}

					// Values outside a single day are rejected. A -1 from a failed parse never
					// reaches this check, since validPostedTime is then false.
					if (hour > 23 || minute > 59 || second > 59)
					{
						result = TimeSpan.MinValue;
						validPostedTime = false;
					}
					else
					{
						result = new TimeSpan(hour, minute, second);
					}
				}
				else
				{
					result = TimeSpan.MinValue;
				}
			}

			// SelectedTime is written even for an invalid post. The return value tells the caller
			// whether the time differs from its value before the post.
			BaseControl.SelectedTime = result;
			BaseControl.SetIsTime(validPostedTime);
			return result != original;
		}
	}
}
