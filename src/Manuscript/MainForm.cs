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
		void LoadSelectedFolder(object e, EventArgs k)
		{
			if (!System.IO.Directory.Exists(cxa))
			{
				AppHelper.ShowStatus(this ,"");
			}
			else if (rightTree.SelectedNode == null)
			{
				AppHelper.ShowStatus(this ,"");
			}
			else
			{
				string text = rightTree.SelectedNode.Name;
				if (rightTree.SelectedNode.Tag.ToString() == "File")
				{
					rightTree.SelectedNode = rightTree.SelectedNode.Parent;
				}
				if (rightTree.SelectedNode.Tag.ToString().IndexOf("Directory") >= 0)
				{
					rightTree.SelectedNode.Nodes.Clear();
					AppHelper.FillFolderTree(rightTree.SelectedNode.Name ,rightTree.SelectedNode ,this ,1);
					TreeNode treeNode = AppHelper.FindNode(this ,rightTree.SelectedNode ,text);
					if (treeNode != null)
					{
						rightTree.SelectedNode = treeNode;
					}
				}
			}
		}

		void ToggleChaptersPanel(object e, EventArgs k)
		{
			if (AppHelper.CheckLogin(this))
			{
				if (!bmo.Visible)
				{
					if (cwx == "")
					{
						AppHelper.InitOutlineBook(this);
					}
					if (cfd.Controls.Count < 1)
					{
						BuildOutlinePanel(cfd);
					}
					cxc = "3";
					if (cys.IndexOf("|3|") == -1)
					{
						AppHelper.ShowPanelLeft(this);
					}
					else
					{
						AppHelper.ShowPanelRight(this);
					}
					bmo.Tag = "1";
				}
				else
				{
					cxc = "";
					bmo.Visible = false;
					bmo.Tag = "0";
				}
				AppHelper.RestoreLayout(this ,Size.Width ,Size.Height);
				bmo.Focus();
			}
		}

		void FocusNotesBox(object e, EventArgs k)
		{
			bre.Focus();
		}

		void FocusClipBox(object e, EventArgs k)
		{
			clc.Focus();
		}

		void FocusSideBox(object e, EventArgs k)
		{
			bmj.Focus();
		}

		void FocusCiuBox(object e, EventArgs k)
		{
			ciu.Focus();
		}

		void FocusCbdBox(object e, EventArgs k)
		{
			cbd.Focus();
		}

		void FocusCkwBox(object e, EventArgs k)
		{
			ckw.Focus();
		}

		void FocusBynBox(object e, EventArgs k)
		{
			byn.Focus();
		}

		void FocusCigBox(object e, EventArgs k)
		{
			cig.Focus();
		}

		void ToggleNavigationPanel(object e, EventArgs k)
		{
			if (cyr == "")
			{
				if (!bmi.Visible)
				{
					cxc = "4";
					if (cys.IndexOf("|4|") == -1)
					{
						AppHelper.ShowPanelLeft(this);
					}
					else
					{
						AppHelper.ShowPanelRight(this);
					}
					bmi.Tag = "1";
				}
				else
				{
					cxc = "";
					bmi.Visible = false;
					bmi.Tag = "0";
				}
			}
			else if (!chi.Visible)
			{
				cxc = "4";
				if (cys.IndexOf("|4|") == -1)
				{
					AppHelper.ShowPanelLeft(this);
				}
				else
				{
					AppHelper.ShowPanelRight(this);
				}
				chi.Tag = "1";
			}
			else
			{
				cxc = "";
				chi.Visible = false;
				chi.Tag = "0";
			}
			AppHelper.RestoreLayout(this ,Size.Width ,Size.Height);
			if (cxc == "4")
			{
				if (!czt)
				{
					resultTable.Rows.Clear();
				}
				RefreshRaceList("");
			}
		}

		void ToggleMembersPanel(object e, EventArgs k)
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
					cxc = "5";
					if (cys.IndexOf("|5|") == -1)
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
					cxc = "";
					InspirationListPanel.Visible = false;
					InspirationListPanel.Tag = "0";
				}
				AppHelper.RestoreLayout(this ,Size.Width ,Size.Height);
				InspirationListPanel.Focus();
			}
		}

		void ToggleReferencePanel(object e, EventArgs k)
		{
			if (AppHelper.CheckLogin(this))
			{
				if (!bzq.Visible)
				{
					if (PeopleTitle == "")
					{
						AppHelper.InitPeopleBook(this);
					}
					if (peopleListPanel.Controls.Count < 1)
					{
						this.BuildPeoplePanel(peopleListPanel);
					}
					cxc = "7";
					if (cys.IndexOf("|7|") == -1)
					{
						AppHelper.ShowPanelLeft(this);
					}
					else
					{
						AppHelper.ShowPanelRight(this);
					}
					bzq.Tag = "1";
				}
				else
				{
					cxc = "";
					bzq.Visible = false;
					bzq.Tag = "0";
				}
				AppHelper.RestoreLayout(this ,Size.Width ,Size.Height);
				bzq.Focus();
			}
		}

		void ToggleStatsPanel(object e, EventArgs k)
		{
			if (AppHelper.CheckLogin(this))
			{
				if (!brl.Visible)
				{
					cxc = "6";
					if (cys.IndexOf("|6|") == -1)
					{
						AppHelper.ShowPanelLeft(this);
					}
					else
					{
						AppHelper.ShowPanelRight(this);
					}
					brl.Tag = "1";
				}
				else
				{
					cxc = "";
					brl.Visible = false;
					brl.Tag = "0";
				}
				AppHelper.RestoreLayout(this ,Size.Width ,Size.Height);
			}
		}

		void ToggleCharacterPanel(object e, EventArgs k)
		{
			if (AppHelper.CheckLogin(this))
			{
				if (!cge.Visible)
				{
					if (cgh.Tag as string == "0" && cwu != "")
					{
						cgh.Tag = "1";
						AppHelper.ShowReadingText(this ,cwu);
					}
					cxc = "8";
					if (cys.IndexOf("|8|") == -1)
					{
						AppHelper.ShowPanelLeft(this);
					}
					else
					{
						AppHelper.ShowPanelRight(this);
					}
					cge.Tag = "1";
				}
				else
				{
					cxc = "";
					cge.Visible = false;
					cgj.Visible = false;
					cpz.Visible = false;
					cpy.Visible = false;
					cge.Tag = "0";
				}
				AppHelper.RestoreLayout(this ,Size.Width ,Size.Height);
			}
		}

		void ToggleNotesPanel(object e, EventArgs k)
		{
			if (AppHelper.CheckLogin(this))
			{
				if (!TimelineListPanel.Visible)
				{
					if (cwy == "")
					{
						AppHelper.InitTimelineBook(this);
					}
					if (TimelineMainPanel.Controls.Count < 1)
					{
						this.BuildTimelinePanel(TimelineMainPanel);
					}
					cxc = "9";
					if (cys.IndexOf("|9|") == -1)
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
					cxc = "";
					TimelineListPanel.Visible = false;
					TimelineListPanel.Tag = "0";
				}
				AppHelper.RestoreLayout(this ,Size.Width ,Size.Height);
				TimelineListPanel.Focus();
			}
		}

		void HighlightChaptersTab(object e, EventArgs k)
		{
			bny.BackColor = Color.Red;
			bnx.BackColor = Color.Transparent;
			bnw.BackColor = Color.Transparent;
			bnv.BackColor = Color.Transparent;
			bpj.BackColor = Color.Transparent;
			brn.BackColor = Color.Transparent;
			buc.BackColor = Color.Transparent;
			cgk.BackColor = Color.Transparent;
			coz.BackColor = Color.Transparent;
			if (cys.IndexOf("|1|") == -1)
			{
				AppHelper.ShowTabTip(this ,"文稿中的章节" ,new Point(bny.Location.X + bny.Width + 2 ,bny.Location.Y + bny.Height / 2));
			}
			else
			{
				bnz.Text = "文稿中的章节";
				AppHelper.ShowTabTip(this ,"文稿中的章节" ,new Point(bny.Location.X - bnz.Width - 2 ,bny.Location.Y + bny.Height / 2));
			}
		}

		void ClearChaptersHighlight(object e, EventArgs k)
		{
			bny.BackColor = Color.Transparent;
			HideTabTip(e ,k);
		}

		void HighlightDraftsTab(object e, EventArgs k)
		{
			bnx.BackColor = Color.Red;
			bny.BackColor = Color.Transparent;
			bnw.BackColor = Color.Transparent;
			bnv.BackColor = Color.Transparent;
			bpj.BackColor = Color.Transparent;
			brn.BackColor = Color.Transparent;
			buc.BackColor = Color.Transparent;
			cgk.BackColor = Color.Transparent;
			coz.BackColor = Color.Transparent;
			if (cys.IndexOf("|2|") == -1)
			{
				AppHelper.ShowTabTip(this ,"文稿箱" ,new Point(bnx.Location.X + bnx.Width + 2 ,bnx.Location.Y + bnx.Height / 2));
			}
			else
			{
				bnz.Text = "文稿箱";
				AppHelper.ShowTabTip(this ,"文稿箱" ,new Point(bnx.Location.X - bnz.Width - 2 ,bnx.Location.Y + bnx.Height / 2));
			}
		}

		void ClearDraftsHighlight(object e, EventArgs k)
		{
			bnx.BackColor = Color.Transparent;
			HideTabTip(e ,k);
		}

		void HighlightMaterialsTab(object e, EventArgs k)
		{
			brn.BackColor = Color.Red;
			bny.BackColor = Color.Transparent;
			bnx.BackColor = Color.Transparent;
			bnv.BackColor = Color.Transparent;
			bpj.BackColor = Color.Transparent;
			bnw.BackColor = Color.Transparent;
			buc.BackColor = Color.Transparent;
			cgk.BackColor = Color.Transparent;
			coz.BackColor = Color.Transparent;
			if (cys.IndexOf("|6|") == -1)
			{
				AppHelper.ShowTabTip(this ,"资料箱" ,new Point(brn.Location.X + brn.Width + 2 ,brn.Location.Y + brn.Height / 2));
			}
			else
			{
				bnz.Text = "资料箱";
				AppHelper.ShowTabTip(this ,"资料箱" ,new Point(brn.Location.X - bnz.Width - 2 ,brn.Location.Y + brn.Height / 2));
			}
		}

		void ClearMaterialsHighlight(object e, EventArgs k)
		{
			brn.BackColor = Color.Transparent;
			HideTabTip(e ,k);
		}

		void HighlightOpenNotesTab(object e, EventArgs k)
		{
			cgk.BackColor = Color.Red;
			bny.BackColor = Color.Transparent;
			bnx.BackColor = Color.Transparent;
			bnv.BackColor = Color.Transparent;
			bpj.BackColor = Color.Transparent;
			bnw.BackColor = Color.Transparent;
			buc.BackColor = Color.Transparent;
			brn.BackColor = Color.Transparent;
			coz.BackColor = Color.Transparent;
			if (cys.IndexOf("|8|") == -1)
			{
				AppHelper.ShowTabTip(this ,"打开资料（仅浏览不能编辑）" ,new Point(cgk.Location.X + cgk.Width + 2 ,cgk.Location.Y + cgk.Height / 2));
			}
			else
			{
				bnz.Text = "打开资料（仅浏览不能编辑）";
				AppHelper.ShowTabTip(this ,"打开资料（仅浏览不能编辑）" ,new Point(cgk.Location.X - bnz.Width - 2 ,cgk.Location.Y + cgk.Height / 2));
			}
		}

		void ClearOpenNotesHighlight(object e, EventArgs k)
		{
			cgk.BackColor = Color.Transparent;
			HideTabTip(e ,k);
		}

		void HighlightTimelineTab(object e, EventArgs k)
		{
			coz.BackColor = Color.Red;
			cgk.BackColor = Color.Transparent;
			bny.BackColor = Color.Transparent;
			bnx.BackColor = Color.Transparent;
			bnv.BackColor = Color.Transparent;
			bpj.BackColor = Color.Transparent;
			bnw.BackColor = Color.Transparent;
			buc.BackColor = Color.Transparent;
			brn.BackColor = Color.Transparent;
			if (cys.IndexOf("|9|") == -1)
			{
				AppHelper.ShowTabTip(this ,"故事时间线" ,new Point(coz.Location.X + coz.Width + 2 ,coz.Location.Y + coz.Height / 2));
			}
			else
			{
				bnz.Text = "故事时间线";
				AppHelper.ShowTabTip(this ,"故事时间线" ,new Point(coz.Location.X - bnz.Width - 2 ,coz.Location.Y + coz.Height / 2));
			}
		}

		void ClearTimelineHighlight(object e, EventArgs k)
		{
			coz.BackColor = Color.Transparent;
			HideTabTip(e ,k);
		}

		void HighlightOutlineTab(object e, EventArgs k)
		{
			bnw.BackColor = Color.Red;
			bny.BackColor = Color.Transparent;
			bnx.BackColor = Color.Transparent;
			bnv.BackColor = Color.Transparent;
			bpj.BackColor = Color.Transparent;
			brn.BackColor = Color.Transparent;
			buc.BackColor = Color.Transparent;
			cgk.BackColor = Color.Transparent;
			coz.BackColor = Color.Transparent;
			if (cys.IndexOf("|3|") == -1)
			{
				AppHelper.ShowTabTip(this ,"浏览章节细纲" ,new Point(bnw.Location.X + bnw.Width + 2 ,bnw.Location.Y + bnw.Height / 2));
			}
			else
			{
				bnz.Text = "浏览章节细纲";
				AppHelper.ShowTabTip(this ,"浏览章节细纲" ,new Point(bnw.Location.X - bnz.Width - 2 ,bnw.Location.Y + bnw.Height / 2));
			}
		}

		void ClearOutlineHighlight(object e, EventArgs k)
		{
			bnw.BackColor = Color.Transparent;
			HideTabTip(e ,k);
		}

		void HighlightPinyinTab(object e, EventArgs k)
		{
			bnv.BackColor = Color.Red;
			bnx.BackColor = Color.Transparent;
			bnw.BackColor = Color.Transparent;
			bny.BackColor = Color.Transparent;
			bpj.BackColor = Color.Transparent;
			brn.BackColor = Color.Transparent;
			buc.BackColor = Color.Transparent;
			cgk.BackColor = Color.Transparent;
			coz.BackColor = Color.Transparent;
			if (cys.IndexOf("|4|") == -1)
			{
				AppHelper.ShowTabTip(this ,"万丈拼字楼" ,new Point(bnv.Location.X + bnv.Width + 2 ,bnv.Location.Y + bnv.Height / 2));
			}
			else
			{
				bnz.Text = "万丈拼字楼";
				AppHelper.ShowTabTip(this ,"万丈拼字楼" ,new Point(bnv.Location.X - bnz.Width - 2 ,bnv.Location.Y + bnv.Height / 2));
			}
		}

		void ClearPinyinHighlight(object e, EventArgs k)
		{
			bnv.BackColor = Color.Transparent;
			HideTabTip(e ,k);
		}


		void ShowPlanPopup(object e, EventArgs k)
		{
			Point point = PointToClient(Control.MousePosition);
			DialogPanel.Location = new Point((point.X + DialogPanel.Width > Size.Width) ? (Size.Width - DialogPanel.Width) : point.X ,(point.Y + DialogPanel.Height > Size.Height) ? (Size.Height - DialogPanel.Height) : point.Y);
			dialogTitleLabel.Tag = "pinzi_plan_add";
			dialogTitleLabel.Text = "挖坑";
			dialogPromptLabel.Text = "字数：";
			dialogTextBox.Tag = ((czj == "0") ? "1" : czj);
			dialogTextBox.Text = "输入明天进坑字数";
			dialogInput.Text = "";
			DialogPanel.Visible = true;
			DialogPanel.BringToFront();
		}

		void ShowRenameArmyPopup(object e, EventArgs k)
		{
			if (AppHelper.CheckLogin(this))
			{
				Point point = PointToClient(Control.MousePosition);
				DialogPanel.Location = new Point((point.X + DialogPanel.Width > Size.Width) ? (Size.Width - DialogPanel.Width) : point.X ,(point.Y + DialogPanel.Height > Size.Height) ? (Size.Height - DialogPanel.Height) : point.Y);
				dialogTitleLabel.Tag = "edit_army_nicheng";
				dialogTitleLabel.Text = "修改战队名称";
				dialogPromptLabel.Text = "名称：";
				dialogTextBox.Tag = "";
				dialogTextBox.Text = armyName;
				dialogInput.Text = "";
				DialogPanel.Visible = true;
				DialogPanel.BringToFront();
			}
		}

		void ShowLockArmyPopup(object e, EventArgs k)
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
				dialogTextBox.Tag = "";
				dialogTextBox.Text = "设置战队锁定密码";
				dialogInput.Text = "";
				DialogPanel.Visible = true;
				DialogPanel.BringToFront();
			}
		}

		void UnlockArmyRequest(object e, EventArgs k)
		{
			if (!AppHelper.HasEnoughCoins(this ,100000))
			{
				AppHelper.ShowStatus(this ,"对不起，您的财富不足 " + 100000 + " 金币，不能解除战队锁定，欲了解您的财产状况，请右键“统计”菜单");
			}
			else if (armyId == currentFile)
			{
				string[] argument = new string[6]
				{
					"pinzi_army_Nolock" ,armyId ,armyName ,userId ,currentFile ,"0"
				};
				AppHelper.Send(this ,argument);
			}
		}

		void DisbandArmyRequest(object e, EventArgs k)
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

		void ShowSearchArmyPopup(object e, EventArgs k)
		{
			Point point = PointToClient(Control.MousePosition);
			DialogPanel.Location = new Point((point.X + DialogPanel.Width > Size.Width) ? (Size.Width - DialogPanel.Width) : point.X ,(point.Y + DialogPanel.Height > Size.Height) ? (Size.Height - DialogPanel.Height) : point.Y);
			dialogTitleLabel.Tag = "pinzi_sou_armyname";
			dialogTitleLabel.Text = "搜索战队";
			dialogPromptLabel.Text = "名称：";
			dialogTextBox.Tag = "";
			dialogTextBox.Text = "输入想要搜索的战队";
			dialogInput.Text = "";
			DialogPanel.Visible = true;
			DialogPanel.BringToFront();
		}

		void ShowCreateArmyPopup(object e, EventArgs k)
		{
			if (csh + cse < 350000)
			{
				AppHelper.ShowStatus(this ,"蓝钻级别以上才可建立战队，还需" + (350000 - csh - cse) + "字，加油！");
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
			dialogTextBox.Tag = "";
			dialogTextBox.Text = "输入战队名称";
			dialogInput.Text = "";
			DialogPanel.Visible = true;
			DialogPanel.BringToFront();
		}

		void ShowRenameHousePopup(object e, EventArgs k)
		{
			if (AppHelper.CheckLogin(this))
			{
				Point point = PointToClient(Control.MousePosition);
				DialogPanel.Location = new Point((point.X + DialogPanel.Width > Size.Width) ? (Size.Width - DialogPanel.Width) : point.X ,(point.Y + DialogPanel.Height > Size.Height) ? (Size.Height - DialogPanel.Height) : point.Y);
				dialogTitleLabel.Tag = "edit_house_nicheng";
				dialogTitleLabel.Text = "修改房间名称";
				dialogPromptLabel.Text = "名称：";
				dialogTextBox.Tag = "";
				dialogTextBox.Text = houseName;
				dialogInput.Text = "";
				DialogPanel.Visible = true;
				DialogPanel.BringToFront();
			}
		}

		void DemolishHouseRequest(object e, EventArgs k)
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

		void UnlockHouseRequest(object e, EventArgs k)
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

		void ShowLockHousePopup(object e, EventArgs k)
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
				dialogTextBox.Tag = "";
				dialogTextBox.Text = "设置房间锁定密码";
				dialogInput.Text = "";
				DialogPanel.Visible = true;
				DialogPanel.BringToFront();
			}
		}

		void ShowSearchHousePopup(object e, EventArgs k)
		{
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
			dialogTextBox.Tag = "";
			dialogTextBox.Text = "输入想要搜索的房间";
			dialogInput.Text = "";
			DialogPanel.Visible = true;
			DialogPanel.BringToFront();
		}

		void ShowCreateHousePopup(object e, EventArgs k)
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
			dialogTextBox.Tag = "";
			dialogTextBox.Text = "输入房间名称";
			dialogInput.Text = "";
			DialogPanel.Visible = true;
			DialogPanel.BringToFront();
		}

		void FocusSearchInputBox(object e, EventArgs k)
		{
			bsb.Focus();
		}

		void FocusCommandBox(object e, EventArgs k)
		{
			ckh.Focus();
		}

		void OpenToolWindow(object e, EventArgs k)
		{
			if (AppHelper.CheckLogin(this))
			{
				ddb = new ToolWindow(this);
				ddb.Owner = (Form)this;
				ddb.TopMost = KeepOnTop;
				ddb.Show();
				if (ddb.IsHandleCreated)
				{
					PopupHandles = PopupHandles + ddb.Handle.ToString() + ",";
				}
			}
		}

		void OpenSecondaryWindow2(object e, EventArgs k)
		{
			if (AppHelper.CheckLogin(this))
			{
				ddf = new SecondaryWindow(this);
				ddf.Owner = (Form)this;
				ddf.TopMost = KeepOnTop;
				ddf.Show();
				if (ddf.IsHandleCreated)
				{
					PopupHandles = PopupHandles + ddf.Handle.ToString() + ",";
				}
			}
		}

		void ShowTodayTargetPopup(object e, EventArgs k)
		{
			if (AppHelper.CheckLogin(this) && CheckLevel("5"))
			{
				if (ddx > 9)
				{
					ddx = 9;
				}
				DialogPanel.Location = new Point((ScreenWidth - DialogPanel.Width) / 2 ,(ScreenHeight - DialogPanel.Height) / 4);
				dialogTitleLabel.Tag = "set_todayTarget";
				dialogTitleLabel.Text = "小目标";
				dialogPromptLabel.Text = "字数：";
				dialogTextBox.Tag = "";
				dialogTextBox.Text = "设置第" + lastArguments[ddx] + "个小目标字数";
				dialogInput.Text = "";
				DialogPanel.Visible = true;
				DialogPanel.BringToFront();
			}
		}

		void ToggleLightsMode(object e, EventArgs k)
		{
			if (!(csj == "") && !(csj == "6"))
			{
				AppHelper.ShowStatus(this ,"");
				return;
			}
			if (csj == "6")
			{
				bxz.Text = "关灯";
				bmp.Text = "关灯";
				chh.Text = "关灯";
				cck.Text = "关灯";
				Application.DoEvents();
				SetLightsMode("");
				return;
			}
			bxz.Text = "开灯";
			bmp.Text = "开灯";
			chh.Text = "开灯";
			cck.Text = "开灯";
			Application.DoEvents();
			csm = 0;
			csn = 0;
			cso = 0;
			csp = 0;
			SetLightsMode("6");
		}

		void ToggleDayNightMode(object e, EventArgs k)
		{
			if (!isPaused)
			{
				isPaused = true;
				cmw.Text = "白天";
				AppHelper.SetNightLevel(this ,100);
			}
			else
			{
				isPaused = false;
				cmw.Text = "夜晚";
				AppHelper.SetNightLevel(this ,0);
			}
		}

		void OpenUrlWindow(object e, EventArgs k)
		{
			try
			{
				if (AppHelper.CheckLogin(this))
				{
					System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
					arrayList.Add(this);
					arrayList.Add("" + dan + "&time=" + currentFile);
					dcs = new PreviewForm(arrayList);
					dcs.Owner = (Form)this;
					dcs.TopMost = KeepOnTop;
					dcs.Show();
					if (dcs.IsHandleCreated)
					{
						PopupHandles = PopupHandles + dcs.Handle.ToString() + ",";
					}
				}
			}
			catch (Exception error)
			{
				AppHelper.LogError(this ,error.ToString());
			}
		}

		void FocusEditorAndHideSuggest(object e, EventArgs k)
		{
			((DocumentView)e).Focus();
			bsz.Visible = false;
		}

		void RememberCaretPosition(object e, EventArgs k)
		{
			cvd = ((DocumentView)e).SelectionStart;
		}

		void ApplyPendingFont(object e, EventArgs k)
		{
			if (!SuppressMainTextSync)
			{
				if (isLoaded)
				{
					isLoaded = false;
					try
					{
						((DocumentView)e).SelectionFont = displayFont;
					}
					catch
					{
					}
				}
				cqu = (cqt = (startWithWindows = true));
			}
		}

		void UpdateSelectionTooltip(object e, EventArgs k)
		{
			if (dec == ((DocumentView)e).TextLength)
			{
				if (czc == "")
				{
					if (((DocumentView)e).SelectedText == "")
					{
						ReplaceHint.Visible = false;
						return;
					}
					ReplaceHint.Text = AppHelper.CountWords(this ,((DocumentView)e).SelectedText).ToString();
					ReplaceHint.Location = new Point(PointToClient(Control.MousePosition).X + 10 ,PointToClient(Control.MousePosition).Y + 10);
					ReplaceHint.Visible = true;
					ReplaceHint.BringToFront();
				}
			}
			else
			{
				dec = ((DocumentView)e).TextLength;
			}
		}

		void RememberSearchStart(object e, EventArgs k)
		{
			cvk = ((DocumentView)e).SelectionStart;
		}

		void FindNextMatch(object e, EventArgs k)
		{
			DocumentView view = AppHelper.GetSearchDocument(this);
			view.Focus();
			string text = findBox.Text;
			if (text == "")
			{
				AppHelper.ShowStatus(this ,"");
				return;
			}
			if (cvk < 0 || cvk >= view.Text.Length)
			{
				cvk = 0;
			}
			cvk = view.Text.IndexOf(text ,cvk);
			if (cvk >= 0)
			{
				view.Select(cvk ,text.Length);
				ReplaceHint.Visible = false;
				cvk = cvk + text.Length;
				return;
			}
			if (MainDocument.Visible)
			{
				cvk = view.TextLength - 1;
				AppHelper.ShowStatus(this ,"已经到文末，找不到" + text);
				return;
			}
			SwitchDocumentPart(bvv ,new EventArgs());
			cvk = 0;
			FindNextMatch(e ,k);
		}

		void FindPreviousMatch(object e, EventArgs k)
		{
			DocumentView view = AppHelper.GetSearchDocument(this);
			view.Focus();
			string text = findBox.Text;
			if (text == "")
			{
				AppHelper.ShowStatus(this ,"");
				return;
			}
			if (cvk < 0 || cvk >= view.Text.Length)
			{
				cvk = view.TextLength - 1;
			}
			cvk = view.Text.LastIndexOf(text ,cvk);
			if (cvk >= 0)
			{
				view.Select(cvk ,text.Length);
				ReplaceHint.Visible = false;
				cvk = cvk - 1;
				return;
			}
			if (!SecondaryDocument.Visible && SecondaryViewLabel.Visible)
			{
				SwitchDocumentPart(SecondaryViewLabel ,new EventArgs());
				cvk = SecondaryDocument.TextLength - 1;
				FindPreviousMatch(e ,k);
				return;
			}
			cvk = 0;
			AppHelper.ShowStatus(this ,"已经到开头，找不到" + text);
		}

		void ReplaceAndFindNext(object e, EventArgs k)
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
					cvk += text2.Length - text.Length;
				}
				if (cvk < 0 || cvk >= view.TextLength)
				{
					cvk = 0;
				}
				cvk = view.Text.IndexOf(text ,cvk);
				if (cvk >= 0)
				{
					view.Select(cvk ,text.Length);
					ReplaceHint.Visible = false;
					cvk = cvk + text.Length;
				}
				else if (MainDocument.Visible)
				{
					cvk = view.TextLength - 1;
					AppHelper.ShowStatus(this ,"已经到文末，找不到" + text);
				}
				else
				{
					SwitchDocumentPart(bvv ,new EventArgs());
					cvk = 0;
					FindNextMatch(e ,k);
				}
				AppHelper.RecordHistory(this ,1);
			}
		}
	}
}
