/*
 * Shows the settings for a single page node. Assigning MergeNode stores the node as a Page and
 * hands it to the nested page settings control. That control sits under a "Page settings" header
 * inside a scrolling panel.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using GarbeNo.PDFMergician.Core;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// Summary description for BasicPageWorkingArea.
	/// </summary>
	public class BasicPageWorkingArea : WorkingArea
	{
		private GarbeNo.PDFMergician.Core.Page pageNode;
		private System.Windows.Forms.Panel mainPanel;
		private GarbeNo.PDFMergician.Controls.HeaderPanel collapsablePanel1;
		private GarbeNo.PDFMergician.Controls.PageSettingsControl pageSettingsControl;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public BasicPageWorkingArea()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		#region IWorkingArea implementation

		public override MergeNode MergeNode
		{
			get
			{
				return pageNode;
			}

			set
			{
				// The as cast yields null for any node that is not a Page, and the getter then
				// returns that null.
				pageNode = value as Page;

				// The test is on value rather than pageNode, so a node that is not a Page still
				// reaches setPage, which is passed null.
				if(value != null)
				{
					pageSettingsControl.setPage(pageNode);
				}
			}
		}

		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(BasicPageWorkingArea));
			this.mainPanel = new System.Windows.Forms.Panel();
			this.collapsablePanel1 = new GarbeNo.PDFMergician.Controls.HeaderPanel();
			this.pageSettingsControl = new GarbeNo.PDFMergician.Controls.PageSettingsControl();
			this.mainPanel.SuspendLayout();
			this.collapsablePanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainPanel
			// 
			this.mainPanel.AutoScroll = true;
			this.mainPanel.Controls.Add(this.collapsablePanel1);
			this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainPanel.DockPadding.All = 5;
			this.mainPanel.Location = new System.Drawing.Point(0, 0);
			this.mainPanel.Name = "mainPanel";
			this.mainPanel.Size = new System.Drawing.Size(344, 704);
			this.mainPanel.TabIndex = 0;
			// 
			// collapsablePanel1
			// 
			this.collapsablePanel1.BackColor = System.Drawing.SystemColors.Control;
			this.collapsablePanel1.Controls.Add(this.pageSettingsControl);
			this.collapsablePanel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.collapsablePanel1.Location = new System.Drawing.Point(5, 5);
			this.collapsablePanel1.Name = "collapsablePanel1";
			this.collapsablePanel1.Size = new System.Drawing.Size(334, 147);
			this.collapsablePanel1.TabIndex = 0;
			this.collapsablePanel1.TextColor = System.Drawing.SystemColors.ControlText;
			this.collapsablePanel1.Title = "Page settings";
			this.collapsablePanel1.TitleFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			// 
			// pageSettingsControl
			// 
			this.pageSettingsControl.DataSource = null;
			this.pageSettingsControl.Description = "";
			this.pageSettingsControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pageSettingsControl.DockPadding.All = 5;
			this.pageSettingsControl.Location = new System.Drawing.Point(0, 25);
			this.pageSettingsControl.Name = "pageSettingsControl";
			this.pageSettingsControl.Size = new System.Drawing.Size(334, 122);
			this.pageSettingsControl.TabIndex = 1;
			this.pageSettingsControl.Title = "";
			// 
			// BasicPageWorkingArea
			// 
			this.AutoScroll = true;
			this.Controls.Add(this.mainPanel);
			this.Description = "Page";
			this.Icon = ((System.Drawing.Image)(resources.GetObject("$this.Icon")));
			this.Name = "BasicPageWorkingArea";
			this.Size = new System.Drawing.Size(344, 704);
			this.mainPanel.ResumeLayout(false);
			this.collapsablePanel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
