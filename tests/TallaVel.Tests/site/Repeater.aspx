<%@ Page Language="C#" %>
<%@ Import Namespace="TallaVel" %>
<script runat="server">
    // PxGreatRepeater over a contact's numbered fields: phone (PxEdit), city (PxComboBox), met (PxJSDatePicker), place (PxFlyComboBox of town).
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            foreach (PxWebQuery q in new PxWebQuery[] { quCity, qu })
            {
                q.ServerName = "MySQLServer";
                q.ConnectString = Environment.GetEnvironmentVariable("TALLAVEL_DB");
            }
            quCity.SQLSelect = "select city_id, name from city";
            quCity.PK_Name = "city_id";
            quCity.Open();
            qu.SQLSelect = "select * from contact where contact_id >= " + int.Parse(Request.QueryString["id"]) + " order by contact_id";
            qu.PK_Name = "contact_id";
            for (int i = 1; i <= 3; i++)
            {
                qu.AddParamWebQuery("city" + i, "city_id", "name", "quCity");
                qu.AddParamFlyComboBox("place" + i, "town" + i, "city_id", "name", "name", "quCity", "mvValue");
            }
            if (Request.QueryString["valid"] != null) qu.AddParamValidation(Request.QueryString["valid"], "vtIsNotNull");
            qu.AddParamGreatWebQuery("contacts", "phone1;city1;met1;place1;", "<phone1> <city1>", 3, "mvValue");
            qu.Open();
        }
        rep.PxDataSource = qu;
        btnEdit.Click += delegate { qu.Edit(); };
        btnPost.Click += delegate { qu.Post(); };
        btnNext.Click += delegate { qu.Next(); };
        btnValue.Click += delegate { lblValue.Text = rep.GetValue("phone1", 1) + "|" + rep.GetValue("place1;name", 0); };
    }
</script>
<html><head runat="server"><title>PxGreatRepeater</title></head>
<body><form id="form1" runat="server">
<TallaVel:PxWebQuery ID="quCity" runat="server" />
<TallaVel:PxWebQuery ID="qu" runat="server" />
<TallaVel:PxGreatRepeater ID="rep" runat="server" FieldName="contacts" DateFormat="dd.MM.yyyy" />
<asp:Button ID="btnEdit" runat="server" Text="Edit" />
<asp:Button ID="btnPost" runat="server" Text="Post" />
<asp:Button ID="btnNext" runat="server" Text="Next" />
<asp:Button ID="btnValue" runat="server" Text="Value" />
<p>value=<asp:Label ID="lblValue" runat="server" />=value</p>
</form></body></html>
