/*
 * Mirrors the style of a field's widgets in a set of editors and writes every change back to all
 * of them. Setting Field loads the editors from the first widget and hands the field to the border
 * control. After that, every editor change runs setting_Changed, which copies all editor values
 * onto each widget. The field is held null while loading, so the change events raised then do
 * nothing.
 */
using System;
using GarbeNo.Common.Controls;
using GarbeNo.PDFMergician.Core;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// Font, colours, alignment and border of the widgets of a field drawn in the designer.
	/// </summary>
	public class FieldSettingsControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox fontName;
		private System.Windows.Forms.NumericUpDown fontSize;
		private System.Windows.Forms.Label label2;
		private ColorPicker fontColor;
		private System.Windows.Forms.Label label3;
		private ColorPicker backgroundColor;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ComboBox alignment;
		private BorderControl borderControl;
		private Field field;
		private System.ComponentModel.Container components = null;

		public FieldSettingsControl()
		{
			InitializeComponent();
			// The list holds the enum values themselves, so SelectedItem can be cast straight back
			// in setting_Changed.
			foreach (object value in Enum.GetValues(typeof(TallComponents.PDF.Shapes.HorizontalAlignment)))
			{
				alignment.Items.Add(value);
			}
		}

		public Field Field
		{
			get { return field; }
			set
			{
				field = null;
				// A field without widgets leaves the editors unchanged but is still stored.
				if (value != null && value.HasWidgets)
				{
					Widget widget = value.Widgets[0];
					fontName.Text = widget.FontName;
					// Sizes above the spinner's maximum are capped, because assigning a larger
					// Value throws. With the default maximum of 100, a 144-point font shows as
					// 100.
					fontSize.Value = (decimal)Math.Min((double)fontSize.Maximum, widget.FontSize);
					fontColor.Color = widget.FontColor;
					backgroundColor.Color = widget.BackgroundColor;
					alignment.SelectedItem = widget.HorizontalAlignment;
					borderControl.Field = value;
				}
				field = value;
			}
		}

		private void setting_Changed(object sender, EventArgs e)
		{
			if (field == null)
			{
				return;
			}
			foreach (Widget widget in field.Widgets)
			{
				widget.FontName = fontName.Text;
				widget.FontSize = (double)fontSize.Value;
				widget.FontColor = fontColor.Color;
				widget.BackgroundColor = backgroundColor.Color;
				// With no selection, each widget keeps the alignment it already had.
				if (alignment.SelectedItem != null)
				{
					widget.HorizontalAlignment = (TallComponents.PDF.Shapes.HorizontalAlignment)alignment.SelectedItem;
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.fontName = new System.Windows.Forms.ComboBox();
			this.fontSize = new System.Windows.Forms.NumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			this.fontColor = new GarbeNo.Common.Controls.ColorPicker();
			this.label3 = new System.Windows.Forms.Label();
			this.backgroundColor = new GarbeNo.Common.Controls.ColorPicker();
			this.label4 = new System.Windows.Forms.Label();
			this.alignment = new System.Windows.Forms.ComboBox();
			this.borderControl = new GarbeNo.PDFMergician.Controls.BorderControl();
			((System.ComponentModel.ISupportInitialize)(this.fontSize)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Font";
			// 
			// fontName
			// 
			this.fontName.Items.AddRange(new object[] {"Courier", "Helvetica", "Times-Roman"});
			this.fontName.Location = new System.Drawing.Point(76, 6);
			this.fontName.Name = "fontName";
			this.fontName.Size = new System.Drawing.Size(88, 21);
			this.fontName.TabIndex = 1;
			this.fontName.TextChanged += new System.EventHandler(this.setting_Changed);
			// 
			// fontSize
			// 
			this.fontSize.DecimalPlaces = 1;
			this.fontSize.Location = new System.Drawing.Point(168, 6);
			this.fontSize.Name = "fontSize";
			this.fontSize.Size = new System.Drawing.Size(48, 20);
			this.fontSize.TabIndex = 2;
			this.fontSize.ValueChanged += new System.EventHandler(this.setting_Changed);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 36);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(64, 16);
			this.label2.TabIndex = 3;
			this.label2.Text = "Font color";
			// 
			// fontColor
			// 
			this.fontColor.Location = new System.Drawing.Point(76, 36);
			this.fontColor.Name = "fontColor";
			this.fontColor.Size = new System.Drawing.Size(16, 16);
			this.fontColor.TabIndex = 4;
			this.fontColor.ColorChanged += new System.EventHandler(this.setting_Changed);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 60);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(64, 16);
			this.label3.TabIndex = 5;
			this.label3.Text = "Fill color";
			// 
			// backgroundColor
			// 
			this.backgroundColor.Location = new System.Drawing.Point(76, 60);
			this.backgroundColor.Name = "backgroundColor";
			this.backgroundColor.Size = new System.Drawing.Size(16, 16);
			this.backgroundColor.TabIndex = 6;
			this.backgroundColor.ColorChanged += new System.EventHandler(this.setting_Changed);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 86);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(64, 16);
			this.label4.TabIndex = 7;
			this.label4.Text = "Alignment";
			// 
			// alignment
			// 
			this.alignment.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.alignment.Location = new System.Drawing.Point(76, 84);
			this.alignment.Name = "alignment";
			this.alignment.Size = new System.Drawing.Size(96, 21);
			this.alignment.TabIndex = 8;
			this.alignment.SelectedIndexChanged += new System.EventHandler(this.setting_Changed);
			// 
			// borderControl
			// 
			this.borderControl.Location = new System.Drawing.Point(0, 110);
			this.borderControl.Name = "borderControl";
			this.borderControl.Size = new System.Drawing.Size(232, 56);
			this.borderControl.TabIndex = 9;
			// 
			// FieldSettingsControl
			// 
			this.Controls.Add(this.borderControl);
			this.Controls.Add(this.alignment);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.backgroundColor);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.fontColor);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.fontSize);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.fontName);
			this.Name = "FieldSettingsControl";
			this.Size = new System.Drawing.Size(334, 176);
			((System.ComponentModel.ISupportInitialize)(this.fontSize)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
