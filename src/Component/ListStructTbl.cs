using System;
using System.Collections.Generic;

namespace Component
{
	/// <summary>
	/// One column of a table as the database describes it (SQLCoreQuery.LoadStructTableFromDb).
	/// </summary>
	[Serializable]
	public class StructTbl
	{
		/// <summary>
		/// Column name.
		/// </summary>
		public string FieldName = string.Empty;

		/// <summary>
		/// Native type of the column, lower case: "int", "varchar", "decimal", "longtext", "blob"...
		/// </summary>
		public string FieldType = string.Empty;

		/// <summary>
		/// Blob subtype, "" unless the server has blob subtypes.
		/// </summary>
		public string FieldSubType = string.Empty;

		/// <summary>
		/// "PK" for a column of the primary key, else "".
		/// </summary>
		public string PrimaryKey = string.Empty;
	}

	/// <summary>
	/// The columns of a table (kept in Session by PxWebQuery).
	/// </summary>
	[Serializable]
	public class ListStructTbl
	{
		#region Constructor

		public ListStructTbl()
		{
			aItem = new List<StructTbl>();
		}

		#endregion Constructor

		#region Fields

		private List<StructTbl> aItem = null;

		#endregion Fields

		#region Properties

		/// <summary>
		/// The columns in their order in the table.
		/// </summary>
		public List<StructTbl> Item
		{
			get
			{
				return aItem;
			}
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Empty the list.
		/// </summary>
		public void Clear()
		{
			aItem.Clear();
		}

		#endregion Methods
	}

	/// <summary>
	/// One column of a result set as its reader describes it (SQLCoreQuery.LoadStructTableFromDataReader).
	/// </summary>
	[Serializable]
	public class StructTblFromDataReader
	{
		/// <summary>
		/// Column name in the result set.
		/// </summary>
		public string FieldName = string.Empty;

		/// <summary>
		/// CLR type full name, e.g. "System.Int32", "System.Byte[]".
		/// </summary>
		public string FieldType = string.Empty;

		/// <summary>
		/// Base column name in the table, else FieldName.
		/// </summary>
		public string MapName = string.Empty;

		/// <summary>
		/// Column size as text (at most Int32.MaxValue).
		/// </summary>
		public string MaxLength = "0";

		/// <summary>
		/// "True" when the column allows NULL, else "False".
		/// </summary>
		public string DbIsNull = "True";

		/// <summary>
		/// "True" when the column is unique, else "False".
		/// </summary>
		public string Unique = "False";
	}

	/// <summary>
	/// The columns of a result set (kept in Session by PxWebQuery).
	/// </summary>
	[Serializable]
	public class ListStructTblFromDataReader
	{
		#region Constructor

		public ListStructTblFromDataReader()
		{
			aItem = new List<StructTblFromDataReader>();
		}

		#endregion Constructor

		#region Fields

		private List<StructTblFromDataReader> aItem = null;

		#endregion Fields

		#region Properties

		/// <summary>
		/// The columns in their order in the result set.
		/// </summary>
		public List<StructTblFromDataReader> Item
		{
			get
			{
				return aItem;
			}
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Empty the list.
		/// </summary>
		public void Clear()
		{
			aItem.Clear();
		}

		#endregion Methods
	}
}
