<%@ Page Language="C#" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        btn.Click += delegate { lblClicked.Text = "clicked"; };
    }
</script>
<html><head runat="server"><title>PxSpeedButton</title></head>
<body><form id="form1" runat="server">
<TallaVel:PxSpeedButton ID="btn" runat="server" Caption="Save" ImageUrl="~/images/save.png" Layout="lbTop" AllowUp="false" />
<TallaVel:PxSpeedButton ID="btnOff" runat="server" Caption="Off" Enabled="false" />
<TallaVel:PxSpeedButton ID="btnPt" runat="server" Caption="Nine points" Font-Size="9pt" />
<TallaVel:PxSpeedButton ID="btnLarge" runat="server" Caption="Large" Font-Size="Large" />
<asp:Label ID="lblClicked" runat="server" />
</form></body></html>
