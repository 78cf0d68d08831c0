/*
 * Previews the rows an OLE DB connection and query return, in a read-only grid inside a dialog.
 * ShowDialog builds the candidate connection strings and queries from expressions, records the
 * command type, then opens the base dialog. Later, fillDataControl runs the current source and
 * query through an OleDbDataAdapter and binds the first result table. DataControl builds the grid
 * lazily, and fillDataControl reads the same field, so DataControl has to have been read first.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.Windows.Forms;

using GarbeNo.PDFMergician.Expressions;

namespace GarbeNo.PDFMergician.Controls
{
	public class OleDbPreviewDialog : DataPreviewDialog
	{
		/// <summary>
		/// Kept from ShowDialog for fillDataControl, which runs later and applies it to each
		/// command it builds.
		/// </summary>
		private CommandType commandType;


		public void ShowDialog(ComplexTextExpression connectionStringExpression, CommandType commandType, ComplexTextExpression commandTextExpression, string table)
		{
			this.commandType = commandType;

			sourceList = PreviewCollection.Create(connectionStringExpression);
			// With TableDirect the command text is a table name, so the query list holds just the
			// given table instead of expanding the command text expression.
			if (commandType == CommandType.TableDirect)
			{
				queryList = new ArrayList();
				queryList.Add(table);
			}
			else
			{
				queryList = PreviewCollection.Create(commandTextExpression);
			}
		
			base.ShowDialog();
		}

		private DataGrid	dataGrid;
		protected override System.Windows.Forms.Control DataControl
		{
			get
			{
				// Created once and added to the panel hidden; later reads return the same grid.
				if (dataGrid == null)
				{
					this.dataGrid = new System.Windows.Forms.DataGrid();
					this.dataGrid.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
					this.dataGrid.CaptionVisible = false;
					this.dataGrid.DataMember = "";
					this.dataGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
					this.dataGrid.Location = new System.Drawing.Point(168, 160);
					this.dataGrid.Name = "dataGrid";
					this.dataGrid.ReadOnly = true;
					this.dataGrid.Size = new System.Drawing.Size(96, 24);
					this.dataGrid.TabIndex = 2;
					this.dataGrid.Visible = false;
					this.panel.Controls.Add(this.dataGrid);
				}

				return dataGrid;
			}
		}

		protected override void fillDataControl()
		{
			try
			{
				using (OleDbConnection connection = new OleDbConnection(source))
				{
					connection.Open();
					OleDbCommand command = new OleDbCommand(query, connection);
					command.CommandType = commandType;
					OleDbDataAdapter adapter = new OleDbDataAdapter(command);
					DataSet ds = new DataSet();
					adapter.Fill(ds);
					// Only the first result set is shown; a command that yields none makes this
					// index throw, which the catch reports as a warning.
					DataTable table = ds.Tables[0];
					dataGrid.DataSource = table;
					SetNumberOfItems(table.Rows.Count);
				}
			}
			catch(Exception ex)
			{
				// Any failure from opening the connection through filling ends here; a failure
				// before binding leaves the grid as it was.
				MessageBox.Show("Failed to preview data: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		protected override string FirstLabel
		{
			get
			{
				return "Select a connection string to preview";
			}
		}

		protected override string SecondLabel
		{
			get
			{
				return "Select a SQL query to preview";
			}
		}

		protected override string Title
		{
			get
			{
				return "Preview OLE DB Data";
			}
		}
	}
}
