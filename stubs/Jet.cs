// Stand-in for the Jet engine, which is Windows-only: the members of System.Data.OleDb, ADODB and
// ADOX that the diary calls. A .mdb file here is a SQLite database (Mono.Data.Sqlite) whose table
// MSysPassword holds the database password.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Jet
{
  static class JetFile
  {
    /// <summary>Opens the file that the OLE DB connection string names, or creates it.</summary>
    public static SqliteConnection Open(string conString, bool create)
    {
      DbConnectionStringBuilder b = new DbConnectionStringBuilder { ConnectionString = conString };
      string path = Convert.ToString(b["Data Source"]).Replace('\\', Path.DirectorySeparatorChar);
      string pwd = b.ContainsKey("Jet OLEDB:Database Password") ? Convert.ToString(b["Jet OLEDB:Database Password"]) : "";
      if (create == File.Exists(path))
        throw new IOException((create ? "File already exists: " : "Could not find file: ") + path);
      SqliteConnection con = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path }.ConnectionString);
      con.Open();
      if (create)
        Execute(con, "create table MSysPassword (pwd text); insert into MSysPassword values (?)", pwd);
      else if (pwd != StoredPassword(con))
      {
        con.Close();
        throw new UnauthorizedAccessException("Not a valid password.");
      }
      return con;
    }

    public static string StoredPassword(SqliteConnection con)
    {
      using (SqliteCommand cmd = new SqliteCommand("select pwd from MSysPassword", con))
        return Convert.ToString(cmd.ExecuteScalar());
    }

    /// <summary>A command whose ? placeholders take the values in order.</summary>
    public static SqliteCommand Command(SqliteConnection con, string sql, params object[] values)
    {
      SqliteCommand cmd = new SqliteCommand(sql, con);
      foreach (object v in values) cmd.Parameters.Add(new SqliteParameter { Value = v });
      return cmd;
    }

    public static int Execute(SqliteConnection con, string sql, params object[] values)
    {
      using (SqliteCommand cmd = Command(con, sql, values)) return cmd.ExecuteNonQuery();
    }
  }
}

namespace System.Data.OleDb
{
  public class OleDbConnectionStringBuilder
  {
    private readonly DbConnectionStringBuilder b = new DbConnectionStringBuilder();
    public string Provider { get { return Convert.ToString(this["Provider"]); } set { this["Provider"] = value; } }
    public string DataSource { get { return Convert.ToString(this["Data Source"]); } set { this["Data Source"] = value; } }
    public object this[string key] { get { return b.ContainsKey(key) ? b[key] : null; } set { b[key] = value; } }
    public string ConnectionString { get { return b.ConnectionString; } }
  }

  public class OleDbConnection
  {
    private readonly string conString;
    internal Mono.Data.Sqlite.SqliteConnection Sqlite;
    public OleDbConnection(string connectionString) { conString = connectionString; }
    public void Open() { Sqlite = Jet.JetFile.Open(conString, false); }
    public OleDbCommand CreateCommand() { return new OleDbCommand { Connection = this }; }
    public void Close() { if (Sqlite != null) Sqlite.Close(); Sqlite = null; }
  }

  public class OleDbCommand
  {
    internal OleDbConnection Connection;
    public string CommandText { get; set; }
    public OleDbParameterCollection Parameters { get; } = new OleDbParameterCollection();

    public int ExecuteNonQuery() { return Jet.JetFile.Execute(Connection.Sqlite, CommandText, Parameters.Values.ToArray()); }

    public OleDbDataReader ExecuteReader()
    {
      return new OleDbDataReader(Jet.JetFile.Command(Connection.Sqlite, CommandText, Parameters.Values.ToArray()).ExecuteReader());
    }
  }

  /// <summary>OLE DB binds ? placeholders by position, so the names are not kept.</summary>
  public class OleDbParameterCollection
  {
    internal readonly List<object> Values = new List<object>();
    public void AddWithValue(string parameterName, object value) { Values.Add(value); }
  }

  public class OleDbDataReader
  {
    private readonly DbDataReader reader;
    internal OleDbDataReader(DbDataReader reader) { this.reader = reader; }
    public bool Read() { return reader.Read(); }
    public object this[string name] { get { return reader[name]; } }
    public void Close() { reader.Close(); }
  }
}

namespace ADODB
{
  public enum ConnectModeEnum { adModeUnknown = 0, adModeShareExclusive = 12 }
  public enum ObjectStateEnum { adStateClosed = 0, adStateOpen = 1 }

  public class Connection
  {
    internal SqliteConnection Sqlite;
    public ConnectModeEnum Mode { get; set; }
    public int State { get { return (int)(Sqlite == null ? ObjectStateEnum.adStateClosed : ObjectStateEnum.adStateOpen); } }

    /// <summary>
    /// Only the connection string is used here: UserID, Password, Options and Mode are ignored, and
    /// the file is not locked. ADO, by contrast, passes the user and password to the provider, and
    /// with adModeShareExclusive it keeps other connections out. Here Mode is only checked later,
    /// by Execute.
    /// </summary>
    public void Open(string ConnectionString, string UserID, string Password, int Options)
    {
      Sqlite = Jet.JetFile.Open(ConnectionString, false);
    }

    /// <summary>
    /// ALTER DATABASE PASSWORD new old (each [pwd] or NULL) needs an exclusive connection and the
    /// old password; other SQL goes to SQLite as written.
    /// </summary>
    public void Execute(string CommandText, out object RecordsAffected, int Options)
    {
      Match m = Regex.Match(CommandText, @"^\s*ALTER\s+DATABASE\s+PASSWORD\s+(NULL|\[([^\]]*)\])\s+(NULL|\[([^\]]*)\])\s*$", RegexOptions.IgnoreCase);
      if (!m.Success) { RecordsAffected = Jet.JetFile.Execute(Sqlite, CommandText); return; }
      if (Mode != ConnectModeEnum.adModeShareExclusive)
        throw new InvalidOperationException("The database must be opened exclusively to change its password.");
      if (m.Groups[4].Value != Jet.JetFile.StoredPassword(Sqlite))
        throw new UnauthorizedAccessException("Not a valid password.");
      RecordsAffected = Jet.JetFile.Execute(Sqlite, "update MSysPassword set pwd = ?", m.Groups[2].Value);
    }

    public void Close() { Sqlite.Close(); Sqlite = null; }
  }
}

namespace ADOX
{
  public enum DataTypeEnum { adVarWChar = 202, adLongVarWChar = 203 }
  public enum KeyTypeEnum { adKeyPrimary = 1 }

  public class Catalog
  {
    public object ActiveConnection { get; set; }
    public Tables Tables { get; }
    public Catalog() { Tables = new Tables(this); }

    /// <summary>Makes the file with the password that the connection string gives.</summary>
    public object Create(string ConnectString)
    {
      // Returns null, closes the new file and leaves ActiveConnection unset. ADOX Catalog.Create
      // instead opens a connection to the new file and assigns it to ActiveConnection.
      Jet.JetFile.Open(ConnectString, true).Close();
      return null;
    }
  }

  public class Tables
  {
    private readonly Catalog catalog;
    internal Tables(Catalog catalog) { this.catalog = catalog; }

    /// <summary>Creates the table in the catalog's active connection; both column types are text.</summary>
    public void Append(Table table)
    {
      // Every column becomes unlimited SQLite text, whatever its type or DefinedSize, so no length
      // limit is enforced. Jet, by contrast, makes adVarWChar a sized text column and
      // adLongVarWChar a memo.
      List<string> defs = table.Columns.List.ConvertAll(c => "[" + c.Name + "] text");
      if (table.Keys.Columns.Count > 0) defs.Add("primary key ([" + string.Join("], [", table.Keys.Columns) + "])");
      Jet.JetFile.Execute(((ADODB.Connection)catalog.ActiveConnection).Sqlite, "create table [" + table.Name + "] (" + string.Join(", ", defs) + ")");
    }
  }

  public class Table
  {
    public string Name { get; set; }
    public Columns Columns { get; } = new Columns();
    public Keys Keys { get; } = new Keys();
  }

  public class Column
  {
    public Catalog ParentCatalog { get; set; }
    public DataTypeEnum Type { get; set; }
    public string Name { get; set; }
  }

  public class Columns
  {
    internal readonly List<Column> List = new List<Column>();
    public void Append(object Item, DataTypeEnum Type, int DefinedSize)
    {
      List.Add(Item as Column ?? new Column { Name = (string)Item, Type = Type });
    }
  }

  /// <summary>Keeps the primary key's columns.</summary>
  public class Keys
  {
    internal readonly List<string> Columns = new List<string>();
    public void Append(object Item, KeyTypeEnum Type, object Column, string RelatedTable, string RelatedColumn)
    {
      Columns.Add(Convert.ToString(Column));
    }
  }
}
