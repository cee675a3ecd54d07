using System;
using PellaZo.ORM;
using PellaZo.ORM.DOM;
using PellaZo.ORM.Test;
using Xunit;

namespace PellaZoORM.Tests {
    /// <summary>
    /// Map classes, the project model.
    /// </summary>
    public class MappingTests {
        [Fact]
        public void AddType_ReadsAttributesAndRegistersRelatedTypes() {
            ORMEngine orm = new ORMEngine(null);
            ORMTypeInfo customer = orm.AddType(typeof(CustomerClass));

            Assert.Equal("Customers", customer.TableName);
            Assert.Equal("CustomerID", customer.KeyProperty.DBFieldName);
            ORMPropertyInfo orders = customer.Properties["Orders"];
            Assert.True(orders.DelayLoad);
            Assert.Equal(ORMRelationStyle.OneToMany, orders.Relation.RuntimeStyle);
            ORMTypeInfo order = orm.Project.Types[typeof(OrderClass)];
            Assert.NotNull(order);
            Assert.Equal("Customer", orders.Relation.ChildPropertyName);
            Assert.Equal(ORMRelationStyle.OneToOne, order.Properties["Customer"].Relation.RuntimeStyle);
            Assert.Equal("CustomerID", order.Properties["Customer"].Relation.ParentPropertyName);

            // A collection class that inherits its Add method.
            orm = new ORMEngine(null);
            orm.AddType(typeof(CustomerOrderList));
            Assert.NotNull(orm.Project.Types[typeof(OrderClass)]);
        }

        [Fact]
        public void AddType_ReadsTheOtherAttributes() {
            ORMTypeInfo type = new ORMEngine(null).AddType(typeof(AttributeSample));

            Assert.Equal("Orders", type.TableName);
            Assert.True(type.Buffered);
            Assert.Equal("OrderID", type.KeyProperty.DBFieldName);
            Assert.Equal(ORMIDGenerateStyle.GUID, type.KeyProperty.IDGenerate.Style);
            Assert.Equal("N", type.KeyProperty.IDGenerate.Format);
            Assert.Null(type.Properties["Note"]);
            Assert.True(type.Properties["EmployeeID"].DBReadonly);
            Assert.Equal("Select ShipName From Orders Where ShipName <> 'C:\\'", type.Properties["ShipName"].CommandText);
            Assert.Equal("Owner", type.Properties["ShipName"].CopyThisReferenceTarget);
            Assert.Equal("ShipCity", type.Properties["ShipCity"].DBFieldName);
        }

        [Fact]
        public void AddType_RefusesDelayOnNonVirtualAndRelationOnPrimitive() {
            ORMEngine orm = new ORMEngine(null);
            Exception delay = Assert.Throws<NotSupportedException>(() => orm.AddType(typeof(NonVirtualDelay)));
            Assert.Contains("Property Must be a virtual override", delay.Message);
            Exception relation = Assert.Throws<NotSupportedException>(() => orm.AddType(typeof(PrimitiveRelation)));
            Assert.Contains("不支持该方法调用", relation.Message);
            // With its style given, a relation on a value type maps as a plain column.
            Assert.False(orm.AddType(typeof(ValueTypeRelation)).Properties["Value"].HasRelation);
        }

        [Fact]
        public void Merge_OverlaysSettingsAndAddsMissingTypes() {
            ORMProjectInfo project = new ORMProjectInfo();
            project.AddType(typeof(CustomerClass));
            ORMProjectInfo other = new ORMProjectInfo();
            other.AddType(typeof(CustomerClass));
            other.AddType(typeof(OrderNumber));
            ORMTypeInfo settings = other.Types[typeof(CustomerClass)];
            settings.Buffered = true;
            settings.Properties["Region"].DBFieldName = "Area";
            settings.Properties["Region"].Ignore = true;
            settings.Properties["Orders"].Relation.UniteDelete = true;

            Assert.True(project.Merge(other));
            ORMTypeInfo merged = project.Types[typeof(CustomerClass)];
            Assert.True(merged.Buffered);
            Assert.Equal("Area", merged.Properties["Region"].DBFieldName);
            Assert.True(merged.Properties["Region"].Ignore);
            Assert.True(merged.Properties["Orders"].Relation.UniteDelete);
            Assert.NotNull(project.Types[typeof(OrderNumber)]);
            Assert.False(project.Merge(project));
        }

        [Fact]
        public void TypeMerge_TurnsFlagsOnOnlyAndNeedsTheSameTypeName() {
            ORMTypeInfo type = new ORMEngine(null).AddType(typeof(CustomerClass));
            ORMTypeInfo other = type.Clone();
            other.Properties["City"].DBFieldName = "Town";
            type.Properties["Fax"].Ignore = true;

            Assert.True(type.Merge(other));
            Assert.Equal("Town", type.Properties["City"].DBFieldName);
            Assert.True(type.Properties["Fax"].Ignore);
            Assert.False(type.Merge(new ORMEngine(null).AddType(typeof(OrderClass))));
        }

        [Fact]
        public void Clone_CopiesSettingsWithoutSharingThem() {
            ORMTypeInfo type = new ORMEngine(null).AddType(typeof(CustomerClass));
            ORMTypeInfo clone = type.Clone();
            clone.Properties["Orders"].Relation.ChildPropertyName = "Other";
            clone.KeyProperty.IDGenerate.Format = "N";

            Assert.Equal("Customers", clone.TableName);
            Assert.Equal("Customer", type.Properties["Orders"].Relation.ChildPropertyName);
            Assert.Null(type.KeyProperty.IDGenerate.Format);
            Assert.Null(clone.Project);
        }
    }
}
