using System;
using System.Linq;
using PellaZo.ORM;
using PellaZo.ORM.Test;
using Xunit;

namespace PellaZoORM.Tests {
    /// <summary>
    /// Read.
    /// </summary>
    public class ReadTests : DatabaseTests {
        public ReadTests(SkyDemoDatabase database) : base(database) {
        }

        private static string[] IDs(Array customers) {
            return customers.Cast<CustomerClass>().Select(c => c.ID).OrderBy(id => id).ToArray();
        }

        [Fact]
        public void ReadInstances_BySqlConditionsAndCommand() {
            ORMEngine orm = myDatabase.CreateEngine();
            Assert.Equal(new[] { "CEDAR" }, IDs(orm.ReadInstances("Select * From Customers Where City = 'Springfield'", typeof(CustomerClass))));
            Assert.Null(orm.ReadInstances(" ", typeof(CustomerClass)));

            QueryConditionList conditions = new QueryConditionList();
            conditions.AddCondition("Country", "<>", "UK");
            conditions.AddCondition("CustomerID", "<", "NORDS");
            Assert.Equal(new[] { "CEDAR", "KITEW" }, IDs(orm.ReadInstances(conditions, typeof(CustomerClass))));
            Assert.Equal(4, orm.ReadInstances((QueryConditionList)null, typeof(CustomerClass)).Length);

            ORMDBCommand command = new ORMDBCommand();
            command.CommandText = "Select * From Customers Where Country = @Country";
            command.Parameters.AddParameter("Country", "Norway");
            Assert.Equal(new[] { "NORDS" }, IDs(orm.ReadInstances(command, typeof(CustomerClass))));
        }

        [Fact]
        public void ReadAllInstancesAndByCondition() {
            ORMEngine orm = myDatabase.CreateEngine();
            Assert.Equal(new[] { "BLUEF", "CEDAR", "KITEW", "NORDS" }, IDs(orm.ReadAllInstances(typeof(CustomerClass))));

            CustomerClass condition = new CustomerClass();
            condition.Country = "China";
            Assert.Equal(new[] { "KITEW" }, IDs(orm.ReadInstancesByCondition(condition, new[] { "country" })));
            Assert.Equal(4, orm.ReadInstancesByCondition(condition, new string[0]).Length);
            Assert.Empty(orm.ReadInstancesByCondition(new OrderClass(), new[] { "Customer" }));
        }

        [Fact]
        public void ReadInstance_ByKeyAndFromTheBuffer() {
            ORMEngine orm = myDatabase.CreateEngine();
            CustomerClass customer = (CustomerClass)orm.ReadInstance(typeof(CustomerClass), "KITEW");
            Assert.Equal("Kite Works", customer.CompanyName);
            Assert.Null(orm.ReadInstance(typeof(CustomerClass), "NONE"));
            Assert.NotSame(customer, orm.ReadInstance(typeof(CustomerClass), "KITEW"));

            orm.Config.BufferLevel = ORMBufferLevel.Both;
            CustomerClass buffered = (CustomerClass)orm.ReadInstance(typeof(CustomerClass), "KITEW");
            Assert.Same(buffered, orm.ReadInstance(typeof(CustomerClass), "KITEW"));
            Assert.Same(buffered, orm.ReadAllInstances(typeof(CustomerClass)).Cast<CustomerClass>().Single(c => c.ID == "KITEW"));
        }

        [Fact]
        public void ReadInstance_BuffersOnlyBufferedTypesAtSpecify() {
            ORMEngine orm = myDatabase.CreateEngine();
            orm.AddType(typeof(AttributeSample));
            orm.Config.BufferLevel = ORMBufferLevel.Specify;
            Assert.Same(orm.ReadInstance(typeof(AttributeSample), 10001), orm.ReadInstance(typeof(AttributeSample), 10001));
            Assert.NotSame(orm.ReadInstance(typeof(OrderClass), 10001), orm.ReadInstance(typeof(OrderClass), 10001));
        }

        [Fact]
        public void ExistInstance() {
            ORMEngine orm = myDatabase.CreateEngine();
            Assert.True(orm.ExistInstance(typeof(CustomerClass), "CEDAR"));
            Assert.False(orm.ExistInstance(typeof(CustomerClass), "NONE"));
            Assert.Throws<InvalidOperationException>(() => orm.ExistInstance(typeof(string), "CEDAR"));
        }
    }
}
