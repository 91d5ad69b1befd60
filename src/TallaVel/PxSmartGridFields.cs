/*
 * Describes grid columns: PxSmartGridField holds one column's name, caption, type, parameter,
 * visibility, width and alignment, and PxSmartGridFields keeps the fields in the order they were
 * added. Both are Serializable, so they can be kept in serialized state.
 */
using System;
using System.Web.UI.WebControls;

namespace TallaVel
{
	[Serializable]
	public class PxSmartGridField
	{
		public string FieldName = String.Empty;
		public string Caption = String.Empty;
		public string FieldType = String.Empty;
		public string FieldParam = String.Empty;
		public bool Visible = true;
		public int FieldWidth = 0;
		public HorizontalAlign Align = HorizontalAlign.NotSet;

		public PxSmartGridField()
		{
		}
	}

	[Serializable]
	public class PxSmartGridFields
	{
		private System.Collections.Generic.List<PxSmartGridField> aFields = new System.Collections.Generic.List<PxSmartGridField>();

		public int Count
		{
			get
			{
				return aFields.Count;
			}
		}

		/// <summary>
		/// There is no setter, so entries can only be appended through Add. An index out of range
		/// throws from the underlying List.
		/// </summary>
		public PxSmartGridField this[int index]
		{
			get
			{
				return aFields[index];
			}
		}

		public void Add(PxSmartGridField aField)
		{
			aFields.Add(aField);
		}
	}
}
