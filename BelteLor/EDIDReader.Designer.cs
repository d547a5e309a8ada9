namespace BelteLor
{
    partial class EDIDReader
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
            this.btnRead = new System.Windows.Forms.Button();
            this.chk256 = new System.Windows.Forms.CheckBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.txtEdid = new System.Windows.Forms.TextBox();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.SuspendLayout();
            // 
            // btnRead
            // 
            this.btnRead.Location = new System.Drawing.Point(12, 12);
            this.btnRead.Name = "btnRead";
            this.btnRead.Size = new System.Drawing.Size(91, 30);
            this.btnRead.TabIndex = 0;
            this.btnRead.Text = "Read";
            this.btnRead.UseVisualStyleBackColor = true;
            this.btnRead.Click += new System.EventHandler(this.btnRead_Click);
            // 
            // chk256
            // 
            this.chk256.AutoSize = true;
            this.chk256.Location = new System.Drawing.Point(115, 19);
            this.chk256.Name = "chk256";
            this.chk256.Size = new System.Drawing.Size(74, 17);
            this.chk256.TabIndex = 1;
            this.chk256.Text = "256 bytes";
            this.chk256.UseVisualStyleBackColor = true;
            // 
            // btnSave
            // 
            this.btnSave.Enabled = false;
            this.btnSave.Location = new System.Drawing.Point(331, 12);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(91, 30);
            this.btnSave.TabIndex = 2;
            this.btnSave.Text = "Save...";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // txtEdid
            // 
            this.txtEdid.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.txtEdid.Font = new System.Drawing.Font("Courier New", 8.25F);
            this.txtEdid.Location = new System.Drawing.Point(12, 48);
            this.txtEdid.Multiline = true;
            this.txtEdid.Name = "txtEdid";
            this.txtEdid.ReadOnly = true;
            this.txtEdid.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtEdid.Size = new System.Drawing.Size(410, 240);
            this.txtEdid.TabIndex = 3;
            // 
            // EDIDReader
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(434, 300);
            this.Controls.Add(this.txtEdid);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.chk256);
            this.Controls.Add(this.btnRead);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EDIDReader";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "EDID Reader";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnRead;
        private System.Windows.Forms.CheckBox chk256;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.TextBox txtEdid;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
    }
}
