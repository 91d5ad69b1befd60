<%@ Page Language="C#" %>
<%@ Import Namespace="TallaVel" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        System.Globalization.CultureInfo old = PxCulture.CurrentCulture;
        PxCulture.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        result.Text = System.Threading.Thread.CurrentThread.CurrentCulture.Name + "|" + PxCulture.GetText("sChooseValue") + "|" + PxCulture.DateFormat + "|" + PxCulture.GetText("sValidToLengthString");
        PxCulture.CurrentCulture = old;
    }
</script>
<html><body><form id="form1" runat="server"><asp:Literal ID="result" runat="server" /></form></body></html>
