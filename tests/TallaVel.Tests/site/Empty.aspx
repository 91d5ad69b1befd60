<%@ Page Language="C#" %>
<script runat="server">
    // Queries with no rows yet (the rows named 'First'): qu on lk_item with its lookup editors, quContact on contact with its repeater; Insert and Post enter the first record of both.
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            foreach (PxWebQuery q in new PxWebQuery[] { quColor, quRegion, quCity, qu, quContact })
            {
                q.ServerName = "MySQLServer";
                q.ConnectString = Environment.GetEnvironmentVariable("TALLAVEL_DB");
            }
            quColor.SQLSelect = "select color_id, color_name from lk_color order by color_id";
            quColor.Open();
            quRegion.SQLSelect = "select region_id, country_code, country_name, region_code, region_name from lk_region order by region_id";
            quRegion.Open();
            quCity.SQLSelect = "select city_id, name from city";
            quCity.PK_Name = "city_id";
            quCity.Open();
            qu.SQLSelect = "select item_id, name, color_id, paint, country_code, region_code from lk_item where name = 'First'";
            qu.PK_Name = "item_id";
            qu.AddParamWebQuery("color_id", "color_id", "color_name", "quColor");
            qu.AddParamFlyComboBox("place", "country_code;region_code", "country_code;region_code", "country_name;region_name", "country_name;region_name", "quRegion", "mvValue");
            if (Request.QueryString["db"] != null) cmbPaint.ColorPalette = PxColorComboBox.PxColorComboBoxPalette.ColorsFromDB; // with no code list of paint: no colours
            qu.Open();
            quContact.SQLSelect = "select * from contact where name = 'First'";
            quContact.PK_Name = "contact_id";
            quContact.AddParamWebQuery("city1", "city_id", "name", "quCity");
            quContact.AddParamFlyComboBox("place1", "town1", "city_id", "name", "name", "quCity", "mvValue");
            quContact.AddParamGreatWebQuery("contacts", "phone1;city1;place1;", "<phone1> <city1>", 1, "mvValue");
            quContact.Open();
        }
        edName.PxDataSource = qu; cmbColor.PxDataSource = qu; cmbPaint.PxDataSource = qu; fly.PxDataSource = qu;
        edContact.PxDataSource = quContact; rep.PxDataSource = quContact;
    }

    protected void Act(object sender, EventArgs e)
    {
        string a = ((Button)sender).Text;
        if (a == "Insert") { qu.Insert(); quContact.Insert(); }
        if (a == "Post") { qu.Post(); quContact.Post(); }
    }
</script>
<html><head runat="server"><title>Empty queries</title></head>
<body><form id="form1" runat="server">
<TallaVel:PxWebQuery ID="quColor" runat="server" /><TallaVel:PxWebQuery ID="quRegion" runat="server" /><TallaVel:PxWebQuery ID="quCity" runat="server" />
<TallaVel:PxWebQuery ID="qu" runat="server" /><TallaVel:PxWebQuery ID="quContact" runat="server" />
<TallaVel:PxEdit ID="edName" runat="server" FieldName="name" />
<TallaVel:PxComboBox ID="cmbColor" runat="server" FieldName="color_id" ChooseValueText="(choose)" />
<TallaVel:PxColorComboBox ID="cmbPaint" runat="server" FieldName="paint" ColorPalette="WebSafeColors" ChooseValueText="(choose)" />
<TallaVel:PxFlyComboBox ID="fly" runat="server" FieldName="place" ChooseValueText="(choose)" />
<TallaVel:PxEdit ID="edContact" runat="server" FieldName="name" />
<TallaVel:PxGreatRepeater ID="rep" runat="server" FieldName="contacts" />
<asp:Button ID="btnInsert" runat="server" Text="Insert" OnClick="Act" /><asp:Button ID="btnPost" runat="server" Text="Post" OnClick="Act" />
</form></body></html>
