/*
 * Handles the main window's replace-all action and the editing events for three kinds of side
 * notes: inspiration entries, character (people) notes and story timeline entries. Each note kind
 * keeps an integer-keyed dictionary of entries; a new entry takes the largest key plus one, and
 * deleting writes an empty string into the slot instead of removing the key. Edit handlers mark
 * the note unsaved unless the matching Suppress…Sync flag is raised while code fills the controls
 * itself. Closing, creating or toggling first calls the AppHelper store method and then the Save
 * method, and stops if that returns "error_save_mzds". Book and type choices are kept as "a", "b"
 * or "c" in control Tags, with the chosen label painted red and the others gray, while
 * context-menu handlers branch on the prefix of the source control's Name and share one
 * DialogPanel for renames and searches.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Manuscript2;

namespace Manuscript {
	internal sealed partial class MainForm : Form {
		/// <summary>
		/// One of the three timeline book selector labels; OnTimelineBookPick paints it red when
		/// book "a" is picked and gray otherwise.
		/// </summary>
		internal Label TimelineBookLabel1;

		/// <summary>
		/// Replaces every occurrence of the find box text in the main document, and also in the
		/// secondary document when its label is shown. Empty find text only shows an empty status.
		/// An empty replacement deletes every match, so the user must confirm first; answering No
		/// shows a tip and changes nothing. If the form is already busy, nothing happens.
		/// </summary>
		void OnReplaceAllClick(object sender, EventArgs args) {
			string findText = findBox.Text;
			if (findText == "") AppHelper.ShowStatus(this, "");
			else {
				string replaceText = replaceWithBox.Text;
				if (replaceText == "" && MessageBox.Show("您确定要删除文中所有的   " + findText + "  ？", "确认 - 大神码字", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.No) AppHelper.ShowTip(this, "没有替换" + findText + "", false);
				else if (!AppHelper.IsBusy(this)) {
					// BusyState holds 4 while the replace runs and is set back to 0 afterwards,
					// even when an exception was caught and ignored inside the try.
					BusyState = 4;
					try {
						replaceAllButton.Enabled = false;
						// The replace runs on a StringBuilder copy, so the document's Text is
						// assigned once rather than once per match; StringBuilder.Replace matches
						// ordinally and case-sensitively.
						StringBuilder buffer = new StringBuilder(MainDocument.Text);
						//替换内容里的名称
						buffer.Replace(findText, replaceText);
						// SuppressMainTextSync is raised only around the Text assignment,
						// bracketing the change events that the assignment raises, and is lowered
						// straight after.
						SuppressMainTextSync = true;
						// The marker is appended again for the secondary document, so one click
						// can add it to ActionLog twice.
						ActionLog += "|zhantie_sousuo_replace_all";
						MainDocument.Text = buffer.ToString();
						SuppressMainTextSync = false;
						// The secondary document is only rewritten while SecondaryViewLabel is
						// visible; otherwise it is left as it was.
						if (SecondaryViewLabel.Visible) {
							buffer = new StringBuilder(SecondaryDocument.Text);
							buffer.Replace(findText, replaceText);
							SuppressMainTextSync = true;
							ActionLog += "|zhantie_sousuo_replace_all";
							SecondaryDocument.Text = buffer.ToString();
							SuppressMainTextSync = false;
						}
						ReplaceHint.Visible = false;
						replaceAllButton.Enabled = true;
						AppHelper.RefreshCounts(this);
					}
					catch {
					}
					BusyState = 0;
					// The tip and the history record run whether or not the try body completed.
					AppHelper.ShowTip(this, "", true);
					AppHelper.RecordHistory(this, 1);
				}
			}
		}

		void OnFindBoxEnter(object sender, EventArgs args) {
			// Selecting all on entry lets a new search term overwrite the previous one as soon as
			// the user types.
			findBox.Focus();
			findBox.SelectAll();
		}

		private void OnInspirationListFocus(object sender, EventArgs args) => InspirationMainPanel.Focus();

		/// <summary>
		/// Requires a successful login check. With no inspiration book title yet, a book is
		/// initialised first. Otherwise any unsaved entry is stored and saved, and a save returning
		/// "error_save_mzds" stops here, so the open entry is not cleared.
		/// </summary>
		private void OnNewInspirationClick(object sender, EventArgs args) {
			if (AppHelper.CheckLogin(this)) {
				if (InspirationTitle == "")
					AppHelper.InitInspirationBook(this);
				else if (HasUnsavedInspiration) {
					AppHelper.StoreInspiration(this);
					if (SaveInspirations() == "error_save_mzds") return;
				}
				// The editor is cleared and optionally indented while SuppressInspirationSync is
				// raised; the flag is lowered before the new key is created.
				SuppressInspirationSync = true;
				InspirationText.Clear();
				InspirationText.Focus();
				InspirationIndentCheckBox.Checked = false;
				// When IndentMode is "1", the empty entry starts with two full-width spaces.
				if (IndentMode == "1") InspirationText.SelectedText = "　　";
				SuppressInspirationSync = false;
				// The new key is the largest existing key plus one, or 1 for an empty dictionary;
				// for example, keys {1, 2, 5} give 6, and the gaps 3 and 4 are never reused.
				int maxKey = 0;
				foreach (int key in InspirationEntries.Keys) if (key > maxKey) maxKey = key;
				InspirationEntries.Add(maxKey + 1, "");
				// InspirationText.Tag records the key of the entry now being edited.
				InspirationText.Tag = maxKey + 1;
				InspirationColorLabel.ForeColor = Color.Black;
				InspirationColorLabel.Tag = "8";
				// The book tag on inspirationTypePanel picks the preselected type; "b" or "c"
				// select the second or third label, and anything else, including null, falls back
				// to "a".
				String bookTag = inspirationTypePanel.Tag as string;
				if (bookTag == "b") {
					InspirationTypeHolder.Tag = "b";
					InspirationTypeLabel1.BackColor = Color.Gray;
					InspirationTypeLabel2.BackColor = Color.Red;
					InspirationTypeLabel3.BackColor = Color.Gray;
				}
				else if (bookTag == "c") {
					InspirationTypeHolder.Tag = "c";
					InspirationTypeLabel1.BackColor = Color.Gray;
					InspirationTypeLabel2.BackColor = Color.Gray;
					InspirationTypeLabel3.BackColor = Color.Red;
				}
				else {
					InspirationTypeHolder.Tag = "a";
					InspirationTypeLabel1.BackColor = Color.Red;
					InspirationTypeLabel2.BackColor = Color.Gray;
					InspirationTypeLabel3.BackColor = Color.Gray;
				}
				InspirationEditorPanel.Visible = true;
				InspirationEditorPanel.BringToFront();
			}
		}

		private void OnInspirationContextClick(object sender, EventArgs args) {
			// IndexOf(...) == 0 is a prefix test on the control name. A "lab_linggan" label opens
			// the entry whose int key is in its Tag, and the book title label opens the rename
			// dialog.
			if (InspirationContextMenu.SourceControl.Name.IndexOf("lab_linggan") == 0) {
				int entryId = (int)InspirationContextMenu.SourceControl.Tag;
				AppHelper.OpenInspiration(this, entryId);
			}
			else if (InspirationContextMenu.SourceControl.Name.IndexOf("panel_left_linggan_top_label") == 0) {
				Point cursor = PointToClient(Control.MousePosition);
				// Places the dialog at the cursor but pulls it back so it fits within the form's
				// size. For example, with a form width of 800, a dialog width of 300 and a cursor
				// X of 600, 600 + 300 > 800, so X becomes 500.
				DialogPanel.Location = new Point(cursor.X + DialogPanel.Width > Size.Width ? Size.Width - DialogPanel.Width : cursor.X, cursor.Y + DialogPanel.Height > Size.Height ? Size.Height - DialogPanel.Height : cursor.Y);
				// dialogTitleLabel.Tag names the pending dialog action, and dialogHintLabel.Tag
				// keeps the name of the label being renamed.
				dialogTitleLabel.Tag = "set_leftLinggan_bookName";
				dialogTitleLabel.Text = "灵感书籍改名";
				dialogPromptLabel.Text = "名称：";
				dialogHintLabel.Text = InspirationContextMenu.SourceControl.Text;
				dialogHintLabel.Tag = InspirationContextMenu.SourceControl.Name;
				DialogPanel.Visible = true;
				DialogPanel.BringToFront();
			}
		}

		private void OnInspirationLabelClick(object sender, EventArgs args) {
			// The clicked label's Tag must hold a boxed int entry key; any other Tag makes this
			// cast throw.
			int entryId = (int)((Label)sender).Tag;
			AppHelper.OpenInspiration(this, entryId);
		}

		internal void ShowInspirationList(object sender, EventArgs args) {
			// Shows the inspiration panel through OpenListPanel, then moves focus to the list
			// inside it.
			OpenListPanel(InspirationMainPanel);
			InspirationListPanel.Focus();
		}

		private void OnInspirationTextFocus(object sender, EventArgs args) => InspirationText.Focus();

		/// <summary>
		/// Maps the picked colour box by name to a colour and a tag string: red gives "6", royal
		/// blue "7", black "8" and light gray "9". An unknown name leaves both unchanged but still
		/// stores the entry. Any exception, such as a sender that is not a PictureBox, is caught
		/// and ignored.
		/// </summary>
		private void OnInspirationColorPick(object sender, EventArgs args) {
			try {
				PictureBox picked = (PictureBox)sender;
				if (picked.Name == "pictureBox_red5") {
					InspirationColorLabel.ForeColor = Color.Red;
					InspirationColorLabel.Tag = "6";
				}
				else if (picked.Name == "pictureBox_blue5") {
					InspirationColorLabel.ForeColor = Color.RoyalBlue;
					InspirationColorLabel.Tag = "7";
				}
				else if (picked.Name == "pictureBox_black5") {
					InspirationColorLabel.ForeColor = Color.Black;
					InspirationColorLabel.Tag = "8";
				}
				else if (picked.Name == "pictureBox_hui5") {
					InspirationColorLabel.ForeColor = Color.LightGray;
					InspirationColorLabel.Tag = "9";
				}
				AppHelper.StoreInspiration(this);
			}
			catch {
			}
		}

		/// <summary>
		/// Highlights the picked type label and records "a", "b" or "c" in
		/// InspirationTypeHolder.Tag, then stores the entry; an unknown name only stores.
		/// </summary>
		private void OnInspirationTypePick(object sender, EventArgs args) {
			try {
				Label picked = (Label)sender;
				if (picked.Name == "label_linggan_type1") {
					InspirationTypeLabel1.BackColor = Color.Red;
					InspirationTypeLabel2.BackColor = Color.Gray;
					InspirationTypeLabel3.BackColor = Color.Gray;
					InspirationTypeHolder.Tag = "a";
				}
				else if (picked.Name == "label_linggan_type2") {
					InspirationTypeLabel1.BackColor = Color.Gray;
					InspirationTypeLabel2.BackColor = Color.Red;
					InspirationTypeLabel3.BackColor = Color.Gray;
					InspirationTypeHolder.Tag = "b";
				}
				else if (picked.Name == "label_linggan_type3") {
					InspirationTypeLabel1.BackColor = Color.Gray;
					InspirationTypeLabel2.BackColor = Color.Gray;
					InspirationTypeLabel3.BackColor = Color.Red;
					InspirationTypeHolder.Tag = "c";
				}
				AppHelper.StoreInspiration(this);
			}
			catch {
			}
		}

		/// <summary>
		/// Runs only while PeopleContextMenu is visible, and enables items according to what was
		/// right-clicked. The bare list panel and any other control disable edit and rename. A
		/// person label enables everything. The book title label turns the edit item into "改名" and
		/// disables the rest.
		/// </summary>
		private void OnInspirationMenuOpening(object sender, EventArgs args) {
			if (PeopleContextMenu.Visible) {
				string sourceName = PeopleContextMenu.SourceControl.Name;
				if (sourceName == "panel_left_people") {
					inspirationEditItem.Text = "编辑";
					inspirationEditItem.Enabled = false;
					inspirationRenameItem.Enabled = false;
					inspirationSearchItem.Enabled = true;
					inspirationExportItem.Enabled = true;
					InspirationSortItem.Enabled = true;
					peopleEditItem.Enabled = true;
					peopleDeleteItem.Enabled = true;
				}
				else if (sourceName.IndexOf("Lab_people") == 0) {
					inspirationEditItem.Text = "编辑";
					inspirationEditItem.Enabled = true;
					inspirationRenameItem.Enabled = true;
					inspirationSearchItem.Enabled = true;
					inspirationExportItem.Enabled = true;
					InspirationSortItem.Enabled = true;
					peopleEditItem.Enabled = true;
					peopleDeleteItem.Enabled = true;
				}
				else if (sourceName.IndexOf("panel_left_people_top_label") == 0) {
					inspirationEditItem.Text = "改名";
					inspirationEditItem.Enabled = true;
					inspirationRenameItem.Enabled = false;
					inspirationSearchItem.Enabled = false;
					inspirationExportItem.Enabled = false;
					InspirationSortItem.Enabled = false;
					peopleDeleteItem.Enabled = false;
					peopleEditItem.Enabled = false;
				}
				else {
					inspirationEditItem.Text = "编辑";
					inspirationEditItem.Enabled = false;
					inspirationRenameItem.Enabled = false;
					inspirationSearchItem.Enabled = true;
					inspirationExportItem.Enabled = true;
					InspirationSortItem.Enabled = true;
					peopleEditItem.Enabled = true;
					peopleDeleteItem.Enabled = true;
				}
			}
		}

		private void OnPeopleContextClick(object sender, EventArgs args) {
			// A person label opens the note whose int key is in its Tag; the book title label
			// opens the shared dialog for a people book rename.
			if (PeopleContextMenu.SourceControl.Name.IndexOf("Lab_people") == 0) {
				int entryId = (int)PeopleContextMenu.SourceControl.Tag;
				AppHelper.OpenPeopleNote(this, entryId);
			}
			else if (PeopleContextMenu.SourceControl.Name.IndexOf("panel_left_people_top_label") == 0) {
				Point cursor = PointToClient(Control.MousePosition);
				DialogPanel.Location = new Point(cursor.X + DialogPanel.Width > Size.Width ? Size.Width - DialogPanel.Width : cursor.X, cursor.Y + DialogPanel.Height > Size.Height ? Size.Height - DialogPanel.Height : cursor.Y);
				dialogTitleLabel.Tag = "set_leftPeople_bookName";
				dialogTitleLabel.Text = "人物书籍改名";
				dialogPromptLabel.Text = "名称：";
				dialogHintLabel.Text = PeopleContextMenu.SourceControl.Text;
				dialogHintLabel.Tag = PeopleContextMenu.SourceControl.Name;
				DialogPanel.Visible = true;
				DialogPanel.BringToFront();
			}
		}

		private void OnPeopleLabelClick(object sender, EventArgs args) {
			// The sender must be a Label with an int key in its Tag.
			int entryId = (int)((Label)sender).Tag;
			AppHelper.OpenPeopleNote(this, entryId);
		}

		void OnPeopleSearchClick(object sender, EventArgs args) {
			// Search needs a login and at least 200000 coins; otherwise a status message explains
			// the shortfall.
			if (AppHelper.CheckLogin(this)) {
				if (!AppHelper.HasEnoughCoins(this, 200000)) AppHelper.ShowStatus(this, "对不起，您的财富不足 " + 200000 + " 金币，不能使用搜索，欲了解您的财产状况，请右键“统计”菜单");
				else {
					Point cursor = PointToClient(Control.MousePosition);
					DialogPanel.Location = new Point(cursor.X + DialogPanel.Width > Size.Width ? Size.Width - DialogPanel.Width : cursor.X, cursor.Y + DialogPanel.Height > Size.Height ? Size.Height - DialogPanel.Height : cursor.Y);
					dialogTitleLabel.Tag = "set_people_sousuo";
					dialogTitleLabel.Text = "人物搜索";
					dialogPromptLabel.Text = "姓名：";
					// dialogHintLabel.Tag is emptied because a search targets no label, and the
					// input is cleared for a new keyword.
					dialogHintLabel.Tag = "";
					dialogHintLabel.Text = "输入搜索关键词";
					dialogInput.Text = "";
					DialogPanel.Visible = true;
					DialogPanel.BringToFront();
				}
			}
		}

		void OnPeopleExportClick(object sender, EventArgs args) {
			// Unsaved edits are stored first, so the export sees the open note.
			if (HasUnsavedPeopleNote) AppHelper.StorePeopleNote(this);
			String bookTag = peopleTypePanel.Tag as string;
			string bookName = peopleNameLabelA.Text;
			if (bookTag == "b") bookName = peopleNameLabelB.Text;
			else if (bookTag == "c") bookName = peopleNameLabelC.Text;

			// The dialog Tag combines "people" with the book tag, for example "peopleb"; the
			// default file name uses the chosen book's label text with a .txt extension, and the
			// dialog result is not checked here.
			exportDialog.Tag = "people" + bookTag;
			exportDialog.Filter = "记事本文稿(*.txt)|*.txt|word文稿(*.doc)|*.doc";
			exportDialog.FileName = bookName + "(人物笔记).txt";
			exportDialog.ShowDialog();
		}

		void OnPeopleNoteDelete(object sender, EventArgs args) {
			try {
				// Acts only when the menu was opened on a person label. The open note is stored
				// first, then the entry's value becomes "" while its key stays. The editor is
				// hidden if it shows that entry, and the notes are saved and the list is redrawn;
				// the save result is not checked.
				string sourceName = PeopleContextMenu.SourceControl.Name;
				if (sourceName.IndexOf("Lab_people") == 0) {
					if (PeopleNotePanel.Visible) AppHelper.StorePeopleNote(this);
					int entryId = (int)PeopleContextMenu.SourceControl.Tag;
					PeopleEntries[entryId] = "";
					if (PeopleNotePanel.Visible) {
						if (entryId == (int)PeopleNoteText.Tag) PeopleNotePanel.Visible = false;
					}
					SavePeopleNotes();
					ShowPeopleList(sender, args);
				}
			}
			catch {
			}
		}

		void OnPeopleNotesDeleteAll(object sender, EventArgs args) {
			try {
				String bookTag = peopleTypePanel.Tag as string;
				string bookName = peopleNameLabelA.Text;
				if (bookTag == "b") bookName = peopleNameLabelB.Text;
				else if (bookTag == "c") bookName = peopleNameLabelC.Text;
				// Asks for confirmation naming the current book; No returns with nothing changed.
				if (MessageBox.Show("您确定要删除“" + bookName + "”的全部人物笔记吗？", "确认", MessageBoxButtons.YesNo) == DialogResult.No) return;
				if (PeopleNotePanel.Visible) AppHelper.StorePeopleNote(this);
				// The keys are copied into an array first, so the loop does not enumerate the
				// dictionary it writes to.
				int count = PeopleEntries.Keys.Count;
				int[] keys = new int[count];
				PeopleEntries.Keys.CopyTo(keys, 0);
				foreach (int key in keys) {
					// An entry belongs to the current book when its stored string starts with the
					// book tag; with tag "b", a value beginning with "b" is cleared.
					if (PeopleEntries[key].IndexOf(bookTag) == 0) {
						PeopleEntries[key] = "";
						// The Tag is compared through ToString because it is held as an object.
						if (PeopleNotePanel.Visible && key.ToString() == PeopleNoteText.Tag.ToString()) PeopleNotePanel.Visible = false;
					}
				}
				SavePeopleNotes();
				ShowPeopleList(sender, args);
			}
			catch (Exception ex) {
				// Any failure is logged through AppHelper instead of being raised.
				AppHelper.LogError(this, ex.ToString());
			}
		}

		void OnPeopleNoteClose(object sender, EventArgs args) {
			// The panel is hidden only if there was nothing to save or the save did not return
			// "error_save_mzds".
			if (HasUnsavedPeopleNote) {
				AppHelper.StorePeopleNote(this);
				if (SavePeopleNotes() == "error_save_mzds") {
					return;
				}
			}
			PeopleNotePanel.Visible = false;
		}

		void OnPeopleNoteColorPick(object sender, EventArgs args) {
			// Sets the note's colour tag like the inspiration picker ("6" to "9") and also colours
			// the name box to match. This handler has no try/catch, so a sender that is not a
			// PictureBox throws.
			PictureBox picked = (PictureBox)sender;
			if (picked.Name == "pictureBox_red6") {
				PeopleColorLabel.ForeColor = Color.Red;
				PeopleNameBox.ForeColor = Color.Red;
				PeopleColorLabel.Tag = "6";
			}
			else if (picked.Name == "pictureBox_blue6") {
				PeopleColorLabel.ForeColor = Color.RoyalBlue;
				PeopleNameBox.ForeColor = Color.RoyalBlue;
				PeopleColorLabel.Tag = "7";
			}
			else if (picked.Name == "pictureBox_black6") {
				PeopleColorLabel.ForeColor = Color.Black;
				PeopleNameBox.ForeColor = Color.Black;
				PeopleColorLabel.Tag = "8";
			}
			else if (picked.Name == "pictureBox_hui6") {
				PeopleColorLabel.ForeColor = Color.LightGray;
				PeopleNameBox.ForeColor = Color.LightGray;
				PeopleColorLabel.Tag = "9";
			}
			AppHelper.StorePeopleNote(this);
		}

		void OnPeopleTypePick(object sender, EventArgs args) {
			try {
				// Selects the person's type: the picked label turns red and "a", "b" or "c" goes
				// into PeopleTypeHolder.Tag before the note is stored.
				Label picked = (Label)sender;
				if (picked.Name == "label_people_type1") {
					PeopleTypeLabel1.BackColor = Color.Red;
					PeopleTypeLabel2.BackColor = Color.Gray;
					PeopleTypeLabel3.BackColor = Color.Gray;
					PeopleTypeHolder.Tag = "a";
				}
				else if (picked.Name == "label_people_type2") {
					PeopleTypeLabel1.BackColor = Color.Gray;
					PeopleTypeLabel2.BackColor = Color.Red;
					PeopleTypeLabel3.BackColor = Color.Gray;
					PeopleTypeHolder.Tag = "b";
				}
				else if (picked.Name == "label_people_type3") {
					PeopleTypeLabel1.BackColor = Color.Gray;
					PeopleTypeLabel2.BackColor = Color.Gray;
					PeopleTypeLabel3.BackColor = Color.Red;
					PeopleTypeHolder.Tag = "c";
				}
				AppHelper.StorePeopleNote(this);
			}
			catch {
			}
		}

		void OnPeopleBookPick(object sender, EventArgs args) {
			try {
				// Selects which book the person belongs to, stored as "a", "b" or "c" in
				// PeopleBookHolder.Tag, separately from the type choice.
				Label picked = (Label)sender;
				if (picked.Name == "label_people_book1") {
					PeopleBookLabel1.BackColor = Color.Red;
					PeopleBookLabel2.BackColor = Color.Gray;
					PeopleBookLabel3.BackColor = Color.Gray;
					PeopleBookHolder.Tag = "a";
				}
				else if (picked.Name == "label_people_book2") {
					PeopleBookLabel1.BackColor = Color.Gray;
					PeopleBookLabel2.BackColor = Color.Red;
					PeopleBookLabel3.BackColor = Color.Gray;
					PeopleBookHolder.Tag = "b";
				}
				else if (picked.Name == "label_people_book3") {
					PeopleBookLabel1.BackColor = Color.Gray;
					PeopleBookLabel2.BackColor = Color.Gray;
					PeopleBookLabel3.BackColor = Color.Red;
					PeopleBookHolder.Tag = "c";
				}
				AppHelper.StorePeopleNote(this);
			}
			catch {
			}
		}

		void OnPeopleNoteOpened(object sender, EventArgs args) {
			PeopleNotePanel.BringToFront();
			// An empty or whitespace-only name takes focus first; otherwise the note text does.
			if (PeopleNameBox.Text.Trim() == "") PeopleNameBox.Focus();
			else PeopleNoteText.Focus();
		}

		//人物笔记人物的姓名
		void OnPeopleNameFallbackFocus(object sender, EventArgs args) {
			// Sends focus to the name box while it is empty, otherwise to the note text.
			if (PeopleNameBox.Text.Trim() == "") PeopleNameBox.Focus();
			else PeopleNoteText.Focus();
		}

		void OnPeopleFieldEdited(object sender, EventArgs args) {
			// Edits made while SuppressPeopleSync is raised, such as the clearing in
			// OnNewPeopleNoteClick, do not mark the note unsaved.
			if (!SuppressPeopleSync) {
				HasUnsavedPeopleNote = true;
				peopleNoteTouched = true;
			}
		}

		void OnPeopleNoteEdited(object sender, EventArgs args) {
			if (!SuppressPeopleSync) {
				HasUnsavedPeopleNote = true;
				peopleNoteTouched = true;
				// Unlike the field handlers, a body edit also puts a leading asterisk on the
				// status label.
				peopleNoteStatusLabel.Text = "* 人物笔记";
			}
		}

		void OnPeopleNameBlur(object sender, EventArgs args) {
			// Keeps focus in the name box while it is empty, so the name cannot be left blank by
			// moving away.
			if (PeopleNameBox.Text.Trim() == "") PeopleNameBox.Focus();
		}

		void OnPeopleTagEdited(object sender, EventArgs args) {
			// Tag edits mark the note unsaved and touched, unless SuppressPeopleSync is raised.
			if (!SuppressPeopleSync) {
				HasUnsavedPeopleNote = true;
				peopleNoteTouched = true;
			}
		}

		void OnPeopleNameChecked(object sender, EventArgs args) {
			// Same empty-name check as OnPeopleNameBlur.
			if (PeopleNameBox.Text.Trim() == "") PeopleNameBox.Focus();
		}

		void OnPeopleNameUnfocused(object sender, EventArgs args) {
			// Same empty-name check as OnPeopleNameBlur.
			if (PeopleNameBox.Text.Trim() == "") PeopleNameBox.Focus();
		}

		void OnPeopleAliasEdited(object sender, EventArgs args) {
			// Alias edits mark the note unsaved and touched, unless SuppressPeopleSync is raised.
			if (!SuppressPeopleSync) {
				HasUnsavedPeopleNote = true;
				peopleNoteTouched = true;
			}
		}

		void OnPeopleExtraEdited(object sender, EventArgs args) {
			// Edits to the extra field mark the note unsaved and touched, unless
			// SuppressPeopleSync is raised.
			if (!SuppressPeopleSync) {
				HasUnsavedPeopleNote = true;
				peopleNoteTouched = true;
			}
		}

		//人物笔记人物的"性格特征"
		void OnPersonalitySuggestClick(object sender, EventArgs args) {
			// Suggestions need a name first. Each click creates a new Views.MainForm owned by this
			// form, following KeepOnTop for TopMost.
			if (PeopleNameBox.Text.Trim() == "") PeopleNameBox.Focus();
			else {
				suggestionPopup = new Views.MainForm(this);
				suggestionPopup.Owner = this;
				suggestionPopup.TopMost = KeepOnTop;
				suggestionPopup.Visible = false;
				// The popup is shown while invisible, so it has a size before it is placed 10 px
				// right of and below the cursor, clamped to the screen. With ScreenWidth 1920, a
				// popup width of 300 and cursor X 1700, 1700 + 300 + 10 > 1920, so X becomes 1620.
				suggestionPopup.Show();
				//弹出式菜单以鼠标坐标定位
				suggestionPopup.Location = new Point(Control.MousePosition.X + suggestionPopup.Width + 10 > ScreenWidth ? ScreenWidth - suggestionPopup.Width : Control.MousePosition.X + 10, Control.MousePosition.Y + suggestionPopup.Height + 10 > ScreenHeight ? ScreenHeight - suggestionPopup.Height : Control.MousePosition.Y + 10);

				// The popup's handle is appended to PopupHandles as a comma-terminated entry.
				if (suggestionPopup.IsHandleCreated) PopupHandles = PopupHandles + suggestionPopup.Handle.ToString() + ",";
				AppHelper.SetStatus(suggestionPopup, "");
				Views.MainForm popup = suggestionPopup;
				// The traits are one '|'-separated string handed to FillSuggestions.
				String traits = "温柔|多疑|怪异|多情|热情|放荡|谨慎|严厉|凶残|耿直|果断|忠诚|无情|懦弱|任性|猜疑|卑鄙|无耻|无赖|好色|圣洁|清纯|可爱|抑郁|贤慧|慈爱|木讷|大方|暴躁|刻薄|好动|豁达|稳重|幽默|真诚|豪爽|健谈|坚强|率直|风趣|沉静|友善|忠心|乐观|勇敢|自信|体贴|知足|务实|轻浮|冲动|自负|拜金|倔强|虚伪|孤僻|武断|善变|狡猾|冷漠|虚荣|跋扈|怨恨|鲁莽|固执|自卑|专横|敏感|柔弱|畏缩|寡言|忍让|胆怯|散漫|悲观|唠叨|糊涂|统治欲|强迫症|好批评|好争吵|易激动|不合群|重秩序|神经质|喜操纵|追求完美";
				AppHelper.FillSuggestions(traits, popup);
				// The popup becomes visible only after its suggestions are filled.
				suggestionPopup.Visible = true;
			}
		}

		void OnNewPeopleNoteClick(object sender, EventArgs args) {
			// Mirrors OnNewInspirationClick for people notes. It initialises the book if it has no
			// title, or stores and saves unsaved edits and stops on "error_save_mzds". It then
			// clears every field under SuppressPeopleSync and takes the next key as the largest
			// plus one.
			if (AppHelper.CheckLogin(this)) {
				if (PeopleTitle == "")
					AppHelper.InitPeopleBook(this);
				else if (HasUnsavedPeopleNote) {
					AppHelper.StorePeopleNote(this);
					if (SavePeopleNotes() == "error_save_mzds") {
						return;
					}
				}
				SuppressPeopleSync = true;
				PeopleNameBox.Clear();
				PeopleNameBox.ForeColor = Color.Black;
				PeopleNameBox.Focus();
				PeopleNoteText.Clear();
				PeopleNicknameBox.Clear();
				PeopleAliasBox.Clear();
				PeopleTagBox.Clear();
				PeopleIndentCheckBox.Checked = false;
				SuppressPeopleSync = false;
				int maxKey = 0;
				foreach (int key in PeopleEntries.Keys) if (key > maxKey) maxKey = key;
				PeopleEntries.Add(maxKey + 1, "");
				PeopleNoteText.Tag = maxKey + 1;
				peopleNoteStatusLabel.Text = "人物笔记";
				PeopleColorLabel.ForeColor = Color.Black;
				PeopleColorLabel.Tag = "8";
				// A new person always starts with type "a", while the book choice below follows
				// peopleTypePanel.Tag, falling back to "a".
				PeopleTypeLabel1.BackColor = Color.Red;
				PeopleTypeLabel2.BackColor = Color.Gray;
				PeopleTypeLabel3.BackColor = Color.Gray;
				PeopleTypeHolder.Tag = "a";
				String bookTag = peopleTypePanel.Tag as string;
				if (bookTag == "b") {
					PeopleBookHolder.Tag = "b";
					PeopleBookLabel1.BackColor = Color.Gray;
					PeopleBookLabel2.BackColor = Color.Red;
					PeopleBookLabel3.BackColor = Color.Gray;
				}
				else if (bookTag == "c") {
					PeopleBookHolder.Tag = "c";
					PeopleBookLabel1.BackColor = Color.Gray;
					PeopleBookLabel2.BackColor = Color.Gray;
					PeopleBookLabel3.BackColor = Color.Red;
				}
				else {
					PeopleBookHolder.Tag = "a";
					PeopleBookLabel1.BackColor = Color.Red;
					PeopleBookLabel2.BackColor = Color.Gray;
					PeopleBookLabel3.BackColor = Color.Gray;
				}
				PeopleNotePanel.Visible = true;
				PeopleNotePanel.BringToFront();
			}
		}

		void OnTimelineLabelClick(object sender, EventArgs args) {
			// The label's Tag must be an int key; note that OpenTimeline takes the key before the
			// form.
			int entryId = (int)((Label)sender).Tag;
			AppHelper.OpenTimeline(entryId, this);
		}

		void OnTimelineNoteClose(object sender, EventArgs args) {
			// The panel stays open when saving returns "error_save_mzds".
			if (HasUnsavedTimeline) {
				AppHelper.StoreTimeline(this);
				if (SaveTimelines() == "error_save_mzds") return;
			}
			TimelineNotePanel.Visible = false;
		}

		//故事时间线事件名称
		void OnTimelineNameEnter(object sender, EventArgs args) {
			// Focus goes to the number box when a name exists, otherwise back to the name box.
			if (TimelineNameBox.Text.Trim() == "") TimelineNameBox.Focus();
			else TimelineNumberBox.Focus();
		}

		void OnTimelineNumberValidate(object sender, EventArgs args) {
			if (!SuppressTimelineSync) {
				// An empty number is accepted without marking anything unsaved.
				if (TimelineNumberBox.Text == "") return;
				int number = 0;
				// Text that fails to parse leaves number at 0. For example, "abc" or "-3" clear
				// the box and mark nothing unsaved, while "12" marks the entry unsaved.
				int.TryParse(TimelineNumberBox.Text, out number);
				if (number <= 0) {
					AppHelper.ShowStatus(this, "");
					TimelineNumberBox.Text = "";
					return;
				}
				HasUnsavedTimeline = true;
				timelineTouched = true;
			}
		}

		/// <summary>
		/// Forwards focus to the timeline name box.
		/// </summary>
		void OnTimelineNameFocus(object sender, EventArgs args) => TimelineNameBox.Focus();
		void OnTimelineTextEdited(object sender, EventArgs args) {
			// Text edits mark the entry unsaved and touched, unless SuppressTimelineSync is
			// raised.
			if (!SuppressTimelineSync) {
				HasUnsavedTimeline = true;
				timelineTouched = true;
			}
		}
		void OnTimelineTextEditedLabel(object sender, EventArgs args) {
			if (!SuppressTimelineSync) {
				HasUnsavedTimeline = true;
				timelineTouched = true;
				// This variant also puts a leading asterisk on the timeline status label.
				timelineStatusLabel.Text = "* 故事时间线";
			}
		}

		void OnTimelineBookPick(object sender, EventArgs args) {
			try {
				// Selects the book for the timeline entry as "a", "b" or "c" in
				// TimelineBookHolder.Tag, repaints the three labels and stores the entry.
				Label picked = (Label)sender;
				if (picked.Name == "label_timeline_book1") {
					TimelineBookLabel1.BackColor = Color.Red;
					TimelineBookLabel2.BackColor = Color.Gray;
					TimelineBookLabel3.BackColor = Color.Gray;
					TimelineBookHolder.Tag = "a";
				}
				else if (picked.Name == "label_timeline_book2") {
					TimelineBookLabel1.BackColor = Color.Gray;
					TimelineBookLabel2.BackColor = Color.Red;
					TimelineBookLabel3.BackColor = Color.Gray;
					TimelineBookHolder.Tag = "b";
				}
				else if (picked.Name == "label_timeline_book3") {
					TimelineBookLabel1.BackColor = Color.Gray;
					TimelineBookLabel2.BackColor = Color.Gray;
					TimelineBookLabel3.BackColor = Color.Red;
					TimelineBookHolder.Tag = "c";
				}

				AppHelper.StoreTimeline(this);
			}
			catch {
			}
		}

		void OnTimelineNoteSaved(object sender, EventArgs args) {
			// Stores into TimelineEntries and shows the list; SaveTimelines is not called here.
			AppHelper.StoreTimeline(this);
			ShowTimelineList(sender, args);
		}

		//删除当前时间线
		void OnTimelineNoteDelete(object sender, EventArgs args) {
			// TimelineText.Tag holds the open entry's int key, and its value is blanked. If saving
			// then returns "error_save_mzds", the panel stays open.
			TimelineEntries[(int)TimelineText.Tag] = "";
			if (SaveTimelines() == "error_save_mzds") return;
			TimelineNotePanel.Visible = false;
			ShowTimelineList(sender, args);
		}

		void OnTimelineMenuOpening(object sender, EventArgs args) {
			// Acts only while TimelineContextMenu is visible, using the same scheme as the people
			// menu. Timeline labels enable everything, the book title label turns edit into "改名"
			// and disables the rest, and the panel or any other control disables edit and rename.
			if (TimelineContextMenu.Visible) {
				string sourceName = TimelineContextMenu.SourceControl.Name;
				if (sourceName == "panel_left_timeline") {
					timelineEditItem.Text = "编辑";
					timelineEditItem.Enabled = false;
					timelineRenameItem.Enabled = false;
					timelineSearchItem.Enabled = true;
					TimelineSortItem.Enabled = true;
					timelineSaveItem.Enabled = true;
					timelineExportItem.Enabled = true;
				}
				else if (sourceName.IndexOf("lab_timeline") == 0) {
					timelineEditItem.Text = "编辑";
					timelineEditItem.Enabled = true;
					timelineRenameItem.Enabled = true;
					timelineSearchItem.Enabled = true;
					TimelineSortItem.Enabled = true;
					timelineSaveItem.Enabled = true;
					timelineExportItem.Enabled = true;
				}
				else if (sourceName.IndexOf("panel_left_timeline_top_label") == 0) {
					timelineEditItem.Text = "改名";
					timelineEditItem.Enabled = true;
					timelineRenameItem.Enabled = false;
					timelineSearchItem.Enabled = false;
					TimelineSortItem.Enabled = false;
					timelineSaveItem.Enabled = false;
					timelineExportItem.Enabled = false;
				}
				else {
					timelineEditItem.Text = "编辑";
					timelineEditItem.Enabled = false;
					timelineRenameItem.Enabled = false;
					timelineSearchItem.Enabled = true;
					TimelineSortItem.Enabled = true;
					timelineSaveItem.Enabled = true;
					timelineExportItem.Enabled = true;
				}
			}
		}

		void OnTimelineExportClick(object sender, EventArgs args) {
			// Unsaved edits are stored first, so the export includes them.
			if (HasUnsavedTimeline) AppHelper.StoreTimeline(this);
			string bookTag = timelineTypePanel.Tag as string;
			string bookName = timelineNameLabelA.Text;
			if (bookTag == "b") bookName = timelineNameLabelB.Text;
			else if (bookTag == "c") bookName = timelineNameLabelC.Text;
			// The dialog Tag is "timeline" plus the book tag, for example "timelinec"; the dialog
			// result is not checked here.
			exportDialog.Tag = "timeline" + bookTag;
			exportDialog.Filter = "记事本文稿(*.txt)|*.txt|word文稿(*.doc)|*.doc";
			exportDialog.FileName = bookName + "(故事时间线).txt";
			exportDialog.ShowDialog();
		}

		void OnTimelineDeleteClick(object sender, EventArgs args) {
			try {
				// Acts only for a "lab_timeline" label. The entry is blanked, and if it is the
				// open one, its number box is cleared and the panel hidden. The timelines are then
				// saved, with the result unchecked, and the list is redrawn.
				String sourceName = TimelineContextMenu.SourceControl.Name;
				if (sourceName.IndexOf("lab_timeline") == 0) {
					if (TimelineNotePanel.Visible) AppHelper.StoreTimeline(this);
					int entryId = (int)TimelineContextMenu.SourceControl.Tag;
					TimelineEntries[entryId] = "";
					if (TimelineNotePanel.Visible) {
						if (entryId.ToString() == TimelineText.Tag.ToString()) {
							TimelineNumberBox.Clear();
							TimelineNotePanel.Visible = false;
						}
					}
					SaveTimelines();
					ShowTimelineList(sender, args);
				}
			}
			catch {
			}
		}

		void OnTimelinesDeleteAll(object sender, EventArgs args) {
			try {
				String bookTag = timelineTypePanel.Tag as string;
				string bookName = timelineNameLabelA.Text;
				if (bookTag == "b") bookName = timelineNameLabelB.Text;
				else if (bookTag == "c") bookName = timelineNameLabelC.Text;
				// Asks for confirmation naming the current book; No returns with nothing changed.
				if (MessageBox.Show("您确定要删除“" + bookName + "”的全部故事时间线吗？", "确认", MessageBoxButtons.YesNo) == DialogResult.No) return;
				if (TimelineNotePanel.Visible) AppHelper.StoreTimeline(this);
				int count = TimelineEntries.Keys.Count;
				int[] keys = new int[count];
				// The keys are copied first so the loop can write through the indexer without
				// enumerating the dictionary itself.
				TimelineEntries.Keys.CopyTo(keys, 0);
				foreach (int key in keys) {
					// Entries whose stored string starts with the book tag belong to the current
					// book and are blanked; the open one also has its number box cleared and its
					// panel hidden.
					if (TimelineEntries[key].IndexOf(bookTag) == 0) {
						TimelineEntries[key] = "";
						if (TimelineNotePanel.Visible) {
							if (key.ToString() == TimelineText.Tag.ToString()) {
								TimelineNumberBox.Clear();
								TimelineNotePanel.Visible = false;
							}
						}
					}
				}
				SaveTimelines();
				ShowTimelineList(sender, args);
			}
			catch (Exception ex) {
				// Any failure is logged through AppHelper instead of being raised.
				AppHelper.LogError(this, ex.ToString());
			}
		}

		void OnTimelineMainFocus(object sender, EventArgs args) => TimelineMainPanel.Focus();

		internal void ShowTimelineList(object sender, EventArgs args) {
			// Shows the timeline panel through OpenListPanel, then focuses the list inside it.
			OpenListPanel(TimelineMainPanel);
			TimelineListPanel.Focus();
		}

		void OnTimelineToggleClick(object sender, EventArgs args) {
			// Stores and saves even when nothing is marked unsaved, and stops on
			// "error_save_mzds". It then toggles the timeline panel if the list is hidden, or
			// redisplays the list.
			AppHelper.StoreTimeline(this);
			if (SaveTimelines() == "error_save_mzds") return;
			if (!TimelineListPanel.Visible) ToggleTimelinePanel(sender, args);
			else ShowTimelineList(sender, args);
		}

		void OnTimelineNameLeave(object sender, EventArgs args) {
			// Focus goes to the timeline text when a name exists, otherwise back to the name box.
			if (TimelineNameBox.Text.Trim() == "") TimelineNameBox.Focus();
			else TimelineText.Focus();
		}

		void OnTimelineNoteOpened(object sender, EventArgs args) {
			TimelineNotePanel.BringToFront();
			// Brings the panel forward and focuses the name box while it is empty, otherwise the
			// text.
			if (TimelineNameBox.Text.Trim() == "") TimelineNameBox.Focus();
			else TimelineText.Focus();
		}

		void OnDialogInputFocus(object sender, EventArgs args) => dialogInput.Focus();

		/// <summary>
		/// Rewrites the dialog input with the characters rejected by RemoveInvalidChars for Storage
		/// taken out.
		/// </summary>
		void OnDialogInputApply(object sender, EventArgs args) => dialogInput.Text = AppHelper.RemoveInvalidChars(Storage, dialogInput.Text);
	}
}
