/*
 * Holds the help window's controls and a little state. The constructor resets the fields and
 * creates its own WorkspaceStorage, which checks and creates the workspace folders and files. It
 * then has Manuscript2.AppHelper.InitializeComponent build the controls, and only after that reads
 * the owner window and the version text from the argument list.
 */
using App.Confirmation;
using System.Threading;
using System.Windows.Forms;

namespace App.Info
{
	//帮助界面
	internal sealed class PreviewForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Builds the help window. The list must hold a Manuscript.MainForm or null at index 0 and
		/// a string or null at index 1. Otherwise the casts below throw after AppHelper.InitializeComponent has
		/// run.
		/// </summary>
		public PreviewForm(System.Collections.ArrayList args)
		{
			ownerForm = null;
			version = "";
			// Building WorkspaceStorage touches the disk, so an I/O or permission error stops this
			// constructor before any control exists.
			storage = new WorkspaceStorage();
			pageTitle = "";
			statusText1 = "";
			statusText2 = "";
			statusText3 = "";
			SelectedIndex = 0;
			Components = null;

			Manuscript2.AppHelper.InitializeComponent(this);

			ownerForm = (Manuscript.MainForm)args[0];
			version = (string)args[1];
		}

		/// <summary>
		/// This is Manuscript.MainForm, a different class from Manuscript2.MainForm, and the
		/// constructor's cast targets this type.
		/// </summary>
		private Manuscript.MainForm  ownerForm;
		private string  version;
		private WorkspaceStorage  storage;  //自定义的零散属性初始化类
		private string  pageTitle;
		private string  statusText1;
		private string  statusText2;
		private string  statusText3;
		internal int SelectedIndex = 0;
		internal System.ComponentModel.IContainer Components;
		internal WebBrowser Browser;
		internal ContextMenuStrip ContextMenu;
		internal ToolStripMenuItem CopyMenuItem;
		internal ToolStripMenuItem RefreshMenuItem;
		internal ToolStripMenuItem OpenMenuItem;
		internal ToolStripMenuItem SaveMenuItem;
		internal ToolStripSeparator MenuSeparator1;
		internal Panel ToolbarPanel;
		internal ToolStripMenuItem PrintMenuItem;
		internal ToolStripSeparator MenuSeparator2;
		internal ToolStripMenuItem ExitMenuItem;
		internal Panel FooterPanel;
		internal Button CloseButton;
		internal TextBox PathTextBox;
		internal PictureBox PreviewImage1;
		internal PictureBox PreviewImage2;
		internal PictureBox PreviewImage3;
		internal PictureBox PreviewImage4;
		internal Panel HeaderPanel;
		internal Label HeaderLabel;
		internal Panel BodyPanel;
		internal Label BodyLabel;
		internal ToolStripMenuItem SaveAsMenuItem;
		internal PictureBox PreviewImage5;
		public Label StatusLabel;
		internal System.Windows.Forms.Timer RefreshTimer;
	}
}
