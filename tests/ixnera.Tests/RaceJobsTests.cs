using System;
using System.IO;
using System.Windows.Forms;
using Manuscript2;
using Xunit;
using MainForm = Manuscript.MainForm;

namespace ixnera.Tests
{
	// The dialog's actions of src/Manuscript/MainForm.3.cs, the race with its server stand-in among them.
	public class RaceJobsTests
	{
		private static MainForm Dialog(string tag, object hintTag = null)
		{
			MainForm form = Ui.NewForm();
			AppHelper.ShowDialogPanel(form, tag, "", "名称：", "", hintTag ?? "");
			return form;
		}

		[Fact]
		public void InvalidCharactersAreRefusedAndRemoved()
		{
			MainForm form = Dialog("edit_nicheng");
			Ui.Apply(form, "笔<名>?");
			Assert.Contains("不能输入", form.bjn.Text);
			Assert.Equal("笔名", form.dialogInput.Text);
		}

		[Fact]
		public void RenameTheOpenDocumentOnDiskAndInTheTree()
		{
			MainForm form = Ui.NewForm();
			string dir = Ui.TempDir();
			string path = Path.Combine(dir, "旧名.txt");
			File.WriteAllText(path, "文");
			AppHelper.OpenDocument(form, path);
			form.rightTree.Nodes.Add(path, "旧名.txt");
			Ui.Click(form, "ShowRenameBox");
			Ui.Apply(form, "");
			Assert.Contains("不能为空", form.bjn.Text);
			Ui.Click(form, "ShowRenameBox");
			Ui.Apply(form, "新名");
			Assert.True(File.Exists(Path.Combine(dir, "新名.txt")));
			Assert.False(File.Exists(path));
			Assert.Equal("新名.txt", form.rightTree.Nodes[0].Text);
			Assert.Equal(Path.Combine(dir, "新名.txt"), form.MainDocument.Tag);
		}

		[Fact]
		public void DailyTargetNeedsLevelAndANumberAndRewardsWhenDone()
		{
			MainForm form = Dialog("set_todayTarget");
			Ui.Apply(form, "100");
			Assert.Equal(0, form.dailyTarget);
			form.csh = 250000;
			Ui.Apply(form, "一百");
			Assert.Equal(0, form.dailyTarget);
			Ui.Answer(DialogResult.Yes);
			Ui.Apply(form, "6000");
			Assert.Equal(6000, form.dailyTarget);
			Assert.Contains("60000金币", form.bjn.Text);
			form.dailyTarget = 3;
			form.MainDocument.Text = "三个字";
			AppHelper.OnLockTimerTick(form);
			Assert.Equal(0.003m, form.cuf);
		}

		[Fact]
		public void NicknamesOfFriendsCostCoinsAndAreKept()
		{
			MainForm form = Dialog("set_leftpinzi_nicheng", "42");
			Ui.Apply(form, "老友");
			Assert.Contains("财富不足", form.bjn.Text);
			form.cuf = 15;
			Ui.Apply(form, "很长的老朋友昵称");
			Assert.Equal("很长的老朋友", form.friendNicknames["42"]);
			Assert.Equal(5, form.cuf);
			Assert.Equal("42:很长的老朋友|", AppHelper.ReadSetting(form.TextProcessor, "ppp", "qa"));
			Assert.Equal("很长的老朋友", new MainForm().friendNicknames["42"]);

			AppHelper.ShowDialogPanel(form, "edit_nicheng", "", "", "", "");
			Ui.Apply(form, "笔名");
			Assert.Equal("笔名", form.nickname);
		}

		[Fact]
		public void OutlineBookNamesChangeAndAreKept()
		{
			MainForm form = Ui.NewForm();
			Ui.Click(form, "ToggleChaptersPanel");
			AppHelper.ShowDialogPanel(form, "set_leftXigang_bookName", "", "名称：", "", "panel_left_xigang_top_label2");
			Ui.Apply(form, "卷二");
			Assert.Equal("卷二", form.outlineNameLabelB.Text);
			Assert.Equal("书籍《1》|卷二|书籍《3》", AppHelper.ReadSetting(form.TextProcessor, "kkk", "ap"));
			AppHelper.WriteSetting(form.TextProcessor, "kkk", "ap", "");
		}

		[Fact]
		public void BatchChaptersInsertHeadingsAfterABackup()
		{
			MainForm form = Ui.NewForm();
			string path = Path.Combine(Ui.TempDir(), "书.txt");
			File.WriteAllText(path, "第一章 起\n甲乙丙\n丁戊己\n庚\n");
			AppHelper.OpenDocument(form, path);
			AppHelper.ShowDialogPanel(form, "add_zhangjie_batch", "", "字数：", "", "");
			Ui.Answer(DialogResult.Yes);
			Ui.Apply(form, "3");
			Assert.Equal("第一章 起\n甲乙丙\n\n第二章 \n丁戊己\n\n第三章 \n庚\n", File.ReadAllText(path));
			Assert.NotEmpty(Directory.GetFiles(AppHelper.GetBackupDirectory(form.TextProcessor), "noDel_备份_批量分章时备份*书.txt"));
			Assert.Equal("第三章", form.leftTree.Nodes[2].Text);

			File.WriteAllText(path, "楔子\n甲乙丙丁");
			AppHelper.OpenDocument(form, path);
			Ui.Apply(form, "3");
			Assert.Equal("楔子\n甲乙丙丁", File.ReadAllText(path));
		}

		[Fact]
		public void ArmyIsCreatedFoundLockedUnlockedRenamedAndDisbanded()
		{
			MainForm form = Ui.NewForm();
			AppHelper.CheckLogin(form);
			form.cuf = 200;
			AppHelper.ShowDialogPanel(form, "add_army_name", "", "名称：", "", "");
			Ui.Apply(form, "雄鹰");
			Assert.Equal(form.currentFile, form.armyId);
			Assert.Equal("雄鹰", form.armyName);
			Assert.Equal(100, form.cuf);

			AppHelper.ShowDialogPanel(form, "pinzi_sou_armyname", "", "名称：", "", "");
			Ui.Apply(form, "雄");
			Assert.Contains("雄鹰", form.armyListPanel.Controls[0].Text);

			AppHelper.ShowDialogPanel(form, "pinzi_army_lock", "", "密码：", "", "");
			Ui.Apply(form, "1234567");
			Assert.Contains("最多6位", form.bjn.Text);
			Ui.Apply(form, "0");
			Assert.Contains("不能为0", form.bjn.Text);
			Ui.Apply(form, "1234");
			Assert.Equal(90, form.cuf);
			Ui.Click(form, "UnlockArmyRequest");
			Ui.Wait(form);
			Assert.Equal(80, form.cuf);

			AppHelper.ShowDialogPanel(form, "edit_army_nicheng", "", "名称：", "", "");
			Ui.Apply(form, "猛虎");
			Assert.Equal("猛虎", form.armyName);
			Ui.Answer(DialogResult.Yes);
			Ui.Click(form, "DisbandArmyRequest");
			Ui.Wait(form);
			Assert.Equal("", form.armyId);
		}

		[Fact]
		public void LockedHouseNeedsItsPasswordAndRoomsCanBeLeft()
		{
			MainForm owner = Ui.NewForm();
			owner.currentFile = owner.userId = "1";
			owner.cuf = 200;
			AppHelper.ShowDialogPanel(owner, "add_house_name", "", "名称：", "", "");
			Ui.Apply(owner, "书房");
			AppHelper.ShowDialogPanel(owner, "pinzi_house_lock", "", "密码：", "", "");
			Ui.Apply(owner, "888");

			MainForm guest = Ui.NewForm();
			guest.currentFile = guest.userId = "2";
			guest.searchKey = "seach3_书";
			guest.RefreshLeftPanel("");
			Ui.Wait(guest);
			Label row = (Label)guest.houseListPanel.Controls[0];
			row.GetType().GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(row, new object[] { EventArgs.Empty });
			Assert.Equal("leftpinzi_housemima_into", guest.dialogTitleLabel.Tag);
			Ui.Apply(guest, "999");
			Assert.False(guest.inRoom);
			Ui.Apply(guest, "888");
			Assert.True(guest.inRoom);
			Assert.Equal(guest.roomNumber + "号房间", guest.mainRoomLabel.Text);
			AppHelper.LeaveRoom(guest);
			Ui.Wait(guest);
			Assert.False(guest.inRoom);
		}

		[Fact]
		public void PkPlanAndTipFollowTheirRules()
		{
			MainForm form = Ui.NewForm();
			AppHelper.CheckLogin(form);
			form.cuf = 100;
			AppHelper.ShowDialogPanel(form, "pinzi_plan_add", "", "字数：", "", "1");
			Ui.Apply(form, "3050");
			Assert.Equal(100, form.cuf);
			Ui.Apply(form, "2000");
			Assert.Contains("最少3000", form.bjn.Text);
			Ui.Apply(form, "3000");
			Assert.Equal(93.9m, form.cuf);

			AppHelper.ShowDialogPanel(form, "set_leftpinzi_pk_add_", "", "字数：", "", "对手*9");
			Ui.Apply(form, "5000");
			Assert.Equal(92.9m, form.cuf);
			AppHelper.ShowDialogPanel(form, "set_leftpinzi_pk_jinbi", "", "金币：", "", "pk*9*对手*9*0");
			Ui.Apply(form, "20000");
			Assert.Equal(20000, form.todayPkTotal);

			AppHelper.ShowDialogPanel(form, "set_leftpinzi_dashang", "", "金币：", "书名", "9");
			Ui.Apply(form, "50000");
			Assert.Equal(90.9m, form.cuf);
			Ui.Apply(form, "100000");
			Assert.Equal(100000, form.todayRewardTotal);
			Assert.Equal(80.9m, form.cuf);
		}
	}
}
