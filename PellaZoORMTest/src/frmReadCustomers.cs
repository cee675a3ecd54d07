/*
 * When the toolbar button is clicked, loads every customer through the shared engine and lists one
 * row per customer, keeping the object itself in the row's Tag.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PellaZo.ORM;

namespace PellaZo.ORM.Test {
    public partial class frmReadCustomers : Form {
        public frmReadCustomers() {
            InitializeComponent();
        }

        /// <summary>
        /// 刷新方法，读取全部的客户信息！ 
        /// </summary>
        private void btnRefresh_Click(object sender, EventArgs e) {

            // Cleared first so each click replaces the rows rather than appending. A null or empty
            // result leaves the list empty.
            lvwCustomers.Items.Clear();
           CustomerClass[] Customers = (CustomerClass[])Program.ORM.ReadInstances(
               "Select * from customers" ,  
               typeof(CustomerClass)
           ); //使用ORM引擎读取全部的客户信息
            if (Customers != null && Customers.Length > 0) {
               foreach (CustomerClass Customer in Customers) {
                    ListViewItem Item = new ListViewItem(Customer.ID.ToString());

                    Item.SubItems.Add(Customer.CompanyName);
                    Item.SubItems.Add(Customer.ContactName);
                    Item.SubItems.Add(Customer.Address);
                    Item.SubItems.Add(Customer.City);
                    Item.SubItems.Add(Customer.Region);
                    Item.Tag = Customer;
                    lvwCustomers.Items.Add(Item);
                }
            }
        }
    }
}
