using System;
using System.Windows.Forms;
using GarbeNo.Merge.Preferences;
using GarbeNo.PDFMergician.Controls;
using GarbeNo.PDFMergician.Core;

namespace GarbeNo.Merge
{
	/// <summary>
	/// Starts the designer. With one argument it runs as Visual Merge, otherwise as PDF/Mergician.
	/// </summary>
	public class Program
	{
		[STAThread]
		public static void Main(string[] args)
		{
			UserPreferences.Initialize();
			NodeTypeDescriptors.PreloadControls();
			Project.Idle();
			Application.EnableVisualStyles();
			Application.Run(new MainForm(args.Length == 1 ? Edition.VisualMerge : Edition.PDFMergician));
			NodeTypeDescriptors.ShutdownControls();
		}
	}
}
