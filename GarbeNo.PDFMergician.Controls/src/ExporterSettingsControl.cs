using System;
using System.Windows.Forms;
using GarbeNo.PDFMergician.Core;
using System.ComponentModel;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// Base panel for editing the settings of an exporter.
	/// </summary>
	public class ExporterSettingsControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Raised by subclasses through FireValueChanged after a setting is edited.
		/// </summary>
		public event EventHandler ValueChanged = null;

        private string description = "";
        private string title = "";
        /// <summary>
        /// Every panel has weight 10 unless it sets another value.
        /// </summary>
        private int weight = 10;
        
        /// <summary>
		/// Gets/sets the exporter to read/write settings for.
		/// Implementers of this method should automatically
		/// save settings when they are changed
        /// </summary>
		public Exporter Exporter
		{
			get
			{
                return exporter;
			}
			set
			{
                // A non-null exporter reloads the panel through refresh; null is stored without a
                // refresh, and the controls keep their old values.
                exporter = value;
                if(exporter != null)
                {
                    refresh();
                }
			}
		}

        /// <summary>
        /// Gets/sets the description for the exporter settings panel
        /// </summary>
       public String Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }

        /// <summary>
        /// Gets/sets the title for the exporter settings panel
        /// </summary>
        public String Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
            }
        }

        /// <summary>
        /// Gets/sets the weight for the exporter settings panel
        /// </summary>
        public int Weight
        {
            get
            {
                return weight;
            }
            set
            {
                weight = value;
            }
        }

        /// <summary>
        /// Override to load the controls from Exporter; it is only called once Exporter is
        /// non-null.
        /// </summary>
        protected virtual void refresh()
        {
        }
        
        /// <summary>
        /// Subclasses call this after writing a changed value to the exporter.
        /// </summary>
        protected void FireValueChanged()
        {
            if(ValueChanged != null)
            {
                ValueChanged(this, new EventArgs());
            }
        }

		private Exporter exporter;
	}
}
