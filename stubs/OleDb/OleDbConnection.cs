// Stand-in for the Jet OLE DB provider, which can't be had here: Mono's OleDbConnection throws
// NotImplementedException. It opens the file named by "Data Source" in the connection string as a
// SQLite database through Mono.Data.Sqlite. Compiled into the demo program and the tests in place
// of System.Data's type (warning CS0436).
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.OleDb {
   internal class OleDbConnection : IDbConnection {
      private SqliteConnection myConnection = null;
      private string _ConnectionString = null;

      public OleDbConnection(string connectionString) {
         ConnectionString = connectionString;
      }

      public string ConnectionString {
         get { return _ConnectionString; }
         set {
            DbConnectionStringBuilder oleDb = new DbConnectionStringBuilder();
            oleDb.ConnectionString = value;
            SqliteConnectionStringBuilder sqlite = new SqliteConnectionStringBuilder();
            sqlite.DataSource = Convert.ToString(oleDb["Data Source"]);
            // Like OLE DB, a missing database file is an error rather than a new empty database.
            sqlite.FailIfMissing = true;
            myConnection = new SqliteConnection(sqlite.ConnectionString);
            _ConnectionString = value;
         }
      }

      public int ConnectionTimeout { get { return myConnection.ConnectionTimeout; } }
      public string Database { get { return myConnection.Database; } }
      public ConnectionState State { get { return myConnection.State; } }
      public IDbTransaction BeginTransaction() { return myConnection.BeginTransaction(); }
      public IDbTransaction BeginTransaction(IsolationLevel il) { return myConnection.BeginTransaction(il); }
      public void ChangeDatabase(string databaseName) { myConnection.ChangeDatabase(databaseName); }
      public void Open() { myConnection.Open(); }
      public void Close() { myConnection.Close(); }
      public void Dispose() { myConnection.Dispose(); }

      public IDbCommand CreateCommand() {
         return new OleDbCommand(this, myConnection.CreateCommand());
      }
   }
}
