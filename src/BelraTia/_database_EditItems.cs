/*
 * Rewrites the title and body of the diary entry whose 时间 equals OldTime. The time itself never
 * changes, since it is the key that finds the row. It returns true if the update statement ran,
 * and optionally reports the result in a message box.
 */
using System;
using System.Windows.Forms;

namespace BelraTia
{
    class _database_EditItems
    {
        public bool EditItems(string OldTime, string Title, string Article, bool IsSilence)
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
                // The placeholders are bound by position: the two SET values come first, then the
                // WHERE key.
                cmd.CommandText = "update 爱日记 set 标题=?,正文=? where 时间=?";
                // The order Title, Article, OldTime must match the ? order above; swapping the
                // calls would write the time into 标题 and search by the title.
                cmd.Parameters.AddWithValue("@Title", Title ?? "");
                cmd.Parameters.AddWithValue("@Article", Article ?? "");
                cmd.Parameters.AddWithValue("@OldTime", OldTime ?? "");
                // If no row has OldTime, zero rows change, yet the method still returns true and,
                // unless silent, shows the saved message.
                cmd.ExecuteNonQuery();
                con.Close();
                if (IsSilence == false) { MessageBox.Show("文章保存成功！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information); }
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
