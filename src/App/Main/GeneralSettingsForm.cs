/*
 * Settings dialog whose caption comes from args[1]; it is 400 by 300 and opens centred over its
 * parent.
 */
using System.Collections;
using System.Windows.Forms;

namespace App.Main
{
	//常规设置窗体：参数 0 是主窗体，1 是标题
	internal sealed class GeneralSettingsForm : Form
	{
		public GeneralSettingsForm(ArrayList args)
		{
			Text = (string)args[1] + " - 大神码字";
			StartPosition = FormStartPosition.CenterParent;
			Size = new System.Drawing.Size(400, 300);
		}
	}
}
