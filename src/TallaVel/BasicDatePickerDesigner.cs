/*
 * Supplies the design-time smart-tag actions for a composite date picker control. The list is
 * built on the first read and cached for later reads.
 */
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Web.UI.Design.WebControls;

namespace TallaVel {
  internal class BasicDatePickerDesigner : CompositeControlDesigner {
    #region Fields

    private DesignerActionListCollection actionLists;

    #endregion

    #region Properties

    public override DesignerActionListCollection ActionLists {
      get {
        if (actionLists == null) {
          // The picker's own actions go first, followed by whatever the base designer supplies.
          actionLists = new DesignerActionListCollection();
          actionLists.Add(new BasicDatePickerActionList(this.Component));
          actionLists.AddRange(base.ActionLists);
        }
        return actionLists;
      }
    }

    #endregion
  }
}
