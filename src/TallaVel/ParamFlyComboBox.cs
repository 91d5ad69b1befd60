/*
 * Holds the settings for one hidden field whose stored key is shown through a lookup in another
 * PxWebQuery, and turns a row key into display text or a dropdown list. One of the
 * AddParamFlyComboBox overloads fills the settings first, and LoadParamFlyComboBox adds the hidden
 * column to the owner's table. Later, GetValueFromKeyValue and GetValueFromKeyValueText find the
 * owner row by primary key, follow each configured key into the named lookup query and render the
 * matched values as HTML or plain text. KeyFields, KeyDetailFields and ValueFields are
 * semicolon-separated lists read position by position, so their entries must line up.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;

namespace TallaVel
{
	/// <summary>
	/// ParamFlyComboBox. Параметры для редактирования скрытых полей.
	/// </summary>
	public class ParamFlyComboBox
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
        /// Имя поля вне связи сущностей
		/// </summary>
		public string KeyFields;

        /// <summary>
        /// Выпадающие поля вне связи сущностей
		/// </summary>
		public string KeyDetailFields;

        /// <summary>
        /// Поля для отображения вне связи сущностей
		/// </summary>
		public string ValueFields;

		/// <summary>
		/// Имя поля для отображения.
		/// </summary>
		public string FieldToView;
		
		/// <summary>
		/// Логическое имя PxWebQuery.
		/// </summary>
		public string PxWebQueryName;

        /// <summary>
        /// Вид параметра FieldToView: mvValue - только значение, mvNameAndValue - имя FieldToView и значение FieldToView или mvValueBR - только значение через HTML-перевод строки.
        /// </summary>
        public string ModeToView;
		
		#endregion Внутренние переменные

        #region Конструктор, Деструктор

        /// <summary>
		/// Конструктор по умолчанию.
		/// </summary>
		public ParamFlyComboBox()
		{
		}

        #endregion Конструктор, Деструктор

        #region Методы

        /// <summary>
        /// Добавить элементы которые связанны с главной функциейView (1).
        /// </summary>
        /// <param name="aFieldName">Логическое имя скрытого поля, в котором содержится ссылка.</param>
        /// <param name="aKeyFields">Для запроса ключ, по которому ссылаются поля.</param>
        /// <param name="aValueFields">Для запроса поля, которые ссылаются на первичный ключ.</param>
        /// <param name="aFieldToView">Имя поля для отображения.</param>
        /// <param name="aPxWebQueryName">Логическое имя PxWebQuery.</param>
        /// <param name="aModeToView">Вид параметра FieldToView: mvValue - только значение, mvNameAndValue - имя FieldToView и значение FieldToView или mvValueBR - только значение через HTML-перевод строки.</param>
        public void AddParamFlyComboBox(string aFieldName, string aKeyFields, string aValueFields, string aFieldToView, string aPxWebQueryName, string aModeToView)
        {
            // This overload copies aKeyFields into KeyDetailFields as well, so the lookup query is
            // searched on columns with the same names as the key columns of the owner table; use
            // the seven-argument overload when those names differ.
            FieldName = aFieldName;
            KeyFields = aKeyFields;
            ValueFields = aValueFields;
            FieldToView = aFieldToView;
            PxWebQueryName = aPxWebQueryName;
            ModeToView = aModeToView;
            KeyDetailFields = aKeyFields;
        }

        /// <summary>
        /// Добавить элементы которые не связанны с главной функциейView (2).
        /// </summary>
        /// <param name="aFieldName">Логическое имя скрытого поля, в котором содержится ссылка.</param>
        /// <param name="aKeyFields">Для запроса ключ, по которому ссылаются поля.</param>
        /// <param name="aValueFields">Для запроса поля, которые ссылаются на первичный ключ.</param>
        /// <param name="aFieldToView">Имя поля для отображения.</param>
        /// <param name="aPxWebQueryName">Логическое имя PxWebQuery.</param>
        /// <param name="aModeToView">Вид параметра FieldToView: mvValue - только значение, mvNameAndValue - имя FieldToView и значение FieldToView или mvValueBR - только значение через HTML-перевод строки.</param>
        /// <param name="aKeyDetailFields">Для запроса ключ, по которому ссылаются поля.</param>
        public void AddParamFlyComboBox(string aFieldName, string aKeyFields, string aKeyDetailFields, string aValueFields, string aFieldToView, string aPxWebQueryName, string aModeToView)
        {
            // KeyDetailFields must list the lookup-table columns in the same order as KeyFields
            // lists the owner-table columns, because GetValueFromKeyValue pairs them by position.
            FieldName = aFieldName;
            KeyFields = aKeyFields;
            ValueFields = aValueFields;
            FieldToView = aFieldToView;
            PxWebQueryName = aPxWebQueryName;
            ModeToView = aModeToView;
            KeyDetailFields = aKeyDetailFields;
        }

        /// <summary>
        /// Добавить таблицы(таблицу) для редактирования.
        /// </summary>
        /// <param name="oSender">Объект, к которому привязываем запросы.</param>
        public void LoadParamFlyComboBox(PxWebQuery oSender)
        {
            // Adds a computed Int32 column named after FieldName whose Expression is just the
            // primary key column name, so every row of the owner's table carries a copy of its own
            // key under the hidden field's name. DataColumnCollection.Add throws if a column with
            // that name already exists, so this runs once per table.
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
        public string GetValueFromKeyValue(string sValueKey, PxWebQuery oSender)
        {
            string sReturn = string.Empty;

            // The four lists are filled from the semicolon-separated settings, and entries at the
            // same position belong together; e.g. KeyFields "cityid;streetid", KeyDetailFields
            // "id;id" and ValueFields "cityname;streetname" give two key, lookup-key and value
            // triples.
            ArrayList aKeyFieldList = new ArrayList();
            ArrayList aKeyDetailFieldList = new ArrayList();
            ArrayList aValueFieldList = new ArrayList();
            ArrayList aFieldToViewFieldList = new ArrayList();

            // Every list is lower-cased, then a trailing ';' is added if missing so the loop below
            // also captures the final segment: "cityid;streetid" becomes "cityid;streetid;" and
            // yields "cityid" and "streetid".
            string s = KeyFields.ToLower();
            #region Заполнить список ключей
            while (s[s.Length - 1].ToString() != ";") s += ";";
            int index = 0;
            // Each pass moves the text before the first ';' into the list and keeps the rest; a
            // doubled ';' yields an empty entry.
            while (s.IndexOf(";") != -1)
            {
                index = s.IndexOf(";");
                aKeyFieldList.Add(s.Substring(0, index));
                s = s.Substring(index + 1, s.Length - index - 1);
            }
            #endregion Заполнить список ключей

            s = KeyDetailFields.ToLower();
            #region Заполнить список ссылающихся ключей
            while (s[s.Length - 1].ToString() != ";") s += ";";
            index = 0;
            while (s.IndexOf(";") != -1)
            {
                index = s.IndexOf(";");
                aKeyDetailFieldList.Add(s.Substring(0, index));
                s = s.Substring(index + 1, s.Length - index - 1);
            }
            #endregion Заполнить список ссылающихся ключей

            s = ValueFields.ToLower();
            #region Заполнить список ссылающихся полей
            while (s[s.Length - 1].ToString() != ";") s += ";";
            index = 0;
            while (s.IndexOf(";") != -1)
            {
                index = s.IndexOf(";");
                aValueFieldList.Add(s.Substring(0, index));
                s = s.Substring(index + 1, s.Length - index - 1);
            }
            #endregion Заполнить список ссылающихся ключей

            // FieldToView decides which ValueFields are shown and in what order; its entries are
            // matched against ValueFields by name, not by position.
            s = FieldToView.ToLower();
            #region Заполнить список полей для отображения
            while (s[s.Length - 1].ToString() != ";") s += ";";
            index = 0;
            while (s.IndexOf(";") != -1)
            {
                index = s.IndexOf(";");
                aFieldToViewFieldList.Add(s.Substring(0, index));
                s = s.Substring(index + 1, s.Length - index - 1);
            }
            #endregion Заполнить список полей для отображения

            string sViewValueString = "";
            PxWebQuery myPxQueryMain = oSender;
            // The lookup query is resolved by name through the owner query: the main row comes
            // from oSender, the detail values from myPxQuery.
            PxWebQuery myPxQuery = myPxQueryMain.GetPxWebQueryFromName(PxWebQueryName);
            string sValueToView;
            int iFieldNumber = -1;
            Boolean isViewFieldName = false;
            string sFieldName = string.Empty;
            // An empty key, or a key with no matching row in the owner table, falls through to the
            // empty string at the end.
            if (sValueKey != string.Empty)
            {
                // Rows.Find searches by the owner table's primary key, so that table needs a
                // primary key defined.
                DataRow oDataRow = myPxQueryMain.DataSource().Rows.Find(sValueKey);
                if (oDataRow != null)
                {
                    for (int iNumberFields = 0; iNumberFields < aFieldToViewFieldList.Count; iNumberFields++)
                    {
                        sValueToView = aFieldToViewFieldList[iNumberFields].ToString();
                        iFieldNumber = -1;
                        // Finds the position of the shown field in ValueFields. There is no break,
                        // so the last match wins if a name repeats; a name missing from
                        // ValueFields leaves -1 and the field is skipped.
                        for (int i = 0; i < aValueFieldList.Count; i++)
                        {
                            if (aValueFieldList[i].ToString().ToLower() == sValueToView.ToLower()) // В запросах приведение к нижнему регистру не работает !!!
                            {
                                iFieldNumber = i;
                            }
                        }
                        if (iFieldNumber != -1)
                        {
                            // Reads the foreign key from the owner row through the KeyFields
                            // column at the same position; an empty value, including DBNull whose
                            // ToString is empty, skips the lookup and adds nothing.
                            string sKeyValueDetury = oDataRow[aKeyFieldList[iFieldNumber].ToString()].ToString();
                            if (sKeyValueDetury != string.Empty)
                            {
                                DataRow[] aDataRow = null;
                                // String key columns are matched with a LIKE expression, with
                                // single quotes doubled so the value stays inside the literal;
                                // other types are compared with '=' and the value inserted
                                // unquoted, e.g. "name Like 'O''Neil'" versus "id=42".
                                if (myPxQuery.DataSource().Columns[aKeyDetailFieldList[iFieldNumber].ToString()].DataType == typeof(string))
                                {
                                    aDataRow = myPxQuery.DataSource().Select(aKeyDetailFieldList[iFieldNumber].ToString() + " Like '" + sKeyValueDetury.Replace("'", "''") + "'");
                                }
                                else
                                {
                                    aDataRow = myPxQuery.DataSource().Select(aKeyDetailFieldList[iFieldNumber].ToString() + "=" + sKeyValueDetury);
                                }
                                // Only the first matching lookup row is used; its value is trimmed
                                // and HTML-encoded before it enters the markup.
                                if (aDataRow.Length > 0)
                                {
                                    DataRow oDataRowDetury = aDataRow[0];
                                    string sDeturyValue = HttpUtility.HtmlEncode(oDataRowDetury[aValueFieldList[iFieldNumber].ToString()].ToString().Trim());
                                    // mvValueBR joins values with <br />, mvNameAndBR builds a
                                    // table row per field with the column caption, and any other
                                    // mode joins with ", ". The separator is left off only after
                                    // the last FieldToView entry, so three shown fields A, B, C in
                                    // the default mode give "A, B, C".
                                    if (ModeToView == "mvValueBR")
                                    {
                                        if (iNumberFields == aFieldToViewFieldList.Count - 1) sViewValueString += sDeturyValue;
                                        else sViewValueString += sDeturyValue + "<br />";
                                    }
                                    else if (ModeToView == "mvNameAndBR")
                                    {
                                        // The opening <table> is written only when the first shown
                                        // field produces a value; the matching </table> is added
                                        // after the last field.
                                        if (iNumberFields == 0) sViewValueString += "<table>";
                                        string sFieldCaption = "<tr><td align=left>"+myPxQuery.Columns[aValueFieldList[iFieldNumber].ToString()].Caption + ": ";
                                        sViewValueString += sFieldCaption + "<td><b>" + sDeturyValue + "</b>";
                                    }
                                    else
                                    {
                                        if (iNumberFields == aFieldToViewFieldList.Count - 1) sViewValueString += sDeturyValue;
                                        else sViewValueString += sDeturyValue + ", ";
                                    }
                                }
                                else
                                {
                                    // A key value that finds no lookup row marks the result as
                                    // failed and collects the lookup key column name; two misses
                                    // on "id" and "code" give "id, code", which then replaces all
                                    // collected text in the red warning returned below.
                                    isViewFieldName = true;
                                    if (string.IsNullOrEmpty(sFieldName)) sFieldName += aKeyDetailFieldList[iFieldNumber].ToString();
                                    else sFieldName += ", " + aKeyDetailFieldList[iFieldNumber].ToString();
                                }
                            }
                            // Closes the table only when the last shown field had a non-empty key,
                            // whether or not its lookup found a row.
                            if (ModeToView == "mvNameAndBR" && sKeyValueDetury != string.Empty)
                            {
                                if (iNumberFields == aFieldToViewFieldList.Count - 1) sViewValueString += "</table>";
                            }
                        }
                    }
                    // Any failed lookup discards the assembled text and returns the HTML warning
                    // instead.
                    if (!isViewFieldName)
                        return sViewValueString;
                    else
                        return string.Format("<font color='red' face='sans-serif, Arial, Helvetica' size=1><b>&nbsp;{0} is empty value !</b></font>", sFieldName);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Получить представление данных из ключа.
        /// </summary>
        /// <param name="sValueKey">Значение ключа, который необходимо отобразить</param>
        /// <param name="oSender">Объект который содержит данные</param>
        /// <returns>Значение строковое по формату Excel</returns>
        public string GetValueFromKeyValueText(string sValueKey, PxWebQuery oSender)
        {
            // Parses the same four lists and walks the same lookup chain as GetValueFromKeyValue,
            // but writes one plain-text line "Caption:  value" per shown field, ending in "\r\n",
            // with no HTML encoding or trimming. Keys whose lookup row is missing are skipped
            // without any warning.
            string sReturn = string.Empty;

            ArrayList aKeyFieldList = new ArrayList();
            ArrayList aKeyDetailFieldList = new ArrayList();
            ArrayList aValueFieldList = new ArrayList();
            ArrayList aFieldToViewFieldList = new ArrayList();

            string s = KeyFields.ToLower();
            #region Заполнить список ключей
            while (s[s.Length - 1].ToString() != ";") s += ";";
            int index = 0;
            while (s.IndexOf(";") != -1)
            {
                index = s.IndexOf(";");
                aKeyFieldList.Add(s.Substring(0, index));
                s = s.Substring(index + 1, s.Length - index - 1);
            }
            #endregion Заполнить список ключей

            s = KeyDetailFields.ToLower();
            #region Заполнить список ссылающихся ключей
            while (s[s.Length - 1].ToString() != ";") s += ";";
            index = 0;
            while (s.IndexOf(";") != -1)
            {
                index = s.IndexOf(";");
                aKeyDetailFieldList.Add(s.Substring(0, index));
                s = s.Substring(index + 1, s.Length - index - 1);
            }
            #endregion Заполнить список ссылающихся ключей

            s = ValueFields.ToLower();
            #region Заполнить список ссылающихся полей
            while (s[s.Length - 1].ToString() != ";") s += ";";
            index = 0;
            while (s.IndexOf(";") != -1)
            {
                index = s.IndexOf(";");
                aValueFieldList.Add(s.Substring(0, index));
                s = s.Substring(index + 1, s.Length - index - 1);
            }
            #endregion Заполнить список ссылающихся ключей

            s = FieldToView.ToLower();
            #region Заполнить список полей для отображения
            while (s[s.Length - 1].ToString() != ";") s += ";";
            index = 0;
            while (s.IndexOf(";") != -1)
            {
                index = s.IndexOf(";");
                aFieldToViewFieldList.Add(s.Substring(0, index));
                s = s.Substring(index + 1, s.Length - index - 1);
            }
            #endregion Заполнить список полей для отображения

            string sViewValueString = "";
            PxWebQuery myPxQueryMain = oSender;
            PxWebQuery myPxQuery = myPxQueryMain.GetPxWebQueryFromName(PxWebQueryName);
            string sValueToView;
            int iFieldNumber = -1;
            if (sValueKey != string.Empty)
            {
                DataRow oDataRow = myPxQueryMain.DataSource().Rows.Find(sValueKey);
                if (oDataRow != null)
                {
                    for (int iNumberFields = 0; iNumberFields < aFieldToViewFieldList.Count; iNumberFields++)
                    {
                        sValueToView = aFieldToViewFieldList[iNumberFields].ToString();
                        iFieldNumber = -1;
                        for (int i = 0; i < aValueFieldList.Count; i++)
                        {
                            if (aValueFieldList[i].ToString().ToLower() == sValueToView.ToLower()) // В запросах приведение к нижнему регистру не работает !!!
                            {
                                iFieldNumber = i;
                            }
                        }
                        if (iFieldNumber != -1)
                        {
                            string sKeyValueDetury = oDataRow[aKeyFieldList[iFieldNumber].ToString()].ToString();
                            if (sKeyValueDetury != string.Empty)
                            {
                                DataRow[] aDataRow = null;
                                if (myPxQuery.DataSource().Columns[aKeyDetailFieldList[iFieldNumber].ToString()].DataType == typeof(string))
                                {
                                    aDataRow = myPxQuery.DataSource().Select(aKeyDetailFieldList[iFieldNumber].ToString() + " Like '" + sKeyValueDetury.Replace("'", "''") + "'");
                                }
                                else
                                {
                                    aDataRow = myPxQuery.DataSource().Select(aKeyDetailFieldList[iFieldNumber].ToString() + "=" + sKeyValueDetury);
                                }
                                if (aDataRow.Length > 0)
                                {
                                    DataRow oDataRowDetury = aDataRow[0];

                                    // The caption comes from the lookup query's column named in
                                    // ValueFields, not from the owner table.
                                    string sFieldName = myPxQuery.Columns[aValueFieldList[iFieldNumber].ToString()].Caption + ": ";
                                    sViewValueString += sFieldName + " " + oDataRowDetury[aValueFieldList[iFieldNumber].ToString()].ToString() + "\r\n";
                                }


                            }
                        }
                    }
                    // With no lookup rows found the text stays empty, so an empty result does not
                    // tell a missing owner row from empty lookups.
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
            // Only the tag is lower-cased, not the expression, so it matches only where the
            // expression already spells the tag in lower case, and only the first occurrence is
            // replaced: tag "Name", value "Ann" and expression "x name y" give "x Ann y".
            int i = Expresion.IndexOf(Tag.ToLower());
            if (i != -1)
            {
                return Expresion.Substring(0, i) + Value + Expresion.Substring(i + Tag.Length);
            }
            else return Expresion;
        }

        /// <summary>
        /// Список значений для выпадающего комбобокса.
        /// </summary>
        /// <param name="oSender">Объект который имеет дополнительную связь.</param>
        /// <param name="ViewFieldName">Логическое имя поля для отображения.</param>
        /// <param name="Filter">Фильтр.</param>
        /// <returns>Массив имен столбцов, которые будут отображаться в списке.</returns>
        public ArrayList GetListFromFieldToView(PxWebQuery oSender, string ViewFieldName, string Filter)
        {
            // Selects the lookup rows with the given filter, sorted ascending by ViewFieldName,
            // and returns that column's distinct string values in sorted order. The Filter
            // parameter hides the field of the same name, so the stored default filter is not
            // applied here.
            int iDataRow = -1;

            PxWebQuery myPxQuery = oSender.GetPxWebQueryFromName(PxWebQueryName);

            iDataRow = myPxQuery.Columns[ViewFieldName].Ordinal;
            DataRow[] aDataRow = null;
            string sFilter = string.Empty;
            // An empty filter passed to Select returns all rows.
            if (Filter != string.Empty)
            {
                sFilter = Filter;
            }
            aDataRow = myPxQuery.DataSource().Select(sFilter, ViewFieldName);
            ArrayList aList = new ArrayList();
            for (int ii = 0; ii < aDataRow.Length; ii++)
            {
                // Duplicates are dropped by string comparison; ArrayList.Contains scans the whole
                // list, so the cost grows with the square of the number of distinct values.
                if (!aList.Contains(aDataRow[ii].ItemArray.GetValue(iDataRow).ToString()))
                {
                    aList.Add(aDataRow[ii].ItemArray.GetValue(iDataRow).ToString());
                }
            }
            return aList;

        }

        #endregion Методы
    }
}
