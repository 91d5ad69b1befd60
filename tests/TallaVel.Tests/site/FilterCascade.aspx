<%@ Page Language="C#" %>
<%@ Import Namespace="TallaVel" %>
<%@ Import Namespace="System.Data" %>
<script runat="server">
    // PxFilterView with a parent field: shops (qu) by the region of their town (quTown, code list of town_id), region1 being a numbered field of the town; ?fly=1 adds a fly combo of the town.
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            foreach (PxWebQuery q in new PxWebQuery[] { quTown, qu })
            {
                q.ServerName = "MySQLServer";
                q.ConnectString = Environment.GetEnvironmentVariable("TALLAVEL_DB");
            }
            quTown.SQLSelect = "select town_id, name, note1, region1 from flt_town";
            quTown.AddParamKey("region1", "region_id", "name", "select region_id, name from flt_region");
            quTown.AddParamGreatWebQuery("regions", "note1;region1;", "<note1> <region1>", 1, "mvValue");
            quTown.Open();
            qu.SQLSelect = flt.OrigSQLSelect = "select shop_id, name, town_id from flt_shop";
            qu.AddParamWebQuery("town_id", "town_id", "name", "quTown");
            if (Request.QueryString["fly"] != null) qu.AddParamFlyComboBox("place", "town_id", "town_id", "name", "name", "quTown", "mvValue");
            qu.Open();
            flt.AddParamFilter("town_id", "Region", "region1");
            if (Request.QueryString["fly"] != null) flt.AddParamFilter("place", "Town");
        }
        flt.MonitorSQLSelect += delegate(object s, string sql) { HttpContext.Current.Items["sql"] += sql + ";"; };
    }

    string Rows()
    {
        string s = "";
        foreach (DataRow r in qu.DataSource().Rows) s += r["name"] + ",";
        return s;
    }
</script>
<html><head runat="server"><title>PxFilterView cascade</title></head>
<body><form id="form1" runat="server">
<TallaVel:PxWebQuery ID="quTown" runat="server" />
<TallaVel:PxWebQuery ID="qu" runat="server" />
<TallaVel:PxFilterView ID="flt" runat="server" PxDataSourceIdName="qu" />
<p>rows=<%= Rows() %>=rows</p>
<p>sql=<%= HttpContext.Current.Items["sql"] %>=sql</p>
</form></body></html>
