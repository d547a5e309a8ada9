namespace BelteLor
{
    partial class EVVEFENForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EVVEFENForm));
            this.txtOutput = new System.Windows.Forms.TextBox();
            this.btnReset = new System.Windows.Forms.Button();
            this.btnErase = new System.Windows.Forms.Button();
            this.btnProgram = new System.Windows.Forms.Button();
            this.btnOpenBank0 = new System.Windows.Forms.Button();
            this.btnOpenBank1 = new System.Windows.Forms.Button();
            this.lblBlock0 = new System.Windows.Forms.Label();
            this.lblBlock1 = new System.Windows.Forms.Label();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkReload = new System.Windows.Forms.CheckBox();
            this.btnOpenXml = new System.Windows.Forms.Button();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openBank0ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openBank1ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openXMLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.actionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.readTargetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.resetTargetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.eraseTargetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.programTargetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.edidReaderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.readmeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.grpDevice = new System.Windows.Forms.GroupBox();
            this.chkRtd2660 = new System.Windows.Forms.RadioButton();
            this.chkRtd2120 = new System.Windows.Forms.RadioButton();
            this.btnRead = new System.Windows.Forms.Button();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.grpDevice.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtOutput
            // 
            this.txtOutput.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.txtOutput.Location = new System.Drawing.Point(12, 207);
            this.txtOutput.Multiline = true;
            this.txtOutput.Name = "txtOutput";
            this.txtOutput.ReadOnly = true;
            this.txtOutput.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtOutput.Size = new System.Drawing.Size(492, 136);
            this.txtOutput.TabIndex = 9;
            // 
            // btnReset
            // 
            this.btnReset.Enabled = false;
            this.btnReset.Location = new System.Drawing.Point(104, 93);
            this.btnReset.Name = "btnReset";
            this.btnReset.Size = new System.Drawing.Size(91, 35);
            this.btnReset.TabIndex = 3;
            this.btnReset.Text = "Reset target";
            this.btnReset.UseVisualStyleBackColor = true;
            this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
            // 
            // btnErase
            // 
            this.btnErase.Enabled = false;
            this.btnErase.Location = new System.Drawing.Point(201, 93);
            this.btnErase.Name = "btnErase";
            this.btnErase.Size = new System.Drawing.Size(88, 35);
            this.btnErase.TabIndex = 4;
            this.btnErase.Text = "Erase target";
            this.btnErase.UseVisualStyleBackColor = true;
            this.btnErase.Click += new System.EventHandler(this.btnErase_Click);
            // 
            // btnProgram
            // 
            this.btnProgram.Enabled = false;
            this.btnProgram.Location = new System.Drawing.Point(296, 93);
            this.btnProgram.Name = "btnProgram";
            this.btnProgram.Size = new System.Drawing.Size(97, 35);
            this.btnProgram.TabIndex = 5;
            this.btnProgram.Text = "Program target";
            this.btnProgram.UseVisualStyleBackColor = true;
            this.btnProgram.Click += new System.EventHandler(this.btnProgram_Click);
            // 
            // btnOpenBank0
            // 
            this.btnOpenBank0.Location = new System.Drawing.Point(12, 29);
            this.btnOpenBank0.Name = "btnOpenBank0";
            this.btnOpenBank0.Size = new System.Drawing.Size(120, 35);
            this.btnOpenBank0.TabIndex = 0;
            this.btnOpenBank0.Text = "Open bank 0...";
            this.btnOpenBank0.UseVisualStyleBackColor = true;
            this.btnOpenBank0.Click += new System.EventHandler(this.btnOpenBank0_Click);
            // 
            // btnOpenBank1
            // 
            this.btnOpenBank1.Location = new System.Drawing.Point(138, 29);
            this.btnOpenBank1.Name = "btnOpenBank1";
            this.btnOpenBank1.Size = new System.Drawing.Size(120, 35);
            this.btnOpenBank1.TabIndex = 1;
            this.btnOpenBank1.Text = "Open bank 1...";
            this.btnOpenBank1.UseVisualStyleBackColor = true;
            this.btnOpenBank1.Click += new System.EventHandler(this.btnOpenBank1_Click);
            // 
            // lblBlock0
            // 
            this.lblBlock0.AutoSize = true;
            this.lblBlock0.Location = new System.Drawing.Point(6, 19);
            this.lblBlock0.Name = "lblBlock0";
            this.lblBlock0.Size = new System.Drawing.Size(134, 13);
            this.lblBlock0.TabIndex = 6;
            this.lblBlock0.Text = "No firmware bank 0 loaded";
            // 
            // lblBlock1
            // 
            this.lblBlock1.AutoSize = true;
            this.lblBlock1.Location = new System.Drawing.Point(6, 39);
            this.lblBlock1.Name = "lblBlock1";
            this.lblBlock1.Size = new System.Drawing.Size(134, 13);
            this.lblBlock1.TabIndex = 7;
            this.lblBlock1.Text = "No firmware bank 1 loaded";
            // 
            // openFileDialog
            // 
            this.openFileDialog.FileName = "openFileDialog";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.lblBlock1);
            this.groupBox1.Controls.Add(this.lblBlock0);
            this.groupBox1.Location = new System.Drawing.Point(12, 134);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(493, 63);
            this.groupBox1.TabIndex = 8;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Loaded file information";
            // 
            // chkReload
            // 
            this.chkReload.AutoSize = true;
            this.chkReload.Location = new System.Drawing.Point(14, 71);
            this.chkReload.Name = "chkReload";
            this.chkReload.Size = new System.Drawing.Size(177, 17);
            this.chkReload.TabIndex = 8;
            this.chkReload.Text = "Reload files before programming";
            this.chkReload.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.chkReload.UseVisualStyleBackColor = true;
            this.chkReload.CheckedChanged += new System.EventHandler(this.chkReload_CheckedChanged);
            // 
            // btnOpenXml
            // 
            this.btnOpenXml.Location = new System.Drawing.Point(295, 29);
            this.btnOpenXml.Name = "btnOpenXml";
            this.btnOpenXml.Size = new System.Drawing.Size(98, 35);
            this.btnOpenXml.TabIndex = 2;
            this.btnOpenXml.Text = "Open set...";
            this.btnOpenXml.UseVisualStyleBackColor = true;
            this.btnOpenXml.Click += new System.EventHandler(this.btnOpenXml_Click);
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.actionToolStripMenuItem,
            this.toolsToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(517, 24);
            this.menuStrip1.TabIndex = 11;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openBank0ToolStripMenuItem,
            this.openBank1ToolStripMenuItem,
            this.openXMLToolStripMenuItem,
            this.toolStripSeparator2,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // openBank0ToolStripMenuItem
            // 
            this.openBank0ToolStripMenuItem.Name = "openBank0ToolStripMenuItem";
            this.openBank0ToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.openBank0ToolStripMenuItem.Text = "Open Bank &0...";
            this.openBank0ToolStripMenuItem.Click += new System.EventHandler(this.btnOpenBank0_Click);
            // 
            // openBank1ToolStripMenuItem
            // 
            this.openBank1ToolStripMenuItem.Name = "openBank1ToolStripMenuItem";
            this.openBank1ToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.openBank1ToolStripMenuItem.Text = "Open Bank &1...";
            this.openBank1ToolStripMenuItem.Click += new System.EventHandler(this.btnOpenBank1_Click);
            // 
            // openXMLToolStripMenuItem
            // 
            this.openXMLToolStripMenuItem.Name = "openXMLToolStripMenuItem";
            this.openXMLToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.openXMLToolStripMenuItem.Text = "&Open set...";
            this.openXMLToolStripMenuItem.Click += new System.EventHandler(this.btnOpenXml_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(149, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.exitToolStripMenuItem.Text = "E&xit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // actionToolStripMenuItem
            // 
            this.actionToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.readTargetToolStripMenuItem,
            this.resetTargetToolStripMenuItem,
            this.eraseTargetToolStripMenuItem,
            this.programTargetToolStripMenuItem});
            this.actionToolStripMenuItem.Enabled = false;
            this.actionToolStripMenuItem.Name = "actionToolStripMenuItem";
            this.actionToolStripMenuItem.Size = new System.Drawing.Size(54, 20);
            this.actionToolStripMenuItem.Text = "&Action";
            // 
            // readTargetToolStripMenuItem
            // 
            this.readTargetToolStripMenuItem.Name = "readTargetToolStripMenuItem";
            this.readTargetToolStripMenuItem.Size = new System.Drawing.Size(154, 22);
            this.readTargetToolStripMenuItem.Text = "&Read target";
            this.readTargetToolStripMenuItem.Click += new System.EventHandler(this.btnRead_Click);
            // 
            // resetTargetToolStripMenuItem
            // 
            this.resetTargetToolStripMenuItem.Enabled = false;
            this.resetTargetToolStripMenuItem.Name = "resetTargetToolStripMenuItem";
            this.resetTargetToolStripMenuItem.Size = new System.Drawing.Size(154, 22);
            this.resetTargetToolStripMenuItem.Text = "R&eset target";
            this.resetTargetToolStripMenuItem.Click += new System.EventHandler(this.btnReset_Click);
            // 
            // eraseTargetToolStripMenuItem
            // 
            this.eraseTargetToolStripMenuItem.Enabled = false;
            this.eraseTargetToolStripMenuItem.Name = "eraseTargetToolStripMenuItem";
            this.eraseTargetToolStripMenuItem.Size = new System.Drawing.Size(154, 22);
            this.eraseTargetToolStripMenuItem.Text = "&Erase target";
            this.eraseTargetToolStripMenuItem.Click += new System.EventHandler(this.btnErase_Click);
            // 
            // programTargetToolStripMenuItem
            // 
            this.programTargetToolStripMenuItem.Enabled = false;
            this.programTargetToolStripMenuItem.Name = "programTargetToolStripMenuItem";
            this.programTargetToolStripMenuItem.Size = new System.Drawing.Size(154, 22);
            this.programTargetToolStripMenuItem.Text = "&Program target";
            this.programTargetToolStripMenuItem.Click += new System.EventHandler(this.btnProgram_Click);
            // 
            // toolsToolStripMenuItem
            // 
            this.toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.edidReaderToolStripMenuItem,
            this.settingsToolStripMenuItem});
            this.toolsToolStripMenuItem.Enabled = false;
            this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
            this.toolsToolStripMenuItem.Size = new System.Drawing.Size(48, 20);
            this.toolsToolStripMenuItem.Text = "&Tools";
            // 
            // edidReaderToolStripMenuItem
            // 
            this.edidReaderToolStripMenuItem.Enabled = false;
            this.edidReaderToolStripMenuItem.Name = "edidReaderToolStripMenuItem";
            this.edidReaderToolStripMenuItem.Size = new System.Drawing.Size(147, 22);
            this.edidReaderToolStripMenuItem.Text = "&EDID Reader...";
            this.edidReaderToolStripMenuItem.Click += new System.EventHandler(this.edidReaderToolStripMenuItem_Click);
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.Enabled = false;
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            this.settingsToolStripMenuItem.Size = new System.Drawing.Size(147, 22);
            this.settingsToolStripMenuItem.Text = "&Settings...";
            this.settingsToolStripMenuItem.Click += new System.EventHandler(this.settingsToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.readmeToolStripMenuItem,
            this.toolStripSeparator1,
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "&Help";
            // 
            // readmeToolStripMenuItem
            // 
            this.readmeToolStripMenuItem.Name = "readmeToolStripMenuItem";
            this.readmeToolStripMenuItem.Size = new System.Drawing.Size(117, 22);
            this.readmeToolStripMenuItem.Text = "&Readme";
            this.readmeToolStripMenuItem.Click += new System.EventHandler(this.readmeToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(114, 6);
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(117, 22);
            this.aboutToolStripMenuItem.Text = "&About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // grpDevice
            // 
            this.grpDevice.Controls.Add(this.chkRtd2660);
            this.grpDevice.Controls.Add(this.chkRtd2120);
            this.grpDevice.Location = new System.Drawing.Point(403, 29);
            this.grpDevice.Name = "grpDevice";
            this.grpDevice.Size = new System.Drawing.Size(101, 99);
            this.grpDevice.TabIndex = 12;
            this.grpDevice.TabStop = false;
            this.grpDevice.Text = "Device";
            // 
            // chkRtd2660
            // 
            this.chkRtd2660.AutoSize = true;
            this.chkRtd2660.Location = new System.Drawing.Point(18, 44);
            this.chkRtd2660.Name = "chkRtd2660";
            this.chkRtd2660.Size = new System.Drawing.Size(72, 17);
            this.chkRtd2660.TabIndex = 7;
            this.chkRtd2660.Text = "RTD2660";
            this.chkRtd2660.UseVisualStyleBackColor = true;
            this.chkRtd2660.CheckedChanged += new System.EventHandler(this.chkRtd2660_CheckedChanged);
            // 
            // chkRtd2120
            // 
            this.chkRtd2120.AutoSize = true;
            this.chkRtd2120.Checked = true;
            this.chkRtd2120.Location = new System.Drawing.Point(18, 21);
            this.chkRtd2120.Name = "chkRtd2120";
            this.chkRtd2120.Size = new System.Drawing.Size(72, 17);
            this.chkRtd2120.TabIndex = 6;
            this.chkRtd2120.TabStop = true;
            this.chkRtd2120.Text = "RTD2120";
            this.chkRtd2120.UseVisualStyleBackColor = true;
            this.chkRtd2120.CheckedChanged += new System.EventHandler(this.chkRtd2120_CheckedChanged);
            // 
            // btnRead
            // 
            this.btnRead.Enabled = false;
            this.btnRead.Location = new System.Drawing.Point(12, 93);
            this.btnRead.Name = "btnRead";
            this.btnRead.Size = new System.Drawing.Size(86, 35);
            this.btnRead.TabIndex = 13;
            this.btnRead.Text = "Read target";
            this.btnRead.UseVisualStyleBackColor = true;
            this.btnRead.Click += new System.EventHandler(this.btnRead_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(265, 40);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(22, 13);
            this.label1.TabIndex = 14;
            this.label1.Text = "-or-";
            // 
            // EVVEFENForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(517, 358);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnRead);
            this.Controls.Add(this.chkReload);
            this.Controls.Add(this.grpDevice);
            this.Controls.Add(this.btnOpenXml);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnOpenBank1);
            this.Controls.Add(this.btnOpenBank0);
            this.Controls.Add(this.btnProgram);
            this.Controls.Add(this.btnErase);
            this.Controls.Add(this.btnReset);
            this.Controls.Add(this.txtOutput);
            this.Controls.Add(this.menuStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.MaximizeBox = false;
            this.Name = "EVVEFENForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "BelteLor";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.EVVEFENForm_FormClosing);
            this.Load += new System.EventHandler(this.EVVEFENForm_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.grpDevice.ResumeLayout(false);
            this.grpDevice.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox txtOutput;
        private System.Windows.Forms.Button btnReset;
        private System.Windows.Forms.Button btnErase;
        private System.Windows.Forms.Button btnProgram;
        private System.Windows.Forms.Button btnOpenBank0;
        private System.Windows.Forms.Button btnOpenBank1;
        private System.Windows.Forms.Label lblBlock0;
        private System.Windows.Forms.Label lblBlock1;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button btnOpenXml;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem readmeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openXMLToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem actionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem resetTargetToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem eraseTargetToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem programTargetToolStripMenuItem;
        private System.Windows.Forms.GroupBox grpDevice;
        private System.Windows.Forms.RadioButton chkRtd2660;
        private System.Windows.Forms.RadioButton chkRtd2120;
        private System.Windows.Forms.ToolStripMenuItem openBank0ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openBank1ToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem toolsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem edidReaderToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem;
        private System.Windows.Forms.CheckBox chkReload;
        private System.Windows.Forms.Button btnRead;
        private System.Windows.Forms.ToolStripMenuItem readTargetToolStripMenuItem;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        private System.Windows.Forms.Label label1;
    }
}
