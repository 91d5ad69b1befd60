<%@ Page Language="C#" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack) dp.SelectedDate = new DateTime(2024, 3, 5);
        btnShow.Click += delegate { lblPosted.Text = dp.SelectedDate == DateTime.MinValue ? "none" : dp.SelectedDate.ToString("yyyy-MM-dd"); };
    }
</script>
<html><head runat="server"><title>PxJSDatePicker alone</title></head>
<body><form id="form1" runat="server">
<TallaVel:PxJSDatePicker ID="dp" runat="server" Caption="Day:" DateFormat="dd.MM.yyyy" />
<asp:Button ID="btnShow" runat="server" Text="Show" />
posted: <asp:Label ID="lblPosted" runat="server" />
</form></body></html>
