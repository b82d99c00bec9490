using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Business;
using Business.UninstallManager;
using Common;
using Data;
using Data.Registry;

namespace Win
{
    public partial class MainForm
    {
        /// <summary>
        /// While this is set, the search filter's TextChanged handler returns without refilling the
        /// uninstall list.
        /// </summary>
        private bool _disableCheckedChangedHandler;
        /// <summary>
        /// Set only after registry compaction, just before the restart request and Close.
        /// </summary>
        private bool _forceClose;
        /// <summary>
        /// Becomes true only after an analysis completes. It blocks a second analysis and lets
        /// Optimize skip the analysis step.
        /// </summary>
        private bool _optimizeRegistryDefragmenterIsAnalyzed;

        public MainForm()
        {
            InitializeComponent();

            this.tabMain.pbbHome.Click += delegate { ShowPage(this.pnlHome); };
            this.tabMain.pbbDisk.Click += delegate { ShowPage(this.scDisk); };
            this.tabMain.pbbOptimize.Click += delegate { ShowPage(this.scOptimize); };
            // The Settings tab opens the options dialog instead of switching to a page.
            this.tabMain.pbbSettings.Click += btnDiskDiskCleanerOptions_Click;
        }

        /// <summary>
        /// Exactly one of the three pages is visible afterwards. Any other control passed here
        /// hides all three.
        /// </summary>
        private void ShowPage(Control page)
        {
            foreach (Control p in new Control[] { this.pnlHome, this.scDisk, this.scOptimize })
                p.Visible = p == page;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The program list is loaded first because the fill reads
            // DataContext.ProgramsToUninstall.
            DataContext.ProgramsToUninstall = UninstallManagerLogic.List();
            FillLvDiskUninstallManager();

            foreach (BadRegistryKey section in RegistryManagerLogic.Scan())
                this.tmOptimizeRegistryManager.Nodes.Add(section);
            this.tvaOptimizeRegistryManager.Refresh();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            Options.Instance.Save();
            base.OnFormClosed(e);
        }

        private void DiskDiskCleanerSelectAllAction()
        {
            foreach (ListViewItem lvi in lvDiskDiskCleaner.Items)
                lvi.Checked = true;
        }

        private void DiskDiskCleanerSelectNoneAction()
        {
            foreach (ListViewItem lvi in lvDiskDiskCleaner.Items)
                lvi.Checked = false;
        }

        private void DiskDiskCleanerInvertSelectionAction()
        {
            foreach (ListViewItem lvi in lvDiskDiskCleaner.Items)
                lvi.Checked = !lvi.Checked;
        }

        /// <summary>
        /// Shows the Windows Properties sheet of the selected file.
        /// </summary>
        private void DiskDiskCleanerPropertiesAction()
        {
            // Only the first selected file is used, and its Tag is read as the FileInfo set by the
            // scan.
            if (lvDiskDiskCleaner.SelectedItems.Count > 0)
            {
                PInvoke.SHELLEXECUTEINFO info = new PInvoke.SHELLEXECUTEINFO();
                // ShellExecuteEx only accepts the structure when cbSize holds its marshalled size.
                info.cbSize = Marshal.SizeOf(info);
                // SEE_MASK_INVOKEIDLIST lets the "properties" verb run through the item's shell
                // context menu, which is what opens the Properties sheet.
                info.fMask = PInvoke.SEE_MASK_INVOKEIDLIST;
                info.hwnd = this.Handle;
                info.lpVerb = "properties";
                info.lpFile = (lvDiskDiskCleaner.SelectedItems[0].Tag as FileInfo).FullName;

                PInvoke.ShellExecuteEx(ref info);
            }
        }
    }
}
