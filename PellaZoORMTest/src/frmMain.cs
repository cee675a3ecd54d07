/*
 * Demo main window with one button that opens the customer-reading form.
 */
using System;
using System.Windows.Forms;

namespace PellaZo.ORM.Test {
    public partial class frmMain : Form {
        public frmMain() {
            InitializeComponent();
        }

        /// <summary>
        /// 打开读取客户信息的窗体
        /// </summary>
        private void btnReadCustomers_Click(object sender, EventArgs e) {
            frmReadCustomers frm = new frmReadCustomers();
            // Shown non-modally and owned by this window, so several can be open at once.
            frm.Show(this);
        }
    }
}
