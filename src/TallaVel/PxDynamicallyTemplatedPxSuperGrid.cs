/*
 * Builds the cells of one PxSuperGrid column at run time as an ITemplate. ASP.NET calls
 * InstantiateIn for header, item, edit-item and footer cells, and the method adds controls based
 * on the item type, the column's InfoType and the letters in Flag. Data-bound controls subscribe
 * to OnDataBinding. It later reads the field's value, either from the row's data item or from the
 * grid's context during a post-update of an edit row, and formats it through the grid's PxWebQuery
 * data source. The grid passed as sender is shared state: its EditItemIndex, ReadOnly,
 * AllowSorting, IsPostUpdate, DateFormat and column widths decide what is rendered.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TallaVel {
    /// <summary>
    /// Each instance describes one part of one column. The same class serves header, item,
    /// edit-item and footer templates, and ItemType tells them apart.
    /// </summary>
    public class PxDynamicallyTemplatedPxSuperGrid : ITemplate {

        /// <summary>
        /// Chooses the InstantiateIn branch to run. Types other than Header, Item, EditItem and
        /// Footer add no controls.
        /// </summary>
        ListItemType ItemType;
        string FieldName;
        /// <summary>
        /// "Button" produces command image buttons. Any other value produces data-bound controls.
        /// </summary>
        string InfoType;
        string Flag;
        string Caption;
        string ToolTip;
        /// <summary>
        /// Constructors that don't assign ReadOnly, NoSort or ToolTip leave them false, false and
        /// null. The column then counts as editable and sortable, with no tooltip.
        /// </summary>
        bool ReadOnly;
        bool NoSort;
        /// <summary>
        /// Must be the owning PxSuperGrid whenever a branch casts it. The four-argument constructor
        /// sets it to null, so that form suits only paths that never read the grid. Examples are
        /// update/cancel buttons, or a header whose field is empty or "...".
        /// </summary>
        object oSender;

        public PxDynamicallyTemplatedPxSuperGrid(ListItemType Item_Type, string field_name, string control_type, string s_flag, bool readonly_field, object sender) {
            ItemType = Item_Type;
            FieldName = field_name;
            InfoType = control_type;
            Flag = s_flag;
            // The caption stays null here, so a header built with this constructor gets no caption
            // text.
            Caption = null;
            ReadOnly = readonly_field;
            oSender = sender;
        }

        public PxDynamicallyTemplatedPxSuperGrid(ListItemType Item_Type, string field_name, string control_type, string s_flag, object sender) {
            ItemType = Item_Type;
            FieldName = field_name;
            InfoType = control_type;
            Flag = s_flag;
            Caption = null;
            oSender = sender;
        }

        public PxDynamicallyTemplatedPxSuperGrid(ListItemType Item_Type, string field_name, string control_type, string s_flag) {
            ItemType = Item_Type;
            FieldName = field_name;
            InfoType = control_type;
            Flag = s_flag;
            Caption = null;
            oSender = null;
        }

        public PxDynamicallyTemplatedPxSuperGrid(ListItemType Item_Type, string field_name, string control_type, string s_flag, string caption_field, object sender) {
            ItemType = Item_Type;
            FieldName = field_name;
            InfoType = control_type;
            Flag = s_flag;
            Caption = caption_field;
            oSender = sender;
        }

        /// <summary>
        /// This is the only constructor that sets every field, including the tooltip and the
        /// no-sort switch.
        /// </summary>
        public PxDynamicallyTemplatedPxSuperGrid(ListItemType Item_Type, string field_name, string control_type, string s_flag, string caption_field, string tooltip_field, bool readonly_field, bool nosort_field, object sender) {
            ItemType = Item_Type;
            FieldName = field_name;
            InfoType = control_type;
            Flag = s_flag;
            Caption = caption_field;
            ToolTip = tooltip_field;
            ReadOnly = readonly_field;
            NoSort = nosort_field;
            oSender = sender;
        }

        /// <summary>
        /// Adds the controls for one cell to the container. Value-bearing controls are created
        /// empty and get their content later, when the row data-binds and OnDataBinding runs.
        /// </summary>
        public void InstantiateIn(Control container) {
            if (ItemType == ListItemType.Header) {
                // Placeholder headers show the raw field text in bold and never read the grid.
                if (FieldName == "..." || string.IsNullOrEmpty(FieldName)) {
                    Literal l = new Literal();
                    l.Text = "<b>" + FieldName + "</b>";
                    container.Controls.Add(l);
                } else {
                    PxSuperGrid pxsg = (PxSuperGrid)oSender;
                    // A sort link appears only when no row is in edit mode (EditItemIndex is -1),
                    // the grid allows sorting and the column isn't marked NoSort. Otherwise the
                    // caption is a plain bold label.
                    if (pxsg.EditItemIndex == -1 && pxsg.AllowSorting && !NoSort) {
                        LinkButton lbCaption = new LinkButton();
                        lbCaption.Text = Caption;
                        lbCaption.ToolTip = ToolTip;
                        lbCaption.Style.Add(" color", " white");
                        // A click bubbles a "Sort" command up to the grid, with the field name as
                        // its argument.
                        lbCaption.CommandName = "Sort";
                        lbCaption.CommandArgument = FieldName;
                        container.Controls.Add(lbCaption);
                    } else {
                        Label lbCaption = new Label();
                        lbCaption.Text = "<b>" + Caption + "</b>";
                        lbCaption.ToolTip = ToolTip;
                        container.Controls.Add(lbCaption);
                    }
                }
            } else if (ItemType == ListItemType.Item) {
                switch (InfoType) {
                    case "Button":
                        // The select button appears only while no row is being edited.
                        if (Flag.IndexOf("S") != -1) {
                            PxSuperGrid pxsg = (PxSuperGrid)oSender;
                            if (pxsg.EditItemIndex == -1) {
                                ImageButton imgselect = new ImageButton();
                                imgselect.ImageUrl = "~/images/unselected.gif";
                                imgselect.CommandName = "ExSelect";
                                imgselect.ToolTip = "Select";
                                container.Controls.Add(imgselect);
                            }
                        }
                        if (Flag.IndexOf("E") != -1) {
                            PxSuperGrid pxsg = (PxSuperGrid)oSender;
                            // Edit and delete buttons also need the grid to be writable and no row
                            // in edit mode.
                            if (!pxsg.ReadOnly) {
                                if (pxsg.EditItemIndex == -1) {
                                    ImageButton imgedit = new ImageButton();
                                    imgedit.ID = "edit_button";
                                    imgedit.ImageUrl = "~/images/edit.gif";
                                    imgedit.CommandName = "Edit";
                                    imgedit.ToolTip = "Edit";
                                    container.Controls.Add(imgedit);
                                }
                            }
                        }
                        if (Flag.IndexOf("D") != -1) {
                            PxSuperGrid pxsg = (PxSuperGrid)oSender;
                            if (!pxsg.ReadOnly) {
                                if (pxsg.EditItemIndex == -1) {
                                    ImageButton imgdelete = new ImageButton();
                                    imgdelete.ID = "delete_button";
                                    imgdelete.ImageUrl = "~/images/delete.gif";
                                    imgdelete.CommandName = "Delete";
                                    // The client-side click script comes from the culture text for
                                    // the delete dialog, so it runs in the browser before the
                                    // postback.
                                    imgdelete.OnClientClick = PxCulture.GetText("sDeleteDialogText");
                                    imgdelete.ToolTip = "Delete";
                                    container.Controls.Add(imgdelete);
                                }
                            }
                        }
                        // The O flag adds an information button under the same edit-mode
                        // condition.
                        if (Flag.IndexOf("O") != -1) {
                            PxSuperGrid pxsg = (PxSuperGrid)oSender;
                            if (pxsg.EditItemIndex == -1) {
                                ImageButton imginfo = new ImageButton();
                                imginfo.ID = "info_button";
                                imginfo.ImageUrl = "~/images/info.png";
                                imginfo.CommandName = "Info";
                                imginfo.ToolTip = "Information";
                                container.Controls.Add(imginfo);
                            }
                        }
                        break;
                    default:
                        // An empty label whose ID is the field name. OnDataBinding fills its text
                        // from the row's value.
                        Label label = new Label();
                        label.ID = FieldName;
                        label.Text = string.Empty;
                        label.DataBinding += new EventHandler(this.OnDataBinding);
                        container.Controls.Add(label);
                        break;
                }
            } else if (ItemType == ListItemType.EditItem) {
                // Update (U) and cancel (C) buttons ignore the grid's edit state, since they
                // render only inside the row being edited.
                if (InfoType == "Button") {
                    if (Flag.IndexOf("U") != -1) {
                        ImageButton imgupdate = new ImageButton();
                        imgupdate.ID = "update_button";
                        imgupdate.ImageUrl = "~/images/Ok.gif";
                        imgupdate.CommandName = "Update";
                        imgupdate.ToolTip = "Update";
                        container.Controls.Add(imgupdate);
                    }
                    if (Flag.IndexOf("C") != -1) {
                        ImageButton imgcancel = new ImageButton();
                        imgcancel.ID = "cancel_button";
                        imgcancel.ImageUrl = "~/images/cancel.gif";
                        imgcancel.CommandName = "Cancel";
                        // Like delete, cancel runs a culture-text script on the client before
                        // posting back.
                        imgcancel.OnClientClick = PxCulture.GetText("sCancelDialogText");
                        imgcancel.ToolTip = "Cancel";
                        container.Controls.Add(imgcancel);
                    }
                } else {
                    PxSuperGrid pxsg = (PxSuperGrid)oSender;
                    // If the grid has no data source name, nothing is added to the edit cell.
                    if (pxsg.PxDataSourceIdName != String.Empty) {

                        PxWebQuery pxdc = pxsg.GetPxWebQueryFromName(pxsg.PxDataSourceIdName);

                        // A non-empty message marks the field as failing validation. The control
                        // is then narrowed and a warning icon follows it.
                        string error_validation = ((PxSuperGrid)oSender).GetErrorValidationGridFromFieldName(FieldName);
                        // Controls are chosen in this order: a label when read-only, then a
                        // parameter-key list, a web-query list, a check box, and otherwise a text
                        // box. The first match wins.
                        if (ReadOnly) {
                            Label label = new Label();
                            label.ID = FieldName;

                            int width = pxsg.GetWidthFromVisibleFields(FieldName);

                            if (!string.IsNullOrEmpty(error_validation)) {
                                // A width of -1 means the grid knows no width, so 118 is used.
                                // When the warning icon needs 22 pixels, the width drops by 22,
                                // giving 98 or, for example, 150 - 22 = 128.
                                if (width != -1) label.Width = width - 22; else label.Width = 98;
                            } else {
                                if (width != -1) label.Width = width; else label.Width = 118;
                            }

                            label.DataBinding += new EventHandler(this.OnDataBinding);
                            container.Controls.Add(label);
                        } else {
                            if (pxdc.IsFieldParamKey(FieldName)) {
                                DropDownList drop = new DropDownList();
                                drop.ID = FieldName;
                                string[] item;
                                // Items are added as plain strings, so each item's text and value
                                // are the same. OnDataBinding later selects by value.
                                item = pxdc.GetListFromParamKey(FieldName);

                                for (int i = 0; i < item.Length; i++) {
                                    drop.Items.Add(item[i]);
                                }

                                int width = pxsg.GetWidthFromVisibleFields(FieldName);

                                if (!string.IsNullOrEmpty(error_validation)) {
                                    if (width != -1) drop.Width = width - 22; else drop.Width = 98;
                                } else {
                                    if (width != -1) drop.Width = width; else drop.Width = 118;
                                }

                                drop.DataBinding += new EventHandler(this.OnDataBinding);
                                container.Controls.Add(drop);
                            } else if (pxdc.IsFieldParamWebQuery(FieldName)) {
                                DropDownList drop = new DropDownList();
                                drop.ID = FieldName;
                                string[] item;
                                // The list is filled the same way. On first binding, the stored
                                // value is translated through GetValueFromParamWebQuery before it
                                // is matched.
                                item = pxdc.GetListFromParamWebQuery(FieldName);

                                for (int i = 0; i < item.Length; i++) {
                                    drop.Items.Add(item[i]);
                                }

                                int width = pxsg.GetWidthFromVisibleFields(FieldName);

                                if (!string.IsNullOrEmpty(error_validation)) {
                                    if (width != -1) drop.Width = width - 22; else drop.Width = 98;
                                } else {
                                    if (width != -1) drop.Width = width; else drop.Width = 118;
                                }

                                drop.DataBinding += new EventHandler(this.OnDataBinding);
                                container.Controls.Add(drop);
                            } else if (pxdc.IsFieldParamCheck(FieldName)) {
                                // The checked state is set in OnDataBinding, from the posted value
                                // or from GetValueFromParamCheck.
                                CheckBox check = new CheckBox();
                                check.ID = FieldName;

                                int width = pxsg.GetWidthFromVisibleFields(FieldName);

                                if (!string.IsNullOrEmpty(error_validation)) {
                                    if (width != -1) check.Width = width - 22; else check.Width = 98;
                                } else {
                                    if (width != -1) check.Width = width; else check.Width = 118;
                                }

                                check.DataBinding += new EventHandler(this.OnDataBinding);
                                container.Controls.Add(check);
                            } else {
                                // The text box starts empty and unwrapped, and its text is set on
                                // binding.
                                TextBox textBox = new TextBox();
                                textBox.ID = FieldName;
                                textBox.Text = string.Empty;
                                textBox.Wrap = false;

                                int width = pxsg.GetWidthFromVisibleFields(FieldName);

                                if (!string.IsNullOrEmpty(error_validation)) {
                                    if (width != -1) textBox.Width = width - 22; else textBox.Width = 98;
                                } else {
                                    if (width != -1) textBox.Width = width; else textBox.Width = 118;
                                }

                                textBox.DataBinding += new EventHandler(this.OnDataBinding);
                                container.Controls.Add(textBox);
                            }
                        }
                        // The icon is added after the field control, so it renders to its right
                        // within the same cell.
                        if (!string.IsNullOrEmpty(error_validation)) {
                            Image imageAlert = new Image();
                            imageAlert.ID = "imgErrorEdt_" + FieldName;
                            // All "&nbsp;" sequences are stripped so the tooltip shows plain text.
                            imageAlert.ToolTip = RemoveStr(error_validation, "&nbsp;");
                            imageAlert.ImageUrl = "~/images/warning.gif";
                            imageAlert.ImageAlign = ImageAlign.AbsBottom;
                            imageAlert.Attributes.Add("style", "padding-left:2px;padding-bottom:3px;");
                            container.Controls.Add(imageAlert);
                        }
                    }
                }
            } else if (ItemType == ListItemType.Footer) {
                if (Flag.IndexOf("I") != -1) {
                    PxSuperGrid pxsg = (PxSuperGrid)oSender;
                    if (pxsg.EditItemIndex == -1) {
                        ImageButton imginsert = new ImageButton();
                        imginsert.ID = "insert_button";
                        imginsert.ImageUrl = "~/images/insert.gif";
                        imginsert.CommandName = "Insert";
                        imginsert.ToolTip = "Insert";
                        container.Controls.Add(imginsert);
                    }
                }
            }
        }
        /// <summary>
        /// Removes the first occurrence again and again until none remain. For example,
        /// ("a&amp;nbsp;b&amp;nbsp;", "&amp;nbsp;") gives "ab". Rescanning after each removal also
        /// removes occurrences formed by joining, so "&amp;nb&amp;nbsp;sp;" ends up empty.
        /// </summary>
        string RemoveStr(string value, string remove) {
            while (value.IndexOf(remove) != -1) {
                int pos = value.IndexOf(remove);
                if (pos >= 0) {
                    value = value.Remove(pos, remove.Length);
                }
            }
            return value;
        }

        /// <summary>
        /// Runs for each bound control when its row data-binds. It fetches the field's value once,
        /// then formats it according to the item type and the control type.
        /// </summary>
        void OnDataBinding(Object sender, EventArgs e) {
            object o = null;
            Control c = (Control)sender;
            // The naming container is the grid row, and its DataItem is that row's record.
            IDataItemContainer id = (IDataItemContainer)c.NamingContainer;


            // During a post-update of an editable edit cell, the value comes from
            // GetValueFromContext, so the row shows that value instead of the stored record. All
            // other cases evaluate the field on the data item.
            if (((PxSuperGrid)oSender).IsPostUpdate == true && ItemType == ListItemType.EditItem && !ReadOnly) o = ((PxSuperGrid)oSender).GetValueFromContext(FieldName);
            else o = DataBinder.Eval(id.DataItem, FieldName);

            // For item labels, the first field kind that matches in this chain decides how the raw
            // value becomes display text.
            if (ItemType == ListItemType.Item) {
                Label label = (Label)sender;
                PxSuperGrid pxsg = (PxSuperGrid)oSender;
                if (pxsg.PxDataSourceIdName != string.Empty) {
                    PxWebQuery pxdc = pxsg.GetPxWebQueryFromName(pxsg.PxDataSourceIdName);
                    if (pxdc.IsFieldParamWebQuery(FieldName)) {
                        label.Text = pxdc.GetValueFromParamWebQuery(FieldName, o.ToString());
                    } else if (pxdc.IsFieldParamGreatWebQuery(FieldName)) {
                        label.Text = pxdc.GetValueFromParamGreatWebQueryForGrid(FieldName, o.ToString());
                    } else if (pxdc.IsFieldParamFlyComboBox(FieldName)) {
                        label.Text = pxdc.GetValueFromParamFlyComboBox(FieldName, o.ToString());
                    } else if (pxdc.IsFieldParamLink(FieldName)) {
                        label.Text = pxdc.GetValueFromParamLinkForGrid(FieldName, o.ToString());
                    } else if (pxdc.IsFieldParamDynamicField(FieldName)) {
                        label.Text = pxdc.GetValueFromParamDynamicFieldForGrid(FieldName, o.ToString());
                    } else if (pxdc.IsFieldDate(FieldName) && !string.IsNullOrEmpty(o.ToString())) {
                        label.Text = Convert.ToDateTime(o.ToString()).ToString(pxsg.DateFormat);
                    } else if (pxdc.IsFieldParamRadioList(FieldName)) {
                        label.Text = pxdc.GetValueFromParamRadioList(FieldName, o.ToString());
                    } else if (pxdc.IsFieldParamCheckList(FieldName)) {
                        // Trims one trailing comma, turns spaces into non-breaking spaces, then
                        // puts a space after each comma. For example, "a b,c," becomes "a&nbsp;b,
                        // c". Replacing spaces first keeps the inserted comma spaces breakable.
                        if (!string.IsNullOrEmpty(FieldName)) label.Text = HttpUtility.HtmlEncode(o.ToString());
                        if (label.Text.Length != 0) {
                            if (label.Text.Substring(label.Text.Length - 1, 1) == ",") label.Text = label.Text.Substring(0, label.Text.Length - 1);
                            label.Text = label.Text.Replace(" ", "&nbsp;").Replace(",", ", ");
                        }
                    } else {
                        // Any other value is HTML-encoded so its text is shown literally.
                        label.Text = HttpUtility.HtmlEncode(o.ToString());
                    }
                }
            } else if (ItemType == ListItemType.EditItem) {
                if (sender is Label) {
                    Label label = (Label)sender;
                    PxSuperGrid pxsg = ((PxSuperGrid)oSender);
                    if (pxsg.PxDataSourceIdName != String.Empty) {
                        PxWebQuery pxdc = pxsg.GetPxWebQueryFromName(pxsg.PxDataSourceIdName);
                        // Dates are reformatted only on normal binding. During a post-update, the
                        // context value is shown as it is.
                        if (pxdc.IsFieldDate(FieldName) && !pxsg.IsPostUpdate && !string.IsNullOrEmpty(o.ToString())) {
                            label.Text = Convert.ToDateTime(o.ToString()).ToString(pxsg.DateFormat);
                        } else label.Text = HttpUtility.HtmlEncode(o.ToString());
                    }
                }
                if (sender is TextBox) {
                    TextBox textBox = (TextBox)sender;
                    PxSuperGrid pxsg = ((PxSuperGrid)oSender);
                    if (pxsg.PxDataSourceIdName != String.Empty) {
                        PxWebQuery pxdc = pxsg.GetPxWebQueryFromName(pxsg.PxDataSourceIdName);
                        if (pxdc.IsFieldDate(FieldName) && !pxsg.IsPostUpdate && !string.IsNullOrEmpty(o.ToString())) {
                            textBox.Text = Convert.ToDateTime(o.ToString()).ToString(pxsg.DateFormat);
                        } else textBox.Text = o.ToString();
                    }
                }
                if (sender is DropDownList) {
                    DropDownList drop = (DropDownList)sender;
                    PxSuperGrid pxsg = (PxSuperGrid)oSender;
                    if (pxsg.PxDataSourceIdName != string.Empty) {
                        PxWebQuery pxdc = pxsg.GetPxWebQueryFromName(pxsg.PxDataSourceIdName);

                        // Outside a post-update, the stored value is mapped through the web query
                        // before being matched against the list values.
                        if (pxdc.IsFieldParamWebQuery(FieldName) && !pxsg.IsPostUpdate) {
                            drop.SelectedIndex = drop.Items.IndexOf(drop.Items.FindByValue(pxdc.GetValueFromParamWebQuery(FieldName, o.ToString())));

                        } else {
                            // If no item has this value, FindByValue returns null and IndexOf
                            // gives -1, which leaves nothing selected.
                            drop.SelectedIndex = drop.Items.IndexOf(drop.Items.FindByValue(o.ToString()));
                        }
                    }
                }
                if (sender is CheckBox) {
                    PxSuperGrid pxsg = (PxSuperGrid)oSender;
                    if (pxsg.PxDataSourceIdName != string.Empty) {
                        PxWebQuery pxdc = pxsg.GetPxWebQueryFromName(pxsg.PxDataSourceIdName);
                        CheckBox check = (CheckBox)sender;
                        // On a post-update the value is the posted form field, which a checked
                        // HTML check box sends as "on". Otherwise GetValueFromParamCheck turns the
                        // stored value into a boolean.
                        check.Checked = pxsg.IsPostUpdate ? o.ToString() == "on" : pxdc.GetValueFromParamCheck(FieldName, o.ToString());
                    }
                }
            }
        }
    }
}
