/*
 * Changes the Jet database password of the current user's .mdb file. It opens the file with the
 * old password in exclusive mode and runs an ALTER DATABASE PASSWORD statement. Any failure is
 * shown in a message box, and CurrentUser keeps the old password.
 */
using System;
using System.Windows.Forms;

namespace BelraTia
{
  class _database_ChangePwd
  {
    /// <summary>
    /// Changes the database password and updates CurrentUser.PassWord only if the ALTER statement
    /// succeeds.
    /// </summary>
    public _database_ChangePwd(string OldPwd, string NewPwd)
    {
      ADODB.Connection con = null;
      try
      {
        System.Data.OleDb.OleDbConnectionStringBuilder builder = new System.Data.OleDb.OleDbConnectionStringBuilder();
        builder.Provider = "Microsoft.Jet.OLEDB.4.0";
        builder.DataSource = Application.StartupPath + "\\" + CurrentUser.UserName + ".mdb";
        builder["Jet OLEDB:Database password"] = OldPwd ?? "";
        string conString = builder.ConnectionString;
        // The new password comes first and the old one second. QuotePassword runs before any
        // connection opens, so a bad password throws into the catch without touching the file.
        string conChangePsw = "ALTER DATABASE PASSWORD " + QuotePassword(NewPwd) + " " + QuotePassword(OldPwd);
        con = new ADODB.Connection();
        // Jet needs the database open exclusively before it will change the password, so another
        // open connection to the file makes Open fail.
        con.Mode = ADODB.ConnectModeEnum.adModeShareExclusive;
        con.Open(conString, null, null, -1);

        object RecordsAffected;
        con.Execute(conChangePsw, out RecordsAffected, -1);
        con.Close();
        CurrentUser.PassWord = NewPwd;
        MessageBox.Show("新密码已经生效！", "成功", MessageBoxButtons.OK, MessageBoxIcon.Information);
      }
      catch (Exception e)
      {
        // Close is called only if Open succeeded, which leaves the connection in a non-closed
        // state.
        if (con != null && con.State != (int)ADODB.ObjectStateEnum.adStateClosed) con.Close();
        MessageBox.Show(e.Message, "出错", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    /// <summary>
    /// Wraps a password in brackets, so abc becomes [abc]; null or "" becomes the bare keyword
    /// NULL, which means no password. A ] would end the bracketed value early, so it is rejected
    /// with an ArgumentException.
    /// </summary>
    private static string QuotePassword(string pwd)
    {
      if (string.IsNullOrEmpty(pwd)) return "NULL";
      if (pwd.IndexOf(']') >= 0) throw new ArgumentException("密码不能包含字符 ]");
      return "[" + pwd + "]";
    }
  }
}
