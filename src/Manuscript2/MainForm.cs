/*
 * Holds the tabbed editing window. This covers the controls for its overview, details, chapters,
 * scenes, characters, notes, images and summary tabs, plus the lists, indices and flags that track
 * what the window shows. The constructor resets that state and creates a WorkspaceStorage so the
 * workspace folders and files exist. It then has AppHelper.InitializeComponent build the controls,
 * keeps the caller's argument list and takes its entry at index 5 as the owner window. Nearly all
 * fields are internal, so other code in the assembly reads and changes them directly.
 */
using App.Confirmation;
using Manuscript;
using System.Collections;
using System.Windows.Forms;

namespace Manuscript2
{
	//内容编辑界面类
	internal sealed class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Builds the tabbed editing window. Callers must pass a list with at least six entries,
		/// and entry 5 must be a Manuscript.MainForm or null. A null list, a shorter list or
		/// another type at index 5 throws here, after AppHelper.InitializeComponent has already run.
		/// </summary>
		public MainForm(ArrayList args)
		{
			// These assignments repeat the values the field declarations already give, because
			// field initializers run before this body. A changed default must be changed in both
			// places, or the constructor's value wins.
			components = null;
			// Creating WorkspaceStorage checks and may create folders and files, so a disk error
			// surfaces here, before any control is built.
			Storage = new WorkspaceStorage();
			// The five content lists are separate empty ArrayLists, so adding to one never affects
			// another.
			ChapterList = new ArrayList();
			SceneList = new ArrayList();
			CharacterList = new ArrayList();
			NoteList = new ArrayList();
			ImageList = new ArrayList();
			InitialArguments = new ArrayList();
			ownerForm = null;
			CurrentPage = 7;
			CharacterIndex = 0;
			NoteIndex = 0;
			ImageIndex = 0;
			SummaryIndex = 0;
			isInputEnabled = false;
			isBackupEnabled = false;
			isSaveEnabled = false;
			isUnlocked = false;
			isMovieEnabled = false;
			isLabelAssigned = false;
			IsExporting = false;

			// AppHelper resolves to Manuscript2.AppHelper because this class sits in that
			// namespace; the help window reaches the same helper by its full name.
			AppHelper.InitializeComponent(this);

			// This replaces the empty list made above with the caller's own object, not a copy, so
			// later changes made through either reference are seen by both.
			InitialArguments = args;
			ownerForm = (Manuscript.MainForm)args[5];
		}

		private System.ComponentModel.IContainer components;
		internal Label TitleLabel;
		internal TabControl MainTabControl;
		internal TabPage OverviewTab;
		internal TabPage DetailsTab;
		internal Label OverviewLabel1;
		internal Label OverviewLabel2;
		internal Label OverviewLabel3;
		internal Label OverviewLabel4;
		internal Label OverviewLabel5;
		internal Label OverviewLabel6;
		internal Label OverviewLabel7;
		internal Panel OverviewPanel1;
		internal Panel OverviewPanel2;
		internal Panel OverviewPanel3;
		internal Panel OverviewPanel4;
		internal Panel OverviewPanel5;
		internal Panel OverviewPanel6;
		internal Panel OverviewPanel7;
		internal TabPage ChaptersTab;
		internal TabPage ScenesTab;
		internal TabPage CharactersTab;
		internal Label CharacterLabel1;
		internal Label CharacterLabel2;
		internal Label CharacterLabel3;
		internal Label CharacterLabel4;
		internal Label CharacterLabel5;
		internal Label CharacterLabel6;
		internal Label CharacterLabel7;
		internal Label CharacterLabel8;
		internal Label CharacterLabel9;
		internal Label CharacterLabel10;
		internal Label CharacterLabel11;
		internal Label CharacterLabel12;
		internal Label CharacterLabel13;
		internal Label CharacterLabel14;
		internal Label CharacterLabel15;
		internal Label CharacterLabel16;
		internal Label CharacterLabel17;
		internal Label CharacterLabel18;
		internal Label CharacterLabel19;
		internal Label CharacterLabel20;
		internal Label CharacterLabel21;
		internal Panel CharacterPanel1;
		internal Panel CharacterPanel2;
		internal Panel CharacterPanel3;
		internal Panel CharacterPanel4;
		internal Panel CharacterPanel5;
		internal Panel CharacterPanel6;
		internal Panel CharacterPanel7;
		internal Panel CharacterPanel8;
		internal Panel CharacterPanel9;
		internal Panel CharacterPanel10;
		internal Panel CharacterPanel11;
		internal Panel CharacterPanel12;
		internal Panel CharacterPanel13;
		internal Panel CharacterPanel14;
		internal Panel CharacterPanel15;
		internal Panel CharacterPanel16;
		internal Panel CharacterPanel17;
		internal Panel CharacterPanel18;
		internal Panel CharacterPanel19;
		internal Panel CharacterPanel20;
		internal Panel CharacterPanel21;
		internal Label NoteLabel1;
		internal Label NoteLabel2;
		internal Label NoteLabel3;
		internal Label NoteLabel4;
		internal Label NoteLabel5;
		internal Label NoteLabel6;
		internal Label NoteLabel7;
		internal Label NoteLabel8;
		internal Label NoteLabel9;
		internal Label NoteLabel10;
		internal Label NoteLabel11;
		internal Label NoteLabel12;
		internal Label NoteLabel13;
		internal Label NoteLabel14;
		internal Label NoteLabel15;
		internal Label NoteLabel16;
		internal Label NoteLabel17;
		internal Label NoteLabel18;
		internal Label NoteLabel19;
		internal Label NoteLabel20;
		internal Label NoteLabel21;
		internal Label NoteLabel22;
		internal Label NoteLabel23;
		internal Label NoteLabel24;
		internal Label NoteLabel25;
		internal Label NoteLabel26;
		internal Label NoteLabel27;
		internal Label NoteLabel28;
		internal Label NoteLabel29;
		internal Label NoteLabel30;
		internal Label NoteLabel31;
		internal Label NoteLabel32;
		internal TabControl NotesTabControl;
		internal TabPage NotesTab;
		internal TextBox NoteTextBox;
		internal Label NoteHeaderLabel;
		internal TabPage ImagesTab;
		internal Label ImageLabel1;
		internal Label ImageLabel2;
		internal Label ImageLabel3;
		internal Label ImageLabel4;
		internal Label ImageLabel5;
		internal PictureBox ImageBox1;
		internal Label ImageLabel6;
		internal PictureBox ImageBox2;
		internal Label ItemLabel1;
		internal Label ItemLabel2;
		internal Label ItemLabel3;
		internal Label ItemLabel4;
		internal Label ItemLabel5;
		internal Label ItemLabel6;
		internal Label ItemLabel7;
		internal Label ItemLabel8;
		internal Label ItemLabel9;
		internal Label ItemLabel10;
		internal Label ItemLabel11;
		internal Label ItemLabel12;
		internal Label ItemLabel13;
		internal Label ItemLabel14;
		internal Label ItemLabel15;
		internal Label ItemLabel16;
		internal Label ItemLabel17;
		internal Label ItemLabel18;
		internal Label ItemLabel19;
		internal Label ItemLabel20;
		internal Label ItemLabel21;
		internal Label ItemLabel22;
		internal Label ItemLabel23;
		internal Label ItemLabel24;
		internal Label ItemLabel25;
		internal Label ItemLabel26;
		internal Label ItemLabel27;
		internal Label ItemLabel28;
		internal Label ItemLabel29;
		internal Label ItemLabel30;
		internal Label ItemLabel31;
		internal Label ItemLabel32;
		internal Label ItemLabel33;
		internal Label ItemLabel34;
		internal Label ItemLabel35;
		internal Label ItemLabel36;
		internal Label ItemLabel37;
		internal Label ItemLabel38;
		internal Label ItemLabel39;
		internal Label ItemLabel40;
		internal Label ItemLabel41;
		internal Label ItemLabel42;
		internal Label ItemLabel43;
		internal Label ItemLabel44;
		internal Label ItemLabel45;
		internal Label ItemLabel46;
		internal Label ItemLabel47;
		internal Label ItemLabel48;
		internal Label ItemLabel49;
		internal Label ItemLabel50;
		internal Label ItemLabel51;
		internal Label ItemLabel52;
		internal Panel ItemPanel1;
		internal Panel ItemPanel2;
		internal Label FooterLabel1;
		internal Label FooterLabel2;
		internal TabPage SummaryTab;
		internal TextBox SummaryTextBox;
		internal Label SummaryLabel1;
		internal Label SummaryLabel2;
		internal Label SummaryLabel3;
		internal Label SummaryLabel4;
		internal Label SummaryLabel5;
		/// <summary>
		/// Being internal, Storage lets code holding this form use its paths and TextBuffer without
		/// building another instance and repeating the disk checks.
		/// </summary>
		internal WorkspaceStorage Storage;  //自定义的管理文件读写的类
		internal ArrayList ChapterList;
		internal ArrayList SceneList;
		internal ArrayList CharacterList;
		internal ArrayList NoteList;
		internal ArrayList ImageList;
		internal ArrayList InitialArguments;  //自定义传递参数的ArrayList
		/// <summary>
		/// The namespace is written out because, inside this class, the bare name MainForm means
		/// Manuscript2.MainForm itself. This field holds the other MainForm, taken from entry 5 of
		/// the arguments.
		/// </summary>
		private  Manuscript.MainForm ownerForm;
		internal int CurrentPage = 7;
		/// <summary>
		/// Each index starts at zero here and again in the constructor.
		/// </summary>
		internal int CharacterIndex = 0;

		internal int NoteIndex = 0;
		internal int ImageIndex = 0;
		internal int SummaryIndex = 0;
		private bool isInputEnabled = false;
		private bool isBackupEnabled = false;
		private bool isSaveEnabled = false;
		private bool isUnlocked = false;
		private bool isMovieEnabled = false;
		private bool isLabelAssigned = false;
		/// <summary>
		/// IsExporting has no initializer, so it is false by default until the constructor sets it.
		/// Unlike the flags above it is internal, so code outside the class can change it.
		/// </summary>
		internal bool IsExporting;
	}
}
