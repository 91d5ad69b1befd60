<%@ Page Language="C#" Culture="en-US" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        btnFields.Click += delegate { tp.DisplayType = TimePickerDisplayType.MultipleTextBox; };
    }
    protected void Page_PreRender(object sender, EventArgs e)
    {
        lbl.Text = string.Format("[{0}|{1}|{2}]", tp.IsNull, tp.SelectedTimeFormatted, tpOff.SelectedTimeFormatted);
    }
</script>
<html><head runat="server"><title>TimePicker text</title></head>
<body><form id="form1" runat="server">
<TallaVel:TimePicker ID="tp" runat="server" DisplayType="SingleTextBox" TimeFormat="HH:mm" />
<TallaVel:TimePicker ID="tpReadOnly" runat="server" DisplayType="SingleTextBox" ReadOnly="true" />
<asp:Panel ID="pnl" runat="server" Enabled="false"><TallaVel:TimePicker ID="tpOff" runat="server" DisplayType="SingleTextBox" SelectedTime="10:15" /></asp:Panel>
<asp:Button ID="btnFields" runat="server" Text="Fields" />
<asp:Label ID="lbl" runat="server" />
</form></body></html>
