/*
 * Two forms that only set a title, centre on their parent and take a fixed 400 by 300 size.
 */
using System.Windows.Forms;

namespace Views
{
	//工具窗口
	internal sealed class ToolWindow : Form
	{
		public ToolWindow(Manuscript.MainForm form)
		{
			Text = "工具 - 大神码字";
			StartPosition = FormStartPosition.CenterParent;
			Size = new System.Drawing.Size(400, 300);
		}
	}

	//副窗口二
	internal sealed class SecondaryWindow : Form
	{
		public SecondaryWindow(Manuscript.MainForm form)
		{
			Text = "副窗口 - 大神码字";
			StartPosition = FormStartPosition.CenterParent;
			Size = new System.Drawing.Size(400, 300);
		}
	}
}
