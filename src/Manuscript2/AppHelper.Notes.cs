/*
 * Loads three note books (inspiration, character notes and story timeline) from files with one
 * entry per line into form dictionaries keyed 1..n, and writes them back later. Each editor panel
 * fills from one entry and, through its Store method, copies the edit back into the same
 * dictionary slot. Every Open method calls Store first, so switching entries keeps unsaved edits.
 * A cleared note becomes "" instead of being removed, so the ids of other entries stay stable
 * until the next save drops it and the next read renumbers the rest.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using App.Confirmation;
using Manuscript;

namespace Manuscript2
{
	//灵感、人物笔记、故事时间线
	//每条笔记以书籍（a、b、c）开头：灵感 = 书籍 颜色 正文；人物 = 书籍 类型 颜色 姓名\t绰号\t别名\t标签\t正文；时间线 = 书籍 序号\t事件\t正文
	//文件一行一条，条内的反斜杠和换行写成 \\ \r \n
	internal static partial class AppHelper
	{
		internal static void InitInspirationBook(Manuscript.MainForm form)
		{
			form.InspirationTitle = form.Storage.InspirationFilePath;
			// File.ReadAllLines throws when the file is absent, so the path from Storage has to
			// exist before a book is initialised.
			ReadNotes(form.InspirationTitle, form.InspirationEntries);
		}

		internal static void InitPeopleBook(Manuscript.MainForm form)
		{
			form.PeopleTitle = form.Storage.CharacterNotesFilePath;
			ReadNotes(form.PeopleTitle, form.PeopleEntries);
		}

		//故事时间线
		internal static void InitTimelineBook(Manuscript.MainForm form)
		{
			form.timelineFile = form.Storage.StoryTimelineFilePath;
			ReadNotes(form.timelineFile, form.TimelineEntries);
		}

		private static void ReadNotes(string path, Dictionary<int, string> entries)
		{
			entries.Clear();
			foreach (string line in File.ReadAllLines(path))
			{
				if (line != "")
				{
					// Unescapes each backslash pair: \n becomes a newline, \r becomes a carriage
					// return, and any other character stands for itself, so \\ gives one
					// backslash. A lone backslash at the end of a line has nothing after it to
					// match and is kept.
					entries.Add(entries.Count + 1, Regex.Replace(line, @"\\(.)", m => m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value == "r" ? "\r" : m.Groups[1].Value));
				}
			}
		}

		//没读过文件就不写，免得冲掉文件
		internal static string WriteNotes(Manuscript.MainForm form, string path, Dictionary<int, string> entries)
		{
			// An empty path returns "" as success without touching the disk.
			if (path == "")
			{
				return "";
			}
			try
			{
				// Emptied notes are dropped here. Backslashes are doubled first so the \r and \n
				// escapes added afterwards are not doubled again. For example, a backslash
				// followed by a newline is written as \\\n.
				File.WriteAllLines(path, entries.Values.Where(e => e != "").Select(e => e.Replace("\\", "\\\\").Replace("\r", "\\r").Replace("\n", "\\n")).ToArray());
				return "";
			}
			catch (Exception ex)
			{
				LogError(form, ex.ToString());
				ShowStatus(form, "保存失败：" + path);
				// A non-empty result tells the caller the save failed; the error has already been
				// logged and shown.
				return "error_save_mzds";
			}
		}

		//编辑面板的内容记进笔记（面板关着就不记）
		internal static void StoreInspiration(Manuscript.MainForm form)
		{
			// Stores only when the panel's Tag is boxed true; a null panel or any other Tag leaves
			// the dictionary untouched.
			if (!(form.InspirationEditorPanel?.Tag is true))
			{
				return;
			}
			string text = form.InspirationText.Text;
			// The id comes from the Tag set by OpenInspiration. The entry is one type character,
			// one colour character, then the text. Whitespace-only text stores "", which deletes
			// the note on save.
			form.InspirationEntries[(int)form.InspirationText.Tag] = text.Trim() == "" ? "" : (string)form.InspirationTypeHolder.Tag + form.InspirationColorLabel.Tag + text;
			form.HasUnsavedInspiration = true;
		}

		internal static void StorePeopleNote(Manuscript.MainForm form)
		{
			if (!(form.PeopleNotePanel?.Tag is true))
			{
				return;
			}
			// Layout: book, type and colour characters, then name, nickname, alias, tag and note
			// joined by tabs. An empty name empties the entry.
			form.PeopleEntries[(int)form.PeopleNoteText.Tag] = form.PeopleNameBox.Text.Trim() == "" ? "" : (string)form.PeopleBookHolder.Tag + form.PeopleTypeHolder.Tag + form.PeopleColorLabel.Tag + string.Join("\t", form.PeopleNameBox.Text, form.PeopleNicknameBox.Text, form.PeopleAliasBox.Text, form.PeopleTagBox.Text, form.PeopleNoteText.Text);
			form.HasUnsavedPeopleNote = true;
		}

		internal static void StoreTimeline(Manuscript.MainForm form)
		{
			if (!(form.TimelineNotePanel?.Tag is true))
			{
				return;
			}
			// Layout: book character, then number, event name and text joined by tabs; an empty
			// event name empties the entry.
			form.TimelineEntries[(int)form.TimelineText.Tag] = form.TimelineNameBox.Text.Trim() == "" ? "" : (string)form.TimelineBookHolder.Tag + string.Join("\t", form.TimelineNumberBox.Text, form.TimelineNameBox.Text, form.TimelineText.Text);
			form.HasUnsavedTimeline = true;
		}

		internal static void OpenInspiration(Manuscript.MainForm form, int id)
		{
			// Must run before the lookup, since it may write the currently open entry back into
			// this same dictionary.
			StoreInspiration(form);
			string entry = form.InspirationEntries[id];
			// The flag is raised only while the box is filled, so code that checks it can tell
			// this change from typing.
			form.SuppressInspirationSync = true;
			form.InspirationText.Text = entry.Substring(2);
			form.SuppressInspirationSync = false;
			// Setting the id after filling means the next StoreInspiration writes back to this
			// entry.
			form.InspirationText.Tag = id;
			form.InspirationColorLabel.Tag = entry.Substring(1, 1);
			form.InspirationColorLabel.ForeColor = NoteColor(entry.Substring(1, 1));
			PickLabel(form.InspirationTypeHolder, entry.Substring(0, 1), form.InspirationTypeLabel1, form.InspirationTypeLabel2, form.InspirationTypeLabel3);
			form.InspirationEditorPanel.Visible = true;
			form.InspirationEditorPanel.BringToFront();
		}

		internal static void OpenPeopleNote(Manuscript.MainForm form, int id)
		{
			StorePeopleNote(form);
			string entry = form.PeopleEntries[id];
			// Skips the three prefix characters. The split is limited to 5 so tabs inside the note
			// body stay in fields[4]; for "ab7Li\tLee\t\tHero\tx\ty" the note is "x\ty".
			string[] fields = entry.Substring(3).Split(new char[] { '\t' }, 5);
			form.SuppressPeopleSync = true;
			form.PeopleNameBox.Text = fields[0];
			form.PeopleNicknameBox.Text = fields[1];
			form.PeopleAliasBox.Text = fields[2];
			form.PeopleTagBox.Text = fields[3];
			form.PeopleNoteText.Text = fields[4];
			form.SuppressPeopleSync = false;
			form.PeopleNoteText.Tag = id;
			form.peopleNoteStatusLabel.Text = "人物笔记";
			form.PeopleColorLabel.Tag = entry.Substring(2, 1);
			form.PeopleColorLabel.ForeColor = form.PeopleNameBox.ForeColor = NoteColor(entry.Substring(2, 1));
			PickLabel(form.PeopleBookHolder, entry.Substring(0, 1), form.PeopleBookLabel1, form.PeopleBookLabel2, form.PeopleBookLabel3);
			PickLabel(form.PeopleTypeHolder, entry.Substring(1, 1), form.PeopleTypeLabel1, form.PeopleTypeLabel2, form.PeopleTypeLabel3);
			form.PeopleNotePanel.Visible = true;
			form.PeopleNotePanel.BringToFront();
		}

		internal static void OpenTimeline(int id, Manuscript.MainForm form)
		{
			StoreTimeline(form);
			string entry = form.TimelineEntries[id];
			// Skips the book character; the limit of 3 keeps tabs inside the text in fields[2].
			string[] fields = entry.Substring(1).Split(new char[] { '\t' }, 3);
			form.SuppressTimelineSync = true;
			form.TimelineNumberBox.Text = fields[0];
			form.TimelineNameBox.Text = fields[1];
			form.TimelineText.Text = fields[2];
			form.SuppressTimelineSync = false;
			form.TimelineText.Tag = id;
			form.timelineStatusLabel.Text = "故事时间线";
			PickLabel(form.TimelineBookHolder, entry.Substring(0, 1), form.TimelineBookLabel1, form.TimelineBookLabel2, form.TimelineBookLabel3);
			form.TimelineNotePanel.Visible = true;
			form.TimelineNotePanel.BringToFront();
		}

		//颜色：6 红，7 蓝，8 黑，9 灰
		internal static Color NoteColor(string code)
		{
			// Any other code, including "8", falls through to black.
			return code == "6" ? Color.Red : code == "7" ? Color.RoyalBlue : code == "9" ? Color.LightGray : Color.Black;
		}

		/// <summary>
		/// The holder's Tag is the prefix character that the Store methods read back. The matching
		/// label turns red and the others gray; a tag other than a, b or c leaves all three gray.
		/// </summary>
		private static void PickLabel(Control holder, string tag, Label a, Label b, Label c)
		{
			holder.Tag = tag;
			a.BackColor = tag == "a" ? Color.Red : Color.Gray;
			b.BackColor = tag == "b" ? Color.Red : Color.Gray;
			c.BackColor = tag == "c" ? Color.Red : Color.Gray;
		}

		//时间线按序号排
		internal static int TimelineNumber(string entry)
		{
			int number;
			// Parses the text between the book character and the first tab, so "a12\tBattle\t…"
			// gives 12. A non-numeric value leaves TryParse's 0, which sorts that entry first.
			int.TryParse(entry.Substring(1).Split('\t')[0], out number);
			return number;
		}

		//导出一本书的人物笔记（kind 为 people + 书籍）或故事时间线（timeline + 书籍）
		internal static string NotesText(Manuscript.MainForm form, string kind)
		{
			// "peoplea" gives book "a" (6 is the length of "people"), and "timelineb" gives "b" (8
			// is the length of "timeline"). Any kind not starting with "people" is treated as a
			// timeline.
			bool people = kind.IndexOf("people") == 0;
			string book = kind.Substring(people ? 6 : 8);
			StringBuilder text = new StringBuilder();
			// People notes keep dictionary order, while timeline entries are sorted by number.
			// OrderBy is stable, so equal numbers keep their order.
			foreach (string entry in people ? form.PeopleEntries.Values.ToList() : form.TimelineEntries.Values.OrderBy(e => e == "" ? 0 : TimelineNumber(e)).ToList())
			{
				// Keeps only entries that start with the book string; empty entries never match.
				if (entry.IndexOf(book) != 0)
				{
					continue;
				}
				string[] f = entry.Substring(people ? 3 : 1).Split(new char[] { '\t' }, people ? 5 : 3);
				text.Append(people ? "姓名：" + f[0] + "\r\n绰号：" + f[1] + "\r\n别名：" + f[2] + "\r\n标签：" + f[3] + "\r\n" + f[4] : f[0] + " " + f[1] + "\r\n" + f[2]);
				text.Append("\r\n\r\n");
			}
			return text.ToString();
		}

		//性格特征：点一个写进人物笔记
		internal static void FillSuggestions(string items, Views.MainForm popup)
		{
			// Each '|'-separated item becomes a clickable label. A click replaces the selection at
			// the caret of the people note box with that item and closes the popup.
			foreach (string item in items.Split('|'))
			{
				Label choice = new Label { Text = item, AutoSize = true, Cursor = Cursors.Hand, Margin = new Padding(4) };
				choice.Click += (s, a) =>
				{
					popup.Writer.PeopleNoteText.SelectedText = item;
					popup.Close();
				};
				popup.Choices.Controls.Add(choice);
			}
		}

		internal static void SetStatus(Views.MainForm popup, string message)
		{
			popup.Text = message;
		}

		//全部替换后刷新字数，文稿算改过
		internal static void RefreshCounts(Manuscript.MainForm form)
		{
			// Marks the manuscript as changed and shows the word count of the full text.
			form.documentChanged = true;
			ShowTip(form, "全文" + CountWords(form, form.GetFullText("")) + "字", false);
		}

		//去掉文件名里不能有的字符
		internal static string RemoveInvalidChars(WorkspaceStorage storage, string text)
		{
			// Every occurrence of each character in the storage's invalid list is removed, not
			// replaced.
			foreach (char c in storage.InvalidFileNameChars)
			{
				text = text.Replace(c.ToString(), "");
			}
			return text;
		}
	}
}
