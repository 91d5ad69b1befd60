<%@ Page Language="C#" Culture="sk-SK" %>
<%@ Import Namespace="TallaVel" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        PxStringList list = new PxStringList();
        list.Text = "a=1;;b=2";
        System.IO.MemoryStream jpg = new System.IO.MemoryStream();
        using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(4, 4)) bmp.SaveJPG100(jpg);
        byte[] bytes = jpg.ToArray();
        lbl.Text = string.Join("|", new string[] {
            "Čaj".RemoveDiacritics(),
            "čaj".LengthUTF8Oracle() + "," + "čaj".LengthUTF16Oracle() + "," + "čaj".LengthUTF32Oracle() + "," + "čaj".LengthUTF7Oracle(),
            "17.10.2018 13:45:10".ToOnlyDate(), "17.10.2018 13:45:10".ToOnlyTime(),
            PxUtil.ByteArrayToStr(PxUtil.StrToByteArray("abc")),
            list.Count + ":" + list.Text,
            bytes[0].ToString("X2") + bytes[1].ToString("X2") });
    }
</script>
<html><body><asp:Label ID="lbl" runat="server" /></body></html>
