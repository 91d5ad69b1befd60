<%@ Page Language="C#" %>
<script runat="server">
    // PxSmartGrids over a PxWebQuery on table gadget and over their own SQL; the query's scrolls and the grid events logged.
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!qu.Active)
        {
            qu.ServerName = "MySQLServer";
            qu.ConnectString = Environment.GetEnvironmentVariable("TALLAVEL_DB");
            qu.SQLSelect = "select id, name, made, price from gadget order by id";
            qu.Open();
        }
        foreach (PxSmartGrid g in new PxSmartGrid[] { sgSql, sgSqlCards })
        {
            g.ConnectString = Environment.GetEnvironmentVariable("TALLAVEL_DB");
            g.SQLSelect = "select id, name from gadget order by id";
        }
        qu.AfterScroll += delegate { Log("Scroll"); };
    }

    void Log(string s) { events.Text += s + ";"; }

    // a pending edit on the query, or its view sorted
    protected void Act(object sender, EventArgs e)
    {
        if (sender == btnEdit) { qu.Edit(); qu.Fields["name"] = "Pending"; }
        if (sender == btnSort) qu.DataSource().DefaultView.Sort = "name desc";
    }

    protected void MakeFields(object sender, EventArgs e, ref PxSmartGridFields f) { f[1].Caption = "Gadget"; }
    protected void Cell(object sender, System.Data.DataRow r, string name, ref string v) { if (name == "price") v = "<b>" + v + "</b>"; }
    protected void Calc(object sender, EventArgs e, ref int load, ref int view, ref int count) { Log("Calc" + view + "/" + count); }

    protected void Page_PreRender(object sender, EventArgs e)
    {
        row.Text = string.Format("{0}|{1}|{2}", qu.ItemIndex, qu.StateQuery, qu.Fields["name"]);
    }
</script>
<html><head runat="server"><title>PxSmartGrid</title></head>
<body><form id="form1" runat="server">
<TallaVel:PxWebQuery ID="qu" runat="server" />
<p>row=<asp:Literal ID="row" runat="server" />=row</p>
<TallaVel:PxSmartGrid ID="sgQuery" runat="server" PxDataSourceIdName="qu" PageSize="4" VisibleFields="id;name;price" OnCreateFields="MakeFields" OnDrawCell="Cell" OnCalculatePageIndex="Calc" />
<TallaVel:PxSmartGrid ID="sgCards" runat="server" PxDataSourceIdName="qu" PageSize="2" VisibleFields="id;name" OrientationHeader="Vertical" Caption="Card {0}" />
<TallaVel:PxSmartGrid ID="sgCols" runat="server" PxDataSourceIdName="qu" PageSize="4" VisibleFields="id;name" MultiColumns="2" />
<TallaVel:PxSmartGrid ID="sgMade" runat="server" PxDataSourceIdName="qu" PageSize="1" VisibleFields="made" />
<TallaVel:PxSmartGrid ID="sgSql" runat="server" PageSize="4" />
<TallaVel:PxSmartGrid ID="sgSqlCards" runat="server" PageSize="1" OrientationHeader="Vertical" />
<asp:Button ID="btnEdit" runat="server" Text="Edit" OnClick="Act" /><asp:Button ID="btnSort" runat="server" Text="Sort" OnClick="Act" />
<p>events=<asp:Literal ID="events" runat="server" />=events</p>
</form></body></html>
