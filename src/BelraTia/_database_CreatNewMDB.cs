/*
 * Creates a new password-protected .mdb file named after CurrentUser.UserName and defines its
 * single diary table. The 时间 column is the primary key, and the other classes rely on it to match
 * a row. It uses ADOX to create the file and define the table, over an ADODB connection to the
 * same file. Errors are reported in a message box and not rethrown, so callers cannot tell whether
 * creation succeeded.
 */
using System;
using System.Windows.Forms;

namespace BelraTia
{
  class _database_CreatNewMDB
  {
    public _database_CreatNewMDB()
    {
      System.Data.OleDb.OleDbConnectionStringBuilder builder = new System.Data.OleDb.OleDbConnectionStringBuilder();
      builder.Provider = "Microsoft.Jet.OLEDB.4.0";
      builder.DataSource = Application.StartupPath + "\\" + CurrentUser.UserName + ".mdb";
      // The password is set at creation, so the later reads and writes must supply the same
      // CurrentUser.PassWord.
      builder["Jet OLEDB:Database Password"] = CurrentUser.PassWord ?? "";
      builder["Jet OLEDB:Engine Type"] = 5;
      string conString = builder.ConnectionString;
      ADOX.Catalog cat = new ADOX.Catalog();
      ADODB.Connection con = null;
      try
      {
        // Create fails if a file with this name already exists, and control then goes to the
        // catch.
        cat.Create(conString);    //创建好以后，此库没有任何用户表。

        con = new ADODB.Connection();
        con.Open(conString, null, null, -1);

        cat.ActiveConnection = con;  //激活这个 Catalog 对象，下面用这个Catalog对象新建用户表。

          ADOX.Table tbl = new ADOX.Table();        //新建一个用户表。
          tbl.Name = "爱日记";

          ADOX.Column col = new ADOX.Column();
     
          col.ParentCatalog = cat;         //连接上面创建的 Catalog 对象
          col.Type = ADOX.DataTypeEnum.adVarWChar;
          col.Name = "时间";
          // A defined size of 0 leaves the column length to the provider default.
          tbl.Columns.Append(col, ADOX.DataTypeEnum.adVarWChar, 0);
          // Making 时间 the primary key means each time string can identify at most one row;
          // AddItems, EditItems and DeleteItems depend on this.
          tbl.Keys.Append("PrimaryKey", ADOX.KeyTypeEnum.adKeyPrimary, "时间", "", "");   //定义主键

          tbl.Columns.Append("标题", ADOX.DataTypeEnum.adVarWChar, 0);
          // The body is a long text column, so it is not held to the size limit of the two
          // variable-length columns.
          tbl.Columns.Append("正文", ADOX.DataTypeEnum.adLongVarWChar, 0);

          cat.Tables.Append(tbl);      //添加到库中
          tbl = null;
          cat = null;
          System.Windows.Forms.Application.DoEvents();

        con.Close();
      }
      catch (Exception e)
      {
        if (con != null && con.State != (int)ADODB.ObjectStateEnum.adStateClosed) con.Close();
        MessageBox.Show(e.Message, "出错", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }
  }
}
