/*
 * Maps the Customers table to CustomerClass objects for the ORM engine. The engine asks it for the
 * Select text, for a fresh instance and for each row's values. It also asks it to build
 * parameterized Insert, Update and Delete commands on the context's command. Property access by
 * name goes through trimmed, lowercased switch tables that name the same thirteen columns.
 * Instances are the nested CustomerClassORMTemp subtype, which keeps the engine passed in during
 * FillInstance and queries a customer's orders the first time Orders is read. When delay loading
 * is off, FillInstance instead queues the Orders relation in the caller's list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PellaZo.ORM.DOM;

namespace PellaZo.ORM.Test {
   /// <summary>
   /// Mapping helper that the program registers for CustomerClass; it declares no fields of its
   /// own.
   /// </summary>
   public class CustomerClassORMTypeMappingHelper : ORMTypeMappingHelper {

      public CustomerClassORMTypeMappingHelper() { 
      }

      /// <summary>
      /// Deferred loading of Orders happens in CustomerClassORMTemp.Orders, so it only works for
      /// instances built by CreateInstance.
      /// </summary>
      public override bool SupportDelayLoad {
         get {
            return true;
         }
      }

      /// <summary>
      /// Kept in step with CreateInstance below, which builds the same subtype; the two must change
      /// together.
      /// </summary>
      public override Type InstanceType {
         get {
            return typeof(CustomerClassORMTemp);
         }
      }
                  
      public override object CreateInstance() {
         return new CustomerClassORMTemp();
      }

      public override bool FillInstance( ORMContext context , IDataReader reader , object instance , List<RelationPropertyValue> relationValues) {
         // The cast throws InvalidCastException if the instance is not a CustomerClass. A plain
         // CustomerClass is accepted and filled but skips the engine hookup below.
         CustomerClass Customer = (CustomerClass)instance;

         if (instance is CustomerClassORMTemp) {
            CustomerClassORMTemp TempCustomer = (CustomerClassORMTemp)instance;
            // Storing the engine here is what later lets the Orders getter run its own query;
            // without it, Orders stays null until it is set.
            TempCustomer._Work = context.Framework ; 
         }

         // Walks every column the reader returned, so any Select, including "Select *", works as
         // long as the column names match. Columns absent from the query leave the matching
         // property untouched.
         for (int i = 0, count = reader.FieldCount; i < count; i++) {
            string fieldName = reader.GetName(i);
            // Trimming and lowering make matching case-insensitive, so a column named "CustomerID
            // " lands in the "customerid" case. Unknown columns fall through with no effect.
            switch (fieldName.Trim().ToLower()) {
               case "customerid": //客户编号
                  Customer.ID = DBValueToString(reader.GetValue(i), null);
                  // With delay loading off, the Orders relation is queued with the ID just read as
                  // its key, so the ID column must be in the query for Orders to be filled. With
                  // it on, nothing is queued and CustomerClassORMTemp loads orders on demand. A
                  // null relationValues skips queuing.
                  if (context.Framework.Config.EnableDelayLoad == false ) {
                     if (relationValues != null) {
                        relationValues.Add(new RelationPropertyValue( instance , ORMType.Properties["Orders"] , Customer.ID));
                     }
                  }
                  break;
               case "address"://地址
                  Customer.Address = DBValueToString(reader.GetValue(i), null);                  
                  break;
               case "city":
                  Customer.City = DBValueToString(reader.GetValue(i), null);                  
                  break;
               case "companyname":
                  Customer.CompanyName = DBValueToString(reader.GetValue(i), null);                  
                  break;
               case "contactname":
                  Customer.ContactName = DBValueToString(reader.GetValue(i), null);                  
                  break;
               case "contacttitle":
                  Customer.ContactTitle = DBValueToString(reader.GetValue(i), null);                  
                  break;
               case "country":
                  Customer.Country = DBValueToString(reader.GetValue(i), null);                  
                  break;
               case "email":
                  Customer.Email = DBValueToString(reader.GetValue(i), null);                  
                  break;
               case "fax":
                  Customer.Fax = DBValueToString(reader.GetValue(i), null);                  
                  break;
               case "phone":
                  Customer.Phone = DBValueToString(reader.GetValue(i), null);                  
                  break;
               case "postalcode":
                  Customer.PostalCode = DBValueToString(reader.GetValue(i), null);                  
                  break;
               case "region":
                  Customer.Region = DBValueToString(reader.GetValue(i), null);                  
                  break;
               case "website":
                  Customer.WebSite = DBValueToString(reader.GetValue(i), null);                  
                  break;
            }
         }

         // Returns true for every row; failures surface only as exceptions.
         return true;
      }

      /// <summary>
      /// Returns the Select used to load a relation property, or null for a blank or unknown name;
      /// "orders" is the only name handled.
      /// </summary>
      public override string GetPropertyCommandText(string propertyName) {
         if (propertyName == null || propertyName.Trim().Length == 0)
            return null; 

         switch (propertyName.Trim().ToLower()) {
            case "orders":
               // [%@ID%] becomes the parameter @ID, bound to the customer's key.
               return "Select CustomerID , EmployeeID , OrderDate , RequireDate , ShippedDate , ShipVia , Freight , ShipName , ShipAddress , ShipCity , ShipRegion , ShipPostalCode , ShipCountry From Orders Where CustomerID = [%@ID%]";
         }

         return null;
      }

      /// <summary>
      /// Reads the column behind a property from the current reader row, mapping property names to
      /// column names; for example, "id" reads CustomerID. Blank and unknown names, including
      /// "orders", give DBNull.Value instead of throwing.
      /// </summary>
      public override object GetDBValue(IDataReader reader, string propertyName) {
         if (propertyName == null || propertyName.Trim().Length == 0)
            return System.DBNull.Value;

         switch (propertyName.Trim().ToLower()) {
            case "id":
               return InnerGetDBValue(reader, "CustomerID", null, null);
            case "address":
               return InnerGetDBValue(reader, "Address", null, null);
            case "city":
               return InnerGetDBValue(reader, "City", null, null);
            case "companyname":
               return InnerGetDBValue(reader, "CompanyName", null, null);
            case "contactname":
               return InnerGetDBValue(reader, "ContactName", null, null);
            case "contacttitle":
               return InnerGetDBValue(reader, "ContactTitle", null, null);
            case "country":
               return InnerGetDBValue(reader, "Country", null, null);
            case "email":
               return InnerGetDBValue(reader, "Email", null, null);
            case "fax":
               return InnerGetDBValue(reader, "Fax", null, null);
            case "phone":
               return InnerGetDBValue(reader, "Phone", null, null);
            case "postalcode":
               return InnerGetDBValue(reader, "PostalCode", null, null);
            case "region":
               return InnerGetDBValue(reader, "Region", null, null);
            case "website":
               return InnerGetDBValue(reader, "WebSite", null, null);
         }

         return DBNull.Value;
      }

      /// <summary>
      /// 为客户对象生成一个唯一编号，GUID! 
      /// </summary>
      /// <param name="context">ORM运行时环境</param>
      /// <returns>返回一个唯一标识符</returns>
      public override object GenerateID(ORMContext context) {
         // The default string form is 36 characters (32 hex digits and four hyphens), so the
         // CustomerID column must hold at least that many.
         return Guid.NewGuid().ToString();
      }

      /// <summary>
      /// 获取客户对象的主键数值。
      /// </summary>
      /// <param name="instance">客户对象实例</param>
      /// <returns>返回客户对象的编号</returns>
      public override object GetKeyValue(object instance) {
         // There is no null check, so a null instance throws NullReferenceException and a
         // non-customer throws InvalidCastException.
         return ((CustomerClass)instance).ID;
      }

      /// <summary>
      /// 获取对象的一个属性数据。
      /// </summary>
      /// <param name="instance">客户对象实例</param>
      /// <param name="propertyName">属性名</param>
      /// <returns>返回对象的属性值</returns>
      public override object GetPropertyValue(object instance, string propertyName) {
         // A name that is null, empty or only spaces counts as missing and throws
         // ArgumentNullException before the instance is checked.
         if( propertyName == null || propertyName.Trim().Length == 0 ) 
            throw new ArgumentNullException("propertyName");
         if (instance == null)
            throw new ArgumentNullException("instance");


         CustomerClass Customer = (CustomerClass)instance;
         // Covers the thirteen scalar properties only. "orders" can be set through
         // SetPropertyValue, but reading it here throws NotSupportedException.
         switch (propertyName.Trim().ToLower()) {
            case "id":
               return Customer.ID;
            case "address":
               return Customer.Address;
            case "city":
               return Customer.City;
            case "companyname":
               return Customer.CompanyName;
            case "contactname":
               return Customer.ContactName;
            case "contacttitle":
               return Customer.ContactTitle;
            case "country":
               return Customer.Country;
            case "email":
               return Customer.Email;
            case "fax":
               return Customer.Fax;
            case "phone":
               return Customer.Phone;
            case "postalcode":
               return Customer.PostalCode;
            case "region":
               return Customer.Region;
            case "website":
               return Customer.WebSite;
            default:
               throw new NotSupportedException(propertyName);
         }
      }

       /// <summary>
       /// 设置一个客户对象的属性值
       /// </summary>
       /// <param name="instance">客户对象实例</param>
       /// <param name="propertyName">属性名 </param>
       /// <param name="Value">数值</param>
      public override void SetPropertyValue(object instance, string propertyName, object Value) {
         if( propertyName == null || propertyName.Trim().Length == 0 ) 
            throw new ArgumentNullException("propertyName");
         if (instance == null)
            throw new ArgumentNullException("instance");

         CustomerClass Customer = (CustomerClass)instance;
         // Scalar values go through Convert.ToString, so a null Value stores an empty string
         // rather than null, and a number such as 42 stores "42".
         switch (propertyName.Trim().ToLower()) {
            case "id":
               Customer.ID = Convert.ToString(Value);
               break;
            case "address":
               Customer.Address = Convert.ToString(Value);
               break;
            case "city":
               Customer.City = Convert.ToString(Value);
               break;
            case "companyname":
               Customer.CompanyName = Convert.ToString(Value);
               break;
            case "contactname":
               Customer.ContactName = Convert.ToString(Value);
               break;
            case "contacttitle":
               Customer.ContactTitle = Convert.ToString(Value);
               break;
            case "country":
               Customer.Country = Convert.ToString(Value);
               break;
            case "email":
               Customer.Email = Convert.ToString(Value);
               break;
            case "fax":
               Customer.Fax = Convert.ToString(Value);
               break;
            case "phone":
               Customer.Phone = Convert.ToString(Value);
               break;
            case "postalcode":
               Customer.PostalCode = Convert.ToString(Value);
               break;
            case "region":
               Customer.Region = Convert.ToString(Value);
               break;
            case "website":
               Customer.WebSite = Convert.ToString(Value);
               break;
            case "orders":
               // This is a direct cast. Null clears the list, which lets the deferred getter query
               // again on the next read; any value that is not a List<OrderClass> throws
               // InvalidCastException.
               Customer.Orders = (List<OrderClass>)Value;
               break;
            default:
               throw new NotSupportedException(propertyName);
         }
      }

       /// <summary>
       /// 准备客户对象的删除命令，该方法将被ORM运行时环境引用。
       /// </summary>
       /// <param name="context">ORM运行时环境</param>
       /// <param name="instance">客户对象实体</param>
       /// <returns>总是返回true</returns>
      public override bool PrepareDeleteCommand(ORMContext context, object instance) {
         CustomerClass Customer = (CustomerClass)instance; 
         // The command belongs to the context, and every prepare method clears its parameters
         // before adding new ones. Otherwise values left from an earlier prepared command would
         // stay attached.
         context.Command.Parameters.Clear();
         context.Command.CommandText = "Delete From Customers Where CustomerID = @ID" ;
         ORMDBParameter Para = new ORMDBParameter();
         // The name is given without the "@" prefix used in the command text.
         Para.ParameterName = "ID";
         Para.Value = Customer.ID;
         context.Command.Parameters.Add(Para);
           
         return true;
      }

       /// <summary>
       /// 为客户对象创建一个INSERT命令，该方法被ORM运行时环境引用
       /// </summary>
       /// <param name="context">ORM运行时环境</param>
       /// <param name="instance">客户对象实例</param>
       /// <returns>总是返回true</returns>
      public override bool PrepareInsertCommand(ORMContext context, object instance) {
         CustomerClass Customer = (CustomerClass)instance; 
         context.Command.Parameters.Clear();
         // CustomerID is written from the instance as it stands, so the key must be assigned
         // before the insert is prepared.
         context.Command.CommandText = @"
Insert Into Customers 
( CustomerID , Address , City , CompanyName , ContactName , ContactTitle , Country , Email, Fax , Phone , PostalCode , Region , WebSite )
Values
( @CustomerID , @Address , @City , @CompanyName , @ContactName , @ContactTitle , @Country , @Email, @Fax , @Phone , @PostalCode , @Region , @WebSite )";
         context.Command.Parameters.AddParameter("CustomerID", Customer.ID );
         context.Command.Parameters.AddParameter("Address", Customer.Address );
         context.Command.Parameters.AddParameter("City", Customer.City );
         context.Command.Parameters.AddParameter("CompanyName", Customer.CompanyName );
         context.Command.Parameters.AddParameter("ContanctName", Customer.ContactName );
         context.Command.Parameters.AddParameter("ContactTitle", Customer.ContactTitle );
         context.Command.Parameters.AddParameter("Country", Customer.Country);
         context.Command.Parameters.AddParameter("EMail", Customer.Email);
         context.Command.Parameters.AddParameter("Fax", Customer.Fax );
         context.Command.Parameters.AddParameter("Phone", Customer.Phone );
         context.Command.Parameters.AddParameter("PostalCode", Customer.PostalCode );
         context.Command.Parameters.AddParameter("Region", Customer.Region );
         context.Command.Parameters.AddParameter("WebSite", Customer.WebSite );         

         return true;
      }

       /// <summary>
       /// 为客户对象创建一个 UPDATE命令，该方法被ORM运行时环境引用。
       /// </summary>
       /// <param name="context">ORM运行时环境</param>
       /// <param name="instance">客户对象实例</param>
       /// <returns>总是返回true</returns>
      public override bool PrepareUpdateCommand(ORMContext context, object instance) {
         CustomerClass Customer = (CustomerClass)instance; 
         context.Command.Parameters.Clear();
         context.Command.CommandText = @"
Update Customers Set 
    Address = @Address , 
    City    = @City ,
    CompanyName = @CompanyName ,
    ContactName = @ContactName ,
    ContactTitle = @ContactTitle ,
    Country = @Country ,
    EMail   = @Email,
    Fax     = @Fax ,
    Phone   = @Phone,
    PostalCode = @PostalCode ,
    Region  = @Region,
    WebSite = @WebSite 
Where CustomerID = @CustomerID";
         // Parameters are added in the order their placeholders appear in the text, which puts
         // CustomerID last to match the Where clause. Keep that order in case parameters are bound
         // by position.
         context.Command.Parameters.AddParameter("Address", Customer.Address );
         context.Command.Parameters.AddParameter("City", Customer.City );
         context.Command.Parameters.AddParameter("CompanyName", Customer.CompanyName );
         context.Command.Parameters.AddParameter("ContanctName", Customer.ContactName );
         context.Command.Parameters.AddParameter("ContactTitle", Customer.ContactTitle );
         context.Command.Parameters.AddParameter("Country", Customer.Country);
         context.Command.Parameters.AddParameter("EMail", Customer.Email);
         context.Command.Parameters.AddParameter("Fax", Customer.Fax );
         context.Command.Parameters.AddParameter("Phone", Customer.Phone );
         context.Command.Parameters.AddParameter("PostalCode", Customer.PostalCode );
         context.Command.Parameters.AddParameter("Region", Customer.Region );
         context.Command.Parameters.AddParameter("WebSite", Customer.WebSite );
         context.Command.Parameters.AddParameter("CustomerID", Customer.ID);   

         return true;
      }

       /// <summary>
       /// 获取客户对象的虚表名
       /// </summary>
      public override string SelectCommandText {
         get {
            // A full Select over the same thirteen columns FillInstance reads, with no Where
            // clause.
            return "Select CustomerID , Address , City , CompanyName , ContactName , ContactTitle , Country , Email, Fax , Phone , PostalCode , Region , WebSite From Customers" ;
         }
      }

      /// <summary>
      /// The subtype handed out by CreateInstance; it adds only the engine reference and the
      /// on-demand Orders getter to CustomerClass.
      /// </summary>
      [Serializable]
      public class CustomerClassORMTemp : CustomerClass {

         /// <summary>
         /// Excluded from binary and XML serialization and hidden from property grids. A
         /// deserialized instance therefore has a null engine, and its Orders getter just returns
         /// the stored value.
         /// </summary>
         [NonSerialized]
         [System.Xml.Serialization.XmlIgnore]
         [System.ComponentModel.Browsable(false)]
         internal ORMEngine _Work = null;

         [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
         public override List<OrderClass> Orders {
            get {
               // Queries at most once: only when the list is null and an engine is attached. The
               // result is stored in base.Orders, so later reads skip the query, even when the
               // list came back empty.
               if (base.Orders == null && _Work != null ) {
                  OrderClass Instance = new OrderClass();
                  // The probe order carries this customer and is passed with "Customer" as the
                  // only condition property.
                  Instance.Customer = this;
                  System.Array FoundOrders = _Work.ReadInstancesByCondition(Instance , new string[] { "Customer" }) ;

                  List<OrderClass> NewOrders = new List<OrderClass>();
                  // FoundOrders is typed System.Array, so each element is cast to OrderClass while
                  // it is copied into the typed list.
                  foreach (OrderClass Item in FoundOrders) {
                     NewOrders.Add(Item);
                  }

                  base.Orders = NewOrders ; 
               }

               return base.Orders;
            }
            set {
               base.Orders = value;
            }
         }

      }
   }
}
