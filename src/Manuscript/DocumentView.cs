/*
 * Rich text editor that accepts Tab input and leaves URLs unformatted.
 */
using System.Windows.Forms;

namespace Manuscript
{
	//文稿编辑框
	internal sealed class DocumentView : RichTextBox
	{
		public DocumentView()
		{
			Tag = "";
			AcceptsTab = true;
			DetectUrls = false;
		}
	}
}
