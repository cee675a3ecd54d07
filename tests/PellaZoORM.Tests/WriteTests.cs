using System;
using PellaZo.ORM;
using PellaZo.ORM.Test;
using Xunit;

namespace PellaZoORM.Tests {
    /// <summary>
    /// Write.
    /// </summary>
    public class WriteTests : DatabaseTests {
        public WriteTests(SkyDemoDatabase database) : base(database) {
        }

        [Fact]
        public void InsertUpdateDelete_WithTheHandWrittenHelper() {
            ORMEngine orm = myDatabase.CreateEngine();
            CustomerClass customer = new CustomerClass();
            customer.ID = "WRITE";
            customer.CompanyName = "Write O'Brien";
            customer.ContactName = "Eve";
            Assert.Equal(1, orm.Insert(customer));
            Assert.Equal("Eve", myDatabase.Scalar("Select ContactName From Customers Where CustomerID = 'WRITE'"));

            customer.City = "Cork";
            Assert.Equal(1, orm.Update(customer));
            Assert.Equal("Cork", myDatabase.Scalar("Select City From Customers Where CustomerID = 'WRITE'"));
            Assert.Equal("Write O'Brien", myDatabase.Scalar("Select CompanyName From Customers Where CustomerID = 'WRITE'"));

            Assert.Equal(1, orm.Delete(customer));
            Assert.False(orm.ExistInstance(typeof(CustomerClass), "WRITE"));
        }

        [Fact]
        public void InsertUpdateDelete_WithTheCompiledHelper() {
            ORMEngine orm = myDatabase.CreateEngine();
            OrderClass order = new OrderClass();
            order.OrderID = 20001;
            order.Customer = (CustomerClass)orm.ReadInstance(typeof(CustomerClass), "NORDS");
            order.Freight = 9.5m;
            order.OrderDate = new DateTime(2026, 6, 1);
            Assert.Equal(1, orm.Insert(order));
            OrderClass read = (OrderClass)orm.ReadInstance(typeof(OrderClass), 20001);
            Assert.Equal("NORDS", read.Customer.ID);
            Assert.Equal(new DateTime(2026, 6, 1), read.OrderDate);

            read.ShipCity = "Oslo";
            read.Customer = null;
            Assert.Equal(1, orm.Update(read));
            Assert.Equal("Oslo", myDatabase.Scalar("Select ShipCity From Orders Where OrderID = 20001"));
            Assert.Equal(DBNull.Value, myDatabase.Scalar("Select CustomerID From Orders Where OrderID = 20001"));

            Assert.Equal(1, orm.Delete(read));
            Assert.Equal(0, orm.Delete(read));
            Assert.False(orm.ExistInstance(typeof(OrderClass), 20001));
        }

        [Fact]
        public void Delete_CascadesOverLoadedChildrenAndLeavesTheBuffer() {
            ORMEngine orm = myDatabase.CreateEngine();
            orm.AddType(typeof(CustomerWithOrders));
            orm.Config.BufferLevel = ORMBufferLevel.Both;
            CustomerWithOrders customer = (CustomerWithOrders)orm.ReadInstance(typeof(CustomerWithOrders), "CEDAR");
            Assert.Same(customer, orm.Buffer.GetBufferedInstance("CEDAR", typeof(CustomerWithOrders)));
            Assert.Single(customer.Orders);

            Assert.Equal(2, orm.Delete(customer));
            Assert.Equal(0L, myDatabase.Scalar("Select Count(*) From Orders Where CustomerID = 'CEDAR'"));
            Assert.Null(orm.Buffer.GetBufferedInstance("CEDAR", typeof(CustomerWithOrders)));
            Assert.Null(orm.ReadInstance(typeof(CustomerWithOrders), "CEDAR"));
        }
    }
}
