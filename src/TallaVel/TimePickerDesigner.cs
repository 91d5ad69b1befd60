/*
 * Supplies the TimePicker's smart-tag actions at design time. The collection is built on the first
 * read and reused afterwards.
 */
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Web.UI.Design.WebControls;
using System.ComponentModel;

namespace TallaVel {
  internal class TimePickerDesigner : CompositeControlDesigner {
    #region Fields
    private DesignerActionListCollection actionLists;
    #endregion

    #region Properties
    public override DesignerActionListCollection ActionLists {
      get {
        if (actionLists == null) {
          actionLists = new DesignerActionListCollection();
          // The TimePicker list comes first, ahead of the lists from the base composite designer.
          actionLists.Add(new TimePickerActionList(this.Component));
          actionLists.AddRange(base.ActionLists);
        }
        return actionLists;
      }
    }
    #endregion
  }
}
