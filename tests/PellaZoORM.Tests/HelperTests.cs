using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using PellaZo.DataSourceDom;
using PellaZo.ORM;
using PellaZo.ORM.DOM;
using PellaZo.ORM.Test;
using PellaZo.Script;
using Xunit;

namespace PellaZoORM.Tests {
    /// <summary>
    /// Generated helpers, the code generator, UpdateValueInfo.Create.
    /// </summary>
    public class HelperTests {
        [Fact]
        public void GenerateHelperSourceCode_Compiles() {
            ORMEngine orm = new ORMEngine(null);
            orm.AddType(typeof(CustomerClass));
            DynamicCompiler compiler = new DynamicCompiler();
            compiler.ReferenceAssemblies.Add("System.dll");
            compiler.ReferenceAssemblies.Add("System.Data.dll");
            compiler.ReferenceAssemblies.Add("System.Xml.dll");
            compiler.ReferenceAssemblies.Add(typeof(ORMEngine).Assembly.Location);
            compiler.ReferenceAssemblies.Add(typeof(OrderClass).Assembly.Location);
            compiler.SourceCode = "using System; using System.Data; using System.Collections.Generic; using PellaZo.ORM;\nnamespace Generated {\n"
                + orm.GenerateHelperSourceCode(typeof(OrderClass)) + "\n}";

            Assert.True(compiler.Compile(), compiler.CompilerErrorMessage);
            Type helper = compiler.ResultAssembly.GetType("Generated.OrderClassORMTypeMappingHelper");
            Assert.True(typeof(ORMTypeMappingHelper).IsAssignableFrom(helper));
        }

        [Fact]
        public void GetHelper_FillsAnInstanceAndGetsAndSetsProperties() {
            ORMEngine orm = new ORMEngine(null);
            orm.AddType(typeof(CustomerClass));
            orm.AddType(typeof(AttributeSample));
            orm.Project.Types[typeof(OrderClass)].Properties["ShipName"].ComparabilityDBFieldName = "Ship";
            ORMTypeMappingHelper helper = orm.GetHelper(typeof(OrderClass));
            Assert.Equal("Select ShipName From Orders Where ShipName <> 'C:\\'", orm.GetHelper(typeof(AttributeSample)).GetPropertyCommandText("ShipName"));
            DataTable table = new DataTable();
            table.Columns.Add("OrderID", typeof(long));
            table.Columns.Add("Ship", typeof(string));
            table.Columns.Add("OrderDate", typeof(string));
            table.Columns.Add("CustomerID", typeof(string));
            table.Rows.Add(7L, "Ship", "2026-05-01", "BLUEF");
            IDataReader reader = table.CreateDataReader();
            reader.Read();
            List<RelationPropertyValue> relations = new List<RelationPropertyValue>();

            OrderClass order = (OrderClass)helper.CreateInstance();
            Assert.Equal(typeof(OrderClass), order.GetType());
            Assert.True(helper.FillInstance(new ORMContext(orm), reader, order, relations));
            Assert.Equal(7, order.OrderID);
            Assert.Equal("Ship", order.ShipName);
            Assert.Equal(new DateTime(2026, 5, 1), order.OrderDate);
            Assert.Equal("BLUEF", Assert.Single(relations).Value);
            Assert.Equal(7L, helper.GetDBValue(reader, "OrderID"));
            Assert.Equal("Ship", helper.GetDBValue(reader, "ShipName"));
            Assert.Equal(DBNull.Value, helper.GetDBValue(reader, "EmployeeID"));
            helper.SetPropertyValue(order, "Freight", "2.5");
            Assert.Equal(2.5m, helper.GetPropertyValue(order, "freight"));
            Assert.Throws<NotSupportedException>(() => helper.GetPropertyValue(order, "Missing"));
        }

        [Fact]
        public void SetHelper_TakesThePlaceOfTheCompiledHelper() {
            ORMEngine orm = new ORMEngine(null);
            orm.AddType(typeof(CustomerClass));
            CustomerClassORMTypeMappingHelper helper = new CustomerClassORMTypeMappingHelper();
            orm.SetHelper(typeof(CustomerClass), helper);

            Assert.Same(helper, orm.GetHelper(typeof(CustomerClass)));
            Assert.Same(orm.Project.Types[typeof(CustomerClass)], helper.ORMType);
            Assert.Same(orm, orm.GetHelper(typeof(OrderClass)).Framework);
            Assert.Throws<NotSupportedException>(() => orm.SetHelper(typeof(string), helper));
        }

        [Fact]
        public void CompileError_ThrowsOrLeavesNoHelper() {
            ORMEngine orm = new ORMEngine(null);
            orm.AddType(typeof(InternalSample));
            Exception error = Assert.Throws<Exception>(() => orm.GetHelper(typeof(InternalSample)));
            Assert.StartsWith("Error:", error.Message);
            Assert.Contains("InternalSample", error.Message);

            orm.Config.ThrowDynamicCompilerError = false;
            Assert.Throws<KeyNotFoundException>(() => orm.GetHelper(typeof(InternalSample)));
        }

        [Fact]
        public void GenareteCode2_WritesEachLineAsWriteLine() {
            string input = Path.GetTempFileName();
            string output = Path.GetTempFileName();
            File.WriteAllText(input, "a\"b\\\nplain\n");
            CodeGenerator.GenareteCode2(input, output);

            Assert.Equal(new[] { "writer.WriteLine(\"a\\\"b\\\\\");", "writer.WriteLine(\"plain\");" }, File.ReadAllLines(output));
            File.Delete(input);
            File.Delete(output);
        }

        [Fact]
        public void AnalyseVariableString_SplitsAtMarkers() {
            Assert.Equal(new[] { "Hi ", "=x", "!" }, CodeGenerator.AnalyseVariableString("Hi <%=x%>!", "<%", "%>", true));
            Assert.Equal(new[] { "", "a", "", "b" }, CodeGenerator.AnalyseVariableString("[%a%][%b%]", "[%", "%]", false));
            Assert.Equal(new[] { "no markers" }, CodeGenerator.AnalyseVariableString("no markers", "[%", "%]", false));
            Assert.Equal(new[] { "x", "", "y" }, CodeGenerator.AnalyseVariableString("x[%%]y", "[%", "%]", true));
            Assert.Equal(new[] { "x[%%]y" }, CodeGenerator.AnalyseVariableString("x[%%]y", "[%", "%]", false));
        }

        [Fact]
        public void UpdateValueInfoCreate_ParsesTableFieldAndRefusesTwoTables() {
            UpdateValueInfo info = UpdateValueInfo.Create(" Customers.City ", "Customers.CustomerID", "BLUEF", "Leeds");
            Assert.Equal("Customers", info.TableName);
            Assert.Equal("City", info.FieldName);
            Assert.Equal("CustomerID", info.KeyFieldName);
            Assert.Equal("BLUEF", info.KeyValue);
            Assert.Equal("Leeds", info.Value);
            Assert.Null(UpdateValueInfo.Create("Customers.City", "Orders.OrderID", "1", "x"));
            Assert.Null(UpdateValueInfo.Create("City", "CustomerID", "1", "x"));
        }
    }
}
