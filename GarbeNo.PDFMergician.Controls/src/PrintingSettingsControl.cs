/*
 * Builds a settings panel that edits a PrintingExporter's printer, copies, paper size and three
 * on/off print options. refresh takes the exporter from the base class, fills the printer list
 * once, selects the matching entry, hands over the copies and paper-size expressions, and sets the
 * checkboxes from the evaluated options. The change handlers write edits back as text onto the
 * exporter's expressions, but only when the value really differs. Until refresh has run,
 * printingExporter is null and the handlers write nothing.
 */
using System;
using System.Collections;
using System.Drawing.Printing;

using GarbeNo.PDFMergician.Core;

namespace GarbeNo.PDFMergician.Controls
{
	public class PrintingSettingsControl : GarbeNo.PDFMergician.Controls.ExporterSettingsControl
	{		
		private PrintingExporter printingExporter;		
		private System.Windows.Forms.ComboBox cbPrinters;
		private ExpressionControl copiesValue;
		private System.Windows.Forms.Label lbPrinter;
		private System.Windows.Forms.Label lbCopies;
		private System.Windows.Forms.Label label1;
		private ExpressionControl paperSizeValue;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.CheckBox cbAutoRotate;
		private System.Windows.Forms.CheckBox cbScaleToFit;
		private System.Windows.Forms.CheckBox cbCenterOnPage;
		private System.ComponentModel.Container components = null;
		
		
		public PrintingSettingsControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		

		protected override void refresh ()
		{
			printingExporter = this.Exporter as PrintingExporter;
			
			// Printers are loaded only on the first refresh. Later refreshes reuse the cached
			// entries, so a printer installed afterwards does not appear.
			if (this.cbPrinters.Items.Count == 0)
			{
				this.cbPrinters.Items.AddRange (LoadPrinters());
			}
			
			// Entries are matched on Value (the stored name, for example "DEFAULT"), not on the
			// shown text. If nothing matches, the current selection is left as it is.
			foreach (PrinterInfo pi in this.cbPrinters.Items)
			{
				if (pi.Value == printingExporter.PrinterName.Text)
				{
					// This raises SelectedIndexChanged, whose handler writes back only on a
					// differing name, so selecting here does not change the exporter.
					this.cbPrinters.SelectedItem = pi;
					break;
				}
			}
			
			// Copies and paper size are passed on as expression objects rather than evaluated,
			// unlike the checkbox options below.
			copiesValue.Expression = printingExporter.Copies;
			paperSizeValue.Expression = printingExporter.PaperSize;
			
			// Evaluate must yield a bool here, or the cast throws. Setting Checked raises
			// CheckedChanged, which writes back only if the value differs.
			this.cbAutoRotate.Checked = (bool) printingExporter.AutoRotate.Evaluate();
			this.cbScaleToFit.Checked = (bool) printingExporter.ScaleToFit.Evaluate();
			this.cbCenterOnPage.Checked = (bool) printingExporter.CenterOnPage.Evaluate();			
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}		

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lbPrinter = new System.Windows.Forms.Label();
			this.cbPrinters = new System.Windows.Forms.ComboBox();
			this.copiesValue = new ExpressionControl();
			this.lbCopies = new System.Windows.Forms.Label();
			this.paperSizeValue = new ExpressionControl();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.cbAutoRotate = new System.Windows.Forms.CheckBox();
			this.cbScaleToFit = new System.Windows.Forms.CheckBox();
			this.cbCenterOnPage = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// lbPrinter
			// 
			this.lbPrinter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lbPrinter.ForeColor = System.Drawing.SystemColors.WindowText;
			this.lbPrinter.Location = new System.Drawing.Point(8, 8);
			this.lbPrinter.Name = "lbPrinter";
			this.lbPrinter.Size = new System.Drawing.Size(392, 16);
			this.lbPrinter.TabIndex = 0;
			this.lbPrinter.Text = "Printer";
			// 
			// cbPrinters
			// 
			this.cbPrinters.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.cbPrinters.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbPrinters.Location = new System.Drawing.Point(8, 24);
			this.cbPrinters.Name = "cbPrinters";
			this.cbPrinters.Size = new System.Drawing.Size(392, 21);
			this.cbPrinters.TabIndex = 1;
			this.cbPrinters.SelectedIndexChanged += new System.EventHandler(this.cbPrinters_SelectedIndexChanged);
			// 
			// copiesValue
			// 
			this.copiesValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.copiesValue.Expression = null;
			this.copiesValue.Location = new System.Drawing.Point(8, 72);
			this.copiesValue.Name = "copiesValue";
			this.copiesValue.Size = new System.Drawing.Size(392, 22);
			this.copiesValue.TabIndex = 2;
			// 
			// lbCopies
			// 
			this.lbCopies.Location = new System.Drawing.Point(8, 56);
			this.lbCopies.Name = "lbCopies";
			this.lbCopies.Size = new System.Drawing.Size(128, 16);
			this.lbCopies.TabIndex = 3;
			this.lbCopies.Text = "Copies";
			// 
			// paperSizeValue
			// 
			this.paperSizeValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.paperSizeValue.Expression = null;
			this.paperSizeValue.Location = new System.Drawing.Point(8, 120);
			this.paperSizeValue.Name = "paperSizeValue";
			this.paperSizeValue.Size = new System.Drawing.Size(392, 22);
			this.paperSizeValue.TabIndex = 4;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 104);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(128, 16);
			this.label1.TabIndex = 5;
			this.label1.Text = "Paper size";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 152);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(100, 16);
			this.label2.TabIndex = 7;
			this.label2.Text = "Options";
			// 
			// cbAutoRotate
			// 
			this.cbAutoRotate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.cbAutoRotate.Location = new System.Drawing.Point(8, 168);
			this.cbAutoRotate.Name = "cbAutoRotate";
			this.cbAutoRotate.Size = new System.Drawing.Size(384, 16);
			this.cbAutoRotate.TabIndex = 8;
			this.cbAutoRotate.Text = "Automatically adjust paper orientation to PDF page orientation";
			this.cbAutoRotate.CheckedChanged += new System.EventHandler(this.cbAutoRotate_CheckedChanged);
			// 
			// cbScaleToFit
			// 
			this.cbScaleToFit.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.cbScaleToFit.Location = new System.Drawing.Point(8, 192);
			this.cbScaleToFit.Name = "cbScaleToFit";
			this.cbScaleToFit.Size = new System.Drawing.Size(384, 16);
			this.cbScaleToFit.TabIndex = 9;
			this.cbScaleToFit.Text = "Scale to fit paper size";
			this.cbScaleToFit.CheckedChanged += new System.EventHandler(this.cbScaleToFit_CheckedChanged);
			// 
			// cbCenterOnPage
			// 
			this.cbCenterOnPage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.cbCenterOnPage.Location = new System.Drawing.Point(8, 216);
			this.cbCenterOnPage.Name = "cbCenterOnPage";
			this.cbCenterOnPage.Size = new System.Drawing.Size(384, 16);
			this.cbCenterOnPage.TabIndex = 10;
			this.cbCenterOnPage.Text = "Center on page";
			this.cbCenterOnPage.CheckedChanged += new System.EventHandler(this.cbCenterOnPage_CheckedChanged);
			// 
			// PrintingSettingsControl
			// 
			this.Controls.Add(this.cbCenterOnPage);
			this.Controls.Add(this.cbScaleToFit);
			this.Controls.Add(this.cbAutoRotate);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.paperSizeValue);
			this.Controls.Add(this.lbCopies);
			this.Controls.Add(this.copiesValue);
			this.Controls.Add(this.cbPrinters);
			this.Controls.Add(this.lbPrinter);
			this.Description = "Send to printer";
			this.Name = "PrintingSettingsControl";
			this.Size = new System.Drawing.Size(408, 240);
			this.Title = "Print settings";
			this.ResumeLayout(false);
		}
		#endregion
		
		
		/// <summary>
		/// Lets a host or subclass replace the "Printer" caption above the printer list.
		/// </summary>
		public string PrinterLabelText
		{
			get
			{
				return this.lbPrinter.Text;
			}
			set
			{
				this.lbPrinter.Text = value;
			}
		}
		

		private void cbPrinters_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (printingExporter != null)
			{
				PrinterInfo pi = this.cbPrinters.SelectedItem as PrinterInfo;
				if (pi != null)
				{
					if (printingExporter.PrinterName.Text != pi.Value)
					{
						printingExporter.PrinterName.Text = pi.Value;
					}
				}
			}
		}

		/// <summary>
		/// The option is stored as bool.ToString() text, "True" or "False". Suppose AutoRotate
		/// evaluates to true and refresh checks the box: the values are equal, so nothing is
		/// written. If the user then unchecks it, the Text becomes "False".
		/// </summary>
		private void cbAutoRotate_CheckedChanged(object sender, System.EventArgs e)
		{
			if (printingExporter != null)
			{
				string value = this.cbAutoRotate.Checked.ToString();
				if ((bool) printingExporter.AutoRotate.Evaluate() != this.cbAutoRotate.Checked)
				{
					printingExporter.AutoRotate.Text = value;
				}
			}
		}

		private void cbScaleToFit_CheckedChanged(object sender, System.EventArgs e)
		{
			if (printingExporter != null)
			{
				string value = this.cbScaleToFit.Checked.ToString();
				if ((bool) printingExporter.ScaleToFit.Evaluate() != this.cbScaleToFit.Checked)
				{
					printingExporter.ScaleToFit.Text = value;
				}
			}
		}

		private void cbCenterOnPage_CheckedChanged(object sender, System.EventArgs e)
		{
			if (printingExporter != null)
			{
				string value = this.cbCenterOnPage.Checked.ToString();
				if ((bool) printingExporter.CenterOnPage.Evaluate() != this.cbCenterOnPage.Checked)
				{
					printingExporter.CenterOnPage.Text = value;
				}
			}
		}

		/// <summary>
		/// The list starts with a "DEFAULT" entry shown as "Default printer", followed by each
		/// installed printer, using its name as both value and text. Subclasses can override this
		/// to supply a different list.
		/// </summary>
		protected virtual PrinterInfo[] LoadPrinters()
		{
			ArrayList ar = new ArrayList();			
			ar.Add (new PrinterInfo("DEFAULT", "Default printer"));
			
			foreach (string printer in PrinterSettings.InstalledPrinters)
			{
				ar.Add (new PrinterInfo (printer, printer));
			}
			
			return (PrinterInfo[]) ar.ToArray (typeof(PrinterInfo));
		}



		#region Internal helper classes

		/// <summary>
		/// Pairs the stored printer value with its display text. ToString returns the text, so that
		/// is what the ComboBox shows.
		/// </summary>
		protected class PrinterInfo
		{
			public PrinterInfo(string value, string text)
			{
				this.value = value;
				this.text = text;
			}

			private string value;
			public string Text
			{
				get
				{
					return text;
				}
			}

			private string text;
			public string Value
			{
				get
				{
					return value;
				}
			}

			public override string ToString()
			{
				return this.Text;
			}
		}

		#endregion
	}
}
