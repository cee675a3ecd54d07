/*
 * Runs UpdateValueExecuter, ORMDataBase and ORMPerformanceCounter against the demo database. It
 * checks that values for the same table and key merge into one update, and that Macro style writes
 * values into the SQL text. It also checks that ORMDataBase refuses commands unless its connection
 * is open, and that reading customers raises the static instance counter.
 */
using System;
using System.Data;
using PellaZo.DataSourceDom;
using PellaZo.ORM;
using PellaZo.ORM.Test;
using Xunit;

namespace PellaZoORM.Tests {
    /// <summary>
    /// UpdateValueExecuter, ORMDataBase and ORMPerformanceCounter.
    /// </summary>
    public class DataSourceTests : DatabaseTests {
        public DataSourceTests(SkyDemoDatabase database) : base(database) {
        }

        [Fact]
        public void UpdateValueExecuter_RunsOneUpdatePerTableAndKey() {
            UpdateValueExecuter executer = new UpdateValueExecuter();
            // The arguments are the table and field, the key field, the key value and the new
            // value: City becomes Leeds for customer BLUEF.
            executer.Values.Add(UpdateValueInfo.Create("Customers.City", "Customers.CustomerID", "BLUEF", "Leeds"));
            executer.Values.Add(UpdateValueInfo.Create("Orders.ShipCity", "Orders.OrderID", "10004", "Suzhou"));
            // This has the same table and key as the first value, so it joins that update; its
            // quote passes safely as a parameter.
            executer.Values.Add(UpdateValueInfo.Create("Customers.ContactName", "Customers.CustomerID", "BLUEF", "Ann O'Hara"));
            // No customer has key NONE, so this update changes no rows.
            executer.Values.Add(UpdateValueInfo.Create("Customers.City", "Customers.CustomerID", "NONE", "Nowhere"));
            using (IDbConnection connection = myDatabase.CreateConnection()) {
                connection.Open();
                // 2 rows: one for BLUEF's merged update and one for order 10004, while NONE adds
                // 0.
                Assert.Equal(2, executer.Update(connection.CreateCommand()));
            }
            Assert.Equal("Leeds", myDatabase.Scalar("Select City From Customers Where CustomerID = 'BLUEF'"));
            Assert.Equal("Ann O'Hara", myDatabase.Scalar("Select ContactName From Customers Where CustomerID = 'BLUEF'"));
            Assert.Equal("Suzhou", myDatabase.Scalar("Select ShipCity From Orders Where OrderID = 10004"));
        }

        [Fact]
        public void UpdateValueExecuter_WritesMacroValuesIntoTheText() {
            UpdateValueExecuter executer = new UpdateValueExecuter();
            executer.ParameterStyle = ParameterStyle.Macro;
            executer.Values.Add(UpdateValueInfo.Create("Customers.Fax", "Customers.CustomerID", "KITEW", "It's 1"));
            using (IDbConnection connection = myDatabase.CreateConnection()) {
                connection.Open();
                IDbCommand command = connection.CreateCommand();
                Assert.Equal(1, executer.Update(command));
                // In Macro style the quote is doubled inside the literal and no parameters are
                // added.
                Assert.Equal("Update Customers Set Fax = 'It''s 1' Where CustomerID = 'KITEW'", command.CommandText);
                Assert.Empty(command.Parameters);
            }
        }

        [Fact]
        public void DataBase_RunsCommandsOnAnOpenConnectionOnly() {
            ORMDataBase database = new ORMDataBase();
            database.Connection = myDatabase.CreateConnection();
            ORMDBCommand command = new ORMDBCommand();
            command.CommandText = "Select Count(*) From Orders Where CustomerID = @CustomerID";
            command.Parameters.AddParameter("CustomerID", "BLUEF");
            // The connection was assigned but not opened, so running a command throws
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => database.ExecuteScalar(command));

            Assert.True(database.Open());
            // BLUEF has two orders, and the count comes back as a long.
            Assert.Equal(2L, database.ExecuteScalar(command));
            command.CommandText = "Update Orders Set ShipVia = @ShipVia Where CustomerID = @CustomerID";
            command.Parameters.Clear();
            // A null value is sent as DBNull, so ShipVia becomes NULL in both of BLUEF's orders.
            command.Parameters.AddParameter("ShipVia", null);
            command.Parameters.AddParameter("CustomerID", "BLUEF");
            Assert.Equal(2, database.ExecuteNonQuery(command));
            Assert.Equal(DBNull.Value, myDatabase.Scalar("Select ShipVia From Orders Where OrderID = 10002"));
            database.Dispose();
            // After Dispose the database refuses commands again, just as it did before Open.
            Assert.Throws<InvalidOperationException>(() => database.ExecuteNonQuery(command));
        }

        [Fact]
        public void PerformanceCounter_CountsTheInstancesReadsCreate() {
            ORMEngine orm = myDatabase.CreateEngine();
            long before = ORMPerformanceCounter.GetValue(ORMPerformanceCounter.Name_Instance);
            orm.ReadAllInstances(typeof(CustomerClass));
            // Reading four customers adds four to the counter. The counter is static, so this
            // relies on the tests not running in parallel.
            Assert.Equal(before + 4, ORMPerformanceCounter.GetValue(ORMPerformanceCounter.Name_Instance));
        }
    }
}
