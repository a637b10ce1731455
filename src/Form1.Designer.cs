namespace DJX81_Flash_win7 {
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;
        
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        private void InitializeComponent()
        {
            this.cmbPort = new System.Windows.Forms.ComboBox();
            this.btnOpen = new System.Windows.Forms.Button();
            this.chkWide = new System.Windows.Forms.CheckBox();
            this.btnWrite = new System.Windows.Forms.Button();
            this.txtAdr = new System.Windows.Forms.TextBox();
            this.pbWrite = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // cmbPort
            // 
            this.cmbPort.Location = new System.Drawing.Point(12, 12);
            this.cmbPort.Name = "cmbPort";
            this.cmbPort.Size = new System.Drawing.Size(160, 21);
            this.cmbPort.TabIndex = 0;
            // 
            // btnOpen
            // 
            this.btnOpen.Location = new System.Drawing.Point(184, 10);
            this.btnOpen.Name = "btnOpen";
            this.btnOpen.Size = new System.Drawing.Size(88, 25);
            this.btnOpen.TabIndex = 1;
            this.btnOpen.Text = "Open";
            this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
            // 
            // chkWide
            // 
            this.chkWide.Location = new System.Drawing.Point(12, 44);
            this.chkWide.Name = "chkWide";
            this.chkWide.Size = new System.Drawing.Size(160, 24);
            this.chkWide.TabIndex = 2;
            this.chkWide.Text = "Erase from FFF60000";
            // 
            // btnWrite
            // 
            this.btnWrite.Location = new System.Drawing.Point(184, 44);
            this.btnWrite.Name = "btnWrite";
            this.btnWrite.Size = new System.Drawing.Size(88, 25);
            this.btnWrite.TabIndex = 3;
            this.btnWrite.Text = "Write";
            this.btnWrite.Click += new System.EventHandler(this.btnWrite_Click);
            // 
            // txtAdr
            // 
            this.txtAdr.Location = new System.Drawing.Point(12, 78);
            this.txtAdr.Name = "txtAdr";
            this.txtAdr.ReadOnly = true;
            this.txtAdr.Size = new System.Drawing.Size(80, 20);
            this.txtAdr.TabIndex = 4;
            // 
            // pbWrite
            // 
            this.pbWrite.Location = new System.Drawing.Point(100, 78);
            this.pbWrite.Name = "pbWrite";
            this.pbWrite.Size = new System.Drawing.Size(172, 20);
            this.pbWrite.TabIndex = 5;
            // 
            // Form1
            // 
            this.ClientSize = new System.Drawing.Size(284, 110);
            this.Controls.Add(this.cmbPort);
            this.Controls.Add(this.btnOpen);
            this.Controls.Add(this.chkWide);
            this.Controls.Add(this.btnWrite);
            this.Controls.Add(this.txtAdr);
            this.Controls.Add(this.pbWrite);
            this.Name = "Form1";
            this.Text = "DJX81 Flash";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        
        private System.Windows.Forms.ComboBox cmbPort;
        private System.Windows.Forms.Button btnOpen;
        private System.Windows.Forms.CheckBox chkWide;
        private System.Windows.Forms.Button btnWrite;
        private System.Windows.Forms.TextBox txtAdr;
        private System.Windows.Forms.ProgressBar pbWrite;
    }
}
