/*
 * Offers three export methods in a drop-down list and turns the user's choice into a TypeChanged
 * notification through the base fireTypeChanged, carrying the exporter type of the chosen item.
 * SelectType sets the list from outside by type.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GarbeNo.PDFMergician.Core;

namespace GarbeNo.PDFMergician.Controls
{
    public class ExpressSelectExportTypeControl : SelectTypeControl
    {
        private System.Windows.Forms.ComboBox cbTypes;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public ExpressSelectExportTypeControl()
        {
            InitializeComponent();
            // Items appear in the order they are added; the ComboBox shows each item's ToString
            // text because no DisplayMember is set.
            cbTypes.Items.Add(new ComboItem("Email as attachment", typeof(MailExporter)));
            cbTypes.Items.Add(new ComboItem("Save to disk", typeof(DiskExporter)));
            cbTypes.Items.Add(new ComboItem("Send to printer", typeof(PrintExporter)));
        }

        /// <summary>
        /// Pairs the text shown in the list with the exporter type it stands for.
        /// </summary>
        private class ComboItem
        {
            private readonly string name;
            private readonly Type type;

            public ComboItem(string name, Type type)
            {
                this.name = name;
                this.type = type;
            }

            public Type Type { get {return type;} }

            public override string ToString()
            {
                return name;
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
            this.cbTypes = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // cbTypes
            // 
            this.cbTypes.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.cbTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbTypes.Location = new System.Drawing.Point(8, 8);
            this.cbTypes.Name = "cbTypes";
            this.cbTypes.Size = new System.Drawing.Size(280, 21);
            this.cbTypes.TabIndex = 0;
            this.cbTypes.SelectedIndexChanged += new System.EventHandler(this.cbTypes_SelectedIndexChanged);
            // 
            // ExpressSelectExportTypeControl
            // 
            this.Controls.Add(this.cbTypes);
            this.Name = "ExpressSelectExportTypeControl";
            this.Size = new System.Drawing.Size(296, 40);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Matches by exact type; with null, or with a type not in the list, no item matches and
        /// the selection is cleared.
        /// </summary>
        public void SelectType(Type newType)
        {
            object selectedItem = null;
            foreach(ComboItem item in cbTypes.Items)
            {
                if(item.Type == newType)
                {
                    selectedItem = item;
                    break;
                }
            }
            // A changed selection raises SelectedIndexChanged, so calling this can itself trigger
            // TypeChanged.
            cbTypes.SelectedItem = selectedItem;
        }

        private void cbTypes_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            ComboItem item = cbTypes.SelectedItem as ComboItem;
            // SelectedItem is null when SelectType cleared the selection, and then no TypeChanged
            // is raised.
            if(item != null)
            {
                fireTypeChanged(item.Type);
            }
        }
    }
}
