/*
 * Wizard step that pairs each form field on a page with a database field of the same name. Start
 * counts the page's fields to size the progress bar. Go runs the scan on a worker thread, which
 * records bindings in the shared AutoBindData and posts progress and completion back to the UI
 * thread through BeginInvoke. The wizard's Next button stays disabled from Start until done runs.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using GarbeNo.PDFMergician.Core;
using System.Threading;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// Summary description for FindMatches.
	/// </summary>
	public class FindMatches : InteriorControl
	{
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Label resultLabel;
		private System.Windows.Forms.Label commentLabel;
		private System.Windows.Forms.Button goButton;
		private System.Windows.Forms.Label progressLabel;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FindMatches()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		private void go()
		{
			AutoBindData data = Data as AutoBindData;
			Page page = data.Page;

			ArrayList dataList = new ArrayList();

			// collect all data entities that function as an IDbDataSource
			for(MergeNode node = page.Parent; node != null; node=node.Parent)
			{
				if(node is GarbeNo.PDFMergician.Core.Data)
				{
					GarbeNo.PDFMergician.Core.Data pageData = node as GarbeNo.PDFMergician.Core.Data;

					if(pageData.DataSource != null && pageData.DataSource is IDbDataSource)
					{
						dataList.Add(pageData);
					}
				}
			}

			foreach(MergeNode node in page.Children)
			{
				if(node is Field)
				{
					Field field = node as Field;
					bool matchFound = false;

					//
					// First: try to find the corresponding field name
					//

					foreach(GarbeNo.PDFMergician.Core.Data dataNode in dataList)
					{
						IDbDataSource dbDataSource = dataNode.DataSource as IDbDataSource;
						String[] fieldNames = dbDataSource.FieldNames;
						String[] fieldTypes = dbDataSource.FieldTypes;
						int i;
						for(i=0;i<fieldNames.Length;i++)
						{
							String fieldName = fieldNames[i];

							// With MatchCase off the comparison ignores case, so a field Name
							// matches a column NAME.
							if(String.Compare(fieldName, field.Name, !data.MatchCase) == 0)
							{
								// The loop does not stop at the first hit, so every column in this
								// source whose name compares equal adds a binding.
								data.AddFieldBinding(field, dataNode.Name, fieldName, fieldTypes[i]);
								matchFound = true;
							}
						}
						// Once a source yields a match, sources farther up the tree are not
						// searched for this field.
						if(matchFound)
						{
							break;
						}
					}

					// if no match found, add empty binding
					if(matchFound == false)
					{
						// A field with no match still gets an entry, through the one-argument
						// AddFieldBinding.
						data.AddFieldBinding(field);
					}

					// feedback on the progress bar
					this.BeginInvoke(new ThreadStart(progress));
				}
			}

			// done
			this.BeginInvoke(new ThreadStart(done));
		}

		private void progress()
		{
			progressBar.PerformStep();
			// Maximum is the field count set in Start, so with three fields the label reads Field
			// 2 of 3 after the second step.
			progressLabel.Text = String.Format("Field {0} of {1}", progressBar.Value, progressBar.Maximum);
		}

		private void done()
		{
			AutoBindData data = Data as AutoBindData;
			resultLabel.Text = String.Format("{0} of {1} fields could be matched with a database field.", data.MatchCount, data.AutoBindings.Count);

			String boundString = "There are no such combinations.";
			// The combination count picks the wording: 0 keeps the default sentence, 1 gives the
			// singular one, and 2 or more puts the count in the text.
			if(data.TypeCombinations.Count == 1)
			{
				boundString = "There is only one such combination.";
			}
			else
			if(data.TypeCombinations.Count > 1)
			{
				boundString = String.Format("There are {0} such combinations.", data.TypeCombinations.Count);
			}


			commentLabel.Text = String.Format("For each combination of a PDF form field type and a database field type (e.g. text box and currency field) a default data bind expression must be available. In the next steps these expressions can be entered or the default expression can be accepted. {0}", boundString);
			resultLabel.Visible = true;
			commentLabel.Visible = true;
			data.Wizard.NextButton.Enabled = true;
		}

		internal override void Start(bool afterNext)
		{
			if(afterNext)
			{
				AutoBindData data = Data as AutoBindData;
				Page page = data.Page;

				data.Wizard.NextButton.Enabled = false;

				// Fields are counted with the same test that go uses, so the bar is full once the
				// scan has stepped for every field.
				int max = 0;

				foreach(MergeNode node in page.Children)
				{
					if(node is Field)
					{
						max++;
					}
				}

				progressBar.Minimum = 0;
				progressBar.Maximum = max;
				progressBar.Step = 1;
				progressBar.Value = 0;

				progressLabel.Text = String.Format("Field {0} of {1}", 0, max);

				resultLabel.Visible = false;
				commentLabel.Visible = false;

				goButton.Enabled = true;
			}
		}

		internal override string Header
		{
			get
			{
				return "Find matches";
			}
		}

		internal override string Summary
		{
			get
			{
				return "In this step the wizard will scan the current page and try to find a matching database field for each PDF form field.";
			}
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
			this.progressLabel = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.resultLabel = new System.Windows.Forms.Label();
			this.commentLabel = new System.Windows.Forms.Label();
			this.goButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// progressLabel
			// 
			this.progressLabel.Location = new System.Drawing.Point(0, 0);
			this.progressLabel.Name = "progressLabel";
			this.progressLabel.Size = new System.Drawing.Size(448, 23);
			this.progressLabel.TabIndex = 0;
			this.progressLabel.Text = "Field {0} of {1}";
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(0, 16);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(400, 16);
			this.progressBar.TabIndex = 0;
			// 
			// resultLabel
			// 
			this.resultLabel.Location = new System.Drawing.Point(0, 48);
			this.resultLabel.Name = "resultLabel";
			this.resultLabel.Size = new System.Drawing.Size(456, 24);
			this.resultLabel.TabIndex = 1;
			this.resultLabel.Text = "{0} of {1} fields have a matching database field";
			// 
			// commentLabel
			// 
			this.commentLabel.Location = new System.Drawing.Point(0, 80);
			this.commentLabel.Name = "commentLabel";
			this.commentLabel.Size = new System.Drawing.Size(456, 85);
			this.commentLabel.TabIndex = 2;
			this.commentLabel.Text = "<...>";
			// 
			// goButton
			// 
			this.goButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.goButton.Location = new System.Drawing.Point(408, 16);
			this.goButton.Name = "goButton";
			this.goButton.Size = new System.Drawing.Size(40, 23);
			this.goButton.TabIndex = 0;
			this.goButton.Text = "Go";
			this.goButton.Click += new System.EventHandler(this.go_Click);
			// 
			// FindMatches
			// 
			this.Controls.Add(this.goButton);
			this.Controls.Add(this.commentLabel);
			this.Controls.Add(this.resultLabel);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.progressLabel);
			this.Name = "FindMatches";
			this.Size = new System.Drawing.Size(450, 238);
			this.ResumeLayout(false);
		}
		#endregion

		private void go_Click(object sender, System.EventArgs e)
		{
			AutoBindData data = Data as AutoBindData;
			data.InitializeMatch();
			progressBar.Value = 0;

			// Go stays disabled while the scan runs; Start enables it again when the step is
			// entered through Next.
			goButton.Enabled = false;

			Thread thread = new Thread(new ThreadStart(go));
			// The scan runs off the UI thread so the form can keep repainting and show progress
			// while it works.
			thread.Start();
		}
	}
}
