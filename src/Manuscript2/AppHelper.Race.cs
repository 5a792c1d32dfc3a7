/*
 * Runs the input dialog, renames the open file, and talks to the race server. Send starts
 * loadWorker or queues the request in pendingList while it is busy. OnLoadWork posts the request
 * fields in the background, and OnLoadDone applies the reply (first line as a tip, then key=value
 * lines for coins, army, house, room, totals and list rows). OnLoadDone then starts the next
 * queued request, so only one request is in flight at a time and they run in order.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using App.Confirmation;

namespace Manuscript2
{
	//拼字：请求经 loadWorker 发给拼字服务器，回答更新战队、房间、名单和金币
	internal static partial class AppHelper
	{
		internal static char[] GetInvalidChars(WorkspaceStorage storage)
		{
			return storage.InvalidFileNameChars;
		}

		internal static string GetInvalidCharsText(WorkspaceStorage storage)
		{
			return storage.InvalidFileNameCharsText;
		}

		//对话框
		internal static void ShowDialogPanel(Manuscript.MainForm form, string tag, string title, string prompt, string hint, object hintTag)
		{
			form.dialogTitleLabel.Tag = tag;
			form.dialogTitleLabel.Text = title;
			form.dialogPromptLabel.Text = prompt;
			form.dialogHintLabel.Text = hint;
			form.dialogHintLabel.Tag = hintTag;
			form.dialogInput.Text = "";
			// Centred horizontally and placed a third of the way down the client area.
			form.DialogPanel.Location = new Point((form.ClientSize.Width - form.DialogPanel.Width) / 2, (form.ClientSize.Height - form.DialogPanel.Height) / 3);
			form.DialogPanel.Visible = true;
			form.DialogPanel.BringToFront();
		}

		//改名：磁盘上和文稿箱里
		internal static void RenameOpenFolder(string name, string path, Manuscript.MainForm form)
		{
			string target;
			// Nothing happens if the source is missing or a file with the new name already exists.
			// The target keeps the folder and extension, so "a.txt" renamed to "b" becomes
			// "b.txt".
			if (!File.Exists(path) || File.Exists(target = Path.Combine(Path.GetDirectoryName(path), name + Path.GetExtension(path))))
			{
				ShowStatus(form, "");
				return;
			}
			File.Move(path, target);
			form.MainDocument.Tag = form.SecondaryDocument.Tag = target;
			// recentFiles is a '|'-terminated list, so path plus "|" matches whole entries only.
			form.recentFiles = form.recentFiles.Replace(path + "|", target + "|");
			// Tree nodes are named by full path, and Find searches every level.
			foreach (TreeNode node in form.rightTree.Nodes.Find(path, true))
			{
				node.Name = target;
				node.Text = Path.GetFileName(target);
			}
			ShowTip(form, "已经改名为" + name, false);
		}

		internal static void UpdateTargetView(Manuscript.MainForm form, int shown)
		{
			// Only a value of exactly 1 shows the target view; the text is refreshed either way.
			form.targetView.Visible = shown == 1;
			form.targetView.Text = "小目标：" + form.dailyTargetDone + "/" + form.dailyTarget + "字";
		}

		//重新显示拆分的文稿
		internal static void ReloadDocument(Manuscript.MainForm form)
		{
			form.SecondaryViewLabel.Visible = form.SecondaryDocument.TextLength > 0;
			form.documentChanged = true;
		}

		internal static void EditArmyNickname(string name, Manuscript.MainForm form)
		{
			// Request layout used by every send: action, id, value, user, currentFile, "0";
			// OnLoadWork posts them as a0 to a5.
			Send(form, new string[] { "pinzi_army_name", form.armyId, name, form.userId, form.currentFile, "0" });
		}

		internal static void EditHouseNickname(string name, Manuscript.MainForm form)
		{
			Send(form, new string[] { "pinzi_house_name", form.houseId, name, form.userId, form.currentFile, "0" });
		}

		internal static void EnterArmy(Manuscript.MainForm form, string id)
		{
			Send(form, new string[] { "pinzi_army_into", id, "", form.userId, form.currentFile, "0" });
		}

		internal static void LeaveRoom(Manuscript.MainForm form)
		{
			Send(form, new string[] { "pinzi_room_out", form.roomId, "", form.userId, form.currentFile, "0" });
		}

		//忙时排队，空闲时发出
		internal static void Send(Manuscript.MainForm form, string[] request)
		{
			// A BackgroundWorker cannot be started again while busy, so the request waits in the
			// queue until OnLoadDone takes it.
			if (form.loadWorker.IsBusy)
			{
				form.pendingList.Add(request);
			}
			else
			{
				form.loadWorker.RunWorkerAsync(request);
			}
		}

		//loadWorker.DoWork：在后台把请求发给服务器
		internal static void OnLoadWork(Manuscript.MainForm form, DoWorkEventArgs e)
		{
			string[] request = (string[])e.Argument;
			CheckLogin(form);
			NameValueCollection values = new NameValueCollection();
			for (int i = 0; i < request.Length; i++)
			{
				values.Add("a" + i, request[i]);
			}
			values.Add("uid", form.currentFile);
			values.Add("name", form.nickname);
			// Coins are sent as a whole number: wealth 1.23456 becomes "12346".
			values.Add("coins", (form.wealth * 10000).ToString("0"));
			try
			{
				using (WebClient client = new WebClient())
				{
					// The action name is paired with the reply so OnLoadDone knows which request
					// it answers.
					e.Result = new string[] { request[0], Encoding.UTF8.GetString(client.UploadValues(ixnera.Properties.Settings.Default.RaceServerUrl, values)) };
				}
			}
			catch (WebException ex)
			{
				// On a connection failure, the message becomes the reply's first line and is shown
				// as a tip with no key lines.
				e.Result = new string[] { request[0], "连接拼字服务器失败：" + ex.Message };
			}
		}

		//loadWorker.RunWorkerCompleted：按服务器的回答更新
		internal static void OnLoadDone(Manuscript.MainForm form, RunWorkerCompletedEventArgs e)
		{
			string[] result = (string[])e.Result;
			// The first line is the tip message; key=value lines follow.
			string[] lines = result[1].Replace("\r", "").Split('\n');
			// Only a list reply clears the three lists; rows in other replies are appended.
			if (result[0] == "pinzi_list")
			{
				form.userListPanel.Controls.Clear();
				form.armyListPanel.Controls.Clear();
				form.houseListPanel.Controls.Clear();
			}
			foreach (string line in lines.Skip(1))
			{
				// Lines without '=' are ignored. The key is the text before the first '=', and the
				// value is split on '|'.
				int at = line.IndexOf('=');
				if (at < 0)
				{
					continue;
				}
				string key = line.Substring(0, at);
				string[] value = line.Substring(at + 1).Split('|');
				switch (key)
				{
					case "coins":
						// The reverse of the coins conversion: "25000" becomes wealth 2.5, which
						// is then saved to settings.
						form.wealth = decimal.Parse(value[0]) / 10000;
						WriteSetting(form.Storage, "jjj", "jb", form.wealth.ToString());
						break;
					case "army":
						form.armyId = value[0];
						form.armyName = value.Length > 1 ? value[1] : "";
						break;
					case "house":
						form.houseId = value[0];
						form.houseName = value.Length > 1 ? value[1] : "";
						break;
					case "room":
						// An empty first value means no room, and roomId falls back to "0". In a
						// room, value[1] must be present.
						form.inRoom = value[0] != "";
						form.roomId = form.inRoom ? value[0] : "0";
						form.roomNumber = form.inRoom ? value[1] : "";
						form.mainRoomLabel.Text = form.inRoom ? form.roomNumber + "号房间" : "未进入房间";
						break;
					case "tiptotal":
						form.todayRewardTotal = int.Parse(value[0]);
						break;
					case "pktotal":
						form.todayPkTotal = int.Parse(value[0]);
						break;
					case "user":
					case "armyrow":
					case "houserow":
						AddRow(form, key, value);
						break;
				}
			}
			form.armyLabel.Text = form.armyId == "" ? "战队" : "战队：" + form.armyName;
			form.houseLabel.Text = form.houseId == "" ? "房间" : "房间：" + form.houseName;
			if (lines[0] != "")
			{
				ShowTip(form, lines[0], false);
			}
			// The next request starts only after this reply is applied, which keeps replies in
			// request order.
			if (form.pendingList.Count > 0)
			{
				string[] next = (string[])form.pendingList[0];
				form.pendingList.RemoveAt(0);
				form.loadWorker.RunWorkerAsync(next);
			}
		}

		//名单的一行：用户可备注、PK、打赏；战队和房间点击加入
		private static void AddRow(Manuscript.MainForm form, string kind, string[] value)
		{
			// The row keeps its raw values in Tag. For users, value[0] is the key for friend
			// nicknames, value[1] the name and value[2] the word count.
			Label row = new Label { AutoSize = true, Tag = value, Margin = new Padding(2) };
			if (kind == "user")
			{
				string name = form.friendNicknames.ContainsKey(value[0]) && form.friendNicknames[value[0]] != "" ? form.friendNicknames[value[0]] : value[1];
				row.Text = name + "（" + value[2] + "字）";
				row.ContextMenuStrip = new ContextMenuStrip();
				row.ContextMenuStrip.Items.Add("备注昵称", null, (s, a) => ShowDialogPanel(form, "set_leftpinzi_nicheng", "备注好友昵称", "昵称：", name, value[0]));
				row.ContextMenuStrip.Items.Add("PK", null, (s, a) => ShowDialogPanel(form, "set_leftpinzi_pk_add_", "PK", "字数：", "输入PK字数", value[1] + "*" + value[0]));
				row.ContextMenuStrip.Items.Add("PK金币", null, (s, a) => ShowDialogPanel(form, "set_leftpinzi_pk_jinbi", "PK金币", "金币：", "输入PK金币", "pk*" + value[0] + "*" + value[1] + "*" + value[0] + "*" + value[2]));
				row.ContextMenuStrip.Items.Add("打赏", null, (s, a) => ShowDialogPanel(form, "set_leftpinzi_dashang", "打赏", "金币：", value[1], value[0]));
				form.userListPanel.Controls.Add(row);
			}
			else if (kind == "armyrow")
			{
				// A non-empty value[3] marks a locked army and asks for a password before joining;
				// value[4] is shown as the member count.
				row.Text = value[1] + (value[3] != "" ? "（锁）" : "") + " " + value[4] + "人";
				row.Click += (s, a) =>
				{
					if (value[3] != "")
					{
						ShowDialogPanel(form, "leftpinzi_armymima_into", "加入战队", "密码：", value[1], value[3] + "*" + value[0]);
					}
					else
					{
						EnterArmy(form, value[0]);
					}
				};
				form.armyListPanel.Controls.Add(row);
			}
			else
			{
				// For rooms, value[4] is the room number. A locked room opens the password dialog
				// with all four values as its tag.
				row.Text = value[4] + "号房间 " + value[1] + (value[3] != "" ? "（锁）" : "");
				row.Click += (s, a) =>
				{
					if (value[3] != "")
					{
						ShowDialogPanel(form, "leftpinzi_housemima_into", "进入房间", "密码：", value[1], new string[] { value[0], value[1], value[3], value[4] });
					}
					else
					{
						form.JoinRoom(value[0]);
					}
				};
				form.houseListPanel.Controls.Add(row);
			}
		}
	}
}
