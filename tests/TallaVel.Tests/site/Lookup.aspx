<%@ Page Language="C#" %>
<%@ Import Namespace="System.Data" %>
<script runat="server">
    // PxWebQuery qu on one row of lk_item (?id=, or the rows up to ?to=) with its code lists; the editors show them, the buttons drive qu.
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            foreach (PxWebQuery q in new PxWebQuery[] { quColor, quRegion, qu })
            {
                q.ServerName = "MySQLServer";
                q.ConnectString = Environment.GetEnvironmentVariable("TALLAVEL_DB");
            }
            quColor.SQLSelect = "select color_id, color_name from lk_color order by color_id";
            string t = Request.QueryString["table"] ?? "";  // "lk_color.": the code list's names qualified with its table
            qu.AddParamWebQuery("color_id", t + "color_id", t + "color_name", "quColor");
            quColor.Open();
            quRegion.SQLSelect = "select region_id, country_code, country_name, region_code, region_name from lk_region order by region_id";
            quRegion.Open();
            qu.SQLSelect = "select item_id, name, city_id, color_id, paint, tags, size_code, active, doc, country_code, region_code from lk_item where item_id between " + Convert.ToInt32(Request.QueryString["id"]) + " and " + Convert.ToInt32(Request.QueryString["to"] ?? Request.QueryString["id"]) + " order by item_id";
            qu.AddParamKey("city_id", "city_id", "name", "select city_id, name from city order by city_id");
            qu.AddParamCheck("active", "Y", "N", false);
            qu.AddParamCheckList("tags", "color_id", "color_name", "quColor");
            qu.AddParamRadioList("size_code", "S;M;L", Request.QueryString["sizes"] ?? "Small;Medium;Large", "Value", "Key");
            qu.AddParamLink("doclink", "name", "doc", "docs/", ".pdf");
            qu.AddParamDynamicField("label", Label);
            qu.AddParamFlyComboBox("place", "country_code;region_code", "country_code;region_code", "country_name;region_name", "country_name;region_name", "quRegion", "mvValue");
            if (Request.QueryString["palette"] != null) cmbPaint.ColorPalette = (PxColorComboBox.PxColorComboBoxPalette)Enum.Parse(typeof(PxColorComboBox.PxColorComboBoxPalette), Request.QueryString["palette"]);
            if (cmbPaint.ColorPalette == PxColorComboBox.PxColorComboBoxPalette.ColorsFromDB) qu.AddParamKey("paint", "color_name", "color_name", "select color_name from lk_color order by color_id");
            qu.Open();
            cmbColor.Filter = Request.QueryString["filter"] ?? "";
            chkTags.OnlyCheckBoxList = Request.QueryString["memo"] == null;
        }
        cmbCity.PxDataSource = qu; cmbColor.PxDataSource = qu; cmbName.PxDataSource = qu; cmbDoc.PxDataSource = qu; cmbPaint.PxDataSource = qu;
        chkTags.PxDataSource = qu; rblSize.PxDataSource = qu; rblActive.PxDataSource = qu; fly.PxDataSource = qu;
    }

    static void Label(object sender, DataRow row, bool selected, ref string value)
    {
        value = value + ":" + row["name"] + (selected ? "*" : "");
    }

    protected void Act(object sender, EventArgs e)
    {
        string a = ((Button)sender).Text;
        if (a == "Edit") qu.Edit();
        if (a == "Insert") qu.Insert();
        if (a == "Post") qu.Post();
        if (a == "Next") qu.Next();
        if (a == "Cancel") qu.Cancel();
        if (a == "Refresh") { quColor.ReOpen(); cmbColor.Refresh(); }
    }

    protected void Page_PreRenderComplete(object sender, EventArgs e)
    {
        DataRow r = qu.Fields;
        row.Text = string.Format("{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}", qu.StateQuery, r["city_id"], qu.FieldsID["city_id"], r["color_id"], r["paint"], r["tags"], r["size_code"], r["country_code"], r["region_code"]);
        DataTable vt = qu.VirtualTable;
        vtrow.Text = HttpUtility.HtmlEncode(string.Join("|", Array.ConvertAll(vt.Rows[qu.ItemIndex].ItemArray, Convert.ToString)));
        codes.Text = HttpUtility.HtmlEncode(string.Join(",", qu.GetListFromParamKey("city_id")) + "|" + qu.GetValueFromStructKey("color_id", "lk_color.color_id", "2", "color_name")
            + "|" + qu.GetKeyFromParamCheck("active", false) + "|" + qu.GetValueFromParamCheck("active", Convert.ToString(r["active"]))
            + "|" + qu.GetValueFromParamLinkForGrid("doclink", Convert.ToString(r["doclink"])) + "|" + qu.GetValueFromParamDynamicFieldForGrid("label", Convert.ToString(r["item_id"])));
        colors.Text = cmbPaint.SelectedColorName + "|" + cmbPaint.SelectedColorHexValue;
        if (Request.QueryString["late"] != null) cmbPaint.ButtonText = cmbCity.ButtonText = chkTags.ButtonText = rblActive.ButtonText = "Late"; // buttons turned on after the lists built their children
    }
</script>
<html><head runat="server"><title>Lookups</title></head>
<body><form id="form1" runat="server">
<TallaVel:PxWebQuery ID="quColor" runat="server" /><TallaVel:PxWebQuery ID="quRegion" runat="server" /><TallaVel:PxWebQuery ID="qu" runat="server" />
<TallaVel:PxComboBox ID="cmbCity" runat="server" FieldName="city_id" ChooseValueText="(choose)" />
<TallaVel:PxComboBox ID="cmbColor" runat="server" FieldName="color_id" ChooseValueText="(choose)" />
<TallaVel:PxComboBox ID="cmbName" runat="server" FieldName="name"><asp:ListItem>Chair</asp:ListItem><asp:ListItem>Table</asp:ListItem></TallaVel:PxComboBox>
<TallaVel:PxComboBox ID="cmbDoc" runat="server" FieldName="doc" />
<TallaVel:PxColorComboBox ID="cmbPaint" runat="server" FieldName="paint" ChooseValueText="(choose)" />
<TallaVel:PxCheckBoxList ID="chkTags" runat="server" FieldName="tags" AddTableRow="true" />
<TallaVel:PxRadioButtonList ID="rblSize" runat="server" FieldName="size_code" ThreeState="true" />
<TallaVel:PxRadioButtonList ID="rblActive" runat="server" FieldName="active"><asp:ListItem Text="Yes" Value="Y" /><asp:ListItem Text="No" Value="N" /></TallaVel:PxRadioButtonList>
<TallaVel:PxFlyComboBox ID="fly" runat="server" FieldName="place" ChooseValueText="(choose)" />
<asp:Button ID="btnEdit" runat="server" Text="Edit" OnClick="Act" /><asp:Button ID="btnInsert" runat="server" Text="Insert" OnClick="Act" />
<asp:Button ID="btnPost" runat="server" Text="Post" OnClick="Act" /><asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="Act" />
<asp:Button ID="btnRefresh" runat="server" Text="Refresh" OnClick="Act" /><asp:Button ID="btnNext" runat="server" Text="Next" OnClick="Act" /><asp:Button ID="btnShow" runat="server" Text="Show" />
<p>row=<asp:Literal ID="row" runat="server" />=row</p>
<p>vt=<asp:Literal ID="vtrow" runat="server" />=vt</p>
<p>codes=<asp:Literal ID="codes" runat="server" />=codes</p>
<p>colors=<asp:Literal ID="colors" runat="server" />=colors</p>
</form></body></html>
