using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TallaVel
{
	// read-only caption and text in the table layout of PxEdit (PxGreatRepeater shows its values in browse)
	public class PxLabel : Label
	{
		public bool AddTableRow = false;
		public bool TableBegin = false; //tworzy tabele <table> + wiersz <tr> + <td>
		public bool TableEnd = false;    //dodaje  </td></tr> <tr> + <td>, wiersz po kontorolce bedzie w komorce tabeli 

		public PxLabel()
		{
		}

		public string Caption
		{
			get
			{
				string szCaption = (string)ViewState["Caption"];
				return szCaption == null ? String.Empty : szCaption;
			}
			set
			{
				ViewState["Caption"] = value;
			}
		}

		protected override void Render(HtmlTextWriter writer)
		{
			Label fLabel = new Label();
			fLabel.Text = Caption + "&nbsp;&nbsp";
			if (!string.IsNullOrEmpty(this.CssClass)) fLabel.CssClass = this.CssClass + "-label";

			if (AddTableRow)
			{
				if (TableBegin)
					writer.Write("<table><tr><td align=left style='width:180px; vertical-align:middle'>");
				else
					writer.Write("<tr><td align=left>");
				fLabel.RenderControl(writer);
				writer.Write("<td style='vertical-align:middle'>");
				base.Render(writer);
				writer.Write("<td><td>");
				if (TableEnd) writer.Write("</table>");
			}
			else
			{
				fLabel.RenderControl(writer);
				base.Render(writer);
			}
		}
	}
}
