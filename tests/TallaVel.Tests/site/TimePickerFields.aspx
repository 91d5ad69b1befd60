<%@ Page Language="C#" Culture="en-US" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack) tpList.SelectedTime = new TimeSpan(9, 30, 0);
    }
    protected void Page_PreRender(object sender, EventArgs e)
    {
        lbl.Text = string.Format("[{0}|{1}]", tpList.SelectedTimeFormatted, tpText.SelectedTimeFormatted);
    }
</script>
<html><head runat="server"><title>TimePicker fields</title></head>
<body><form id="form1" runat="server">
<TallaVel:TimePicker ID="tpList" runat="server" DisplayType="MultipleDropDownList" TimeFormat="HH:mm" HourStyle-CssClass="hour" />
<TallaVel:TimePicker ID="tpText" runat="server" DisplayType="MultipleTextBox" TimeFormat="h:mm:ss tt" InputStyle-CssClass="part" DesignatorStyle-CssClass="ampm" />
<asp:Label ID="lbl" runat="server" />
</form></body></html>
