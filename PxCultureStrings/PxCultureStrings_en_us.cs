namespace PxCultureStrings
{
    /// <summary>
    /// Texts of the TallaVel controls for en-US, and the fallback for every culture
    /// that has no class of its own. TallaVel.PxCulture.GetText reads these fields by
    /// reflection from PxCultureStrings.PxCultureStrings_{culture, lower case, '-' as '_'}.
    /// </summary>
    public static class PxCultureStrings_en_us
    {
        // JavaScript statements put into the buttons' onclick (OnClientClick).
        public static string sCancelDialogText = "return confirm('Cancel the changes?');";
        public static string sDeleteDialogText = "return confirm('Delete this record?');";

        // Grid pager caption, followed by the record count.
        public static string sCaptionRecordCount = "Records:";
        // First item of the combos.
        public static string sChooseValue = "-- Choose a value --";
        public static string sInsertButtonText = "Insert";

        // Dates: sDateFormat shows a date; PxValidation.isDateEx2 parses a value given in
        // sDateFormat with sDateShortFormat (plus " " + sTimeShortFormat when it holds a time).
        public static string sDateFormat = "MM/dd/yyyy";
        public static string sDateShortFormat = "M/d/yyyy";
        public static string sTimeShortFormat = "h:mm tt";

        // Validation messages (PxWebQuery.IsValidUnique, PxValidation.GetMsgValid).
        public static string sIsNotNull = "This field is required.";
        public static string sIsUnique = "This value already exists.";
        public static string sValidToCurrency = "Enter an amount, e.g. 1234.50.";
        public static string sValidToDate = "Enter a valid date.";
        public static string sValidToDateTime = "Enter a valid date (and time).";
        public static string sValidToEmail = "Enter a valid e-mail address.";
        public static string sValidToFloat = "Enter a valid decimal number.";
        public static string sValidToLengthString = "The value is too long (at most {0} characters).";
        public static string sValidToMaxNumber = "The value is greater than the maximum allowed.";
        public static string sValidToMinNumber = "The value is less than the minimum allowed.";
        public static string sValidToNumber = "Enter a whole number.";
        public static string sValidToPSC = "Enter a valid postal code (12345 or 123 45).";
        public static string sValidToRangeDate = "The date is out of the allowed range.";
        public static string sValidToRegularExpression = "The value is not in the required format.";
        public static string sValidToSpecialString = "The value contains characters that are not allowed.";
        public static string sValidToString = "The value contains characters that are not allowed.";
        public static string sValidToTelefon = "Enter a valid telephone number.";
        public static string sValidToURL = "Enter a valid URL, e.g. http://www.example.com.";
    }
}
