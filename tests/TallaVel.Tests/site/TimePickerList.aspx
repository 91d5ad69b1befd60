<%@ Page Language="C#" Culture="en-US" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        tp.SelectionChanged += delegate { lblChanged.Text = "changed"; };
        btnSet.Click += delegate { tp.SelectedValue = "8:45 AM"; };
        btnClear.Click += delegate { tp.Clear(); };
    }
    protected void Page_PreRender(object sender, EventArgs e)
    {
        lbl.Text = string.Format("[{0}|{1}|{2}|{3}]", tp.IsNull, tp.SelectedValue, tp.SelectedTimeFormatted, req.IsValid);
    }
</script>
<html><head runat="server"><title>TimePicker</title></head>
<body><form id="form1" runat="server">
<TallaVel:TimePicker ID="tp" runat="server" MinimumTime="08:00" MaximumTime="09:00" MinuteIncrement="15" NullTimeText="--" AutoPostBack="true" />
<asp:RequiredFieldValidator ID="req" runat="server" ControlToValidate="tp" Text="required" EnableClientScript="false" />
<asp:Button ID="btnSave" runat="server" Text="Save" />
<asp:Button ID="btnSet" runat="server" Text="Set" CausesValidation="false" />
<asp:Button ID="btnClear" runat="server" Text="Clear" CausesValidation="false" />
<asp:Label ID="lbl" runat="server" /> <asp:Label ID="lblChanged" runat="server" EnableViewState="false" />
</form></body></html>
