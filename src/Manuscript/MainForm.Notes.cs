using System.Windows.Forms;
using Manuscript2;

namespace Manuscript
{
	internal sealed partial class MainForm : Form
	{
		//灵感面板
		internal void det(Panel panel)
		{
		}

		//人物面板
		internal void deu(Panel panel)
		{
		}

		//时间轴面板
		internal void __n4bf5122f344554c53bde2ebb(Panel panel)
		{
		}
	}
}
