/*
 * Holds the signed-in user's name and password in static properties shared by the whole process.
 * The database classes read both on every call: UserName names the .mdb file and PassWord opens
 * it, so both must be set before any of those classes is used.
 */
using System.Windows.Forms;


namespace BelraTia
{
  public static class CurrentUser  //请求权限。
  {
     #region  UserName
        private static string username;
        public static string UserName
        {
            get
            {
               return username;
            }
            set
            {
                username = value;
            }
        }
        #endregion
        #region PassWord
        private static string password;
        public static string PassWord
        {
            get
            {
                return password;
            }
            set
            {
                password = value;
            }
        }
        #endregion
  }

}
