/*
 * Exposes five properties of a JSDatePicker as designer smart-tag items. GetSortedActionItems
 * names each property, the designer reads and writes the same-named property on this list, and
 * every setter passes the value to the control through its PropertyDescriptor rather than
 * assigning it directly.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.ComponentModel;
using System.Web.UI;

namespace TallaVel
{
	internal class BasicDatePickerActionList : DesignerActionList
	{
		private JSDatePicker bdp;
		private DesignerActionUIService designerActionUISvc;

		public BasicDatePickerActionList(IComponent component)
			: base(component)
		{
			// The component must be a JSDatePicker. Otherwise `as` leaves bdp null, and every
			// property accessor below dereferences it.
			bdp = component as JSDatePicker;
			designerActionUISvc =
				GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
		}

		/// <summary>
		/// Looks up a property of the control by name. An unknown name throws ArgumentException
		/// with that name as the parameter name, so a wrong string in a setter fails at once.
		/// </summary>
		private PropertyDescriptor GetPropertyByName(String name)
		{
			PropertyDescriptor retVal = TypeDescriptor.GetProperties(bdp)[name];
			if (retVal == null)
			{
				throw new ArgumentException("Matching BasicDatePicker property not found.", name);
			}

			return retVal;
		}

		public override DesignerActionItemCollection GetSortedActionItems()
		{
			DesignerActionItemCollection retVal = new DesignerActionItemCollection();
			// Each item's first argument must match a public property of this class, because the
			// designer binds the item to it. The second argument is the label shown.
			retVal.Add(new DesignerActionPropertyItem("AutoPostBack", "Auto Post Back"));
			retVal.Add(new DesignerActionPropertyItem("DateFormat", "Date Format"));
			retVal.Add(new DesignerActionPropertyItem("DisplayType", "Display Type"));
			retVal.Add(new DesignerActionPropertyItem("ID", "ID"));
			retVal.Add(new DesignerActionPropertyItem("ReadOnly", "Read Only"));

			return retVal;
		}

		public Boolean AutoPostBack
		{
			get
			{
				return bdp.AutoPostBack;
			}

			set
			{
				// Setting through the descriptor lets the designer host see the edit as a
				// component change, not a plain field write.
				PropertyDescriptor prop = GetPropertyByName("AutoPostBack");
				prop.SetValue(bdp, value);
			}
		}

		public String DateFormat
		{
			get
			{
				return bdp.DateFormat;
			}

			set
			{
				PropertyDescriptor prop = GetPropertyByName("DateFormat");
				prop.SetValue(bdp, value);
			}
		}

		public DatePickerDisplayType DisplayType
		{
			get
			{
				return bdp.DisplayType;
			}

			set
			{
				PropertyDescriptor prop = GetPropertyByName("DisplayType");
				prop.SetValue(bdp, value);
			}
		}

		public String ID
		{
			get
			{
				return bdp.ID;
			}

			set
			{
				PropertyDescriptor prop = GetPropertyByName("ID");
				prop.SetValue(bdp, value);
			}
		}

		public Boolean ReadOnly
		{
			get
			{
				return bdp.ReadOnly;
			}

			set
			{
				PropertyDescriptor prop = GetPropertyByName("ReadOnly");
				prop.SetValue(bdp, value);
			}
		}

	}
}
