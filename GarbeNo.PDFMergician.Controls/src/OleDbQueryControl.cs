/*
 * Edits how an IDbDataSource queries its database, either by picking a table or by writing a SQL
 * expression. The DbDataSource setter loads the source into the radio buttons, table list and
 * expression editor. updateQueryControls then shows only the controls for the current QueryMethod.
 * The radio handlers write QueryMethod back and table choices write Table back. The table list is
 * fetched from GetTables each time it drops down or Refresh is clicked. The Preview button only
 * raises the Preview event for the host to act on.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.OleDb;
using GarbeNo.PDFMergician.Core;

namespace GarbeNo.PDFMergician.Controls
{
	public class OleDbQueryControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.GroupBox groupBox;
		private System.Windows.Forms.RadioButton selectTable;
		private System.Windows.Forms.ComboBox tablesList;
		private System.Windows.Forms.Panel queryPanel;
		private ExpressionControl sqlExpression;
		private System.Windows.Forms.Label queryLabel;
		private System.Windows.Forms.RadioButton specifySQL;
		private System.Windows.Forms.Button preview;
		private System.Windows.Forms.Button refreshTables;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public OleDbQueryControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

		}

		internal IDbDataSource DbDataSource
		{
			set
			{
				this.dbDataSource = value;

				this.sqlExpression.Expression = dbDataSource.Command;
				
				// When tables cannot be listed, SQL mode is forced. Checking specifySQL raises its
				// handler, which switches QueryMethod to SQL. In other cases the radio
				// matches QueryMethod and the handler does nothing.
				selectTable.Checked = dbDataSource.SupportsGetTables && dbDataSource.QueryMethod == QueryMethod.Table;
				specifySQL.Checked = !dbDataSource.SupportsGetTables || dbDataSource.QueryMethod == QueryMethod.SQL;
				// Without table listing the table choice is disabled, leaving SQL as the only
				// option.
				tablesList.Enabled = dbDataSource.SupportsGetTables;
				selectTable.Enabled = dbDataSource.SupportsGetTables;
				
				// Runs even when neither radio handler acted, so the panel matches the loaded
				// source.
				updateQueryControls();
			}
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
			this.groupBox = new System.Windows.Forms.GroupBox();
			this.specifySQL = new System.Windows.Forms.RadioButton();
			this.selectTable = new System.Windows.Forms.RadioButton();
			this.queryPanel = new System.Windows.Forms.Panel();
			this.refreshTables = new System.Windows.Forms.Button();
			this.queryLabel = new System.Windows.Forms.Label();
			this.tablesList = new System.Windows.Forms.ComboBox();
			this.sqlExpression = new GarbeNo.PDFMergician.Controls.ExpressionControl();
			this.preview = new System.Windows.Forms.Button();
			this.groupBox.SuspendLayout();
			this.queryPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox
			// 
			this.groupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox.Controls.Add(this.specifySQL);
			this.groupBox.Controls.Add(this.selectTable);
			this.groupBox.ForeColor = System.Drawing.SystemColors.WindowText;
			this.groupBox.Location = new System.Drawing.Point(8, 0);
			this.groupBox.Name = "groupBox";
			this.groupBox.Size = new System.Drawing.Size(448, 88);
			this.groupBox.TabIndex = 0;
			this.groupBox.TabStop = false;
			this.groupBox.Text = "Select a query method";
			// 
			// specifySQL
			// 
			this.specifySQL.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.specifySQL.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.specifySQL.Location = new System.Drawing.Point(16, 48);
			this.specifySQL.Name = "specifySQL";
			this.specifySQL.Size = new System.Drawing.Size(416, 24);
			this.specifySQL.TabIndex = 1;
			this.specifySQL.Text = "Specify SQL statement";
			this.specifySQL.CheckedChanged += new System.EventHandler(this.specifiySQL_CheckedChanged);
			// 
			// selectTable
			// 
			this.selectTable.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.selectTable.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.selectTable.Location = new System.Drawing.Point(16, 24);
			this.selectTable.Name = "selectTable";
			this.selectTable.Size = new System.Drawing.Size(416, 24);
			this.selectTable.TabIndex = 0;
			this.selectTable.Text = "Select a table";
			this.selectTable.CheckedChanged += new System.EventHandler(this.selectTable_CheckedChanged);
			// 
			// queryPanel
			// 
			this.queryPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.queryPanel.Controls.Add(this.refreshTables);
			this.queryPanel.Controls.Add(this.queryLabel);
			this.queryPanel.Controls.Add(this.tablesList);
			this.queryPanel.Controls.Add(this.sqlExpression);
			this.queryPanel.Controls.Add(this.preview);
			this.queryPanel.Location = new System.Drawing.Point(8, 104);
			this.queryPanel.Name = "queryPanel";
			this.queryPanel.Size = new System.Drawing.Size(448, 232);
			this.queryPanel.TabIndex = 1;
			// 
			// refreshTables
			// 
			this.refreshTables.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.refreshTables.Location = new System.Drawing.Point(0, 40);
			this.refreshTables.Name = "refreshTables";
			this.refreshTables.Size = new System.Drawing.Size(88, 23);
			this.refreshTables.TabIndex = 2;
			this.refreshTables.Text = "Refresh";
			this.refreshTables.Click += new System.EventHandler(this.refreshTables_Click);
			// 
			// queryLabel
			// 
			this.queryLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.queryLabel.ForeColor = System.Drawing.SystemColors.WindowText;
			this.queryLabel.Location = new System.Drawing.Point(0, 0);
			this.queryLabel.Name = "queryLabel";
			this.queryLabel.Size = new System.Drawing.Size(448, 16);
			this.queryLabel.TabIndex = 0;
			this.queryLabel.Text = "<set at runtime>";
			// 
			// tablesList
			// 
			this.tablesList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tablesList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.tablesList.Location = new System.Drawing.Point(0, 16);
			this.tablesList.Name = "tablesList";
			this.tablesList.Size = new System.Drawing.Size(448, 21);
			this.tablesList.TabIndex = 1;
			this.tablesList.DropDown += new System.EventHandler(this.tablesList_DropDown);
			this.tablesList.SelectionChangeCommitted += new System.EventHandler(this.tablesList_SelectionChangeCommitted);
			// 
			// sqlExpression
			// 
			this.sqlExpression.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.sqlExpression.Expression = null;
			this.sqlExpression.Location = new System.Drawing.Point(0, 16);
			this.sqlExpression.Multiline = true;
			this.sqlExpression.Name = "sqlExpression";
			this.sqlExpression.Size = new System.Drawing.Size(448, 184);
			this.sqlExpression.TabIndex = 0;
			// 
			// preview
			// 
			this.preview.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.preview.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.preview.Location = new System.Drawing.Point(344, 208);
			this.preview.Name = "preview";
			this.preview.Size = new System.Drawing.Size(104, 23);
			this.preview.TabIndex = 3;
			this.preview.Text = "Preview data...";
			this.preview.Click += new System.EventHandler(this.preview_Click);
			// 
			// OleDbQueryControl
			// 
			this.Controls.Add(this.queryPanel);
			this.Controls.Add(this.groupBox);
			this.DockPadding.All = 5;
			this.Name = "OleDbQueryControl";
			this.Size = new System.Drawing.Size(464, 336);
			this.groupBox.ResumeLayout(false);
			this.queryPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Exceptions from GetTables pass through to updateTablesList, which reports them.
		/// </summary>
		private string[] getTables()
		{
			return dbDataSource.GetTables();
		
		}

		#region Table methods

		/// <summary>
		/// Last names returned by GetTables, replaced on every fetch; null when the source returns
		/// none.
		/// </summary>
		private string[] tables;
		
		private void updateTablesList()
		{
			// Clearing also drops the current selection, so after a refresh the stored table has
			// to be reselected by refreshTables_Click.
			tablesList.Items.Clear();
			try
			{
				this.Cursor = Cursors.WaitCursor;
				tables = getTables();
				// A null result leaves the list empty rather than failing.
				if (tables != null)
				{
					foreach (string table in tables)
					{
						tablesList.Items.Add(table);
					}
				}
			}
			catch (Exception e)
			{
				MessageBox.Show("Failed to retrieve tables: " + e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			finally
			{
				// Reset in finally so the wait cursor goes away whether or not the fetch failed.
				this.Cursor = Cursors.Arrow;
			}
		}

		private void tablesList_DropDown(object sender, EventArgs e)
		{
			// Re-fetches on every open, so the list reflects the database at that moment.
			updateTablesList();
		}

		private void tablesList_SelectionChangeCommitted(object sender, EventArgs e)
		{
			// SelectionChangeCommitted is raised for user choices, not for SelectedIndex set in
			// code, so only the user's pick reaches the source. Names are trimmed and blank ones
			// ignored, keeping the previous Table.
			if (tablesList.SelectedItem != null)
			{
				string table = tablesList.SelectedItem.ToString().Trim();
				if (table.Length > 0)
				{
					dbDataSource.Table = table;
				}
			}
		}

		#endregion
		
		#region Update controls

		private void updateQueryControls()
		{
			// With both radios unchecked the whole query panel is hidden.
			bool visible = selectTable.Checked || specifySQL.Checked;
			this.queryPanel.Visible = visible;

			this.queryLabel.Text = dbDataSource.QueryMethod == QueryMethod.Table ? "Database tables" : "SQL statement";
			this.tablesList.Visible = dbDataSource.QueryMethod == QueryMethod.Table;
			this.sqlExpression.Visible = dbDataSource.QueryMethod == QueryMethod.SQL;
			this.refreshTables.Visible = dbDataSource.QueryMethod == QueryMethod.Table;
			this.preview.Visible = true;

			// With the designer sizes the list spans 16 to 37, so Refresh and Preview move to 37 +
			// 5 = 42.
			if (dbDataSource.QueryMethod == QueryMethod.Table)
			{
				if (dbDataSource.Table != null)
				{
					// Items.Add returns the new item's index, so the stored table shows as
					// selected even before the list has been fetched.
					tablesList.SelectedIndex = tablesList.Items.Add(dbDataSource.Table);
				}

				// position the preview button under the combo box
				refreshTables.Top = preview.Top = tablesList.Bottom + 5;
			}

			// In SQL mode Preview sits on the panel's bottom edge: 232 - 23 = 209 with the
			// designer sizes.
			if (dbDataSource.QueryMethod == QueryMethod.SQL)
			{
				// position the preview button under the sql expression
				this.preview.Top = this.queryPanel.Height - this.preview.Height;
			}
		}

		/// <summary>
		/// CheckedChanged fires on both check and uncheck. The guard acts only on the radio that
		/// became checked and only when QueryMethod actually changes, so a switch updates the
		/// controls once.
		/// </summary>
		private void selectTable_CheckedChanged(object sender, EventArgs e)
		{
			if (selectTable.Checked && dbDataSource.QueryMethod != QueryMethod.Table)
			{
				dbDataSource.QueryMethod = QueryMethod.Table;
				updateQueryControls();
			}
		}

		/// <summary>
		/// Same guard as selectTable_CheckedChanged, for SQL mode.
		/// </summary>
		private void specifiySQL_CheckedChanged(object sender, EventArgs e)
		{
			if (specifySQL.Checked && dbDataSource.QueryMethod != QueryMethod.SQL)
			{
				dbDataSource.QueryMethod = QueryMethod.SQL;
				updateQueryControls();
			}
		}

		#endregion
		
		/// <summary>
		/// Raised when Preview is clicked, with the button as sender; the control itself opens
		/// nothing.
		/// </summary>
		public event System.EventHandler	Preview;
		private void preview_Click(object sender, EventArgs e)
		{
			if (Preview != null)
			{
				Preview(sender, e);
			}				
		}

		private void refreshTables_Click(object sender, EventArgs e)
		{
			// Cleared before the fetch; updateTablesList sets it again.
			this.tables = null;
			updateTablesList();

			// FindStringExact matches the whole name regardless of case.
			int selectedIndex = tablesList.FindStringExact(dbDataSource.Table);
			// If the stored table is not in the fresh list, the combo stays unselected while the
			// source keeps its Table value.
			if (-1 != selectedIndex)
			{
				tablesList.SelectedIndex = selectedIndex;
			}

		}

		/// <summary>
		/// Set only by the DbDataSource setter; every handler dereferences it, so that setter must
		/// run before the user can interact.
		/// </summary>
		private IDbDataSource	dbDataSource;
	}
}
