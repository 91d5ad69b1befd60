/*
 * Declares PxLoginData, an internal class made only of public string fields, with no methods.
 */
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Security.Cryptography;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.Security;


namespace TallaVel
{
  #region Login

  /// <summary>
  /// Every field starts as an empty string rather than null, so code reading them can compare or
  /// join them without null checks.
  /// </summary>
  internal class PxLoginData
  {
    public string LoginFormName = string.Empty;
    public string FirstFormAfterLogin = string.Empty;
    public string LoginName = string.Empty;
    public string Passwd = string.Empty;
    public string GroupUsers = string.Empty;
    public string GroupUsers_2 = string.Empty;
    public string IDUser = string.Empty;
    public string UserName = string.Empty;
    public string ErrorMessage = string.Empty;
  }

  #endregion
}
