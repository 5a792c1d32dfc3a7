/*
 * Shared helpers that act on a MainForm's fields: status messages, an ini-style settings file,
 * opening and saving drafts as plain text or a minimal Word package, the draft-folder tree, the
 * recent-files menu and the writing lock. WriteSetting and ReadSetting reread the whole file on
 * every call. A draft's path is kept in MainDocument.Tag and copied to SecondaryDocument.Tag. An
 * empty Tag marks a draft with no path yet, and the save, backup and history helpers all check for
 * it. The lock timer tick counts new words, pays the daily target reward and ends locks.
 */
using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using App.Confirmation;
using Manuscript;

namespace Manuscript2
{
	//各窗体共用的方法
	internal static partial class AppHelper
	{
		#region "提示"

		internal static void ShowStatus(Manuscript.MainForm form, string message)
		{
			// Always uses the warning colour. IsBusy and the failure paths pass an empty message,
			// which blanks the line.
			ShowTip(form, message, true);
		}

		internal static void ShowTip(Manuscript.MainForm form, string message, bool warning)
		{
			form.statusLabel.ForeColor = warning ? Color.Red : Color.Black;
			form.statusLabel.Text = message;
			form.statusText = message;
		}

		internal static void LogError(Manuscript.MainForm form, string error)
		{
			try
			{
				// DraftsBackupFolder is joined without a separator, so it must end with one.
				// Failures are swallowed because this runs inside catch blocks.
				File.AppendAllText(form.Storage.DraftsBackupFolder + "error.log", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + error + Environment.NewLine);
			}
			catch
			{ }
		}

		internal static bool IsBusy(Manuscript.MainForm form)
		{
			if (form.BusyState == 0)
			{
				return false;
			}
			ShowStatus(form, "");
			return true;
		}

		//登录：由登录服务的替身回答
		internal static bool CheckLogin(Manuscript.MainForm form)
		{
			// Signs in only when no id is held yet, and stores the returned id in both userId and
			// currentFile. An empty id gives false.
			if (form.userId == "")
			{
				form.userId = form.currentFile = SignInService.SignIn();
			}
			return form.userId != "";
		}

		//锁定时不能换文稿箱
		internal static bool IsLocked(Manuscript.MainForm form)
		{
			// StartLock sets "1" for a word lock and "2" for a timed one.
			return form.lockMode != "" && form.lockMode != "6";
		}

		internal static string NormalizeNumber(Manuscript.MainForm form, string text)
		{
			StringBuilder sb = new StringBuilder();
			// Trims first, then maps full-width digits to ASCII by their offset from '０'. Example:
			// "１２，３4" becomes "12，34", and then "1234" once both kinds of comma are removed.
			foreach (char c in text.Trim())
			{
				sb.Append(c >= '０' && c <= '９' ? (char)(c - '０' + '0') : c);
			}
			return sb.ToString().Replace(",", "").Replace("，", "");
		}

		#endregion

		#region "设置 shen.ini"

		internal static void WriteSetting(WorkspaceStorage storage, string section, string key, string value)
		{
			// ReadAllLines throws if ShenIniPath does not exist, so the file must be created
			// beforehand.
			var lines = new System.Collections.Generic.List<string>(File.ReadAllLines(storage.ShenIniPath));
			int at = lines.IndexOf("[" + section + "]");
			// A missing section is appended at the end, holding only this key.
			if (at < 0)
			{
				lines.Add("[" + section + "]");
				lines.Add(key + "=" + value);
			}
			else
			{
				int i = at + 1;
				// Scans until the key or the next header. Example: with "[a]", "x=1", "[b]",
				// writing y into a inserts "y=2" just before "[b]", while writing x replaces
				// "x=1".
				while (i < lines.Count && !lines[i].StartsWith("[") && !lines[i].StartsWith(key + "="))
				{
					i++;
				}
				if (i < lines.Count && lines[i].StartsWith(key + "="))
				{
					lines[i] = key + "=" + value;
				}
				else
				{
					lines.Insert(i, key + "=" + value);
				}
			}
			File.WriteAllLines(storage.ShenIniPath, lines.ToArray());
		}

		//启动时读回设置：金币、写过的字数、好友昵称、自己的昵称、文稿箱
		internal static void LoadSettings(Manuscript.MainForm form)
		{
			// A missing or non-numeric value leaves 0, because TryParse fails on the empty string
			// that ReadSetting returns.
			decimal.TryParse(ReadSetting(form.Storage, "jjj", "jb"), out form.wealth);
			int.TryParse(ReadSetting(form.Storage, "jjj", "zs"), out form.writtenWords);
			form.documentFolder = ReadSetting(form.Storage, "fff", "fd");
			if (Directory.Exists(form.documentFolder))
			{
				form.FillDocumentBox();
			}
			// Friends are stored as id:name pairs joined by '|'. A repeated id keeps its last
			// name, and text after a second colon is dropped.
			foreach (string pair in ReadSetting(form.Storage, "ppp", "qa").Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = pair.Split(':');
				form.friendNicknames[parts[0]] = parts[1];
			}
			form.nickname = ReadSetting(form.Storage, "ppp", "nc");
		}

		internal static string ReadSetting(WorkspaceStorage storage, string section, string key)
		{
			bool inSection = false;
			foreach (string line in File.ReadAllLines(storage.ShenIniPath))
			{
				if (line.StartsWith("["))
				{
					inSection = line == "[" + section + "]";
				}
				else if (inSection && line.StartsWith(key + "="))
				{
					// Returns the first match in the section. A missing key and an empty value
					// both give "".
					return line.Substring(key.Length + 1);
				}
			}
			return "";
		}

		#endregion

		#region "文稿"

		internal static string GetBackupDirectory(WorkspaceStorage storage)
		{
			return storage.DraftsBackupFolder;
		}

		//程序目录：文稿箱不能选在这里
		internal static string GetProgramDirectory(WorkspaceStorage storage)
		{
			return storage.BaseDirectory;
		}

		//v 为 "" 时带扩展名，否则不带
		internal static string GetFileName(string path, string v, Manuscript.MainForm form)
		{
			return v == "" ? Path.GetFileName(path) : Path.GetFileNameWithoutExtension(path);
		}

		internal static string ReadDocument(string path)
		{
			string ext = Path.GetExtension(path).ToLower();
			byte[] head = new byte[2];
			using (FileStream fs = File.OpenRead(path))
			{
				// Reads two bytes to check for the zip signature PK. A shorter file leaves zeros
				// and is read as text.
				fs.Read(head, 0, 2);
			}
			if (ext == ".txt" || head[0] != 'P' || head[1] != 'K')
			{
				return File.ReadAllText(path);
			}
			using (ZipArchive zip = ZipFile.OpenRead(path))
			using (StreamReader reader = new StreamReader(zip.GetEntry("word/document.xml").Open()))
			{
				string xml = reader.ReadToEnd().Replace("</w:p>", "\n");
				// "<w:t[ >]" matches only the run-text tag and not longer names such as w:tab. The
				// text after that tag is kept, and every tag is then removed.
				string text = Regex.Replace(Regex.Replace(xml, "<w:t[ >][^<]*", m => m.Value.Substring(m.Value.IndexOf('>') + 1) + "\u0001"), "<[^>]+>", "");
				// Entities are decoded after the tags are gone, so an escaped &lt; returns as <
				// without being stripped as a tag. Example: <w:p><w:r><w:t>a &amp;
				// b</w:t></w:r></w:p> reads as "a & b".
				return System.Net.WebUtility.HtmlDecode(text.Replace("\u0001", "")).TrimEnd('\n');
			}
		}

		internal static void WriteWordDocument(string path, string text)
		{
			StringBuilder body = new StringBuilder();
			// CRLF is folded to LF so that each line becomes one paragraph. Empty text gives one
			// empty paragraph, which ReadDocument reads back as "".
			foreach (string line in text.Replace("\r\n", "\n").Split('\n'))
			{
				body.Append("<w:p><w:r><w:t xml:space=\"preserve\">" + System.Security.SecurityElement.Escape(line) + "</w:t></w:r></w:p>");
			}
			// Create mode opens the path as a new file and fails if one exists, so the old file is
			// deleted first.
			File.Delete(path);
			using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
			{
				WriteEntry(zip, "[Content_Types].xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/word/document.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml\"/></Types>");
				WriteEntry(zip, "_rels/.rels", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"word/document.xml\"/></Relationships>");
				WriteEntry(zip, "word/document.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body>" + body + "</w:body></w:document>");
			}
		}

		private static void WriteEntry(ZipArchive zip, string name, string content)
		{
			// UTF-8 without a byte order mark. Disposing the writer closes the entry before the
			// next one is created.
			using (StreamWriter writer = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false)))
			{
				writer.Write(content);
			}
		}

		//打开对话框的确定
		internal static void OpenDocument(Manuscript.MainForm form, string path)
		{
			try
			{
				// Reset after the try, so the flag is cleared even when reading fails.
				form.SuppressMainTextSync = true;
				form.SecondaryDocument.Text = "";
				// If reading throws, SecondaryDocument is already empty, and MainDocument keeps
				// its old text and path.
				form.MainDocument.Text = ReadDocument(path);
				form.MainDocument.Tag = path;
				form.SecondaryDocument.Tag = path;
				// Moves the path to the front of the list. Example: "b|a|" becomes "a|b|" after
				// opening a.
				form.recentFiles = path + "|" + form.recentFiles.Replace(path + "|", "");
				form.documentChanged = false;
				form.Text = GetFileName(path, "", form) + " - 大神码字";
				form.RefreshChapterTree();
			}
			catch (Exception ex)
			{
				LogError(form, ex.ToString());
				ShowStatus(form, "");
			}
			form.SuppressMainTextSync = false;
		}

		//保存对话框的确定
		internal static void ExportDocument(Manuscript.MainForm form, string path, string kind)
		{
			// Kinds starting with people or timeline export notes. The text is built outside the
			// try, so errors raised while building it are not caught here.
			bool notes = kind.IndexOf("people") == 0 || kind.IndexOf("timeline") == 0;
			string text = notes ? NotesText(form, kind) : form.GetFullText("");
			try
			{
				if (kind == "word" || (notes && Path.GetExtension(path).ToLower().StartsWith(".doc")))
				{
					WriteWordDocument(path, text);
				}
				else
				{
					File.WriteAllText(path, text);
				}
				// Only a main-text export of a draft with no path adopts the new path. Notes
				// exports never change it.
				if (!notes && form.MainDocument.Tag.ToString() == "")
				{
					form.MainDocument.Tag = path;
					form.SecondaryDocument.Tag = path;
					form.documentChanged = false;
				}
				ShowTip(form, "已经保存到" + path, false);
			}
			catch (Exception ex)
			{
				LogError(form, ex.ToString());
				ShowStatus(form, "");
			}
		}

		/// <summary>
		/// Returns "" both on success and when there is no path. "error_save_mzds" means the write
		/// failed.
		/// </summary>
		internal static string SaveDocument(Manuscript.MainForm form)
		{
			string path = form.MainDocument.Tag.ToString();
			if (path == "")
			{
				return "";
			}
			try
			{
				string text = form.GetFullText("");
				// Only .txt gets plain text. Every other extension, including .doc, gets the Word
				// package.
				if (Path.GetExtension(path).ToLower() == ".txt")
				{
					File.WriteAllText(path, text);
				}
				else
				{
					WriteWordDocument(path, text);
				}
				form.documentChanged = false;
				form.lastSaveTime = DateTime.Now;
				return "";
			}
			catch (Exception ex)
			{
				LogError(form, ex.ToString());
				ShowStatus(form, "保存失败：" + path);
				return "error_save_mzds";
			}
		}

		//保存后在备份文件夹留一份
		internal static void SaveBackupCopy(Manuscript.MainForm form, string text)
		{
			string path = form.MainDocument.Tag.ToString();
			if (path == "")
			{
				return;
			}
			// Overwrites the previous backup. Write errors are not caught here.
			File.WriteAllText(GetBackupDirectory(form.Storage) + GetFileName(path, "1", form) + "_备份.txt", text);
			ShowTip(form, "已经保存" + GetFileName(path, "", form), false);
		}

		//替换等改动后在备份文件夹留一份历史
		internal static void RecordHistory(Manuscript.MainForm form, int kind)
		{
			string path = form.MainDocument.Tag.ToString();
			if (path != "")
			{
				// Stamped to the second, so two records of the same kind within one second
				// overwrite each other.
				File.WriteAllText(GetBackupDirectory(form.Storage) + GetFileName(path, "1", form) + "_历史" + kind + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".txt", form.GetFullText(""));
			}
		}

		#endregion

		#region "文稿箱"

		//把文件夹读进树：子文件夹在前，文件在后
		internal static void FillFolderTree(string path, TreeNode parent, Manuscript.MainForm form, int fileImage)
		{
			foreach (string dir in Directory.GetDirectories(path))
			{
				TreeNode node = new TreeNode(Path.GetFileName(dir), 0, 0);
				// The full path is the node Name that FindNode searches by, and Tag tells folders
				// from files.
				node.Name = dir;
				node.Tag = "Directory";
				parent.Nodes.Add(node);
				FillFolderTree(dir, node, form, fileImage);
			}
			foreach (string file in Directory.GetFiles(path))
			{
				TreeNode node = new TreeNode(Path.GetFileName(file), fileImage, fileImage);
				node.Name = file;
				node.Tag = "File";
				parent.Nodes.Add(node);
			}
		}

		internal static TreeNode FindNode(Manuscript.MainForm form, TreeNode parent, string name)
		{
			// Searches all descendants. An empty name gives null, and when several nodes match,
			// the first is returned.
			TreeNode[] found = parent.Nodes.Find(name, true);
			return name == "" || found.Length == 0 ? null : found[0];
		}

		//最近文稿菜单，点击先保存再打开
		internal static void FillRecentMenu(Manuscript.MainForm form, string category)
		{
			form.recentMenu.Items.Clear();
			foreach (string path in category.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string file = path;
				form.recentMenu.Items.Add(GetFileName(file, "", form), null, (s, a) =>
				{
					// When SaveChanges returns false, the file is not opened.
					if (form.SaveChanges())
					{
						OpenDocument(form, file);
					}
				});
			}
		}

		#endregion

		#region "锁定"

		internal static string StartLock(Manuscript.MainForm form, int words, int minutes)
		{
			// Any existing mode refuses, including "6". Success returns "Y".
			if (form.lockMode != "")
			{
				return "已经锁定，解锁后才能再次锁定";
			}
			// Words take precedence over minutes. Example: with 5000 words written, a 1000-word
			// lock ends at 6000. A lock of 0 minutes ends on the next tick.
			if (words > 0)
			{
				form.lockMode = "1";
				form.lockWordsTarget = form.writtenWords + words;
				ShowTip(form, "已锁定" + words + "字，写满才能解锁", false);
			}
			else
			{
				form.lockMode = "2";
				form.unlockTime = DateTime.Now.AddMinutes(minutes);
				ShowTip(form, "已锁定" + minutes + "分钟，" + form.unlockTime.ToString("HH:mm") + "解锁", false);
			}
			return "Y";
		}

		//每秒：写的字数（改动后多出的字）记进等级并存起来；小目标进度；锁定的字数写满或时间到就解锁
		internal static void OnLockTimerTick(Manuscript.MainForm form)
		{
			int words = CountWords(form, form.GetFullText(""));
			// Only growth while the draft is marked changed is counted. Example: going from 100 to
			// 130 adds 30. Dropping to 90 adds nothing but lowers the baseline, so retyped words
			// count again.
			if (form.documentChanged && words > form.lastWordCount)
			{
				form.writtenWords += words - form.lastWordCount;
				WriteSetting(form.Storage, "jjj", "zs", form.writtenWords.ToString());
			}
			form.lastWordCount = words;
			if (form.dailyTarget > 0)
			{
				form.dailyTargetDone = form.writtenWords - form.dailyTargetStart;
				UpdateTargetView(form, 1);
				if (form.dailyTargetDone >= form.dailyTarget)
				{
					// The message names dailyTarget * 10 coins, while AddCoins receives that
					// figure divided by 10000. Example: a 2000-word target shows 20000 and passes
					// 2.0. Clearing the target makes the reward pay only once.
					form.AddCoins(form.dailyTarget * 10 / 10000.0, DateTime.Now.ToString("HH:mm:ss") + " 完成小目标奖励" + form.dailyTarget * 10 + "金币，");
					form.dailyTarget = 0;
					form.targetNumber++;
				}
			}
			// Mode "6" is never cleared here.
			if ((form.lockMode == "1" && form.writtenWords >= form.lockWordsTarget) || (form.lockMode == "2" && DateTime.Now >= form.unlockTime))
			{
				form.lockMode = "";
				ShowTip(form, "已经解锁", false);
			}
		}

		//字数：汉字每字一个，英文和数字每词一个
		internal static int CountWords(Manuscript.MainForm form, string text)
		{
			return form.wordRegex.Matches(text).Count;
		}

		#endregion
	}
}
