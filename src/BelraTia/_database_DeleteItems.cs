/*
 * Deletes the diary entry whose 时间 equals OldTime from the current user's database. It returns
 * true if the statement ran, and optionally shows a message box with the result.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace BelraTia
{
    class _database_DeleteItems
    {
        public bool DeleteItems(string OldTime, bool IsSilence)
        {
            System.Data.OleDb.OleDbConnection con = null;
            try
            {
                System.Data.OleDb.OleDbConnectionStringBuilder builder = new System.Data.OleDb.OleDbConnectionStringBuilder();
                builder.Provider = "Microsoft.Jet.OLEDB.4.0";
                builder.DataSource = Application.StartupPath + "\\" + CurrentUser.UserName + ".mdb";
                builder["Jet OLEDB:Database Password"] = CurrentUser.PassWord ?? "";
                builder["Jet OLEDB:Engine Type"] = 5;
                string conString = builder.ConnectionString;

                con = new System.Data.OleDb.OleDbConnection(conString);
                con.Open();
                System.Data.OleDb.OleDbCommand cmd = con.CreateCommand();
                // Because 时间 is the primary key, this removes at most one row.
                cmd.CommandText = "delete from 爱日记 where 时间=?";
                // A null OldTime becomes "", so it can match only a row whose time is empty.
                cmd.Parameters.AddWithValue("@OldTime", OldTime ?? "");
                // Matching no row is not an error: zero rows are affected, the method still
                // returns true, and the success message still shows.
                cmd.ExecuteNonQuery();
                con.Close();
                if (IsSilence == false) { MessageBox.Show("文章删除成功！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information); }
                return true;
            }
            catch (Exception ex)
            {
                if (con != null) con.Close();
                if (IsSilence == false) { MessageBox.Show(ex.Message, "出错", MessageBoxButtons.OK, MessageBoxIcon.Error); }
                return false;
            }
        }
    }
}
