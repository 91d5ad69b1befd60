/*
 * Holds per-field lookup and display settings for a web query, and translates between the codes
 * stored in a row and the text shown to users. A ParamKey runs its own SQL, caches every row as
 * strings, and maps between its key and value columns. ParamCheckList reads its list from another
 * named query, while ParamRadioList can take its pairs from inline semicolon-separated strings.
 * ParamCheck and ParamValidation only store settings, and each List* class wraps a generic list.
 * FieldsIDKey sends reads and writes of a DataRow through the owning query's conversions, and
 * ParamKey lookups need AddParamKey and then FillTable to have run first.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;
using Component;

namespace TallaVel
{
  /// <summary>
  /// Keeps the column-role names given to AddParamKey together with the table that FillTable loads
  /// from SQLText. The lookup methods depend on tblKeyFieldName, tblListKey and the type and length
  /// arrays, so they cannot be used before FillTable has filled them.
  /// </summary>
  public class ParamKey
  {
    public string FieldName = null;
    public string FieldNameKey = null;
    public string FieldNameValue = null;
    /// <summary>
    /// Must match FieldNameKey or FieldNameValue, ignoring case, as ValidParamKey enforces; it
    /// names the column whose text is shown and searched by the lookup methods.
    /// </summary>
    public string FieldToView = null;
    /// <summary>
    /// Must also match one of the two role names; GetKeyValueFromValue returns this column's text.
    /// </summary>
    public string FieldToDB = null;
    public string SQLText = null;
    public string Filter = string.Empty;
    public bool Filtered = false;
    /// <summary>
    /// Holds the row most recently built by FillTable; AddParamKey resets it to null.
    /// </summary>
    public string[] tblKey = null;
    /// <summary>
    /// Holds the rows in read order, each array indexed the same way as tblKeyFieldName.
    /// </summary>
    public List<string[]> tblListKey = null;
    public string[] tblKeyFieldName = null;
    /// <summary>
    /// Stores the longest text length seen per string column, and 0 for every other column.
    /// </summary>
    public int[] MaxLengthFieldName = null;
    /// <summary>
    /// Filled from the first row only, so if the query returns no rows every entry stays null.
    /// </summary>
    public Type[] tblKeyFieldType = null;
    private void AddTableRow(string Key, string Value)
    {
    }
    public ParamKey()
    {
    }
    /// <summary>
    /// Returns the cached list itself, not a copy, and returns null before FillTable has run.
    /// </summary>
    public List<string[]> TableParamKey()
    {
      return tblListKey;
    }
    public void AddParamKey(string aFieldName, string aSQLText)
    {
      // With these defaults the SQL must contain the words "Key" and "Value"; the Value column is
      // shown and the Key column is stored.
      AddParamKey(aFieldName, "Key", "Value", "Value", "Key", aSQLText);
    }
    public void AddParamKey(string aFieldName, 
                            string aFieldNameKey, 
                            string aFieldNameValue, 
                            string aSQLText)
    {
      // Shows the value column and stores the key column.
      AddParamKey(aFieldName, aFieldNameKey, aFieldNameValue, 
                  aFieldNameValue, aFieldNameKey, aSQLText);
    }

    public void AddParamKey(string aFieldName, 
                            string aFieldNameKey, string aFieldNameValue,
                            string aFieldToView, string aFieldToDB, 
                            string aSQLText)
    {
      // ValidParamKey either returns true or throws, so if any check fails none of the fields
      // change.
      if (ValidParamKey(aFieldName, aFieldNameKey, aFieldNameValue, 
                        aFieldToView, aFieldToDB, aSQLText))
      {
        FieldName      = aFieldName;
        FieldNameKey   = aFieldNameKey;
        FieldNameValue = aFieldNameValue;
        FieldToView    = aFieldToView;
        FieldToDB      = aFieldToDB;
        SQLText        = aSQLText;

        // Only the single-row buffer is cleared; tblListKey and the column metadata from an
        // earlier FillTable stay until FillTable runs again.
        tblKey         = null;
      }
    }

    /// <summary>
    /// The checks are plain substring searches in the lower-cased SQL text, not a parse of column
    /// names: key "Id" passes for "select UserId as Code ..." because "id" occurs somewhere in it.
    /// A null argument fails at ToLower with a NullReferenceException before any ArgumentException
    /// is raised.
    /// </summary>
    bool ValidParamKey(string aFieldName, string aFieldNameKey, string aFieldNameValue,
                       string aFieldToView, string aFieldToDB, string aSQLText)
    {
      aSQLText = aSQLText.ToLower();
      if (aSQLText.IndexOf(aFieldNameKey.ToLower()) == -1)
      {
        throw new System.ArgumentException(
          string.Format("Parameter aFieldNameKey = '{0}' of AddParamKey() cannot exists in SQL command !!!",
                        aFieldNameKey), "PxWebQuery.AddParamKey(...) error.");
      }
      if (aSQLText.IndexOf(aFieldNameValue.ToLower()) == -1)
      {
        throw new System.ArgumentException(
          string.Format("Parameter aFieldNameValue = '{0}' of AddParamKey() cannot exists in SQL command !!!",
                        aFieldNameValue), "PxWebQuery.AddParamKey(...) error.");
      }
      // Compared without case, so "VALUE" is accepted when the value column is "Value".
      if (aFieldToView.ToLower() != aFieldNameKey.ToLower() &&
          aFieldToView.ToLower() != aFieldNameValue.ToLower())
      {
        throw new System.ArgumentException(
          string.Format("Parameter aFieldToView = '{0}' of AddParamKey() must have a name like aFieldNameKey or aFieldNameValue!!!",
                        aFieldToView), "PxWebQuery.AddParamKey(...) error.");
      }
      if (aFieldToDB.ToLower() != aFieldNameKey.ToLower() &&
          aFieldToDB.ToLower() != aFieldNameValue.ToLower())
      {
        throw new System.ArgumentException(
          string.Format("Parameter aFieldToDB = '{0}' of AddParamKey() must have a name like aFieldNameKey or aFieldNameValue!!!",
                        aFieldToDB), "PxWebQuery.AddParamKey(...) error.");
      }

      return true;
    }

    /// <summary>
    /// Runs SQLText against the given server and connection and replaces all cached rows and column
    /// metadata, so any earlier data is dropped.
    /// </summary>
    public void FillTable(string sConnectionString, string sServerName)
    {
      SQLCoreQuery quListKey = new SQLCoreQuery();
      quListKey.ServerName    = sServerName;
      quListKey.ConnectString = sConnectionString;
      quListKey.SQLText       = SQLText;
      quListKey.Open();

      // The field count sets the width of every row array and of the three per-column arrays.
      int nFieldCount = quListKey.FieldCount;

      tblListKey         = new List<string[]>();
      tblKeyFieldName    = new string[nFieldCount];

      MaxLengthFieldName = new int[nFieldCount];
      tblKeyFieldType    = new Type[nFieldCount];

      for (int i = 0; i < nFieldCount; i++)
      {
        tblKeyFieldName[i] = quListKey.FieldName(i);
      }
      int nRow = 0;
      while (quListKey.Read())
      {
        tblKey = new string[nFieldCount];
        for (int i = 0; i < nFieldCount; i++)
        {
          // The type is read only while handling the first row and then reused for the test below
          // on every later row.
          if (nRow==0) tblKeyFieldType[i] = quListKey.FieldType(i);
          // Every field is turned into text with ToString, so all later lookups compare strings.
          tblKey[i] = quListKey.Fields(i).ToString();
          // Tests the CLR type name, so only System.String columns are measured. For example,
          // values "ab" and then "abcd" give a maximum of 4.
          if (tblKeyFieldType[i].Name == "String")
          {
            MaxLengthFieldName[i] = ToMax(MaxLengthFieldName[i],
                                          tblKey[i].Length);
          }
          else
            MaxLengthFieldName[i] = 0;
        }
        nRow++;
        tblListKey.Add(tblKey);
      }
      quListKey.Close();
    }
    /// <summary>
    /// Returns the larger of the two numbers; on a tie both are equal, so either one is correct.
    /// </summary>
    int ToMax(int i1, int i2)
    {
      if (i1 > i2)
        return i1;
      else
        return i2;
    }
    /// <summary>
    /// Finds the view and key columns by a case-insensitive name match, taking the first match. It
    /// then scans the rows in order and returns the view text of the first row whose key equals
    /// sValueKey, ignoring case, or an empty string when no row matches. With rows {"1","Red"} and
    /// {"2","Blue"}, key "2" returns "Blue".
    /// </summary>
    public string GetValueFromKeyValue(string sValueKey)
    {
      string  sFieldNameKey = FieldNameKey;
      string  sFieldNameVal = FieldToView;

      int nIndexKey = -1;
      int nIndexVal = -1;


      for (int i = 0; i < tblKeyFieldName.Length; i++)
      {
        if (tblKeyFieldName[i].ToLower() == sFieldNameVal.ToLower())
        {
          nIndexVal = i;
          break;
        }
      }
      for (int i = 0; i < tblKeyFieldName.Length; i++)
      {
        if (tblKeyFieldName[i].ToLower() == sFieldNameKey.ToLower())
        {
          nIndexKey = i;
          break;
        }
      }

      for (int i = 0; i < tblListKey.Count; i++)
      {
        if (tblListKey[i][nIndexKey].ToLower() == sValueKey.ToLower())
          return tblListKey[i][nIndexVal];
      }

      return string.Empty;
    }

    /// <summary>
    /// Works in the opposite direction: it matches sValueValue in the FieldToView column and
    /// returns the FieldToDB column of the first matching row. Input that is null or empty returns
    /// an empty string without reading the table. With the rows above, "blue" returns "2".
    /// </summary>
    public string GetKeyValueFromValue(string sValueValue)
    {
      string  sFieldNameKey = FieldToDB;
      string  sFieldNameVal = FieldToView;

      int nIndexKey = -1;
      int nIndexVal = -1;

      if (!string.IsNullOrEmpty(sValueValue))
      {
        for (int i = 0; i < tblKeyFieldName.Length; i++)
        {
          if (tblKeyFieldName[i].ToLower() == sFieldNameVal.ToLower())
          {
            nIndexVal = i;
            break;
          }
        }
        for (int i = 0; i < tblKeyFieldName.Length; i++)
        {
          if (tblKeyFieldName[i].ToLower() == sFieldNameKey.ToLower())
          {
            nIndexKey = i;
            break;
          }
        }

        for (int i = 0; i < tblListKey.Count; i++)
        {
          if (tblListKey[i][nIndexVal].ToLower() == sValueValue.ToLower())
            return tblListKey[i][nIndexKey];
        }
      }

      return string.Empty;
    }

    /// <summary>
    /// Does the same first-match, case-insensitive scan as the methods above, but the caller names
    /// both the input column and the output column.
    /// </summary>
    public string GetValueFromKey(string FieldNameIn, string sValueIn, string FieldNameOut)
    {
      string  sFieldNameKey = FieldNameKey;
      string  sFieldNameVal = FieldToView;

      int nIndexIn  = -1;
      int nIndexOut = -1;


      for (int i = 0; i < tblKeyFieldName.Length; i++)
      {
        if (tblKeyFieldName[i].ToLower() == FieldNameIn.ToLower())
        {
          nIndexIn = i;
          break;
        }
      }
      for (int i = 0; i < tblKeyFieldName.Length; i++)
      {
        if (tblKeyFieldName[i].ToLower() == FieldNameOut.ToLower())
        {
          nIndexOut = i;
          break;
        }
      }

      for (int i = 0; i < tblListKey.Count; i++)
      {
        if (tblListKey[i][nIndexIn].ToLower() == sValueIn.ToLower())
          return tblListKey[i][nIndexOut];
      }

      return string.Empty;
    }

    /// <summary>
    /// Gives the cached type and maximum text length of the FieldToView column, or null and 0 when
    /// no column name matches.
    /// </summary>
    public void GetTypeValueFromFieldToView(out Type tTypeField, out int FieldLenght)
    {
      tTypeField = null;
      FieldLenght = 0;
      string sFieldNameVal = FieldToView;
      for (int i = 0; i < tblKeyFieldName.Length; i++)
      {
        if (tblKeyFieldName[i].ToLower() == sFieldNameVal.ToLower())
        {
          tTypeField  = tblKeyFieldType[i];
          FieldLenght = MaxLengthFieldName[i];
          return;
        }
      }
    }

    /// <summary>
    /// Returns the view column of every cached row in read order, keeping duplicates, so the length
    /// equals tblListKey.Count.
    /// </summary>
    public string[] GetListFromFieldToView()
    {
      string sFieldNameVal = FieldToView;

      int nIndexVal = -1;

      for (int i = 0; i < tblKeyFieldName.Length; i++)
      {
        if (tblKeyFieldName[i].ToLower() == sFieldNameVal.ToLower())
        {
          nIndexVal = i;
          break;
        }
      }

      string[] sTmp = new string[tblListKey.Count];
      for (int i = 0; i < tblListKey.Count; i++)
      {
        sTmp[i] = tblListKey[i][nIndexVal];
      }
      return sTmp;
    }
  }

  /// <summary>
  /// Item exposes the inner list itself, so changes made through it are seen by Add and Clear as
  /// well.
  /// </summary>
  public class ListParamKey
  {
    List<ParamKey> aKey = null;
    public ListParamKey()
    {
      aKey = new List<ParamKey>();
    }
    public List<ParamKey> Item { get { return aKey; } }
    public void Add(ParamKey aParamKey)
    {
      aKey.Add(aParamKey);
    }
    public void Clear()
    {
      aKey.Clear();
    }
  }

  
  /// <summary>
  /// Only stores settings; nothing in this class reads them.
  /// </summary>
  public class ParamCheck
  {
    public string FieldName       = null;
    public string CheckedValue    = null;
    public string UnCheckedValue  = null;
    public bool   ItemCheckBoxView= false;
    public bool   EditReadOnly    = false;
    public ParamCheck()
    {
    }
    public void AddParamCheck(string sFieldName, string sCheckedValue,
                              string sUnCheckedValue, bool bItemCheckBoxView, 
                              bool bEditReadOnly)
    {
      FieldName       = sFieldName;
      CheckedValue    = sCheckedValue;
      UnCheckedValue  = sUnCheckedValue;
      ItemCheckBoxView= bItemCheckBoxView;
      EditReadOnly    = bEditReadOnly;
    }
  }

  public class ListParamCheck
  {
    List<ParamCheck> aKey = null;
    public ListParamCheck()
    {
      aKey = new List<ParamCheck>();
    }
    public List<ParamCheck> Item { get { return aKey; } }
    public void Add(ParamCheck aParamCheck)
    {
      aKey.Add(aParamCheck);
    }
    public void Clear()
    {
      aKey.Clear();
    }
  }

  /// <summary>
  /// The shorter overloads set RegularExpression to empty and leave ErrorMsg as it was, which is
  /// null on a new instance; the two-argument overload also sets MinMaxValue to 0.
  /// </summary>
  public class ParamValidation
  {
    public string FieldName         = null;
    public string EnumValidationTest= null;
    public string RegularExpression = null;
    public int    MinMaxValue       = 0;
    public string ErrorMsg          = null;
    public ParamValidation()
    {
    }
    public void AddParamValidation(string sFieldName, string sEnumValidationTest,
                                   string sRegularExpression, int    iMinMaxValue,
                                   string sErrorMsg)
    {
      FieldName           = sFieldName;
      EnumValidationTest  = sEnumValidationTest;
      RegularExpression   = sRegularExpression;
      MinMaxValue         = iMinMaxValue;
      ErrorMsg            = sErrorMsg;
    }
    public void AddParamValidation(string sFieldName, string sEnumValidationTest,
                                   int    iMinMaxValue)
    {
      FieldName           = sFieldName;
      EnumValidationTest  = sEnumValidationTest;
      RegularExpression   = string.Empty;
      MinMaxValue         = iMinMaxValue;
    }
    public void AddParamValidation(string sFieldName, string sEnumValidationTest)
    {
      FieldName           = sFieldName;
      EnumValidationTest  = sEnumValidationTest;
      RegularExpression   = string.Empty;
      MinMaxValue         = 0;
    }
  }

  public class ListParamValidation
  {
    List<ParamValidation> aKey = null;
    public ListParamValidation()
    {
      aKey = new List<ParamValidation>();
    }
    public List<ParamValidation> Item { get { return aKey; } }
    public void Add(ParamValidation aParamValidation)
    {
      aKey.Add(aParamValidation);
    }
    public void Clear()
    {
      aKey.Clear();
    }
  }

  /// <summary>
  /// Names another query through PxWebQueryName instead of holding its own SQL and rows.
  /// </summary>
  public class ParamCheckList
  {
    public string FieldName       = null;
    public string FieldNameKey    = null;
    public string FieldNameValue  = null;
    public string FieldToView     = null;
    public string FieldToDB       = null;
    public string PxWebQueryName  = null;
    public string Filter          = string.Empty;
    public ParamCheckList()
    {
    }
    public void AddParamCheckList(string sFieldName, string sFieldNameKey, string sFieldNameValue,
                                  string sFieldToView, string sFieldToDB, string sPxWebQueryName)
    {
      FieldName       = sFieldName;
      FieldNameKey    = sFieldNameKey;
      FieldNameValue  = sFieldNameValue;
      FieldToView     = sFieldToView;
      FieldToDB       = sFieldToDB;
      PxWebQueryName  = sPxWebQueryName;
    }

    /// <summary>
    /// Uses the value column for both viewing and storing.
    /// </summary>
    public void AddParamCheckList(string sFieldName, string sFieldNameKey, string sFieldNameValue, string sPxWebQueryName)
    {
      FieldName       = sFieldName;
      FieldNameKey    = sFieldNameKey;
      FieldNameValue  = sFieldNameValue;
      FieldToView     = sFieldNameValue;
      FieldToDB       = sFieldNameValue;
      PxWebQueryName  = sPxWebQueryName;
    }

    /// <summary>
    /// Finds the sibling query by name through the sender and locates the FieldToView column in its
    /// data table. It then selects the rows that match sFilterExpresion, sorted by that column, and
    /// returns their text in that sorted order. An empty filter selects every row.
    /// </summary>
    public string[] GetListFromFieldToView(PxWebQuery oSender, string sFilterExpresion)
    {
      string sFieldNameVal = FieldToView;

      int nIndexVal = -1;

      PxWebQuery myQuery = oSender.GetPxWebQueryFromName(PxWebQueryName);
      nIndexVal    = myQuery.DataSource().Columns[sFieldNameVal].Ordinal;

      System.Data.DataRow[] trData = myQuery.DataSource().Select(sFilterExpresion, sFieldNameVal);

      string[] sTmp = new string[trData.Length];
      for (int i = 0; i < trData.Length; i++)
      {
        // ItemArray builds an array of the row's values, and the ordinal found above picks out the
        // view column.
        sTmp[i] = trData[i].ItemArray.GetValue(nIndexVal).ToString();
      }
      return sTmp;
    }

  }

  public class ListParamCheckList
  {
    List<ParamCheckList> aKey = null;
    public ListParamCheckList()
    {
      aKey = new List<ParamCheckList>();
    }
    public List<ParamCheckList> Item { get { return aKey; } }
    public void Add(ParamCheckList aParamCheck)
    {
      aKey.Add(aParamCheck);
    }
    public void Clear()
    {
      aKey.Clear();
    }
  }

  /// <summary>
  /// Radio items come either from a named query or from inline lists given to the five-argument
  /// overload.
  /// </summary>
  public class ParamRadioList
  {
    public string FieldName       = null;
    public string DataKey         = null;
    public string DataValue       = null;
    public string FieldToView     = null;
    public string FieldToDB       = null;
    public string PxWebQueryName  = null;
    public string Filter          = string.Empty;
    /// <summary>
    /// Stores the pairs flattened, with each key at an even index and its value at the next odd
    /// index.
    /// </summary>
    public String[] asData        = null;

    public ParamRadioList()
    {
    }
    public void AddParamRadioList(string sFieldName, string sFieldNameKey, string sFieldNameValue,
                                  string sFieldToView, string sFieldToDB, string sPxWebQueryName)
    {
      FieldName       = sFieldName;
      DataKey         = sFieldNameKey;
      DataValue       = sFieldNameValue;
      FieldToView     = sFieldToView;
      FieldToDB       = sFieldToDB;
      PxWebQueryName  = sPxWebQueryName;
    }

    public void AddParamRadioList(string sFieldName, string sFieldNameKey, string sFieldNameValue, string sPxWebQueryName)
    {
      FieldName       = sFieldName;
      DataKey         = sFieldNameKey;
      DataValue       = sFieldNameValue;
      FieldToView     = sFieldNameValue;
      FieldToDB       = sFieldNameValue;
      PxWebQueryName  = sPxWebQueryName;
    }

    /// <summary>
    /// DataKey and DataValue are semicolon-separated lists. For example, "1;2" and "Yes;No" give
    /// asData {"1","Yes","2","No"}. The number of keys sets the array size, so every key needs a
    /// matching value at the same position.
    /// </summary>
    public void AddParamRadioList(string sFieldName, string sDataKey, string sDataValue, string sFieldToView, string sFieldToDB)
    {
      FieldName       = sFieldName;
      DataKey         = sDataKey;
      DataValue       = sDataValue;
      FieldToView     = sFieldToView;
      FieldToDB       = sFieldToDB;
      PxWebQueryName  = string.Empty;
      System.Collections.ArrayList asKey = GetListFromFieldValue(DataKey);
      System.Collections.ArrayList asValue = GetListFromFieldValue(DataValue);

      asData = new String[asKey.Count * 2];
      for (int i = 0; i < asKey.Count; i++)
      {
        asData[i*2]   = asKey[i].ToString();
        asData[i*2+1] = asValue[i].ToString();
      }
    }

    /// <summary>
    /// Returns null for null or empty input. Otherwise it adds a closing ';' if missing, then cuts
    /// and trims one item at each ';': "a; b" becomes "a; b;" and yields ["a","b"], while "a;;b"
    /// yields an empty middle item.
    /// </summary>
    private System.Collections.ArrayList GetListFromFieldValue(string sFieldValue)
    {
      if (string.IsNullOrEmpty(sFieldValue)) return null;

      System.Collections.ArrayList aItemList = new System.Collections.ArrayList();
      int     nIndex;
      string  aItem;
      string  aLine = sFieldValue;

      if (aLine[aLine.Length-1] != ';') aLine += ";";
      while (aLine.IndexOf(";")!=-1)
      {
        nIndex = aLine.IndexOf(";");
        aItem  = aLine.Substring(0, nIndex);
        aItem  = aItem.Trim();
        aItemList.Add(aItem);  // as listed: the key and the value lists pair by position
        aLine  = aLine.Substring(nIndex+1);
      }
      return aItemList;
    }

    /// <summary>
    /// Scans only the even (key) slots, ignoring case. (Length+1)/2 is the pair count, 2 for a
    /// length of 4. On a match it returns the paired value when FieldToView is "value" in any case,
    /// and otherwise returns the key itself.
    /// </summary>
    public string GetValueFromParamRadioList(string ValueKey)
    {
      int nIndex;
      if (asData.Length != 0)
      {
        for (nIndex = 0; nIndex < ((asData.Length + 1) / 2); nIndex++)
        {
          if (asData[nIndex*2].ToLower() == ValueKey.ToLower())
          {
            if (FieldToView.ToLower() == "value")
              return asData[nIndex*2+1];
            else
              return asData[nIndex*2];
          }
        }
        return string.Empty;
      }
      else
        return string.Empty;
    }

    /// <summary>
    /// Scans the same key slots as the method above; here FieldToDB chooses whether the matched
    /// pair's value or its key is returned.
    /// </summary>
    public string GetKeyFromParamRadioList(string KeyValue)
    {
      int nIndex;
      if (asData.Length != 0)
      {
        for (nIndex = 0; nIndex < ((asData.Length + 1) / 2); nIndex++)
        {
          if (asData[nIndex * 2].ToLower() == KeyValue.ToLower())
          {
            if (FieldToDB.ToLower() == "value")
              return asData[nIndex*2+1];
            else
              return asData[nIndex*2];
          }
        }
        return string.Empty;
      }
      else
        return string.Empty;
    }
  }

  public class ListParamRadioList
  {
    List<ParamRadioList> aKey = null;
    public ListParamRadioList()
    {
      aKey = new List<ParamRadioList>();
    }
    public List<ParamRadioList> Item { get { return aKey; } }
    public void Add(ParamRadioList aParamCheck)
    {
      aKey.Add(aParamCheck);
    }
    public void Clear()
    {
      aKey.Clear();
    }
  }

  /// <summary>
  /// Pairs one DataRow with its owning query so that fields can be read and written in their
  /// display form.
  /// </summary>
  public class FieldsIDKey
  {
    PxWebQuery quQuery;
    DataRow trInternalRow;

    public FieldsIDKey(PxWebQuery quQuery, DataRow trInternalRow)
    {
      this.quQuery        = quQuery;
      this.trInternalRow  = trInternalRow;
    }

    /// <summary>
    /// Reading: a ParamKey field converts the stored raw text through GetKeyFromParamKey, and a
    /// web-query field converts it through GetValueFromParamWebQuery; both return a string. Any
    /// other field returns the cell object unchanged. A DBNull cell gives an empty string on the
    /// converting paths because DBNull.ToString is empty.
    /// </summary>
    public object this[string FieldName]
    {
      get
      {
        if (quQuery.IsFieldParamKey(FieldName))
        {
          string myValue = quQuery.GetKeyFromParamKey(FieldName,
               trInternalRow[FieldName].ToString());
          return myValue;
        }
        else
        {
          if (quQuery.IsFieldParamWebQuery(FieldName))
          {
            string myValue = quQuery.GetValueFromParamWebQuery(FieldName,
                 trInternalRow[FieldName].ToString());
            return myValue;
          }
          else
          {
            return trInternalRow[FieldName];
          }
        }
      }
      // Writing follows the reading path in reverse: on the converting paths the value is cast to
      // string, so a non-string value throws InvalidCastException, and the converted result is
      // stored. Plain fields store the value as given.
      set
      {
        if (quQuery.IsFieldParamKey(FieldName))
        {
          string myKey = quQuery.GetValueFromParamKey(FieldName,
                                                      (string)value);
          trInternalRow[FieldName] = myKey;
        }
        else
        {
          if (quQuery.IsFieldParamWebQuery(FieldName))
          {
            string myKey = quQuery.GetKeyFromParamWebQuery(FieldName,
                                                           (string)value);
            trInternalRow[FieldName] = myKey;
          }
          else
          {
            trInternalRow[FieldName] = value;
          }
        }
      }
    }
  }

}
