/*
 * A fixed-size About dialog, centered on screen, showing a credit line and a clickable link. OK
 * closes it with an OK result.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace IxneTec
{
	public class About : Form
	{
		private System.ComponentModel.IContainer components = null;
		private Label label1;
		private LinkLabel lnkSiteUrl;
		private Button btnOK;

		public About()
		{
			InitializeComponent();
		}


		private void btnOK_Click(object sender, EventArgs e)
		{
			Close();
			DialogResult = DialogResult.OK;
		}


		private void lnkSiteUrl_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Opens whatever string About_Load stored as this link's data through Process.Start.
			Process.Start(e.Link.LinkData as string);
		}


		private void About_Load(object sender, EventArgs e)
		{
			// The click handler reads its target from LinkData, so the target must be attached
			// here before any click.
			LinkLabel.Link link = new LinkLabel.Link();
			link.LinkData = "http://tech.example/beltelors/";
			lnkSiteUrl.Links.Add(link);
		}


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
			this.label1 = new Label();
			this.lnkSiteUrl = new LinkLabel();
			this.btnOK = new Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new Point(38, 24);
			this.label1.Name = "label1";
			this.label1.Size = new Size(184, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "BelteLors © 2019 Sample Author";
			// 
			// lnkSiteUrl
			// 
			this.lnkSiteUrl.AutoSize = true;
			this.lnkSiteUrl.Location = new Point(39, 56);
			this.lnkSiteUrl.Name = "lnkSiteUrl";
			this.lnkSiteUrl.Size = new Size(192, 13);
			this.lnkSiteUrl.TabIndex = 1;
			this.lnkSiteUrl.TabStop = true;
			this.lnkSiteUrl.Text = "http://tech.example/beltelors/";
			this.lnkSiteUrl.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lnkSiteUrl_LinkClicked);
			// 
			// btnOK
			// 
			this.btnOK.Location = new Point(311, 60);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new Size(111, 36);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new EventHandler(this.btnOK_Click);
			// 
			// About
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(434, 108);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.lnkSiteUrl);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "About";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "About";
			this.Load += new EventHandler(this.About_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
