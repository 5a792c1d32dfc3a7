/*
 * Runs the action button of the shared input dialog panel. The string in dialogTitleLabel.Tag
 * picks the operation, dialogInput.Text gives the user's value, and dialogHintLabel.Tag carries
 * the target or extra fields that the branch needs, as a plain string, a '*'-separated string or a
 * string array. The input is first checked for characters that AppHelper reports as invalid for
 * Storage. Each branch then checks its own rules and coin balance, and either updates form state
 * and stored settings directly or builds a six-string array for AppHelper.Send. Branches that
 * finish normally fall through to OnDialogCloseClick, while every early return skips it; the
 * longest branch splits the open manuscript into chapters of a fixed word count, guarded by
 * BusyState and a file backup.
 */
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
        private void OnActionButtonClick(object sender, EventArgs args)
        {
            // The panel is hidden before any check runs, so every path below leaves DialogPanel
            // hidden, including rejected input and early returns. Those returns skip only the
            // final OnDialogCloseClick call.
            DialogPanel.Visible = false;
            // A single invalid character rejects the whole action. No branch runs; the input is
            // replaced with its cleaned form, so the user can press the button again with the
            // stripped text.
            if (dialogInput.Text.IndexOfAny(AppHelper.GetInvalidChars(Storage)) >= 0)
            {
                AppHelper.ShowStatus(this, "不能输入" + AppHelper.GetInvalidCharsText(Storage) + "等特殊字符");
                dialogInput.Text = AppHelper.RemoveInvalidChars(Storage, dialogInput.Text);
            }
            else
            {
                // These locals are shared by several branches: _targetId is read from
                // dialogHintLabel.Tag, and _request is the six-string payload handed to
                // AppHelper.Send.
                string _targetId, _nicknames;
                string[] _request;
                // Every branch compares the Tag through "as string", so a Tag that is not a string
                // matches none of them and the handler goes straight to closing the dialog.
                if ((dialogTitleLabel.Tag as string) == "set_leftpinzi_nicheng")
                {
                    // The balance check runs before the target key is read, so an empty target
                    // still needs the balance but then changes nothing and charges nothing.
                    if (!AppHelper.HasEnoughCoins(this, 100000))
                    {
                        AppHelper.ShowStatus(this, "对不起，您的财富不足 " + 100000 + " 金币，不能备注好友昵称，欲了解您的财产状况，请右键“统计”菜单");
                        return;
                    }
                    #region 
                    // dialogHintLabel.Tag holds the friend key. An empty key skips the update, the
                    // save, the coin adjustment and the list refresh.
                    _targetId = dialogHintLabel.Tag.ToString();
                    if (!(_targetId == ""))
                    {
                        try
                        {
                            // Empty input stores "" under the key instead of removing it. Longer
                            // input is cut to its first 6 characters, so "abcdefgh" is stored as
                            // "abcdef". Any exception is swallowed, so the save below still runs
                            // with whatever the map holds.
                            if (dialogInput.Text == "") friendNicknames[_targetId] = "";
                            else if (friendNicknames.ContainsKey(_targetId)) friendNicknames[_targetId] = dialogInput.Text.Length > 6 ? dialogInput.Text.Substring(0, 6) : dialogInput.Text;
                            else friendNicknames.Add(_targetId, dialogInput.Text.Length > 6 ? dialogInput.Text.Substring(0, 6) : dialogInput.Text);
                        }
                        catch
                        {
                        }
                        // Rebuilds the whole map as "key:nickname|" pairs and skips empty
                        // nicknames, which is how clearing a nickname drops it from the saved
                        // text. For example, {a:"x", b:""} is saved as "a:x|".
                        _nicknames = "";

                        try
                        {
                            foreach (string _key in friendNicknames.Keys)
                            {
                                if (friendNicknames[_key] != "")
                                    _nicknames = _nicknames + _key + ":" + friendNicknames[_key] + "|";
                            }
                        }
                        catch
                        {
                        }

                        // The serialised map is written under section "ppp", key "qa". The coin
                        // adjustment is logged with an HH:mm:ss timestamp, and RefreshRaceList("")
                        // reloads the list so the new name appears.
                        AppHelper.WriteSetting(Storage, "ppp", "qa", _nicknames);
                        AddCoins(-10, DateTime.Now.ToString("HH:mm:ss") + " 备注好友昵称消耗100000金币，");
                        RefreshRaceList("");
                    }
                    #endregion
                }
                else if ((dialogTitleLabel.Tag as string) == "set_leftopenfolder_name")
                {
                    // An empty name is refused. Otherwise the new name and the target kept in
                    // dialogHintLabel.Tag go to AppHelper.RenameOpenFolder, which receives the
                    // form as well.
                    if (dialogInput.Text == "")
                    {
                        AppHelper.ShowStatus(this, dialogPromptLabel.Text + "不能为空！");
                        return;
                    }
                    #region
                    AppHelper.RenameOpenFolder(dialogInput.Text, dialogHintLabel.Tag.ToString(), this);
                    #endregion
                }
                else if ((dialogTitleLabel.Tag as string) == "set_todayTarget")
                {
                    // The checks run in order: login, then CheckLevel("5"), then empty input. Each
                    // failure returns without closing the dialog.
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
                    int _target;
                    // NormalizeNumber runs before parsing, so the text only has to parse as an int
                    // after that step. A parse failure shows a status and returns.
                    if (!int.TryParse(AppHelper.NormalizeNumber(this, dialogInput.Text), out _target))
                    {
                        AppHelper.ShowStatus(this, "");
                        return;
                    }
                    // A target above 5000 needs confirmation. The default button is Button2 (No),
                    // so pressing Enter cancels and leaves dailyTarget unchanged.
                    if (_target > 5000 && System.Windows.Forms.MessageBox.Show("小目标已经大于5000字，你确定设定此小目标？", "确认 - 大神码字", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                    {
                        return;
                    }
                    // dailyTargetDone is reset before StartProgress(5), so a new target always
                    // starts from zero. The tip quotes dailyTarget * 10 coins; for example, a
                    // target of 3000 quotes 30000.
                    dailyTarget = _target;
                    dailyTargetDone = 0;
                    StartProgress(5);
                    AppHelper.UpdateTargetView(this, 1);
                    AppHelper.ShowTip(this, "小目标已经设定，完成目标将奖励" + (dailyTarget * 10).ToString() + "金币，加油", false);
                    #endregion
                }
                else if ((dialogTitleLabel.Tag as string) == "edit_nicheng")
                {
                    // Nickname editing is handed off entirely; EditNickname receives the raw,
                    // unchecked input.
                    EditNickname(dialogInput.Text);
                }
                else if ((dialogTitleLabel.Tag as string) == "pinzi_sou_name")
                {
                    // Name search is refused while inRoom is set. Outside a room, searchKey gets
                    // the prefix "seach1_" plus the trimmed text, paging restarts at 0, and the
                    // user list is rebuilt.
                    if (!inRoom)
                    {
                        #region
                        searchKey = "seach1_" + dialogInput.Text.Trim();
                        listPageIndex = 0;
                        // The panel is hidden while its controls are cleared and shown again
                        // before RefreshRaceList("") fills it, so old rows never mix with the new
                        // results.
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
                    // Same pattern as the name search, with prefix "seach2_" and armyListPanel,
                    // but with no inRoom restriction.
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
                    // Same pattern again, with prefix "seach3_" and houseListPanel, also with no
                    // inRoom restriction.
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
                    // Handed off to AppHelper together with the form; empty input is not checked
                    // here.
                    AppHelper.EditArmyNickname(dialogInput.Text, this);
                }
                else if ((dialogTitleLabel.Tag as string) == "edit_house_nicheng")
                {
                    // Handed off to AppHelper like the branch above.
                    AppHelper.EditHouseNickname(dialogInput.Text, this);
                }
                else if ((dialogTitleLabel.Tag as string) == "set_leftpinzi_dashang")
                {
                    // Login is checked first, then empty input; both return without closing the
                    // dialog.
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
                    int _amount, _dayTotal, _tax;
                    if (!int.TryParse(AppHelper.NormalizeNumber(this, dialogInput.Text), out _amount))
                    {
                        AppHelper.ShowStatus(this, "");
                        return;
                    }
                    // Amounts below 100000 are refused before any tax or balance work.
                    if (_amount < 100000)
                    {
                        AppHelper.ShowStatus(this, "");
                        return;
                    }

                    // The tax bracket depends on the day's running total including this amount,
                    // but the rate applies to this amount only. Above 2,000,000 it is 20%, above
                    // 3,000,000 30%, above 4,000,000 40%, above 5,000,000 50%, and above
                    // 10,000,000 the full amount; above 20,000,000 the reward is refused.
                    _dayTotal = todayRewardTotal + _amount;

                    // Worked example: todayRewardTotal 2,500,000 plus an amount of 1,000,000 gives
                    // 3,500,000, which falls in the 30% bracket. _tax is then 300,000, and the
                    // balance check below needs 1,300,000.
                    _tax = 0;
                    if (_dayTotal > 20000000)
                    {
                        AppHelper.ShowStatus(this, "");
                        return;
                    }
                    else if (_dayTotal > 10000000) _tax = _amount;
                    else if (_dayTotal > 5000000) _tax = (int)(_amount * (0.5));
                    else if (_dayTotal > 4000000) _tax = (int)(_amount * (0.4));
                    else if (_dayTotal > 3000000) _tax = (int)(_amount * (0.3));
                    else if (_dayTotal > 2000000) _tax = (int)(_amount * (0.2));
                    // The confirmation only appears once the day total passes 2,000,000, which is
                    // exactly when _tax can be non-zero. Declining returns before the balance is
                    // checked.
                    if (_dayTotal > 2000000 && System.Windows.Forms.MessageBox.Show("日打赏金额大于200万将扣税，本次打赏将扣税" + _tax + "金币，您确认继续打赏吗？", "确认打赏", System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.No)
                    {
                        return;
                    }
                    // The balance must cover the amount plus the tax. todayRewardTotal is not
                    // changed in this handler.
                    if (!AppHelper.HasEnoughCoins(this, _amount + _tax))
                    {
                        AppHelper.ShowStatus(this, "");
                        return;
                    }
                    // The payload holds the amount twice, in the command string and in the third
                    // field, along with dialogHintLabel.Text, currentFile, the target key and
                    // userId. An empty target sends nothing, but the dialog still closes.
                    _targetId = dialogHintLabel.Tag.ToString();
                    if (!(_targetId == "") && _amount > 0)
                    {
                        _request = new string[] { "pinzi_dashang_" + _amount.ToString() + "_" + dialogHintLabel.Text, currentFile, "dashang_" + _amount.ToString(), _targetId, userId, "" };
                        AppHelper.Send(this, _request);
                    }
                    #endregion
                }
                else if ((dialogTitleLabel.Tag as string) == "set_people_sousuo")
                {
                    // The text is trimmed before the empty check, so input that is only whitespace
                    // counts as empty.
                    string temp = dialogInput.Text.Trim();
                    if (temp == "")
                    {
                        AppHelper.ShowStatus(this, dialogPromptLabel.Text + "不能为空！");
                        return;
                    }

                    // Highlights matches in place rather than filtering rows. Every Label in each
                    // row Panel whose text contains the query turns red, and every other Label
                    // turns transparent, clearing any earlier highlight.
                    for (int i = 0; i < peopleListPanel.Controls.Count; i++)
                    {
                        // A child that is not a Panel, or a row child that is not a Label, throws
                        // on the cast. The catch ends work on that row only, leaving its later
                        // labels untouched, and the loop moves on to the next row.
                        try
                        {
                            Panel row = (Panel)peopleListPanel.Controls[i];
                            for (int j = 0; j < row.Controls.Count; j++)
                            {
                                Label label = (Label)row.Controls[j];
                                if (label.Text.IndexOf(temp) >= 0)
                                    label.BackColor = Color.Red;
                                else
                                    label.BackColor = Color.Transparent;
                            }
                        }
                        catch { }
                    }
                    // The coin adjustment is applied after highlighting, whether or not anything
                    // matched.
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
                    // The command string joins "pinzi_army_add_", currentFile, "|" and the name.
                    // currentFile appears again as the fifth field, and the last field is "0".
                    _request = new string[] { "pinzi_army_add_" + currentFile + "|" + dialogInput.Text, currentFile, dialogInput.Text, userId, currentFile, "0" };
                    AppHelper.Send(this, _request);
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
                    // Same payload shape as the add-army branch above, using the
                    // "pinzi_house_add_" prefix.
                    _request = new string[] { "pinzi_house_add_" + currentFile + "|" + dialogInput.Text, currentFile, dialogInput.Text, userId, currentFile, "0" };
                    AppHelper.Send(this, _request);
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
                    int _words;
                    int _fee;
                    if (!int.TryParse(AppHelper.NormalizeNumber(this, dialogInput.Text), out _words))
                    {
                        AppHelper.ShowStatus(this, "");
                        return;
                    }
                    // Word counts below 1000 are refused after parsing.
                    if (_words < 1000)
                    {
                        AppHelper.ShowStatus(this, "");
                        return;
                    }

                    // Fee tier: 10000 coins for up to 10000 words and 200000 above that. For
                    // example, 10000 words costs 10000 and 10001 costs 200000. The fee is only
                    // checked against the balance here and is not deducted in this handler.
                    _fee = 10000;
                    if (_words > 10000) _fee = 200000;
                    if (!AppHelper.HasEnoughCoins(this, _fee))
                    {
                        AppHelper.ShowStatus(this, "");
                        return;
                    }
                    // dialogHintLabel.Tag is a '*'-separated string. With fewer than two fields no
                    // request is sent, but the dialog still closes; field 1 goes into both the
                    // command string and the fifth payload slot.
                    string[] _pkParts = (dialogHintLabel.Tag as string).Split(new char[] { '*' });
                    if (_pkParts.Length > 1)
                    {
                        _request = new string[] { "pinzi_pk_add_" + _pkParts[1] + "_" + _words, currentFile, userId, _pkParts[0], _pkParts[1], _words.ToString() };
                        AppHelper.Send(this, _request);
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
                    int _coins;
                    if (!int.TryParse(AppHelper.NormalizeNumber(this, dialogInput.Text), out _coins))
                    {
                        AppHelper.ShowStatus(this, "");
                        return;
                    }

                    // The stake must lie between 1000 and 1000000 inclusive. The bounds are
                    // checked maximum first, then minimum, then the daily cap.
                    if (_coins > 1000000)
                    {
                        AppHelper.ShowStatus(this, "");
                        return;
                    }

                    if (_coins < 1000)
                    {
                        AppHelper.ShowStatus(this, "");
                        return;
                    }

                    // The day's running todayPkTotal plus this stake may not exceed 50,000,000.
                    // For example, with 49,500,000 already staked, at most 500,000 more is
                    // accepted.
                    if ((todayPkTotal + _coins) > 50000000)
                    {
                        AppHelper.ShowStatus(this, "");
                        return;
                    }

                    if (!AppHelper.HasEnoughCoins(this, _coins))
                    {
                        AppHelper.ShowStatus(this, "");
                        return;
                    }
                    // At least five '*' fields are required. Field 2 goes into the command string,
                    // and fields 1 and 3 go into the fourth and fifth payload slots.
                    string[] _pkParts = (dialogHintLabel.Tag as string).Split(new char[] { '*' });
                    if (_pkParts.Length > 4)
                    {
                        _request = new string[] { "pinzi_pk_jinbi_" + _coins + "_" + _pkParts[2], currentFile, userId, _pkParts[1], _pkParts[3], _coins.ToString() };
                        AppHelper.Send(this, _request);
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
                    int _planWords;
                    if (!int.TryParse(AppHelper.NormalizeNumber(this, dialogInput.Text), out _planWords))
                    {
                        AppHelper.ShowStatus(this, "");
                        return;
                    }
                    // Checks run in this order: parse, multiple of 100, minimum 3000, maximum
                    // 100000. For example, 2950 fails the multiple test, 2900 fails the minimum,
                    // and 100100 fails the maximum.
                    if ((_planWords % 100) != 0)
                    {
                        AppHelper.ShowStatus(this, "");
                        return;
                    }

                    if (_planWords < 3000)
                    {
                        AppHelper.ShowStatus(this, dialogPromptLabel.Text + "最少3000！");
                        return;
                    }

                    if (_planWords > 100000)
                    {
                        AppHelper.ShowStatus(this, dialogPromptLabel.Text + "最多10万！");
                        return;
                    }

                    // The required balance is 20 coins per word plus 1000. For example, 5000 words
                    // needs 101000 and the maximum of 100000 needs 2,001,000.
                    if (!AppHelper.HasEnoughCoins(this, _planWords * (20) + 1000))
                    {
                        AppHelper.ShowStatus(this, "");
                        return;
                    }
                    // dialogHintLabel.Tag goes in as the fourth field through "as string", so a
                    // Tag that is not a string is sent as null.
                    _request = new string[] { "pinzi_plan_add_" + _planWords.ToString(), currentFile, userId, dialogHintLabel.Tag as string, _planWords.ToString(), "" };
                    AppHelper.Send(this, _request);
                    #endregion
                }
                else if ((dialogTitleLabel.Tag as string) == "leftpinzi_armymima_into")
                {
                    #region
                    // The Tag must split on '*' into exactly two fields. The input must equal the
                    // first field exactly, with no trimming and with case counted. The second
                    // field then goes to AppHelper.EnterArmy, and OnArmyLabelClick runs with the
                    // same sender and args; any other field count just closes the dialog.
                    string[] _armyParts = (dialogHintLabel.Tag as string).Split(new char[] { '*' });
                    if (_armyParts.Length == 2)
                    {
                        if (dialogInput.Text != _armyParts[0])
                        {
                            AppHelper.ShowStatus(this, "");
                            return;
                        }
                        AppHelper.EnterArmy(this, _armyParts[1]);
                        OnArmyLabelClick(sender, args);
                    }
                    #endregion
                }
                else if ((dialogTitleLabel.Tag as string) == "pinzi_army_lock")
                {
                    #region
                    // Checks run in order: at most 6 characters, not exactly "0", not empty. The
                    // input appears in both the command string and the last field, next to armyId,
                    // armyName, userId and currentFile.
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
                    _request = new string[] { "pinzi_army_lock_" + dialogInput.Text, armyId, armyName, userId, currentFile, dialogInput.Text };
                    AppHelper.Send(this, _request);
                    #endregion
                }
                else if ((dialogTitleLabel.Tag as string) == "leftpinzi_housemima_into")
                {
                    #region
                    // This branch expects a string array in the Tag, not a '*' string: [0] the
                    // room id, [2] the value the input must equal, [3] the room number. Only
                    // four-element arrays are acted on.
                    string[] _houseParts = dialogHintLabel.Tag as string[];
                    if (_houseParts.Length == 4)
                    {
                        if (dialogInput.Text != _houseParts[2])
                        {
                            AppHelper.ShowStatus(this, "");
                            return;
                        }
                        // AppHelper.LeaveRoom is called before roomId and roomNumber are
                        // overwritten, so it runs while they still describe the current room.
                        // JoinRoom then receives the new id.
                        if (inRoom)
                            AppHelper.LeaveRoom(this);
                        roomId = _houseParts[0];
                        roomNumber = _houseParts[3];
                        JoinRoom(roomId);
                        // The room is stored under "ppp" keys "pr" and "ps" only when rememberRoom
                        // is "1" and the id is not "0".
                        if (rememberRoom == "1" && roomId != "0")
                        {
                            AppHelper.WriteSetting(Storage, "ppp", "pr", roomId);
                            AppHelper.WriteSetting(Storage, "ppp", "ps", roomNumber);
                        }
                        AppHelper.ShowTip(this, "已经进入" + roomNumber + "号房间开始拼字", false);
                        // The label that shows the room depends on secondaryFile. When it is empty
                        // the main room label is updated, otherwise the secondary one, and that
                        // label's click handler is called to switch to it.
                        if (secondaryFile == "")
                        {
                            mainRoomLabel.Text = roomNumber + "号房间";
                            OnMainRoomLabelClick(sender, args);
                        }
                        else
                        {
                            secondaryRoomLabel.Text = roomNumber + "号房间";
                            OnSecondaryRoomLabelClick(sender, args);
                        }

                    }
                    #endregion
                }
                else if ((dialogTitleLabel.Tag as string) == "pinzi_house_lock")
                {
                    #region
                    // Same checks and payload shape as the army lock, using houseId and houseName.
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
                    _request = new string[] { "pinzi_house_lock_" + dialogInput.Text, houseId, houseName, userId, currentFile, dialogInput.Text };
                    AppHelper.Send(this, _request);
                    #endregion
                }
                else if ((dialogTitleLabel.Tag as string) == "set_leftXigang_bookName")
                {
                    // Four panels each show three book-name slots labelled A, B and C: outline,
                    // timeline, inspiration and people. Their lists are stored as "A|B|C" under
                    // "kkk"/"ap", "mmm"/"ah", "kkk"/"aq" and "kkk"/"ar". This branch edits the
                    // outline panel.
                    if (dialogInput.Text == "")
                    {
                        AppHelper.ShowStatus(this, dialogPromptLabel.Text + "不能为空！");
                        return;
                    }
                    #region
                    // The Tag names the edited slot: label1, label2 and label3 map to A, B and C.
                    // Only the outline list is always written; another panel's list is written
                    // only if its matching slot still showed the placeholder and was renamed with
                    // it.
                    string _label = dialogHintLabel.Tag as string;
                    string _outlineBooks = "", _timelineBooks = "", _inspirationBooks = "", _peopleBooks = "";
                    if (_label == "panel_left_xigang_top_label1")
                    {
                        // Example: renaming slot 1 to "X" while outline B and C read "P" and "Q"
                        // saves "X|P|Q". Any inspiration, people or timeline A label still reading
                        // "书籍《1》" also becomes "X", and that panel's list is rebuilt from its
                        // three labels.
                        _outlineBooks = dialogInput.Text + "|" + outlineNameLabelB.Text + "|" + outlineNameLabelC.Text;
                        outlineNameLabelA.Text = dialogInput.Text;
                        if (inspirationNameLabelA.Text == "书籍《1》")
                        {
                            inspirationNameLabelA.Text = dialogInput.Text;
                            _inspirationBooks = inspirationNameLabelA.Text + "|" + inspirationNameLabelB.Text + "|" + inspirationNameLabelC.Text;
                        }
                        if (peopleNameLabelA.Text == "书籍《1》")
                        {
                            peopleNameLabelA.Text = dialogInput.Text;
                            _peopleBooks = peopleNameLabelA.Text + "|" + peopleNameLabelB.Text + "|" + peopleNameLabelC.Text;
                        }
                        if (timelineNameLabelA.Text == "书籍《1》")
                        {
                            timelineNameLabelA.Text = dialogInput.Text;
                            _timelineBooks = timelineNameLabelA.Text + "|" + timelineNameLabelB.Text + "|" + timelineNameLabelC.Text;
                        }

                    }
                    else if (_label == "panel_left_xigang_top_label2")
                    {
                        // Slot 2 follows the same rule, touching only B labels and the placeholder
                        // "书籍《2》".
                        _outlineBooks = outlineNameLabelA.Text + "|" + dialogInput.Text + "|" + outlineNameLabelC.Text;
                        outlineNameLabelB.Text = dialogInput.Text;
                        if (inspirationNameLabelB.Text == "书籍《2》")
                        {
                            inspirationNameLabelB.Text = dialogInput.Text;
                            _inspirationBooks = inspirationNameLabelA.Text + "|" + inspirationNameLabelB.Text + "|" + inspirationNameLabelC.Text;
                        }
                        if (peopleNameLabelB.Text == "书籍《2》")
                        {
                            peopleNameLabelB.Text = dialogInput.Text;
                            _peopleBooks = peopleNameLabelA.Text + "|" + peopleNameLabelB.Text + "|" + peopleNameLabelC.Text;
                        }
                        if (timelineNameLabelB.Text == "书籍《2》")
                        {
                            timelineNameLabelB.Text = dialogInput.Text;
                            _timelineBooks = timelineNameLabelA.Text + "|" + timelineNameLabelB.Text + "|" + timelineNameLabelC.Text;
                        }
                    }
                    else if (_label == "panel_left_xigang_top_label3")
                    {
                        // Slot 3 follows the same rule, touching only C labels and the placeholder
                        // "书籍《3》".
                        _outlineBooks = outlineNameLabelA.Text + "|" + outlineNameLabelB.Text + "|" + dialogInput.Text;
                        outlineNameLabelC.Text = dialogInput.Text;
                        if (inspirationNameLabelC.Text == "书籍《3》")
                        {
                            inspirationNameLabelC.Text = dialogInput.Text;
                            _inspirationBooks = inspirationNameLabelA.Text + "|" + inspirationNameLabelB.Text + "|" + inspirationNameLabelC.Text;
                        }
                        if (peopleNameLabelC.Text == "书籍《3》")
                        {
                            peopleNameLabelC.Text = dialogInput.Text;
                            _peopleBooks = peopleNameLabelA.Text + "|" + peopleNameLabelB.Text + "|" + peopleNameLabelC.Text;
                        }
                        if (timelineNameLabelC.Text == "书籍《3》")
                        {
                            timelineNameLabelC.Text = dialogInput.Text;
                            _timelineBooks = timelineNameLabelA.Text + "|" + timelineNameLabelB.Text + "|" + timelineNameLabelC.Text;
                        }
                    }
                    // An empty companion string means that panel's slot was not a placeholder, so
                    // its stored list is left as it was.
                    AppHelper.WriteSetting(Storage, "kkk", "ap", _outlineBooks);
                    if (_inspirationBooks != "")
                        AppHelper.WriteSetting(Storage, "kkk", "aq", _inspirationBooks);
                    if (_peopleBooks != "")
                        AppHelper.WriteSetting(Storage, "kkk", "ar", _peopleBooks);
                    if (_timelineBooks != "")
                        AppHelper.WriteSetting(Storage, "mmm", "ah", _timelineBooks);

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
                    // Same scheme as the outline branch, with the timeline panel as the edited
                    // one. Its list always goes to "mmm"/"ah", and the other three panels follow
                    // only while they show placeholders.
                    string _label = dialogHintLabel.Tag as string;
                    string _outlineBooks = "", _timelineBooks = "", _inspirationBooks = "", _peopleBooks = "";
                    if (_label == "panel_left_timeline_top_label1")
                    {
                        _timelineBooks = dialogInput.Text + "|" + timelineNameLabelB.Text + "|" + timelineNameLabelC.Text;
                        timelineNameLabelA.Text = dialogInput.Text;
                        if (inspirationNameLabelA.Text == "书籍《1》")
                        {
                            inspirationNameLabelA.Text = dialogInput.Text;
                            _inspirationBooks = inspirationNameLabelA.Text + "|" + inspirationNameLabelB.Text + "|" + inspirationNameLabelC.Text;
                        }
                        if (peopleNameLabelA.Text == "书籍《1》")
                        {
                            peopleNameLabelA.Text = dialogInput.Text;
                            _peopleBooks = peopleNameLabelA.Text + "|" + peopleNameLabelB.Text + "|" + peopleNameLabelC.Text;
                        }
                        if (outlineNameLabelA.Text == "书籍《1》")
                        {
                            outlineNameLabelA.Text = dialogInput.Text;
                            _outlineBooks = outlineNameLabelA.Text + "|" + outlineNameLabelB.Text + "|" + outlineNameLabelC.Text;
                        }
                    }
                    else if (_label == "panel_left_timeline_top_label2")
                    {
                        _timelineBooks = timelineNameLabelA.Text + "|" + dialogInput.Text + "|" + timelineNameLabelC.Text;
                        timelineNameLabelB.Text = dialogInput.Text;
                        if (inspirationNameLabelB.Text == "书籍《2》")
                        {
                            inspirationNameLabelB.Text = dialogInput.Text;
                            _inspirationBooks = inspirationNameLabelA.Text + "|" + inspirationNameLabelB.Text + "|" + inspirationNameLabelC.Text;
                        }
                        if (peopleNameLabelB.Text == "书籍《2》")
                        {
                            peopleNameLabelB.Text = dialogInput.Text;
                            _peopleBooks = peopleNameLabelA.Text + "|" + peopleNameLabelB.Text + "|" + peopleNameLabelC.Text;
                        }
                        if (outlineNameLabelB.Text == "书籍《2》")
                        {
                            outlineNameLabelB.Text = dialogInput.Text;
                            _outlineBooks = outlineNameLabelA.Text + "|" + outlineNameLabelB.Text + "|" + outlineNameLabelC.Text;
                        }
                    }
                    else if (_label == "panel_left_timeline_top_label3")
                    {
                        _timelineBooks = timelineNameLabelA.Text + "|" + timelineNameLabelB.Text + "|" + dialogInput.Text;
                        timelineNameLabelC.Text = dialogInput.Text;
                        if (inspirationNameLabelC.Text == "书籍《3》")
                        {
                            inspirationNameLabelC.Text = dialogInput.Text;
                            _inspirationBooks = inspirationNameLabelA.Text + "|" + inspirationNameLabelB.Text + "|" + inspirationNameLabelC.Text;
                        }
                        if (peopleNameLabelC.Text == "书籍《3》")
                        {
                            peopleNameLabelC.Text = dialogInput.Text;
                            _peopleBooks = peopleNameLabelA.Text + "|" + peopleNameLabelB.Text + "|" + peopleNameLabelC.Text;
                        }
                        if (outlineNameLabelC.Text == "书籍《3》")
                        {
                            outlineNameLabelC.Text = dialogInput.Text;
                            _outlineBooks = outlineNameLabelA.Text + "|" + outlineNameLabelB.Text + "|" + outlineNameLabelC.Text;
                        }
                    }
                    AppHelper.WriteSetting(Storage, "mmm", "ah", _timelineBooks);
                    if (_inspirationBooks != "")
                        AppHelper.WriteSetting(Storage, "kkk", "aq", _inspirationBooks);
                    if (_peopleBooks != "")
                        AppHelper.WriteSetting(Storage, "kkk", "ar", _peopleBooks);
                    if (_outlineBooks != "")
                        AppHelper.WriteSetting(Storage, "kkk", "ap", _outlineBooks);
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
                    // Same scheme with the inspiration panel edited. Its list always goes to
                    // "kkk"/"aq".
                    string _label = dialogHintLabel.Tag as string;
                    string _outlineBooks = "", _timelineBooks = "", _inspirationBooks = "", _peopleBooks = "";
                    if (_label == "panel_left_linggan_top_label1")
                    {
                        _inspirationBooks = dialogInput.Text + "|" + inspirationNameLabelB.Text + "|" + inspirationNameLabelC.Text;
                        inspirationNameLabelA.Text = dialogInput.Text;
                        if (outlineNameLabelA.Text == "书籍《1》")
                        {
                            outlineNameLabelA.Text = dialogInput.Text;
                            _outlineBooks = outlineNameLabelA.Text + "|" + outlineNameLabelB.Text + "|" + outlineNameLabelC.Text;
                        }
                        if (peopleNameLabelA.Text == "书籍《1》")
                        {
                            peopleNameLabelA.Text = dialogInput.Text;
                            _peopleBooks = peopleNameLabelA.Text + "|" + peopleNameLabelB.Text + "|" + peopleNameLabelC.Text;
                        }
                        if (timelineNameLabelA.Text == "书籍《1》")
                        {
                            timelineNameLabelA.Text = dialogInput.Text;
                            _timelineBooks = timelineNameLabelA.Text + "|" + timelineNameLabelB.Text + "|" + timelineNameLabelC.Text;
                        }

                    }
                    else if (_label == "panel_left_linggan_top_label2")
                    {
                        _inspirationBooks = inspirationNameLabelA.Text + "|" + dialogInput.Text + "|" + inspirationNameLabelC.Text;
                        inspirationNameLabelB.Text = dialogInput.Text;
                        if (outlineNameLabelB.Text == "书籍《2》")
                        {
                            outlineNameLabelB.Text = dialogInput.Text;
                            _outlineBooks = outlineNameLabelA.Text + "|" + outlineNameLabelB.Text + "|" + outlineNameLabelC.Text;
                        }
                        if (peopleNameLabelB.Text == "书籍《2》")
                        {
                            peopleNameLabelB.Text = dialogInput.Text;
                            _peopleBooks = peopleNameLabelA.Text + "|" + peopleNameLabelB.Text + "|" + peopleNameLabelC.Text;
                        }
                        if (timelineNameLabelB.Text == "书籍《2》")
                        {
                            timelineNameLabelB.Text = dialogInput.Text;
                            _timelineBooks = timelineNameLabelA.Text + "|" + timelineNameLabelB.Text + "|" + timelineNameLabelC.Text;
                        }
                    }
                    else if (_label == "panel_left_linggan_top_label3")
                    {
                        _inspirationBooks = inspirationNameLabelA.Text + "|" + inspirationNameLabelB.Text + "|" + dialogInput.Text;
                        inspirationNameLabelC.Text = dialogInput.Text;
                        if (outlineNameLabelC.Text == "书籍《3》")
                        {
                            outlineNameLabelC.Text = dialogInput.Text;
                            _outlineBooks = outlineNameLabelA.Text + "|" + outlineNameLabelB.Text + "|" + outlineNameLabelC.Text;
                        }
                        if (peopleNameLabelC.Text == "书籍《3》")
                        {
                            peopleNameLabelC.Text = dialogInput.Text;
                            _peopleBooks = peopleNameLabelA.Text + "|" + peopleNameLabelB.Text + "|" + peopleNameLabelC.Text;
                        }
                        if (timelineNameLabelC.Text == "书籍《3》")
                        {
                            timelineNameLabelC.Text = dialogInput.Text;
                            _timelineBooks = timelineNameLabelA.Text + "|" + timelineNameLabelB.Text + "|" + timelineNameLabelC.Text;
                        }
                    }
                    AppHelper.WriteSetting(Storage, "kkk", "aq", _inspirationBooks);
                    if (_outlineBooks != "")
                        AppHelper.WriteSetting(Storage, "kkk", "ap", _outlineBooks);
                    if (_peopleBooks != "")
                        AppHelper.WriteSetting(Storage, "kkk", "ar", _peopleBooks);
                    if (_timelineBooks != "")
                        AppHelper.WriteSetting(Storage, "mmm", "ah", _timelineBooks);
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
                    // Same scheme with the people panel edited. Its list always goes to
                    // "kkk"/"ar".
                    string _label = dialogHintLabel.Tag as string;
                    string _outlineBooks = "", _timelineBooks = "", _inspirationBooks = "", _peopleBooks = "";
                    if (_label == "panel_left_people_top_label1")
                    {
                        _peopleBooks = dialogInput.Text + "|" + peopleNameLabelB.Text + "|" + peopleNameLabelC.Text;
                        peopleNameLabelA.Text = dialogInput.Text;
                        if (outlineNameLabelA.Text == "书籍《1》")
                        {
                            outlineNameLabelA.Text = dialogInput.Text;
                            _outlineBooks = outlineNameLabelA.Text + "|" + outlineNameLabelB.Text + "|" + outlineNameLabelC.Text;
                        }
                        if (inspirationNameLabelA.Text == "书籍《1》")
                        {
                            inspirationNameLabelA.Text = dialogInput.Text;
                            _inspirationBooks = inspirationNameLabelA.Text + "|" + inspirationNameLabelB.Text + "|" + inspirationNameLabelC.Text;
                        }
                        if (timelineNameLabelA.Text == "书籍《1》")
                        {
                            timelineNameLabelA.Text = dialogInput.Text;
                            _timelineBooks = timelineNameLabelA.Text + "|" + timelineNameLabelB.Text + "|" + timelineNameLabelC.Text;
                        }



                    }
                    else if (_label == "panel_left_people_top_label2")
                    {
                        _peopleBooks = peopleNameLabelA.Text + "|" + dialogInput.Text + "|" + peopleNameLabelC.Text;
                        peopleNameLabelB.Text = dialogInput.Text;
                        if (outlineNameLabelB.Text == "书籍《2》")
                        {
                            outlineNameLabelB.Text = dialogInput.Text;
                            _outlineBooks = outlineNameLabelA.Text + "|" + outlineNameLabelB.Text + "|" + outlineNameLabelC.Text;
                        }
                        if (inspirationNameLabelB.Text == "书籍《2》")
                        {
                            inspirationNameLabelB.Text = dialogInput.Text;
                            _inspirationBooks = inspirationNameLabelA.Text + "|" + inspirationNameLabelB.Text + "|" + inspirationNameLabelC.Text;
                        }
                        if (timelineNameLabelB.Text == "书籍《2》")
                        {
                            timelineNameLabelB.Text = dialogInput.Text;
                            _timelineBooks = timelineNameLabelA.Text + "|" + timelineNameLabelB.Text + "|" + timelineNameLabelC.Text;
                        }
                    }
                    else if (_label == "panel_left_people_top_label3")
                    {
                        _peopleBooks = peopleNameLabelA.Text + "|" + peopleNameLabelB.Text + "|" + dialogInput.Text;
                        peopleNameLabelC.Text = dialogInput.Text;
                        if (outlineNameLabelC.Text == "书籍《3》")
                        {
                            outlineNameLabelC.Text = dialogInput.Text;
                            _outlineBooks = outlineNameLabelA.Text + "|" + outlineNameLabelB.Text + "|" + outlineNameLabelC.Text;
                        }
                        if (inspirationNameLabelC.Text == "书籍《3》")
                        {
                            inspirationNameLabelC.Text = dialogInput.Text;
                            _inspirationBooks = inspirationNameLabelA.Text + "|" + inspirationNameLabelB.Text + "|" + inspirationNameLabelC.Text;
                        }
                        if (timelineNameLabelC.Text == "书籍《3》")
                        {
                            timelineNameLabelC.Text = dialogInput.Text;
                            _timelineBooks = timelineNameLabelA.Text + "|" + timelineNameLabelB.Text + "|" + timelineNameLabelC.Text;
                        }
                    }
                    AppHelper.WriteSetting(Storage, "kkk", "ar", _peopleBooks);
                    if (_outlineBooks != "")
                        AppHelper.WriteSetting(Storage, "kkk", "ap", _outlineBooks);
                    if (_inspirationBooks != "")
                        AppHelper.WriteSetting(Storage, "kkk", "aq", _inspirationBooks);
                    if (_timelineBooks != "")
                        AppHelper.WriteSetting(Storage, "mmm", "ah", _timelineBooks);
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
                    // The value is the target word count per chapter. It is parsed after
                    // NormalizeNumber, like the other numeric branches.
                    int _wordsPerChapter = 0;
                    if (!int.TryParse(AppHelper.NormalizeNumber(this, dialogInput.Text), out _wordsPerChapter))
                    {
                        AppHelper.ShowStatus(this, "");
                        return;
                    }
                    // If AppHelper.IsBusy reports other work, nothing happens. Otherwise BusyState
                    // = 5 marks this job, and every exit below must set it back to 0.
                    if (AppHelper.IsBusy(this)) return;
                    BusyState = 5;
                    AppHelper.ShowStatus(this, "");
                    // The right panel is hidden for the whole job. rightPanelWasShown records
                    // whether RestoreLayout must bring it back, either in finally for early
                    // returns or after the tail below.
                    bool rightPanelWasShown = false;
                    if (rightPanel.Visible)
                    {
                        rightPanel.Visible = false;
                        rightPanelWasShown = true;
                    }
                    try
                    {
                        // Unsaved edits are saved first. If SaveDocument returns
                        // "error_save_mzds", the job stops before any backup or text change.
                        if (documentChanged && AppHelper.SaveDocument(this) == "error_save_mzds")
                        {
                            AppHelper.ShowStatus(this, "");
                            BusyState = 0;
                            return;
                        }
                        AppHelper.ShowStatus(this, "");
                        Application.DoEvents();
                        string _saveDir = AppHelper.GetBackupDirectory(Storage);
                        // The backup name joins the backup directory, "noDel_备份_", a fixed label,
                        // a yyyyMMddHHmmssfff timestamp and the document's file name. The file
                        // copied is the one on disk at MainDocument.Tag, and any existing backup
                        // of the same name is overwritten.
                        string _oldFile = _saveDir + "noDel_备份_" + "批量分章时备份" + System.DateTime.Now.ToString("yyyyMMddHHmmssfff") + AppHelper.GetFileName(MainDocument.Tag.ToString(), "", this);
                        try
                        {
                            //创建主目录
                            if (!Directory.Exists(_saveDir)) Directory.CreateDirectory(_saveDir);
                            //备份整个txt文件
                            File.Copy(MainDocument.Tag.ToString(), _oldFile, true);
                        }
                        catch (Exception err)
                        {
                            // A failed backup is logged and ends the job, so the text is never
                            // rewritten without a backup copy.
                            AppHelper.LogError(this, err.ToString());
                            AppHelper.ShowStatus(this, "");
                            BusyState = 0;
                            return;
                        }
                        AppHelper.ShowStatus(this, "");
                        Application.DoEvents();
                        // The chapter tree is rebuilt from the just-saved text before its last
                        // chapter node is read.
                        RefreshChapterTree();
                        AppHelper.ShowStatus(this, "");
                        Application.DoEvents();

                        // The work is done on string copies. The editors receive the results only
                        // once splitting finishes, so a caught exception leaves their text
                        // unchanged.
                        string _mainText = MainDocument.Text;
                        string _secondText = SecondaryDocument.Text;
                        string _chapterName = "";
                        int _count = 0;
                        string _docId = "";
                        int _searchPos = 0;

                        // The second-to-last top-level node of leftTree is the one inspected. With
                        // fewer than two nodes the job aborts.
                        if (leftTree.Nodes.Count > 1)
                        {
                            TreeNode _lastNode = leftTree.Nodes[leftTree.Nodes.Count - 2];
                            string[] _parts;
                            // If that node has children, its last child is the chapter to continue
                            // from; otherwise the node itself is used.
                            if (_lastNode.Nodes.Count > 0)
                            {
                                _docId = _lastNode.Nodes[_lastNode.Nodes.Count - 1].Name;
                                // A node Name must split on '-' into three fields. The first is
                                // the document id, and the sum of the other two becomes _count,
                                // the offset where word counting starts. For example, "2-1500-8"
                                // gives _docId "2" and _count 1508.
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
                                // When the node is the message saying no "第X章 XXX" chapters exist,
                                // a heading "第1章 " plus "\n" is put at the top of the secondary
                                // text if SecondaryViewLabel is visible (_docId "1"), or else at
                                // the top of the main text (_docId "2"). _count becomes 4 + 1 = 5,
                                // just past that new line.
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

                            // A chapter whose name starts with 楔子, 尾声, 序 or 番外 cannot be
                            // continued, and the job aborts.
                            if (_chapterName.IndexOf("楔子") == 0 || _chapterName.IndexOf("尾声") == 0 || _chapterName.IndexOf("序") == 0 || _chapterName.IndexOf("番外") == 0)
                            {
                                AppHelper.ShowStatus(this, "");
                                BusyState = 0;
                                return;
                            }

                            // The default button here is Button1 (Yes). Declining resets BusyState
                            // and returns, and the finally block restores the panel.
                            if (System.Windows.Forms.MessageBox.Show("您确定从 \r\n\r\n" + _chapterName + "\r\n\r\n开始继续往下按  " + _wordsPerChapter.ToString() +
                                "  字一章自动插入新章节序号吗？", "确认 - 大神码字", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                                 MessageBoxDefaultButton.Button1) == DialogResult.No)
                            {
                                BusyState = 0;
                                return;
                            }

                            // SuppressMainTextSync is set before either editor is rewritten.
                            // Exceptions are caught below, so once set it is always cleared in the
                            // tail after the try.
                            SuppressMainTextSync = true;
                            string _segment = "";
                            // The search starts _wordsPerChapter characters past _count, so the
                            // first line end considered is at least that far in. After that the
                            // search moves forward one line at a time until the counted words
                            // reach the target.
                            _searchPos = _count + _wordsPerChapter;
                            // "2" means the chapter lives in the main text. Any other id means the
                            // secondary text is split first, and the chapter then carries over
                            // into the main text.
                            if ("2" == _docId)
                            {
                                while (_searchPos < _mainText.Length)
                                {
                                    // _lineEnd is the next "\n" at or after _searchPos; with no
                                    // newline left it falls back to the last character index. The
                                    // words from _count to _lineEnd are counted: too few moves the
                                    // search past this line, and enough inserts a heading after
                                    // it.
                                    int _lineEnd = _mainText.IndexOf("\n", _searchPos);
                                    if (_lineEnd == -1) _lineEnd = _mainText.Length - 1;
                                    _segment = _mainText.Substring(_count, _lineEnd - _count);
                                    int _words = AppHelper.CountWords(this, _segment);
                                    if (_words < _wordsPerChapter)
                                        _searchPos = _lineEnd + 1;
                                    else
                                    {
                                        _chapterName = getNextChapterName(_chapterName, 0);
                                        // getNextChapterName derives the next heading from the
                                        // previous one. Inserting "\n" + name + "\n" at _lineEnd +
                                        // 1 puts the next chapter's text at _lineEnd + length + 3.
                                        // For example, _lineEnd 2000 and a 3-character name give a
                                        // new _count of 2006.
                                        _mainText = _mainText.Insert(_lineEnd + 1, "\n" + _chapterName + "\n");
                                        _count = _lineEnd + _chapterName.Length + 3;
                                        _searchPos = _count + _wordsPerChapter;
                                        AppHelper.ShowStatus(this, "已经插入" + _chapterName + "！");
                                        Application.DoEvents();
                                    }
                                }
                                // The main editor is written once, after all headings are in
                                // place.
                                MainDocument.Text = _mainText;
                            }
                            else
                            {
                                while (_searchPos < _secondText.Length)
                                {
                                    int _lineEnd = _secondText.IndexOf("\n", _searchPos);
                                    // Same fallback and counting as the main-text loop, applied to
                                    // the secondary text.
                                    if (_lineEnd == -1) _lineEnd = _secondText.Length - 1;
                                    _segment = _secondText.Substring(_count, _lineEnd - _count);
                                    int _words = AppHelper.CountWords(this, _segment);
                                    if (_words < _wordsPerChapter)
                                        _searchPos = _lineEnd + 1;
                                    else
                                    {
                                        _chapterName = getNextChapterName(_chapterName, 0);
                                        _secondText = _secondText.Insert(_lineEnd + 1, "\n" + _chapterName + "\n");
                                        _count = _lineEnd + _chapterName.Length + 3;
                                        _searchPos = _count + _wordsPerChapter;
                                        AppHelper.ShowStatus(this, "已经插入" + _chapterName + "！");
                                        Application.DoEvents();
                                    }
                                }

                                // The tail of the secondary text after the last heading counts
                                // toward the chapter that continues into the main text. For
                                // example, a target of 3000 with a 1200-word tail gives
                                // _remainingWords 1800, so the first heading in the main text goes
                                // after the line where the main text's prefix reaches 1800 words.
                                _segment = _secondText.Substring(_count);
                                int _remainingWords = _wordsPerChapter - AppHelper.CountWords(this, _segment);
                                _searchPos = _remainingWords;
                                while (_searchPos < _mainText.Length)
                                {
                                    int _lineEnd = _mainText.IndexOf("\n", _searchPos);
                                    if (_lineEnd == -1) _lineEnd = _mainText.Length - 1;
                                    // This count starts at 0 rather than _count, because the
                                    // current chapter began in the secondary text and the main
                                    // text's opening lines are its remainder.
                                    _segment = _mainText.Substring(0, _lineEnd);
                                    int _words = AppHelper.CountWords(this, _segment);
                                    if (_words < _remainingWords)
                                        _searchPos = _lineEnd + 1;
                                    else
                                    {
                                        _chapterName = getNextChapterName(_chapterName, 0);
                                        _mainText = _mainText.Insert(_lineEnd + 1, "\n" + _chapterName + "\n");
                                        _count = _lineEnd + _chapterName.Length + 3;
                                        _searchPos = _count + _wordsPerChapter;
                                        AppHelper.ShowStatus(this, "已经插入" + _chapterName + "！");
                                        Application.DoEvents();
                                        // Only one carry-over heading is inserted here. The loop
                                        // below continues the normal splitting from the _count and
                                        // _searchPos just set.
                                        break;
                                    }
                                }

                                // Regular splitting through the rest of the main text, the same as
                                // the loop used for _docId "2".
                                while (_searchPos < _mainText.Length)
                                {
                                    int _lineEnd = _mainText.IndexOf("\n", _searchPos);
                                    if (_lineEnd == -1) _lineEnd = _mainText.Length - 1;
                                    _segment = _mainText.Substring(_count, _lineEnd - _count);
                                    int _words = AppHelper.CountWords(this, _segment);
                                    if (_words < _wordsPerChapter)
                                        _searchPos = _lineEnd + 1;
                                    else
                                    {
                                        _chapterName = getNextChapterName(_chapterName, 0);
                                        _mainText = _mainText.Insert(_lineEnd + 1, "\n" + _chapterName + "\n");
                                        _count = _lineEnd + _chapterName.Length + 3;
                                        _searchPos = _count + _wordsPerChapter;
                                        AppHelper.ShowStatus(this, "已经插入" + _chapterName + "！");
                                        Application.DoEvents();
                                    }
                                }
                                // Both editors are written back only after every insertion is
                                // done.
                                SecondaryDocument.Text = _secondText;
                                MainDocument.Text = _mainText;
                            }
                        }
                        else
                        {
                            // Fewer than two top-level tree nodes leaves nothing to continue from,
                            // so the job aborts with BusyState reset.
                            AppHelper.ShowStatus(this, "");
                            BusyState = 0;
                            return;
                        }
                    }
                    catch (Exception err2)
                    {
                        // An exception during splitting is logged, and control still reaches the
                        // tail below. BusyState is still 5 when finally runs, so in that case the
                        // panel is restored by the check after the tail instead.
                        AppHelper.ShowStatus(this, "");
                        AppHelper.LogError(this, err2.ToString());
                    }
                    finally
                    {
                        //提前返回时（BusyState 已归零）也恢复右侧面板
                        if (BusyState == 0 && rightPanelWasShown && !rightPanel.Visible)
                            AppHelper.RestoreLayout(this, Size.Width, Size.Height);
                    }
                    // Reached only when splitting finishes or an exception is caught; early
                    // returns skip this tail. The sync flag is cleared before BusyState so that
                    // the reload below runs with both back to normal.
                    SuppressMainTextSync = false;
                    BusyState = 0;
                    AppHelper.ShowStatus(this, "");
                    Application.DoEvents();
                    // Reload, tree refresh and save run in that order, with a status update and
                    // Application.DoEvents between steps so pending UI messages are processed
                    // during the long job. The save result is not checked here.
                    AppHelper.ReloadDocument(this);
                    AppHelper.ShowStatus(this, "");
                    Application.DoEvents();
                    RefreshChapterTree();
                    AppHelper.ShowStatus(this, "");
                    Application.DoEvents();
                    AppHelper.SaveDocument(this);
                    AppHelper.ShowStatus(this, "");
                    Application.DoEvents();
                    // This covers the normal and exception paths, where finally saw BusyState
                    // still at 5 and did not restore the panel.
                    if (rightPanelWasShown && !rightPanel.Visible)
                        AppHelper.RestoreLayout(this, Size.Width, Size.Height);
                    Application.DoEvents();
                    #endregion
                }
                // Reached only by branches that did not return early. It calls OnDialogCloseClick
                // with the original sender and args.
                OnDialogCloseClick(sender, args);
            }
        }
    }
}
