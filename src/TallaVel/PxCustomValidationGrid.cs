/*
 * Holds grid validation errors, each pairing a field name with its error text, in a list that
 * callers add to and clear.
 */
using System.Collections.Generic;

namespace TallaVel
{
    public class ErrorValidationGrid
    {
        public string aFieldName = string.Empty;
        public string aErrorText = string.Empty;

        public ErrorValidationGrid(string FieldName, string ErrorText)
        {
            AddParam(FieldName, ErrorText);
        }

        /// <summary>
        /// Overwrites both values, so the constructor and later calls share one assignment path.
        /// </summary>
        public void AddParam(string FieldName, string ErrorText)
        {
            aFieldName = FieldName;
            aErrorText = ErrorText;
        }
        
    }

    public class ListErrorValidationGrid
    {
        private List<ErrorValidationGrid> aKey = null;

        public ListErrorValidationGrid()
        {
            aKey = new List<ErrorValidationGrid>();
        }


        /// <summary>
        /// Returns the live list rather than a copy, so changes made through it affect this
        /// collection.
        /// </summary>
        public List<ErrorValidationGrid> Item
        {
            get { return aKey; }
        }

        public void Add(ErrorValidationGrid aParam)
        {
            aKey.Add(aParam);
        }

        public void Clear()
        {
            aKey.Clear();
        }


    }


}
