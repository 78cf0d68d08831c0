/*
 * A Windows Forms control that lets the user bind a merge Field to one column of the Data node it
 * sits under. Setting Field climbs the parent chain to that Data node and fills a drop-down list
 * with the sorted query names. It then preselects the entry whose expression equals the field's
 * current expression text. Picking an entry writes that entry's "$[data:field]" expression back
 * into the field's Expression.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GarbeNo.PDFMergician.Core;

namespace GarbeNo.PDFMergician.Controls.Simple
{
	public class DataFieldControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cbFields;
		private GarbeNo.PDFMergician.Core.Field fieldNode = null;
		private System.ComponentModel.Container components = null;

		public DataFieldControl()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Assigning the field already held does nothing; any other value clears the list and
		/// refills it only when it is not null.
		/// </summary>
		public GarbeNo.PDFMergician.Core.Field Field
		{
			get
			{
				return fieldNode;
			}
			set
			{
				if(fieldNode != value)
				{
					fieldNode = value;
					cbFields.Items.Clear();
					if(fieldNode != null)
					{
						InitFields();
					}
				}
			}
		}

		private void InitFields()
		{
			Data data = GetDataNode(fieldNode);

			// A field with no Data ancestor, or whose Data node has no source yet, gets an empty list.
			if (data == null || data.DataSource == null)
				return;

			string[] queries = fieldNode.GetQueries(data.Name, null);
		    // Sorting makes the list alphabetical no matter what order GetQueries returns.
		    Array.Sort(queries);

		    FieldData match = null;

			foreach(string query in queries)
			{
				// For query "Name" under Data node "Orders", the entry shows "Name" and carries
				// "$[Orders:Name]".
				FieldData fdata = new FieldData(query, data);
				cbFields.Items.Add(fdata);

				if(fieldNode.Expression != null &&
				   fieldNode.Expression.Text == fdata.Expression)
				    match = fdata;
			}

			// With no matching entry, match stays null and nothing is selected.
			cbFields.SelectedItem = match;
		}

		/// <summary>
		/// Locates the Data node for the given node
		/// </summary>
		/// <param name="node">node</param>
		/// <returns>Data node</returns>
		static Data GetDataNode(MergeNode node)
		{
			// Recursion follows Parent links until it reaches a Data node or a null parent, which
			// yields null.
			if (node is Data)
			{
				return node as Data;
			}
			if (node != null)
			{
				return GetDataNode(node.Parent);
			}

			return null;
		}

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
			this.label1 = new System.Windows.Forms.Label();
			this.cbFields = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			this.label1.ForeColor = System.Drawing.SystemColors.WindowText;
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(304, 23);
			this.label1.TabIndex = 1;
			this.label1.Text = "Specify data source field";
			// 
			// cbFields
			// 
			this.cbFields.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			this.cbFields.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbFields.Location = new System.Drawing.Point(8, 32);
			this.cbFields.Name = "cbFields";
			this.cbFields.Size = new System.Drawing.Size(280, 21);
			this.cbFields.TabIndex = 2;
			this.cbFields.SelectedIndexChanged += new System.EventHandler(this.cbFields_SelectedIndexChanged);
			// 
			// DataFieldControl
			// 
			this.Controls.Add(this.cbFields);
			this.Controls.Add(this.label1);
			this.Name = "DataFieldControl";
			this.Size = new System.Drawing.Size(344, 64);
			this.ResumeLayout(false);
		}
		#endregion

		private void cbFields_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(fieldNode != null)
			{
				FieldData data = cbFields.SelectedItem as FieldData;
				// Only an existing Expression is updated; a field without one is left unchanged.
				// Preselection in InitFields also runs this and rewrites the same text.
				if(data != null && fieldNode.Expression != null)
				{
					fieldNode.Expression.Text = data.Expression;
				}
			}
		}

		/// <summary>
		/// Field data holder class
		/// </summary>
		class FieldData
		{
			private string expression;
			private string fieldName;

			public FieldData(string fieldName, Data dataNode)
			{
				this.fieldName = fieldName;
				expression = String.Format("$[{0}:{1}]", dataNode.Name, fieldName);
			}

			public string FieldName
			{
				get
				{
					return fieldName;
				}
			}

			public string Expression
			{
				get
				{
					return expression;
				}
			}

			public override string ToString()
			{
				return fieldName;
			}
		} 
	}
}
