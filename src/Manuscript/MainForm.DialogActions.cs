using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using Manuscript2;

namespace Manuscript
{
    sealed partial class MainForm : Form
    {
        private void OnActionButtonClick(object e, EventArgs k)
        {
            DialogPanel.Visible = false;
            if (dialogInput.Text.IndexOfAny(AppHelper.GetInvalidChars(Storage)) >= 0)
            {
                AppHelper.ShowStatus(this, "不能输入" + AppHelper.GetInvalidCharsText(Storage) + "等特殊字符");
                dialogInput.Text = AppHelper.RemoveInvalidChars(Storage, dialogInput.Text);
            }
            else
            {
                string _text1, _keyName, _oldXYName;
                string[] _edit;
                if ((dialogTitleLabel.Tag as string) == "set_leftpinzi_nicheng")
                {
                    if (!AppHelper.HasEnoughCoins(this, 100000))
                    {
                        AppHelper.ShowStatus(this, "对不起，您的财富不足 " + 100000 + " 金币，不能备注好友昵称，欲了解您的财产状况，请右键“统计”菜单");
                        return;
                    }
                    #region 
                    _text1 = dialogHintLabel.Tag.ToString();
                    if (!(_text1 == ""))
                    {
                        try
                        {
                            if (dialogInput.Text == "") friendNicknames[_text1] = "";
                            else if (friendNicknames.ContainsKey(_text1)) friendNicknames[_text1] = dialogInput.Text.Length > 6 ? dialogInput.Text.Substring(0, 6) : dialogInput.Text;
                            else friendNicknames.Add(_text1, dialogInput.Text.Length > 6 ? dialogInput.Text.Substring(0, 6) : dialogInput.Text);
                        }
                        catch
                        {
                        }
                        _oldXYName = "";

                        try
                        {
                            foreach (string _key in friendNicknames.Keys)
                            {
                                _keyName = _key;
                                if (friendNicknames[_keyName] != "")
                                    _oldXYName = _oldXYName + _keyName + ":" + friendNicknames[_keyName] + "|";
                            }
                        }
                        catch
                        {
                        }

                        AppHelper.WriteSetting(Storage, "ppp", "qa", _oldXYName);
                        AddCoins(-10, DateTime.Now.ToString("HH:mm:ss") + " 备注好友昵称消耗100000金币，");
                        RefreshRaceList("");
                    }
                    #endregion
                }
                else if ((dialogTitleLabel.Tag as string) == "set_leftopenfolder_name")
                {
                    if (dialogInput.Text == "")
                    {
                        AppHelper.ShowStatus(this, dialogPromptLabel.Text + "不能为空！");
                        return;
                    }
                    #region
                    string _ath;
                    string _edit1;
                    _ath = dialogHintLabel.Tag.ToString();
                    _edit1 = dialogInput.Text;
                    AppHelper.RenameOpenFolder(_edit1, _ath, this);
                    #endregion
                }
                else if ((dialogTitleLabel.Tag as string) == "set_todayTarget")
                {
                    if (!AppHelper.CheckLogin(this))
                    {
                        return;
                    }
                    if (!CheckLevel("5"))
                    {
                        return;
                    }
                    if (dialogInput.Text == "")
                    {
                        AppHelper.ShowStatus(this, dialogPromptLabel.Text + "不能为空！");
                        return;
                    }
                    #region
                    int _int3;
                    _int3 = 0;
                    if (!int.TryParse(AppHelper.NormalizeNumber(this, dialogInput.Text), out _int3))
                    {
                        AppHelper.ShowStatus(this, "");
                        return;
                    }
                    if (_int3 > 5000 && System.Windows.Forms.MessageBox.Show("小目标已经大于5000字，你确定设定此小目标？", "确认 - 大神码字", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                    {
                        return;
                    }
                    dailyTarget = _int3;
                    dailyTargetDone = 0;
                    StartProgress(5);
                    AppHelper.UpdateTargetView(this, 1);
                    AppHelper.ShowTip(this, "小目标已经设定，完成目标将奖励" + (dailyTarget * 10).ToString() + "金币，加油", false);
                    #endregion
                }
                else if ((dialogTitleLabel.Tag as string) == "edit_nicheng")
                {
                    EditNickname(dialogInput.Text);
                }
                else if ((dialogTitleLabel.Tag as string) == "pinzi_sou_name")
                {
                    if (!inRoom)
                    {
                        #region
                        searchKey = "seach1_" + dialogInput.Text.Trim();
                        listPageIndex = 0;
                        userListPanel.Visible = false;
                        userListPanel.Controls.Clear();
                        userListPanel.Visible = true;
                        RefreshRaceList("");
                        #endregion
                    }
                    else
                        AppHelper.ShowStatus(this, "");
                }
                else if ((dialogTitleLabel.Tag as string) == "pinzi_sou_armyname")
                {
                    #region
                    searchKey = "seach2_" + dialogInput.Text.Trim();
                    listPageIndex = 0;
                    armyListPanel.Visible = false;
                    armyListPanel.Controls.Clear();
                    armyListPanel.Visible = true;
                    RefreshRaceList("");
                    #endregion
                }
                else if ((dialogTitleLabel.Tag as string) == "pinzi_sou_housename")
                {
                    #region
                    searchKey = "seach3_" + dialogInput.Text.Trim();
                    listPageIndex = 0;
                    houseListPanel.Visible = false;
                    houseListPanel.Controls.Clear();
                    houseListPanel.Visible = true;
                    RefreshRaceList("");
                    #endregion
                }
                else if ((dialogTitleLabel.Tag as string) == "edit_army_nicheng")
                {
                    AppHelper.EditArmyNickname(dialogInput.Text, this);
                }
                else if ((dialogTitleLabel.Tag as string) == "edit_house_nicheng")
                {
                    AppHelper.EditHouseNickname(dialogInput.Text, this);
                }
                else if ((dialogTitleLabel.Tag as string) == "set_leftpinzi_dashang")
                {
                    if (!AppHelper.CheckLogin(this))
                    {
                        return;
                    }
                    if (dialogInput.Text == "")
                    {
                        AppHelper.ShowStatus(this, dialogPromptLabel.Text + "不能为空！");
                        return;
                    }
                    #region
                    int _int4, _int13, _int14;
                    _int4 = 0;
                    if (!int.TryParse(AppHelper.NormalizeNumber(this, dialogInput.Text), out _int4))
                    {
                        AppHelper.ShowStatus(this, "");
                        return;
                    }
                    if (_int4 < 100000)
                    {
                        AppHelper.ShowStatus(this, "");
                        return;
                    }

                    _int13 = todayRewardTotal;
                    _int13 = _int13 + _int4;

                    _int14 = 0;
                    if (_int13 > 20000000)
                    {
                        AppHelper.ShowStatus(this, "");
                        return;
                    }
                    else if (_int13 > 10000000) _int14 = _int4;
                    else if (_int13 > 5000000) _int14 = (int)(_int4 * (0.5));
                    else if (_int13 > 4000000) _int14 = (int)(_int4 * (0.4));
                    else if (_int13 > 3000000) _int14 = (int)(_int4 * (0.3));
                    else if (_int13 > 2000000) _int14 = (int)(_int4 * (0.2));
                    if (_int13 > 2000000 && System.Windows.Forms.MessageBox.Show("日打赏金额大于200万将扣税，本次打赏将扣税" + _int14 + "金币，您确认继续打赏吗？", "确认打赏", System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.No)
                    {
                        return;
                    }
                    if (!AppHelper.HasEnoughCoins(this, _int4 + _int14))
                    {
                        AppHelper.ShowStatus(this, "");
                        return;
                    }
                    _text1 = dialogHintLabel.Tag.ToString();
                    if (!(_text1 == "") && _int4 > 0)
                    {
                        string _bookName;
                        string _edit5;
                        _bookName = dialogHintLabel.Text;
                        _edit5 = "pinzi_dashang_" + _int4.ToString() + "_" + _bookName;
                        _edit = new string[] { _edit5, currentFile, "dashang_" + _int4.ToString(), _text1, userId, "" };
                        AppHelper.Send(this, _edit);
                    }
                    #endregion
                }
                else if ((dialogTitleLabel.Tag as string) == "set_people_sousuo")
                {
                    string temp = dialogInput.Text.Trim();
                    if (temp == "")
                    {
                        AppHelper.ShowStatus(this, dialogPromptLabel.Text + "不能为空！");
                        return;
                    }

                    int _int17 = peopleListPanel.Controls.Count;
                    for (int i = 0; i < _int17; i++)
                    {
                        try
                        {
                            Panel btnPanel1 = (Panel)peopleListPanel.Controls[i];
                            int _int18 = btnPanel1.Controls.Count;
                            for (int j = 0; j < _int18; j++)
                            {
                                Label label64 = (Label)btnPanel1.Controls[j];
                                if (label64.Text.IndexOf(temp) >= 0)
                                    label64.BackColor = Color.Red;
                                else
                                    label64.BackColor = Color.Transparent;
                            }
                        }
                        catch { }
                    }
                    AddCoins(-20, DateTime.Now.ToString("HH:mm:ss") + " 搜索“" + temp + "”人物花费200000金币，");
                }
                else if ((dialogTitleLabel.Tag as string) == "add_army_name")
                {
                    if (dialogInput.Text == "")
                    {
                        AppHelper.ShowStatus(this, dialogPromptLabel.Text + "不能为空！");
                        return;
                    }
                    #region
                    _edit = new string[] { "pinzi_army_add_" + currentFile + "|" + dialogInput.Text, currentFile, dialogInput.Text, userId, currentFile, "0" };
                    AppHelper.Send(this, _edit);
                    #endregion
                }
                else if ((dialogTitleLabel.Tag as string) == "add_house_name")
                {
                    if (dialogInput.Text == "")
                    {
                        AppHelper.ShowStatus(this, dialogPromptLabel.Text + "不能为空！");
                        return;
                    }
                    #region
                    _edit = new string[] { "pinzi_house_add_" + currentFile + "|" + dialogInput.Text, currentFile, dialogInput.Text, userId, currentFile, "0" };
                    AppHelper.Send(this, _edit);
                    #endregion
                }
                else if ((dialogTitleLabel.Tag as string) == "set_leftpinzi_pk_add_")
                {
                    if (dialogInput.Text == "")
                    {
                        AppHelper.ShowStatus(this, dialogPromptLabel.Text + "不能为空！");
                        return;
                    }
                    #region
                    int _int26;
                    int _int27;
                    _int26 = 0;
                    if (!int.TryParse(AppHelper.NormalizeNumber(this, dialogInput.Text), out _int26))
                    {
                        AppHelper.ShowStatus(this, "");
                        return;
                    }
                    if (_int26 < 1000)
                    {
                        AppHelper.ShowStatus(this, "");
                        return;
                    }

                    _int27 = 10000;
                    if (_int26 > 10000) _int27 = 200000;
                    if (!AppHelper.HasEnoughCoins(this, _int27))
                    {
                        AppHelper.ShowStatus(this, "");
                        return;
                    }
                    string _ath;
                    _ath = dialogHintLabel.Tag as string;
                    string[] _goldTag;
                    _goldTag = _ath.Split(new char[] { '*' });
                    if (_goldTag.Length > 1)
                    {
                        _edit = new string[] { "pinzi_pk_add_" + _goldTag[1] + "_" + _int26, currentFile, userId, _goldTag[0], _goldTag[1], _int26.ToString() };
                        AppHelper.Send(this, _edit);
                    }
                    #endregion
                }
                else if ((dialogTitleLabel.Tag as string) == "set_leftpinzi_pk_jinbi")
                {
                    if (dialogInput.Text == "")
                    {
                        AppHelper.ShowStatus(this, dialogPromptLabel.Text + "不能为空！");
                        return;
                    }
                    #region
                    int _int31;
                    _int31 = 0;
                    if (!int.TryParse(AppHelper.NormalizeNumber(this, dialogInput.Text), out _int31))
                    {
                        AppHelper.ShowStatus(this, "");
                        return;
                    }

                    if (_int31 > 1000000)
                    {
                        AppHelper.ShowStatus(this, "");
                        return;
                    }

                    if (_int31 < 1000)
                    {
                        AppHelper.ShowStatus(this, "");
                        return;
                    }

                    if ((todayPkTotal + _int31) > 50000000)
                    {
                        AppHelper.ShowStatus(this, "");
                        return;
                    }

                    if (!AppHelper.HasEnoughCoins(this, _int31))
                    {
                        AppHelper.ShowStatus(this, "");
                        return;
                    }
                    string _ath;
                    _ath = dialogHintLabel.Tag as string;
                    string[] _goldTag;
                    _goldTag = _ath.Split(new char[] { '*' });
                    if (_goldTag.Length > 4)
                    {
                        _edit = new string[] { "pinzi_pk_jinbi_" + _int31 + "_" + _goldTag[2], currentFile, userId, _goldTag[1], _goldTag[3], _int31.ToString() };
                        AppHelper.Send(this, _edit);
                    }
                    #endregion
                }
                else if ((dialogTitleLabel.Tag as string) == "pinzi_plan_add")
                {
                    if (dialogInput.Text == "")
                    {
                        AppHelper.ShowStatus(this, dialogPromptLabel.Text + "不能为空！");
                        return;
                    }
                    #region
                    int _int39;
                    _int39 = 0;
                    if (!int.TryParse(AppHelper.NormalizeNumber(this, dialogInput.Text), out _int39))
                    {
                        AppHelper.ShowStatus(this, "");
                        return;
                    }
                    if ((_int39 % 100) != 0)
                    {
                        AppHelper.ShowStatus(this, "");
                        return;
                    }

                    if (_int39 < 3000)
                    {
                        AppHelper.ShowStatus(this, dialogPromptLabel.Text + "最少3000！");
                        return;
                    }

                    if (_int39 > 100000)
                    {
                        AppHelper.ShowStatus(this, dialogPromptLabel.Text + "最多10万！");
                        return;
                    }

                    if (!AppHelper.HasEnoughCoins(this, _int39 * (20) + 1000))
                    {
                        AppHelper.ShowStatus(this, "");
                        return;
                    }
                    string _planTag;
                    _planTag = dialogHintLabel.Tag as string;
                    _edit = new string[] { "pinzi_plan_add_" + _int39.ToString(), currentFile, userId, _planTag, _int39.ToString(), "" };
                    AppHelper.Send(this, _edit);
                    #endregion
                }
                else if ((dialogTitleLabel.Tag as string) == "leftpinzi_armymima_into")
                {
                    #region
                    string _planTag1;
                    _planTag1 = dialogHintLabel.Tag as string;
                    string[] _armyParts;
                    _armyParts = _planTag1.Split(new char[] { '*' });
                    if (_armyParts.Length == 2)
                    {
                        if (dialogInput.Text != _armyParts[0])
                        {
                            AppHelper.ShowStatus(this, "");
                            return;
                        }
                        AppHelper.EnterArmy(this, _armyParts[1]);
                        OnArmyLabelClick(e, k);
                    }
                    #endregion
                }
                else if ((dialogTitleLabel.Tag as string) == "pinzi_army_lock")
                {
                    #region
                    if (dialogInput.TextLength > 6)
                    {
                        AppHelper.ShowStatus(this, dialogPromptLabel.Text + "最多6位！");
                        return;
                    }
                    else if (dialogInput.Text == "0")
                    {
                        AppHelper.ShowStatus(this, dialogPromptLabel.Text + "不能为0！");
                        return;
                    }
                    else if (dialogInput.Text == "")
                    {
                        AppHelper.ShowStatus(this, dialogPromptLabel.Text + "不能为空！");
                        return;
                    }
                    _edit = new string[] { "pinzi_army_lock_" + dialogInput.Text, armyId, armyName, userId, currentFile, dialogInput.Text };
                    AppHelper.Send(this, _edit);
                    #endregion
                }
                else if ((dialogTitleLabel.Tag as string) == "leftpinzi_housemima_into")
                {
                    #region
                    string[] _houseParts;
                    _houseParts = dialogHintLabel.Tag as string[];
                    if (_houseParts.Length == 4)
                    {
                        if (dialogInput.Text != _houseParts[2])
                        {
                            AppHelper.ShowStatus(this, "");
                            return;
                        }
                        if (inRoom)
                            AppHelper.LeaveRoom(this);
                        roomId = _houseParts[0];
                        roomNumber = _houseParts[3];
                        JoinRoom(roomId);
                        if (rememberRoom == "1" && roomId != "0")
                        {
                            AppHelper.WriteSetting(Storage, "ppp", "pr", roomId);
                            AppHelper.WriteSetting(Storage, "ppp", "ps", roomNumber);
                        }
                        AppHelper.ShowTip(this, "已经进入" + roomNumber + "号房间开始拼字", false);
                        if (secondaryFile == "")
                        {
                            mainRoomLabel.Text = roomNumber + "号房间";
                            OnMainRoomLabelClick(e, k);
                        }
                        else
                        {
                            secondaryRoomLabel.Text = roomNumber + "号房间";
                            OnSecondaryRoomLabelClick(e, k);
                        }

                    }
                    #endregion
                }
                else if ((dialogTitleLabel.Tag as string) == "pinzi_house_lock")
                {
                    #region
                    if (dialogInput.TextLength > 6)
                    {
                        AppHelper.ShowStatus(this, dialogPromptLabel.Text + "最多6位！");
                        return;
                    }
                    else if (dialogInput.Text == "0")
                    {
                        AppHelper.ShowStatus(this, dialogPromptLabel.Text + "不能为0！");
                        return;
                    }
                    else if (dialogInput.Text == "")
                    {
                        AppHelper.ShowStatus(this, dialogPromptLabel.Text + "不能为空！");
                        return;
                    }
                    _edit = new string[] { "pinzi_house_lock_" + dialogInput.Text, houseId, houseName, userId, currentFile, dialogInput.Text };
                    AppHelper.Send(this, _edit);
                    #endregion
                }
                else if ((dialogTitleLabel.Tag as string) == "set_leftXigang_bookName")
                {
                    if (dialogInput.Text == "")
                    {
                        AppHelper.ShowStatus(this, dialogPromptLabel.Text + "不能为空！");
                        return;
                    }
                    #region
                    string gString;
                    string n1;
                    string n2;
                    string n3;
                    string n4;
                    gString = dialogHintLabel.Tag as string;
                    n1 = "";
                    n2 = "";
                    n3 = "";
                    n4 = "";
                    if (gString == "panel_left_xigang_top_label1")
                    {
                        n1 = dialogInput.Text + "|" + outlineNameLabelB.Text + "|" + outlineNameLabelC.Text;
                        outlineNameLabelA.Text = dialogInput.Text;
                        if (inspirationNameLabelA.Text == "书籍《1》")
                        {
                            inspirationNameLabelA.Text = dialogInput.Text;
                            n3 = inspirationNameLabelA.Text + "|" + inspirationNameLabelB.Text + "|" + inspirationNameLabelC.Text;
                        }
                        if (peopleNameLabelA.Text == "书籍《1》")
                        {
                            peopleNameLabelA.Text = dialogInput.Text;
                            n4 = peopleNameLabelA.Text + "|" + peopleNameLabelB.Text + "|" + peopleNameLabelC.Text;
                        }
                        if (timelineNameLabelA.Text == "书籍《1》")
                        {
                            timelineNameLabelA.Text = dialogInput.Text;
                            n2 = timelineNameLabelA.Text + "|" + timelineNameLabelB.Text + "|" + timelineNameLabelC.Text;
                        }

                    }
                    else if (gString == "panel_left_xigang_top_label2")
                    {
                        n1 = outlineNameLabelA.Text + "|" + dialogInput.Text + "|" + outlineNameLabelC.Text;
                        outlineNameLabelB.Text = dialogInput.Text;
                        if (inspirationNameLabelB.Text == "书籍《2》")
                        {
                            inspirationNameLabelB.Text = dialogInput.Text;
                            n3 = inspirationNameLabelA.Text + "|" + inspirationNameLabelB.Text + "|" + inspirationNameLabelC.Text;
                        }
                        if (peopleNameLabelB.Text == "书籍《2》")
                        {
                            peopleNameLabelB.Text = dialogInput.Text;
                            n4 = peopleNameLabelA.Text + "|" + peopleNameLabelB.Text + "|" + peopleNameLabelC.Text;
                        }
                        if (timelineNameLabelB.Text == "书籍《2》")
                        {
                            timelineNameLabelB.Text = dialogInput.Text;
                            n2 = timelineNameLabelA.Text + "|" + timelineNameLabelB.Text + "|" + timelineNameLabelC.Text;
                        }
                    }
                    else if (gString == "panel_left_xigang_top_label3")
                    {
                        n1 = outlineNameLabelA.Text + "|" + outlineNameLabelB.Text + "|" + dialogInput.Text;
                        outlineNameLabelC.Text = dialogInput.Text;
                        if (inspirationNameLabelC.Text == "书籍《3》")
                        {
                            inspirationNameLabelC.Text = dialogInput.Text;
                            n3 = inspirationNameLabelA.Text + "|" + inspirationNameLabelB.Text + "|" + inspirationNameLabelC.Text;
                        }
                        if (peopleNameLabelC.Text == "书籍《3》")
                        {
                            peopleNameLabelC.Text = dialogInput.Text;
                            n4 = peopleNameLabelA.Text + "|" + peopleNameLabelB.Text + "|" + peopleNameLabelC.Text;
                        }
                        if (timelineNameLabelC.Text == "书籍《3》")
                        {
                            timelineNameLabelC.Text = dialogInput.Text;
                            n2 = timelineNameLabelA.Text + "|" + timelineNameLabelB.Text + "|" + timelineNameLabelC.Text;
                        }
                    }
                    AppHelper.WriteSetting(Storage, "kkk", "ap", n1);
                    if (n3 != "")
                        AppHelper.WriteSetting(Storage, "kkk", "aq", n3);
                    if (n4 != "")
                        AppHelper.WriteSetting(Storage, "kkk", "ar", n4);
                    if (n2 != "")
                        AppHelper.WriteSetting(Storage, "mmm", "ah", n2);

                    #endregion
                }
                else if ((dialogTitleLabel.Tag as string) == "set_leftTimeline_bookName")
                {
                    if (dialogInput.Text == "")
                    {
                        AppHelper.ShowStatus(this, dialogPromptLabel.Text + "不能为空！");
                        return;
                    }
                    #region
                    string _infoEquip;
                    string n1;
                    string n2;
                    string n3;
                    string n4;
                    _infoEquip = dialogHintLabel.Tag as string;
                    n2 = "";
                    n1 = "";
                    n3 = "";
                    n4 = "";
                    if (_infoEquip == "panel_left_timeline_top_label1")
                    {
                        n2 = dialogInput.Text + "|" + timelineNameLabelB.Text + "|" + timelineNameLabelC.Text;
                        timelineNameLabelA.Text = dialogInput.Text;
                        if (inspirationNameLabelA.Text == "书籍《1》")
                        {
                            inspirationNameLabelA.Text = dialogInput.Text;
                            n3 = inspirationNameLabelA.Text + "|" + inspirationNameLabelB.Text + "|" + inspirationNameLabelC.Text;
                        }
                        if (peopleNameLabelA.Text == "书籍《1》")
                        {
                            peopleNameLabelA.Text = dialogInput.Text;
                            n4 = peopleNameLabelA.Text + "|" + peopleNameLabelB.Text + "|" + peopleNameLabelC.Text;
                        }
                        if (outlineNameLabelA.Text == "书籍《1》")
                        {
                            outlineNameLabelA.Text = dialogInput.Text;
                            n1 = outlineNameLabelA.Text + "|" + outlineNameLabelB.Text + "|" + outlineNameLabelC.Text;
                        }
                    }
                    else if (_infoEquip == "panel_left_timeline_top_label2")
                    {
                        n2 = timelineNameLabelA.Text + "|" + dialogInput.Text + "|" + timelineNameLabelC.Text;
                        timelineNameLabelB.Text = dialogInput.Text;
                        if (inspirationNameLabelB.Text == "书籍《2》")
                        {
                            inspirationNameLabelB.Text = dialogInput.Text;
                            n3 = inspirationNameLabelA.Text + "|" + inspirationNameLabelB.Text + "|" + inspirationNameLabelC.Text;
                        }
                        if (peopleNameLabelB.Text == "书籍《2》")
                        {
                            peopleNameLabelB.Text = dialogInput.Text;
                            n4 = peopleNameLabelA.Text + "|" + peopleNameLabelB.Text + "|" + peopleNameLabelC.Text;
                        }
                        if (outlineNameLabelB.Text == "书籍《2》")
                        {
                            outlineNameLabelB.Text = dialogInput.Text;
                            n1 = outlineNameLabelA.Text + "|" + outlineNameLabelB.Text + "|" + outlineNameLabelC.Text;
                        }
                    }
                    else if (_infoEquip == "panel_left_timeline_top_label3")
                    {
                        n2 = timelineNameLabelA.Text + "|" + timelineNameLabelB.Text + "|" + dialogInput.Text;
                        timelineNameLabelC.Text = dialogInput.Text;
                        if (inspirationNameLabelC.Text == "书籍《3》")
                        {
                            inspirationNameLabelC.Text = dialogInput.Text;
                            n3 = inspirationNameLabelA.Text + "|" + inspirationNameLabelB.Text + "|" + inspirationNameLabelC.Text;
                        }
                        if (peopleNameLabelC.Text == "书籍《3》")
                        {
                            peopleNameLabelC.Text = dialogInput.Text;
                            n4 = peopleNameLabelA.Text + "|" + peopleNameLabelB.Text + "|" + peopleNameLabelC.Text;
                        }
                        if (outlineNameLabelC.Text == "书籍《3》")
                        {
                            outlineNameLabelC.Text = dialogInput.Text;
                            n1 = outlineNameLabelA.Text + "|" + outlineNameLabelB.Text + "|" + outlineNameLabelC.Text;
                        }
                    }
                    AppHelper.WriteSetting(Storage, "mmm", "ah", n2);
                    if (n3 != "")
                        AppHelper.WriteSetting(Storage, "kkk", "aq", n3);
                    if (n4 != "")
                        AppHelper.WriteSetting(Storage, "kkk", "ar", n4);
                    if (n1 != "")
                        AppHelper.WriteSetting(Storage, "kkk", "ap", n1);
                    #endregion
                }
                else if ((dialogTitleLabel.Tag as string) == "set_leftLinggan_bookName")
                {
                    if (dialogInput.Text == "")
                    {
                        AppHelper.ShowStatus(this, dialogPromptLabel.Text + "不能为空！");
                        return;
                    }
                    #region
                    string _goodsType;
                    string n1;
                    string n2;
                    string n3;
                    string n4;
                    _goodsType = dialogHintLabel.Tag as string;
                    n3 = "";
                    n2 = "";
                    n4 = "";
                    n1 = "";
                    if (_goodsType == "panel_left_linggan_top_label1")
                    {
                        n3 = dialogInput.Text + "|" + inspirationNameLabelB.Text + "|" + inspirationNameLabelC.Text;
                        inspirationNameLabelA.Text = dialogInput.Text;
                        if (outlineNameLabelA.Text == "书籍《1》")
                        {
                            outlineNameLabelA.Text = dialogInput.Text;
                            n1 = outlineNameLabelA.Text + "|" + outlineNameLabelB.Text + "|" + outlineNameLabelC.Text;
                        }
                        if (peopleNameLabelA.Text == "书籍《1》")
                        {
                            peopleNameLabelA.Text = dialogInput.Text;
                            n4 = peopleNameLabelA.Text + "|" + peopleNameLabelB.Text + "|" + peopleNameLabelC.Text;
                        }
                        if (timelineNameLabelA.Text == "书籍《1》")
                        {
                            timelineNameLabelA.Text = dialogInput.Text;
                            n2 = timelineNameLabelA.Text + "|" + timelineNameLabelB.Text + "|" + timelineNameLabelC.Text;
                        }

                    }
                    else if (_goodsType == "panel_left_linggan_top_label2")
                    {
                        n3 = inspirationNameLabelA.Text + "|" + dialogInput.Text + "|" + inspirationNameLabelC.Text;
                        inspirationNameLabelB.Text = dialogInput.Text;
                        if (outlineNameLabelB.Text == "书籍《2》")
                        {
                            outlineNameLabelB.Text = dialogInput.Text;
                            n1 = outlineNameLabelA.Text + "|" + outlineNameLabelB.Text + "|" + outlineNameLabelC.Text;
                        }
                        if (peopleNameLabelB.Text == "书籍《2》")
                        {
                            peopleNameLabelB.Text = dialogInput.Text;
                            n4 = peopleNameLabelA.Text + "|" + peopleNameLabelB.Text + "|" + peopleNameLabelC.Text;
                        }
                        if (timelineNameLabelB.Text == "书籍《2》")
                        {
                            timelineNameLabelB.Text = dialogInput.Text;
                            n2 = timelineNameLabelA.Text + "|" + timelineNameLabelB.Text + "|" + timelineNameLabelC.Text;
                        }
                    }
                    else if (_goodsType == "panel_left_linggan_top_label3")
                    {
                        n3 = inspirationNameLabelA.Text + "|" + inspirationNameLabelB.Text + "|" + dialogInput.Text;
                        inspirationNameLabelC.Text = dialogInput.Text;
                        if (outlineNameLabelC.Text == "书籍《3》")
                        {
                            outlineNameLabelC.Text = dialogInput.Text;
                            n1 = outlineNameLabelA.Text + "|" + outlineNameLabelB.Text + "|" + outlineNameLabelC.Text;
                        }
                        if (peopleNameLabelC.Text == "书籍《3》")
                        {
                            peopleNameLabelC.Text = dialogInput.Text;
                            n4 = peopleNameLabelA.Text + "|" + peopleNameLabelB.Text + "|" + peopleNameLabelC.Text;
                        }
                        if (timelineNameLabelC.Text == "书籍《3》")
                        {
                            timelineNameLabelC.Text = dialogInput.Text;
                            n2 = timelineNameLabelA.Text + "|" + timelineNameLabelB.Text + "|" + timelineNameLabelC.Text;
                        }
                    }
                    AppHelper.WriteSetting(Storage, "kkk", "aq", n3);
                    if (n1 != "")
                        AppHelper.WriteSetting(Storage, "kkk", "ap", n1);
                    if (n4 != "")
                        AppHelper.WriteSetting(Storage, "kkk", "ar", n4);
                    if (n2 != "")
                        AppHelper.WriteSetting(Storage, "mmm", "ah", n2);
                    #endregion
                }
                else if ((dialogTitleLabel.Tag as string) == "set_leftPeople_bookName")
                {
                    if (dialogInput.Text == "")
                    {
                        AppHelper.ShowStatus(this, dialogPromptLabel.Text + "不能为空！");
                        return;
                    }
                    #region
                    string _manuscriptInfo, n1, n2, n3, n4;
                    _manuscriptInfo = dialogHintLabel.Tag as string;
                    n4 = "";
                    n2 = "";
                    n3 = "";
                    n1 = "";
                    if (_manuscriptInfo == "panel_left_people_top_label1")
                    {
                        n4 = dialogInput.Text + "|" + peopleNameLabelB.Text + "|" + peopleNameLabelC.Text;
                        peopleNameLabelA.Text = dialogInput.Text;
                        if (outlineNameLabelA.Text == "书籍《1》")
                        {
                            outlineNameLabelA.Text = dialogInput.Text;
                            n1 = outlineNameLabelA.Text + "|" + outlineNameLabelB.Text + "|" + outlineNameLabelC.Text;
                        }
                        if (inspirationNameLabelA.Text == "书籍《1》")
                        {
                            inspirationNameLabelA.Text = dialogInput.Text;
                            n3 = inspirationNameLabelA.Text + "|" + inspirationNameLabelB.Text + "|" + inspirationNameLabelC.Text;
                        }
                        if (timelineNameLabelA.Text == "书籍《1》")
                        {
                            timelineNameLabelA.Text = dialogInput.Text;
                            n2 = timelineNameLabelA.Text + "|" + timelineNameLabelB.Text + "|" + timelineNameLabelC.Text;
                        }



                    }
                    else if (_manuscriptInfo == "panel_left_people_top_label2")
                    {
                        n4 = peopleNameLabelA.Text + "|" + dialogInput.Text + "|" + peopleNameLabelC.Text;
                        peopleNameLabelB.Text = dialogInput.Text;
                        if (outlineNameLabelB.Text == "书籍《2》")
                        {
                            outlineNameLabelB.Text = dialogInput.Text;
                            n1 = outlineNameLabelA.Text + "|" + outlineNameLabelB.Text + "|" + outlineNameLabelC.Text;
                        }
                        if (inspirationNameLabelB.Text == "书籍《2》")
                        {
                            inspirationNameLabelB.Text = dialogInput.Text;
                            n3 = inspirationNameLabelA.Text + "|" + inspirationNameLabelB.Text + "|" + inspirationNameLabelC.Text;
                        }
                        if (timelineNameLabelB.Text == "书籍《2》")
                        {
                            timelineNameLabelB.Text = dialogInput.Text;
                            n2 = timelineNameLabelA.Text + "|" + timelineNameLabelB.Text + "|" + timelineNameLabelC.Text;
                        }
                    }
                    else if (_manuscriptInfo == "panel_left_people_top_label3")
                    {
                        n4 = peopleNameLabelA.Text + "|" + peopleNameLabelB.Text + "|" + dialogInput.Text;
                        peopleNameLabelC.Text = dialogInput.Text;
                        if (outlineNameLabelC.Text == "书籍《3》")
                        {
                            outlineNameLabelC.Text = dialogInput.Text;
                            n1 = outlineNameLabelA.Text + "|" + outlineNameLabelB.Text + "|" + outlineNameLabelC.Text;
                        }
                        if (inspirationNameLabelC.Text == "书籍《3》")
                        {
                            inspirationNameLabelC.Text = dialogInput.Text;
                            n3 = inspirationNameLabelA.Text + "|" + inspirationNameLabelB.Text + "|" + inspirationNameLabelC.Text;
                        }
                        if (timelineNameLabelC.Text == "书籍《3》")
                        {
                            timelineNameLabelC.Text = dialogInput.Text;
                            n2 = timelineNameLabelA.Text + "|" + timelineNameLabelB.Text + "|" + timelineNameLabelC.Text;
                        }
                    }
                    AppHelper.WriteSetting(Storage, "kkk", "ar", n4);
                    if (n1 != "")
                        AppHelper.WriteSetting(Storage, "kkk", "ap", n1);
                    if (n3 != "")
                        AppHelper.WriteSetting(Storage, "kkk", "aq", n3);
                    if (n2 != "")
                        AppHelper.WriteSetting(Storage, "mmm", "ah", n2);
                    #endregion
                }
                else if ((dialogTitleLabel.Tag as string) == "add_zhangjie_batch")
                {
                    if (dialogInput.Text == "")
                    {
                        AppHelper.ShowStatus(this, dialogPromptLabel.Text + "不能为空！");
                        return;
                    }
                    #region
                    int _zishu = 0;
                    if (!int.TryParse(AppHelper.NormalizeNumber(this, dialogInput.Text), out _zishu))
                    {
                        AppHelper.ShowStatus(this, "");
                        return;
                    }
                    if (AppHelper.IsBusy(this)) return;
                    BusyState = 5;
                    AppHelper.ShowStatus(this, "");
                    bool shengyuanValue = false;
                    if (rightPanel.Visible)
                    {
                        rightPanel.Visible = false;
                        shengyuanValue = true;
                    }
                    try
                    {
                        if (documentChanged && AppHelper.SaveDocument(this) == "error_save_mzds")
                        {
                            AppHelper.ShowStatus(this, "");
                            BusyState = 0;
                            return;
                        }
                        AppHelper.ShowStatus(this, "");
                        Application.DoEvents();
                        string _diskName, _fileInfo, _suffix, _saveDir, _oldFile;
                        _diskName = MainDocument.Tag.ToString();
                        _suffix = "";
                        _fileInfo = AppHelper.GetFileName(_diskName, _suffix, this);
                        _saveDir = AppHelper.GetBackupDirectory(Storage);
                        _oldFile = _saveDir + "noDel_备份_" + "批量分章时备份" + System.DateTime.Now.ToString("yyyyMMddHHmmssfff") + _fileInfo;
                        try
                        {
                            //创建主目录
                            if (!Directory.Exists(_saveDir)) Directory.CreateDirectory(_saveDir);
                            //备份整个txt文件
                            File.Copy(MainDocument.Tag.ToString(), _oldFile, true);
                        }
                        catch (Exception err)
                        {
                            AppHelper.LogError(this, err.ToString());
                            AppHelper.ShowStatus(this, "");
                            BusyState = 0;
                            return;
                        }
                        AppHelper.ShowStatus(this, "");
                        Application.DoEvents();
                        RefreshChapterTree();
                        AppHelper.ShowStatus(this, "");
                        Application.DoEvents();

                        string _mainText = MainDocument.Text;
                        string _secondText = SecondaryDocument.Text;
                        string _chapterName = "";
                        int _count = 0;
                        string _docId = "";
                        int _searchPos = 0;

                        if (leftTree.Nodes.Count > 1)
                        {
                            TreeNode _lastNode = leftTree.Nodes[leftTree.Nodes.Count - 2];
                            string[] _parts;
                            if (_lastNode.Nodes.Count > 0)
                            {
                                _docId = _lastNode.Nodes[_lastNode.Nodes.Count - 1].Name;
                                _parts = _docId.Split(new char[] { '-' });
                                if (_parts.Length == 3)
                                {
                                    _docId = _parts[0];
                                    _count = int.Parse(_parts[1]) + int.Parse(_parts[2]);
                                    _chapterName = _lastNode.Nodes[_lastNode.Nodes.Count - 1].Text;
                                }
                                else
                                {
                                    AppHelper.ShowStatus(this, "");
                                    BusyState = 0;
                                    return;
                                }

                            }
                            else
                            {
                                if (_lastNode.Text == "系统只支持“第X章 XXX”形式章节！")
                                {
                                    _chapterName = "第1章 ";
                                    if (SecondaryViewLabel.Visible)
                                    {
                                        _docId = "1";
                                        _secondText = _secondText.Insert(0, _chapterName + "\n");
                                    }
                                    else
                                    {
                                        _docId = "2";
                                        _mainText = _mainText.Insert(0, _chapterName + "\n");
                                    }
                                    _count = _chapterName.Length + 1;
                                }
                                else
                                {
                                    string[] _nameParts;
                                    _nameParts = _lastNode.Name.Split(new char[] { '-' });
                                    if (_nameParts.Length == 3)
                                    {
                                        _docId = _nameParts[0];
                                        _count = int.Parse(_nameParts[1]) + int.Parse(_nameParts[2]);
                                        _chapterName = _lastNode.Text;
                                    }
                                    else
                                    {
                                        AppHelper.ShowStatus(this, "");
                                        BusyState = 0;
                                        return;
                                    }
                                }
                            }

                            if (_chapterName.IndexOf("楔子") == 0 || _chapterName.IndexOf("尾声") == 0 || _chapterName.IndexOf("序") == 0 || _chapterName.IndexOf("番外") == 0)
                            {
                                AppHelper.ShowStatus(this, "");
                                BusyState = 0;
                                return;
                            }

                            if (System.Windows.Forms.MessageBox.Show("您确定从 \r\n\r\n" + _chapterName + "\r\n\r\n开始继续往下按  " + _zishu.ToString() +
                                "  字一章自动插入新章节序号吗？", "确认 - 大神码字", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                                 MessageBoxDefaultButton.Button1) == DialogResult.No)
                            {
                                BusyState = 0;
                                return;
                            }

                            SuppressMainTextSync = true;
                            string _segment = "";
                            _searchPos = _count + _zishu;
                            if ("2" == _docId)
                            {
                                while (_searchPos < _mainText.Length)
                                {
                                    int _lineEnd = _mainText.IndexOf("\n", _searchPos);
                                    if (_lineEnd == -1) _lineEnd = _mainText.Length - 1;
                                    _segment = _mainText.Substring(_count, _lineEnd - _count);
                                    int _words = AppHelper.CountWords(this, _segment);
                                    if (_words < _zishu)
                                        _searchPos = _lineEnd + 1;
                                    else
                                    {
                                        _chapterName = getNextChapterName(_chapterName, 0);
                                        _mainText = _mainText.Insert(_lineEnd + 1, "\n" + _chapterName + "\n");
                                        _count = _lineEnd + _chapterName.Length + 3;
                                        _searchPos = _count + _zishu;
                                        AppHelper.ShowStatus(this, "已经插入" + _chapterName + "！");
                                        Application.DoEvents();
                                    }
                                }
                                MainDocument.Text = _mainText;
                            }
                            else
                            {
                                while (_searchPos < _secondText.Length)
                                {
                                    int _lineEnd = _secondText.IndexOf("\n", _searchPos);
                                    if (_lineEnd == -1) _lineEnd = _secondText.Length - 1;
                                    _segment = _secondText.Substring(_count, _lineEnd - _count);
                                    int _words = AppHelper.CountWords(this, _segment);
                                    if (_words < _zishu)
                                        _searchPos = _lineEnd + 1;
                                    else
                                    {
                                        _chapterName = getNextChapterName(_chapterName, 0);
                                        _secondText = _secondText.Insert(_lineEnd + 1, "\n" + _chapterName + "\n");
                                        _count = _lineEnd + _chapterName.Length + 3;
                                        _searchPos = _count + _zishu;
                                        AppHelper.ShowStatus(this, "已经插入" + _chapterName + "！");
                                        Application.DoEvents();
                                    }
                                }

                                _segment = _secondText.Substring(_count);
                                int _chapterBytesValue6 = AppHelper.CountWords(this, _segment);
                                _chapterBytesValue6 = _zishu - _chapterBytesValue6;
                                _searchPos = _chapterBytesValue6;
                                while (_searchPos < _mainText.Length)
                                {
                                    int _lineEnd = _mainText.IndexOf("\n", _searchPos);
                                    if (_lineEnd == -1) _lineEnd = _mainText.Length - 1;
                                    _segment = _mainText.Substring(0, _lineEnd);
                                    int _words = AppHelper.CountWords(this, _segment);
                                    if (_words < _chapterBytesValue6)
                                        _searchPos = _lineEnd + 1;
                                    else
                                    {
                                        _chapterName = getNextChapterName(_chapterName, 0);
                                        _mainText = _mainText.Insert(_lineEnd + 1, "\n" + _chapterName + "\n");
                                        _count = _lineEnd + _chapterName.Length + 3;
                                        _searchPos = _count + _zishu;
                                        AppHelper.ShowStatus(this, "已经插入" + _chapterName + "！");
                                        Application.DoEvents();
                                        break;
                                    }
                                }

                                while (_searchPos < _mainText.Length)
                                {
                                    int _lineEnd = _mainText.IndexOf("\n", _searchPos);
                                    if (_lineEnd == -1) _lineEnd = _mainText.Length - 1;
                                    _segment = _mainText.Substring(_count, _lineEnd - _count);
                                    int _words = AppHelper.CountWords(this, _segment);
                                    if (_words < _zishu)
                                        _searchPos = _lineEnd + 1;
                                    else
                                    {
                                        _chapterName = getNextChapterName(_chapterName, 0);
                                        _mainText = _mainText.Insert(_lineEnd + 1, "\n" + _chapterName + "\n");
                                        _count = _lineEnd + _chapterName.Length + 3;
                                        _searchPos = _count + _zishu;
                                        AppHelper.ShowStatus(this, "已经插入" + _chapterName + "！");
                                        Application.DoEvents();
                                    }
                                }
                                SecondaryDocument.Text = _secondText;
                                MainDocument.Text = _mainText;
                            }
                        }
                        else
                        {
                            AppHelper.ShowStatus(this, "");
                            BusyState = 0;
                            return;
                        }
                    }
                    catch (Exception err2)
                    {
                        AppHelper.ShowStatus(this, "");
                        AppHelper.LogError(this, err2.ToString());
                    }
                    finally
                    {
                        //提前返回时（BusyState 已归零）也恢复右侧面板
                        if (BusyState == 0 && shengyuanValue && !rightPanel.Visible)
                            AppHelper.RestoreLayout(this, Size.Width, Size.Height);
                    }
                    SuppressMainTextSync = false;
                    BusyState = 0;
                    AppHelper.ShowStatus(this, "");
                    Application.DoEvents();
                    AppHelper.ReloadDocument(this);
                    AppHelper.ShowStatus(this, "");
                    Application.DoEvents();
                    RefreshChapterTree();
                    AppHelper.ShowStatus(this, "");
                    Application.DoEvents();
                    AppHelper.SaveDocument(this);
                    AppHelper.ShowStatus(this, "");
                    Application.DoEvents();
                    if (shengyuanValue && !rightPanel.Visible)
                        AppHelper.RestoreLayout(this, Size.Width, Size.Height);
                    Application.DoEvents();
                    #endregion
                }
                OnDialogCloseClick(e, k);
            }
        }
    }
}
