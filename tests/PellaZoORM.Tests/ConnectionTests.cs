/*
 * Checks the engine's connection and command events and its debug output. One test supplies and
 * cancels the connection through OpenConnectionEvent and watches CloseConnectionEvent. Another
 * cancels every command through an EventSender listener. A third captures trace output to see
 * which commands are printed while DebugMode is on.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using PellaZo.ORM;
using PellaZo.ORM.Test;
using Xunit;

namespace PellaZoORM.Tests {
    /// <summary>
    /// Connections and events, debug mode.
    /// </summary>
    public class ConnectionTests : DatabaseTests {
        public ConnectionTests(SkyDemoDatabase database) : base(database) {
        }

        [Fact]
        public void OpenConnectionEvent_SuppliesOrCancelsTheConnection() {
            IDbConnection supplied = myDatabase.CreateConnection();
            // Built with null, so the only connection the engine gets comes from the
            // OpenConnectionEvent handler.
            ORMEngine orm = new ORMEngine(null);
            orm.AddType(typeof(CustomerClass));
            bool cancel = false;
            orm.OpenConnectionEvent += (sender, args) => {
                Assert.Equal(ORMEventStyle.OpenConnection, args.Style);
                args.Cancel = cancel;
                // The handler hands its own connection over through Result, and the engine then
                // uses it as DataBase.Connection.
                args.Result = supplied;
            };
            Assert.Equal(4, orm.ReadAllInstances(typeof(CustomerClass)).Length);
            Assert.Same(supplied, orm.DataBase.Connection);

            ORMEventStyle closed = ORMEventStyle.Read;
            orm.CloseConnectionEvent += (sender, args) => closed = args.Style;
            // CloseConnection raises its event with the CloseConnection style and leaves the
            // supplied connection closed.
            orm.CloseConnection();
            Assert.Equal(ORMEventStyle.CloseConnection, closed);
            Assert.Equal(ConnectionState.Closed, supplied.State);

            // With the open event now cancelled, the engine has no connection and reading throws
            // "No connection".
            cancel = true;
            Exception error = Assert.Throws<InvalidOperationException>(() => orm.ReadAllInstances(typeof(CustomerClass)));
            Assert.Equal("No connection", error.Message);
        }

        [Fact]
        public void EventSenderListener_CancelsCommands() {
            ORMEngine orm = myDatabase.CreateEngine();
            ORMEventStyle style = ORMEventStyle.OpenConnection;
            // The listener sees each command's Read or Modified event from ORMDBCommand and
            // cancels it, so reads give null, lookups false and deletes 0.
            orm.EventSender.AddListener(this, (sender, args) => {
                style = args.Style;
                args.Cancel = true;
            });
            Assert.Null(orm.ReadAllInstances(typeof(CustomerClass)));
            Assert.Equal(ORMEventStyle.Read, style);
            Assert.Null(orm.ReadInstance(typeof(CustomerClass), "BLUEF"));
            Assert.False(orm.ExistInstance(typeof(CustomerClass), "BLUEF"));

            CustomerClass customer = new CustomerClass();
            customer.ID = "BLUEF";
            Assert.Equal(0, orm.Delete(customer));
            Assert.Equal(ORMEventStyle.Modified, style);
            orm.EventSender.RemoveListener(this);
            // Once the listener is removed, BLUEF still exists, which shows that the earlier
            // delete never ran.
            Assert.True(orm.ExistInstance(typeof(CustomerClass), "BLUEF"));
        }

        [Fact]
        public void DebugMode_WritesEachCommandToTheDebugOutput() {
            ORMEngine orm = myDatabase.CreateEngine();
            orm.Name = "TestORM";
            StringWriter output = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(output);
            // Debug.WriteLine output also reaches Trace.Listeners, so this writer captures what
            // ORMDBCommand.DebugPrint writes.
            Trace.Listeners.Add(listener);
            try {
                orm.ReadInstance(typeof(CustomerClass), "CEDAR");
                // The first read was printed because the engine from CreateEngine is in debug
                // mode; after this line nothing more is printed.
                orm.Config.DebugMode = false;
                orm.ReadInstance(typeof(CustomerClass), "KITEW");
            }
            finally {
                Trace.Listeners.Remove(listener);
            }
            listener.Flush();
            // DebugPrint writes the engine name, a colon and the SQL text, then one "  name=value"
            // line per parameter.
            Assert.Contains("TestORM:Select CustomerID , Address", output.ToString());
            Assert.Contains("Where CustomerID = @CustomerID", output.ToString());
            Assert.Contains("CustomerID=CEDAR", output.ToString());
            Assert.DoesNotContain("KITEW", output.ToString());
        }
    }
}
