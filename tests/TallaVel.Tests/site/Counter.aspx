<%@ Page Language="C#" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        TallaVel.PxCounter counter = new TallaVel.PxCounter();
        counter.Value = int.Parse(Request.QueryString["value"]);
        counter.MaxNumOfDisplay = 5;
        img.Src = "data:image/png;base64," + Convert.ToBase64String(counter.GetImageCounter());
    }
</script>
<html><body><img id="img" runat="server" alt="counter" /></body></html>
