using System;
using System.Windows.Forms;

namespace Edaq530Tools
{
	/// <summary>
	/// The launcher.
	/// </summary>
	internal sealed class Program
	{
		/// <summary>
		/// The main entry point of the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			// Must run before the first window is created, or it throws.
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new MainForm());
		}
	}
}
