/*
 * Inserts one diary entry into the per-user Access database and reports success as a bool. It
 * builds a Jet connection from CurrentUser, runs a parameterised insert, and can optionally show a
 * message box with the outcome.
 */
using System;
using System.Windows.Forms;

namespace BelraTia
{
    class _database_AddItems
    {
        public bool AddItems(string Time, string Title, string Article, bool IsSilence)
        {
            System.Data.OleDb.OleDbConnection con = null;
            try
            {
                System.Data.OleDb.OleDbConnectionStringBuilder builder = new System.Data.OleDb.OleDbConnectionStringBuilder();
                builder.Provider = "Microsoft.Jet.OLEDB.4.0";
                // For a UserName of abc, the file is StartupPath\abc.mdb.
                builder.DataSource = Application.StartupPath + "\\" + CurrentUser.UserName + ".mdb";
                builder["Jet OLEDB:Database Password"] = CurrentUser.PassWord ?? "";
                builder["Jet OLEDB:Engine Type"] = 5;
                string conString = builder.ConnectionString;
                con = new System.Data.OleDb.OleDbConnection(conString);
                con.Open();
                System.Data.OleDb.OleDbCommand cmd = con.CreateCommand();
                // OLE DB binds each ? by position, not by name, so the three AddWithValue calls
                // must stay in the order 时间, 标题, 正文.
                cmd.CommandText = "insert into 爱日记 (时间,标题,正文) values(?,?,?)";
                // Null arguments become empty strings, so a null Time is stored as "".
                cmd.Parameters.AddWithValue("@Time", Time ?? "");
                cmd.Parameters.AddWithValue("@Title", Title ?? "");
                cmd.Parameters.AddWithValue("@Article", Article ?? "");
                cmd.ExecuteNonQuery();
                con.Close();
                if (!IsSilence) { MessageBox.Show("文章保存成功！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information); }
                return true;
            }
            catch (Exception ex)
            {
                // 时间 is the table's primary key, so inserting a Time that already exists fails
                // here and returns false.
                if (con != null) con.Close();
                // With IsSilence true, the return value is the only sign of failure.
                if (!IsSilence) { MessageBox.Show(ex.Message, "出错", MessageBoxButtons.OK, MessageBoxIcon.Error); }
                return false;
            }
        }
    }
}
