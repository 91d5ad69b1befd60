/*
 * Templates for the super grid: each column cell gets one CheckBox, and the footer gets an
 * "Unselect" LinkButton.
 */
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web.UI.HtmlControls;


namespace TallaVel
{
    public class PxSuperGridColumnTemplate : ITemplate
    {
        public void InstantiateIn(Control container)
        {
            CheckBox lc = new CheckBox();
            container.Controls.Add(lc);
        }
    }
    public class PxSuperGridFooterTemplate : ITemplate
    {
        public void InstantiateIn(Control container)
        {
            LinkButton lnkUnselect = new LinkButton();
            lnkUnselect.Text = "Unselect";
            // A fixed ID lets code find this link inside the footer container.
            lnkUnselect.ID = "lnkUnselect";
            container.Controls.Add(lnkUnselect);
        }
    }
}
