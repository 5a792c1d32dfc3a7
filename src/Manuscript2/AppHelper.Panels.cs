/*
 * Chooses the side panel named by activePanel and docks it on the left or right, hiding other
 * tagged panels on that side. Also resizes side panels to the window, places the tab tooltip,
 * reads reference files into the reading box, shades both document views for night mode and
 * reports coin and ownership checks.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Manuscript;

namespace Manuscript2
{
	internal static partial class AppHelper
	{
		//activePanel 指定的侧边面板
		private static Panel SidePanel(Manuscript.MainForm form)
		{
			// Codes "3" to "8" choose a panel; any other value, including empty, shows the
			// timeline list.
			switch (form.activePanel)
			{
				case "3": return form.outlinePanel;
				case "4": return form.cyr == "" ? form.racePanel : form.raceAltPanel;
				case "5": return form.InspirationListPanel;
				case "6": return form.materialsPanel;
				case "7": return form.peoplePanel;
				case "8": return form.readingPanel;
				default: return form.TimelineListPanel;
			}
		}

		private static void ShowSidePanel(Manuscript.MainForm form, DockStyle side)
		{
			Panel panel = SidePanel(form);
			foreach (Control other in form.Controls)
			{
				// Hides only panels placed directly on the form, docked on the same side and
				// tagged "1"; they are re-tagged "0". Panels on the other side stay as they are.
				if (other != panel && other.Dock == side && other.Parent == form && other.Tag as string == "1")
				{
					other.Visible = false;
					other.Tag = "0";
				}
			}
			panel.Dock = side;
			panel.Visible = true;
		}

		//在左侧显示
		internal static void ShowPanelLeft(Manuscript.MainForm form)
		{
			ShowSidePanel(form, DockStyle.Left);
		}

		//在右侧显示
		internal static void ShowPanelRight(Manuscript.MainForm form)
		{
			ShowSidePanel(form, DockStyle.Right);
		}

		//按窗口大小重新排列
		internal static void RestoreLayout(Manuscript.MainForm form, int width, int height)
		{
			form.rightPanel.Visible = form.lockMode != "6";
			// Width is a fifth of the window but at least 200: 800 gives 200, and 1500 gives 300.
			form.rightPanel.Width = Math.Max(200, width / 5);
			foreach (Panel panel in new Panel[] { form.outlinePanel, form.racePanel, form.raceAltPanel, form.InspirationListPanel, form.peoplePanel, form.materialsPanel, form.readingPanel, form.TimelineListPanel })
			{
				panel.Width = Math.Max(200, width / 5);
			}
			// Brought to front last so the relaid-out panels do not cover an open dialog.
			form.DialogPanel.BringToFront();
		}

		//侧边标签的提示
		internal static void ShowTabTip(Manuscript.MainForm form, string tip, Point at)
		{
			form.tabTipLabel.Text = tip;
			// The point is relative to the tab strip, so the strip's location is added to place
			// the label.
			form.tabTipLabel.Location = at + (Size)form.tabStrip.Location;
			form.tabTipLabel.Visible = true;
			form.tabTipLabel.BringToFront();
		}

		//章节细纲
		internal static void InitOutlineBook(Manuscript.MainForm form)
		{
			form.outlineFile = form.Storage.ChapterOutlineFilePath;
		}

		//打开资料（仅浏览）
		internal static void ShowReadingText(Manuscript.MainForm form, string path)
		{
			try
			{
				// If ReadDocument throws, the error is logged, the status is cleared and the box
				// keeps its previous text.
				form.readingText.Text = ReadDocument(path);
			}
			catch (Exception ex)
			{
				LogError(form, ex.ToString());
				ShowStatus(form, "");
			}
		}

		//正在查找的文稿
		internal static DocumentView GetSearchDocument(Manuscript.MainForm form)
		{
			return form.MainDocument.Visible ? form.MainDocument : form.SecondaryDocument;
		}

		//夜晚为 100，白天为 0
		internal static void SetNightLevel(Manuscript.MainForm form, int night)
		{
			// Expects 0..100: 0 gives 255 (white), 50 gives 148, and 100 gives 40. The text turns
			// light gray above 50. FromArgb throws when the level leaves 0..255, as night 120 does
			// (-3).
			int level = 255 - night * 215 / 100;
			foreach (DocumentView view in new DocumentView[] { form.MainDocument, form.SecondaryDocument })
			{
				view.BackColor = Color.FromArgb(level, level, level);
				view.ForeColor = night > 50 ? Color.LightGray : Color.Black;
			}
		}

		internal static bool HasEnoughCoins(Manuscript.MainForm form, int coins)
		{
			// Wealth is kept in units of 10000 coins, so wealth 0.5 covers up to 5000 coins.
			return form.wealth * 10000 >= coins;
		}

		//不是队长
		internal static void ShowNotCaptain(Manuscript.MainForm form)
		{
			ShowStatus(form, "只有队长才能解散战队");
		}

		//不是房主
		internal static void ShowNotHouseOwner(Manuscript.MainForm form)
		{
			ShowStatus(form, "只有房主才能拆除房间");
		}
	}
}
