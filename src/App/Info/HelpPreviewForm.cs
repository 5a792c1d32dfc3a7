/*
 * Declares a form with a toolbar panel, a content panel, title, subtitle and footer labels and an
 * embedded web browser, and keeps the main form that created it.
 */
using System.Windows.Forms;
using System.ComponentModel;
using Manuscript;
using Manuscript2;

namespace App.Info
{
    internal sealed class HelpPreviewForm : Form
    {
        private IContainer components;
        internal Panel ToolbarPanel;
        internal Panel ContentPanel;
        internal Label TitleLabel;
        internal Label SubtitleLabel;
        internal WebBrowser HtmlBrowser;
        internal Label FooterLabel;
        private Manuscript.MainForm mainForm;

        public HelpPreviewForm(Manuscript.MainForm form)
        {
            this.components = null;
            this.mainForm = null;
            AppHelper.InitializeComponent(this);
            // The main form is stored only after AppHelper.InitializeComponent returns, so it is
            // still null during that call.
            this.mainForm = form;
        }
    }
}
