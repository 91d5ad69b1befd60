/*
 * Provides the design-time smart-tag panel for a TimePicker, exposing its display type, ID and
 * time format. Reads go straight to the control. Writes go through the control's
 * PropertyDescriptor, so the designer host sees a component change, which a direct assignment
 * would bypass.
 */
using System;
using System.ComponentModel.Design;
using System.ComponentModel;

namespace TallaVel {
  internal class TimePickerActionList : DesignerActionList {
    #region Fields
    private TimePicker bdp;
    private DesignerActionUIService designerActionUISvc;
    #endregion

    #region Constructors

    public TimePickerActionList(IComponent component)
      : base(component) {
      this.bdp = component as TimePicker;
      this.designerActionUISvc = GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
    }

    #endregion

    #region Helper Methods

    PropertyDescriptor GetPropertyByName(string name) {
      PropertyDescriptor item = TypeDescriptor.GetProperties(this.bdp)[name];
      if (item == null) {
        // A name with no matching TimePicker property raises ArgumentException instead of silently
        // doing nothing.
        throw new ArgumentException("Matching TimePicker property not found.", name);
      }
      return item;
    }

    #endregion

    #region DesignerActionList Overrides

    public override DesignerActionItemCollection GetSortedActionItems() {
      DesignerActionItemCollection items = new DesignerActionItemCollection();
      // The first argument of each item has to match a public property of this list. Items appear
      // in the order they are added.
      items.Add(new DesignerActionPropertyItem("DisplayType", "Display Type"));
      items.Add(new DesignerActionPropertyItem("ID", "ID"));
      items.Add(new DesignerActionPropertyItem("TimeFormat", "Time Format"));
      return items;
    }

    #endregion

    #region Properties

    public TimePickerDisplayType DisplayType {
      get { return (this.bdp.DisplayType); }
      set { GetPropertyByName("DisplayType").SetValue(this.bdp, value); }
    }

    public string ID {
      get { return (this.bdp.ID); }
      set { GetPropertyByName("ID").SetValue(this.bdp, value); }
    }

    public string TimeFormat {
      get { return (this.bdp.TimeFormat); }
      set { GetPropertyByName("TimeFormat").SetValue(this.bdp, value); }
    }

    #endregion
  }

}
