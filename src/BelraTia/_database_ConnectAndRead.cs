/*
 * Loads every diary entry from the current user's database when constructed. Each row becomes a
 * three-string array (time, title, body) in ArrayInfo, and CommandDone tells the caller whether
 * the load completed. On failure the error is shown in a message box, and ArrayInfo may still hold
 * the rows read before the error.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace BelraTia
{
   class _database_ConnectAndRead
   {
     /// <summary>
     /// Each element is a string[3] ordered 时间, 标题, 正文. Callers must cast elements back to
     /// string[].
     /// </summary>
     public System.Collections.ArrayList ArrayInfo = new System.Collections.ArrayList();
     public bool CommandDone;
     public _database_ConnectAndRead()
     {
       System.Data.OleDb.OleDbConnection con = null;
       System.Data.OleDb.OleDbDataReader rd = null;
       try
       {
         System.Data.OleDb.OleDbConnectionStringBuilder builder = new System.Data.OleDb.OleDbConnectionStringBuilder();
         builder.Provider = "Microsoft.Jet.OLEDB.4.0";
         builder.DataSource = Application.StartupPath + @"\" + CurrentUser.UserName + ".mdb";
         builder["Jet OLEDB:Database Password"] = CurrentUser.PassWord ?? "";
         builder["Jet OLEDB:Engine Type"] = 5;
         string conString = builder.ConnectionString;
         con = new System.Data.OleDb.OleDbConnection(conString);
         con.Open();
         System.Data.OleDb.OleDbCommand cmd = con.CreateCommand();
         // The query has no ORDER BY, so row order is not fixed by the query.
         cmd.CommandText = "select 时间,标题,正文 from 爱日记";
         rd = cmd.ExecuteReader();
         while (rd.Read())
         {
           // Convert.ToString turns a DBNull column value into "", so no element is ever null.
           string[] Info = new string[] { System.Convert.ToString(rd["时间"]), System.Convert.ToString(rd["标题"]), System.Convert.ToString(rd["正文"]) };
            ArrayInfo.Add(Info);
         }
         rd.Close();
         con.Close();
         // Set only after all rows are read and both objects are closed; callers should check it
         // before trusting ArrayInfo.
         CommandDone = true;
       }
       catch(Exception ex)
       {
         if (rd != null) rd.Close();
         if (con != null) con.Close();
         MessageBox.Show(ex.Message, "出错", MessageBoxButtons.OK, MessageBoxIcon.Error);
         CommandDone = false;
       }
     }
   }
}
