using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using PellaZo.ORM;
using PellaZo.ORM.Test;
using Xunit;

namespace PellaZoORM.Tests {
    /// <summary>
    /// A fresh copy of the SkyDemo data, made from the demo program's SkyDemo.sql, for one test class.
    /// </summary>
    public class SkyDemoDatabase : IDisposable {
        public readonly string FileName = Path.Combine(Path.GetTempPath(), "SkyDemo" + Guid.NewGuid().ToString("N") + ".mdb");

        public SkyDemoDatabase() {
            File.WriteAllBytes(FileName, new byte[0]);
            using (IDbConnection connection = CreateConnection()) {
                connection.Open();
                IDbCommand command = connection.CreateCommand();
                command.CommandText = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SkyDemo.sql"));
                command.ExecuteNonQuery();
            }
        }

        public IDbConnection CreateConnection() {
            return new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=\"" + FileName + "\"");
        }

        /// <summary>
        /// An engine set up as Program.ORM sets it up, on this database.
        /// </summary>
        public ORMEngine CreateEngine() {
            ORMEngine orm = new ORMEngine(CreateConnection());
            orm.Config.DebugMode = true;
            orm.Config.BufferLevel = ORMBufferLevel.PerOperation;
            orm.AddType(typeof(CustomerClass));
            orm.SetHelper(typeof(CustomerClass), new CustomerClassORMTypeMappingHelper());
            orm.OpenConnectionEvent += (sender, args) => args.Result = CreateConnection();
            return orm;
        }

        public object Scalar(string sql) {
            using (IDbConnection connection = CreateConnection()) {
                connection.Open();
                IDbCommand command = connection.CreateCommand();
                command.CommandText = sql;
                return command.ExecuteScalar();
            }
        }

        public void Dispose() {
            File.Delete(FileName);
        }
    }

    /// <summary>
    /// Tests that work on a fresh copy of the SkyDemo data, one for each test class.
    /// </summary>
    public abstract class DatabaseTests : IClassFixture<SkyDemoDatabase> {
        protected readonly SkyDemoDatabase myDatabase;

        protected DatabaseTests(SkyDemoDatabase database) {
            myDatabase = database;
        }
    }
}
