/*
 * Renders a repeating group of numbered fields of one row through a tagged template.
 * AddParamGreatWebQuery stores the field list, template, repeat count and mode, and
 * LoadParamGreatWebQuery adds the hidden Int32 column that mirrors the primary key.
 * GetValueFromKeyValue then finds the row and, for each group number from 1 to MaxRepeatCount,
 * fills the template with that group's values, resolving fields through the owner's
 * ParamFlyComboBox and ParamWebQuery settings. The output is HTML joined according to ModeToView,
 * or plain lines when TagText is given.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;

namespace TallaVel
{
    /// <summary>
    /// Параметры отображения для нескольких параметров PxWebQuery.
    /// </summary>
    public class ParamGreatWebQuery
    {
        #region Внутренние переменные

        /// <summary>
        /// Логическое имя скрытого поля.
        /// </summary>
        public string FieldName;

        /// <summary>
        /// Имя фильтра по умолчанию
        /// </summary>
        public string Filter = String.Empty;

        public Boolean Filtered = false;


        /// <summary>
        /// Логическое имя первого поля из списка.
        /// </summary>
        public string EditAllFieldNames;

        /// <summary>
        /// Логическое выражения с тегами.
        /// </summary>
        public string ExpresionToView;

        /// <summary>
        /// Количество возможных повторений для шаблона.
        /// </summary>
        public int MaxRepeatCount;

        /// <summary>
        /// Вид параметра FieldToView: mvValue - только значение, mvNameAndValue - имя FieldToView и значение FieldToView или mvValueBR - только значение через HTML-перевод строки.
        /// </summary>
        public string ModeToView;

        #endregion Внутренние переменные

        #region Конструктор, Деструктор

        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public ParamGreatWebQuery()
        {
        }

        #endregion Конструктор, Деструктор

        #region Методы

        /// <summary>
        /// Добавить элементы.
        /// </summary>
        /// <param name="aFieldName">Логическое имя скрытого поля, в котором содержится ссылка.</param>
        /// <param name="aEditAllFieldNames">Список логических имен полей.</param>
        /// <param name="aExpresionToView">Логическое выражения с тегами.</param>
        /// <param name="aMaxRepeatCount">Количество возможных повторений для шаблона.</param>
        /// <param name="aModeToView">Вид параметра FieldToView: mvValue - только значение, mvNameAndValue - имя FieldToView и значение FieldToView или mvValueBR - только значение через HTML-перевод строки.</param>
        public void AddParamGreatWebQuery(string aFieldName, string aEditAllFieldNames, string aExpresionToView, short aMaxRepeatCount, string aModeToView)
        {
            FieldName = aFieldName;
            EditAllFieldNames = aEditAllFieldNames;
            ExpresionToView = aExpresionToView;
            // MaxRepeatCount bounds the group numbers tried, 1 through MaxRepeatCount.
            MaxRepeatCount = aMaxRepeatCount;
            ModeToView = aModeToView;
        }

        /// <summary>
        /// Добавить таблицы(таблицу) для редактирования.
        /// </summary>
        /// <param name="oSender">Объект, к которому привязываем запросы.</param>
        public void LoadParamGreatWebQuery(PxWebQuery oSender)
        {
            // Same hidden column as in LoadParamFlyComboBox: an Int32 expression column equal to
            // the primary key and named FieldName; adding it twice to one table throws.
            DataColumn fldKey = new DataColumn();
            fldKey.DataType = typeof(Int32);
            fldKey.Expression = oSender.PK_Name.ToString();
            fldKey.ColumnName = FieldName;
            oSender.DataSource().Columns.Add(fldKey);
        }

        /// <summary>
        /// Получить представление данных из ключа.
        /// </summary>
        /// <param name="sValueKey">Значение ключа, который необходимо отобразить</param>
        /// <param name="oSender">Объект который содержит данные</param>
        /// <returns>Значение строковое</returns>
        public string GetValueFromKeyValue(string sValueKey, PxWebQuery oSender, string TagText)
        {
            string sFieldName = string.Empty;
            ArrayList aFieldToViewFieldList = new ArrayList();
            // Each name in EditAllFieldNames loses its last character, which is expected to be the
            // first group's number: "name1;phone1" yields "name" and "phone", and the loops below
            // append 1, 2, ... to reach each group's columns.
            string s = EditAllFieldNames.ToLower();
            #region Заполнить список полей
            while (s[s.Length - 1].ToString() != ";") s += ";";
            int index = 0;
            while (s.IndexOf(";") != -1)
            {
                index = s.IndexOf(";");
                aFieldToViewFieldList.Add(s.Substring(0, index - 1));
                s = s.Substring(index + 1, s.Length - index - 1);
            }
            #endregion Заполнить список полей
            string sViewValueString = "";
            PxWebQuery myPxQueryMain = oSender;
            string sTmpViewValueString;
            Boolean IsEditedField = false;
            bool IsFlyComboBoxField, IsWebQuerytoBoxField;
            // An empty key or an unknown primary key returns the empty string.
            if (sValueKey != string.Empty)
            {
                DataRow oDataRow = myPxQueryMain.DataSource().Rows.Find(sValueKey);
                if (oDataRow != null)
                {
                    // Group numbers run from 1 to MaxRepeatCount; a count of zero renders nothing.
                    for (int i = 1; i < MaxRepeatCount + 1; i++)
                    {
                        IsEditedField = false;
                        // First pass: a group counts as filled if any of its fields has a
                        // non-empty value. Fields for which IsFieldParamFlyComboBox holds are
                        // judged by their resolved text rather than the raw key, and empty groups
                        // are left out entirely.
                        for (int i1 = 0; i1 < aFieldToViewFieldList.Count; i1++)
                        {
                            sFieldName = aFieldToViewFieldList[i1].ToString() + i.ToString();
                            sTmpViewValueString = oDataRow[sFieldName].ToString();
                            IsFlyComboBoxField = myPxQueryMain.IsFieldParamFlyComboBox(sFieldName);
                            if (IsFlyComboBoxField)
                            {
                                sTmpViewValueString = myPxQueryMain.GetValueFromParamFlyComboBox(sFieldName, sTmpViewValueString);
                                if (sTmpViewValueString != string.Empty) IsEditedField = true;
                            }
                            else
                            {
                                if (sTmpViewValueString != string.Empty) IsEditedField = true;
                            }
                        }
                        // Each group starts from a fresh copy of the template.
                        string ViewValue = ExpresionToView;
                        if (IsEditedField)
                        {
                            for (int i1 = 0; i1 < aFieldToViewFieldList.Count; i1++)
                            {
                                sFieldName = aFieldToViewFieldList[i1].ToString() + i.ToString();
                                sTmpViewValueString = oDataRow[sFieldName].ToString();
                                // Second pass: ParamWebQuery fields are resolved to their lookup
                                // value, ParamFlyComboBox fields to their rendered text, and
                                // others are used raw. In HTML mode (TagText empty), ParamWebQuery
                                // and raw values are HTML-encoded, but the ParamFlyComboBox text
                                // is not.
                                IsWebQuerytoBoxField = myPxQueryMain.IsFieldParamWebQuery(sFieldName);
                                if (IsWebQuerytoBoxField)
                                {
                                    sTmpViewValueString = myPxQueryMain.GetValueFromParamWebQuery(sFieldName, sTmpViewValueString);
                                    if (string.IsNullOrEmpty(TagText)) sTmpViewValueString = HttpUtility.HtmlEncode(sTmpViewValueString);
                                }
                                else
                                {
                                    IsFlyComboBoxField = myPxQueryMain.IsFieldParamFlyComboBox(sFieldName);
                                    if (IsFlyComboBoxField)
                                    {
                                        sTmpViewValueString = myPxQueryMain.GetValueFromParamFlyComboBox(sFieldName, sTmpViewValueString);
                                    }
                                    else if (string.IsNullOrEmpty(TagText))
                                    {
                                        sTmpViewValueString = HttpUtility.HtmlEncode(sTmpViewValueString);
                                    }
                                }
                                // The template always uses the first group's tag names, e.g.
                                // "name1", so one template like "name1 (phone1)" serves every
                                // group; for group 2 the values of name2 and phone2 go into those
                                // same tags.
                                ViewValue = KompileTag(aFieldToViewFieldList[i1].ToString() + "1", sTmpViewValueString, ViewValue);
                            }
                            // In HTML mode the first filled group is written bare, or opens
                            // <ol><li> for mvLineNumber. Later groups are prefixed with <br /><hr
                            // /> for mvBreakHR, wrapped in <li> for mvLineNumber, or prefixed with
                            // <br /> otherwise; mode names compare case-insensitively.
                            if (string.IsNullOrEmpty(TagText))
                            {
                                if (sViewValueString != "")
                                {
                                    if (ModeToView.ToLower() == "mvBreakHR".ToLower())
                                        sViewValueString += "<br /><hr />" + ViewValue;
                                    else if (ModeToView.ToLower() == "mvLineNumber".ToLower())
                                        sViewValueString += "<li>"+ViewValue+"</li>";
                                    else
                                        sViewValueString += "<br />" + ViewValue;
                                }
                                else
                                {
                                    if (ModeToView.ToLower() == "mvLineNumber".ToLower())
                                        sViewValueString += "<ol><li>" + ViewValue + "</li>";
                                    else
                                        sViewValueString += ViewValue;
                                }
                            }
                            else
                            {
                                // With TagText given, every filled group becomes one line ending
                                // in "\r\n".
                                sViewValueString += ViewValue + "\r\n";
                            }
                        }
                    }
                    if (string.IsNullOrEmpty(TagText))
                    {
                        // Closes the ordered list only if at least one group was written.
                        if (ModeToView.ToLower() == "mvLineNumber".ToLower())
                        {
                            if (sViewValueString != "") sViewValueString += "</ol>";
                        }
                    }
                    return sViewValueString;
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Заменить тэги в выражении.
        /// </summary>
        /// <param name="Tag">Тэг.</param>
        /// <param name="Value">Значение.</param>
        /// <param name="Expresion">Выражение.</param>
        /// <returns></returns>
        private string KompileTag(string Tag, string Value, string Expresion)
        {
            // Searches a lower-cased copy so the tag matches in any case, then splices at that
            // index into the original expression, keeping its casing elsewhere. Only the first
            // occurrence is replaced: tag "name1" in "Name1 / NAME1" replaces just the leading
            // "Name1".
            string stmpExpresionLow = Expresion.ToLower();
            int i = stmpExpresionLow.IndexOf(Tag.ToLower());
            if (i != -1)
            {
                return Expresion.Substring(0, i) + Value + Expresion.Substring(i + Tag.Length);
            }
            else return Expresion;
        }

        #endregion Методы
    }
}
