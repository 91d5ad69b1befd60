<%@ Page Language="C#" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        if (menu.Count == 0)
        {
            menu.Add("home", "Home");
            menu.Add("products", "Products", "", "", "images/Edit.gif");
            menu.Add("phones", "Phones", "Phones.aspx", "products");
            menu.Add("nokia", "Nokia", "", "phones");
            menu.Add("about", "About");
        }
        if (Request.QueryString["mode"] != null)
            menu.ModeView = (TallaVel.PxMenu.enumModeView)Enum.Parse(typeof(TallaVel.PxMenu.enumModeView), Request.QueryString["mode"]);
        menu.FullExpand = Request.QueryString["full"] == "1";
        menu.BeforeRender += delegate
        {
            if (Request.QueryString["hide"] != null) menu.Items[menu.Items.IndexOfName(Request.QueryString["hide"])].Visible = false;
            if (Request.QueryString["off"] != null) menu.Items[menu.Items.IndexOfName(Request.QueryString["off"])].Enabled = false;
        };
        if (Request.QueryString["save"] != null)
        {
            string file = System.IO.Path.GetTempFileName();
            lblSaved.Text = menu.SaveMenuToFile(file) ? Server.HtmlEncode(System.IO.File.ReadAllText(file)) : "not saved";
            System.IO.File.Delete(file);
        }
    }
</script>
<html><head runat="server"><title>PxMenu</title></head>
<body><form id="form1" runat="server">
<TallaVel:PxMenu ID="menu" runat="server" />
<pre><asp:Literal ID="lblSaved" runat="server" /></pre>
</form></body></html>
