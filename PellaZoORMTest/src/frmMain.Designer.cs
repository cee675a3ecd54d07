namespace PellaZo.ORM.Test {
    partial class frmMain {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.btnReadCustomers = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnReadCustomers
            // 
            this.btnReadCustomers.Location = new System.Drawing.Point(12, 12);
            this.btnReadCustomers.Name = "btnReadCustomers";
            this.btnReadCustomers.Size = new System.Drawing.Size(180, 23);
            this.btnReadCustomers.TabIndex = 0;
            this.btnReadCustomers.Text = "Read customer instances";
            this.btnReadCustomers.UseVisualStyleBackColor = true;
            this.btnReadCustomers.Click += new System.EventHandler(this.btnReadCustomers_Click);
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 61);
            this.Controls.Add(this.btnReadCustomers);
            this.Name = "frmMain";
            this.Text = "PellaZo ORM Test";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button btnReadCustomers;
    }
}
