using System;
using System.Collections;
using System.Windows.Forms;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// Lists one radio button per supported data source type and reports the chosen type through
	/// fireTypeChanged.
	/// </summary>
	public class SelectFullDataTypeControl : SelectTypeControl
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SelectFullDataTypeControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Collected first so they can be sorted before any of them is added.
			ArrayList radios = new ArrayList();

			// add a control for each available type
			DataSourceSettingsControl control;
			RadioButton radio;
			foreach (Type type in DataSourceDescriptors.SupportedDataSourceTypes)
			{
				control = DataSourceDescriptors.GetControl(type);
				radio = new RadioButton();
				radio.Text = control.Description;
				radio.Dock = DockStyle.Top;
				radio.FlatStyle = FlatStyle.System;
				radio.Tag = type;
				// Checking one button unchecks the others and raises two CheckedChanged events;
				// only the newly checked one reports a type.
				radio.CheckedChanged += new EventHandler(type_CheckedChanged);
				radios.Add(radio);
			}

			// sort them properly
			radios.Sort(new GarbeNo.PDFMergician.Controls.ControlComparer());
			// Docked-top controls stack in reverse of their add order, so reversing makes the
			// sorted order read top to bottom.
			radios.Reverse();

			// then add them to the correct place
			Controls.AddRange((RadioButton[])radios.ToArray(typeof(RadioButton)));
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
			this.DockPadding.All = 8;
			// 
			// SelectFullDataTypeControl
			// 
			this.Name = "SelectFullDataTypeControl";
			this.Size = new System.Drawing.Size(216, 160);
		}
		#endregion

		/// <summary>
		/// Requires Controls to hold only radio buttons, or the cast throws. A type matching no
		/// button clears them all and reports nothing.
		/// </summary>
		public virtual void SelectType(Type newType) 
		{
			foreach (RadioButton radio in Controls) 
			{
                radio.Checked = radio.Tag == newType;
			}
		}

		private void type_CheckedChanged(object sender, EventArgs e)
		{
			RadioButton radio = (RadioButton)sender;
			if (radio.Checked)
			{
				fireTypeChanged((Type)radio.Tag);
			}
		}
	}
}
