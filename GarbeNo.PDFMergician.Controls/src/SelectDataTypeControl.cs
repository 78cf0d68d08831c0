using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using GarbeNo.PDFMergician.Core;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// Shows either the full or the express picker according to Edition, and passes its TypeChanged
	/// on as its own.
	/// </summary>
	public class SelectDataTypeControl : SelectTypeControl
	{
		private Edition edition;
		private SelectFullDataTypeControl fullControl;
		private SelectExpressDataTypeControl expressControl;
		
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SelectDataTypeControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Both are docked to the top so that the height taken from PreferredHeight fits
			// whichever one is visible.
			fullControl.Dock = DockStyle.Top;
			expressControl.Dock = DockStyle.Top;
			
			// The Edition setter only updates on a change, so the default edition must be applied
			// here.
			UpdateControls();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
			this.fullControl = new SelectFullDataTypeControl();
			this.expressControl = new SelectExpressDataTypeControl();
			this.SuspendLayout();
			// 
			// fullControl
			// 
			this.fullControl.Location = new System.Drawing.Point(40, 40);
			this.fullControl.Name = "fullControl";
			this.fullControl.Size = new System.Drawing.Size(216, 152);
			this.fullControl.TabIndex = 0;
			this.fullControl.TypeChanged += new TypeChangedEventHandler(this.fullControl_TypeChanged);
			// 
			// expressControl
			// 
			this.expressControl.Location = new System.Drawing.Point(208, 176);
			this.expressControl.Name = "expressControl";
			this.expressControl.Size = new System.Drawing.Size(216, 40);
			this.expressControl.TabIndex = 1;
			this.expressControl.TypeChanged += new TypeChangedEventHandler(this.expressControl_TypeChanged);
			// 
			// SelectDataTypeControl
			// 
			this.Controls.Add(this.expressControl);
			this.Controls.Add(this.fullControl);
			this.Name = "SelectDataTypeControl";
			this.Size = new System.Drawing.Size(480, 312);
			this.ResumeLayout(false);

		}
		#endregion

		public void SelectType(Type newType)
		{
			// Editions other than PDFMergician and VisualMerge select nothing.
			switch (edition)
			{
				case Edition.PDFMergician:
					fullControl.SelectType(newType);
					break;
				case Edition.VisualMerge:
					expressControl.SelectType(newType);
					break;
			}
		}


		public Edition Edition
		{
			get
			{
				return edition;
			}

			set
			{
				if (edition != value)
				{
					edition = value;
					UpdateControls();
				}
			}
		}

		private void UpdateControls()
		{
			this.fullControl.Visible = edition == Edition.PDFMergician;
			this.expressControl.Visible = edition == Edition.VisualMerge;

			// Shrinks to the visible picker, for example 152 for PDFMergician and 40 for VisualMerge with the
			// designer sizes. Any other edition gives 0.
			this.Height = PreferredHeight;
		}

		public int PreferredHeight
		{
			get
			{
				switch (edition)
				{
					case Edition.PDFMergician:
						return fullControl.Height;
					case Edition.VisualMerge:
						return expressControl.Height;
					default:
						return 0;
				}
			}
		}

		private void fullControl_TypeChanged(object sender, TypeChangedEventArgs args)
		{
			fireTypeChanged(args.Type);
		}

		private void expressControl_TypeChanged(object sender, TypeChangedEventArgs args)
		{
			fireTypeChanged(args.Type);
		}

	}
}
