using System;
using System.Linq;
using PellaZo.ORM;
using PellaZo.ORM.Test;
using Xunit;

namespace PellaZoORM.Tests {
    /// <summary>
    /// Relations.
    /// </summary>
    public class RelationTests : DatabaseTests {
        public RelationTests(SkyDemoDatabase database) : base(database) {
        }

        private static int[] OrderIDs(CustomerClass customer) {
            return customer.Orders.Select(o => o.OrderID).OrderBy(id => id).ToArray();
        }

        [Fact]
        public void DelayedRelations_LoadOnFirstReadThroughTheGeneratedClass() {
            ORMEngine orm = new ORMEngine(myDatabase.CreateConnection());
            orm.AddType(typeof(CustomerClass));
            orm.AddType(typeof(DelayedOrder));
            CustomerClass customer = (CustomerClass)orm.ReadInstance(typeof(CustomerClass), "BLUEF");
            Assert.NotEqual(typeof(CustomerClass), customer.GetType());
            Assert.Equal(new[] { 10001, 10002 }, OrderIDs(customer));

            DelayedOrder order = (DelayedOrder)orm.ReadInstance(typeof(DelayedOrder), 10003);
            Assert.Equal("Cedar Hill Foods", order.Customer.CompanyName);
        }

        [Fact]
        public void WithoutDelayLoad_RelationsAreReadWithTheRows() {
            ORMEngine orm = myDatabase.CreateEngine();
            orm.Config.EnableDelayLoad = false;
            CustomerClass customer = (CustomerClass)orm.ReadInstance(typeof(CustomerClass), "BLUEF");
            orm.Dispose();
            // The hand-written helper's orders query names no OrderID.
            Assert.Equal(new[] { "2026-01-05", "2026-02-11" }, customer.Orders.Select(o => o.OrderDate.ToString("yyyy-MM-dd")).OrderBy(d => d));
            Assert.Equal("BLUEF", customer.Orders[0].Customer.ID);

            orm = new ORMEngine(myDatabase.CreateConnection());
            orm.AddType(typeof(CustomerClass));
            orm.Config.EnableDelayLoad = false;
            customer = (CustomerClass)orm.ReadInstance(typeof(CustomerClass), "CEDAR");
            orm.Dispose();
            Assert.Equal(new[] { 10003 }, OrderIDs(customer));
        }

        [Fact]
        public void OneToManyWithKeyList_ReadsTheListedKeys() {
            ORMEngine orm = myDatabase.CreateEngine();
            orm.AddType(typeof(CustomerOrderKeys));
            CustomerOrderKeys customer = (CustomerOrderKeys)orm.ReadInstances(
                "Select CustomerID , '10001, ''10004'',,10003' As OrderKeys From Customers Where CustomerID = 'BLUEF'", typeof(CustomerOrderKeys)).GetValue(0);

            Assert.Equal(new[] { 10001, 10003, 10004 }, customer.Orders.Select(o => o.OrderID).OrderBy(id => id));
        }
    }
}
