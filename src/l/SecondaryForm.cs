/*
 * A 400 by 300 form that only sets its title and centres on its parent.
 */
using System.Windows.Forms;

namespace l
{
	//副窗口
	internal sealed class SecondaryForm : Form
	{
		public SecondaryForm(Manuscript.MainForm form)
		{
			Text = "副窗口 - 大神码字";
			StartPosition = FormStartPosition.CenterParent;
			Size = new System.Drawing.Size(400, 300);
		}
	}
}
