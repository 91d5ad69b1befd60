<%@ Page Language="C#" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        qCity.ServerName = "MySQLServer";
        qCity.ConnectString = Environment.GetEnvironmentVariable("TALLAVEL_DB");
        qCity.SQLSelect = "select city_id, name from city";
        if (!qCity.Active) qCity.Open();
        qPerson.ServerName = "MySQLServer";
        qPerson.ConnectString = qCity.ConnectString;
        qPerson.SQLSelect = "select person_id, name, active from person";
        if (!qPerson.Active) qPerson.Open();
        if (!IsPostBack)
        {
            pop.PxDataSource = qCity;
            pop.VisibleFields = "city_id;name";
            pop.OutFieldName = "name";
            pop.OutKomponentName = txtCity;
            pop.Caption = "Pick a \"city\"";
            pop.Width = 320;
            pop.PageSize = 2;
            popPerson.PxDataSource = qPerson;
            popPerson.VisibleFields = "name;active";
            popPerson.SelectFieldName = "active";
            popPerson.CaptionSelectField = "Active:";
            popPerson.OutKomponentName = "txtPerson";
        }
    }
</script>
<html><head runat="server"><title>PxDbPopUp</title></head>
<body><form id="form1" runat="server">
<TallaVel:PxWebQuery ID="qCity" runat="server" />
<asp:TextBox ID="txtCity" runat="server" />
<TallaVel:PxDbPopUp ID="pop" runat="server" />
<TallaVel:PxWebQuery ID="qPerson" runat="server" />
<input type="text" id="txtPerson" name="txtPerson" />
<TallaVel:PxDbPopUp ID="popPerson" runat="server" />
<asp:Button ID="btnPost" runat="server" Text="Post" />
</form></body></html>
