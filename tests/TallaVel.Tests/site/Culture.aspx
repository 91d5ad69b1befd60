<%@ Page Language="C#" %>
<%@ Import Namespace="TallaVel" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        // ?show: the culture of a request that sets none; ?keep: leaves de-DE set
        if (Request.QueryString["show"] != null) { result.Text = PxCulture.CurrentCulture.Name; return; }
        System.Globalization.CultureInfo old = PxCulture.CurrentCulture;
        PxCulture.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        result.Text = System.Threading.Thread.CurrentThread.CurrentCulture.Name + "|" + PxCulture.GetText("sChooseValue") + "|" + PxCulture.DateFormat + "|" + PxCulture.GetText("sValidToLengthString");
        if (Request.QueryString["keep"] == null) PxCulture.CurrentCulture = old;
    }
</script>
<html><body><form id="form1" runat="server"><asp:Literal ID="result" runat="server" /></form></body></html>
