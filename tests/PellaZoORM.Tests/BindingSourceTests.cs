/*
 * Checks ORMBindingSource over customers and orders read from the demo database. With
 * LogItemChange on, added, edited and removed items are kept as pending changes that Update writes
 * back and then clears. Removing an item that was never saved drops its change. Sorting reorders
 * the items without counting as a change.
 */
using System;
using System.ComponentModel;
using System.Linq;
using PellaZo.ORM;
using PellaZo.ORM.Test;
using Xunit;

namespace PellaZoORM.Tests {
    /// <summary>
    /// Binding source.
    /// </summary>
    public class BindingSourceTests : DatabaseTests {
        public BindingSourceTests(SkyDemoDatabase database) : base(database) {
        }

        [Fact]
        public void LoggedChanges_AreWrittenBackByUpdate() {
            ORMEngine orm = myDatabase.CreateEngine();
            ORMBindingSource source = orm.CreateBindingSource(typeof(CustomerClass), orm.ReadAllInstances(typeof(CustomerClass)));
            // The demo database holds four customers.
            Assert.Equal(4, source.Count);
            // The source is bound to CustomerClass, so an item of another type is rejected with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => source.Add(new OrderClass()));
            // Logging is switched on only after the initial read, so the read items do not count
            // as changes.
            source.LogItemChange = true;

            CustomerClass added = (CustomerClass)source.AddNew();
            // AddNew fills the key with a 36-character string, which is later used to find the
            // inserted row.
            Assert.Equal(36, added.ID.Length);
            added.CompanyName = "Added";
            CustomerClass changed = source.Cast<CustomerClass>().Single(c => c.ID == "KITEW");
            changed.City = "Suzhou";
            // The City change was made directly on the object, so ResetItem is what reports it to
            // the source.
            source.ResetItem(source.IndexOf(changed));
            source.Remove(source.Cast<CustomerClass>().Single(c => c.ID == "NORDS"));
            Assert.True(source.Modified);

            // 3 changes: one insert, one update and one delete, after which Modified is false
            // again.
            Assert.Equal(3, source.Update());
            Assert.False(source.Modified);
            Assert.Equal("Added", myDatabase.Scalar("Select CompanyName From Customers Where CustomerID = '" + added.ID + "'"));
            Assert.Equal("Suzhou", myDatabase.Scalar("Select City From Customers Where CustomerID = 'KITEW'"));
            Assert.False(orm.ExistInstance(typeof(CustomerClass), "NORDS"));
        }

        [Fact]
        public void RemovingAnUnsavedItem_DropsItsChange() {
            ORMEngine orm = myDatabase.CreateEngine();
            ORMBindingSource source = orm.CreateBindingSource(typeof(CustomerClass), new CustomerClass[0]);
            source.LogItemChange = true;
            source.AddNew();
            // The item was never saved, so removing it cancels its pending insert and nothing is
            // left to write.
            source.RemoveAt(0);

            Assert.False(source.Modified);
            Assert.Equal(0, source.Update());
        }

        [Fact]
        public void ApplySort_OrdersByAProperty() {
            ORMEngine orm = myDatabase.CreateEngine();
            ORMBindingSource source = orm.CreateBindingSource(typeof(OrderClass), orm.ReadAllInstances(typeof(OrderClass)));
            PropertyDescriptor freight = TypeDescriptor.GetProperties(typeof(OrderClass))["Freight"];
            source.LogItemChange = true;
            source.ApplySort(freight, ListSortDirection.Descending);
            // Descending Freight puts order 10003 first and 10002 last.
            Assert.Equal(new[] { 10003, 10004, 10001, 10002 }, source.Cast<OrderClass>().Select(o => o.OrderID));

            ListSortDescriptionCollection sorts = new ListSortDescriptionCollection(new[] {
                new ListSortDescription(TypeDescriptor.GetProperties(typeof(OrderClass))["ShipVia"], ListSortDirection.Ascending),
                new ListSortDescription(freight, ListSortDirection.Ascending) });
            // ShipVia sorts first and Freight only breaks ties between orders with the same
            // ShipVia.
            source.ApplySort(sorts);
            Assert.Equal(new[] { 10001, 10004, 10002, 10003 }, source.Cast<OrderClass>().Select(o => o.OrderID));
            // The sorts changed the order but not the items, so no change was logged.
            Assert.False(source.Modified);
        }
    }
}
