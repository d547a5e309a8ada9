namespace BelteLor
{
    partial class Settings
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.grpProgrammer = new System.Windows.Forms.GroupBox();
            this.rbParallel = new System.Windows.Forms.RadioButton();
            this.rbFtdi = new System.Windows.Forms.RadioButton();
            this.rbEvvefenUsb = new System.Windows.Forms.RadioButton();
            this.grpFtdi = new System.Windows.Forms.GroupBox();
            this.numFtdiClock = new System.Windows.Forms.NumericUpDown();
            this.lblFtdiClock = new System.Windows.Forms.Label();
            this.cmbFtdiDevice = new System.Windows.Forms.ComboBox();
            this.lblFtdiDevice = new System.Windows.Forms.Label();
            this.grpParallel = new System.Windows.Forms.GroupBox();
            this.cmbParallelSpeed = new System.Windows.Forms.ComboBox();
            this.lblParallelSpeed = new System.Windows.Forms.Label();
            this.numParallelAddress = new System.Windows.Forms.NumericUpDown();
            this.lblParallelAddress = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.grpProgrammer.SuspendLayout();
            this.grpFtdi.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numFtdiClock)).BeginInit();
            this.grpParallel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numParallelAddress)).BeginInit();
            this.SuspendLayout();
            // 
            // grpProgrammer
            // 
            this.grpProgrammer.Controls.Add(this.rbParallel);
            this.grpProgrammer.Controls.Add(this.rbFtdi);
            this.grpProgrammer.Controls.Add(this.rbEvvefenUsb);
            this.grpProgrammer.Location = new System.Drawing.Point(12, 12);
            this.grpProgrammer.Name = "grpProgrammer";
            this.grpProgrammer.Size = new System.Drawing.Size(360, 92);
            this.grpProgrammer.TabIndex = 0;
            this.grpProgrammer.TabStop = false;
            this.grpProgrammer.Text = "Programmer";
            // 
            // rbEvvefenUsb
            // 
            this.rbEvvefenUsb.AutoSize = true;
            this.rbEvvefenUsb.Location = new System.Drawing.Point(15, 19);
            this.rbEvvefenUsb.Name = "rbEvvefenUsb";
            this.rbEvvefenUsb.Size = new System.Drawing.Size(160, 17);
            this.rbEvvefenUsb.TabIndex = 0;
            this.rbEvvefenUsb.TabStop = true;
            this.rbEvvefenUsb.Text = "EVVEFEN USB-TOOLS dongle";
            this.rbEvvefenUsb.UseVisualStyleBackColor = true;
            // 
            // rbFtdi
            // 
            this.rbFtdi.AutoSize = true;
            this.rbFtdi.Location = new System.Drawing.Point(15, 42);
            this.rbFtdi.Name = "rbFtdi";
            this.rbFtdi.Size = new System.Drawing.Size(160, 17);
            this.rbFtdi.TabIndex = 1;
            this.rbFtdi.TabStop = true;
            this.rbFtdi.Text = "FTDI USB adapter (MPSSE)";
            this.rbFtdi.UseVisualStyleBackColor = true;
            // 
            // rbParallel
            // 
            this.rbParallel.AutoSize = true;
            this.rbParallel.Location = new System.Drawing.Point(15, 65);
            this.rbParallel.Name = "rbParallel";
            this.rbParallel.Size = new System.Drawing.Size(160, 17);
            this.rbParallel.TabIndex = 2;
            this.rbParallel.TabStop = true;
            this.rbParallel.Text = "Parallel port adapter";
            this.rbParallel.UseVisualStyleBackColor = true;
            // 
            // grpFtdi
            // 
            this.grpFtdi.Controls.Add(this.numFtdiClock);
            this.grpFtdi.Controls.Add(this.lblFtdiClock);
            this.grpFtdi.Controls.Add(this.cmbFtdiDevice);
            this.grpFtdi.Controls.Add(this.lblFtdiDevice);
            this.grpFtdi.Location = new System.Drawing.Point(12, 110);
            this.grpFtdi.Name = "grpFtdi";
            this.grpFtdi.Size = new System.Drawing.Size(360, 76);
            this.grpFtdi.TabIndex = 1;
            this.grpFtdi.TabStop = false;
            this.grpFtdi.Text = "FTDI";
            // 
            // lblFtdiDevice
            // 
            this.lblFtdiDevice.AutoSize = true;
            this.lblFtdiDevice.Location = new System.Drawing.Point(12, 22);
            this.lblFtdiDevice.Name = "lblFtdiDevice";
            this.lblFtdiDevice.Size = new System.Drawing.Size(47, 13);
            this.lblFtdiDevice.TabIndex = 0;
            this.lblFtdiDevice.Text = "Adapter:";
            // 
            // cmbFtdiDevice
            // 
            this.cmbFtdiDevice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFtdiDevice.Location = new System.Drawing.Point(110, 19);
            this.cmbFtdiDevice.Name = "cmbFtdiDevice";
            this.cmbFtdiDevice.Size = new System.Drawing.Size(235, 21);
            this.cmbFtdiDevice.TabIndex = 1;
            // 
            // lblFtdiClock
            // 
            this.lblFtdiClock.AutoSize = true;
            this.lblFtdiClock.Location = new System.Drawing.Point(12, 49);
            this.lblFtdiClock.Name = "lblFtdiClock";
            this.lblFtdiClock.Size = new System.Drawing.Size(60, 13);
            this.lblFtdiClock.TabIndex = 2;
            this.lblFtdiClock.Text = "Clock (Hz):";
            // 
            // numFtdiClock
            // 
            this.numFtdiClock.Increment = new decimal(new int[] { 1000, 0, 0, 0 });
            this.numFtdiClock.Location = new System.Drawing.Point(110, 46);
            this.numFtdiClock.Maximum = new decimal(new int[] { 3400000, 0, 0, 0 });
            this.numFtdiClock.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numFtdiClock.Name = "numFtdiClock";
            this.numFtdiClock.Size = new System.Drawing.Size(100, 20);
            this.numFtdiClock.TabIndex = 3;
            this.numFtdiClock.Value = new decimal(new int[] { 100000, 0, 0, 0 });
            // 
            // grpParallel
            // 
            this.grpParallel.Controls.Add(this.cmbParallelSpeed);
            this.grpParallel.Controls.Add(this.lblParallelSpeed);
            this.grpParallel.Controls.Add(this.numParallelAddress);
            this.grpParallel.Controls.Add(this.lblParallelAddress);
            this.grpParallel.Location = new System.Drawing.Point(12, 192);
            this.grpParallel.Name = "grpParallel";
            this.grpParallel.Size = new System.Drawing.Size(360, 76);
            this.grpParallel.TabIndex = 2;
            this.grpParallel.TabStop = false;
            this.grpParallel.Text = "Parallel port";
            // 
            // lblParallelAddress
            // 
            this.lblParallelAddress.AutoSize = true;
            this.lblParallelAddress.Location = new System.Drawing.Point(12, 22);
            this.lblParallelAddress.Name = "lblParallelAddress";
            this.lblParallelAddress.Size = new System.Drawing.Size(92, 13);
            this.lblParallelAddress.TabIndex = 0;
            this.lblParallelAddress.Text = "I/O address (hex):";
            // 
            // numParallelAddress
            // 
            this.numParallelAddress.Hexadecimal = true;
            this.numParallelAddress.Location = new System.Drawing.Point(110, 19);
            this.numParallelAddress.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.numParallelAddress.Name = "numParallelAddress";
            this.numParallelAddress.Size = new System.Drawing.Size(100, 20);
            this.numParallelAddress.TabIndex = 1;
            this.numParallelAddress.Value = new decimal(new int[] { 888, 0, 0, 0 });
            // 
            // lblParallelSpeed
            // 
            this.lblParallelSpeed.AutoSize = true;
            this.lblParallelSpeed.Location = new System.Drawing.Point(12, 49);
            this.lblParallelSpeed.Name = "lblParallelSpeed";
            this.lblParallelSpeed.Size = new System.Drawing.Size(41, 13);
            this.lblParallelSpeed.TabIndex = 2;
            this.lblParallelSpeed.Text = "Speed:";
            // 
            // cmbParallelSpeed
            // 
            this.cmbParallelSpeed.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbParallelSpeed.Items.AddRange(new object[] {
            "10%",
            "20%",
            "30%",
            "40%",
            "50%",
            "60%",
            "70%",
            "80%",
            "90%",
            "100%"});
            this.cmbParallelSpeed.Location = new System.Drawing.Point(110, 46);
            this.cmbParallelSpeed.Name = "cmbParallelSpeed";
            this.cmbParallelSpeed.Size = new System.Drawing.Size(100, 21);
            this.cmbParallelSpeed.TabIndex = 3;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(216, 280);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 28);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(297, 280);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 28);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // Settings
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(384, 320);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.grpParallel);
            this.Controls.Add(this.grpFtdi);
            this.Controls.Add(this.grpProgrammer);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Settings";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Settings";
            this.Load += new System.EventHandler(this.Settings_Load);
            this.grpProgrammer.ResumeLayout(false);
            this.grpProgrammer.PerformLayout();
            this.grpFtdi.ResumeLayout(false);
            this.grpFtdi.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numFtdiClock)).EndInit();
            this.grpParallel.ResumeLayout(false);
            this.grpParallel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numParallelAddress)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox grpProgrammer;
        private System.Windows.Forms.RadioButton rbParallel;
        private System.Windows.Forms.RadioButton rbFtdi;
        private System.Windows.Forms.RadioButton rbEvvefenUsb;
        private System.Windows.Forms.GroupBox grpFtdi;
        private System.Windows.Forms.NumericUpDown numFtdiClock;
        private System.Windows.Forms.Label lblFtdiClock;
        private System.Windows.Forms.ComboBox cmbFtdiDevice;
        private System.Windows.Forms.Label lblFtdiDevice;
        private System.Windows.Forms.GroupBox grpParallel;
        private System.Windows.Forms.ComboBox cmbParallelSpeed;
        private System.Windows.Forms.Label lblParallelSpeed;
        private System.Windows.Forms.NumericUpDown numParallelAddress;
        private System.Windows.Forms.Label lblParallelAddress;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
    }
}
