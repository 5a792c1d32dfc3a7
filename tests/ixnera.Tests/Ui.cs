using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Manuscript;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ixnera.Tests
{
	// Drives the main window the way its menus and buttons do.
	internal static class Ui
	{
		// The folder that holds the folders the tests make; deleted when the run ends.
		private static readonly string temp = Path.Combine(Path.GetTempPath(), "ixnera-" + Guid.NewGuid().ToString("N"));

		// Starts the race server stand-in on a free port of this machine and points the program's setting there for the run.
		static Ui()
		{
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			string url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
			free.Stop();
			new RaceServer.Server(url).Start();
			ixnera.Properties.Settings.Default["RaceServerUrl"] = url;
			EventHandler end = (s, a) =>
			{
				if (Directory.Exists(temp))
				{
					Directory.Delete(temp, true);
				}
			};
			AppDomain.CurrentDomain.DomainUnload += end;
			AppDomain.CurrentDomain.ProcessExit += end;
		}

		internal static MainForm NewForm()
		{
			File.WriteAllText(new App.Confirmation.WorkspaceStorage().ShenIniPath, "");
			MainForm form = new MainForm();
			form.Show();
			return form;
		}

		// Starts the program again on the settings as they stand (NewForm starts on blank ones).
		internal static MainForm Restart()
		{
			MainForm form = new MainForm();
			form.Show();
			return form;
		}

		// Calls a handler of the window as its control would.
		internal static void Click(object form, string handler, object sender = null)
		{
			form.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(form, new object[] { sender ?? form, EventArgs.Empty });
		}

		// Answers the next message box or dialog with the given button, as a user would.
		internal static void Answer(DialogResult result)
		{
			Timer timer = new Timer { Interval = 200 };
			timer.Tick += (s, a) =>
			{
				foreach (Form open in Application.OpenForms)
				{
					if (open.Modal)
					{
						timer.Stop();
						Button button = FindButton(open, result);
						if (button != null)
						{
							button.PerformClick();
						}
						else
						{
							open.DialogResult = result;
						}
						return;
					}
				}
			};
			timer.Start();
		}

		// Answers the dialog's next showing as a user would: starts it in the path's folder (Mono refuses to go on in a
		// folder that is gone, as the one it remembers may be), types the path into the file name box and presses Open or Save.
		// Whatever that leaves open (a refusal, an overwrite question, the dialog) is cancelled, so no test hangs.
		// The answer is given only while show runs: a dialog that show does not open is not left for a later one.
		internal static void Choose(FileDialog dialog, string path, Action show)
		{
			dialog.InitialDirectory = Path.GetDirectoryName(path);
			Timer timer = new Timer { Interval = 200 };
			bool typed = false;
			timer.Tick += (s, a) =>
			{
				Form open = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
				if (open != null && typed)
				{
					open.DialogResult = DialogResult.Cancel;
				}
				else if (open != null)
				{
					typed = true;
					open.ActiveControl.Text = path;
					open.BeginInvoke((Action)(() =>
					{
						((Button)open.AcceptButton).PerformClick();
						timer.Stop();
						if (open.DialogResult == DialogResult.None)
						{
							open.DialogResult = DialogResult.Cancel;
						}
					}));
				}
			};
			timer.Start();
			show();
			timer.Stop();
		}

		// Opens a document through the open dialog, as the menu's 打开文稿 does.
		internal static void Open(MainForm form, string path)
		{
			Choose(form.openFileDialog, path, () => Click(form, "ShowOpenFileDialog"));
		}

		// Clicks the item of that text in a menu or its submenus.
		internal static void Menu(ToolStrip menu, string text)
		{
			FindItem(menu.Items, text).PerformClick();
		}

		private static ToolStripItem FindItem(ToolStripItemCollection items, string text)
		{
			foreach (ToolStripItem item in items)
			{
				ToolStripItem found = item.Text == text ? item : item is ToolStripMenuItem menu ? FindItem(menu.DropDownItems, text) : null;
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		// Clicks a control as a user does, where its handler is not a method of the window (a list row, a book name).
		internal static void Press(Control control)
		{
			typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
		}

		private static Button FindButton(Control parent, DialogResult result)
		{
			foreach (Control child in parent.Controls)
			{
				Button found = child is Button b && b.DialogResult == result ? b : FindButton(child, result);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		// Lets the race worker finish its queued requests, as the running window's message loop does.
		internal static void Wait(MainForm form)
		{
			DateTime end = DateTime.Now.AddSeconds(10);
			while ((form.loadWorker.IsBusy || form.pendingList.Count > 0) && DateTime.Now < end)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
			Application.DoEvents();
		}

		// Types into the dialog panel and presses its OK button.
		internal static void Apply(MainForm form, string input)
		{
			form.dialogInput.Text = input;
			Click(form, "OnActionButtonClick");
			Wait(form);
		}

		internal static string TempDir()
		{
			string dir = Path.Combine(temp, Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}
	}
}
