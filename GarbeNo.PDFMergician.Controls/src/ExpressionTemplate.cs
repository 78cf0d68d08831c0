/*
 * A wizard page for one pairing of a PDF form-field type with a database-field type, where the
 * user edits that pairing's default expression or excludes the pairing from auto-binding. The page
 * knows its 1-based position i among n pairings. BindType uses that position to fetch the matching
 * AutoBindType from the wizard's shared AutoBindData. Start copies its expression and include flag
 * into the controls, and the check box writes the include flag back.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using GarbeNo.PDFMergician.Core;
using GarbeNo.PDFMergician.Expressions;

namespace GarbeNo.PDFMergician.Controls
{
	public class ExpressionTemplate : GarbeNo.PDFMergician.Controls.InteriorControl
	{
		private System.Windows.Forms.CheckBox skipType;
        private System.Windows.Forms.Label label1;
        private GarbeNo.PDFMergician.Expressions.UI.Editor expressionEditor;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Used only by Summary for the type names; the values shown and edited on the page come
		/// from BindType.
		/// </summary>
		private AutoBindType autoBindType;
		/// <summary>
		/// This is the 1-based position, used in Header and as the index i - 1 into
		/// TypeCombinations.
		/// </summary>
		private int i;
		private int n;

		public ExpressionTemplate(AutoBindType autoBindType, int i, int n)
		{
			InitializeComponent();
			this.autoBindType = autoBindType;
			this.i = i;
			this.n = n;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		internal override string Header
		{
			get
			{
                // For example, i = 2 and n = 5 give "Default expression (2 of 5)".
                return string.Format("Default expression ({0} of {1})", i, n);
			}
		}

		internal override string Summary
		{
			get
			{
				return string.Format("Provide the default expression for a PDF form field of type '{0}' which is bound to a database field of type '{1}'.", getFieldTypeDisplay(autoBindType.FormFieldType), autoBindType.DataFieldType);
			}
		}

		/// <summary>
		/// Any type other than the five listed, including null, yields "unknown".
		/// </summary>
		private string getFieldTypeDisplay(System.Type type)
		{
			if (type == typeof(GarbeNo.PDFMergician.Core.CheckBox))
				return "check box";

			if (type == typeof(GarbeNo.PDFMergician.Core.RadioButton))
				return "radio button";

			if (type == typeof(GarbeNo.PDFMergician.Core.TextBox))
				return "text box";
			
			if (type == typeof(GarbeNo.PDFMergician.Core.ComboBox))
				return "combo box";
			
			if (type == typeof(GarbeNo.PDFMergician.Core.ListBox))
				return "list box";

			return "unknown";
		}

		internal override void Start(bool afterNext)
		{
            expressionEditor.Expression = BindType.Expression;
			// Setting Checked raises skipType_CheckedChanged when the value changes, which enables
			// or disables the editor and writes the same Include value back.
			skipType.Checked = ! BindType.Include;
            expressionEditor.Focus();
		}

		#region Window Form Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.skipType = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.expressionEditor = new GarbeNo.PDFMergician.Expressions.UI.Editor();
            this.SuspendLayout();
            // 
            // skipType
            // 
            this.skipType.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.skipType.Location = new System.Drawing.Point(0, 0);
            this.skipType.Name = "skipType";
            this.skipType.Size = new System.Drawing.Size(448, 24);
            this.skipType.TabIndex = 1;
            this.skipType.Text = "Do not auto-bind this combination";
            this.skipType.CheckedChanged += new System.EventHandler(this.skipType_CheckedChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(0, 32);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(440, 23);
            this.label1.TabIndex = 3;
            this.label1.Text = "Default expression";
            // 
            // expressionEditor
            // 
            this.expressionEditor.Expression = null;
            this.expressionEditor.Location = new System.Drawing.Point(0, 48);
            this.expressionEditor.Name = "expressionEditor";
            this.expressionEditor.Size = new System.Drawing.Size(448, 22);
            this.expressionEditor.TabIndex = 4;
            // 
            // ExpressionTemplate
            // 
            this.Controls.Add(this.expressionEditor);
            this.Controls.Add(this.skipType);
            this.Controls.Add(this.label1);
            this.Name = "ExpressionTemplate";
            this.Size = new System.Drawing.Size(450, 238);
            this.ResumeLayout(false);

		}
		#endregion

		private void skipType_CheckedChanged(object sender, System.EventArgs e)
		{
            expressionEditor.Enabled = !skipType.Checked;
			BindType.Include = !skipType.Checked;
		}

		private AutoBindType BindType
		{
			get
			{
				AutoBindData data = Data as AutoBindData;
				// This needs Data to be an AutoBindData with at least i combinations; i = 1 reads
				// element 0.
				return data.TypeCombinations[i - 1] as AutoBindType;
			}
		}
	}
}
