<%@ Page Language="C#" %>
<script runat="server">
    // PxSuperGrid over a PxWebQuery on table gadget (city names from a second query), a PxDbNavigator on the same query;
    // the grid's settings come from the query string of the first GET.
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            if (!qu.Active)
            {
                foreach (PxWebQuery q in new PxWebQuery[] { quCity, qu })
                {
                    q.ServerName = "MySQLServer";
                    q.ConnectString = Environment.GetEnvironmentVariable("TALLAVEL_DB");
                }
                quCity.SQLSelect = "select city_id, name from city";
                quCity.Open();
                qu.SQLSelect = "select id, name, made, price, id_city, active from gadget order by id";
                qu.AddParamWebQuery("id_city", "city_id", "name", quCity);
                qu.AddParamCheck("active", "Y", "N", false);
                if (Request.QueryString["valid"] != null) qu.AddParamValidation("id_city", "vtIsNotNull");
                if (Request.QueryString["link"] != null) qu.AddParamLink("doclink", "name", "id", "docs/", ".pdf");
                qu.Open();
            }
            grid.PxVisibleButtons = Request.QueryString["buttons"] ?? "SEDI";
            grid.VisibleFields = Request.QueryString["fields"] ?? "";
            grid.PxEditFormName = Request.QueryString["form"] ?? "";
            grid.PxInfoFormName = "Info.aspx";
            grid.RowSelectFilter = Request.QueryString["filter"] ?? "";
            grid.DateFormat = "dd.MM.yyyy";
            grid.Header["name"].Text = "Gadget";
            PxSuperGridHeaderProp price = new PxSuperGridHeaderProp();
            price.NoSort = true;
            grid.Header["price"] = price;
            foreach (string c in (Request.QueryString["ro"] ?? "").Split(',')) if (c != "") grid.Header[c].ReadOnly = true;
            Session["multi"] = Request.QueryString["multi"];
        }
        grid.AllowMultiSelect = grid.AllowMultiSelectFooter = Session["multi"] != null;
        grid.ExSelectedIndexChanged += delegate { events.Text += "Selected;"; };
        grid.ItemCommand += delegate(object s, DataGridCommandEventArgs a) { commands.Text += a.CommandName + ";"; };
        grid.PxDataSource = qu;
    }

    protected void Act(object sender, EventArgs e)
    {
        foreach (DataGridItem item in grid.SelectedItems) events.Text += ((Label)item.FindControl("id")).Text + ",";
    }

    protected void Page_PreRender(object sender, EventArgs e)
    {
        row.Text = string.Format("{0}|{1}|{2}", qu.ItemIndex, qu.StateQuery, qu.Fields["name"]);
    }
</script>
<html><head runat="server"><title>PxSuperGrid</title></head>
<body><form id="form1" runat="server">
<TallaVel:PxWebQuery ID="quCity" runat="server" />
<TallaVel:PxWebQuery ID="qu" runat="server" />
<TallaVel:PxDbNavigator ID="nav" runat="server" PxDataSourceIdName="qu" PxVisibleButtons="FRNLEPC" />
<TallaVel:PxSuperGrid ID="grid" runat="server" SelectedItemStyle-BackColor="Yellow" />
<asp:Button ID="btnSelected" runat="server" Text="Selected" OnClick="Act" />
<p>row=<asp:Literal ID="row" runat="server" />=row</p>
<p>events=<asp:Literal ID="events" runat="server" />=events</p>
<p>commands=<asp:Literal ID="commands" runat="server" EnableViewState="false" />=commands</p>
</form></body></html>
