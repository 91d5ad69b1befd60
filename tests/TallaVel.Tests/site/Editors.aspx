<%@ Page Language="C#" %>
<script runat="server">
    // PxDbNavigator and the bound editors on table person; the controls bind to the query on every request.
    // The buttons of chActive and img move the query to the next record.
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            qu.ServerName = "MySQLServer";
            qu.ConnectString = Environment.GetEnvironmentVariable("TALLAVEL_DB");
            qu.SQLSelect = "select person_id, name, note, born, photo, active from person" + (Request.QueryString["where"] ?? "") + " order by person_id";
            if (Request.QueryString["check"] != null) qu.AddParamCheck("active", "1", "0", false);
            qu.Open();
            if (Request.QueryString["hard"] != null) nav.RefreshType = PxDbNavigator.dbRefreshType.rfHard;
            if (Request.QueryString["filter"] != null)
            {
                qu.DataSource().DefaultView.Sort = "person_id";
                qu.DataSource().DefaultView.RowFilter = Request.QueryString["filter"];
            }
        }
        if (Request.QueryString["late"] != null) { chActive.VisibleButton = false; rb.VisibleButton = false; img.VisibleButton = false; }
        bool enc = Request.QueryString["enc"] != null || IsPostBack && edSecret.Visible;
        edSecret.Visible = enc;
        meNote.Visible = !enc;
        edId.PxDataSource = qu; edName.PxDataSource = qu; edBorn.PxDataSource = qu; edSecret.PxDataSource = qu;
        meNote.PxDataSource = qu; mePhoto.PxDataSource = qu; chActive.PxDataSource = qu;
        nav.Click += delegate(object s, EventArgs a) { Log("nav:" + ((CommandEventArgs)a).CommandArgument); };
        edName.Click += delegate { Log("edit:" + edName.ButtonText); };
        meNote.Click += delegate { Log("memo"); };
        chActive.Click += delegate { Log("check"); qu.Next(); };
        rb.Click += delegate { Log("radio"); };
        img.Click += delegate { Log("image"); qu.Next(); };
    }

    // ?late=1: the buttons turned on after the editors built their children
    protected void Page_PreRenderComplete(object sender, EventArgs e)
    {
        if (Request.QueryString["late"] == null) return;
        edBorn.ButtonText = "Late"; mePhoto.ButtonText = "Late"; chActive.ButtonText = "Late"; rb.ButtonText = "Late"; img.ButtonText = "Late";
    }

    void Log(string s) { events.Text += s + ";"; }
</script>
<html><head runat="server"><title>Editors</title></head>
<body><form id="form1" runat="server">
<TallaVel:PxWebQuery ID="qu" runat="server" />
<TallaVel:PxDbNavigator ID="nav" runat="server" PxDataSourceIdName="qu" PxVisibleButtons="FRNLIEDPCH" />
<table>
<TallaVel:PxEdit ID="edId" runat="server" FieldName="person_id" AddTableRow="true" />
<TallaVel:PxEdit ID="edName" runat="server" FieldName="name" Caption="Name" AddTableRow="true" ButtonText="Look" />
<TallaVel:PxEdit ID="edBorn" runat="server" FieldName="born" Caption="Born" AddTableRow="true" />
<TallaVel:PxEdit ID="edSecret" runat="server" FieldName="note" Caption="Secret" AddTableRow="true" EncryptText="true" Visible="false" />
<TallaVel:PxMemo ID="meNote" runat="server" FieldName="note" Caption="Note" AddTableRow="true" ButtonText="More" />
<TallaVel:PxMemo ID="mePhoto" runat="server" FieldName="photo" Caption="Photo" AddTableRow="true" />
<TallaVel:PxCheckBox ID="chActive" runat="server" FieldName="active" AddTableRow="true" ButtonText="Tick" />
<TallaVel:PxRadioButton ID="rb" runat="server" Caption="Gender" Text="Female" Checked="true" AddTableRow="true" ButtonText="Pick" />
<TallaVel:PxImage ID="img" runat="server" Caption="Portrait" ImageUrl="~/images/DbNavig/first.png" AddTableRow="true" ButtonText="Zoom" />
</table>
<p>events=<asp:Literal ID="events" runat="server" EnableViewState="false" />=events</p>
</form></body></html>
