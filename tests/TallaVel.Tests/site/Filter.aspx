<%@ Page Language="C#" %>
<%@ Import Namespace="TallaVel" %>
<%@ Import Namespace="System.Data" %>
<script runat="server">
    // PxFilterView over PxWebQuery on person: a text box on name, a list on city_id (its code list), a text box on three fields; rows= shows the rows, sql= what MonitorSQLSelect reported.
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            qu.Close(true); // PxWebQuery keeps its rows in Session: a GET starts afresh
            qu.ServerName = "MySQLServer";
            qu.ConnectString = Environment.GetEnvironmentVariable("TALLAVEL_DB");
            qu.SQLSelect = flt.OrigSQLSelect = "select person_id, name, city_id from person";
            qu.AddParamKey("city_id", "city_id", "name", "select city_id, name from city");
            qu.Open();
            flt.AddParamFilter("name", "Name");
            flt.AddParamFilter("city_id", "City", "", "(any)");
            flt.AddParamFilter("name;note;city_id", "Any");
            flt.AddParamFilterWhere(Request.QueryString["where"]);
        }
        flt.MonitorSQLSelect += delegate(object s, string sql) { HttpContext.Current.Items["sql"] += sql + ";"; };
    }

    protected void Rebuild(object sender, EventArgs e)
    {
        flt.RebuildSqlSelect("", "", "person_id > 1");
    }

    string Rows()
    {
        string s = "";
        foreach (DataRow r in qu.DataSource().Rows) s += r["name"] + "/" + r["city_id"] + ",";
        return s;
    }
</script>
<html><head runat="server"><title>PxFilterView</title></head>
<body><form id="form1" runat="server">
<TallaVel:PxWebQuery ID="qu" runat="server" />
<TallaVel:PxFilterView ID="flt" runat="server" PxDataSourceIdName="qu" />
<asp:Button ID="btnRebuild" runat="server" Text="Rebuild" OnClick="Rebuild" />
<p>rows=<%= Rows() %>=rows</p>
<p>sql=<%= HttpContext.Current.Items["sql"] %>=sql</p>
</form></body></html>
