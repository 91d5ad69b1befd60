<%@ Page Language="C#" %>
<script runat="server">
    // PxWebQuery on table person, driven by the buttons; Show() writes the state and the current row.
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            qu.ServerName = "MySQLServer";
            qu.ConnectString = Environment.GetEnvironmentVariable("TALLAVEL_DB");
            if (Request.QueryString["odbc"] != null)
            {
                qu.ServerName = "ODBC";
                qu.ConnectString = "Driver={MariaDB Unicode};" + qu.ConnectString.Replace("User ID", "UID").Replace("Password", "PWD");
            }
            qu.SQLSelect = "select person_id, name, note, born, salary, photo from person" + (Request.QueryString["where"] ?? "") + " order by person_id";
            if (Request.QueryString["sqledit"] != null)
            {
                qu.SQLEdit = "update person set name = @name, note = @note where person_id = @person_idwhkey";
                qu.SQLInsert = "insert into person (person_id, name, note) values (@person_id, @name, @note)";
                qu.SQLDelete = "delete from person where person_id = @person_id";
            }
            if (Request.QueryString["readonly"] != null) qu.ReadOnly = true;
            if (Request.QueryString["cached"] != null) qu.Cached = true;
            if (Request.QueryString["minid"] != null) qu.AddParam("minid", "int", 0, "person_id", Convert.ToInt32(Request.QueryString["minid"]));
            if (Request.QueryString["interval"] != null) { qu.IntervalQueryRefresh = Convert.ToInt32(Request.QueryString["interval"]); qu.AutomaticRefresh = true; }
            qu.Open();
        }
        qu.BeforePost += delegate { Log("BeforePost"); };
        qu.AfterPost += delegate { Log("AfterPost"); };
        qu.BeforeCancel += delegate { Log("BeforeCancel"); };
        qu.AfterCancel += delegate { Log("AfterCancel"); };
        qu.BeforeDelete += delegate { Log("BeforeDelete"); };
        qu.AfterInsert += delegate { Log("AfterInsert"); };
    }

    void Log(string s) { events.Text += s + ";"; }

    protected void Act(object sender, EventArgs e)
    {
        string a = ((Button)sender).Text;
        if (a == "First") qu.First();
        if (a == "Prior") qu.Prior();
        if (a == "Next") qu.Next();
        if (a == "Last") qu.Last();
        if (a == "Insert") qu.Insert();
        if (a == "Edit") qu.Edit();
        if (a == "Cancel") qu.Cancel();
        if (a == "Delete") qu.Delete();
        if (a == "ReOpen") qu.ReOpen();
        if (a == "Refresh") qu.Refresh();
        if (a == "Hard") { qu.Close(true); qu.Open(); }
        if (a == "Find") qu.Find(txtValue.Text, "name");
        if (a == "FindPK") qu.FindByIdPK(txtValue.Text);
        if (a == "Wait") System.Threading.Thread.Sleep(3000);
        if (a == "FindNum") { Culture = "de-DE"; qu.Find(Convert.ToDouble(txtValue.Text), "salary"); }
        if (a == "Post")
        {
            qu.Fields["name"] = txtValue.Text;
            qu.Fields["note"] = txtNote.Text;
            qu.Fields["photo"] = PxUtil.StrToByteArray(txtNote.Text);
            qu.Post();
        }
    }

    protected void Page_PreRender(object sender, EventArgs e)
    {
        row.Text = qu.Count == 0 ? "empty" : string.Format("{0}|{1}|{2}|{3}|{4}{5}{6}", qu.ItemIndex, qu.Count, qu.StateQuery, qu.Fields["person_id"], qu.Fields["name"], qu.Eof() ? "|Eof" : "", qu.Bof() ? "|Bof" : "");
    }
</script>
<html><head runat="server"><title>PxWebQuery</title></head>
<body><form id="form1" runat="server">
<TallaVel:PxWebQuery ID="qu" runat="server" />
<asp:TextBox ID="txtValue" runat="server" /><asp:TextBox ID="txtNote" runat="server" />
<asp:Button ID="btnFirst" runat="server" Text="First" OnClick="Act" /><asp:Button ID="btnPrior" runat="server" Text="Prior" OnClick="Act" />
<asp:Button ID="btnNext" runat="server" Text="Next" OnClick="Act" /><asp:Button ID="btnLast" runat="server" Text="Last" OnClick="Act" />
<asp:Button ID="btnInsert" runat="server" Text="Insert" OnClick="Act" /><asp:Button ID="btnEdit" runat="server" Text="Edit" OnClick="Act" />
<asp:Button ID="btnPost" runat="server" Text="Post" OnClick="Act" /><asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="Act" />
<asp:Button ID="btnDelete" runat="server" Text="Delete" OnClick="Act" /><asp:Button ID="btnReOpen" runat="server" Text="ReOpen" OnClick="Act" />
<asp:Button ID="btnRefresh" runat="server" Text="Refresh" OnClick="Act" /><asp:Button ID="btnHard" runat="server" Text="Hard" OnClick="Act" />
<asp:Button ID="btnFind" runat="server" Text="Find" OnClick="Act" /><asp:Button ID="btnFindPK" runat="server" Text="FindPK" OnClick="Act" />
<asp:Button ID="btnFindNum" runat="server" Text="FindNum" OnClick="Act" /><asp:Button ID="btnWait" runat="server" Text="Wait" OnClick="Act" />
<p>row=<asp:Literal ID="row" runat="server" />=row</p>
<p>events=<asp:Literal ID="events" runat="server" />=events</p>
</form></body></html>
