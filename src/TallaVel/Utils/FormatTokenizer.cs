using System.Collections;

namespace TallaVel
{
	/// <summary>
	/// Splits one string into pieces, based on the specified pattern. 
	/// For Example, if the string is:
	/// "yyyyww" then, output will be an array with following two elements: {"yyyy","ww"}
	/// </summary>
	internal class FormatTokenizer
	{
		string pattern;

		public FormatTokenizer(string pattern)
		{
			this.Pattern = pattern;
		}

		public string[] ToStringArray()
		{
			ArrayList list = new ArrayList();
			// A null or empty pattern yields an empty array, not null.
			if (Pattern != null && Pattern.Length > 0)
			{
				char[] patterns = Pattern.ToCharArray();

				// No increment here: the inner loop always advances i at least once, since
				// patterns[i] equals tmp on entry.
				for (int i = 0; i < patterns.Length; )
				{
					char tmp = patterns[i];
					string tok = string.Empty;

					// Only adjacent equal characters merge, so "yyMyy" gives {"yy","M","yy"}.
					while ((i < patterns.Length) && (patterns[i] == tmp))
					{
						tok += patterns[i++];
					}
					list.Add(tok);
				}
			}

			//converting the arrayList to string[]
			return (string[])list.ToArray(typeof(string));
		}

		protected string Pattern
		{
			get{ return pattern;}
			set{ pattern = value;}
		}
	}
}
