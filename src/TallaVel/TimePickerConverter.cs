/*
 * Offers the IDs of TimePicker components in the same design container as a sorted list of
 * suggestions for a string property. Any typed value is still allowed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;

namespace TallaVel {
  internal class TimePickerConverter : StringConverter {
    #region Methods
    private object[] GetControls(System.ComponentModel.IContainer container) {
      ComponentCollection components = container.Components;
      ArrayList list = new ArrayList();
      foreach (IComponent component in components) {
        if (component is TimePicker) {
          TimePicker picker = (TimePicker)component;
          // Pickers without an ID are left out, so the list can be empty.
          if (picker.ID != null && picker.ID.Length > 0) {
            list.Add(string.Copy(picker.ID));
          }
        }
      }
      list.Sort(Comparer.Default);
      return list.ToArray();
    }

    #endregion

    #region TypeConverter Overrides

    public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
      if (context != null && context.Container != null) {
        object[] controls = this.GetControls(context.Container);
        if (controls != null) {
          return new TypeConverter.StandardValuesCollection(controls);
        }
      }
      // With no context or container, no suggestions are offered.
      return null;
    }

    public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) {
      // False lets the user enter an ID that is not in the list.
      return false;
    }

    public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
      return true;
    }

    #endregion
  }
}
