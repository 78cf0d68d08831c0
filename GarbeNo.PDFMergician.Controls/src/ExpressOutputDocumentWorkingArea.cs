/*
 * Edits one OutputDocument, supplied through MergeNode. A combo at the top picks how the document
 * is exported. Below it, only the settings panel for the current exporter is shown, above a
 * document information panel. Each exporter kind is kept per document in a Cache held in
 * outputDocumentCache, so switching methods and back returns the same exporter object with its
 * settings rather than a new one. The combo's TypeChanged event drives onTypeChanged, which swaps
 * the document's exporter and calls selectSettingsPanel to set panel visibility and resize the
 * control.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GarbeNo.PDFMergician.Core;

namespace GarbeNo.PDFMergician.Controls
{
	[NodeTypeDescriptor(typeof(OutputDocument))]
	public class ExpressOutputDocumentWorkingArea : WorkingArea
	{
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.Panel mainPanel;
        private HeaderPanel exportTypePanel;
        private ExpressSelectExportTypeControl selectExportTypeControl;
        private HeaderPanel diskSettingsPanel;
        private DiskSettingsControl diskSettingsControl;
        private MailSettingsControl mailSettingsControl;
        private HeaderPanel mailSettingsPanel;
        private OutputDocument outputDocument;
        private PrintSettingsControl printSettingsControl;
        private HeaderPanel infoPanel;
        private DocumentInfoControl documentInfoControl;
        private HeaderPanel printSettingsPanel;
        /// <summary>
        /// Keyed by document; an entry is created the first time a document is assigned through
        /// MergeNode, and nothing in this class removes entries.
        /// </summary>
        private Hashtable outputDocumentCache = new Hashtable();

		public ExpressOutputDocumentWorkingArea()
		{
			InitializeComponent();
            selectExportTypeControl.TypeChanged +=new TypeChangedEventHandler(onTypeChanged);
            // Stays null until MergeNode is assigned, so the exporter properties and
            // selectSettingsPanel cannot be used before that.
            outputDocument = null;
		}

        private void onTypeChanged(object sender, TypeChangedEventArgs args)
        {
            // Choosing the type the exporter already has leaves the existing exporter in place, as
            // happens when MergeNode syncs the combo to the document.
            if(outputDocument.Exporter == null || outputDocument.Exporter.GetType() != args.Type)
            {
                if(args.Type == typeof(MailExporter))
                {
                    // Reuses the MailExporter cached for this document or creates and caches one,
                    // so a Mail, Disk, Mail sequence brings back the first mail exporter.
                    outputDocument.Exporter = mailExporter = mailExporter == null ? new MailExporter() : mailExporter;
                }
                else if(args.Type == typeof(WebExporter))
                {
                    outputDocument.Exporter = webExporter = webExporter == null ? new WebExporter() : webExporter;
                }
                else if(args.Type == typeof(DiskExporter))
                {
                    outputDocument.Exporter = diskExporter = diskExporter == null ? new DiskExporter() : diskExporter;
                }
                else if(args.Type == typeof(PrintExporter))
                {
                    outputDocument.Exporter = printExporter = printExporter == null ? new PrintExporter() : printExporter;
                }
                selectSettingsPanel();
            }
        }

        /// <summary>
        /// Has one slot per exporter kind, holding the last exporter of that kind used by one
        /// document.
        /// </summary>
        private class Cache
        {
            internal MailExporter mailExporter;
            internal WebExporter webExporter;
            internal DiskExporter diskExporter;
            internal PrintExporter printExporter;
        }

        /// <summary>
        /// Reads and writes the current document's slot; casting a missing entry yields null and
        /// the field access throws, so the MergeNode setter must create the entry first.
        /// </summary>
        private MailExporter mailExporter
        {
            get {return ((Cache)outputDocumentCache[outputDocument]).mailExporter;}
            set {((Cache)outputDocumentCache[outputDocument]).mailExporter = value;}
        }

        private WebExporter webExporter
        {
            get {return ((Cache)outputDocumentCache[outputDocument]).webExporter;}
            set {((Cache)outputDocumentCache[outputDocument]).webExporter = value;}
        }

        private DiskExporter diskExporter
        {
            get {return ((Cache)outputDocumentCache[outputDocument]).diskExporter;}
            set {((Cache)outputDocumentCache[outputDocument]).diskExporter = value;}
        }

        private PrintExporter printExporter
        {
            get {return ((Cache)outputDocumentCache[outputDocument]).printExporter;}
            set {((Cache)outputDocumentCache[outputDocument]).printExporter = value;}
        }

        private void selectSettingsPanel()
        {
            mailSettingsPanel.Visible = outputDocument != null && outputDocument.Exporter is MailExporter;
            diskSettingsPanel.Visible = outputDocument != null && outputDocument.Exporter is DiskExporter;
            printSettingsPanel.Visible = outputDocument != null && outputDocument.Exporter is PrintExporter;

            // Stores an exporter the document already carried in its cache slot and hands it to
            // the matching settings control, so a later switch back reuses it.
            if(outputDocument.Exporter is MailExporter)
            {
                mailExporter = (mailSettingsControl.Exporter = outputDocument.Exporter) as MailExporter;
            }
            else if(outputDocument.Exporter is DiskExporter)
            {
                diskExporter = (diskSettingsControl.Exporter = outputDocument.Exporter) as DiskExporter;
            }
            else if(outputDocument.Exporter is PrintExporter)
            {
                printExporter = (printSettingsControl.Exporter = outputDocument.Exporter) as PrintExporter;
            }
            // Visible panels docked to the top stack, so infoPanel.Bottom is the content height;
            // with only disk shown: 64 + 192 + 232 = 488, and 10 more for the dock padding.
            this.Height = (mainPanel.Height = infoPanel.Bottom) + DockPadding.Top + DockPadding.Bottom;
        }

		public override GarbeNo.PDFMergician.Core.MergeNode MergeNode
		{
			get {return outputDocument;}
			set 
			{
				outputDocument = value as OutputDocument;
                // Hashtable returns null for an absent key; the entry must exist before SelectType
                // below, because a selection change reaches onTypeChanged, which reads it.
                if(outputDocumentCache[outputDocument] == null)
                {
                    outputDocumentCache[outputDocument] = new Cache();
                }
                selectExportTypeControl.SelectType(outputDocument.Exporter != null ? outputDocument.Exporter.GetType() : null);
                // Called directly as well, because the combo raises no TypeChanged when the new
                // document's type is already selected or when it has no exporter.
                selectSettingsPanel();
                documentInfoControl.OutputDocument = outputDocument;
			}
		}

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                // InitializeComponent never assigns components, so it stays null; the child
                // controls are disposed by base.Dispose as members of Controls.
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
            this.exportTypePanel = new HeaderPanel();
            this.selectExportTypeControl = new GarbeNo.PDFMergician.Controls.ExpressSelectExportTypeControl();
            this.mainPanel = new System.Windows.Forms.Panel();
            this.infoPanel = new HeaderPanel();
            this.documentInfoControl = new GarbeNo.PDFMergician.Controls.DocumentInfoControl();
            this.printSettingsPanel = new HeaderPanel();
            this.printSettingsControl = new GarbeNo.PDFMergician.Controls.PrintSettingsControl();
            this.mailSettingsPanel = new HeaderPanel();
            this.mailSettingsControl = new GarbeNo.PDFMergician.Controls.MailSettingsControl();
            this.diskSettingsPanel = new HeaderPanel();
            this.diskSettingsControl = new GarbeNo.PDFMergician.Controls.DiskSettingsControl();
            this.exportTypePanel.SuspendLayout();
            this.mainPanel.SuspendLayout();
            this.infoPanel.SuspendLayout();
            this.printSettingsPanel.SuspendLayout();
            this.mailSettingsPanel.SuspendLayout();
            this.diskSettingsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // exportTypePanel
            // 
            this.exportTypePanel.BackColor = System.Drawing.SystemColors.Control;
            this.exportTypePanel.Controls.Add(this.selectExportTypeControl);
            this.exportTypePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.exportTypePanel.Location = new System.Drawing.Point(0, 0);
            this.exportTypePanel.Name = "exportTypePanel";
            this.exportTypePanel.Size = new System.Drawing.Size(302, 64);
            this.exportTypePanel.TabIndex = 0;
            this.exportTypePanel.TextColor = System.Drawing.SystemColors.ControlText;
            this.exportTypePanel.Title = "Select export method";
            this.exportTypePanel.TitleFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            // 
            // selectExportTypeControl
            // 
            this.selectExportTypeControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.selectExportTypeControl.Location = new System.Drawing.Point(0, 25);
            this.selectExportTypeControl.Name = "selectExportTypeControl";
            this.selectExportTypeControl.Size = new System.Drawing.Size(302, 39);
            this.selectExportTypeControl.TabIndex = 0;
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.infoPanel);
            this.mainPanel.Controls.Add(this.printSettingsPanel);
            this.mainPanel.Controls.Add(this.mailSettingsPanel);
            this.mainPanel.Controls.Add(this.diskSettingsPanel);
            this.mainPanel.Controls.Add(this.exportTypePanel);
            this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainPanel.Location = new System.Drawing.Point(5, 5);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Size = new System.Drawing.Size(302, 1430);
            this.mainPanel.TabIndex = 1;
            // 
            // infoPanel
            // 
            this.infoPanel.BackColor = System.Drawing.SystemColors.Control;
            this.infoPanel.Controls.Add(this.documentInfoControl);
            this.infoPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.infoPanel.Location = new System.Drawing.Point(0, 1136);
            this.infoPanel.Name = "infoPanel";
            this.infoPanel.Size = new System.Drawing.Size(302, 232);
            this.infoPanel.TabIndex = 6;
            this.infoPanel.TextColor = System.Drawing.SystemColors.ControlText;
            this.infoPanel.Title = "Document information";
            this.infoPanel.TitleFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            // 
            // documentInfoControl
            // 
            this.documentInfoControl.Description = "";
            this.documentInfoControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.documentInfoControl.Exporter = null;
            this.documentInfoControl.Location = new System.Drawing.Point(0, 25);
            this.documentInfoControl.Name = "documentInfoControl";
            this.documentInfoControl.Size = new System.Drawing.Size(302, 207);
            this.documentInfoControl.TabIndex = 1;
            this.documentInfoControl.Title = "";
            this.documentInfoControl.Weight = 10;
            // 
            // printSettingsPanel
            // 
            this.printSettingsPanel.BackColor = System.Drawing.SystemColors.Control;
            this.printSettingsPanel.Controls.Add(this.printSettingsControl);
            this.printSettingsPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.printSettingsPanel.Location = new System.Drawing.Point(0, 872);
            this.printSettingsPanel.Name = "printSettingsPanel";
            this.printSettingsPanel.Size = new System.Drawing.Size(302, 264);
            this.printSettingsPanel.TabIndex = 5;
            this.printSettingsPanel.TextColor = System.Drawing.SystemColors.ControlText;
            this.printSettingsPanel.Title = "Printer settings";
            this.printSettingsPanel.TitleFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            // 
            // printSettingsControl
            // 
            this.printSettingsControl.Description = "Send to printer";
            this.printSettingsControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.printSettingsControl.Exporter = null;
            this.printSettingsControl.Location = new System.Drawing.Point(0, 25);
            this.printSettingsControl.Name = "printSettingsControl";
            this.printSettingsControl.PrinterLabelText = "Printer";
            this.printSettingsControl.Size = new System.Drawing.Size(302, 239);
            this.printSettingsControl.TabIndex = 1;
            this.printSettingsControl.Title = "Print settings";
            this.printSettingsControl.Weight = 10;
            // 
            // mailSettingsPanel
            // 
            this.mailSettingsPanel.BackColor = System.Drawing.SystemColors.Control;
            this.mailSettingsPanel.Controls.Add(this.mailSettingsControl);
            this.mailSettingsPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.mailSettingsPanel.Location = new System.Drawing.Point(0, 256);
            this.mailSettingsPanel.Name = "mailSettingsPanel";
            this.mailSettingsPanel.Size = new System.Drawing.Size(302, 616);
            this.mailSettingsPanel.TabIndex = 4;
            this.mailSettingsPanel.TextColor = System.Drawing.SystemColors.ControlText;
            this.mailSettingsPanel.Title = "Mail settings";
            this.mailSettingsPanel.TitleFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            // 
            // mailSettingsControl
            // 
            this.mailSettingsControl.Description = "Email as attachment";
            this.mailSettingsControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mailSettingsControl.Exporter = null;
            this.mailSettingsControl.Location = new System.Drawing.Point(0, 25);
            this.mailSettingsControl.Name = "mailSettingsControl";
            this.mailSettingsControl.Size = new System.Drawing.Size(302, 591);
            this.mailSettingsControl.TabIndex = 0;
            this.mailSettingsControl.Title = "Mail settings";
            this.mailSettingsControl.Weight = 10;
            // 
            // diskSettingsPanel
            // 
            this.diskSettingsPanel.BackColor = System.Drawing.SystemColors.Control;
            this.diskSettingsPanel.Controls.Add(this.diskSettingsControl);
            this.diskSettingsPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.diskSettingsPanel.Location = new System.Drawing.Point(0, 64);
            this.diskSettingsPanel.Name = "diskSettingsPanel";
            this.diskSettingsPanel.Size = new System.Drawing.Size(302, 192);
            this.diskSettingsPanel.TabIndex = 1;
            this.diskSettingsPanel.TextColor = System.Drawing.SystemColors.ControlText;
            this.diskSettingsPanel.Title = "Save-to-disk settings";
            this.diskSettingsPanel.TitleFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            // 
            // diskSettingsControl
            // 
            this.diskSettingsControl.Description = "Save to disk";
            this.diskSettingsControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.diskSettingsControl.Exporter = null;
            this.diskSettingsControl.Location = new System.Drawing.Point(0, 25);
            this.diskSettingsControl.Name = "diskSettingsControl";
            this.diskSettingsControl.Size = new System.Drawing.Size(302, 167);
            this.diskSettingsControl.TabIndex = 0;
            this.diskSettingsControl.Title = "Save-to-disk settings";
            this.diskSettingsControl.Weight = 10;
            // 
            // ExpressOutputDocumentWorkingArea
            // 
            this.Controls.Add(this.mainPanel);
            this.DockPadding.All = 5;
            this.Name = "ExpressOutputDocumentWorkingArea";
            this.Size = new System.Drawing.Size(312, 1440);
            this.exportTypePanel.ResumeLayout(false);
            this.mainPanel.ResumeLayout(false);
            this.infoPanel.ResumeLayout(false);
            this.printSettingsPanel.ResumeLayout(false);
            this.mailSettingsPanel.ResumeLayout(false);
            this.diskSettingsPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion
    }
}
