/*
 * Declares a media player form with a Windows Media Player control on a tab, an open button and
 * file dialog, a playlist box with remove and clear menu items, a repeat checkbox, a progress
 * timer and elapsed and duration labels. It also keeps the main form, a WorkspaceStorage instance
 * and the current path.
 */
using System.Windows.Forms;
using System.ComponentModel;
using AxWMPLib;
using App.Confirmation;
using Manuscript;
using Manuscript2;

namespace Media
{
    internal sealed class MediaPlayerForm : System.Windows.Forms.Form
    {
        internal IContainer Components = null;
        internal TabControl MainTabs;
        internal TabPage PlayerTab;
        internal AxWindowsMediaPlayer Player;
        internal Button OpenButton;
        internal OpenFileDialog FileDialog;
        internal ListBox PlaylistBox;
        internal Button RemoveButton;
        internal Label PlaylistTitleLabel;
        internal Panel ListPanel;
        internal Label StatusLabel;
        internal Panel InfoPanel;
        internal Label InfoLabel;
        internal CheckBox RepeatCheckBox;
        internal Timer ProgressTimer;
        internal Label ElapsedLabel;
        internal Label DurationLabel;
        internal ContextMenuStrip ListContextMenu;
        internal ToolStripMenuItem RemoveItem;
        internal ToolStripMenuItem ClearItem;

        private Manuscript.MainForm mainForm;
        private WorkspaceStorage storage = new WorkspaceStorage();
        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        private string currentPath = "";

        public MediaPlayerForm(Manuscript.MainForm form)
        {
            AppHelper.InitializeComponent(this);
            // The main form is stored only after AppHelper.InitializeComponent returns, so it is
            // still null during that call.
            this.mainForm = form;
        }
    }
}
