// Stand-in for the Jet OLE DB provider's command (see OleDbConnection.cs): it runs on SQLite
// through Mono.Data.Sqlite and binds parameters by position, as OLE DB does: each @name in the
// text becomes ? and the parameters go in their order, whatever their names.
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb {
   internal class OleDbCommand : IDbCommand {
      private OleDbConnection myConnection = null;
      private SqliteCommand myCommand = null;
      private string _CommandText = null;

      public OleDbCommand(OleDbConnection connection, SqliteCommand command) {
         myConnection = connection;
         myCommand = command;
      }

      public string CommandText {
         get { return _CommandText; }
         set { _CommandText = value; }
      }

      /// <summary>
      /// Turns each @name outside quoted text into ? and drops the parameter names.
      /// </summary>
      private SqliteCommand Bind() {
         myCommand.CommandText = Regex.Replace(_CommandText, @"'(?:[^']|'')*'|@\w+", m => m.Value.StartsWith("@") ? "?" : m.Value);
         foreach (SqliteParameter p in myCommand.Parameters) {
            p.ParameterName = null;
         }
         return myCommand;
      }

      public int ExecuteNonQuery() { return Bind().ExecuteNonQuery(); }
      public IDataReader ExecuteReader() { return Bind().ExecuteReader(); }
      public IDataReader ExecuteReader(CommandBehavior behavior) { return Bind().ExecuteReader(behavior); }
      public object ExecuteScalar() { return Bind().ExecuteScalar(); }

      public IDbConnection Connection {
         get { return myConnection; }
         set { throw new NotSupportedException(); }
      }
      public IDbTransaction Transaction {
         get { return myCommand.Transaction; }
         set { myCommand.Transaction = (SqliteTransaction)value; }
      }
      public int CommandTimeout {
         get { return myCommand.CommandTimeout; }
         set { myCommand.CommandTimeout = value; }
      }
      public CommandType CommandType {
         get { return myCommand.CommandType; }
         set { myCommand.CommandType = value; }
      }
      public UpdateRowSource UpdatedRowSource {
         get { return myCommand.UpdatedRowSource; }
         set { myCommand.UpdatedRowSource = value; }
      }
      public IDataParameterCollection Parameters { get { return myCommand.Parameters; } }
      public IDbDataParameter CreateParameter() { return myCommand.CreateParameter(); }
      public void Prepare() { myCommand.Prepare(); }
      public void Cancel() { myCommand.Cancel(); }
      public void Dispose() { myCommand.Dispose(); }
   }
}
