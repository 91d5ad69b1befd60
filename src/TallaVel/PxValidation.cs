/*
 * Checks a text value against a validation test chosen by the name of a vtValidationTest member,
 * so callers pass strings such as a member's ToString result. The six-argument IsValid routes to
 * the regular-expression overload when a pattern is given and to the test-specific overload
 * otherwise, then turns a failure into a localized message from GetMsgValid and a success into an
 * empty string. Most tests let an empty value pass, leaving emptiness to vtIsNotNull, while the
 * minimum and maximum tests read it as 0. Date tests go through isDateEx2, which parses with
 * formats taken from PxCulture.
 */
using System;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Web;

namespace TallaVel
{
    internal class PxValidation
    {
        /// <summary>
        /// Members are matched by name, not number, in IsValid and GetMsgValid, so renaming one
        /// changes the string callers must send.
        /// </summary>
        public enum vtValidationTest
        {
            /// <summary>
            /// Validity of string length
            /// </summary>
            vtValidToLengthString = 0,

            /// <summary>
            /// Is the field empty
            /// </summary>
            vtIsNotNull = 1,

            /// <summary>
            /// Does the value in the field is unique
            /// </summary>
            vtIsUnique = 2,

            /// <summary>
            /// Validity of the maximum number.
            /// </summary>
            vtValidToMaxNumber = 3,

            /// <summary>
            /// Validity of the minimum number.
            /// </summary>
            vtValidToMinNumber = 4,

            /// <summary>
            /// Validity of the Email
            /// </summary>
            vtValidToEmail = 5,

            /// <summary>
            /// Validity of the URL
            /// </summary>
            vtValidToURL = 6,

            /// <summary>
            /// Validity of the telephone number.
            /// </summary>
            vtValidToTelefon = 7,

            /// <summary>
            /// Validity of the string.(Checks for the permitted characters)
            /// </summary>
            vtValidToString = 8,

            /// <summary>
            /// Validity of the special string. More frequent is usage the combination of lowercase and uppercase characters and numbers.
            /// </summary>
            vtValidToSpecialString = 9,

            /// <summary>
            /// Validity of the DateTime.
            /// </summary>
            vtValidToDate = 10,

            /// <summary>
            /// Validity of the DateTime.
            /// </summary>
            vtValidToDateTime = 11,

            /// <summary>
            /// Validity of the range of the dates.
            /// </summary>
            vtValidToRangeDate = 12,

            /// <summary>
            /// Validity of the postal code.
            /// </summary>
            vtValidToPSC = 13,

            /// <summary>
            /// Validity against a regular expression.
            /// </summary>
            vtValidToRegularExpression = 14,

            /// <summary>
            /// Validity of the whole number.
            /// </summary>
            vtValidToNumber = 15,

            /// <summary>
            /// Validity of the currency amount.
            /// </summary>
            vtValidToCurrency = 16,

            /// <summary>
            /// Validity of the decimal number.
            /// </summary>
            vtValidToFloat = 17,
        }

        public PxValidation()
        {

        }

        /// <summary>
        /// Each branch compares the test name with one member's ToString; LengthValueField serves
        /// as the length limit or the numeric bound, FormatDate feeds the date tests and
        /// CharacterCodes the length test. Names with no branch here, namely vtIsUnique,
        /// vtValidToString, vtValidToSpecialString, vtValidToRangeDate and
        /// vtValidToRegularExpression, reach the final return false.
        /// </summary>
        public bool IsValid(string Value, string EnumValidationTest, int LengthValueField, string FormatDate, string CharacterCodes)
        {
            if (EnumValidationTest == PxValidation.vtValidationTest.vtIsNotNull.ToString())
            {
                // Null and empty fail here, while most other tests let them pass.
                if (string.IsNullOrEmpty(Value)) return false;
                else return true;
            }
            else
            {
                if (EnumValidationTest == PxValidation.vtValidationTest.vtValidToDate.ToString())
                {
                    // Date and date-time both call isDateEx2 with the same FormatDate, so the two
                    // names differ only in the message GetMsgValid returns.
                    if (string.IsNullOrEmpty(Value)) return true;
                    else return isDateEx2(Value, FormatDate);
                }
                else
                {
                    if (EnumValidationTest == PxValidation.vtValidationTest.vtValidToDateTime.ToString())
                    {
                        if (string.IsNullOrEmpty(Value)) return true;
                        else return isDateEx2(Value, FormatDate);
                    }
                    else
                    {
                        if (EnumValidationTest == PxValidation.vtValidationTest.vtValidToFloat.ToString())
                        {
                            if (string.IsNullOrEmpty(Value)) return true;
                            else
                            {
                                string expression;
                                // The decimal separator comes from the thread's current culture
                                // and is escaped; with "." the pattern is ^[-+]?[0-9]*\.?[0-9]+$,
                                // so "3.14", "-.5" and "7" pass while "3.", "1e5" and "1,000.5"
                                // fail, since no exponent or grouping is allowed and a digit must
                                // end the value.
                                expression = @"^[-+]?[0-9]*" + Regex.Escape(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator) + "?[0-9]+$";

                                if (System.Text.RegularExpressions.Regex.IsMatch(Value, expression)) return true;
                                else return false;
                            }
                        }
                        else
                        {
                            if (EnumValidationTest == PxValidation.vtValidationTest.vtValidToEmail.ToString())
                            {
                                if (string.IsNullOrEmpty(Value)) return true;
                                else
                                {
                                    string expression;
                                    expression = @"^([0-9a-zA-Z]([-\.\w]*[0-9a-zA-Z])*@([0-9a-zA-Z][-\w]*[0-9a-zA-Z]\.)+[a-zA-Z]{2,9})$";

                                    if (System.Text.RegularExpressions.Regex.IsMatch(Value, expression)) return true;
                                    else return false;
                                }
                            }
                            else
                            {
                                if (EnumValidationTest == PxValidation.vtValidationTest.vtValidToURL.ToString())
                                {
                                    if (string.IsNullOrEmpty(Value)) return true;
                                    else
                                    {
                                        string expression;
                                        // Requires an http, https, ftp or ftps prefix followed by
                                        // a host that starts and ends with a letter or digit; what
                                        // follows is matched against a fixed set of characters.
                                        expression = @"^(ht|f)tp(s?)\:\/\/[0-9a-zA-Z]([-.\w]*[0-9a-zA-Z])*(:(0-9)*)*(\/?)([a-zA-Z0-9\-\.\?\,\'\/\\\+&amp;%\$#_]*)?$";

                                        if (System.Text.RegularExpressions.Regex.IsMatch(Value, expression)) return true;
                                        else return false;
                                    }
                                }
                                else if (EnumValidationTest == PxValidation.vtValidationTest.vtValidToPSC.ToString())
                                {
                                    if (string.IsNullOrEmpty(Value)) return true;
                                    else
                                    {
                                        string expression;
                                        // Accepts five digits in a row, or three digits, one
                                        // whitespace character and two digits, e.g. "12345" or
                                        // "123 45"; "1234 5" fails.
                                        expression = @"^\d{5}$|^\d{3}\s\d{2}$";

                                        if (System.Text.RegularExpressions.Regex.IsMatch(Value, expression)) return true;
                                        else return false;
                                    }
                                }
                                else
                                {
                                    if (EnumValidationTest == PxValidation.vtValidationTest.vtValidToTelefon.ToString())
                                    {
                                        if (string.IsNullOrEmpty(Value)) return true;
                                        else
                                        {
                                            string expression;
                                            // An optional plus, one digit, then up to 19 more
                                            // digits, whitespace, slashes or hyphens, so at most
                                            // 21 characters; e.g. "+12 345/678" passes, while a
                                            // leading hyphen or any letter fails.
                                            expression = @"^\+?\d[\d\s/-]{0,19}$";

                                            if (System.Text.RegularExpressions.Regex.IsMatch(Value, expression)) return true;
                                            else return false;
                                        }
                                    }
                                    else
                                    {
                                        if (EnumValidationTest == PxValidation.vtValidationTest.vtValidToCurrency.ToString())
                                        {
                                            if (string.IsNullOrEmpty(Value)) return true;
                                            else
                                            {
                                                string expression;
                                                // Optional minus, digits, and either no fraction or
                                                // a '.' with exactly two digits, regardless of
                                                // culture; "-10.50" and "10" pass, "10.5" and "+10"
                                                // fail.
                                                expression = @"^(-)?\d+(\.\d\d)?$";
                                                if (System.Text.RegularExpressions.Regex.IsMatch(Value, expression)) return true;
                                                else return false;
                                            }
                                        }
                                        else
                                        {
                                            if (EnumValidationTest == PxValidation.vtValidationTest.vtValidToNumber.ToString())
                                            {
                                                if (string.IsNullOrEmpty(Value)) return true;
                                                else
                                                {
                                                    string expression;
                                                    // Digits only, with no sign, separator or
                                                    // whitespace, so "-5" and "1.0" fail.
                                                    expression = @"^\d+$";
                                                    if (System.Text.RegularExpressions.Regex.IsMatch(Value, expression)) return true;
                                                    else return false;
                                                }
                                            }
                                            else
                                            {
                                                if (EnumValidationTest == PxValidation.vtValidationTest.vtValidToMaxNumber.ToString())
                                                {
                                                    // An empty value is read as 0 and LengthValueField
                                                    // is the upper bound; NumberStyles.Integer allows
                                                    // surrounding whitespace and a leading sign but no
                                                    // decimal point. E.g. with bound 100, "100" and
                                                    // empty pass, "101" fails, and "12.5" fails to parse
                                                    // and is rejected.
                                                    if (string.IsNullOrEmpty(Value)) Value = "0";
                                                    decimal dValue;
                                                    if (decimal.TryParse(Value, NumberStyles.Integer, CultureInfo.CurrentCulture, out dValue) && dValue <= LengthValueField) return true;
                                                    else return false;
                                                }
                                                else
                                                {
                                                    if (EnumValidationTest == PxValidation.vtValidationTest.vtValidToMinNumber.ToString())
                                                    {
                                                        // Same parsing as the maximum test, with
                                                        // LengthValueField as the lower bound; since empty
                                                        // becomes 0, an empty value fails any positive
                                                        // minimum such as 1.
                                                        if (string.IsNullOrEmpty(Value)) Value = "0";
                                                        decimal dValue;
                                                        if (decimal.TryParse(Value, NumberStyles.Integer, CultureInfo.CurrentCulture, out dValue) && dValue >= LengthValueField) return true;
                                                        else return false;
                                                    }
                                                    else
                                                    {
                                                        if (EnumValidationTest == PxValidation.vtValidationTest.vtValidToLengthString.ToString())
                                                        {
                                                            if (string.IsNullOrEmpty(Value)) return true;
                                                            else
                                                            {
                                                                // No character set given means ASCII, which, like
                                                                // any unrecognized name, falls to the last branch
                                                                // and counts the string's length in UTF-16 code
                                                                // units.
                                                                if (string.IsNullOrEmpty(CharacterCodes)) CharacterCodes = "ASCII";
                                                                // Names are compared case-insensitively by
                                                                // lowercasing both sides; UTF8, UTF16, UTF7 and
                                                                // UTF32 each use the matching Length extension
                                                                // method on string.
                                                                if (CharacterCodes.ToLower() == "UTF8".ToLower())
                                                                {
                                                                    if (Value.LengthUTF8Oracle() <= LengthValueField) return true; else return false;
                                                                }
                                                                else if (CharacterCodes.ToLower() == "UTF16".ToLower())
                                                                {
                                                                    if (Value.LengthUTF16Oracle() <= LengthValueField) return true; else return false;
                                                                }
                                                                else if (CharacterCodes.ToLower() == "UTF7".ToLower())
                                                                {
                                                                    if (Value.LengthUTF7Oracle() <= LengthValueField) return true; else return false;
                                                                }
                                                                else if (CharacterCodes.ToLower() == "UTF32".ToLower())
                                                                {
                                                                    if (Value.LengthUTF32Oracle() <= LengthValueField) return true; else return false;
                                                                }
                                                                else
                                                                {
                                                                    if (Value.Length <= LengthValueField) return true; else return false;
                                                                }
                                                            }
                                                        }
                                                        else return false;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies only to vtValidToRegularExpression: empty passes, otherwise Regex.IsMatch
        /// succeeds on a match anywhere in Value unless the pattern itself is anchored; any other
        /// test name returns false.
        /// </summary>
        public bool IsValid(string Value, string EnumValidationTest, string RegularExpression)
        {
            if (EnumValidationTest == PxValidation.vtValidationTest.vtValidToRegularExpression.ToString())
            {
                if (string.IsNullOrEmpty(Value)) return true;
                else
                {
                    if (System.Text.RegularExpressions.Regex.IsMatch(Value, RegularExpression)) return true;
                    else return false;
                }
            }
            else return false;
        }

        /// <summary>
        /// Passes empty FormatDate and CharacterCodes, so length tests count plain string length.
        /// </summary>
        public string IsValid(string Value, string EnumValidationTest, string RegularExpression, int LengthValueField)
        {
            return IsValid(Value, EnumValidationTest, RegularExpression, LengthValueField, string.Empty, string.Empty);
        }

        public string IsValid(string Value, string EnumValidationTest, string RegularExpression, int LengthValueField, string FormatDate, string CharacterCodes)
        {
            bool Result = true;
            // A nonempty pattern always takes the regular-expression overload, which returns false
            // for every name but vtValidToRegularExpression, so pairing a pattern with any other
            // test name always fails.
            if (string.IsNullOrEmpty(RegularExpression))
            {
                Result = IsValid(Value, EnumValidationTest, LengthValueField, FormatDate, CharacterCodes);
            }
            else
            {
                Result = IsValid(Value, EnumValidationTest, RegularExpression);
            }

            if (!Result)
            {
                // A failure becomes the localized message for the test, with LengthValueField
                // passed on as the limit; success is signalled by an empty string.
                return GetMsgValid(EnumValidationTest, LengthValueField);
            }
            else return string.Empty;
        }

        /// <summary>
        /// Use to obtain message. Overloading function for string validities.
        /// </summary>
        /// <param name="EnumValidationTest"></param>
        /// <param name="MaxLenght"></param>
        /// <returns></returns>
        public static string GetMsgValid(string EnumValidationTest, int MaxLenght)
        {
            // "???" stays as the result for names with no message, such as vtIsUnique or an
            // unknown string; the checks are independent, but since the names differ at most one
            // matches.
            string Result = "???";
            if (EnumValidationTest == PxValidation.vtValidationTest.vtValidToDateTime.ToString())
            {
                Result = PxCulture.GetText("sValidToDateTime");
            }
            if (EnumValidationTest == PxValidation.vtValidationTest.vtIsNotNull.ToString())
            {
                Result = PxCulture.GetText("sIsNotNull");
            }
            if (EnumValidationTest == PxValidation.vtValidationTest.vtValidToDate.ToString())
            {
                Result = PxCulture.GetText("sValidToDate");
            }
            if (EnumValidationTest == PxValidation.vtValidationTest.vtValidToEmail.ToString())
            {
                Result = PxCulture.GetText("sValidToEmail");
            }
            if (EnumValidationTest == PxValidation.vtValidationTest.vtValidToLengthString.ToString())
            {
                // Only the length message receives MaxLenght as a format argument; the minimum and
                // maximum messages get no bound.
                Result = string.Format(PxCulture.GetText("sValidToLengthString"), MaxLenght);
            }
            if (EnumValidationTest == PxValidation.vtValidationTest.vtValidToMaxNumber.ToString())
            {
                Result = PxCulture.GetText("sValidToMaxNumber");
            }
            if (EnumValidationTest == PxValidation.vtValidationTest.vtValidToMinNumber.ToString())
            {
                Result = PxCulture.GetText("sValidToMinNumber");
            }
            if (EnumValidationTest == PxValidation.vtValidationTest.vtValidToPSC.ToString())
            {
                Result = PxCulture.GetText("sValidToPSC");
            }
            if (EnumValidationTest == PxValidation.vtValidationTest.vtValidToRangeDate.ToString())
            {
                Result = PxCulture.GetText("sValidToRangeDate");
            }
            if (EnumValidationTest == PxValidation.vtValidationTest.vtValidToRegularExpression.ToString())
            {
                Result = PxCulture.GetText("sValidToRegularExpression");
            }
            if (EnumValidationTest == PxValidation.vtValidationTest.vtValidToSpecialString.ToString())
            {
                Result = PxCulture.GetText("sValidToSpecialString");
            }
            if (EnumValidationTest == PxValidation.vtValidationTest.vtValidToString.ToString())
            {
                Result = PxCulture.GetText("sValidToString");
            }
            if (EnumValidationTest == PxValidation.vtValidationTest.vtValidToTelefon.ToString())
            {
                Result = PxCulture.GetText("sValidToTelefon");
            }
            if (EnumValidationTest == PxValidation.vtValidationTest.vtValidToURL.ToString())
            {
                Result = PxCulture.GetText("sValidToURL");
            }
            if (EnumValidationTest == PxValidation.vtValidationTest.vtValidToCurrency.ToString())
            {
                Result = PxCulture.GetText("sValidToCurrency");
            }
            if (EnumValidationTest == PxValidation.vtValidationTest.vtValidToNumber.ToString())
            {
                Result = PxCulture.GetText("sValidToNumber");
            }
            if (EnumValidationTest == PxValidation.vtValidationTest.vtValidToFloat.ToString())
            {
                Result = PxCulture.GetText("sValidToFloat");
            }
            return Result;
        }
        /// <summary>
        /// Method verifies whether a test value has the correct DateTime.
        /// </summary>
        /// <param name="strDate">THE STRING CONTAINING THE DATE</param>
        /// <returns>TRUE if the string can confirmed as date else FALSE</returns>
        public static bool isDate(string strDate)
        {
            // Parses with DateTime.Parse under the thread's current culture; only FormatException
            // is caught, so a null argument throws ArgumentNullException to the caller.
            try
            {
                DateTime dt = DateTime.Parse(strDate);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }
        /// <summary>
        /// Takes the part before the first space, splits it on '/' or, when present, '.', and
        /// builds a date from the parts read as month, day and year; any failure, such as no
        /// separator, fewer than three parts or a month above 12, returns false.
        /// </summary>
        private bool isDateEx(string date)
        {
            try
            {
                string[] split = null;
                string[] str;
                if ((date.IndexOf(" ") != -1))
                {
                    split = date.Split(' ');
                    date = split[0];
                }
                str = null;
                if ((date.IndexOf("/") != -1))
                {
                    str = date.Split('/');
                }
                if ((date.IndexOf(".") != -1))
                {
                    str = date.Split('.');
                }
                DateTime dt = new DateTime(Convert.ToInt32(str[2]), Convert.ToInt32(str[0]), Convert.ToInt32(str[1]));
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool isDateEx2(string date, string format)
        {
            try
            {
                // The culture is rebuilt from the name PxCulture.CurrentCulture gives, not from
                // the thread culture.
                string s = PxCulture.CurrentCulture.ToString();
                CultureInfo provider = new CultureInfo(s);
                string datetimeFormat = string.Empty;

                // When the caller passes the localized general date format, the exact format
                // becomes the short date format, with the short time format appended if the value
                // contains ':'; any other format string is used as given.
                if (format == PxCulture.GetText("sDateFormat"))
                {
                    if (date.IndexOf(":") != -1)
                    {
                        datetimeFormat = PxCulture.GetText("sDateShortFormat") + " " + PxCulture.GetText("sTimeShortFormat");
                    }
                    else
                    {
                        datetimeFormat = PxCulture.GetText("sDateShortFormat");
                    }
                }
                else datetimeFormat = format;


                // ParseExact requires the whole value to fit the format; any exception, including
                // one for a null value, makes the method return false.
                DateTime dt2 = DateTime.ParseExact(date, datetimeFormat, provider);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
