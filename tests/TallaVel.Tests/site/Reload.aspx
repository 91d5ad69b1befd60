<%@ Page Language="C#" %>
<script runat="server">
    // PxWebQuery qu on lk_item rows ?id..?to with a PxCheckBoxList, two PxRadioButtonLists and a PxSuperGrid bound to it,
    // a PxGreatRepeater on quContact; Reload closes both queries with Close(true), which keeps their SQL,
    // and opens them again with the same parameters.
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            foreach (PxWebQuery q in new PxWebQuery[] { quColor, qu, quContact })
            {
                q.ServerName = "MySQLServer";
                q.ConnectString = Environment.GetEnvironmentVariable("TALLAVEL_DB");
            }
            quColor.SQLSelect = "select color_id, color_name from lk_color order by color_id";
            quColor.Open();
            qu.SQLSelect = "select item_id, name, tags, size_code, active from lk_item where item_id between " + Convert.ToInt32(Request.QueryString["id"]) + " and " + Convert.ToInt32(Request.QueryString["to"]) + " order by item_id";
            quContact.SQLSelect = "select * from contact order by contact_id";
            OpenQueries();
        }
        chkTags.PxDataSource = qu; rblSize.PxDataSource = qu; rblActive.PxDataSource = qu; grid.PxDataSource = qu; rep.PxDataSource = quContact;
        btnNext.Click += delegate { qu.Next(); quContact.Next(); };
        btnReload.Click += delegate { qu.Close(true); quContact.Close(true); OpenQueries(); };
    }

    void OpenQueries()
    {
        qu.AddParamCheckList("tags", "color_id", "color_name", "quColor");
        qu.AddParamRadioList("size_code", "S;M;L", "Small;Medium;Large", "Value", "Key");
        qu.Open();
        quContact.PK_Name = "contact_id";
        quContact.AddParamGreatWebQuery("contacts", "phone1;", "<phone1>", 3, "mvValue");
        quContact.Open();
    }
</script>
<html><head runat="server"><title>Reload</title></head>
<body><form id="form1" runat="server">
<TallaVel:PxWebQuery ID="quColor" runat="server" /><TallaVel:PxWebQuery ID="qu" runat="server" /><TallaVel:PxWebQuery ID="quContact" runat="server" />
<TallaVel:PxCheckBoxList ID="chkTags" runat="server" FieldName="tags" />
<TallaVel:PxRadioButtonList ID="rblSize" runat="server" FieldName="size_code" />
<TallaVel:PxRadioButtonList ID="rblActive" runat="server" FieldName="active"><asp:ListItem Text="Yes" Value="Y" /><asp:ListItem Text="No" Value="N" /></TallaVel:PxRadioButtonList>
<TallaVel:PxSuperGrid ID="grid" runat="server" />
<TallaVel:PxGreatRepeater ID="rep" runat="server" FieldName="contacts" />
<asp:Button ID="btnNext" runat="server" Text="Next" /><asp:Button ID="btnReload" runat="server" Text="Reload" />
</form></body></html>
