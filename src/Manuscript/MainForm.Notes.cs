/*
 * Builds the note side panels for inspirations, people and the timeline, plus the find bar's
 * replace-all button and the dialog-input hooks. Each panel gets a top row of three book labels, a
 * list panel and an editor panel docked over that list. Clicking a book writes "a", "b" or "c"
 * into the list panel's Tag, and FillList then shows only the entries whose stored string starts
 * with that letter. The Save methods write an entry dictionary through AppHelper.WriteNotes, and
 * OpenListPanel stores the open note, saves it and returns to the list. CreateNotesControls must
 * run before the Build*Panel methods, because they pass in the book label fields it fills.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Manuscript2;

namespace Manuscript
{
	internal sealed partial class MainForm : Form
	{
		#region "笔记控件"
		internal Button replaceAllButton;
		internal Label inspirationNameLabelA, inspirationNameLabelB, inspirationNameLabelC;
		internal Label peopleNameLabelA, peopleNameLabelB, peopleNameLabelC;
		internal Label timelineNameLabelA, timelineNameLabelB, timelineNameLabelC;
		internal Panel inspirationTypePanel, InspirationEditorPanel, InspirationTypeHolder;
		internal TextBox InspirationText;
		internal CheckBox InspirationIndentCheckBox, PeopleIndentCheckBox;
		internal Label InspirationColorLabel, InspirationTypeLabel1, InspirationTypeLabel2, InspirationTypeLabel3;
		internal ContextMenuStrip InspirationContextMenu, PeopleContextMenu, TimelineContextMenu;
		internal Panel peopleTypePanel, PeopleNotePanel, PeopleTypeHolder, PeopleBookHolder;
		internal TextBox PeopleNameBox, PeopleNicknameBox, PeopleAliasBox, PeopleTagBox, PeopleNoteText;
		internal Label PeopleColorLabel, peopleNoteStatusLabel, PeopleTypeLabel1, PeopleTypeLabel2, PeopleTypeLabel3, PeopleBookLabel1, PeopleBookLabel2, PeopleBookLabel3;
		/// <summary>
		/// The inspiration-named items here are assigned in BuildPeoplePanel and added to
		/// PeopleContextMenu, so they trigger people actions.
		/// </summary>
		internal ToolStripMenuItem inspirationEditItem, inspirationRenameItem, inspirationSearchItem, inspirationExportItem, InspirationSortItem, peopleEditItem, peopleDeleteItem;
		internal Panel timelineTypePanel, TimelineNotePanel, TimelineBookHolder;
		internal TextBox TimelineNameBox, TimelineNumberBox, TimelineText;
		internal Label timelineStatusLabel, TimelineBookLabel2, TimelineBookLabel3;
		internal ToolStripMenuItem timelineEditItem, timelineRenameItem, timelineSearchItem, TimelineSortItem, timelineSaveItem, timelineExportItem;
		#endregion

		//查找栏的全部替换、对话框的输入和三组书名（设计器末尾调用）
		private void CreateNotesControls()
		{
			// The fixed location places the button inside findBar's own coordinates, beside the
			// existing find controls.
			replaceAllButton = new Button { Text = "全部替换", Location = new Point(436, 2), Width = 70 };
			findBar.Controls.Add(replaceAllButton);
			replaceAllButton.Click += OnReplaceAllClick;
			findBox.MouseEnter += OnFindBoxEnter;
			DialogPanel.MouseEnter += OnDialogInputFocus;
			dialogInput.Leave += OnDialogInputApply;
			// Each call returns three labels for one panel's top row, with names read from the
			// given settings section and key; the fourth set goes to the outline label fields.
			Label[] books = BookLabels("panel_left_linggan_top_label", "kkk", "aq");
			inspirationNameLabelA = books[0];
			inspirationNameLabelB = books[1];
			inspirationNameLabelC = books[2];
			books = BookLabels("panel_left_people_top_label", "kkk", "ar");
			peopleNameLabelA = books[0];
			peopleNameLabelB = books[1];
			peopleNameLabelC = books[2];
			books = BookLabels("panel_left_timeline_top_label", "mmm", "ah");
			timelineNameLabelA = books[0];
			timelineNameLabelB = books[1];
			timelineNameLabelC = books[2];
			books = BookLabels("panel_left_xigang_top_label", "kkk", "ap");
			outlineNameLabelA = books[0];
			outlineNameLabelB = books[1];
			outlineNameLabelC = books[2];
		}

		//书名存在 shen.ini，没改过名为“书籍《1》”等
		private Label[] BookLabels(string name, string section, string key)
		{
			// Appending "||" means Split always yields at least three parts, so names[0..2] always
			// exist. For example, a stored "甲" becomes "甲||", which gives ["甲","",""]. A null read
			// also concatenates to "||". Any parts after the third are ignored.
			string[] names = (AppHelper.ReadSetting(Storage, section, key) + "||").Split('|');
			Label[] labels = new Label[3];
			for (int i = 0; i < 3; i++)
			{
				// An empty part falls back to "书籍《n》". The name gets a 1–3 suffix, such as
				// "panel_left_timeline_top_label1", which OnTimelineContextClick matches by
				// prefix.
				labels[i] = new Label { Name = name + (i + 1), Text = names[i] == "" ? "书籍《" + (i + 1) + "》" : names[i], AutoSize = true, Margin = new Padding(2, 5, 2, 0) };
			}
			return labels;
		}

		//灵感面板
		internal void BuildInspirationPanel(Panel panel)
		{
			InspirationText = new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
			InspirationIndentCheckBox = new CheckBox();
			InspirationColorLabel = Caption("颜色");
			// No texts are passed, so Picks labels these "书一", "书二" and "书三".
			Label[] types = Picks("label_linggan_type", OnInspirationTypePick);
			InspirationTypeLabel1 = types[0];
			InspirationTypeLabel2 = types[1];
			InspirationTypeLabel3 = types[2];
			InspirationTypeHolder = Holder(types);
			FlowLayoutPanel head = Flow();
			Line(head, Command("列表", ShowInspirationList), InspirationColorLabel, ColorPicks("5", OnInspirationColorPick));
			Line(head, Caption("书籍"), InspirationTypeHolder);
			InspirationEditorPanel = new Panel();
			InspirationEditorPanel.Controls.AddRange(new Control[] { InspirationText, head });
			// Because of the |=, the flag only ever turns on here, and only while
			// SuppressInspirationSync is false. SaveInspirations is what clears it.
			InspirationText.TextChanged += (s, a) => HasUnsavedInspiration |= !SuppressInspirationSync;
			InspirationText.MouseEnter += OnInspirationTextFocus;
			InspirationContextMenu = new ContextMenuStrip(components);
			InspirationContextMenu.Items.Add("编辑", null, OnInspirationContextClick);
			inspirationTypePanel = new Panel { Name = "panel_left_linggan" };
			inspirationTypePanel.MouseEnter += OnInspirationListFocus;
			// Passing ListInspirations as the refresh makes book clicks and the initial build fill
			// inspirationTypePanel.
			BuildNotesPanel(panel, new Label[] { inspirationNameLabelA, inspirationNameLabelB, inspirationNameLabelC }, inspirationTypePanel, InspirationEditorPanel, InspirationContextMenu, OnNewInspirationClick, ListInspirations);
		}

		//人物面板
		internal void BuildPeoplePanel(Panel panel)
		{
			PeopleNameBox = new TextBox { Width = 140 };
			PeopleNicknameBox = new TextBox { Width = 140 };
			PeopleAliasBox = new TextBox { Width = 140 };
			PeopleTagBox = new TextBox { Width = 140 };
			PeopleNoteText = new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
			PeopleIndentCheckBox = new CheckBox();
			peopleNoteStatusLabel = Caption("人物笔记");
			PeopleColorLabel = Caption("颜色");
			// Passing three texts replaces the default book captions; Picks indexes texts[0..2],
			// so any text list must have at least three items.
			Label[] types = Picks("label_people_type", OnPeopleTypePick, "主角", "配角", "其他");
			PeopleTypeLabel1 = types[0];
			PeopleTypeLabel2 = types[1];
			PeopleTypeLabel3 = types[2];
			PeopleTypeHolder = Holder(types);
			Label[] books = Picks("label_people_book", OnPeopleBookPick);
			PeopleBookLabel1 = books[0];
			PeopleBookLabel2 = books[1];
			PeopleBookLabel3 = books[2];
			PeopleBookHolder = Holder(books);
			FlowLayoutPanel head = Flow();
			Line(head, peopleNoteStatusLabel, Command("性格", OnPersonalitySuggestClick), Command("关闭", OnPeopleNoteClose));
			Line(head, Caption("姓名"), PeopleNameBox);
			Line(head, Caption("绰号"), PeopleNicknameBox);
			Line(head, Caption("别名"), PeopleAliasBox);
			Line(head, Caption("标签"), PeopleTagBox);
			Line(head, Caption("类型"), PeopleTypeHolder);
			Line(head, Caption("书籍"), PeopleBookHolder);
			Line(head, PeopleColorLabel, ColorPicks("6", OnPeopleNoteColorPick));
			PeopleNotePanel = new Panel();
			PeopleNotePanel.Controls.AddRange(new Control[] { PeopleNoteText, head });
			PeopleNameBox.TextChanged += OnPeopleFieldEdited;
			PeopleNicknameBox.TextChanged += OnPeopleExtraEdited;
			PeopleNicknameBox.Enter += OnPeopleNameChecked;
			PeopleAliasBox.TextChanged += OnPeopleAliasEdited;
			PeopleAliasBox.Enter += OnPeopleNameUnfocused;
			PeopleTagBox.TextChanged += OnPeopleTagEdited;
			PeopleTagBox.Enter += OnPeopleNameBlur;
			PeopleNoteText.TextChanged += OnPeopleNoteEdited;
			PeopleNoteText.Enter += OnPeopleNameFallbackFocus;
			PeopleNotePanel.VisibleChanged += OnPeopleNoteOpened;
			PeopleContextMenu = new ContextMenuStrip(components);
			peopleEditItem = new ToolStripMenuItem("新建", null, OnNewPeopleNoteClick);
			inspirationEditItem = new ToolStripMenuItem("编辑", null, OnPeopleContextClick);
			inspirationRenameItem = new ToolStripMenuItem("删除", null, OnPeopleNoteDelete);
			inspirationSearchItem = new ToolStripMenuItem("搜索", null, OnPeopleSearchClick);
			inspirationExportItem = new ToolStripMenuItem("导出", null, OnPeopleExportClick);
			peopleDeleteItem = new ToolStripMenuItem("全部删除", null, OnPeopleNotesDeleteAll);
			InspirationSortItem = new ToolStripMenuItem("排序");
			PeopleContextMenu.Items.AddRange(new ToolStripItem[] { peopleEditItem, inspirationEditItem, inspirationRenameItem, inspirationSearchItem, inspirationExportItem, peopleDeleteItem });
			PeopleContextMenu.Opened += OnInspirationMenuOpening;
			// Attaching the menu to the list panel lets a right-click on an empty area open it as
			// well as a right-click on a row.
			peopleTypePanel = new Panel { Name = "panel_left_people", ContextMenuStrip = PeopleContextMenu };
			BuildNotesPanel(panel, new Label[] { peopleNameLabelA, peopleNameLabelB, peopleNameLabelC }, peopleTypePanel, PeopleNotePanel, PeopleContextMenu, OnNewPeopleNoteClick, ListPeople);
		}

		//时间轴面板
		internal void BuildTimelinePanel(Panel panel)
		{
			TimelineNameBox = new TextBox { Width = 140 };
			TimelineNumberBox = new TextBox { Width = 60 };
			TimelineText = new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
			timelineStatusLabel = Caption("故事时间线");
			Label[] books = Picks("label_timeline_book", OnTimelineBookPick);
			TimelineBookLabel1 = books[0];
			TimelineBookLabel2 = books[1];
			TimelineBookLabel3 = books[2];
			TimelineBookHolder = Holder(books);
			FlowLayoutPanel head = Flow();
			Line(head, timelineStatusLabel, Command("列表", OnTimelineToggleClick));
			Line(head, Caption("事件"), TimelineNameBox);
			Line(head, Caption("序号"), TimelineNumberBox);
			Line(head, Caption("书籍"), TimelineBookHolder);
			Line(head, Command("保存", OnTimelineNoteSaved), Command("删除", OnTimelineNoteDelete), Command("关闭", OnTimelineNoteClose));
			TimelineNotePanel = new Panel();
			TimelineNotePanel.Controls.AddRange(new Control[] { TimelineText, head });
			TimelineNameBox.TextChanged += OnTimelineTextEdited;
			TimelineNameBox.MouseEnter += OnTimelineNameFocus;
			TimelineNumberBox.TextChanged += OnTimelineNumberValidate;
			TimelineNumberBox.Enter += OnTimelineNameEnter;
			TimelineText.TextChanged += OnTimelineTextEditedLabel;
			TimelineText.Enter += OnTimelineNameLeave;
			TimelineNotePanel.VisibleChanged += OnTimelineNoteOpened;
			TimelineContextMenu = new ContextMenuStrip(components);
			timelineRenameItem = new ToolStripMenuItem("删除", null, OnTimelineDeleteClick);
			timelineExportItem = new ToolStripMenuItem("导出", null, OnTimelineExportClick);
			timelineEditItem = new ToolStripMenuItem("编辑", null, OnTimelineContextClick);
			timelineSearchItem = new ToolStripMenuItem("搜索");
			TimelineSortItem = new ToolStripMenuItem("排序");
			timelineSaveItem = new ToolStripMenuItem("保存");
			TimelineContextMenu.Items.AddRange(new ToolStripItem[] { timelineEditItem, timelineRenameItem, timelineExportItem, new ToolStripMenuItem("全部删除", null, OnTimelinesDeleteAll) });
			TimelineContextMenu.Opened += OnTimelineMenuOpening;
			timelineTypePanel = new Panel { Name = "panel_left_timeline", ContextMenuStrip = TimelineContextMenu };
			timelineTypePanel.MouseEnter += OnTimelineMainFocus;
			// A null newClick means the timeline's top row gets no 新建 button.
			BuildNotesPanel(panel, new Label[] { timelineNameLabelA, timelineNameLabelB, timelineNameLabelC }, timelineTypePanel, TimelineNotePanel, TimelineContextMenu, null, ListTimelines);
		}

		//时间线菜单的编辑：打开时间线，或给书籍改名
		private void OnTimelineContextClick(object sender, EventArgs args)
		{
			// SourceControl is whichever control opened the menu. Rows built by FillList are named
			// "lab_timeline" plus their key and carry that int key in Tag, which is what makes the
			// cast below valid.
			Control source = TimelineContextMenu.SourceControl;
			// IndexOf(...) == 0 works as a starts-with test on the control name.
			if (source.Name.IndexOf("lab_timeline") == 0)
			{
				AppHelper.OpenTimeline((int)source.Tag, this);
			}
			else if (source.Name.IndexOf("panel_left_timeline_top_label") == 0)
			{
				// The label's Name is passed along so the dialog can identify which of the three
				// book labels to rename.
				AppHelper.ShowDialogPanel(this, "set_leftTimeline_bookName", "时间线书籍改名", "名称：", source.Text, source.Name);
			}
		}

		//上面一行书名（点击换书）和新建，下面列表，编辑面板盖在列表上
		private void BuildNotesPanel(Panel panel, Label[] books, Panel list, Panel editor, ContextMenuStrip bookMenu, EventHandler newClick, Action refresh)
		{
			FlowLayoutPanel top = Flow();
			foreach (Label book in books)
			{
				book.ContextMenuStrip = bookMenu;
				book.Click += (s, a) =>
				{
					// The book's position maps to a letter: index 0 gives "a", 1 gives "b" and 2
					// gives "c". FillList keeps only entries starting with that letter.
					list.Tag = "abc".Substring(Array.IndexOf(books, book), 1);
					foreach (Label other in books)
					{
						other.BackColor = other == book ? Color.LightSkyBlue : Color.Transparent;
					}
					// The refresh passed in by the caller rebuilds the list for the newly chosen
					// book.
					refresh();
				};
				top.Controls.Add(book);
			}
			// Highlighting the first book matches the "a" placed in list.Tag below, so the initial
			// list and the highlight agree.
			books[0].BackColor = Color.LightSkyBlue;
			if (newClick != null)
			{
				top.Controls.Add(Command("新建", newClick));
			}
			list.Tag = "a";
			list.Dock = DockStyle.Fill;
			list.AutoScroll = true;
			editor.Dock = DockStyle.Fill;
			editor.Visible = false;
			// Both controls dock Fill; the editor is added first, so it sits on top and covers the
			// list while visible.
			panel.Controls.AddRange(new Control[] { editor, list });
			//编辑区开着没有（Tag）：侧栏藏起时不变
			editor.VisibleChanged += (s, a) => editor.Tag = panel.Visible ? editor.Visible : editor.Tag;
			// The book row goes into panel's parent, so panel must already have a parent when this
			// runs.
			panel.Parent.Controls.Add(top);
			refresh();
		}

		private void ListInspirations()
		{
			// Substring(2) drops the book letter and the colour letter, which is read at index 1.
			// Only the trimmed first line is shown; for example "ar 想法\r\n…" becomes "想法". Rows
			// are ordered by key.
			FillList(inspirationTypePanel, InspirationEntries, "lab_linggan", InspirationContextMenu, OnInspirationLabelClick, e => e.Substring(2).Trim().Split('\r', '\n')[0], p => p.Key, 1);
		}

		private void ListPeople()
		{
			// The colour letter sits at index 2. The first three characters are dropped and the
			// text up to the first tab is shown.
			FillList(peopleTypePanel, PeopleEntries, "Lab_people", PeopleContextMenu, OnPeopleLabelClick, e => e.Substring(3).Split('\t')[0], p => p.Key, 2);
		}

		private void ListTimelines()
		{
			// The text is the first tab field without its book letter, plus the second field; for
			// example "a开端\t3\t…" shows "开端 3". Each entry therefore needs at least one tab.
			// Ordering uses AppHelper.TimelineNumber, and colourAt -1 makes every row black.
			FillList(timelineTypePanel, TimelineEntries, "lab_timeline", TimelineContextMenu, OnTimelineLabelClick, e => e.Substring(1).Split('\t')[0] + " " + e.Split('\t')[1], p => AppHelper.TimelineNumber(p.Value), -1);
		}

		//列表只列当前书籍（列表的 Tag）的笔记
		private void FillList(Panel list, Dictionary<int, string> entries, string prefix, ContextMenuStrip menu, EventHandler click, Func<string, string> text, Func<KeyValuePair<int, string>, int> order, int colourAt)
		{
			// The list is null until its Build*Panel method has run, so early refreshes do
			// nothing.
			if (list == null)
			{
				return;
			}
			list.Controls.Clear();
			// Only entries whose value begins with the current book letter are kept. The ToList
			// snapshot keeps the sort fixed while labels are being added.
			foreach (KeyValuePair<int, string> entry in entries.Where(p => p.Value.IndexOf(list.Tag as string) == 0).OrderBy(order).ToList())
			{
				// Name is the prefix plus the key, and Tag holds the int key. The click and
				// context-menu handlers use both to find the entry.
				Label label = new Label { Name = prefix + entry.Key, Tag = entry.Key, Text = text(entry.Value), Dock = DockStyle.Top, Height = 20, AutoEllipsis = true, ContextMenuStrip = menu };
				label.ForeColor = colourAt < 0 ? Color.Black : AppHelper.NoteColor(entry.Value.Substring(colourAt, 1));
				label.Click += click;
				list.Controls.Add(label);
				// With Dock Top, a control brought to the front is docked last and lands below the
				// earlier ones, so rows appear top to bottom in sorted order.
				label.BringToFront();
			}
		}

		internal string SaveInspirations()
		{
			// An empty result means success: the unsaved flag is cleared and the list is rebuilt.
			// Any other string is passed back to the caller as is.
			string result = AppHelper.WriteNotes(this, InspirationTitle, InspirationEntries);
			if (result == "")
			{
				HasUnsavedInspiration = false;
				ListInspirations();
			}
			return result;
		}

		internal string SavePeopleNotes()
		{
			string result = AppHelper.WriteNotes(this, PeopleTitle, PeopleEntries);
			if (result == "")
			{
				HasUnsavedPeopleNote = false;
				ListPeople();
			}
			return result;
		}

		internal string SaveTimelines()
		{
			string result = AppHelper.WriteNotes(this, timelineFile, TimelineEntries);
			if (result == "")
			{
				HasUnsavedTimeline = false;
				ListTimelines();
			}
			return result;
		}

		//记下打开的笔记、保存，回到列表
		internal void OpenListPanel(Panel panel)
		{
			// Each branch first stores the editor's contents into its entry, then saves. Only the
			// "error_save_mzds" result keeps the editor open; other results still hide it.
			if (panel == InspirationMainPanel)
			{
				AppHelper.StoreInspiration(this);
				if (SaveInspirations() != "error_save_mzds")
				{
					InspirationEditorPanel.Visible = false;
				}
			}
			else if (panel == peopleListPanel)
			{
				AppHelper.StorePeopleNote(this);
				if (SavePeopleNotes() != "error_save_mzds")
				{
					PeopleNotePanel.Visible = false;
				}
			}
			else
			{
				AppHelper.StoreTimeline(this);
				if (SaveTimelines() != "error_save_mzds")
				{
					TimelineNotePanel.Visible = false;
				}
			}
		}

		internal void ShowPeopleList(object sender, EventArgs args)
		{
			OpenListPanel(peopleListPanel);
			peoplePanel.Focus();
		}

		private static FlowLayoutPanel Flow()
		{
			return new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
		}

		//一行控件，行末换行
		private static void Line(FlowLayoutPanel flow, params Control[] controls)
		{
			flow.Controls.AddRange(controls);
			// The flow break after the last control starts a new row; controls must be non-empty,
			// or indexing Length - 1 fails.
			flow.SetFlowBreak(controls[controls.Length - 1], true);
		}

		private static FlowLayoutPanel Holder(params Control[] controls)
		{
			// With zero margin, nested holders line up with the captions next to them. ColorPicks
			// calls this with no controls to get an empty container.
			FlowLayoutPanel holder = new FlowLayoutPanel { AutoSize = true, Margin = new Padding(0) };
			holder.Controls.AddRange(controls);
			return holder;
		}

		private static Label Caption(string text)
		{
			return new Label { Text = text, AutoSize = true, Margin = new Padding(2, 5, 2, 0) };
		}

		private static Button Command(string text, EventHandler click)
		{
			Button button = new Button { Text = text, Width = 50 };
			button.Click += click;
			return button;
		}

		//三个选项：名为 name1、name2、name3，选中的为红色
		private static Label[] Picks(string name, EventHandler click, params string[] texts)
		{
			Label[] labels = new Label[3];
			for (int i = 0; i < 3; i++)
			{
				// When no texts are given, the captions are "书" plus 一, 二 or 三. All three labels
				// share one click handler, which tells them apart by their Name suffix 1–3.
				labels[i] = new Label { Name = name + (i + 1), Text = texts.Length > 0 ? texts[i] : "书" + "一二三"[i], AutoSize = true, ForeColor = Color.White, BackColor = Color.Gray, Margin = new Padding(2, 3, 2, 0) };
				labels[i].Click += click;
			}
			return labels;
		}

		//红、蓝、黑、灰四个颜色块
		private static FlowLayoutPanel ColorPicks(string suffix, EventHandler click)
		{
			FlowLayoutPanel holder = Holder();
			foreach (KeyValuePair<string, Color> colour in new Dictionary<string, Color> { { "red", Color.Red }, { "blue", Color.RoyalBlue }, { "black", Color.Black }, { "hui", Color.LightGray } })
			{
				// The suffix keeps the names distinct per panel, such as "pictureBox_red5" for
				// inspirations and "pictureBox_red6" for people.
				PictureBox box = new PictureBox { Name = "pictureBox_" + colour.Key + suffix, BackColor = colour.Value, Size = new Size(14, 14), Margin = new Padding(2, 5, 2, 0) };
				box.Click += click;
				holder.Controls.Add(box);
			}
			return holder;
		}
	}
}
