/*
 * Drives the main window's input-dialog actions end to end: each test opens a window, triggers an
 * action by menu text, button name or pressed control, queues any confirmation answer, then
 * submits text through the shared dialog. Assertions read window fields, status text, files on
 * disk and stored settings. Some tests open a second window, a friend or a guest, whose state the
 * first window then reaches.
 */
using System.IO;
using System.Windows.Forms;
using Manuscript2;
using Xunit;
using MainForm = Manuscript.MainForm;

namespace ixnera.Tests
{
	// The dialog's actions of src/Manuscript/MainForm.DialogActions.cs, the race with its server stand-in among them.
	public class RaceJobsTests
	{
		// Another user, known to the server by the nickname set in that user's window, found by the window's user search.
		private static Label Friend(MainForm form, string id, string name)
		{
			MainForm friend = Ui.NewForm();
			// The same id serves as both the current file and the user id, so each window acts as
			// a distinct user.
			friend.currentFile = friend.userId = id;
			Ui.Menu(friend.mainMenu, "修改昵称");
			Ui.Apply(friend, name);
			Ui.Menu(form.mainMenu, "搜索用户");
			Ui.Apply(form, name);
			// Only the first row is returned, which assumes the search lists this friend alone.
			return (Label)form.userListPanel.Controls[0];
		}

		[Fact]
		public void InvalidCharactersAreRefusedAndRemoved()
		{
			MainForm form = Ui.NewForm();
			Ui.Menu(form.mainMenu, "修改昵称");
			Ui.Apply(form, "笔<名>?");
			// The refused characters are stripped from the input, leaving only "笔名".
			Assert.Contains("不能输入", form.statusLabel.Text);
			Assert.Equal("笔名", form.dialogInput.Text);
		}

		[Fact]
		public void RenameTheOpenDocumentOnDiskAndInTheTree()
		{
			MainForm form = Ui.NewForm();
			string dir = Ui.TempDir();
			string path = Path.Combine(dir, "旧名.txt");
			File.WriteAllText(path, "文");
			Ui.Click(form, "ShowRenameBox");
			Ui.Apply(form, "新名");
			// Before any document is opened, renaming leaves the document's tag empty.
			Assert.Equal("", form.MainDocument.Tag);
			Ui.Open(form, path);
			form.rightTree.Nodes.Add(path, "旧名.txt");
			Ui.Click(form, "ShowRenameBox");
			Ui.Apply(form, "");
			Assert.Contains("不能为空", form.statusLabel.Text);
			Ui.Click(form, "ShowRenameBox");
			Ui.Apply(form, "新名");
			Assert.True(File.Exists(Path.Combine(dir, "新名.txt")));
			Assert.False(File.Exists(path));
			Assert.Equal("新名.txt", form.rightTree.Nodes[0].Text);
			Assert.Equal(Path.Combine(dir, "新名.txt"), form.MainDocument.Tag);
		}

		[Fact]
		public void DailyTargetNeedsANumberAndRewardsWhenDone()
		{
			// The setting is written through a throwaway window and read back by the restarted
			// one.
			AppHelper.WriteSetting(Ui.NewForm().Storage, "jjj", "zs", "250000");
			MainForm form = Ui.Restart();
			Ui.Click(form, "ShowTodayTargetPopup");
			Ui.Apply(form, "一百");
			Assert.Equal(0, form.dailyTarget);
			// A Yes answer is queued before the valid number; the test then expects a 6000 target
			// to announce 60000 coins.
			Ui.Answer(DialogResult.Yes);
			Ui.Apply(form, "6000");
			Assert.Equal(6000, form.dailyTarget);
			Assert.Contains("60000金币", form.statusLabel.Text);
			form.dailyTarget = 3;
			string txt = Path.Combine(Ui.TempDir(), "旧稿.txt");
			File.WriteAllText(txt, "打开的十个字不算写的");
			Ui.Open(form, txt);
			// Text that was already in the opened file does not count as written, so wealth stays
			// 0.
			AppHelper.OnLockTimerTick(form);
			Assert.Equal(0, form.wealth);
			form.MainDocument.Text += "三个字";
			AppHelper.OnLockTimerTick(form);
			// Three new characters meet the target of 3 and earn 0.003.
			Assert.Equal(0.003m, form.wealth);
			Ui.Click(form, "ShowTodayTargetPopup");
			Assert.Equal("设置第②个小目标字数", form.dialogHintLabel.Text);
		}

		[Fact]
		public void NicknamesOfFriendsCostCoinsAndAreKept()
		{
			MainForm form = Ui.NewForm();
			Label row = Friend(form, "42", "老友");
			Assert.Equal("老友（0字）", row.Text);
			form.wealth = 15;
			Ui.Menu(row.ContextMenuStrip, "备注昵称");
			// The eight-character nickname is cut to six, and wealth drops from 15 to 5, a cost of
			// 10.
			Ui.Apply(form, "很长的老朋友昵称");
			Assert.Equal("很长的老朋友", form.friendNicknames["42"]);
			Assert.Equal("很长的老朋友（0字）", form.userListPanel.Controls[0].Text);
			Assert.Equal(5, form.wealth);
			Assert.Equal("42:很长的老朋友|", AppHelper.ReadSetting(form.Storage, "ppp", "qa"));
			// A fresh window reads the nickname back from storage.
			Assert.Equal("很长的老朋友", new MainForm().friendNicknames["42"]);
		}

		[Fact]
		public void OutlineBookNamesChangeAndAreKept()
		{
			MainForm form = Ui.NewForm();
			Ui.Click(form, "ToggleOutlinePanel");
			Ui.Press(form.outlineNameLabelB);
			Ui.Apply(form, "卷二");
			Assert.Equal("卷二", form.outlineNameLabelB.Text);
			Assert.Equal("书籍《1》|卷二|书籍《3》", AppHelper.ReadSetting(form.Storage, "kkk", "ap"));
			// The stored book names are reset so later windows on the same storage start from the
			// defaults.
			AppHelper.WriteSetting(form.Storage, "kkk", "ap", "");
		}

		[Fact]
		public void BatchChaptersInsertHeadingsAfterABackup()
		{
			MainForm form = Ui.NewForm();
			string path = Path.Combine(Ui.TempDir(), "书.txt");
			File.WriteAllText(path, "第一章 起\n甲乙丙\n丁戊己\n庚\n");
			Ui.Open(form, path);
			Ui.Menu(form.mainMenu, "批量分章");
			Ui.Answer(DialogResult.Yes);
			Ui.Apply(form, "3");
			// With 3, each of the three text lines ends up in its own chapter, headed "第二章" and
			// then "第三章".
			Assert.Equal("第一章 起\n甲乙丙\n\n第二章 \n丁戊己\n\n第三章 \n庚\n", File.ReadAllText(path));
			Assert.NotEmpty(Directory.GetFiles(AppHelper.GetBackupDirectory(form.Storage), "noDel_备份_批量分章时备份*书.txt"));
			Assert.Equal("第三章", form.leftTree.Nodes[2].Text);

			File.WriteAllText(path, "楔子\n甲乙丙丁");
			Ui.Open(form, path);
			// No Yes answer is queued here, and the file is left unchanged.
			Ui.Apply(form, "3");
			Assert.Equal("楔子\n甲乙丙丁", File.ReadAllText(path));

			File.WriteAllText(path, "甲乙丙\n丁戊己\n庚");
			Ui.Open(form, path);
			Ui.Answer(DialogResult.Yes);
			Ui.Apply(form, "3");
			// Text with no heading gets headings with Arabic numerals, starting at 1.
			Assert.Equal("第1章 \n甲乙丙\n\n第2章 \n丁戊己\n\n第3章 \n庚", File.ReadAllText(path));
		}

		[Fact]
		public void LockedHouseNeedsItsPasswordAndRoomsCanBeLeft()
		{
			MainForm owner = Ui.NewForm();
			owner.currentFile = owner.userId = "1";
			owner.wealth = 200;
			Ui.Click(owner, "ShowCreateHousePopup");
			Ui.Apply(owner, "书房");
			Ui.Click(owner, "ShowLockHousePopup");
			Ui.Apply(owner, "888");
			Ui.Click(owner, "ShowRenameHousePopup");
			Ui.Apply(owner, "书斋");
			Assert.Equal("书斋", owner.houseName);

			MainForm guest = Ui.NewForm();
			guest.currentFile = guest.userId = "2";
			guest.wealth = 20;
			Ui.Click(guest, "ShowSearchHousePopup");
			Ui.Apply(guest, "书");
			Ui.Press(guest.houseListPanel.Controls[0]);
			Assert.Equal("leftpinzi_housemima_into", guest.dialogTitleLabel.Tag);
			// The wrong password leaves the guest outside, and the right one lets the guest in.
			Ui.Apply(guest, "999");
			Assert.False(guest.inRoom);
			Ui.Apply(guest, "888");
			Assert.True(guest.inRoom);
			Assert.Equal(guest.roomNumber + "号房间", guest.mainRoomLabel.Text);
			Ui.Menu(guest.mainMenu, "离开房间");
			// Leaving takes effect only after waiting on the window.
			Ui.Wait(guest);
			Assert.False(guest.inRoom);
		}

		// A request made while the list is being fetched waits for it.
		[Fact]
		public void PkPlanAndTipFollowTheirRules()
		{
			MainForm form = Ui.NewForm();
			Label row = Friend(form, "9", "对手");
			form.wealth = 100;
			Ui.Click(form, "ShowPlanPopup");
			// While the list is being fetched, 3050 costs nothing yet.
			Ui.Apply(form, "3050");
			Assert.Equal(100, form.wealth);
			Ui.Apply(form, "2000");
			Assert.Contains("最少3000", form.statusLabel.Text);
			form.RefreshRaceList("");
			Ui.Apply(form, "3000");
			// After the refresh, wealth falls from 100 to 93.9.
			Assert.Equal(93.9m, form.wealth);

			Ui.Menu(row.ContextMenuStrip, "PK");
			form.RefreshRaceList("");
			Ui.Apply(form, "5000");
			// A 5000 PK costs 1, leaving 92.9.
			Assert.Equal(92.9m, form.wealth);
			Ui.Menu(row.ContextMenuStrip, "PK金币");
			form.RefreshRaceList("");
			Ui.Apply(form, "20000");
			Assert.Equal(20000, form.todayPkTotal);

			Ui.Menu(row.ContextMenuStrip, "打赏");
			Ui.Apply(form, "50000");
			// A 50000 tip costs 2 without a refresh. After the refresh, a 100000 tip costs 10 and
			// brings the day's tip total to 100000.
			Assert.Equal(90.9m, form.wealth);
			form.RefreshRaceList("");
			Ui.Apply(form, "100000");
			Assert.Equal(100000, form.todayRewardTotal);
			Assert.Equal(80.9m, form.wealth);
		}
	}
}
