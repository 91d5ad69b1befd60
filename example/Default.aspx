<%@ Page Language="C#" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        btnHello.Click += delegate { lblHello.Text = "Clicked at " + DateTime.Now.ToLongTimeString(); };
        if (!qu.Active)
        {
            // PxWebQuery keeps its settings and rows in Session: set them and open it once a session
            qu.ServerName = "MySQLServer";
            qu.ConnectString = Environment.GetEnvironmentVariable("TALLAVEL_DB");
            qu.SQLSelect = "select person_id, name, note, born, active from person order by person_id";
            qu.Open();
        }
        // the editors hook the query's events (validate, write back on Post, read-only in browse): bind them on every request
        edId.PxDataSource = qu;
        edName.PxDataSource = qu;
        edBorn.PxDataSource = qu;
        meNote.PxDataSource = qu;
        chActive.PxDataSource = qu;
        nav.Click += delegate(object s, EventArgs a) { lblNav.Text = "Last action: " + ((CommandEventArgs)a).CommandArgument; };
    }
</script>
<html>
<head runat="server"><title>TallaVel example</title></head>
<body>
<form id="form1" runat="server">
<h1>TallaVel</h1>
<TallaVel:PxSpeedButton ID="btnHello" runat="server" Caption="Click me" />
<asp:Label ID="lblHello" runat="server" />
<h2>Person</h2>
<TallaVel:PxWebQuery ID="qu" runat="server" />
<TallaVel:PxDbNavigator ID="nav" runat="server" PxDataSourceIdName="qu" PxVisibleButtons="FRNLIEDPCH" />
<asp:Label ID="lblNav" runat="server" EnableViewState="false" />
<table>
<TallaVel:PxEdit ID="edId" runat="server" FieldName="person_id" Caption="Id" AddTableRow="true" />
<TallaVel:PxEdit ID="edName" runat="server" FieldName="name" Caption="Name" AddTableRow="true" />
<TallaVel:PxEdit ID="edBorn" runat="server" FieldName="born" Caption="Born" AddTableRow="true" />
<TallaVel:PxMemo ID="meNote" runat="server" FieldName="note" Caption="Note" AddTableRow="true" />
<TallaVel:PxCheckBox ID="chActive" runat="server" FieldName="active" Text="Active" AddTableRow="true" />
</table>
</form>
</body>
</html>
