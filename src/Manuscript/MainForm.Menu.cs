/*
 * Handles the main window's menu and toolbar actions for a writing editor: saving and exporting
 * the document, opening files, renaming, the recent-files menu, the document-folder tree, settings
 * windows, and word-count or time locks. The constructor gives every field its starting value
 * before `InitializeComponent` runs, so designer-wired handlers never see unset state. Most
 * handlers hand the real work to `AppHelper`, passing `this`, and report problems through
 * `AppHelper.ShowStatus`. Tree handlers rely on node `Tag` strings ("Directory", "File",
 * "top_Directory", "None") set by `FillDocumentBox` and `AppHelper.FillFolderTree`, and on node
 * `Name` holding the full path. `BusyState` and `lockMode` act as shared guards that block saving
 * or exiting while other work is in progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using App.Confirmation;
using App.Info;
using App.Main;
using Manuscript2;

namespace Manuscript
{
    internal sealed partial class MainForm : Form
    {


        /// <summary>
        /// Sets every field to a known default, builds the collections and lookup tables, then
        /// creates the designer controls and turns on double-buffered custom painting. Field
        /// defaults are assigned before `InitializeComponent` because designer-created controls can
        /// raise events whose handlers read these fields.
        /// </summary>
        public MainForm()
        {
            components = null;
            // A bar-separated word list. The string starts with a separator, so every entry,
            // including the first, is preceded by '|'.
            sensitiveWords = "|k粉|白粉|冰毒|情色|龟头|fuck|sex|乱交|色色|婊子|凌辱|胯下|阴唇|小穴|强暴|精液|兽交|群交|叫床|援交|欲望|情欲|色欲|激情|调教|乱伦|私处|作爱|做爱|阴茎|阳具|阴道|阴蒂|肉棍|肉棒|肉洞|荡妇|阴囊|睾丸|射精|口交|屁眼|阴户|阴门|下体|阴毛|鸡巴|性欲|迷药|窃听|迷奸|春药|妓女|妓院|情妇|一夜情|二奶|罩杯|色狼|处女|床伴|青楼|内裤|底裤|内衣|亵衣|色魔|熟女|避孕套|波霸|初夜|蕾丝包养|上床|蹂躏|采花|偷欢|赤裸|猎艳|勾引|强奸|好色|淫荡|自慰|偷精|卖淫|性爱|性骚扰|意淫|抽插|破处|吹萧|打炮|失身|失禁|一夜|情人|玩偶|娇妻|流氓|情夫|小寡妇|老公们|禽兽|春色|春光|春梦|猛男|艳星|艳行|艳遇|艳记|艳事|艳史|金瓶|禁果|诱惑|缠绵|暧昧|纵情|饥渴|出轨|呻吟|闷骚|风骚|堕落|坠落|沉沦|御用|调情|调戏|风流|不良|寻欢|合欢|偷情|偷腥|挑情|同眠|八九|绝经|视聊|操他|操她|玉图|艳影|艳图|艳漫|寻情|香纱|涩文|涩书|情涩|女涩|嫩嫩|辣图|劲片|激爽|激辣|猛片|媚妙|妹力|骚妖|凸点|双峰|酥胸|臀沟|双沟|巨波|女优|娇点|裸戏|消魂|命根|嘿咻|黄片|云雨|禁区|咪咪|爱液|禁片|色图|AV|SM|胴体|裸体|三级|A级|A片|淫欲|绳虐|手淫|交媾|淫图|舔奶|肛门|贱货|失密|花逼|奸淫|日你|B样|我日|他妈|干你|你妈|贱比|贱逼|龟公|肛交|精子|性交|逼样|妈批|操你|大逼|操比|淫水|操逼|狂操|操蛋|傻逼|阴水|我操|傻B|鸡八|招妓|奶子|狗屎|烂比|包皮|烂逼|狗娘|骚货|发骚|猪操|狗操|狗B|群奸|卖比|二B|卖逼|二逼|反共|学运|台盟|台独|学潮|六四|法论|天葬|天怒|蒙独|封杀|北韩|自焚|毛片|淫秽|淫乱|裸照|欲火|褪去|妖媚|娇躯|挑逗|粉嫩|娇小|坚挺|爱抚|唇瓣|含住|屁股|湿吻|敏感|双腿|美艳|香艳|臀部|肉体|娇吟|红唇|啪啪啪|美少女|大腿|火辣|风尘|性感|白花花|玉体|高耸|水嫩|禁忌|小嘴|胸前|禄山之爪|肉球|胸脯";

            #region "很多、不便的声明"
            targetPath = "";
            backupPath = "";

            SuppressMainTextSync = false;
            SuppressInspirationSync = false;
            SuppressPeopleSync = false;
            confirmDelete = false;

            SuppressTimelineSync = false;
            documentChanged = false;
            cqt = false;
            cqu = false;
            HasUnsavedInspiration = false;
            cqw = false;
            HasUnsavedPeopleNote = false;
            peopleNoteTouched = false;
            cqz = false;

            cra = false;
            HasUnsavedTimeline = false;
            timelineTouched = false;
            ActionLog = "";

            KeepOnTop = false;
            crf = false;
            crg = "";
            IndentMode = "";
            cri = "";
            crj = "";

            crk = false;
            crl = "";

            crm = 2000;
            crn = false;

            cro = "";
            isExiting = false;
            crq = "";

            crr = "";
            crs = false;
            crt = "";
            cru = "";
            crv = "";
            crw = false;

            crx = 0;
            cry = 0;
            crz = 1;
            csa = 1;
            csb = 1;
            csc = 1;
            csd = 0;
            cse = 0;
            csf = 1;
            csg = 1;
            writtenWords = 0;
            csi = 0;
            lockMode = "";
            lockWordsTarget = 0;
            csl = 0;
            csm = 0;
            csn = 0;
            cso = 0;
            csp = 0;
            csq = "";
            csr = 0;
            css = 0;
            cst = 0;
            csu = 0;
            csv = 3;
            csw = 60;
            csx = "";
            csy = "";
            csz = "";
            cta = "";
            ctb = "";
            ctc = "";
            ctd = "";
            cte = "";
            ctf = "";
            ctg = "";
            cth = "";
            cti = "";
            ctj = 360;
            ctk = 360;
            ctl = 360;
            ctm = 360;
            ctn = 360;
            cto = 360;
            ctp = 360;
            ctq = 360;
            ctr = "";
            cts = "";
            ctt = 0;
            ctu = 0;
            ctv = "";
            ctw = 0;
            ctx = 0;
            cty = 0;
            ctz = 0;
            cua = 0;
            // Starts at construction time, so any comparison against it begins from the moment the
            // window was created.
            unlockTime = System.DateTime.Now;
            cuc = 0;
            cud = "";
            cue = 2400;
            wealth = 0.0M;
            cug = 1;
            cuh = 0;
            cui = 0;
            cuj = 0;
            cuk = 0;
            ScreenWidth = 1000;
            ScreenHeight = 768;
            cun = 1000;
            cuo = 768;

            cup = 1;
            cuq = 0;
            cur = 0;
            cus = 0;
            statusText = "";
            cuu = 0;
            // A fixed moment far in the past, so it is earlier than any real save time.
            lastSaveTime = Convert.ToDateTime("1980/9/01 17:22:34").ToLocalTime();

            BusyState = 0;
            cux = 0;

            cuy = 0;
            cuz = 0;
            cva = 0;
            cvb = 0;
            cvc = 0;
            // -1 acts as a "no position yet" marker, since 0 is a valid caret index.
            caretPosition = -1;
            cve = 0;
            cvf = 1;
            cvg = 0;
            cvh = 0;
            cvi = 0;
            // Starts as the string "0", not empty.
            currentFile = "0";
            searchPosition = 0;
            cvl = -1;
            cvm = -1;
            cvn = -1;
            cvo = -1;
            cvp = -1;
            cvq = -1;
            cvr = -1;
            cvs = -1;
            cvt = -1;
            cvu = -1;
            cvv = -1;
            cvw = -1;
            cvx = -1;
            cvy = -1;
            cvz = -1;
            cwa = -1;
            cwb = 0;
            cwc = 0;
            cwd = 0;
            cwe = 0;
            cwf = 100;
            cwg = 100;
            cwh = 0;
            cwi = 0;
            cwj = 0;
            cwk = 0;
            cwl = 0;
            cwm = 20;
            // Holds 21 widths: 10 first, then groups of four, each group rising by 100 and
            // starting 100 higher than the previous one (200–500, 300–600, … 600–900).
            columnWidths = new int[]
            {
                10,
                200,
                300,
                400,
                500, 
                300,
                400,
                500,
                600,
                400,
                500,
                600,
                700,
                500,
                600,
                700,
                800,
                600,
                700,
                800,
                900
            };
            // Index 0 is a short label. Indices 1–20 are five stages of four rounds each, so index
            // n is round n: for example, index 5 opens stage two, round 1.
            levelSlogans = new string[]
            {
"第一关","大漠孤烟直，将军夜引弓！\r第一关：诸神诞生，第１回合",
"黄河远上白云间，衡阳雁去无留意！\r第一关：诸神诞生，第２回合",
"千嶂里，人不寐！\r第一关：诸神诞生，第３回合",
"十步杀一人,千里不留行！\r第一关：诸神诞生，第４回合",
"饮不尽的杯中酒，杀不完的仇人头！\r第二关：复仇者联盟，第１回合",
"银鞍照白马，事了拂衣去！\r第二关：复仇者联盟，第２回合",
"借问谁家子？幽并游侠儿！\r第二关：复仇者联盟，第３回合",
"凌厉越万里，抚剑独行游！\r第二关：复仇者联盟，第４回合",
" 白马饰金羁，连翩西北驰！\r第三关：快意恩仇，第１回合",
"杀人租市旁，吴刀鸣手中！\r第三关：快意恩仇，第２回合",
"雁在弓前落，云从阵后浮！\r第三关：快意恩仇，第３回合",
"酒后竞风采，三杯弄宝刀！\r第三关：快意恩仇，第４回合",
" 一身转战三千里，一剑曾当百万师！\r第四关：煮酒论英雄，第１回合",
"来如雷霆收震怒，罢如江海凝清光！\r第四关：煮酒论英雄，第２回合",
"杀人辽水上，走马渔阳归！\r第四关：煮酒论英雄，第３回合",
"玉剑膝边横，金杯马上倾！\r第四关：煮酒论英雄，第４回合",
"五十弦翻塞外声，沙场秋点兵！\r第五关：封神之战，第１回合",
" 壮志饥餐胡虏肉 笑谈渴饮匈奴血！\r第五关：封神之战，第２回合",
"抱剑入帝都，紫禁之巅剑意横！\r第五关：封神之战，第３回合",
"宏图霸业谈笑中，不胜人生一场醉！\r第五关：封神之战，第４回合"
            };
            // Ten announcements, one for each of the first ten tasks, numbered with circled
            // digits.
            pomodoroTasks = new string[]
            {
"现在开始第①个番茄任务",
"现在开始第②个番茄任务",
"现在开始第③个番茄任务",
"现在开始第④个番茄任务",
"现在开始第⑤个番茄任务",
"现在开始第⑥个番茄任务",
"现在开始第⑦个番茄任务",
"现在开始第⑧个番茄任务",
"现在开始第⑨个番茄任务",
"现在开始第⑩个番茄任务"
            };

            // Twelve rank titles separated by '|', ordered from lowest to highest.
            rankNames = "小兵|班长|排长|连长|营长|团长|旅长|师长|军长|司令|元帅|大元帅";
                cwr = false;
            cws = null;
            cwt = "";
            readingFile = "";
            InspirationTitle = "";
            PeopleTitle = "";
            outlineFile = "";
            timelineFile = "";
            cwz = ".";
            documentFolder = "";
            cxb = "";
            activePanel = "";
            // Starts with a comma, and each window handle appended later is followed by one. Every
            // handle therefore sits between two commas, so a lookup like ",123," cannot match part
            // of another handle.
            PopupHandles = ",";
            userId = "";
            cxf = "";
            cxg = "";
            cxh = "";
            recentFiles = "";

            cxj = "";

            cxk = "";

            cxl = "";
            cxm = "";
            cxn = "";

            cxo = "";
            cxp = "";
            cxq = "";
            cxr = "";
            cxs = "";
            cxt = "";
            cxu = "";
            cxv = "";
            cxw = "";

            cxx = "";
            cxy = "";
            cxz = "";
            cya = "";
            cyb = "";
            cyc = "";
            cyd = "";
            cye = "";
            cyf = "";
            cyg = "";

            cyh = "";
            cyi = "";
            tooltipText = "";

            cyk = 0;

            cyl = "";
            cym = "";
            cyn = "";
            cyo = "";
            cyp = "";
            cyq = "";
            cyr = "";
            rightSidePanels = "";
            cyt = "";
            cyu = "";

            cyv = "";
            cyw = "";
            cyx = "";
            cyy = "";
            cyz = "";

            cza = "";
            czb = "";
            czc = "";
            czd = "";
            cze = "";
            czf = "";
            armyName = "";

            czh = "0";
            armyId = "";

            czj = "0";
            houseName = "";

            czl = "0";
            houseId = "";

            czn = "0";
            czo = "";

            czp = 0;
            czq = 0;
            czr = 0;
            czs = 0;

            czt = false;
            czu = false;
            czv = "";
            czw = "";

            czx = "";
            czy = "";
            czz = "";
            daa = "";
            dab = "";
            dac = "";

            dad = "";

            dae = "";
            daf = "";
            dag = "";
            dah = "0";
            dai = "1";
            daj = "0";
            dak = "1";
            dal = "pinzilou";
            dam = "plan_tod";
            dan = "";

            dao = 0;
            dap = 0;
            daq = 0;
            dar = 0;
            das = 0;
            dat = 0;
            dau = 0;
            dav = 0;

            daw = "2n0";

            dax = "";
            day = "";
            daz = "";
            dba = "";
            dbb = "";
            dbc = "";
            dbd = "";

            dbe = 0;
            dbf = "";
            dbg = "1";

            dbh = 900;
            dbi = 600;
            dbj = 0;
            dbk = 0;
            dbl = 0;
            dbm = 0;
            dbn = 0;
            dbo = 0;
            dbp = 0;
            dbq = 0;
            dbr = 0;
            dbs = 0;
            messageText = "";
            isReadOnly = false;
            #endregion

            displayFont = null;
            // Holds the tick count of a moment ten days after construction.
            DateTime limit = DateTime.Now;
            limit = limit.AddDays(10d);
            totalBytes = limit.Ticks;
            reportTitle = "";

            dcf = 0;
            dcg = 0;
            reportBody = "";

            #region "字段的初始化"
            aliasMap = new Dictionary<string, string>();

            dcj = new Dictionary<string, string>();
            InspirationEntries = new Dictionary<int, string>();
            PeopleEntries = new Dictionary<int, string>();
            dcm = new Dictionary<int, string>();
            TimelineEntries = new Dictionary<int, string>();
            pageState = default(FormState);

            Storage = new WorkspaceStorage();
            exportWriter = new AppConfig();

            settingsWindow = null;
            helpWindow = null;
            profileStore = null;
            dcu = null;
            dcv = null;
            dcw = null;
            secondaryWindow = null;
            dcy = null;
            dcz = null;
            dda = null;
            toolWindow = null;
            ddc = null;
            ddd = null;
            dde = null;
            secondaryWindow2 = null;
            ddg = null;
            suggestionPopup = null;

            resultTable = new DataTable();
            ddj = new DataTable();

            isRunning = false;

            ddm = 0;
            ddn = 0;
            ddo = 0;
            ddp = 0;
            ddq = 0;
            ddr = 0;
            dds = 10;
            ddt = 20;
            ddu = 30;
            ddv = 40;
            ddw = 50;
            targetNumber = 0;

            circledNumbers = new string[]
            {
                "①",
                "②",
                "③",
                "④",
                "⑤",
                "⑥",
                "⑦",
                "⑧",
                "⑨",
                "⑩",
                "⑾"
            };

            nightMode = false;
            dea = 1;
            deb = 0;
            lastTextLength = 0;
            selectedIndex = 0;

            isLoaded = false;
            def = 0;
            fileCount = 0;

            // Starts at -1, unlike the other counters, so "not counted yet" can be told apart from
            // zero.
            folderCount = -1;
            errorCount = 0;
            warningCount = 0;
            visibleRows = 0;

            // Created here and never added to the form's controls in this code.
            del = new TreeView();

            scrollOffset = 1;
            isDirty = true;
            highlightColor = Color.DimGray;

            // With no options set, this matches three kinds of token. It matches any single
            // character outside the 0x00–0xFF range that is not whitespace, so each CJK character
            // is one match. It also matches a run of lowercase ASCII letters, digits or
            // underscores, and a lone hyphen. Example: "写hello-2" gives "写", "hello", "-", "2",
            // which is four matches. Uppercase Latin letters match neither alternative.
            wordRegex = new System.Text.RegularExpressions.Regex("[^\\x00-\\xff\\s]|[a-z_0-9]+|-");

            pendingList = new ArrayList();
            maxRetries = 0;
            #endregion

            InitializeComponent();

            // Style changes are wrapped so that a failure here does not stop the form from
            // opening.
            try
            {
                SetStyle(ControlStyles.UserPaint, true); //用户自绘制
                SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                SetStyle(ControlStyles.DoubleBuffer, true);//双缓冲
                SetStyle(ControlStyles.ResizeRedraw, true); //调整时重绘
                SetStyle(ControlStyles.OptimizedDoubleBuffer, true); //Windows双缓冲
            }
            catch
            { }

            // Puts the input method into half-width mode. A failure is ignored, because the
            // setting is optional.
            try
            {
                ImeMode = ImeMode.OnHalf;
            }
            catch
            {

            }

        }


        /// <summary>
        /// Deletes the selected tree entry from disk and from the tree. Only nodes tagged exactly
        /// "Directory" or "File" qualify, so the root ("top_Directory") and the blank spacer
        /// ("None") fall through to the status message.
        /// </summary>
        private void DeleteSelectedNode(object sender, EventArgs args)
        {
            if (rightTree.SelectedNode == null)
            {
                AppHelper.ShowStatus(this, "");
                return;
            }
            if (rightTree.SelectedNode.Tag.ToString() == "Directory")
            {
                string dir1 = rightTree.SelectedNode.Name;
                if (Directory.Exists(dir1))
                {
                    DirectoryInfo del1 = new DirectoryInfo(dir1);
                    // Only an empty directory is removed; any subfolder or file inside it stops
                    // the delete.
                    if (del1.GetDirectories().Length > 0 || del1.GetFiles().Length > 0)
                    {
                        AppHelper.ShowStatus(this, "");
                        return;
                    }
                    try
                    {
                        del1.Delete();
                        // The tree node is removed only after the disk delete succeeds, so a
                        // failure leaves both the folder and the node in place.
                        rightTree.SelectedNode.Remove();
                        AppHelper.ShowTip(this, "已经删除" + dir1, false);
                    }
                    catch (Exception ex)
                    {
                        AppHelper.LogError(this, ex.ToString());
                        AppHelper.ShowStatus(this, "");
                    }
                }
            }
            else if (rightTree.SelectedNode.Tag.ToString() == "File")
            {
                string file1 = rightTree.SelectedNode.Name;
                if (File.Exists(file1))
                {
                    FileInfo del1 = new FileInfo(file1);
                    if (MessageBox.Show("确定要永久删除" + rightTree.SelectedNode.Text + "吗？删除后不可恢复！", "确认 - 大神码字", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                    {
                        try
                        {
                            // Copies the file into the backup directory before deleting it. If the
                            // copy throws, the delete below never runs. The timestamp uses
                            // full-width '／' and '：', which are legal in Windows file names, while
                            // ASCII '/' and ':' are not.
                            File.Copy(file1, AppHelper.GetBackupDirectory(Storage) + DateTime.Now.ToString("yyyy／MM／dd HH：mm：ss") + "删除时备份" + del1.Name, true);
                            del1.Delete();
                            rightTree.SelectedNode.Remove();
                            AppHelper.ShowTip(this, "已经删除" + file1, false);
                        }
                        catch (Exception ex)
                        {
                            AppHelper.LogError(this, ex.ToString());
                            AppHelper.ShowStatus(this, "");
                        }
                    }
                }
            }
            else
            {
                AppHelper.ShowStatus(this, "");
            }
        }

        /// <summary>
        /// Rebuilds the children of the selected folder from disk. If a file is selected, its
        /// parent folder is rebuilt and the same file is selected again afterwards.
        /// </summary>
        private void RefreshSelectedFolder(object sender, EventArgs args)
        {
            if (!Directory.Exists(documentFolder))
            {
                AppHelper.ShowStatus(this, "");
                return;
            }
            if (rightTree.SelectedNode == null)
            {
                AppHelper.ShowStatus(this, "");
                return;
            }
            string selectedFile = "";
            if (rightTree.SelectedNode.Tag.ToString() == "File")
            {
                selectedFile = rightTree.SelectedNode.Name;
                // The file's path is kept in `selectedFile` before selection moves to the parent,
                // because the old node is discarded when the children are cleared.
                rightTree.SelectedNode = rightTree.SelectedNode.Parent;
            }
            // The `IndexOf` test accepts both "Directory" and "top_Directory", so the root can be
            // refreshed too. Spacer nodes tagged "None" do nothing.
            if (rightTree.SelectedNode.Tag.ToString().IndexOf("Directory") >= 0)
            {
                rightTree.SelectedNode.Nodes.Clear();
                AppHelper.FillFolderTree(rightTree.SelectedNode.Name, rightTree.SelectedNode, this, 2);
                // When the selection was a folder, `selectedFile` is empty and this lookup only
                // keeps the folder selected.
                TreeNode node = AppHelper.FindNode(this, rightTree.SelectedNode, selectedFile);
                if (node != null)
                {
                    rightTree.SelectedNode = node;
                }
            }

        }

        /// <summary>
        /// Saves the main document, then writes a backup copy of the full text. An untitled
        /// document (empty `MainDocument.Tag`) with changes must first be saved through
        /// `SaveUntitled`; if that returns false, nothing is saved or backed up.
        /// </summary>
        private void SaveDocument(object sender, EventArgs args)
        {
            if (documentChanged && MainDocument.Tag.ToString() == "" && !SaveUntitled())
            {
                return;
            }
            // Short-circuit: `AppHelper.SaveDocument` runs only when there are changes, and
            // "error_save_mzds" is its failure result. An unchanged document still gets a backup
            // copy.
            if ((!documentChanged) || (AppHelper.SaveDocument(this) != "error_save_mzds"))
            {
                if (!AppHelper.IsBusy(this))
                {
                    // `BusyState` is 3 while the backup is written, so `AppHelper.IsBusy` reports
                    // busy for that time. Exceptions are swallowed so the reset to 0 always runs.
                    BusyState = 3;
                    try
                    {
                        AppHelper.SaveBackupCopy(this, GetFullText(""));
                    }
                    catch
                    { }
                    BusyState = 0;

                }

            }

        }

        private void ShowOpenFileDialog(object sender, EventArgs args)
        {
            // `SaveChanges` must return true, meaning pending edits were handled, before a new
            // file can be chosen.
            if (SaveChanges())
            {
                // The Tag marks this dialog use as "file" for whatever code handles the chosen
                // file.
                this.openFileDialog.Tag = "file";
                this.openFileDialog.Filter = "文稿(*.txt,*.doc,*.docx)|*.txt;*.doc;*.docx";
                this.openFileDialog.ShowDialog();
            }
        }

        private void ShowRenameBox(object sender, EventArgs args)   //改名
        {

            // The main document's `Tag` holds its file path.
            string md = this.MainDocument.Tag.ToString();
            Point pos = this.PointToClient(Control.MousePosition);
            // Places the rename panel at the mouse position, shifted back so it stays inside the
            // form. Example: width 800, panel 300, mouse X 600 gives 900 > 800, so X becomes 500.
            this.DialogPanel.Location = new Point(pos.X + this.DialogPanel.Width > Size.Width ? Size.Width - this.DialogPanel.Width : pos.X, pos.Y + this.DialogPanel.Height > Size.Height ? Size.Height - this.DialogPanel.Height : pos.Y);
            // This Tag tells the shared dialog panel which action to run when confirmed. The hint
            // label's Tag keeps the original path.
            this.dialogTitleLabel.Tag = "set_leftopenfolder_name";
            this.dialogTitleLabel.Text = "改名";
            this.dialogPromptLabel.Text = "新名：";
            this.dialogHintLabel.Tag = md;
            this.dialogHintLabel.Text = AppHelper.GetFileName(md, "1", this);
            this.dialogInput.Text = AppHelper.GetFileName(md, "1", this);
            this.DialogPanel.Visible = true;
            this.DialogPanel.BringToFront();
        }

        /// <summary>
        /// Shows the recent-files menu under its toolbar button, leaving out the file that is
        /// currently open.
        /// </summary>
        private void ShowTreeContextMenu(object sender, EventArgs args)
        {
            string category = this.recentFiles;
            if (this.MainDocument.Tag.ToString().Trim().Length> 0)
            {
                // Entries in `recentFiles` each end with '|'. Example: "a.txt|b.txt|" with b.txt
                // open becomes "a.txt|". An untitled document skips this step, so the full list is
                // shown.
                category = category.Replace(this.MainDocument.Tag.ToString() + "|", "");

            }
            AppHelper.FillRecentMenu(this, category);
            recentMenu.Show(recentButton, new Point(0, 0));
        }

        private void CloseTreeContextMenu(object sender, EventArgs args)
        {
            this.recentMenu.Close();
        }

        private void ShowPopupMenu(object sender, EventArgs args)
        {
            // Opens the menu just below the toolbar, aligned to the form's left edge.
            mainMenu.Show(this, new Point(0, toolbar.Height));
        }

        private void SaveTextFile(object sender, EventArgs args)
        {
            // With no path on the secondary document, the text export dialog is shown instead of a
            // direct save.
            if (SecondaryDocument.Tag.ToString() == "")
            {
                this.exportDialog.Tag = "txt";
                this.exportDialog.Filter = "文本文稿(*.txt)|*.txt";
                this.exportDialog.ShowDialog();
                return;
            }
            if (AppHelper.SaveDocument(this) != "error_save_mzds")
            {
                // The status line shows the save time only when `SaveDocument` did not return its
                // error result.
                this.statusLabel.Text = "上次保存于" + DateTime.Now.ToString("HH:mm:ss");
            }
        }

        private void ShowTextSaveDialog(object sender, EventArgs args)
        {
            // Pending changes are saved first, and a failed save stops the export dialog from
            // opening.
            if ((!documentChanged) || (AppHelper.SaveDocument(this) != "error_save_mzds"))
            {
                this.exportDialog.Tag = "txt";
                this.exportDialog.Filter = "文本文稿(*.txt)|*.txt";
                this.exportDialog.ShowDialog();
            }
        }

        private void SaveAsDocument(object sender, EventArgs args)
        {
            // An untitled document can only be exported as plain text. A titled one goes to the
            // Word export with a suggested file name taken from its path.
            if (this.MainDocument.Tag.ToString() == "")
            {
                AppHelper.ShowStatus(this, "");
                this.exportDialog.Filter = "文本文稿(*.txt)|*.txt";

                this.exportDialog.Tag = "txt";
                this.exportDialog.ShowDialog();
                return;
            }
            this.exportDialog.Tag = "word";
            this.exportDialog.Filter = "word文稿(*.doc)|*.doc;*.docx";
            this.exportDialog.FileName = AppHelper.GetFileName(this.MainDocument.Tag.ToString(), "y", this);
            this.exportDialog.ShowDialog();
        }

        /// <summary>
        /// Exits only when no lock is active, nothing is busy, and both `CheckLevel` and
        /// `SaveBeforeExit` return true.
        /// </summary>
        private void ExitApplication(object sender, EventArgs args)
        {
            if (this.lockMode != "")
            {
                AppHelper.ShowStatus(this, "");
                return;
            }
            // A click while busy only clears `BusyState` and does not exit, so a second click is
            // needed to proceed.
            if (AppHelper.IsBusy(this))
            {
                BusyState = 0;
                return;
            }
            if (this.CheckLevel(""))
            {
                if (this.SaveBeforeExit())
                {
                    this.RefreshRaceList("BB");
                    // `isExiting` is set before `Close`, so any code running during the close sees
                    // that the form is shutting down.
                    this.isExiting = true;
                    base.Close();
                    base.Dispose();
                    Application.Exit();
                }
            }
        }

        #region "设置"
        //配置窗体

        private void OpenGeneralSettings(object sender, EventArgs args)
        {
            // General settings open only after the login check passes. The window receives a list
            // holding this form and its page title.
            if (AppHelper.CheckLogin(this))
            {
                ArrayList al = new ArrayList();
                al.Add(this);
                al.Add("常规设置");
                this.settingsWindow = new GeneralSettingsForm(al);
                this.settingsWindow.Owner = this;
                this.settingsWindow.TopMost = this.KeepOnTop;
                this.settingsWindow.Show();
                if (this.settingsWindow.IsHandleCreated)
                {
                    // The handle is recorded only once it exists, using the comma-bracketed format
                    // of `PopupHandles`.
                    this.PopupHandles = this.PopupHandles + this.settingsWindow.Handle.ToString() + ",";
                }
            }
        }

        private void OpenSecondaryWindow(object sender, EventArgs args)
        {
            // Opens without a login check, unlike the general settings window.
            this.secondaryWindow = new l.SecondaryForm(this);
            this.secondaryWindow.Owner = this;
            this.secondaryWindow.TopMost = this.KeepOnTop;
            this.secondaryWindow.Show();
            if (this.secondaryWindow.IsHandleCreated)
            {
                this.PopupHandles = this.PopupHandles + this.secondaryWindow.Handle.ToString() + ",";
            }
        }

        #endregion

        #region "锁定"

        /// <summary>
        /// Locks the editor to a random word target after the user confirms. `Random.Next` excludes
        /// its upper bound, so the target is 1–499 when not logged in and 1–5999 when logged in.
        /// </summary>
        private void LockRandomWordCount(object sender, EventArgs args)
        {
            string prompt = "乱打胡打、水文不仅不增加字数，还会扣字数！请谨慎锁定量力而行，以免耽误发稿！\r\n\r\n------------------------------\r\n\r\n系统将在1-6000范围内随机抽取一个字数进行锁定"
                + Environment.NewLine + Environment.NewLine
                + "假如运气足够好，这个随机字数可能是1，但也很有可能是6000！"
                + Environment.NewLine + Environment.NewLine
                + "您可能会获得10000金币的奖励！"
                + Environment.NewLine + Environment.NewLine
                + "来一把试试今天手气如何！";
            if (MessageBox.Show(prompt, "确认 - 大神码字", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.No)
            {
                return;
            }
            Random random = new Random();
            int num = 1;
            if (!AppHelper.CheckLogin(this))
            {
                num = random.Next(1, 500);
            }
            else
            {
                num = random.Next(1, 6000);
            }
            // `StartLock` takes a word count and a minute count and returns "Y" on success. Any
            // other result is shown as the status message.
            string result = AppHelper.StartLock(this, num, 0);
            if (result != "Y")
            {
                AppHelper.ShowStatus(this, result);
            }
            else if (num > 2000)
            {
                AddCoins(1d, DateTime.Now.ToString("HH:mm:ss") + " 开始随机锁定，系统奖励10000金币，");
            }
        }

        private void Lock500Words(object sender, EventArgs args)
        {
            // The fixed word locks default to "No" (Button2), unlike the random lock, so pressing
            // Enter declines.
            if (MessageBox.Show("乱打胡打、水文不仅不增加字数，还会扣字数！请谨慎锁定量力而行，以免耽误发稿！\r\n\r\n------------------------------\r\n\r\n您确定要锁定500字吗？", "确认 - 大神码字", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                return;
            }
            string result = AppHelper.StartLock(this, 500, 0);
            if (result != "Y")
            {
                AppHelper.ShowStatus(this, result);
            }
        }

        private void Lock1000Words(object sender, EventArgs args)
        {
            if (MessageBox.Show("乱打胡打、水文不仅不增加字数，还会扣字数！请谨慎锁定量力而行，以免耽误发稿！\r\n\r\n------------------------------\r\n\r\n您确定要锁定1000字吗？", "确认 - 大神码字", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                return;
            }
            string result = AppHelper.StartLock(this, 1000, 0);
            if (result != "Y")
            {
                AppHelper.ShowStatus(this, result);
            }
        }

        private void Lock2500Words(object sender, EventArgs args)
        {
            if (MessageBox.Show("乱打胡打、水文不仅不增加字数，还会扣字数！请谨慎锁定量力而行，以免耽误发稿！\r\n\r\n------------------------------\r\n\r\n您确定要锁定2500字吗？", "确认 - 大神码字", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                return;
            }
            string result = AppHelper.StartLock(this, 2500, 0);
            if (result != "Y")
            {
                AppHelper.ShowStatus(this, result);
            }
        }

        private void Lock3000Words(object sender, EventArgs args)
        {
            if (MessageBox.Show("乱打胡打、水文不仅不增加字数，还会扣字数！请谨慎锁定量力而行，以免耽误发稿！\r\n\r\n------------------------------\r\n\r\n您确定要锁定3000字吗？", "确认 - 大神码字", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                return;
            }
            string result = AppHelper.StartLock(this, 3000, 0);
            if (result != "Y")
            {
                AppHelper.ShowStatus(this, result);
            }
        }

        private void Lock2000Words(object sender, EventArgs args)
        {
            if (MessageBox.Show("乱打胡打、水文不仅不增加字数，还会扣字数！请谨慎锁定量力而行，以免耽误发稿！\r\n\r\n------------------------------\r\n\r\n您确定要锁定2000字吗？", "确认 - 大神码字", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                return;
            }
            string result = AppHelper.StartLock(this, 2000, 0);
            if (result != "Y")
            {
                AppHelper.ShowStatus(this, result);
            }
        }

        private void Lock30Minutes(object sender, EventArgs args)
        {
            if (MessageBox.Show("您确定要锁定30分钟吗？", "确认 - 大神码字", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                return;
            }
            // Time locks pass a word count of 0 and the minute count as the third argument.
            string result = AppHelper.StartLock(this, 0, 30);
            if (result != "Y")
            {
                AppHelper.ShowStatus(this, result);
            }
        }

        private void Lock60Minutes(object sender, EventArgs args)
        {
            if (MessageBox.Show("您确定要锁定60分钟吗？", "确认 - 大神码字", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                return;
            }
            string result = AppHelper.StartLock(this, 0, 60);
            if (result != "Y")
            {
                AppHelper.ShowStatus(this, result);
            }
        }

        /// <summary>
        /// "输入锁定字数" is placeholder text. It is cleared on entry and put back when the box is left
        /// empty.
        /// </summary>
        private void OnLockWordsEnter(object sender, EventArgs args)
        {
            if (lockWordsBox.Text == "输入锁定字数")
            {
                lockWordsBox.Text = "";
            }
        }

        private void OnLockWordsLeave(object sender, EventArgs args)
        {
            if (lockWordsBox.Text == "")
            {
                lockWordsBox.Text = "输入锁定字数";
            }
        }

        private void FocusLockWords(object sender, EventArgs args)
        {
            lockWordsBox.Focus();
        }

        private void OnLockWordsGotFocus(object sender, EventArgs args)
        {
            if (lockWordsBox.Text == "输入锁定字数")
            {
                lockWordsBox.Text = "";
            }
        }

        /// <summary>
        /// Placeholder or empty text is shown in gray. A valid number turns red, and numbers above
        /// 10000 get a hint in units of ten thousand: 25000 becomes "2万多", while exactly 10000
        /// shows none.
        /// </summary>
        private void OnLockWordsChanged(object sender, EventArgs args)
        {
            if (lockWordsBox.Text == "" || lockWordsBox.Text == "输入锁定字数")
            {
                lockWordsBox.ForeColor = Color.DarkGray;
                return;
            }
            int num = 0;
            // Input is first normalised by `AppHelper.NormalizeNumber`. Text that still fails to
            // parse is cleared, which raises this handler again with "" and turns the box gray.
            if (!int.TryParse(AppHelper.NormalizeNumber(this, lockWordsBox.Text), out num))
            {
                lockWordsBox.Text = "";
                lockWordsHint.Text = "";
                AppHelper.ShowStatus(this, "");
                return;
            }
            lockWordsBox.ForeColor = Color.Red;
            if (num > 10000)
            {
                lockWordsHint.Text = (num / 10000).ToString() + "万多";
            }
            else
            {
                lockWordsHint.Text = "";
            }
        }

        /// <summary>
        /// Same placeholder handling as the word box, using "输入锁定时间" as the placeholder.
        /// </summary>
        private void OnLockTimeLeave(object sender, EventArgs args)
        {
            if (lockTimeBox.Text == "")
            {
                lockTimeBox.Text = "输入锁定时间";
            }
        }

        private void OnLockTimeEnter(object sender, EventArgs args)
        {
            if (lockTimeBox.Text == "输入锁定时间")
            {
                lockTimeBox.Text = "";
            }
        }

        private void OnLockTimeGotFocus(object sender, EventArgs args)
        {
            if (lockTimeBox.Text == "输入锁定时间")
            {
                lockTimeBox.Text = "";
            }
        }

        private void FocusLockTime(object sender, EventArgs args)
        {
            lockTimeBox.Focus();
        }

        #endregion

        /// <summary>
        /// Lets the user pick the folder shown in the right-hand tree, saves it as a setting, and
        /// rebuilds the tree.
        /// </summary>
        private void ChooseDocumentFolder(object sender, EventArgs args)
        {
            if (AppHelper.IsLocked(this))
            {
                AppHelper.ShowStatus(this, "");
                return;
            }
            folderBrowser.Description = "请选择文稿箱所在文件夹";
            if (folderBrowser.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }
            string path = folderBrowser.SelectedPath;
            // Rejects three cases: a path that no longer exists, one shorter than four characters
            // (a drive root such as "C:\" has three), and any folder inside the program directory.
            // The added "\\" makes the program folder itself match as well: with "D:\App\" as the
            // program directory, choosing "D:\App" is rejected.
            if (!Directory.Exists(path) || path.Length < 4 || (path + "\\").IndexOf(AppHelper.GetProgramDirectory(Storage)) == 0)
            {
                AppHelper.ShowStatus(this, "");
                return;
            }
            documentFolder = path;
            // The folder is stored before the tree is rebuilt, so it is saved even if the rebuild
            // fails.
            AppHelper.WriteSetting(Storage, "fff", "fd", documentFolder);
            FillDocumentBox();
        }

        //文稿箱：把 documentFolder 文件夹读进右边的树
        internal void FillDocumentBox()
        {
            // The root node's `Name` is the folder path, which other handlers read as a path. Its
            // "top_Directory" tag lets refresh work on it while delete ignores it.
            rightTree.Nodes.Clear();
            TreeNode root = new TreeNode("文稿箱");
            root.SelectedImageIndex = 0;
            root.ImageIndex = 0;
            root.Name = documentFolder;
            root.Tag = "top_Directory";
            rightTree.Nodes.Add(root);
            AppHelper.FillFolderTree(documentFolder, root, this, 1);
            root.Expand();
            // A blank node added after the root. Its text colour matches the tree background and
            // its "None" tag makes the delete and refresh handlers skip it.
            TreeNode spacer = new TreeNode("");
            spacer.SelectedImageIndex = 2;
            spacer.ImageIndex = 2;
            spacer.Name = "";
            spacer.Tag = "None";
            spacer.ForeColor = rightTree.BackColor;
            rightTree.Nodes.Add(spacer);
        }
    }
}
