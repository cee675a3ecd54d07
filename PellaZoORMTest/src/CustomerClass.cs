/*
 * Demo entity that the ORM maps to the Customers table. It is keyed by ID, stored in column
 * CustomerID, and has a delayed one-to-many Orders list linked through OrderClass.Customer. The
 * tests read, add, change and delete rows through it.
 */
using System;
using System.Collections.Generic;

namespace PellaZo.ORM.Test {
   /// <summary>
   /// 客户信息，映射到 Customers 表
   /// </summary>
   [ORMType("Customers")]
   public class CustomerClass {
      /// <summary>
      /// 客户编号
      /// </summary>
      [ORMKeyField]
      [ORMField("CustomerID")]
      public string ID { get; set; }

      /// <summary>
      /// These properties carry no ORMField attribute; the tests read City and CompanyName back
      /// from columns of the same names.
      /// </summary>
      public string Address { get; set; }
      public string City { get; set; }
      public string CompanyName { get; set; }
      public string ContactName { get; set; }
      public string ContactTitle { get; set; }
      public string Country { get; set; }
      public string Email { get; set; }
      public string Fax { get; set; }
      public string Phone { get; set; }
      public string PostalCode { get; set; }
      public string Region { get; set; }
      public string WebSite { get; set; }

      /// <summary>
      /// 客户的订单，第一次读取时加载
      /// </summary>
      [ORMDelay]
      [ORMRelation(ORMRelationStyle.OneToMany, "Customer")]
      public virtual List<OrderClass> Orders { get; set; }
   }
}
