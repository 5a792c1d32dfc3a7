using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using App.Info;
using AxWMPLib;
using Media;

namespace Manuscript2
{
	internal static partial class AppHelper
	{
		//帮助界面的控件
		internal static void InitializeComponent(PreviewForm form)
		{
			form.Components = new Container();
			form.HeaderPanel = new Panel { Dock = DockStyle.Top, Height = 36 };
			form.HeaderLabel = new Label { Text = "帮助", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Font = new Font(form.Font, FontStyle.Bold) };
			form.HeaderPanel.Controls.Add(form.HeaderLabel);
			form.ToolbarPanel = new Panel { Dock = DockStyle.Top, Height = 32 };
			form.PreviewImage1 = new PictureBox { Location = new Point(4, 4), Size = new Size(24, 24), BorderStyle = BorderStyle.FixedSingle };
			form.PreviewImage2 = new PictureBox { Location = new Point(32, 4), Size = new Size(24, 24), BorderStyle = BorderStyle.FixedSingle };
			form.PreviewImage3 = new PictureBox { Location = new Point(60, 4), Size = new Size(24, 24), BorderStyle = BorderStyle.FixedSingle };
			form.PreviewImage4 = new PictureBox { Location = new Point(88, 4), Size = new Size(24, 24), BorderStyle = BorderStyle.FixedSingle };
			form.PreviewImage5 = new PictureBox { Location = new Point(116, 4), Size = new Size(24, 24), BorderStyle = BorderStyle.FixedSingle };
			form.PathTextBox = new TextBox { Location = new Point(148, 5), Width = 560 };
			form.CloseButton = new Button { Text = "关闭", Location = new Point(716, 4), Width = 75 };
			form.ToolbarPanel.Controls.AddRange(new Control[] { form.PreviewImage1, form.PreviewImage2, form.PreviewImage3, form.PreviewImage4, form.PreviewImage5, form.PathTextBox, form.CloseButton });
			form.BodyPanel = new Panel { Dock = DockStyle.Fill };
			form.BodyLabel = new Label { Dock = DockStyle.Top, Height = 20 };
			form.Browser = new WebBrowser { Dock = DockStyle.Fill };
			form.BodyPanel.Controls.AddRange(new Control[] { form.Browser, form.BodyLabel });
			form.FooterPanel = new Panel { Dock = DockStyle.Bottom, Height = 24 };
			form.StatusLabel = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft };
			form.FooterPanel.Controls.Add(form.StatusLabel);
			form.ContextMenu = new ContextMenuStrip(form.Components);
			form.CopyMenuItem = new ToolStripMenuItem("复制");
			form.RefreshMenuItem = new ToolStripMenuItem("刷新");
			form.OpenMenuItem = new ToolStripMenuItem("打开");
			form.SaveMenuItem = new ToolStripMenuItem("保存");
			form.SaveAsMenuItem = new ToolStripMenuItem("另存为");
			form.MenuSeparator1 = new ToolStripSeparator();
			form.PrintMenuItem = new ToolStripMenuItem("打印");
			form.MenuSeparator2 = new ToolStripSeparator();
			form.ExitMenuItem = new ToolStripMenuItem("退出");
			form.ContextMenu.Items.AddRange(new ToolStripItem[] { form.CopyMenuItem, form.RefreshMenuItem, form.OpenMenuItem, form.SaveMenuItem, form.SaveAsMenuItem, form.MenuSeparator1, form.PrintMenuItem, form.MenuSeparator2, form.ExitMenuItem });
			form.ContextMenuStrip = form.ContextMenu;
			form.RefreshTimer = new Timer(form.Components);
			form.CloseButton.Click += (s, a) => form.Close();
			form.ExitMenuItem.Click += (s, a) => form.Close();

			form.Text = "帮助";
			form.ClientSize = new Size(800, 600);
			form.Controls.AddRange(new Control[] { form.BodyPanel, form.ToolbarPanel, form.HeaderPanel, form.FooterPanel });
		}

		//内容编辑界面的控件；标签上的字是占位的
		internal static void InitializeComponent(Manuscript2.MainForm form)
		{
			Label L(string text) => new Label { Text = text, AutoSize = true };
			Panel P(Label caption)
			{
				Panel panel = new Panel { Size = new Size(120, 60), BorderStyle = BorderStyle.FixedSingle };
				panel.Controls.Add(caption);
				return panel;
			}
			void Put(Control page, params Control[] controls)
			{
				FlowLayoutPanel flow = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true };
				flow.Controls.AddRange(controls);
				page.Controls.Add(flow);
			}

			form.TitleLabel = new Label { Text = "内容编辑", Dock = DockStyle.Top, Height = 30, TextAlign = ContentAlignment.MiddleLeft, Font = new Font(form.Font, FontStyle.Bold) };
			form.MainTabControl = new TabControl { Dock = DockStyle.Fill };
			form.OverviewTab = new TabPage("概览");
			form.DetailsTab = new TabPage("详情");
			form.ChaptersTab = new TabPage("章节");
			form.ScenesTab = new TabPage("场景");
			form.CharactersTab = new TabPage("人物");
			form.ImagesTab = new TabPage("图片");
			form.SummaryTab = new TabPage("摘要");
			form.MainTabControl.TabPages.AddRange(new TabPage[] { form.OverviewTab, form.DetailsTab, form.ChaptersTab, form.ScenesTab, form.CharactersTab, form.ImagesTab, form.SummaryTab });

			Put(form.OverviewTab,
				form.OverviewPanel1 = P(form.OverviewLabel1 = L("概览1")), form.OverviewPanel2 = P(form.OverviewLabel2 = L("概览2")), form.OverviewPanel3 = P(form.OverviewLabel3 = L("概览3")), form.OverviewPanel4 = P(form.OverviewLabel4 = L("概览4")),
				form.OverviewPanel5 = P(form.OverviewLabel5 = L("概览5")), form.OverviewPanel6 = P(form.OverviewLabel6 = L("概览6")), form.OverviewPanel7 = P(form.OverviewLabel7 = L("概览7")));
			Put(form.CharactersTab,
				form.CharacterPanel1 = P(form.CharacterLabel1 = L("人物1")), form.CharacterPanel2 = P(form.CharacterLabel2 = L("人物2")), form.CharacterPanel3 = P(form.CharacterLabel3 = L("人物3")), form.CharacterPanel4 = P(form.CharacterLabel4 = L("人物4")),
				form.CharacterPanel5 = P(form.CharacterLabel5 = L("人物5")), form.CharacterPanel6 = P(form.CharacterLabel6 = L("人物6")), form.CharacterPanel7 = P(form.CharacterLabel7 = L("人物7")), form.CharacterPanel8 = P(form.CharacterLabel8 = L("人物8")),
				form.CharacterPanel9 = P(form.CharacterLabel9 = L("人物9")), form.CharacterPanel10 = P(form.CharacterLabel10 = L("人物10")), form.CharacterPanel11 = P(form.CharacterLabel11 = L("人物11")), form.CharacterPanel12 = P(form.CharacterLabel12 = L("人物12")),
				form.CharacterPanel13 = P(form.CharacterLabel13 = L("人物13")), form.CharacterPanel14 = P(form.CharacterLabel14 = L("人物14")), form.CharacterPanel15 = P(form.CharacterLabel15 = L("人物15")), form.CharacterPanel16 = P(form.CharacterLabel16 = L("人物16")),
				form.CharacterPanel17 = P(form.CharacterLabel17 = L("人物17")), form.CharacterPanel18 = P(form.CharacterLabel18 = L("人物18")), form.CharacterPanel19 = P(form.CharacterLabel19 = L("人物19")), form.CharacterPanel20 = P(form.CharacterLabel20 = L("人物20")),
				form.CharacterPanel21 = P(form.CharacterLabel21 = L("人物21")));

			form.NotesTabControl = new TabControl { Size = new Size(600, 240) };
			form.NotesTab = new TabPage("笔记");
			form.NoteHeaderLabel = new Label { Text = "笔记", Dock = DockStyle.Top, Height = 20 };
			form.NoteTextBox = new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
			form.NotesTab.Controls.AddRange(new Control[] { form.NoteTextBox, form.NoteHeaderLabel });
			form.NotesTabControl.TabPages.Add(form.NotesTab);
			Put(form.DetailsTab,
				form.NoteLabel1 = L("笔记1"), form.NoteLabel2 = L("笔记2"), form.NoteLabel3 = L("笔记3"), form.NoteLabel4 = L("笔记4"), form.NoteLabel5 = L("笔记5"), form.NoteLabel6 = L("笔记6"), form.NoteLabel7 = L("笔记7"), form.NoteLabel8 = L("笔记8"),
				form.NoteLabel9 = L("笔记9"), form.NoteLabel10 = L("笔记10"), form.NoteLabel11 = L("笔记11"), form.NoteLabel12 = L("笔记12"), form.NoteLabel13 = L("笔记13"), form.NoteLabel14 = L("笔记14"), form.NoteLabel15 = L("笔记15"), form.NoteLabel16 = L("笔记16"),
				form.NoteLabel17 = L("笔记17"), form.NoteLabel18 = L("笔记18"), form.NoteLabel19 = L("笔记19"), form.NoteLabel20 = L("笔记20"), form.NoteLabel21 = L("笔记21"), form.NoteLabel22 = L("笔记22"), form.NoteLabel23 = L("笔记23"), form.NoteLabel24 = L("笔记24"),
				form.NoteLabel25 = L("笔记25"), form.NoteLabel26 = L("笔记26"), form.NoteLabel27 = L("笔记27"), form.NoteLabel28 = L("笔记28"), form.NoteLabel29 = L("笔记29"), form.NoteLabel30 = L("笔记30"), form.NoteLabel31 = L("笔记31"), form.NoteLabel32 = L("笔记32"),
				form.NotesTabControl);

			Put(form.ImagesTab,
				form.ImageLabel1 = L("图片1"), form.ImageLabel2 = L("图片2"), form.ImageLabel3 = L("图片3"), form.ImageLabel4 = L("图片4"), form.ImageLabel5 = L("图片5"),
				form.ImageBox1 = new PictureBox { Size = new Size(160, 120), BorderStyle = BorderStyle.FixedSingle }, form.ImageLabel6 = L("图片6"), form.ImageBox2 = new PictureBox { Size = new Size(160, 120), BorderStyle = BorderStyle.FixedSingle },
				form.ItemLabel1 = L("条目1"), form.ItemLabel2 = L("条目2"), form.ItemLabel3 = L("条目3"), form.ItemLabel4 = L("条目4"), form.ItemLabel5 = L("条目5"), form.ItemLabel6 = L("条目6"), form.ItemLabel7 = L("条目7"), form.ItemLabel8 = L("条目8"),
				form.ItemLabel9 = L("条目9"), form.ItemLabel10 = L("条目10"), form.ItemLabel11 = L("条目11"), form.ItemLabel12 = L("条目12"), form.ItemLabel13 = L("条目13"), form.ItemLabel14 = L("条目14"), form.ItemLabel15 = L("条目15"), form.ItemLabel16 = L("条目16"),
				form.ItemLabel17 = L("条目17"), form.ItemLabel18 = L("条目18"), form.ItemLabel19 = L("条目19"), form.ItemLabel20 = L("条目20"), form.ItemLabel21 = L("条目21"), form.ItemLabel22 = L("条目22"), form.ItemLabel23 = L("条目23"), form.ItemLabel24 = L("条目24"),
				form.ItemLabel25 = L("条目25"), form.ItemLabel26 = L("条目26"), form.ItemLabel27 = L("条目27"), form.ItemLabel28 = L("条目28"), form.ItemLabel29 = L("条目29"), form.ItemLabel30 = L("条目30"), form.ItemLabel31 = L("条目31"), form.ItemLabel32 = L("条目32"),
				form.ItemLabel33 = L("条目33"), form.ItemLabel34 = L("条目34"), form.ItemLabel35 = L("条目35"), form.ItemLabel36 = L("条目36"), form.ItemLabel37 = L("条目37"), form.ItemLabel38 = L("条目38"), form.ItemLabel39 = L("条目39"), form.ItemLabel40 = L("条目40"),
				form.ItemLabel41 = L("条目41"), form.ItemLabel42 = L("条目42"), form.ItemLabel43 = L("条目43"), form.ItemLabel44 = L("条目44"), form.ItemLabel45 = L("条目45"), form.ItemLabel46 = L("条目46"), form.ItemLabel47 = L("条目47"), form.ItemLabel48 = L("条目48"),
				form.ItemLabel49 = L("条目49"), form.ItemLabel50 = L("条目50"), form.ItemLabel51 = L("条目51"), form.ItemLabel52 = L("条目52"),
				form.ItemPanel1 = new Panel { Size = new Size(120, 60), BorderStyle = BorderStyle.FixedSingle }, form.ItemPanel2 = new Panel { Size = new Size(120, 60), BorderStyle = BorderStyle.FixedSingle }, form.FooterLabel1 = L("页脚1"), form.FooterLabel2 = L("页脚2"));

			form.SummaryTextBox = new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, Size = new Size(600, 300) };
			Put(form.SummaryTab, form.SummaryLabel1 = L("摘要1"), form.SummaryLabel2 = L("摘要2"), form.SummaryLabel3 = L("摘要3"), form.SummaryLabel4 = L("摘要4"), form.SummaryLabel5 = L("摘要5"), form.SummaryTextBox);

			form.Text = "内容编辑";
			form.ClientSize = new Size(900, 600);
			form.Controls.AddRange(new Control[] { form.MainTabControl, form.TitleLabel });
		}

		//帮助预览界面的控件
		internal static void InitializeComponent(HelpPreviewForm form)
		{
			form.ToolbarPanel = new Panel { Dock = DockStyle.Top, Height = 48 };
			form.TitleLabel = new Label { Text = "帮助", Location = new Point(8, 6), AutoSize = true, Font = new Font(form.Font, FontStyle.Bold) };
			form.SubtitleLabel = new Label { Text = "预览", Location = new Point(8, 26), AutoSize = true };
			form.ToolbarPanel.Controls.AddRange(new Control[] { form.TitleLabel, form.SubtitleLabel });
			form.ContentPanel = new Panel { Dock = DockStyle.Fill };
			form.HtmlBrowser = new WebBrowser { Dock = DockStyle.Fill };
			form.ContentPanel.Controls.Add(form.HtmlBrowser);
			form.FooterLabel = new Label { Dock = DockStyle.Bottom, Height = 22 };

			form.Text = "帮助预览";
			form.ClientSize = new Size(700, 500);
			form.Controls.AddRange(new Control[] { form.ContentPanel, form.ToolbarPanel, form.FooterLabel });
		}

		//播放器界面的控件
		internal static void InitializeComponent(MediaPlayerForm form)
		{
			form.Components = new Container();
			form.MainTabs = new TabControl { Dock = DockStyle.Fill };
			form.PlayerTab = new TabPage("播放");
			form.Player = new AxWindowsMediaPlayer { Dock = DockStyle.Fill, BackColor = Color.Black };
			form.ListPanel = new Panel { Dock = DockStyle.Right, Width = 200 };
			form.PlaylistTitleLabel = new Label { Text = "播放列表", Dock = DockStyle.Top, Height = 20 };
			form.PlaylistBox = new ListBox { Dock = DockStyle.Fill };
			form.OpenButton = new Button { Text = "打开", Dock = DockStyle.Bottom };
			form.RemoveButton = new Button { Text = "移除", Dock = DockStyle.Bottom };
			form.ListPanel.Controls.AddRange(new Control[] { form.PlaylistBox, form.PlaylistTitleLabel, form.OpenButton, form.RemoveButton });
			form.InfoPanel = new Panel { Dock = DockStyle.Bottom, Height = 50 };
			form.InfoLabel = new Label { Location = new Point(8, 6), AutoSize = true };
			form.ElapsedLabel = new Label { Text = "00:00", Location = new Point(8, 28), AutoSize = true };
			form.DurationLabel = new Label { Text = "00:00", Location = new Point(60, 28), AutoSize = true };
			form.RepeatCheckBox = new CheckBox { Text = "循环播放", Location = new Point(120, 24), AutoSize = true };
			form.StatusLabel = new Label { Location = new Point(220, 28), AutoSize = true };
			form.InfoPanel.Controls.AddRange(new Control[] { form.InfoLabel, form.ElapsedLabel, form.DurationLabel, form.RepeatCheckBox, form.StatusLabel });
			form.PlayerTab.Controls.AddRange(new Control[] { form.Player, form.ListPanel, form.InfoPanel });
			form.MainTabs.TabPages.Add(form.PlayerTab);
			form.FileDialog = new OpenFileDialog();
			form.ProgressTimer = new Timer(form.Components);
			form.ListContextMenu = new ContextMenuStrip(form.Components);
			form.RemoveItem = new ToolStripMenuItem("移除");
			form.ClearItem = new ToolStripMenuItem("清空");
			form.ListContextMenu.Items.AddRange(new ToolStripItem[] { form.RemoveItem, form.ClearItem });
			form.PlaylistBox.ContextMenuStrip = form.ListContextMenu;

			form.Text = "播放器";
			form.ClientSize = new Size(760, 480);
			form.Controls.Add(form.MainTabs);
		}
	}
}
