<%@ Page Language="C#" MasterPageFile="~/Grid.master" %>
<%@ Import Namespace="System.Data" %>
<script runat="server">
    // In a master page's content: a PxSuperGrid over a PxWebQuery with a check field, a PxSuperGrid over a plain DataTable,
    // and a PxSmartGrid of the id sgSql (as on SmartGrid.aspx) whose SQL returns no rows.
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!qu.Active)
        {
            qu.ServerName = "MySQLServer";
            qu.ConnectString = Environment.GetEnvironmentVariable("TALLAVEL_DB");
            qu.SQLSelect = "select id, name, active from gadget order by id";
            qu.AddParamCheck("active", "Y", "N", false);
            qu.Open();
            grid.PxVisibleButtons = "E";
        }
        grid.PxDataSource = qu;
        DataTable t = new DataTable();
        t.Columns.Add("n", typeof(int));
        for (int i = 1; i <= 12; i++) t.Rows.Add(i);
        plain.DataSource = t;
        plain.DataBind();
        sgSql.ConnectString = Environment.GetEnvironmentVariable("TALLAVEL_DB");
        sgSql.SQLSelect = "select name from gadget where id < 0";
    }
</script>
<asp:Content ContentPlaceHolderID="main" runat="server">
<TallaVel:PxWebQuery ID="qu" runat="server" />
<TallaVel:PxSuperGrid ID="grid" runat="server" />
<TallaVel:PxSuperGrid ID="plain" runat="server" AutoGenerateColumns="true" AllowPaging="true" PageSize="5" />
<TallaVel:PxSmartGrid ID="sgSql" runat="server" PageSize="2" />
</asp:Content>
