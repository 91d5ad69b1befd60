using System.ComponentModel;

namespace TallaVel
{
	// design-time converter of a URL string property (PxRadioButton.PostBackUrl)
	public class NavigateUrlConverter : StringConverter
	{
	}
}
