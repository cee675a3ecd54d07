using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using PellaZo.ORM;
using PellaZo.ORM.Test;
using Xunit;

namespace PellaZoORM.Tests {
    /// <summary>
    /// The demo program: start, read all customers, a customer's orders.
    /// </summary>
    public class DemoProgramTests : DatabaseTests {
        /// <summary>
        /// Program is reached by reflection; Main and myORM are non-public static members.
        /// </summary>
        private static readonly Type Program = typeof(frmMain).Assembly.GetType("PellaZo.ORM.Test.Program");

        public DemoProgramTests(SkyDemoDatabase database) : base(database) {
        }

        private static T WaitForForm<T>() where T : Form {
            // 200 tries 50 ms apart give up after about 10 seconds.
            for (int i = 0; i < 200; i++) {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault();
                if (form != null && form.Visible) {
                    return form;
                }
                Thread.Sleep(50);
            }
            throw new TimeoutException(typeof(T).Name);
        }

        [Fact]
        public void Start_OpensTheMainWindow() {
            MethodInfo main = Program.GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            Thread ui = new Thread(() => main.Invoke(null, null));
            // Windows Forms needs an STA thread.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();

            frmMain form = WaitForForm<frmMain>();
            // The form is closed on its own thread. Closing the main window ends Main, so Join
            // returns.
            form.Invoke(new MethodInvoker(form.Close));
            Assert.True(ui.Join(10000));
        }

        [Fact]
        public void ReadAllCustomers_ListsEveryRowOnce() {
            // Program.ORM opens SkyDemo.mdb in Application.StartupPath, which under the test host
            // is not this folder: the engine is set up as Program.ORM sets it up, on the test data.
            Program.GetField("myORM", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, myDatabase.CreateEngine());
            frmMain main = new frmMain();
            main.Show();
            ((Button)main.Controls["btnReadCustomers"]).PerformClick();
            frmReadCustomers form = Application.OpenForms.OfType<frmReadCustomers>().Single();
            ToolStripItem refresh = form.Controls.OfType<ToolStrip>().Single().Items["btnRefresh"];
            ListView list = (ListView)form.Controls["lvwCustomers"];

            // Clicked twice to show that a refresh replaces the rows rather than adding to them.
            refresh.PerformClick();
            refresh.PerformClick();
            Assert.Equal(4, list.Items.Count);
            ListViewItem first = list.Items.Cast<ListViewItem>().Single(item => item.Text == "BLUEF");
            // Columns are ID, company, contact, address, city and region.
            Assert.Equal(new[] { "BLUEF", "Blue Fern Traders", "Ada Marsh", "12 Harbour Road", "Portsmouth", "Hampshire" },
                first.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(sub => sub.Text));
            main.Close();
        }

        [Fact]
        public void Orders_AreReadOnFirstUse() {
            ORMEngine orm = myDatabase.CreateEngine();
            CustomerClass[] customers = (CustomerClass[])orm.ReadAllInstances(typeof(CustomerClass));
            CustomerClass blue = customers.Single(c => c.ID == "BLUEF");

            Assert.Equal(new[] { 10001, 10002 }, blue.Orders.Select(o => o.OrderID).OrderBy(id => id));
            Assert.All(blue.Orders, o => Assert.Equal("BLUEF", o.Customer.ID));
            Assert.Equal("Blue Fern Traders", blue.Orders[0].ShipName);
            // Orders are read once, and later reads return the same list.
            Assert.Same(blue.Orders, blue.Orders);
            // A customer with no orders gets an empty list, not null.
            Assert.Empty(customers.Single(c => c.ID == "NORDS").Orders);
        }
    }
}
