using System;
using System.Data;

namespace TallaVel
{
    /// <summary>
    /// ParamDictionary. Параметры для словарей.
    /// </summary>
    public class ParamWebQuery
    {

        #region Внутренние переменные

        /// <summary>
        /// Логическое имя словаря.
        /// </summary>
        public string FieldName;

        /// <summary>
        /// Имя фильтра по умолчанию
        /// </summary>
        public string Filter = String.Empty;

        public Boolean Filtered = false;


        /// <summary>
        /// Логическое имя поля. Ключ для поиска в словаре
        /// </summary>
        public string FieldNameKey;

        /// <summary>
        /// Логическое имя поля. Значение в словаре, которое будет выпадать в колонке;
        /// </summary>
        public string FieldNameValue;

        /// <summary>
        /// Имя поля для отображения.
        /// </summary>
        public string FieldToView;

        /// <summary>
        /// Имя поля для записи в таблицу. Пока эти два поля одно и тоже.
        /// </summary>
        public string FieldToDB;

        /// <summary>
        /// Логическое имя PxWebQuery.
        /// </summary>
        public string PxWebQueryName;
        #endregion Внутренние переменные

        #region Конструктор, Деструктор

        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public ParamWebQuery()
        {
        }

        #endregion Конструктор, Деструктор

        #region Методы

        /// <summary>
        /// Добавить поле в грид.
        /// </summary>
        /// <param name="aFieldName">Имя словаря.</param>
        /// <param name="aFieldNameKey">Логическое имя поля. Ключ для поиска в словаре.</param>
        /// <param name="aFieldNameValue">Логическое имя поля. Значение в словаре, которое будет выпадать в колонке.</param>
        /// <param name="aPxWebQueryName">Логическое имя PxWebQuery.</param>
        public void AddParamWebQuery(string aFieldName, string aFieldNameKey, string aFieldNameValue, string aPxWebQueryName)
        {

            // The short form displays the value field and writes the key field: FieldToView =
            // aFieldNameValue, FieldToDB = aFieldNameKey.
            AddParamWebQuery(aFieldName, aFieldNameKey, aFieldNameValue, aFieldNameValue, aFieldNameKey, aPxWebQueryName);
        }

        /// <summary>
        /// Добавить поле в грид.
        /// </summary>
        /// <param name="aFieldName">Имя словаря.</param>
        /// <param name="aFieldNameKey">Логическое имя поля. Ключ для поиска в словаре.</param>
        /// <param name="aFieldNameValue">Логическое имя поля. Значение в словаре, которое будет выпадать в колонке.</param>
        /// <param name="aFieldToView">Имя поля для отображения.</param>
        /// <param name="aFieldToDB">Имя поля для записи в таблицу. Пока эти два поля одно и тоже.</param>
        /// <param name="aPxWebQueryName">Логическое имя PxWebQuery.</param>
        public void AddParamWebQuery(string aFieldName, string aFieldNameKey, string aFieldNameValue, string aFieldToView, string aFieldToDB, string aPxWebQueryName)
        {
            FieldName = aFieldName;
            FieldNameKey = aFieldNameKey;
            FieldNameValue = aFieldNameValue;
            FieldToView = aFieldToView;
            FieldToDB = aFieldToDB;
            PxWebQueryName = aPxWebQueryName;

        }

        /// <summary>
        /// Получить представление данных из ключа.
        /// </summary>
        /// <param name="sValueKey">Значение ключа, который необходимо отобразить</param>
        /// <param name="oSender">Объект который содержит данные</param>
        /// <returns>Значение строковое</returns>
        public string GetValueFromKeyValue(string sValueKey, PxWebQuery oSender)
        {
            #region сформировать имена полей
            string sKeyName = FieldNameKey;
            string sFieldName = FieldToView;
            PxWebQuery myPxQueryMain = oSender;
            PxWebQuery myPxQuery = myPxQueryMain.GetPxWebQueryFromName(PxWebQueryName);
            while (sFieldName.IndexOf(".") != -1) sFieldName = sFieldName.Substring(sFieldName.IndexOf(".") + 1);
            while (sKeyName.IndexOf(".") != -1) sKeyName = sKeyName.Substring(sKeyName.IndexOf(".") + 1);
            #endregion

            // An empty key returns an empty string without touching the data. A null key is not
            // stopped here.
            if (sValueKey != string.Empty)
            {
                // The case-insensitive match against the query's PK_Name picks the indexed
                // Rows.Find path. DataRowCollection.Find needs a primary key on the table, so
                // PK_Name and the table's primary key must agree.
                if (sKeyName.ToLower() == myPxQuery.PK_Name.ToLower())
                {
                    DataRow oDataRow = myPxQuery.DataSource().Rows.Find(sValueKey);
                    if (oDataRow != null)
                    {
                        return oDataRow[sFieldName].ToString();
                    }
                }
                else
                {
                    DataRow[] aDataRow = null;
                    // The key column's type picks the operator: Like for string columns, = for the
                    // rest. The value is always quoted, and the expression engine converts the
                    // literal to the column type.
                    if (myPxQuery.DataSource().Columns[sKeyName].DataType == typeof(string))
                    {
                        // Doubling single quotes keeps the value inside the filter's string
                        // literal. A null key becomes an empty pattern. Like without wildcards
                        // matches whole values, but a * or % inside the value still acts as a
                        // wildcard.
                        aDataRow = myPxQuery.DataSource().Select(sKeyName + " Like '" + (sValueKey ?? string.Empty).Replace("'", "''") + "'");
                    }
                    else
                    {
                        aDataRow = myPxQuery.DataSource().Select(sKeyName + " = '" + (sValueKey ?? string.Empty).Replace("'", "''") + "'");
                    }
                    // With several matches, only the first row returned by Select is used.
                    if (aDataRow.Length > 0)
                    {
                        DataRow oDataRow = aDataRow[0];
                        return oDataRow[sFieldName].ToString();
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Найти в объекте к которому применен мастер значение по ключу (foreign)
        /// </summary>
        /// <param name="FieldNameIn">Логическое имя актива по которому определяется соответствие ключу</param>
        /// <param name="ValueIn">Значение ключа</param>
        /// <param name="FieldNameOut">Логическое имя активности которая должна быть получена через ключ</param>
        /// <param name="oSender">Объект по values которого выполняется поиск лоигческого имени</param>
        /// <returns></returns>
        public string GetValueFromKey(string FieldNameIn, string ValueIn, string FieldNameOut, PxWebQuery oSender)
        {
            #region сформировать имена полей
            PxWebQuery myPxQueryMain = oSender;
            PxWebQuery myPxQuery = myPxQueryMain.GetPxWebQueryFromName(PxWebQueryName);
            while (FieldNameIn.IndexOf(".") != -1) FieldNameIn = FieldNameIn.Substring(FieldNameIn.IndexOf(".") + 1);

            #endregion

            if (ValueIn != string.Empty)
            {
                DataRow[] aDataRow = null;
                if (myPxQuery.DataSource().Columns[FieldNameIn].DataType == typeof(string))
                {
                    aDataRow = myPxQuery.DataSource().Select(FieldNameIn + " Like '" + ValueIn.Replace("'", "''") + "'");
                }
                else
                {
                    aDataRow = myPxQuery.DataSource().Select(FieldNameIn + " = '" + ValueIn.Replace("'", "''") + "'");
                }
                if (aDataRow.Length != 0)
                {
                    if (aDataRow[0] != null)
                    {
                        DataRow oDataRow = aDataRow[0];
                        // FieldNameOut is used as passed, with no prefix stripping, so it must
                        // already be a bare column name.
                        return oDataRow[FieldNameOut].ToString();
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Получить ключ по его представлению в таблице словаря.
        /// </summary>
        /// <param name="sValueKey">Значение представления</param>
        /// <param name="oSender">Объект который содержит данные</param>
        /// <returns>Значение строковое</returns>
        public string GetKeyFromValueKey(string sValueKey, PxWebQuery oSender)
        {
            #region сформировать имена полей
            string sKeyName = FieldNameKey;
            string sFieldName = FieldToView;
            PxWebQuery myPxQueryMain = oSender;
            PxWebQuery myPxQuery = myPxQueryMain.GetPxWebQueryFromName(PxWebQueryName);
            while (sFieldName.IndexOf(".") != -1) sFieldName = sFieldName.Substring(sFieldName.IndexOf(".") + 1);
            while (sKeyName.IndexOf(".") != -1) sKeyName = sKeyName.Substring(sKeyName.IndexOf(".") + 1);
            #endregion

            DataRow[] aDataRow = null;
            if (myPxQuery.DataSource().Columns[sFieldName].DataType == typeof(string))
            {
                aDataRow = myPxQuery.DataSource().Select(sFieldName + " Like '" + (sValueKey ?? string.Empty).Replace("'", "''") + "'");
            }
            else
            {
                aDataRow = myPxQuery.DataSource().Select(sFieldName + " = '" + (sValueKey ?? string.Empty).Replace("'", "''") + "'");
            }
            if (aDataRow.Length != 0)
            {
                if (aDataRow[0] != null)
                {
                    DataRow oDataRow = aDataRow[0];
                    return oDataRow[sKeyName].ToString();
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Список значений для выпадающего комбобокса.
        /// </summary>
        /// <param name="oSender">Объект который содержит данные</param>
        /// <returns>Массив имен столбцов, которые будут отображаться в списке</returns>
        public string[] GetListFromFieldToView(PxWebQuery oSender)
        {
            #region сформировать имена полей
            string sFieldName = FieldToView;
            int iDataRow = -1;
            PxWebQuery myPxQueryMain = oSender;
            PxWebQuery myPxQuery = myPxQueryMain.GetPxWebQueryFromName(PxWebQueryName);
            while (sFieldName.IndexOf(".") != -1) sFieldName = sFieldName.Substring(sFieldName.IndexOf(".") + 1);
            #endregion

            iDataRow = myPxQuery.DataSource().Columns[sFieldName].Ordinal;
            string sFilter = "";
            // An empty filter selects every row, and the second argument sorts them ascending by
            // the display column.
            DataRow[] aDataRow = myPxQuery.DataSource().Select(sFilter, sFieldName);
            string[] aReturn = new string[aDataRow.Length];
            for (int ii = 0; ii < aDataRow.Length; ii++)
            {
                    // The column ordinal is taken once, before the loop. A DBNull cell yields an
                    // empty string.
                    aReturn[ii] = aDataRow[ii].ItemArray.GetValue(iDataRow).ToString();
            }
            return aReturn;
        }

        /// <summary>
        /// Список значений для выпадающего комбобокса с учетом фильтра.
        /// </summary>
        /// <param name="oSender">Объект который содержит данные</param>
        /// <param name="sFilterExpresion">Фильтр для поиска</param>
        /// <returns>Массив имен столбцов, которые будут отображаться в списке</returns>
        public string[] GetListFromFieldToView(PxWebQuery oSender, string sFilterExpresion)
        {
            #region сформировать имена полей
            string sFieldName = FieldToView;
            int iDataRow = -1;
            PxWebQuery myPxQueryMain = oSender;
            PxWebQuery myPxQuery = myPxQueryMain.GetPxWebQueryFromName(PxWebQueryName);
            while (sFieldName.IndexOf(".") != -1) sFieldName = sFieldName.Substring(sFieldName.IndexOf(".") + 1);
            #endregion
            iDataRow = myPxQuery.DataSource().Columns[sFieldName].Ordinal;
            // The caller's expression goes to DataTable.Select unchanged, so it must use that
            // expression syntax and this table's bare column names.
            DataRow[] aDataRow = myPxQuery.DataSource().Select(sFilterExpresion, sFieldName);
            string[] aReturn = new string[aDataRow.Length];
            for (int ii = 0; ii < aDataRow.Length; ii++)
            {
                aReturn[ii] = aDataRow[ii].ItemArray.GetValue(iDataRow).ToString();
            }
            return aReturn;
        }

        #endregion Методы
    }
}
