/*
 * Demo entity mapped to the Orders table, keyed by OrderID. Its Customer property links to
 * CustomerClass through column CustomerID, as the one-to-one side of CustomerClass.Orders.
 */
using System;

namespace PellaZo.ORM.Test {
   /// <summary>
   /// 订单信息，映射到 Orders 表
   /// </summary>
   [ORMType("Orders")]
   public class OrderClass {
      /// <summary>
      /// The tests refer to orders 10001 to 10004 by this key.
      /// </summary>
      [ORMKeyField]
      public int OrderID { get; set; }

      /// <summary>
      /// 下订单的客户
      /// </summary>
      [ORMRelation(ORMRelationStyle.OneToOne)]
      [ORMField("CustomerID")]
      public CustomerClass Customer { get; set; }

      public int EmployeeID { get; set; }
      public DateTime OrderDate { get; set; }
      public DateTime RequireDate { get; set; }
      public DateTime ShippedDate { get; set; }
      public int ShipVia { get; set; }
      /// <summary>
      /// BindingSourceTests sorts on Freight, with ShipVia as the primary key of its two-column
      /// sort.
      /// </summary>
      public decimal Freight { get; set; }
      public string ShipName { get; set; }
      public string ShipAddress { get; set; }
      public string ShipCity { get; set; }
      public string ShipRegion { get; set; }
      public string ShipPostalCode { get; set; }
      public string ShipCountry { get; set; }
   }
}
