using System;
using System.Windows.Forms;

namespace ixnera
{
	// 程序入口
	internal static class ixneramain
	{
		private static bool started;

		/// <summary>
		/// One-time start work: the visual styles and text rendering of the windows.
		/// </summary>
		internal static void Startup()
		{
			if (started)
			{
				return;
			}
			started = true;
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
		}

		[STAThread]
		private static void Main()
		{
			Startup();
			Application.Run(new Manuscript.MainForm());
		}
	}
}
