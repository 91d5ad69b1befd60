<%@ Page Language="C#" %>
<%@ Import Namespace="TallaVel" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
            foreach (Control c in form1.Controls)
                if (c is JSDatePicker) ((JSDatePicker)c).SelectedDate = new DateTime(2024, 3, 5);
    }

    // after a postback: the date each picker read back
    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);
        if (IsPostBack)
            foreach (Control c in form1.Controls)
                if (c is JSDatePicker) lblPosted.Text += c.ID + "=" + ((JSDatePicker)c).SelectedDateFormatted + ";";
    }
</script>
<html><head runat="server"><title>JSDatePicker</title></head>
<body><form id="form1" runat="server">
<TallaVel:JSDatePicker ID="TextBoxAndButton" runat="server" DisplayType="TextBoxAndButton" DateFormat="yyyy-MM-dd" /><br />
<TallaVel:JSDatePicker ID="TextBoxAndHyperLink" runat="server" DisplayType="TextBoxAndHyperLink" DateFormat="yyyy-MM-dd" /><br />
<TallaVel:JSDatePicker ID="TextBoxAndImage" runat="server" DisplayType="TextBoxAndImage" DateFormat="yyyy-MM-dd" /><br />
<TallaVel:JSDatePicker ID="TextBox" runat="server" DisplayType="TextBox" DateFormat="yyyy-MM-dd" /><br />
<TallaVel:JSDatePicker ID="LabelAndButton" runat="server" DisplayType="LabelAndButton" DateFormat="yyyy-MM-dd" /><br />
<TallaVel:JSDatePicker ID="LabelAndHyperLink" runat="server" DisplayType="LabelAndHyperLink" DateFormat="yyyy-MM-dd" /><br />
<TallaVel:JSDatePicker ID="LabelAndImage" runat="server" DisplayType="LabelAndImage" DateFormat="yyyy-MM-dd" /><br />
<TallaVel:JSDatePicker ID="Label" runat="server" DisplayType="Label" DateFormat="yyyy-MM-dd" /><br />
<TallaVel:JSDatePicker ID="Button" runat="server" DisplayType="Button" DateFormat="yyyy-MM-dd" /><br />
<TallaVel:JSDatePicker ID="HyperLink" runat="server" DisplayType="HyperLink" DateFormat="yyyy-MM-dd" /><br />
<TallaVel:JSDatePicker ID="Image" runat="server" DisplayType="Image" DateFormat="yyyy-MM-dd" /><br />
<TallaVel:JSDatePicker ID="Auto" runat="server" AutoPostBack="true" DateFormat="dd.MM.yyyy" CssClass="auto" /><br />
<TallaVel:JSDatePicker ID="Locked" runat="server" ReadOnly="true" BackColor="Beige" />
<asp:Button ID="btnShow" runat="server" Text="Show" />
posted: <asp:Label ID="lblPosted" runat="server" />
</form></body></html>
