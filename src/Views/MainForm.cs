/*
 * Builds a small fixed-size tool window, kept out of the taskbar, whose only child is a scrolling
 * flow panel, and keeps the passed-in writer form.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Views
{
	//人物笔记的性格特征：点选一个写进笔记
	internal sealed class MainForm : Form
	{
		internal Manuscript.MainForm Writer;
		internal FlowLayoutPanel Choices;

		public MainForm(Manuscript.MainForm form)
		{
			Writer = form;
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			ShowInTaskbar = false;
			// Manual placement makes the window open wherever its Location property puts it,
			// instead of a system-chosen spot.
			StartPosition = FormStartPosition.Manual;
			Size = new Size(380, 270);
			Choices = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true };
			Controls.Add(Choices);
		}
	}
}
