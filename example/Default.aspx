<%@ Page Language="C#" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        btnHello.Click += delegate { lblHello.Text = "Clicked at " + DateTime.Now.ToLongTimeString(); };
    }
</script>
<html>
<head runat="server"><title>TallaVel example</title></head>
<body>
<form id="form1" runat="server">
<h1>TallaVel</h1>
<TallaVel:PxSpeedButton ID="btnHello" runat="server" Caption="Click me" />
<asp:Label ID="lblHello" runat="server" />
</form>
</body>
</html>
