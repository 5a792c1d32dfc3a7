/*
 * Drives the main form's own handlers for the folder tree, side panels, tab highlights, search and
 * replace, the army and house popups, the lock timer and the display modes. Each test clicks
 * handlers by name through Ui and checks control state afterwards. Popups that take input are
 * completed with Ui.Apply, background requests are awaited with Ui.Wait, and settings written with
 * WriteSetting take effect only after Ui.Restart. The army test chains its steps, so each wealth
 * check depends on every cost charged before it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using App.Info;
using Manuscript2;
using Views;
using Xunit;
using MainForm = Manuscript.MainForm;

namespace ixnera.Tests
{
	// The jobs whose handlers stand in src/Manuscript/MainForm.cs.
	public class PanelJobsTests
	{
		[Fact]
		public void LoadSelectedFolderReadsItAgainAndKeepsTheSelection()
		{
			MainForm form = Ui.NewForm();
			string dir = Ui.TempDir();
			File.WriteAllText(Path.Combine(dir, "一.txt"), "");
			form.documentFolder = dir;
			TreeNode root = new TreeNode("文稿箱") { Name = dir, Tag = "top_Directory" };
			form.rightTree.Nodes.Add(root);
			// The tree is filled once at depth 1, and then a second file is added behind its back.
			AppHelper.FillFolderTree(dir, root, form, 1);
			form.rightTree.SelectedNode = root.Nodes[0];
			File.WriteAllText(Path.Combine(dir, "二.txt"), "");
			Ui.Click(form, "LoadSelectedFolder");
			Assert.Equal(2, root.Nodes.Count);
			// Reloading picks up the new file and selects the same node again by its Name, the
			// full path.
			Assert.Equal(Path.Combine(dir, "一.txt"), form.rightTree.SelectedNode.Name);
		}

		[Fact]
		public void SidePanelsBuildShowOnTheirSideAndHide()
		{
			MainForm form = Ui.NewForm();
			Ui.Click(form, "ToggleOutlinePanel");
			Assert.True(form.outlinePanel.Visible);
			Assert.Equal(DockStyle.Left, form.outlinePanel.Dock);
			// The replace-all button must sit wholly inside the find bar.
			Assert.True(form.findBar.ClientRectangle.Contains(form.replaceAllButton.Bounds));
			Assert.NotEmpty(form.outlineContent.Controls);
			// Listing "|6|" in rightSidePanels makes the materials panel dock on the right, beside
			// the left outline panel.
			form.rightSidePanels = "|6|";
			Ui.Click(form, "ToggleMaterialsPanel");
			Assert.Equal(DockStyle.Right, form.materialsPanel.Dock);
			Assert.True(form.outlinePanel.Visible && form.materialsPanel.Visible);
			Ui.Click(form, "ToggleRacePanel");
			// Showing the race panel hides the outline panel but leaves the right-hand materials
			// panel open.
			Assert.False(form.outlinePanel.Visible);
			Assert.True(form.racePanel.Visible);
			Ui.Click(form, "ToggleMaterialsPanel");
			Assert.False(form.materialsPanel.Visible);
			// Hiding a panel writes "0" to its Tag.
			Assert.Equal("0", form.materialsPanel.Tag);
		}

		[Fact]
		public void TabsHighlightWithTheirTipAndClear()
		{
			MainForm form = Ui.NewForm();
			Ui.Click(form, "HighlightDraftsTab");
			Assert.Equal(Color.Red, form.draftsTab.BackColor);
			Assert.True(form.tabTipLabel.Visible);
			Assert.Equal("文稿箱", form.tabTipLabel.Text);
			// The tip is placed to the right of the tab, and its Top must fall within the tab's
			// vertical span after the tab strip's offset is added.
			Assert.True(form.tabTipLabel.Left > form.draftsTab.Right);
			Assert.InRange(form.tabTipLabel.Top, form.tabStrip.Top + form.draftsTab.Top, form.tabStrip.Top + form.draftsTab.Bottom);
			Ui.Click(form, "ClearDraftsHighlight");
			Assert.Equal(Color.Transparent, form.draftsTab.BackColor);
			Assert.False(form.tabTipLabel.Visible);
		}

		[Fact]
		public void FocusHandlersFocusTheirBox()
		{
			MainForm form = Ui.NewForm();
			Ui.Click(form, "ToggleRacePanel");
			Ui.Click(form, "FocusRaceScroll");
			Assert.True(form.raceScroll.ContainsFocus);
			Ui.Click(form, "FocusLockTime");
			Assert.True(form.lockTimeBox.Focused);
		}

		[Fact]
		public void EditorViewsTrackCaretDirtTextAndSelectionCount()
		{
			MainForm form = Ui.NewForm();
			form.suggestList.Visible = true;
			// The handler takes the editor as sender; it focuses the editor and hides the
			// suggestion list.
			Ui.Click(form, "FocusEditorAndHideSuggest", form.MainDocument);
			Assert.False(form.suggestList.Visible);
			form.MainDocument.Text = "春眠不觉晓 hello";
			Assert.True(form.documentChanged);
			form.MainDocument.Select(2, 3);
			Ui.Click(form, "RememberCaretPosition", form.MainDocument);
			// The remembered caret is the selection start, 2, not its end.
			Assert.Equal(2, form.caretPosition);
			Ui.Click(form, "UpdateSelectionTooltip", form.MainDocument);
			Ui.Click(form, "UpdateSelectionTooltip", form.MainDocument);
			Assert.True(form.ReplaceHint.Visible);
			// The hint shows the selection length, 3.
			Assert.Equal("3", form.ReplaceHint.Text);
		}

		[Fact]
		public void SearchFindsReplacesAndCrossesBetweenParts()
		{
			MainForm form = Ui.NewForm();
			form.SecondaryDocument.Text = "甲乙乙";
			form.MainDocument.Text = "乙甲乙";
			form.SecondaryViewLabel.Visible = true;
			Ui.Click(form, "FindNextMatch");
			// Searching with an empty find box only turns the status red.
			Assert.Equal(Color.Red, form.statusLabel.ForeColor);

			form.findBox.Text = "甲";
			Ui.Click(form, "FindNextMatch");
			// In "乙甲乙" the match is at index 1; a second search past it reports that the end of
			// the text is reached.
			Assert.Equal(1, form.MainDocument.SelectionStart);
			Ui.Click(form, "FindNextMatch");
			Assert.Contains("已经到文末", form.statusLabel.Text);
			form.searchPosition = 0;
			// From position 0, searching back crosses into the secondary document and selects its
			// 甲 at index 0.
			Ui.Click(form, "FindPreviousMatch");
			Assert.True(form.SecondaryDocument.Visible);
			Assert.Equal(0, form.SecondaryDocument.SelectionStart);
			form.searchPosition = 1;
			Ui.Click(form, "FindNextMatch");
			Assert.True(form.MainDocument.Visible);

			form.replaceWithBox.Text = "丙";
			Ui.Click(form, "ReplaceAndFindNext");
			// Replace acts on the selected match, so "乙甲乙" becomes "乙丙乙".
			Assert.Equal("乙丙乙", form.MainDocument.Text);
		}

		[Fact]
		public void ArmyIsCreatedFoundLockedRenamedAndDisbandedThroughItsPopupsAndHouseRequestsCheck()
		{
			MainForm form = Ui.NewForm();
			Ui.Click(form, "ShowCreateArmyPopup");
			// Without a high enough level the create popup is refused.
			Assert.Contains("蓝钻级别以上", form.statusLabel.Text);
			AppHelper.WriteSetting(form.Storage, "jjj", "zs", "350000");
			// The level setting is read on start, so the form is restarted before it counts; with
			// wealth too low, the popup still does not open.
			form = Ui.Restart();
			Ui.Click(form, "ShowCreateArmyPopup");
			Assert.Contains("财富不足 1000000", form.statusLabel.Text);
			Assert.False(form.DialogPanel.Visible);
			form.wealth = 200;
			Ui.Click(form, "ShowCreateArmyPopup");
			Assert.True(form.DialogPanel.Visible);
			Ui.Apply(form, "雄鹰");
			Assert.Equal(form.currentFile, form.armyId);
			Assert.Equal("雄鹰", form.armyName);
			// Creating costs 100: 200 becomes 100. The army id is the current user's id.
			Assert.Equal(100, form.wealth);

			Ui.Click(form, "ToggleRacePanel");
			Ui.Click(form, "ShowSearchArmyPopup");
			Ui.Apply(form, "雄");
			Assert.Contains("雄鹰", form.armyListPanel.Controls[0].Text);
			Assert.True(form.armyListPanel.Visible && !form.userListPanel.Visible);

			Ui.Click(form, "ShowLockArmyPopup");
			Ui.Apply(form, "1234567");
			// The lock code must have at most six digits and must not be 0; a valid code costs 10,
			// taking 100 to 90.
			Assert.Contains("最多6位", form.statusLabel.Text);
			Ui.Apply(form, "0");
			Assert.Contains("不能为0", form.statusLabel.Text);
			Ui.Apply(form, "1234");
			Assert.Equal(90, form.wealth);
			MainForm guest = Ui.NewForm();
			guest.currentFile = guest.userId = "3";
			Ui.Click(guest, "ShowSearchArmyPopup");
			Ui.Apply(guest, "雄");
			Ui.Press(guest.armyListPanel.Controls[0]);
			// A wrong code keeps the guest out, and the right code joins the guest to the same
			// army.
			Ui.Apply(guest, "1");
			Assert.Equal("", guest.armyId);
			Ui.Apply(guest, "1234");
			Assert.Equal(form.armyId, guest.armyId);
			Ui.Click(form, "UnlockArmyRequest");
			Ui.Wait(form);
			// The unlock request runs in the background and charges another 10 once it finishes:
			// 90 becomes 80.
			Assert.Equal(80, form.wealth);

			Ui.Click(form, "ShowRenameArmyPopup");
			Ui.Apply(form, "猛虎");
			Assert.Equal("猛虎", form.armyName);
			Ui.Answer(DialogResult.Yes);
			Ui.Click(form, "DisbandArmyRequest");
			Ui.Wait(form);
			Assert.Equal("", form.armyId);

			form.houseId = form.currentFile;
			Ui.Click(form, "UnlockHouseRequest");
			// The first request starts loadWorker; a second one while it is busy only sets the
			// status colour to black.
			Assert.True(form.loadWorker.IsBusy);
			Ui.Click(form, "UnlockHouseRequest");
			Assert.Equal(Color.Black, form.statusLabel.ForeColor);
			form.houseId = "别人的房间";
			Ui.Answer(DialogResult.Yes);
			Ui.Click(form, "DemolishHouseRequest");
			// Demolishing a house owned by someone else is refused with a message naming the
			// owner.
			Assert.Contains("房主", form.statusLabel.Text);
		}

		[Fact]
		public void TodayTargetNeedsLevelAndLightsAndNightSwitch()
		{
			AppHelper.WriteSetting(Ui.NewForm().Storage, "jjj", "zs", "249996");
			MainForm form = Ui.Restart();
			Ui.Click(form, "ShowTodayTargetPopup");
			Assert.False(form.DialogPanel.Visible);
			form.MainDocument.Text = "写了四字";
			AppHelper.OnLockTimerTick(form);
			// Writing four characters raises the stored count from 249996 to exactly 250000 on the
			// next tick, and that count unlocks the target popup.
			Assert.Equal("250000", AppHelper.ReadSetting(form.Storage, "jjj", "zs"));
			Ui.Click(form, "ShowTodayTargetPopup");
			Assert.Equal("set_todayTarget", form.dialogTitleLabel.Tag);
			Assert.True(form.DialogPanel.Visible);

			Ui.Click(form, "ToggleLightsMode");
			// Lights-off mode sets lockMode to "6", hides the tab strip and the tree, and shows
			// the lights label; pressing the label undoes all three.
			Assert.Equal("6", form.lockMode);
			Assert.Equal("开灯", form.lightsLabel.Text);
			Assert.False(form.tabStrip.Visible);
			Assert.False(form.leftTree.Visible);
			Assert.True(form.lightsLabel.Visible);
			Ui.Press(form.lightsLabel);
			Assert.Equal("", form.lockMode);
			Assert.True(form.tabStrip.Visible);
			Assert.True(form.leftTree.Visible);

			Ui.Click(form, "ToggleDayNightMode");
			Assert.Equal("白天", form.dayNightLabel.Text);
			// Night mode paints the editor RGB 40,40,40, and the second toggle returns it to
			// white.
			Assert.Equal(Color.FromArgb(40, 40, 40), form.MainDocument.BackColor);
			Ui.Click(form, "ToggleDayNightMode");
			Assert.Equal(Color.FromArgb(255, 255, 255), form.MainDocument.BackColor);
		}

		[Fact]
		public void ToolSecondaryAndHelpWindowsOpenOwned()
		{
			MainForm form = Ui.NewForm();
			Ui.Click(form, "OpenToolWindow");
			Assert.IsType<ToolWindow>(form.toolWindow);
			Ui.Click(form, "OpenSecondaryWindow2");
			Assert.IsType<SecondaryWindow>(form.secondaryWindow2);
			Ui.Click(form, "OpenUrlWindow");
			Assert.IsType<PreviewForm>(form.helpWindow);
			// The help window is owned by the form and shown at once.
			Assert.Same(form, form.helpWindow.Owner);
			Assert.True(form.helpWindow.Visible);
			((PreviewForm)form.helpWindow).CloseButton.PerformClick();
			// Both its close button and its exit menu item dispose the window, so each close is
			// followed by a fresh open.
			Assert.True(form.helpWindow.IsDisposed);
			Ui.Click(form, "OpenUrlWindow");
			((PreviewForm)form.helpWindow).ExitMenuItem.PerformClick();
			Assert.True(form.helpWindow.IsDisposed);
		}
	}
}
