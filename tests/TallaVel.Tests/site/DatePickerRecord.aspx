<%@ Page Language="C#" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            qu.ServerName = "MySQLServer";
            qu.ConnectString = Environment.GetEnvironmentVariable("TALLAVEL_DB");
            qu.SQLSelect = "select person_id, name, born from person where person_id = " + int.Parse(Request.QueryString["id"]);
            qu.PK_Name = "person_id";
            qu.Open();
        }
        dp.PxDataSource = qu;
        // the picker follows the query's state as soon as it changes (StateChange)
        btnEdit.Click += delegate { qu.Edit(); lblMode.Text = dp.ReadOnly ? "read-only" : "editable"; };
        btnPost.Click += delegate { qu.Post(); lblMode.Text = dp.ReadOnly ? "read-only" : "editable"; };
    }
</script>
<html><head runat="server"><title>PxJSDatePicker on a record</title></head>
<body><form id="form1" runat="server">
<TallaVel:PxWebQuery ID="qu" runat="server" />
<TallaVel:PxJSDatePicker ID="dp" runat="server" FieldName="born" Caption="Born:" DateFormat="dd.MM.yyyy"
    AddTableRow="true" TableBegin="true" TableEnd="true" />
<asp:Button ID="btnEdit" runat="server" Text="Edit" />
<asp:Button ID="btnPost" runat="server" Text="Post" />
<asp:Label ID="lblMode" runat="server" />
</form></body></html>
