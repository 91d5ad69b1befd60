<%@ Page Language="C#" %>
<script runat="server">
    // PxWebQuery.IsValidField on table person: field f, the values v (separated by |), an optional rule added first.
    protected void Page_Load(object sender, EventArgs e)
    {
        qu.ServerName = "MySQLServer";
        qu.ConnectString = Environment.GetEnvironmentVariable("TALLAVEL_DB");
        qu.SQLSelect = "select person_id, name, born, salary, city_id from person order by person_id";
        if (Request.QueryString["utf8"] != null) qu.CharacterCode = "UTF8";
        if (Request.QueryString["rule"] != null)
            qu.AddParamValidation(Request.QueryString["f"], Request.QueryString["rule"], Request.QueryString["re"] ?? "", Convert.ToInt32(Request.QueryString["n"] ?? "0"), "");
        qu.Open();
        foreach (string v in Request.QueryString["v"].Split('|'))
            result.Text += "<li>" + qu.IsValidField(Request.QueryString["f"], v, null, PxCulture.DateFormat) + "</li>";
    }
</script>
<html><body><form id="form1" runat="server">
<TallaVel:PxWebQuery ID="qu" runat="server" />
<asp:Literal ID="result" runat="server" />
</form></body></html>
