/*
 * Drives replace-all and the three notes panels (inspiration, people, timeline), checking both the
 * controls and the notes files. Each notes file keeps one entry per line, so line breaks inside a
 * note are stored as a literal backslash-n: "灵感一" plus a line break plus "第二行" is saved as
 * @"b6灵感一\n第二行". The first letter of an entry matches the chosen book tab: a timeline entry "a5…"
 * moved to the third book becomes "c9…". The panels read these files when they are shown, which is
 * why each test reopens a fresh form to check what was saved. The helpers below clear the files,
 * find controls and open context menus with a set source.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Manuscript;
using Manuscript2;
using Xunit;
using MainForm = Manuscript.MainForm;

namespace ixnera.Tests
{
	// The jobs whose handlers stand in src/Manuscript/MainForm.NoteHandlers.cs: replace all and the notes.
	public class NotesJobsTests
	{
		// A window whose three notes files start empty.
		private static MainForm Fresh()
		{
			// Emptying all three files keeps entries from other tests out of the lists and the
			// counts.
			MainForm form = Ui.NewForm();
			foreach (string path in new[] { form.Storage.InspirationFilePath, form.Storage.CharacterNotesFilePath, form.Storage.StoryTimelineFilePath })
			{
				File.WriteAllText(path, "");
			}
			return form;
		}

		private static Control Find(Control parent, string name)
		{
			// Searches the whole control tree and takes the first match; it throws if the name is
			// absent.
			return parent.Controls.Find(name, true)[0];
		}

		// Opens a context menu on a control, as a right click does (Mono sets the source only on a click).
		private static void ShowMenu(ContextMenuStrip menu, Control source)
		{
			// The ?. turns the reflective call into a no-op where the method does not exist; the
			// handlers read SourceControl to decide which label was clicked.
			typeof(ContextMenuStrip).GetMethod("SetSourceControl", BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(menu, new object[] { source });
			menu.Show(source, Point.Empty);
		}

		private static string Listed(Panel list)
		{
			// Orders the children by Top, so the result follows the on-screen list from top to
			// bottom; an empty panel gives "".
			return string.Join(",", list.Controls.Cast<Control>().OrderBy(c => c.Top).Select(c => c.Text));
		}

		[Fact]
		public void ReplaceAllReplacesBothDocumentsAndAsksBeforeDeleting()
		{
			MainForm form = Ui.NewForm();
			string txt = Path.Combine(Ui.TempDir(), "稿.txt");
			File.WriteAllText(txt, "甲乙甲");
			Ui.Open(form, txt);
			form.SecondaryDocument.Text = "甲丙";
			form.SecondaryViewLabel.Visible = true;
			// Saving first makes the file match the main text before the replacements.
			Ui.Click(form, "SaveDocument");
			form.findBox.Text = "";
			// An empty find text leaves the document untouched.
			Ui.Click(form, "OnReplaceAllClick");
			Assert.Equal("甲乙甲", form.MainDocument.Text);

			form.findBox.Text = "甲";
			form.replaceWithBox.Text = "丁";
			Ui.Click(form, "OnReplaceAllClick");
			Assert.Equal("丁乙丁", form.MainDocument.Text);
			// Replace-all rewrites both the main and the secondary document, and BusyState returns
			// to 0.
			Assert.Equal("丁丙", form.SecondaryDocument.Text);
			Assert.Equal(0, form.BusyState);
			Ui.Click(form, "SaveDocument");
			// With the secondary view shown, the file holds the secondary text followed by the
			// main text: "丁丙" + "丁乙丁".
			Assert.Equal("丁丙丁乙丁", File.ReadAllText(txt));

			form.findBox.Text = "丁";
			form.replaceWithBox.Text = "";
			// Replacing with an empty string asks first; No leaves both texts as they are and
			// reports "没有替换丁".
			Ui.Answer(DialogResult.No);
			Ui.Click(form, "OnReplaceAllClick");
			Assert.Equal("丁乙丁", form.MainDocument.Text);
			Assert.Equal("没有替换丁", form.statusLabel.Text);
			Ui.Answer(DialogResult.Yes);
			Ui.Click(form, "OnReplaceAllClick");
			Assert.Equal("乙", form.MainDocument.Text);
			Assert.Equal("丙", form.SecondaryDocument.Text);
		}

		[Fact]
		public void SideTabsBuildAndShowTheNotesPanels()
		{
			MainForm form = Fresh();
			Ui.Click(form, "ToggleInspirationPanel");
			Assert.True(form.InspirationListPanel.Visible && form.inspirationTypePanel.Visible);
			Ui.Click(form, "TogglePeoplePanel");
			Assert.True(form.peoplePanel.Visible && form.peopleTypePanel.Visible);
			Ui.Click(form, "ToggleTimelinePanel");
			Assert.True(form.TimelineListPanel.Visible && form.timelineTypePanel.Visible);
			// The first timeline book tab shows the default name "书籍《1》".
			Assert.Equal("书籍《1》", form.timelineNameLabelA.Text);
		}

		[Fact]
		public void InspirationNoteKeepsColourAndBookAndIsReadBack()
		{
			MainForm form = Fresh();
			Ui.Click(form, "ToggleInspirationPanel");
			Ui.Click(form, "OnNewInspirationClick");
			form.InspirationText.Text = "灵感一\n第二行";
			// The colour and type pick handlers take the clicked control as sender, so the picture
			// box or label is passed in.
			Ui.Click(form, "OnInspirationColorPick", Find(form, "pictureBox_red5"));
			Ui.Click(form, "OnInspirationTypePick", Find(form, "label_linggan_type2"));
			Ui.Click(form, "OnNewInspirationClick");
			// A second "new" click stores the open note before starting another one, and
			// InspirationTitle holds the path it went to.
			Assert.Equal(@"b6灵感一\n第二行", File.ReadAllText(form.InspirationTitle).Trim());
			Ui.Click(form, "ShowInspirationList");
			Assert.False(form.InspirationEditorPanel.Visible);

			MainForm again = Ui.NewForm();
			Ui.Click(again, "ToggleInspirationPanel");
			// A fresh form shows the first book, which is empty; pressing the B tab lists the
			// note, drawn in the picked red.
			Assert.Equal("", Listed(again.inspirationTypePanel));
			Ui.Press(again.inspirationNameLabelB);
			Assert.Equal("灵感一", Listed(again.inspirationTypePanel));
			Control label = Find(again.inspirationTypePanel, "lab_linggan1");
			Assert.Equal(Color.Red, label.ForeColor);
			Ui.Click(again, "OnInspirationLabelClick", label);
			Assert.Equal("灵感一\n第二行", again.InspirationText.Text);
			// Opening a note restores its real line break and its type holder tag.
			Assert.Equal("b", again.InspirationTypeHolder.Tag);

			ShowMenu(again.InspirationContextMenu, again.inspirationNameLabelA);
			// A context click on a book tab opens the rename dialog, with the current name as the
			// hint.
			Ui.Click(again, "OnInspirationContextClick");
			again.InspirationContextMenu.Close();
			Assert.True(again.DialogPanel.Visible);
			Assert.Equal("set_leftLinggan_bookName", again.dialogTitleLabel.Tag);
			Assert.Equal("书籍《1》", again.dialogHintLabel.Text);
			Ui.Apply(again, "卷一");
			Assert.Equal("卷一", again.inspirationNameLabelA.Text);
			// The three book names are stored '|'-joined under "kkk"/"aq", and only the renamed
			// first slot changes.
			Assert.Equal("卷一|书籍《2》|书籍《3》", AppHelper.ReadSetting(again.Storage, "kkk", "aq"));
		}

		[Fact]
		public void PeopleNoteFieldsPicksAndTraitAreSavedOnClose()
		{
			MainForm form = Fresh();
			Ui.Click(form, "TogglePeoplePanel");
			Ui.Click(form, "OnNewPeopleNoteClick");
			Ui.Click(form, "OnPersonalitySuggestClick");
			// The first request, made before any fields or picks are set, opens no popup.
			Assert.Null(form.suggestionPopup);
			form.PeopleNameBox.Text = "张三";
			form.PeopleNicknameBox.Text = "小张";
			form.PeopleAliasBox.Text = "三哥";
			form.PeopleTagBox.Text = "剑客";
			form.PeopleNoteText.Text = "身高\n一米八";
			// Typing into the note fields marks the note unsaved with a leading "* ".
			Assert.Equal("* 人物笔记", form.peopleNoteStatusLabel.Text);
			Ui.Click(form, "OnPeopleNoteColorPick", Find(form, "pictureBox_blue6"));
			Ui.Click(form, "OnPeopleTypePick", Find(form, "label_people_type3"));
			Ui.Click(form, "OnPeopleBookPick", Find(form, "label_people_book2"));
			Ui.Click(form, "OnPersonalitySuggestClick");
			Assert.Equal(87, form.suggestionPopup.Choices.Controls.Count);
			form.PeopleNoteText.SelectionStart = form.PeopleNoteText.TextLength;
			Ui.Press(form.suggestionPopup.Choices.Controls[0]);
			// A chosen suggestion is inserted at the caret, which is set to the end here, so "温柔"
			// is appended.
			Assert.Equal("身高\n一米八温柔", form.PeopleNoteText.Text);
			Ui.Click(form, "OnPeopleNoteClose");
			Assert.False(form.PeopleNotePanel.Visible);

			MainForm again = Ui.NewForm();
			Ui.Click(again, "TogglePeoplePanel");
			// The saved line holds the codes, then name, nickname, alias, tag and note text
			// separated by tabs, with the line break stored literally.
			Assert.Equal("bc7张三\t小张\t三哥\t剑客\t身高\n一米八温柔", again.PeopleEntries[1]);
			Ui.Press(again.peopleNameLabelB);
			Ui.Click(again, "OnPeopleLabelClick", Find(again.peopleTypePanel, "Lab_people1"));
			Assert.Equal("三哥", again.PeopleAliasBox.Text);
			// The blue colour pick comes back as RoyalBlue on the name box.
			Assert.Equal(Color.RoyalBlue, again.PeopleNameBox.ForeColor);
			Assert.Equal("c", again.PeopleTypeHolder.Tag);
		}

		[Fact]
		public void PeopleSearchExportAndDeletes()
		{
			MainForm form = Fresh();
			// Two entries belong to book a and one to book b; search, export and delete-all below
			// act only on book a.
			File.WriteAllLines(form.Storage.CharacterNotesFilePath, new[] { "aa8甲\t\t\t\t一", "aa8乙\t\t\t\t二", "ba8丙\t\t\t\t三" });
			Ui.Click(form, "TogglePeoplePanel");
			form.wealth = 20;
			Ui.Click(form, "OnPeopleSearchClick");
			Assert.Equal("set_people_sousuo", form.dialogTitleLabel.Tag);
			Ui.Apply(form, "甲");
			// A match is marked by a red background on its label, and its book tab turns
			// LightSkyBlue.
			Assert.Equal(Color.Red, Find(form.peopleTypePanel, "Lab_people1").BackColor);
			Assert.Equal(Color.LightSkyBlue, form.peopleNameLabelA.BackColor);

			string export = Path.Combine(Ui.TempDir(), "p.doc");
			Ui.Choose(form.exportDialog, export, () => Ui.Click(form, "OnPeopleExportClick"));
			// The ".doc" export is a zip container. Reading it back gives a "姓名：" block for 甲 and
			// nothing from book b.
			Assert.StartsWith("PK", File.ReadAllText(export));
			string people = AppHelper.ReadDocument(export);
			Assert.StartsWith("姓名：甲", people);
			Assert.DoesNotContain("丙", people);

			ShowMenu(form.PeopleContextMenu, form.peopleNameLabelA);
			// On a book tab the edit item reads "改名" and delete is disabled; on a note label,
			// rename is enabled and delete removes that note.
			Assert.Equal("改名", form.inspirationEditItem.Text);
			Assert.False(form.peopleDeleteItem.Enabled);
			form.PeopleContextMenu.Close();
			ShowMenu(form.PeopleContextMenu, Find(form.peopleTypePanel, "Lab_people1"));
			Assert.True(form.inspirationRenameItem.Enabled);
			Ui.Click(form, "OnPeopleNoteDelete");
			form.PeopleContextMenu.Close();
			Assert.Equal("乙", Listed(form.peopleTypePanel));
			// The file keeps the remaining two lines: 乙 and book b's 丙.
			Assert.Equal(2, File.ReadAllLines(form.PeopleTitle).Length);

			Ui.Answer(DialogResult.No);
			// Delete-all asks first: No keeps the file, and Yes removes every line of the shown
			// book, so only "ba8丙…" is left.
			Ui.Click(form, "OnPeopleNotesDeleteAll");
			Assert.Equal(2, File.ReadAllLines(form.PeopleTitle).Length);
			Ui.Answer(DialogResult.Yes);
			Ui.Click(form, "OnPeopleNotesDeleteAll");
			Assert.Equal(new[] { "ba8丙\t\t\t\t三" }, File.ReadAllLines(form.PeopleTitle));
		}

		[Fact]
		public void TimelineNumberSaveExportAndDeletes()
		{
			MainForm form = Fresh();
			// The verbatim string keeps the tab separators and the literal backslash-n, and "b1"
			// belongs to another book.
			File.WriteAllLines(form.Storage.StoryTimelineFilePath, new[] { @"a5	出发	走了\n第二天", "a2	出生	生了", "b1	别书	x" });
			Ui.Click(form, "ToggleTimelinePanel");
			// Only book a is listed, sorted by number: 2 before 5.
			Assert.Equal("2 出生,5 出发", Listed(form.timelineTypePanel));
			Ui.Click(form, "OnTimelineLabelClick", Find(form.timelineTypePanel, "lab_timeline1"));
			Assert.Equal("走了\n第二天", form.TimelineText.Text);
			// The number box clears zero and negative values.
			form.TimelineNumberBox.Text = "0";
			Assert.Equal("", form.TimelineNumberBox.Text);
			form.TimelineNumberBox.Text = "-3";
			Assert.Equal("", form.TimelineNumberBox.Text);
			form.TimelineNumberBox.Text = "9";
			Ui.Click(form, "OnTimelineBookPick", Find(form, "label_timeline_book3"));

			string path = form.timelineFile;
			// Redirecting the file into a folder that does not exist makes the save on close fail.
			// The panel stays open and the status reports the failure; restoring the path lets the
			// save go through.
			form.timelineFile = Path.Combine(Ui.TempDir(), "无此目录", "t.txt");
			Ui.Click(form, "OnTimelineNoteClose");
			Assert.True(form.TimelineNotePanel.Visible);
			Assert.Contains("保存失败", form.statusLabel.Text);
			form.timelineFile = path;
			Ui.Click(form, "OnTimelineNoteSaved");
			Assert.False(form.TimelineNotePanel.Visible);
			// The new number 9 and the third book rewrite "a5" as "c9", with the rest of the line
			// unchanged.
			Assert.Contains(@"c9	出发	走了\n第二天", File.ReadAllLines(path));

			Ui.Click(form, "OnTimelineLabelClick", Find(form.timelineTypePanel, "lab_timeline2"));
			Ui.Click(form, "OnTimelineNoteDelete");
			// Deleting from the editor blanks that entry and closes the editor.
			Assert.Equal("", form.TimelineEntries[2]);
			Assert.False(form.TimelineNotePanel.Visible);

			ShowMenu(form.timelineNameLabelB.ContextMenuStrip, form.timelineNameLabelB);
			Assert.Equal("改名", form.timelineEditItem.Text);
			form.timelineEditItem.PerformClick();
			form.TimelineContextMenu.Close();
			Ui.Apply(form, "卷二");
			Assert.Equal("卷二", form.timelineNameLabelB.Text);
			// Timeline book names are stored '|'-joined under "mmm"/"ah".
			Assert.Equal("书籍《1》|卷二|书籍《3》", AppHelper.ReadSetting(form.Storage, "mmm", "ah"));

			Ui.Press(form.timelineNameLabelB);
			// Opened on the list background, the menu disables rename; opened on a label, rename
			// is enabled and delete removes that entry.
			ShowMenu(form.TimelineContextMenu, form.timelineTypePanel);
			Assert.False(form.timelineRenameItem.Enabled);
			form.TimelineContextMenu.Close();
			ShowMenu(form.TimelineContextMenu, Find(form.timelineTypePanel, "lab_timeline3"));
			Assert.True(form.timelineRenameItem.Enabled);
			Ui.Click(form, "OnTimelineDeleteClick");
			form.TimelineContextMenu.Close();
			Assert.Equal(new[] { @"c9	出发	走了\n第二天" }, File.ReadAllLines(path));

			Ui.Press(form.timelineNameLabelC);
			string export = Path.Combine(Ui.TempDir(), "t.txt");
			Ui.Choose(form.exportDialog, export, () => Ui.Click(form, "OnTimelineExportClick"));
			// A text export writes each entry as "number title", CRLF, the text with its real line
			// break, then a blank line: "9 出发\r\n走了\n第二天\r\n\r\n".
			Assert.Equal("9 出发\r\n走了\n第二天\r\n\r\n", File.ReadAllText(export));
			Ui.Answer(DialogResult.No);
			Ui.Click(form, "OnTimelinesDeleteAll");
			Assert.Equal("9 出发", Listed(form.timelineTypePanel));
			Ui.Answer(DialogResult.Yes);
			Ui.Click(form, "OnTimelinesDeleteAll");
			Assert.Equal("", File.ReadAllText(path));

			Ui.Click(form, "ToggleTimelinePanel");
			// After the panel is hidden, the toggle click shows the list again.
			Ui.Click(form, "OnTimelineToggleClick");
			Assert.True(form.TimelineListPanel.Visible);
		}

		[Fact]
		public void ExitSavesTheOpenNote()
		{
			MainForm form = Fresh();
			Ui.Click(form, "TogglePeoplePanel");
			Ui.Click(form, "OnNewPeopleNoteClick");
			form.PeopleNameBox.Text = "王五";
			// The people panel is hidden with the note still open; exiting must still save it,
			// with default codes "aa8" before the name.
			Ui.Click(form, "TogglePeoplePanel");
			Ui.Menu(form.mainMenu, "退出");
			Assert.True(form.IsDisposed);
			Assert.StartsWith("aa8王五", File.ReadAllText(form.Storage.CharacterNotesFilePath));
			Application.DoEvents();
		}

		[Fact]
		public void DialogInputDropsFileNameCharactersAndFocusHandlers()
		{
			MainForm form = Ui.NewForm();
			form.dialogInput.Text = "书/名*?";
			// Applying the dialog strips the characters that a file name cannot hold, so "书/名*?"
			// becomes "书名".
			Ui.Click(form, "OnDialogInputApply");
			Assert.Equal("书名", form.dialogInput.Text);
			form.DialogPanel.Visible = true;
			Ui.Click(form, "OnDialogInputFocus");
			Assert.Same(form.dialogInput, form.ActiveControl);
			form.findBox.Text = "查找";
			Ui.Click(form, "OnFindBoxEnter");
			Assert.Same(form.findBox, form.ActiveControl);
			// Entering the find box selects its whole text, two characters here.
			Assert.Equal(2, form.findBox.SelectionLength);
		}
	}
}
