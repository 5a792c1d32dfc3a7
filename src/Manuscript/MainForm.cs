/*
 * Event handlers for the main window: they refresh the folder tree, open and close side panels,
 * highlight navigation tabs with a positioned tip, prepare one shared input dialog for plan, army,
 * house and target actions, send army and house requests, open child windows, and drive find and
 * replace in the document views. The panel toggles follow one pattern: a code stored in
 * activePanel, a side chosen by whether rightSidePanels contains that code between bars, a Tag of
 * "1" or "0" that mirrors the open state, and a closing RestoreLayout call. The dialog popups
 * reuse DialogPanel and differ only in the key written to dialogTitleLabel.Tag and in the label
 * texts. Find, find-previous and replace share searchPosition: each call leaves it just past or
 * just before the last match, so the next call continues from there.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using App.Confirmation;
using App.Info;
using Manuscript2;
using Views;

namespace Manuscript
{
	internal sealed partial class MainForm : Form
	{
		/// <summary>
		/// Rebuilds the children of the selected directory node and then tries to reselect what was
		/// selected before. If a file node is selected, its parent directory is the one refilled.
		/// </summary>
		void LoadSelectedFolder(object sender, EventArgs args)
		{
			// Neither guard branch touches the tree; each only calls ShowStatus.
			if (!System.IO.Directory.Exists(documentFolder))
			{
				AppHelper.ShowStatus(this ,"");
			}
			else if (rightTree.SelectedNode == null)
			{
				AppHelper.ShowStatus(this ,"");
			}
			else
			{
				// The name is captured before Clear, because the child node objects that held the
				// selection are discarded. The selection is then found again by passing this name
				// to FindNode among the refilled children.
				string text = rightTree.SelectedNode.Name;
				// A file node is swapped for its parent so the Directory test below acts on a
				// folder. A selected folder keeps its own node.
				if (rightTree.SelectedNode.Tag.ToString() == "File")
				{
					rightTree.SelectedNode = rightTree.SelectedNode.Parent;
				}
				// IndexOf rather than equality, so any Tag string that contains "Directory" counts
				// as a folder.
				if (rightTree.SelectedNode.Tag.ToString().IndexOf("Directory") >= 0)
				{
					rightTree.SelectedNode.Nodes.Clear();
					AppHelper.FillFolderTree(rightTree.SelectedNode.Name ,rightTree.SelectedNode ,this ,1);
					TreeNode treeNode = AppHelper.FindNode(this ,rightTree.SelectedNode ,text);
					// If the name is no longer among the refilled children, the refilled directory
					// itself stays selected.
					if (treeNode != null)
					{
						rightTree.SelectedNode = treeNode;
					}
				}
			}
		}

		/// <summary>
		/// Opens or closes the outline panel under code "3". It does nothing unless CheckLogin
		/// passes.
		/// </summary>
		void ToggleOutlinePanel(object sender, EventArgs args)
		{
			if (AppHelper.CheckLogin(this))
			{
				if (!outlinePanel.Visible)
				{
					// The outline book is initialised once, while outlineFile is still empty. The
					// panel contents are built once, while the container has no controls, so
					// reopening the panel keeps what was built before.
					if (outlineFile == "")
					{
						AppHelper.InitOutlineBook(this);
					}
					if (outlineContent.Controls.Count < 1)
					{
						BuildOutlinePanel(outlineContent);
					}
					activePanel = "3";
					// When "|3|" is absent from rightSidePanels, the panel goes on the left. This
					// method never sets Visible to true itself; showing is left to ShowPanelLeft
					// or ShowPanelRight, while hiding is done directly below.
					if (rightSidePanels.IndexOf("|3|") == -1)
					{
						AppHelper.ShowPanelLeft(this);
					}
					else
					{
						AppHelper.ShowPanelRight(this);
					}
					outlinePanel.Tag = "1";
				}
				else
				{
					activePanel = "";
					outlinePanel.Visible = false;
					outlinePanel.Tag = "0";
				}
				// Runs on both open and close, so the layout is recomputed from the current window
				// size either way.
				AppHelper.RestoreLayout(this ,Size.Width ,Size.Height);
				outlinePanel.Focus();
			}
		}

		/// <summary>
		/// Each of these one-line handlers moves keyboard focus to one scrollable container, so
		/// that input goes to that container.
		/// </summary>
		void FocusMaterialsScroll(object sender, EventArgs args)
		{
			materialsScroll.Focus();
		}

		void FocusReadingScroll(object sender, EventArgs args)
		{
			readingScroll.Focus();
		}

		void FocusRaceScroll(object sender, EventArgs args)
		{
			raceScroll.Focus();
		}

		void FocusRaceAltScroll(object sender, EventArgs args)
		{
			raceAltScroll.Focus();
		}

		void FocusOutlineScroll(object sender, EventArgs args)
		{
			outlineScroll.Focus();
		}

		void FocusInspirationScroll(object sender, EventArgs args)
		{
			inspirationScroll.Focus();
		}

		void FocusPeopleScroll(object sender, EventArgs args)
		{
			peopleScroll.Focus();
		}

		void FocusTimelineScroll(object sender, EventArgs args)
		{
			timelineScroll.Focus();
		}

		/// <summary>
		/// Toggles one of two panels under code "4": racePanel when cyr is empty, raceAltPanel
		/// otherwise. Unlike the other toggles here, it has no CheckLogin guard.
		/// </summary>
		void ToggleRacePanel(object sender, EventArgs args)
		{
			if (cyr == "")
			{
				if (!racePanel.Visible)
				{
					activePanel = "4";
					if (rightSidePanels.IndexOf("|4|") == -1)
					{
						AppHelper.ShowPanelLeft(this);
					}
					else
					{
						AppHelper.ShowPanelRight(this);
					}
					racePanel.Tag = "1";
				}
				else
				{
					activePanel = "";
					racePanel.Visible = false;
					racePanel.Tag = "0";
				}
			}
			else if (!raceAltPanel.Visible)
			{
				activePanel = "4";
				if (rightSidePanels.IndexOf("|4|") == -1)
				{
					AppHelper.ShowPanelLeft(this);
				}
				else
				{
					AppHelper.ShowPanelRight(this);
				}
				raceAltPanel.Tag = "1";
			}
			else
			{
				activePanel = "";
				raceAltPanel.Visible = false;
				raceAltPanel.Tag = "0";
			}
			AppHelper.RestoreLayout(this ,Size.Width ,Size.Height);
			// activePanel is "4" only when this call has just opened a panel, so the list is
			// refreshed only on opening. The result rows are cleared first unless czt is set.
			if (activePanel == "4")
			{
				if (!czt)
				{
					resultTable.Rows.Clear();
				}
				RefreshRaceList("");
			}
		}

		/// <summary>
		/// Same open/close pattern as the outline toggle, for code "5". InspirationTitle decides
		/// whether the book is initialised, and an empty InspirationMainPanel decides whether its
		/// contents are built.
		/// </summary>
		void ToggleInspirationPanel(object sender, EventArgs args)
		{
			if (AppHelper.CheckLogin(this))
			{
				if (!InspirationListPanel.Visible)
				{
					if (InspirationTitle == "")
					{
						AppHelper.InitInspirationBook(this);
					}
					if (InspirationMainPanel.Controls.Count < 1)
					{
						BuildInspirationPanel(InspirationMainPanel);
					}
					activePanel = "5";
					if (rightSidePanels.IndexOf("|5|") == -1)
					{
						AppHelper.ShowPanelLeft(this);
					}
					else
					{
						AppHelper.ShowPanelRight(this);
					}
					InspirationListPanel.Tag = "1";
				}
				else
				{
					activePanel = "";
					InspirationListPanel.Visible = false;
					InspirationListPanel.Tag = "0";
				}
				AppHelper.RestoreLayout(this ,Size.Width ,Size.Height);
				InspirationListPanel.Focus();
			}
		}

		/// <summary>
		/// Same pattern for code "7". The people book is initialised while PeopleTitle is empty,
		/// and the list is built while peopleListPanel has no controls.
		/// </summary>
		void TogglePeoplePanel(object sender, EventArgs args)
		{
			if (AppHelper.CheckLogin(this))
			{
				if (!peoplePanel.Visible)
				{
					if (PeopleTitle == "")
					{
						AppHelper.InitPeopleBook(this);
					}
					if (peopleListPanel.Controls.Count < 1)
					{
						this.BuildPeoplePanel(peopleListPanel);
					}
					activePanel = "7";
					if (rightSidePanels.IndexOf("|7|") == -1)
					{
						AppHelper.ShowPanelLeft(this);
					}
					else
					{
						AppHelper.ShowPanelRight(this);
					}
					peoplePanel.Tag = "1";
				}
				else
				{
					activePanel = "";
					peoplePanel.Visible = false;
					peoplePanel.Tag = "0";
				}
				AppHelper.RestoreLayout(this ,Size.Width ,Size.Height);
				peoplePanel.Focus();
			}
		}

		/// <summary>
		/// Code "6". It has no lazy initialisation and no focus call, and only the panel is shown
		/// or hidden.
		/// </summary>
		void ToggleMaterialsPanel(object sender, EventArgs args)
		{
			if (AppHelper.CheckLogin(this))
			{
				if (!materialsPanel.Visible)
				{
					activePanel = "6";
					if (rightSidePanels.IndexOf("|6|") == -1)
					{
						AppHelper.ShowPanelLeft(this);
					}
					else
					{
						AppHelper.ShowPanelRight(this);
					}
					materialsPanel.Tag = "1";
				}
				else
				{
					activePanel = "";
					materialsPanel.Visible = false;
					materialsPanel.Tag = "0";
				}
				AppHelper.RestoreLayout(this ,Size.Width ,Size.Height);
			}
		}

		/// <summary>
		/// Code "8". Before opening, the reading text is loaded at most once per "0" marker.
		/// </summary>
		void ToggleReadingPanel(object sender, EventArgs args)
		{
			if (AppHelper.CheckLogin(this))
			{
				if (!readingPanel.Visible)
				{
					// A readingText Tag of "0" marks the text as not loaded. Setting it to "1"
					// before the call stops later openings from loading readingFile again. With an
					// empty readingFile, nothing is loaded and the marker stays "0".
					if (readingText.Tag as string == "0" && readingFile != "")
					{
						readingText.Tag = "1";
						AppHelper.ShowReadingText(this ,readingFile);
					}
					activePanel = "8";
					if (rightSidePanels.IndexOf("|8|") == -1)
					{
						AppHelper.ShowPanelLeft(this);
					}
					else
					{
						AppHelper.ShowPanelRight(this);
					}
					readingPanel.Tag = "1";
				}
				else
				{
					activePanel = "";
					readingPanel.Visible = false;
					// Closing also hides cgj, cpz and cpy along with the panel. Opening does not
					// show them again here.
					cgj.Visible = false;
					cpz.Visible = false;
					cpy.Visible = false;
					readingPanel.Tag = "0";
				}
				AppHelper.RestoreLayout(this ,Size.Width ,Size.Height);
			}
		}

		/// <summary>
		/// Code "9". The timeline book is initialised while timelineFile is empty, and the contents
		/// are built while TimelineMainPanel has no controls.
		/// </summary>
		void ToggleTimelinePanel(object sender, EventArgs args)
		{
			if (AppHelper.CheckLogin(this))
			{
				if (!TimelineListPanel.Visible)
				{
					if (timelineFile == "")
					{
						AppHelper.InitTimelineBook(this);
					}
					if (TimelineMainPanel.Controls.Count < 1)
					{
						this.BuildTimelinePanel(TimelineMainPanel);
					}
					activePanel = "9";
					if (rightSidePanels.IndexOf("|9|") == -1)
					{
						AppHelper.ShowPanelLeft(this);
					}
					else
					{
						AppHelper.ShowPanelRight(this);
					}
					TimelineListPanel.Tag = "1";
				}
				else
				{
					activePanel = "";
					TimelineListPanel.Visible = false;
					TimelineListPanel.Tag = "0";
				}
				AppHelper.RestoreLayout(this ,Size.Width ,Size.Height);
				TimelineListPanel.Focus();
			}
		}

		/// <summary>
		/// Each Highlight handler colours its own tab red and sets all eight other tabs
		/// transparent, so only one tab is ever highlighted, even if a Clear handler was missed.
		/// The tip then appears beside the tab, on the side facing away from the panel's edge.
		/// </summary>
		void HighlightChaptersTab(object sender, EventArgs args)
		{
			chaptersTab.BackColor = Color.Red;
			draftsTab.BackColor = Color.Transparent;
			outlineTab.BackColor = Color.Transparent;
			raceTab.BackColor = Color.Transparent;
			inspirationTab.BackColor = Color.Transparent;
			materialsTab.BackColor = Color.Transparent;
			peopleTab.BackColor = Color.Transparent;
			readingTab.BackColor = Color.Transparent;
			timelineTab.BackColor = Color.Transparent;
			// When the panel for code "1" is on the left, the tip is placed 2 pixels right of the
			// tab, vertically at the tab's middle.
			if (rightSidePanels.IndexOf("|1|") == -1)
			{
				AppHelper.ShowTabTip(this ,"文稿中的章节" ,new Point(chaptersTab.Location.X + chaptersTab.Width + 2 ,chaptersTab.Location.Y + chaptersTab.Height / 2));
			}
			else
			{
				// The text is assigned before tabTipLabel.Width is read, so that the width
				// reflects the new tip rather than the previous one, provided the label sizes
				// itself to its text. Example: a tab at X 700 and a label 90 wide give a tip at X
				// 700 - 90 - 2 = 608.
				tabTipLabel.Text = "文稿中的章节";
				AppHelper.ShowTabTip(this ,"文稿中的章节" ,new Point(chaptersTab.Location.X - tabTipLabel.Width - 2 ,chaptersTab.Location.Y + chaptersTab.Height / 2));
			}
		}

		/// <summary>
		/// Each Clear handler resets only its own tab and hides the tip through HideTabTip.
		/// </summary>
		void ClearChaptersHighlight(object sender, EventArgs args)
		{
			chaptersTab.BackColor = Color.Transparent;
			HideTabTip(sender ,args);
		}

		/// <summary>
		/// Same as the chapters highlight, keyed to code "2".
		/// </summary>
		void HighlightDraftsTab(object sender, EventArgs args)
		{
			draftsTab.BackColor = Color.Red;
			chaptersTab.BackColor = Color.Transparent;
			outlineTab.BackColor = Color.Transparent;
			raceTab.BackColor = Color.Transparent;
			inspirationTab.BackColor = Color.Transparent;
			materialsTab.BackColor = Color.Transparent;
			peopleTab.BackColor = Color.Transparent;
			readingTab.BackColor = Color.Transparent;
			timelineTab.BackColor = Color.Transparent;
			if (rightSidePanels.IndexOf("|2|") == -1)
			{
				AppHelper.ShowTabTip(this ,"文稿箱" ,new Point(draftsTab.Location.X + draftsTab.Width + 2 ,draftsTab.Location.Y + draftsTab.Height / 2));
			}
			else
			{
				tabTipLabel.Text = "文稿箱";
				AppHelper.ShowTabTip(this ,"文稿箱" ,new Point(draftsTab.Location.X - tabTipLabel.Width - 2 ,draftsTab.Location.Y + draftsTab.Height / 2));
			}
		}

		void ClearDraftsHighlight(object sender, EventArgs args)
		{
			draftsTab.BackColor = Color.Transparent;
			HideTabTip(sender ,args);
		}

		/// <summary>
		/// Same pattern, keyed to code "6".
		/// </summary>
		void HighlightMaterialsTab(object sender, EventArgs args)
		{
			materialsTab.BackColor = Color.Red;
			chaptersTab.BackColor = Color.Transparent;
			draftsTab.BackColor = Color.Transparent;
			raceTab.BackColor = Color.Transparent;
			inspirationTab.BackColor = Color.Transparent;
			outlineTab.BackColor = Color.Transparent;
			peopleTab.BackColor = Color.Transparent;
			readingTab.BackColor = Color.Transparent;
			timelineTab.BackColor = Color.Transparent;
			if (rightSidePanels.IndexOf("|6|") == -1)
			{
				AppHelper.ShowTabTip(this ,"资料箱" ,new Point(materialsTab.Location.X + materialsTab.Width + 2 ,materialsTab.Location.Y + materialsTab.Height / 2));
			}
			else
			{
				tabTipLabel.Text = "资料箱";
				AppHelper.ShowTabTip(this ,"资料箱" ,new Point(materialsTab.Location.X - tabTipLabel.Width - 2 ,materialsTab.Location.Y + materialsTab.Height / 2));
			}
		}

		void ClearMaterialsHighlight(object sender, EventArgs args)
		{
			materialsTab.BackColor = Color.Transparent;
			HideTabTip(sender ,args);
		}

		/// <summary>
		/// Same pattern, keyed to code "8".
		/// </summary>
		void HighlightReadingTab(object sender, EventArgs args)
		{
			readingTab.BackColor = Color.Red;
			chaptersTab.BackColor = Color.Transparent;
			draftsTab.BackColor = Color.Transparent;
			raceTab.BackColor = Color.Transparent;
			inspirationTab.BackColor = Color.Transparent;
			outlineTab.BackColor = Color.Transparent;
			peopleTab.BackColor = Color.Transparent;
			materialsTab.BackColor = Color.Transparent;
			timelineTab.BackColor = Color.Transparent;
			if (rightSidePanels.IndexOf("|8|") == -1)
			{
				AppHelper.ShowTabTip(this ,"打开资料（仅浏览不能编辑）" ,new Point(readingTab.Location.X + readingTab.Width + 2 ,readingTab.Location.Y + readingTab.Height / 2));
			}
			else
			{
				tabTipLabel.Text = "打开资料（仅浏览不能编辑）";
				AppHelper.ShowTabTip(this ,"打开资料（仅浏览不能编辑）" ,new Point(readingTab.Location.X - tabTipLabel.Width - 2 ,readingTab.Location.Y + readingTab.Height / 2));
			}
		}

		void ClearReadingHighlight(object sender, EventArgs args)
		{
			readingTab.BackColor = Color.Transparent;
			HideTabTip(sender ,args);
		}

		/// <summary>
		/// Same pattern, keyed to code "9".
		/// </summary>
		void HighlightTimelineTab(object sender, EventArgs args)
		{
			timelineTab.BackColor = Color.Red;
			readingTab.BackColor = Color.Transparent;
			chaptersTab.BackColor = Color.Transparent;
			draftsTab.BackColor = Color.Transparent;
			raceTab.BackColor = Color.Transparent;
			inspirationTab.BackColor = Color.Transparent;
			outlineTab.BackColor = Color.Transparent;
			peopleTab.BackColor = Color.Transparent;
			materialsTab.BackColor = Color.Transparent;
			if (rightSidePanels.IndexOf("|9|") == -1)
			{
				AppHelper.ShowTabTip(this ,"故事时间线" ,new Point(timelineTab.Location.X + timelineTab.Width + 2 ,timelineTab.Location.Y + timelineTab.Height / 2));
			}
			else
			{
				tabTipLabel.Text = "故事时间线";
				AppHelper.ShowTabTip(this ,"故事时间线" ,new Point(timelineTab.Location.X - tabTipLabel.Width - 2 ,timelineTab.Location.Y + timelineTab.Height / 2));
			}
		}

		void ClearTimelineHighlight(object sender, EventArgs args)
		{
			timelineTab.BackColor = Color.Transparent;
			HideTabTip(sender ,args);
		}

		/// <summary>
		/// Same pattern, keyed to code "3".
		/// </summary>
		void HighlightOutlineTab(object sender, EventArgs args)
		{
			outlineTab.BackColor = Color.Red;
			chaptersTab.BackColor = Color.Transparent;
			draftsTab.BackColor = Color.Transparent;
			raceTab.BackColor = Color.Transparent;
			inspirationTab.BackColor = Color.Transparent;
			materialsTab.BackColor = Color.Transparent;
			peopleTab.BackColor = Color.Transparent;
			readingTab.BackColor = Color.Transparent;
			timelineTab.BackColor = Color.Transparent;
			if (rightSidePanels.IndexOf("|3|") == -1)
			{
				AppHelper.ShowTabTip(this ,"浏览章节细纲" ,new Point(outlineTab.Location.X + outlineTab.Width + 2 ,outlineTab.Location.Y + outlineTab.Height / 2));
			}
			else
			{
				tabTipLabel.Text = "浏览章节细纲";
				AppHelper.ShowTabTip(this ,"浏览章节细纲" ,new Point(outlineTab.Location.X - tabTipLabel.Width - 2 ,outlineTab.Location.Y + outlineTab.Height / 2));
			}
		}

		void ClearOutlineHighlight(object sender, EventArgs args)
		{
			outlineTab.BackColor = Color.Transparent;
			HideTabTip(sender ,args);
		}

		/// <summary>
		/// Same pattern, keyed to code "4".
		/// </summary>
		void HighlightRaceTab(object sender, EventArgs args)
		{
			raceTab.BackColor = Color.Red;
			draftsTab.BackColor = Color.Transparent;
			outlineTab.BackColor = Color.Transparent;
			chaptersTab.BackColor = Color.Transparent;
			inspirationTab.BackColor = Color.Transparent;
			materialsTab.BackColor = Color.Transparent;
			peopleTab.BackColor = Color.Transparent;
			readingTab.BackColor = Color.Transparent;
			timelineTab.BackColor = Color.Transparent;
			if (rightSidePanels.IndexOf("|4|") == -1)
			{
				AppHelper.ShowTabTip(this ,"万丈拼字楼" ,new Point(raceTab.Location.X + raceTab.Width + 2 ,raceTab.Location.Y + raceTab.Height / 2));
			}
			else
			{
				tabTipLabel.Text = "万丈拼字楼";
				AppHelper.ShowTabTip(this ,"万丈拼字楼" ,new Point(raceTab.Location.X - tabTipLabel.Width - 2 ,raceTab.Location.Y + raceTab.Height / 2));
			}
		}

		void ClearRaceHighlight(object sender, EventArgs args)
		{
			raceTab.BackColor = Color.Transparent;
			HideTabTip(sender ,args);
		}


		/// <summary>
		/// Shows the shared dialog at the mouse, set up for the plan-add action.
		/// </summary>
		void ShowPlanPopup(object sender, EventArgs args)
		{
			Point point = PointToClient(Control.MousePosition);
			// Clamps the dialog so that it stays inside the form. Example: a form 800 wide, a
			// dialog 300 wide and a mouse at X 600 give 600 + 300 > 800, so X becomes 800 - 300 =
			// 500. Below that, the mouse position is used as is. The same expression is repeated
			// in every mouse-placed popup below.
			DialogPanel.Location = new Point((point.X + DialogPanel.Width > Size.Width) ? (Size.Width - DialogPanel.Width) : point.X ,(point.Y + DialogPanel.Height > Size.Height) ? (Size.Height - DialogPanel.Height) : point.Y);
			// The key in dialogTitleLabel.Tag is what tells the uses of this single dialog apart.
			// Each popup writes a different key.
			dialogTitleLabel.Tag = "pinzi_plan_add";
			dialogTitleLabel.Text = "挖坑";
			dialogPromptLabel.Text = "字数：";
			// A czj of "0" is stored as "1"; any other value is passed through unchanged.
			dialogHintLabel.Tag = ((czj == "0") ? "1" : czj);
			dialogHintLabel.Text = "输入明天进坑字数";
			dialogInput.Text = "";
			DialogPanel.Visible = true;
			DialogPanel.BringToFront();
		}

		/// <summary>
		/// After a login check, shows the dialog for renaming the army. The current armyName is
		/// shown as the hint.
		/// </summary>
		void ShowRenameArmyPopup(object sender, EventArgs args)
		{
			if (AppHelper.CheckLogin(this))
			{
				Point point = PointToClient(Control.MousePosition);
				DialogPanel.Location = new Point((point.X + DialogPanel.Width > Size.Width) ? (Size.Width - DialogPanel.Width) : point.X ,(point.Y + DialogPanel.Height > Size.Height) ? (Size.Height - DialogPanel.Height) : point.Y);
				dialogTitleLabel.Tag = "edit_army_nicheng";
				dialogTitleLabel.Text = "修改战队名称";
				dialogPromptLabel.Text = "名称：";
				dialogHintLabel.Tag = "";
				dialogHintLabel.Text = armyName;
				dialogInput.Text = "";
				DialogPanel.Visible = true;
				DialogPanel.BringToFront();
			}
		}

		/// <summary>
		/// Two conditions must hold: a coin check of 100000, then armyId equal to currentFile. If
		/// the coins suffice but the ids differ, nothing happens and no message appears.
		/// </summary>
		void ShowLockArmyPopup(object sender, EventArgs args)
		{
			if (!AppHelper.HasEnoughCoins(this ,100000))
			{
				AppHelper.ShowStatus(this ,"对不起，您的财富不足 " + 100000 + " 金币，不能锁定战队，欲了解您的财产状况，请右键“统计”菜单");
			}
			else if (armyId == currentFile)
			{
				Point point = PointToClient(Control.MousePosition);
				DialogPanel.Location = new Point((point.X + DialogPanel.Width > Size.Width) ? (Size.Width - DialogPanel.Width) : point.X ,(point.Y + DialogPanel.Height > Size.Height) ? (Size.Height - DialogPanel.Height) : point.Y);
				dialogTitleLabel.Tag = "pinzi_army_lock";
				dialogTitleLabel.Text = "锁定战队";
				dialogPromptLabel.Text = "密码：";
				dialogHintLabel.Tag = "";
				dialogHintLabel.Text = "设置战队锁定密码";
				dialogInput.Text = "";
				DialogPanel.Visible = true;
				DialogPanel.BringToFront();
			}
		}

		/// <summary>
		/// Sends an unlock request under the same coin and id conditions as locking. It shows no
		/// dialog.
		/// </summary>
		void UnlockArmyRequest(object sender, EventArgs args)
		{
			if (!AppHelper.HasEnoughCoins(this ,100000))
			{
				AppHelper.ShowStatus(this ,"对不起，您的财富不足 " + 100000 + " 金币，不能解除战队锁定，欲了解您的财产状况，请右键“统计”菜单");
			}
			else if (armyId == currentFile)
			{
				// The request array keeps a fixed layout of six entries: the command key, the army
				// id and name, userId, currentFile and a trailing "0". The disband and house
				// requests use the same layout.
				string[] argument = new string[6]
				{
					"pinzi_army_Nolock" ,armyId ,armyName ,userId ,currentFile ,"0"
				};
				AppHelper.Send(this ,argument);
			}
		}

		/// <summary>
		/// Asks for confirmation first and then checks the id. A mismatch reaches ShowNotCaptain,
		/// unlike lock and unlock, which say nothing.
		/// </summary>
		void DisbandArmyRequest(object sender, EventArgs args)
		{
			if (MessageBox.Show("您确定要解散战队吗？" ,"确认 - 大神码字" ,MessageBoxButtons.YesNo ,MessageBoxIcon.Question ,MessageBoxDefaultButton.Button1) == DialogResult.No)
			{
				return;
			}
			if (armyId == currentFile)
			{
				string[] argument = new string[6]
				{
					"pinzi_army_del" ,armyId ,armyName ,userId ,currentFile ,"0"
				};
				AppHelper.Send(this ,argument);
			}
			else
			{
				AppHelper.ShowNotCaptain(this);
			}
		}

		/// <summary>
		/// Opens the search-army dialog with no login or coin check.
		/// </summary>
		void ShowSearchArmyPopup(object sender, EventArgs args)
		{
			Point point = PointToClient(Control.MousePosition);
			DialogPanel.Location = new Point((point.X + DialogPanel.Width > Size.Width) ? (Size.Width - DialogPanel.Width) : point.X ,(point.Y + DialogPanel.Height > Size.Height) ? (Size.Height - DialogPanel.Height) : point.Y);
			dialogTitleLabel.Tag = "pinzi_sou_armyname";
			dialogTitleLabel.Text = "搜索战队";
			dialogPromptLabel.Text = "名称：";
			dialogHintLabel.Tag = "";
			dialogHintLabel.Text = "输入想要搜索的战队";
			dialogInput.Text = "";
			DialogPanel.Visible = true;
			DialogPanel.BringToFront();
		}

		/// <summary>
		/// Two sequential gates apply. The first is a word total: writtenWords plus cse must reach
		/// 350000. For example, 300000 + 20000 = 320000 fails, and the message reports the 30000
		/// still needed. The second is a coin check of 1000000. Either failure shows a status
		/// message and returns before the dialog is touched.
		/// </summary>
		void ShowCreateArmyPopup(object sender, EventArgs args)
		{
			if (writtenWords + cse < 350000)
			{
				AppHelper.ShowStatus(this ,"蓝钻级别以上才可建立战队，还需" + (350000 - writtenWords - cse) + "字，加油！");
				return;
			}
			if (!AppHelper.HasEnoughCoins(this ,1000000))
			{
				AppHelper.ShowStatus(this ,"对不起，您的财富不足 " + 1000000 + " 金币，不能建立战队，欲了解您的财产状况，请右键“统计”菜单");
				return;
			}
			Point point = PointToClient(Control.MousePosition);
			DialogPanel.Location = new Point((point.X + DialogPanel.Width > Size.Width) ? (Size.Width - DialogPanel.Width) : point.X ,(point.Y + DialogPanel.Height > Size.Height) ? (Size.Height - DialogPanel.Height) : point.Y);
			dialogTitleLabel.Tag = "add_army_name";
			dialogTitleLabel.Text = "新建拼字战队";
			dialogPromptLabel.Text = "名称：";
			dialogHintLabel.Tag = "";
			dialogHintLabel.Text = "输入战队名称";
			dialogInput.Text = "";
			DialogPanel.Visible = true;
			DialogPanel.BringToFront();
		}

		/// <summary>
		/// Renames the house after a login check. The current houseName is shown as the hint.
		/// </summary>
		void ShowRenameHousePopup(object sender, EventArgs args)
		{
			if (AppHelper.CheckLogin(this))
			{
				Point point = PointToClient(Control.MousePosition);
				DialogPanel.Location = new Point((point.X + DialogPanel.Width > Size.Width) ? (Size.Width - DialogPanel.Width) : point.X ,(point.Y + DialogPanel.Height > Size.Height) ? (Size.Height - DialogPanel.Height) : point.Y);
				dialogTitleLabel.Tag = "edit_house_nicheng";
				dialogTitleLabel.Text = "修改房间名称";
				dialogPromptLabel.Text = "名称：";
				dialogHintLabel.Tag = "";
				dialogHintLabel.Text = houseName;
				dialogInput.Text = "";
				DialogPanel.Visible = true;
				DialogPanel.BringToFront();
			}
		}

		/// <summary>
		/// Confirmation, then an id check. A mismatch reaches ShowNotHouseOwner.
		/// </summary>
		void DemolishHouseRequest(object sender, EventArgs args)
		{
			if (MessageBox.Show("您确定要拆除房间吗？" ,"确认 - 大神码字" ,MessageBoxButtons.YesNo ,MessageBoxIcon.Question ,MessageBoxDefaultButton.Button1) == DialogResult.No)
			{
				return;
			}
			if (houseId == currentFile)
			{
				string[] argument = new string[6]
				{
					"pinzi_house_del" ,houseId ,houseName ,userId ,currentFile ,"0"
				};
				AppHelper.Send(this ,argument);
			}
			else
			{
				AppHelper.ShowNotHouseOwner(this);
			}
		}

		/// <summary>
		/// Unlike the army version, it has no coin check, and a mismatched id does nothing.
		/// </summary>
		void UnlockHouseRequest(object sender, EventArgs args)
		{
			if (houseId == currentFile)
			{
				string[] argument = new string[6]
				{
					"pinzi_house_Nolock" ,houseId ,houseName ,userId ,currentFile ,"0"
				};
				AppHelper.Send(this ,argument);
			}
		}

		/// <summary>
		/// Same structure as locking the army: a coin check of 100000, then the id check, with
		/// nothing happening on a mismatch.
		/// </summary>
		void ShowLockHousePopup(object sender, EventArgs args)
		{
			if (!AppHelper.HasEnoughCoins(this ,100000))
			{
				AppHelper.ShowStatus(this ,"对不起，您的财富不足 " + 100000 + " 金币，不能锁定房间，欲了解您的财产状况，请右键“统计”菜单");
			}
			else if (houseId == currentFile)
			{
				Point point = PointToClient(Control.MousePosition);
				DialogPanel.Location = new Point((point.X + DialogPanel.Width > Size.Width) ? (Size.Width - DialogPanel.Width) : point.X ,(point.Y + DialogPanel.Height > Size.Height) ? (Size.Height - DialogPanel.Height) : point.Y);
				dialogTitleLabel.Tag = "pinzi_house_lock";
				dialogTitleLabel.Text = "锁定房间";
				dialogPromptLabel.Text = "密码：";
				dialogHintLabel.Tag = "";
				dialogHintLabel.Text = "设置房间锁定密码";
				dialogInput.Text = "";
				DialogPanel.Visible = true;
				DialogPanel.BringToFront();
			}
		}

		void ShowSearchHousePopup(object sender, EventArgs args)
		{
			// The 200000-coin check is skipped entirely when tooltipText is "2".
			if (!(tooltipText == "2") && !AppHelper.HasEnoughCoins(this ,200000))
			{
				AppHelper.ShowStatus(this ,"对不起，您的财富不足 " + 200000 + " 金币，不能使用搜索，欲了解您的财产状况，请右键“统计”菜单");
				return;
			}
			Point point = PointToClient(Control.MousePosition);
			DialogPanel.Location = new Point((point.X + DialogPanel.Width > Size.Width) ? (Size.Width - DialogPanel.Width) : point.X ,(point.Y + DialogPanel.Height > Size.Height) ? (Size.Height - DialogPanel.Height) : point.Y);
			dialogTitleLabel.Tag = "pinzi_sou_housename";
			dialogTitleLabel.Text = "搜索房间";
			dialogPromptLabel.Text = "名称：";
			dialogHintLabel.Tag = "";
			dialogHintLabel.Text = "输入想要搜索的房间";
			dialogInput.Text = "";
			DialogPanel.Visible = true;
			DialogPanel.BringToFront();
		}

		/// <summary>
		/// Only a 1000000-coin check applies here; there is no word total, unlike creating an army.
		/// </summary>
		void ShowCreateHousePopup(object sender, EventArgs args)
		{
			if (!AppHelper.HasEnoughCoins(this ,1000000))
			{
				AppHelper.ShowStatus(this ,"对不起，您的财富不足 " + 1000000 + " 金币，不能建立房间，欲了解您的财产状况，请右键“统计”菜单");
				return;
			}
			Point point = PointToClient(Control.MousePosition);
			DialogPanel.Location = new Point((point.X + DialogPanel.Width > Size.Width) ? (Size.Width - DialogPanel.Width) : point.X ,(point.Y + DialogPanel.Height > Size.Height) ? (Size.Height - DialogPanel.Height) : point.Y);
			dialogTitleLabel.Tag = "add_house_name";
			dialogTitleLabel.Text = "新建拼字房间";
			dialogPromptLabel.Text = "名称：";
			dialogHintLabel.Tag = "";
			dialogHintLabel.Text = "输入房间名称";
			dialogInput.Text = "";
			DialogPanel.Visible = true;
			DialogPanel.BringToFront();
		}

		void FocusRaceTopBar(object sender, EventArgs args)
		{
			raceTopBar.Focus();
		}

		void FocusRaceAltTopBar(object sender, EventArgs args)
		{
			raceAltTopBar.Focus();
		}

		/// <summary>
		/// Each call creates a new ToolWindow and overwrites the toolWindow field. Making the main
		/// form its owner keeps the tool window above the main form, and TopMost follows KeepOnTop.
		/// </summary>
		void OpenToolWindow(object sender, EventArgs args)
		{
			if (AppHelper.CheckLogin(this))
			{
				toolWindow = new ToolWindow(this);
				toolWindow.Owner = this;
				toolWindow.TopMost = KeepOnTop;
				toolWindow.Show();
				if (toolWindow.IsHandleCreated)
				{
					// PopupHandles is a comma-terminated list of window handles. A handle is
					// appended only if it has been created.
					PopupHandles = PopupHandles + toolWindow.Handle.ToString() + ",";
				}
			}
		}

		/// <summary>
		/// Same flow as the tool window, using the secondaryWindow2 field.
		/// </summary>
		void OpenSecondaryWindow2(object sender, EventArgs args)
		{
			if (AppHelper.CheckLogin(this))
			{
				secondaryWindow2 = new SecondaryWindow(this);
				secondaryWindow2.Owner = this;
				secondaryWindow2.TopMost = KeepOnTop;
				secondaryWindow2.Show();
				if (secondaryWindow2.IsHandleCreated)
				{
					PopupHandles = PopupHandles + secondaryWindow2.Handle.ToString() + ",";
				}
			}
		}

		/// <summary>
		/// Requires both CheckLogin and CheckLevel("5").
		/// </summary>
		void ShowTodayTargetPopup(object sender, EventArgs args)
		{
			if (AppHelper.CheckLogin(this) && CheckLevel("5"))
			{
				// Caps targetNumber at 9 before it is used as an index into circledNumbers.
				if (targetNumber > 9)
				{
					targetNumber = 9;
				}
				// Unlike the other popups, this one is placed from the screen size rather than the
				// mouse: centred horizontally and a quarter of the way down.
				DialogPanel.Location = new Point((ScreenWidth - DialogPanel.Width) / 2 ,(ScreenHeight - DialogPanel.Height) / 4);
				dialogTitleLabel.Tag = "set_todayTarget";
				dialogTitleLabel.Text = "小目标";
				dialogPromptLabel.Text = "字数：";
				dialogHintLabel.Tag = "";
				dialogHintLabel.Text = "设置第" + circledNumbers[targetNumber] + "个小目标字数";
				dialogInput.Text = "";
				DialogPanel.Visible = true;
				DialogPanel.BringToFront();
			}
		}

		/// <summary>
		/// Switches between lockMode "6" and "" through SetLightsMode. Any other lockMode is
		/// refused with a status message.
		/// </summary>
		void ToggleLightsMode(object sender, EventArgs args)
		{
			if (!(lockMode == "") && !(lockMode == "6"))
			{
				AppHelper.ShowStatus(this ,"");
				return;
			}
			if (lockMode == "6")
			{
				lightsLabel.Text = "关灯";
				lightsMenuItem.Text = "关灯";
				raceLightsLabel.Text = "关灯";
				materialsLightsLabel.Text = "关灯";
				// DoEvents handles pending window messages, so the relabelled controls repaint
				// before SetLightsMode runs.
				Application.DoEvents();
				SetLightsMode("");
				return;
			}
			lightsLabel.Text = "开灯";
			lightsMenuItem.Text = "开灯";
			raceLightsLabel.Text = "开灯";
			materialsLightsLabel.Text = "开灯";
			Application.DoEvents();
			// csm, cso, csn and csp are zeroed only on the way into mode "6", not on the way out.
			csm = 0;
			csn = 0;
			cso = 0;
			csp = 0;
			SetLightsMode("6");
		}

		/// <summary>
		/// Flips nightMode and passes a level of 100 or 0 to SetNightLevel. The label shows the
		/// mode that a click would switch to next.
		/// </summary>
		void ToggleDayNightMode(object sender, EventArgs args)
		{
			if (!nightMode)
			{
				nightMode = true;
				dayNightLabel.Text = "白天";
				AppHelper.SetNightLevel(this ,100);
			}
			else
			{
				nightMode = false;
				dayNightLabel.Text = "夜晚";
				AppHelper.SetNightLevel(this ,0);
			}
		}

		/// <summary>
		/// Passes PreviewForm an ArrayList holding this form first and a query-style string second,
		/// built from dan and currentFile. Any exception, including one from the login check, goes
		/// to LogError instead of propagating.
		/// </summary>
		void OpenUrlWindow(object sender, EventArgs args)
		{
			try
			{
				if (AppHelper.CheckLogin(this))
				{
					System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
					arrayList.Add(this);
					arrayList.Add("" + dan + "&time=" + currentFile);
					helpWindow = new PreviewForm(arrayList);
					helpWindow.Owner = this;
					helpWindow.TopMost = KeepOnTop;
					helpWindow.Show();
					if (helpWindow.IsHandleCreated)
					{
						PopupHandles = PopupHandles + helpWindow.Handle.ToString() + ",";
					}
				}
			}
			catch (Exception error)
			{
				AppHelper.LogError(this ,error.ToString());
			}
		}

		/// <summary>
		/// The cast means this handler may only be attached to DocumentView controls. Focusing the
		/// editor also hides suggestList.
		/// </summary>
		void FocusEditorAndHideSuggest(object sender, EventArgs args)
		{
			((DocumentView)sender).Focus();
			suggestList.Visible = false;
		}

		/// <summary>
		/// Stores the sender's SelectionStart in caretPosition.
		/// </summary>
		void RememberCaretPosition(object sender, EventArgs args)
		{
			caretPosition = ((DocumentView)sender).SelectionStart;
		}

		/// <summary>
		/// Runs when the document changes, unless SuppressMainTextSync is set.
		/// </summary>
		void ApplyPendingFont(object sender, EventArgs args)
		{
			if (!SuppressMainTextSync)
			{
				// isLoaded is a one-shot flag. The first change after it is set applies
				// displayFont to the selection, and the flag is cleared before the attempt, so a
				// failure is not retried. Any exception from setting the font is swallowed.
				if (isLoaded)
				{
					isLoaded = false;
					try
					{
						((DocumentView)sender).SelectionFont = displayFont;
					}
					catch
					{
					}
				}
				// The chained assignment sets cqt, cqu and documentChanged all to true on every
				// change that is not suppressed.
				cqu = (cqt = (documentChanged = true));
			}
		}

		/// <summary>
		/// Shows the word count of the selection near the mouse, but only when the text length has
		/// not changed since the previous event, which separates a pure selection change from an
		/// edit. An event that changes the length only records the new length, so no count appears
		/// for it.
		/// </summary>
		void UpdateSelectionTooltip(object sender, EventArgs args)
		{
			if (lastTextLength == ((DocumentView)sender).TextLength)
			{
				if (czc == "")
				{
					if (((DocumentView)sender).SelectedText == "")
					{
						ReplaceHint.Visible = false;
						return;
					}
					// The tip sits 10 pixels right of and below the mouse and is brought to the
					// front. It is shown only while czc is empty.
					ReplaceHint.Text = AppHelper.CountWords(this ,((DocumentView)sender).SelectedText).ToString();
					ReplaceHint.Location = new Point(PointToClient(Control.MousePosition).X + 10 ,PointToClient(Control.MousePosition).Y + 10);
					ReplaceHint.Visible = true;
					ReplaceHint.BringToFront();
				}
			}
			else
			{
				lastTextLength = ((DocumentView)sender).TextLength;
			}
		}

		/// <summary>
		/// Stores the caret in searchPosition, so the next find, find-previous or replace starts
		/// from where the user clicked.
		/// </summary>
		void RememberSearchStart(object sender, EventArgs args)
		{
			searchPosition = ((DocumentView)sender).SelectionStart;
		}

		/// <summary>
		/// Searches forward from searchPosition in the document returned by GetSearchDocument.
		/// Empty search text only shows a status.
		/// </summary>
		void FindNextMatch(object sender, EventArgs args)
		{
			DocumentView view = AppHelper.GetSearchDocument(this);
			view.Focus();
			string text = findBox.Text;
			if (text == "")
			{
				AppHelper.ShowStatus(this ,"");
				return;
			}
			// A position at or past the end is reset to 0. If the previous match ended the text,
			// the next press therefore starts again from the top of the same document.
			if (searchPosition < 0 || searchPosition >= view.Text.Length)
			{
				searchPosition = 0;
			}
			searchPosition = view.Text.IndexOf(text ,searchPosition);
			if (searchPosition >= 0)
			{
				view.Select(searchPosition ,text.Length);
				ReplaceHint.Visible = false;
				// Moving past the whole match makes repeated presses return successive
				// non-overlapping matches. For example, a match of length 3 at 40 leaves 43.
				searchPosition = searchPosition + text.Length;
				return;
			}
			// When MainDocument is visible, a miss ends the search: the position is left at the
			// last index and the miss is reported.
			if (MainDocument.Visible)
			{
				searchPosition = view.TextLength - 1;
				AppHelper.ShowStatus(this ,"已经到文末，找不到" + text);
				return;
			}
			// Otherwise the next part is shown and searched from 0 by a recursive call. The
			// recursion stops only on a match or once MainDocument is visible.
			SwitchDocumentPart(nextPartLabel ,new EventArgs());
			searchPosition = 0;
			FindNextMatch(sender ,args);
		}

		/// <summary>
		/// Searches backward with LastIndexOf, starting at searchPosition and moving toward the
		/// start.
		/// </summary>
		void FindPreviousMatch(object sender, EventArgs args)
		{
			DocumentView view = AppHelper.GetSearchDocument(this);
			view.Focus();
			string text = findBox.Text;
			if (text == "")
			{
				AppHelper.ShowStatus(this ,"");
				return;
			}
			if (searchPosition < 0 || searchPosition >= view.Text.Length)
			{
				// An out-of-range start, including the -1 left after a match at index 0, becomes
				// the last index, so the next press wraps to the end of the current document.
				searchPosition = view.TextLength - 1;
			}
			searchPosition = view.Text.LastIndexOf(text ,searchPosition);
			if (searchPosition >= 0)
			{
				view.Select(searchPosition ,text.Length);
				ReplaceHint.Visible = false;
				// Stepping to one before the match start makes the next press find an earlier
				// match. For example, a match at 20 leaves 19.
				searchPosition = searchPosition - 1;
				return;
			}
			// A backward miss moves into SecondaryDocument only while it is hidden and its label
			// is visible, and then searches it from its end. Otherwise the position is set to 0
			// and the miss is reported.
			if (!SecondaryDocument.Visible && SecondaryViewLabel.Visible)
			{
				SwitchDocumentPart(SecondaryViewLabel ,new EventArgs());
				searchPosition = SecondaryDocument.TextLength - 1;
				FindPreviousMatch(sender ,args);
				return;
			}
			searchPosition = 0;
			AppHelper.ShowStatus(this ,"已经到开头，找不到" + text);
		}

		/// <summary>
		/// Replaces the current selection only if it equals the search text exactly, then finds the
		/// next match. A first press on a fresh search therefore just finds.
		/// </summary>
		void ReplaceAndFindNext(object sender, EventArgs args)
		{
			DocumentView view = AppHelper.GetSearchDocument(this);
			view.Focus();
			string text = findBox.Text;
			if (text == "")
			{
				AppHelper.ShowStatus(this ,"");
			}
			else
			{
				string text2 = replaceWithBox.Text;
				if (view.SelectedText == text)
				{
					ActionLog += "|zhantie_sousuo_replace";
					view.SelectedText = text2;
					// Corrects for the length change, since searchPosition already points just
					// past the old match. Example: "ab" selected at 10 leaves 12; replacing it
					// with "xyz" moves the end to 13, and 12 + (3 - 2) = 13.
					searchPosition += text2.Length - text.Length;
				}
				if (searchPosition < 0 || searchPosition >= view.TextLength)
				{
					searchPosition = 0;
				}
				searchPosition = view.Text.IndexOf(text ,searchPosition);
				if (searchPosition >= 0)
				{
					view.Select(searchPosition ,text.Length);
					ReplaceHint.Visible = false;
					searchPosition = searchPosition + text.Length;
				}
				else if (MainDocument.Visible)
				{
					searchPosition = view.TextLength - 1;
					AppHelper.ShowStatus(this ,"已经到文末，找不到" + text);
				}
				else
				{
					// After switching parts, the search continues through FindNextMatch, so no
					// replacement happens in the new part on this press.
					SwitchDocumentPart(nextPartLabel ,new EventArgs());
					searchPosition = 0;
					FindNextMatch(sender ,args);
				}
				// RecordHistory runs on every call with non-empty search text, whether or not
				// anything was replaced or found.
				AppHelper.RecordHistory(this ,1);
			}
		}
	}
}
