/*
 * Offers a fixed drop-down of three data source kinds, each paired with the Type it stands for.
 * SelectType selects the entry for a given Type. Any change of selection, by the user or by
 * SelectType, is passed on through fireTypeChanged with that entry's Type.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using GarbeNo.PDFMergician.Core;

namespace GarbeNo.PDFMergician.Controls
{
	public class SelectExpressDataTypeControl : SelectTypeControl
	{
		private System.Windows.Forms.ComboBox cbTypes;
		
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SelectExpressDataTypeControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Entries are ComboItem objects; the combo shows their ToString text and keeps the
			// Type for events.
			cbTypes.Items.Add(new ComboItem("Excel spreadsheet", typeof(XLSDataSource)));
			cbTypes.Items.Add(new ComboItem("Access database", typeof(MDBDataSource)));
			cbTypes.Items.Add(new ComboItem("Comma seperated file", typeof(CSVDataSource)));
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
			this.cbTypes = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// cbTypes
			// 
			this.cbTypes.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.cbTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbTypes.ItemHeight = 13;
			this.cbTypes.Location = new System.Drawing.Point(8, 8);
			this.cbTypes.Name = "cbTypes";
			this.cbTypes.Size = new System.Drawing.Size(472, 21);
			this.cbTypes.TabIndex = 5;
			this.cbTypes.SelectedIndexChanged += new System.EventHandler(this.cbTypes_SelectedIndexChanged);
			// 
			// SelectExpressDataTypeControl
			// 
			this.Controls.Add(this.cbTypes);
			this.Name = "SelectExpressDataTypeControl";
			this.Size = new System.Drawing.Size(488, 40);
			this.ResumeLayout(false);

		}
		#endregion
		
		public void SelectType(Type newType)
		{
			object selectedItem = null;
			
			foreach (ComboItem item in cbTypes.Items)
			{
				// Type objects are compared by reference, so only the exact type matches; a
				// subclass finds no entry.
				if (item.Type == newType)
				{
					selectedItem = item;
					break;
				}
			}

			// With no match this is null, which clears the selection.
			cbTypes.SelectedItem = selectedItem;
		}

		private void cbTypes_SelectedIndexChanged(object sender, EventArgs e)
		{
			ComboItem item = cbTypes.SelectedItem as ComboItem;
			// A cleared selection gives null here and raises no TypeChanged.
			if (item != null)
			{
				fireTypeChanged(item.Type);
			}
		}

		private class ComboItem
		{
			private readonly string name;
			private readonly Type type;

			public ComboItem(string name, Type type)
			{
				this.name = name;
				this.type = type;
			}

			public Type Type
			{
				get { return type; }
			}

			/// <summary>
			/// Supplies the text the combo box shows for this item.
			/// </summary>
			public override string ToString()
			{
				return name;
			}
		}
	}
}
