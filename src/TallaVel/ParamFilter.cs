/*
 * Describes one filter parameter: a field, its caption, an optional parent field and the prompt
 * text for choosing a value, along with old and new values and table details. The AddParamFilter
 * overloads fill field, caption and parent, default the missing ones to empty text, and take the
 * prompt from localized text unless one is supplied.
 */
using System;

namespace TallaVel
{
    public class ParamFilter
    {
        public string FieldName;
        public string Caption;
        public string ParentFieldName;
        public string MiddleFieldName;
        public string WebQueryNameDetail;
        public int IdParentFieldName;
        public int IdFieldName;
        public string ChooseValueText;

        public string OldValue;
        public string NewValue;
        public string TypeKompo;
        public string TypeAddParam;
        public string TableName;
        public PxFilterView.FindModeVarchar FindModeVarchar=PxFilterView.FindModeVarchar.fvFindAll;
        public int RepeatField=1;

        public ParamFilter()
        {
        }
        public void AddParamFilter(string aFieldName)
        {
            FieldName = aFieldName;
            Caption = "";
            ParentFieldName = "";
            ChooseValueText = GetChooseValueText();
        }

        public void AddParamFilter(string aFieldName, string aCaption)
        {
            FieldName = aFieldName;
            Caption = aCaption;
            ParentFieldName = "";
            ChooseValueText = GetChooseValueText();
        }

        public void AddParamFilter(string aFieldName, string aCaption, string aParentFieldName)
        {
            FieldName = aFieldName;
            Caption = aCaption;
            ParentFieldName = aParentFieldName;
            ChooseValueText = GetChooseValueText();
        }

        public void AddParamFilter(string aFieldName, string aCaption, string aParentFieldName, string aChooseValueText)
        {
            FieldName = aFieldName;
            Caption = aCaption;
            ParentFieldName = aParentFieldName;
            // A null or empty prompt falls back to the localized sChooseValue text, the same text
            // the shorter overloads always use.
            if (!string.IsNullOrEmpty(aChooseValueText)) ChooseValueText = aChooseValueText;
            else ChooseValueText = GetChooseValueText();
        }

        ///<summary>
        /// Function for compile template.
        /// </summary>
        /// <param name="Tag">Template patern</param>
        /// <param name="Value">Text for %</param>
        /// <param name="Expresion">Text containing the template</param>
        /// <returns>Return compile text</returns>
        private string KompileTag(string Tag, string Value, string Expresion)
        {
            // Searches for the lowercased Tag but cuts by the original Tag.Length, and replaces
            // only the first hit; e.g. Tag "%", Value "5", Expresion "a%b%" gives "a5b%".
            int TagPos = Expresion.IndexOf(Tag.ToLower());
            if (TagPos != -1)
            {
                return Expresion.Substring(0, TagPos) + Value + Expresion.Substring(TagPos + Tag.Length);
            }
            else return Expresion;
        }

        private string GetChooseValueText()
        {
            // Looks up the localized prompt under key sChooseValue through PxCulture.
            return PxCulture.GetText("sChooseValue");
        }
    
    }

}
