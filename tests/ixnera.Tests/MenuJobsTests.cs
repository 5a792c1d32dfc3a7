/*
 * Drives the main form's menu jobs end to end and checks the editor state, the files on disk and
 * the stored settings after each one. Each test builds a fresh form with Ui.NewForm. It then runs
 * a handler by name with Ui.Click, or a menu caption with Ui.Menu. Test files live in folders from
 * Ui.TempDir, and form.Storage locates the workspace, the backups and the settings. Message-box
 * answers (Ui.Answer) and file-dialog picks (Ui.Choose, folderBrowser.SelectedPath) are set up
 * before or around the click that raises them, so their order against the click matters. Tests
 * that dispose the form pump pending messages with Application.DoEvents at the end.
 */
using System;
using System.IO;
using System.Windows.Forms;
using App.Main;
using Manuscript;
using Manuscript2;
using Xunit;
using MainForm = Manuscript.MainForm;

namespace ixnera.Tests
{
	// The jobs whose handlers stand in src/Manuscript/MainForm.Menu.cs.
	public class MenuJobsTests
	{
		[Fact]
		public void StartMakesTheWorkspaceBesideTheExe()
		{
			MainForm form = Ui.NewForm();
			Assert.True(Directory.Exists(form.Storage.DraftsFolder));
			Assert.True(File.Exists(form.Storage.ShenIniPath));
			Assert.True(File.Exists(form.Storage.InspirationFilePath));
			Assert.True(form.Visible);
			// A new form starts with an empty Tag, meaning its document has no file yet; the
			// untitled-save test below shows that saving then asks for a path.
			Assert.Equal("", form.MainDocument.Tag);
		}

		[Fact]
		public void OpenReadsTheChosenDocument()
		{
			MainForm form = Ui.NewForm();
			string txt = Path.Combine(Ui.TempDir(), "第一卷.txt");
			File.WriteAllText(txt, "第1章 开端\n正文");
			Ui.Open(form, txt);
			Assert.Equal("第1章 开端\n正文", form.MainDocument.Text);
			Assert.Equal(txt, form.MainDocument.Tag);
			// Opening clears the changed flag, and recentFiles is a list where each path ends in
			// '|', so one opened file gives the path followed by a single '|'.
			Assert.False(form.documentChanged);
			Assert.Equal(txt + "|", form.recentFiles);
		}

		[Fact]
		public void SaveWritesTheFileAndAFailedSaveSaysSo()
		{
			MainForm form = Ui.NewForm();
			string txt = Path.Combine(Ui.TempDir(), "稿.txt");
			File.WriteAllText(txt, "旧");
			Ui.Open(form, txt);
			form.MainDocument.Text = "新的正文";
			// Any edit to the text sets documentChanged, which the save handler clears only after
			// a write succeeds.
			Assert.True(form.documentChanged);
			Ui.Click(form, "SaveDocument");
			Assert.Equal("新的正文", File.ReadAllText(txt));
			Assert.False(form.documentChanged);
			// The test builds the backup path by plain string concatenation, so GetBackupDirectory
			// must return a path ending in a separator; the backup name is the file stem plus
			// "_备份.txt".
			Assert.True(File.Exists(AppHelper.GetBackupDirectory(form.Storage) + "稿_备份.txt"));

			// Pointing Tag into a folder that does not exist makes the write fail. The status
			// label must report it, and the flag must stay set so the edit is not taken as saved.
			form.MainDocument.Tag = Path.Combine(Ui.TempDir(), "无此目录", "稿.txt");
			form.MainDocument.Text = "再改";
			Ui.Click(form, "SaveDocument");
			Assert.Contains("保存失败", form.statusLabel.Text);
			Assert.True(form.documentChanged);
		}

		[Fact]
		public void SaveAsTextAndWordWritesTheChosenFileThatOpensAgain()
		{
			MainForm form = Ui.NewForm();
			form.MainDocument.Text = "甲 & 乙\n第二段";
			string txt = Path.Combine(Ui.TempDir(), "a.txt"), doc = Path.ChangeExtension(txt, "doc");
			// Save As picks the format from the chosen extension; ".txt" writes the text as it is
			// and retargets Tag to the new file.
			Ui.Choose(form.exportDialog, txt, () => Ui.Click(form, "SaveAsDocument"));
			Assert.Equal("甲 & 乙\n第二段", File.ReadAllText(txt));
			Assert.Equal(txt, form.MainDocument.Tag);

			Ui.Choose(form.exportDialog, doc, () => Ui.Click(form, "SaveAsDocument"));
			// A ".doc" target is written as a zip container (first bytes "PK"), and reopening it
			// in a fresh form must give back the same text, ampersand and line break included.
			Assert.StartsWith("PK", File.ReadAllText(doc));
			MainForm again = Ui.NewForm();
			Ui.Open(again, doc);
			Assert.Equal("甲 & 乙\n第二段", again.MainDocument.Text);
		}

		[Fact]
		public void DocumentBoxRefreshesAndDeletes()
		{
			MainForm form = Ui.NewForm();
			string dir = Ui.TempDir();
			Directory.CreateDirectory(Path.Combine(dir, "空"));
			Directory.CreateDirectory(Path.Combine(dir, "卷一"));
			File.WriteAllText(Path.Combine(dir, "卷一", "章.txt"), "x");
			form.documentFolder = dir;
			// The root node keeps its folder in Name and the marker "top_Directory" in Tag; child
			// nodes are found later by their full path as Name.
			TreeNode root = new TreeNode("文稿箱") { Name = dir, Tag = "top_Directory" };
			form.rightTree.Nodes.Add(root);
			form.rightTree.SelectedNode = root;
			Ui.Click(form, "RefreshSelectedFolder");
			// Only the two folders count here, because 章.txt sits one level down under 卷一.
			Assert.Equal(2, root.Nodes.Count);

			form.rightTree.SelectedNode = root.Nodes[Path.Combine(dir, "卷一")];
			// A folder that still holds a file is left on disk.
			Ui.Click(form, "DeleteSelectedNode");
			Assert.True(Directory.Exists(Path.Combine(dir, "卷一")));

			form.rightTree.SelectedNode = root.Nodes[Path.Combine(dir, "空")];
			// The empty folder is removed with no answer queued.
			Ui.Click(form, "DeleteSelectedNode");
			Assert.False(Directory.Exists(Path.Combine(dir, "空")));

			form.rightTree.SelectedNode = root.Nodes.Find(Path.Combine(dir, "卷一", "章.txt"), true)[0];
			// Deleting a file needs a Yes. The file is backed up first under a name ending in
			// "删除时备份章.txt", with a prefix that the wildcard matches.
			Ui.Answer(DialogResult.Yes);
			Ui.Click(form, "DeleteSelectedNode");
			Assert.False(File.Exists(Path.Combine(dir, "卷一", "章.txt")));
			Assert.NotEmpty(Directory.GetFiles(AppHelper.GetBackupDirectory(form.Storage), "*删除时备份章.txt"));
		}

		[Fact]
		public void ChoosingAFolderFillsTheBoxAndIsKept()
		{
			MainForm form = Ui.NewForm();
			string dir = Ui.TempDir();
			File.WriteAllText(Path.Combine(dir, "章.txt"), "x");
			form.folderBrowser.SelectedPath = dir;
			// The folder browser's path is set before the OK answer, so the handler takes dir as
			// the chosen folder.
			Ui.Answer(DialogResult.OK);
			Ui.Click(form, "ChooseDocumentFolder");
			Assert.Equal(dir, form.documentFolder);
			Assert.Equal("文稿箱", form.rightTree.Nodes[0].Text);
			Assert.Equal("章.txt", form.rightTree.Nodes[0].Nodes[0].Text);
			// The choice is kept in the settings store under "fff"/"fd".
			Assert.Equal(dir, AppHelper.ReadSetting(form.Storage, "fff", "fd"));
			// A form built with a plain constructor rebuilds the same tree from that stored
			// setting.
			Assert.Equal("章.txt", new MainForm().rightTree.Nodes[0].Nodes[0].Text);
		}

		[Fact]
		public void RenameShowsTheDialogWithTheFileName()
		{
			MainForm form = Ui.NewForm();
			form.MainDocument.Tag = "/tmp/卷/第一章.txt";
			// The rename box shows the file name without its folder and extension.
			Ui.Click(form, "ShowRenameBox");
			Assert.True(form.DialogPanel.Visible);
			Assert.Equal("第一章", form.dialogInput.Text);
			// The title label's Tag records which action the dialog is for.
			Assert.Equal("set_leftopenfolder_name", form.dialogTitleLabel.Tag);
		}

		[Fact]
		public void LocksHoldUntilWrittenAndRefuseExit()
		{
			MainForm form = Ui.NewForm();
			Ui.Answer(DialogResult.Yes);
			Ui.Click(form, "Lock500Words");
			// While a lock runs, StartLock does not return "Y", so a second lock cannot start.
			Assert.Equal("1", form.lockMode);
			Assert.NotEqual("Y", AppHelper.StartLock(form, 0, 30));

			// Closing is refused while locked, so the form stays visible.
			form.Close();
			Assert.True(form.Visible);

			string txt = Path.Combine(Ui.TempDir(), "长.txt");
			File.WriteAllText(txt, new string('字', 600));
			Ui.Open(form, txt);
			// The first tick is taken with a 600-character document, and the lock holds. After 500
			// more characters (1100 in all), the next tick clears lockMode, so the goal counts
			// characters written since the lock started.
			AppHelper.OnLockTimerTick(form);
			Assert.Equal("1", form.lockMode);
			form.MainDocument.Text += new string('字', 500);
			AppHelper.OnLockTimerTick(form);
			Assert.Equal("", form.lockMode);

			Assert.Equal("Y", AppHelper.StartLock(form, 0, 30));
			Assert.Equal("2", form.lockMode);

			// The word box drops non-digit input but accepts full-width digits. "２５０００" reads as
			// 25000, and the hint reads "2万多".
			form.lockWordsBox.Text = "五百";
			Assert.Equal("", form.lockWordsBox.Text);
			form.lockWordsBox.Text = "２５０００";
			Assert.Equal("2万多", form.lockWordsHint.Text);
		}

		[Fact]
		public void ExitSavesThenCloses()
		{
			MainForm form = Ui.NewForm();
			string txt = Path.Combine(Ui.TempDir(), "稿.txt");
			File.WriteAllText(txt, "");
			Ui.Open(form, txt);
			form.MainDocument.Text = "没保存的字";
			// With BusyState at 1, ExitApplication leaves the form open; the later Close still
			// saves the unsaved text and disposes the form.
			form.BusyState = 1;
			Ui.Click(form, "ExitApplication");
			Assert.False(form.IsDisposed);
			form.Close();
			Assert.Equal("没保存的字", File.ReadAllText(txt));
			Assert.True(form.IsDisposed);
			Application.DoEvents();
		}

		[Fact]
		public void UntitledTextIsSavedAsTextOnSaveOpenAndExit()
		{
			MainForm form = Ui.NewForm();
			form.MainDocument.Text = "无题";
			string txt = Path.Combine(Ui.TempDir(), "无题.txt"), other = Path.ChangeExtension(txt, "二.txt"), third = Path.ChangeExtension(txt, "三.txt");
			// An untitled document is saved through exportDialog, and Tag then points at the
			// chosen file.
			Ui.Choose(form.exportDialog, txt, () => Ui.Click(form, "SaveDocument"));
			Assert.Equal("无题", File.ReadAllText(txt));
			Assert.Equal(txt, form.MainDocument.Tag);

			form = Ui.NewForm();
			form.MainDocument.Text = "打开前";
			// Opening with untitled text first saves it through exportDialog. The Cancel queued
			// from FileOk answers the prompt that follows, yet the text is already written and
			// openFileDialog.Tag reads "file".
			form.exportDialog.FileOk += (s, a) => Ui.Answer(DialogResult.Cancel);
			Ui.Choose(form.exportDialog, third, () => Ui.Click(form, "ShowOpenFileDialog"));
			Assert.Equal("打开前", File.ReadAllText(third));
			Assert.Equal("file", form.openFileDialog.Tag);

			form = Ui.NewForm();
			form.MainDocument.Text = "退出前";
			// Answering Cancel to the first exit keeps the form; the second exit, with a path
			// chosen, saves to that file and disposes the form.
			Ui.Answer(DialogResult.Cancel);
			Ui.Menu(form.mainMenu, "退出");
			Assert.False(form.IsDisposed);
			Ui.Choose(form.exportDialog, other, () => Ui.Menu(form.mainMenu, "退出"));
			Assert.Equal("退出前", File.ReadAllText(other));
			Assert.True(form.IsDisposed);
			Application.DoEvents();
		}

		[Fact]
		public void SettingsAndSecondaryWindowsOpenOwned()
		{
			MainForm form = Ui.NewForm();
			Ui.Click(form, "OpenGeneralSettings");
			// Both windows are created on demand and owned by the main form.
			Assert.IsType<GeneralSettingsForm>(form.settingsWindow);
			Assert.Same(form, form.settingsWindow.Owner);
			Ui.Click(form, "OpenSecondaryWindow");
			Assert.IsType<l.SecondaryForm>(form.secondaryWindow);
			Assert.Same(form, form.secondaryWindow.Owner);
		}

		[Fact]
		public void RecentMenuListsTheOtherDocumentsAndSavesBeforeOpening()
		{
			MainForm form = Ui.NewForm();
			string first = Path.Combine(Ui.TempDir(), "甲.txt"), second = Path.ChangeExtension(first, "乙.txt");
			File.WriteAllText(first, "甲");
			File.WriteAllText(second, "乙");
			Ui.Open(form, first);
			Ui.Open(form, second);
			form.MainDocument.Text = "乙改";
			Ui.Click(form, "ShowTreeContextMenu");
			// The recent menu lists only the other document, so after opening 甲 and then 乙 it
			// holds 甲.txt alone.
			Assert.Single(form.recentMenu.Items);
			Assert.Equal("甲.txt", form.recentMenu.Items[0].Text);
			form.recentMenu.Items[0].PerformClick();
			// Picking a recent entry saves the edited current document before it opens the other
			// one.
			Assert.Equal("乙改", File.ReadAllText(second));
			Assert.Equal("甲", form.MainDocument.Text);
			Ui.Click(form, "CloseTreeContextMenu");
			Ui.Click(form, "ShowPopupMenu");
			// The popup menu is filled with more than ten items.
			Assert.True(form.mainMenu.Items.Count > 10);
		}
	}
}
