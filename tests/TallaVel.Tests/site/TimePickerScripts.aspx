<%@ Page Language="C#" Culture="en-US" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        tp.RenderJavaScript = (ResourceLocationType)Enum.Parse(typeof(ResourceLocationType), Request["mode"] ?? "Embedded");
        if (Request["culture"] != null) System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo(Request["culture"]);
    }
</script>
<html><head runat="server"><title>TimePicker scripts</title>
<script type="text/javascript">
    function changed(picker, time) { document.title = picker.clientID + " changed to " + time; }
</script></head>
<body><form id="form1" runat="server">
<TallaVel:TimePicker ID="tp" runat="server" MinimumTime="08:00" MinuteIncrement="15" ResourcePath="~/scripts/" OnClientSelectionChanged="changed" />
</form></body></html>
