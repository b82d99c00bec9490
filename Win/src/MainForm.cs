/*
 * These are the main window's event handlers for four tools: a tree of bad registry keys, a
 * registry hive compactor, an uninstall manager list and a disk cleaner list. The hive compactor
 * runs in two phases. Analysis fills DataContext.Hives and sets
 * _optimizeRegistryDefragmenterIsAnalyzed; optimizing then compacts every hive in that list and
 * restarts Windows. The uninstall manager rebuilds its list view from
 * DataContext.ProgramsToUninstall, filtered by the search box, after each uninstall or entry
 * removal. The disk cleaner takes the files found by AnalyzeForm into a checked list and deletes,
 * recycles or moves the checked ones. Handlers share _disableCheckedChangedHandler, which is
 * raised during bulk changes so that handlers testing it return early.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Threading;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using Business;
using Business.UninstallManager;
using Common;
using Data;
using Data.Registry;
using Data.UninstallManager;
using Win.DiskCleaner;
using Win.Properties;
using Win.Misc;
using System.Management;
using Win.DiskCleaner.Misc;

namespace Win
{
    #region MainForm
    public partial class MainForm : BaseForm
    {
        private void cmnuOptimizeRegistryManager_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            cmnuOptimizeRegistryManager.Hide();
            
            if (e.ClickedItem == this.tsmiOptimizeRegistryManagerSelectAll)
            {
                // Select All walks only two levels: the top nodes and their direct children. Nodes
                // further down keep their check state.
                foreach (BadRegistryKey rkParent in tmOptimizeRegistryManager.Nodes)
                {
                    rkParent.Checked = CheckState.Checked;

                    foreach (BadRegistryKey rkChild in rkParent.Nodes)
                    {
                        rkChild.Checked = CheckState.Checked;
                    }
                }

                // The tree view is redrawn once, after every check state has been set, rather than
                // once per node.
                tvaOptimizeRegistryManager.Refresh();
            }
            else if (e.ClickedItem == this.tsmiOptimizeRegistryManagerSelectNone)
            {
                foreach (BadRegistryKey rkParent in tmOptimizeRegistryManager.Nodes)
                {
                    rkParent.Checked = CheckState.Unchecked;

                    foreach (BadRegistryKey rkChild in rkParent.Nodes)
                    {
                        rkChild.Checked = CheckState.Unchecked;
                    }
                }

                tvaOptimizeRegistryManager.Refresh();

            }
            else if (e.ClickedItem == this.tsmiOptimizeRegistryManagerInvertSelection)
            {
                // Invert flips only the child keys; parent nodes keep their state. For example, a
                // parent that is Checked with children Checked and Unchecked ends with the parent
                // still Checked and the children Unchecked and Checked.
                foreach (BadRegistryKey rkParent in tmOptimizeRegistryManager.Nodes)
                {
                    foreach (BadRegistryKey rkChild in rkParent.Nodes)
                    {
                        rkChild.Checked = rkChild.Checked == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked;
                    }
                }

                tvaOptimizeRegistryManager.Refresh();
            }
            else if (e.ClickedItem == this.tsmiOptimizeRegistryManagerExcludeSelected)
            {
                // Each selected node's Tag holds its BadRegistryKey. Every one with a non-empty
                // path is added to the persisted exclude list as a whole key, with no value name,
                // and is unchecked so it is not fixed.
                if (tvaOptimizeRegistryManager.SelectedNodes.Count > 0)
                {
                    for (int i = 0; i < tvaOptimizeRegistryManager.SelectedNodes.Count; i++)
                    {
                        BadRegistryKey rk = tvaOptimizeRegistryManager.SelectedNodes[i].Tag as BadRegistryKey;
                        if (!string.IsNullOrEmpty(rk.RegKeyPath))
                        {
                            Options.Instance.RegistryExcludeArray.Add(new RegistryExcludeItem(rk.RegKeyPath, null, null));
                            rk.Checked = CheckState.Unchecked;
                        }
                    }

                    // The confirmation appears whenever at least one node was selected, even if
                    // none of them had a path and nothing was added.
                    MessageBox.Show(this, Resources.mainAddExcludeEntry, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            else if (e.ClickedItem == this.tsmiOptimizeRegistryManagerViewinRegEdit)
            {
                if (tvaOptimizeRegistryManager.SelectedNodes.Count > 0)
                {
                    // Only the primary SelectedNode is opened, even when several nodes are
                    // selected.
                    BadRegistryKey rk = tvaOptimizeRegistryManager.SelectedNode.Tag as BadRegistryKey;

                    // RegEditGo.GoTo receives both the key path and the value name, so RegEdit can
                    // be pointed at the exact value and not just its key.
                    RegEditGo.GoTo(rk.RegKeyPath, rk.ValueName);
                }
            }
        }

        private void tvaOptimizeRegistryManager_SelectionChanged(object sender, EventArgs e)
        {
            // Both per-node actions read the selection, so they are enabled only while at least
            // one node is selected.
            this.tsmiOptimizeRegistryManagerExcludeSelected.Enabled = tvaOptimizeRegistryManager.SelectedNodes.Count > 0;
            this.tsmiOptimizeRegistryManagerViewinRegEdit.Enabled = tvaOptimizeRegistryManager.SelectedNodes.Count > 0;
        }

        private void btnOptimizeRegistryDefragmenterAnalyze_ClickButtonArea(object Sender, MouseEventArgs e)
        {
            OptimizeRegistryDefragmenterAnalyzeAction();
        }

        private void btnOptimizeRegistryDefragmenterOptimize_ClickButtonArea(object Sender, MouseEventArgs e)
        {
            // If the hives have not been analyzed yet, they are analyzed first. Optimizing then
            // works on whatever DataContext.Hives holds afterwards; if the analysis was cancelled,
            // nothing is optimized.
            if (_optimizeRegistryDefragmenterIsAnalyzed == false)
            {
                OptimizeRegistryDefragmenterAnalyzeAction();

                if (_optimizeRegistryDefragmenterIsAnalyzed == false)
                {
                    return;
                }
            }

            OptimizeRegistryDefragmenterOptimizeAction();
        }

        private void OptimizeRegistryDefragmenterAnalyzeAction()
        {
            // Analysis runs at most once after success, because each run appends to
            // DataContext.Hives and would duplicate hives and rows.
            if (_optimizeRegistryDefragmenterIsAnalyzed == true)
            {
                return;
            }

            // If the user cancels this warning, the analyzed flag stays false, so a caller such as
            // the Optimize button handler also stops.
            const string WARNING = "You must close running programs before optimizing the registry." +
                "\nPlease save your work and close any running programs now.";

            if (MessageBox.Show(this, WARNING, Application.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
            {
                return;
            }

            try
            {
                // The cursor is set through Invoke. On the UI thread this runs synchronously, so
                // the wait cursor is in place before any work starts.
                this.Invoke(new MethodInvoker(delegate()
                {
                    this.Cursor = Cursors.WaitCursor;
                }));

                // The Optimize button and the four main tab buttons are disabled while the hives
                // are read, so the user cannot start compacting or leave the page mid-run.
                this.OptimizeRegistryDefragmenterSetButtonsEnabled(false);

                long sequence = 0;
                // A restore point is taken before the first analysis. When StartRestore returns 0,
                // the point is closed right away with the sequence number it produced.
                int ret = SysRestore.StartRestore(String.Format("Before {0} First Run", Application.ProductName), SysRestore.RestoreType.FirstRun, out sequence);

                if (ret == 0)
                    SysRestore.EndRestore(sequence);

                // Under hivelist, each value name identifies a loaded hive and each value's data
                // is that hive's file path. Only pairs where both the name and the path are
                // non-empty become a Hive.
                using (RegistryKey hivelist = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\hivelist"))
                {
                    if (hivelist == null)
                    {
                        // The exception passes through the finally block, which re-enables the
                        // buttons. The analyzed flag stays false, so a later click tries again.
                        throw new ApplicationException("Unable to open hivelist... this can be a problem!");
                    }

                    foreach (string hiveKey in hivelist.GetValueNames())
                    {
                        string hivePath = hivelist.GetValue(hiveKey) as string;

                        if (!string.IsNullOrEmpty(hiveKey) && !string.IsNullOrEmpty(hivePath))
                        {
                            DataContext.Hives.Add(new Hive(hiveKey, hivePath));
                        }
                    }
                }

                // With no hives found, no rows or totals appear, but the flag below is still set,
                // so later clicks skip analysis.
                if (DataContext.Hives.Count > 0)
                {
                    pbOptimizeRegistryDefragmenter.Maximum = DataContext.Hives.Count;

                    int i = 0;
                    long oldHiveSizeTotal = 0;
                    long newHiveSizeTotal = 0;

                    foreach (Hive hive in DataContext.Hives)
                    {
                        i++;

                        // Each hive is analyzed on its own thread, but Join blocks this handler
                        // until that thread ends. OldHiveSize and NewHiveSize are therefore ready
                        // when the row is built.
                        Thread analyzeThread = new Thread(hive.AnalyzeHive);

                        analyzeThread.Start();
                        analyzeThread.Join();

                        // Each row has three columns: the hive file path, its current size and its
                        // size after compacting. Both sizes are formatted with the "fsu" file-size
                        // format.
                        ListViewItem item = new ListViewItem(new string[] {hive.HivePath, 
                            new FileSizeFormatProvider().Format("fsu", hive.OldHiveSize, null),
                            new FileSizeFormatProvider().Format("fsu", hive.NewHiveSize, null)});


                        // The totals are running long sums. For example, hives of 8 MB and 4 MB
                        // old size give a 12 MB total in the old-size label.
                        oldHiveSizeTotal += hive.OldHiveSize;
                        newHiveSizeTotal += hive.NewHiveSize;

                        lvOptimizeRegistryDefragmenter.Items.Add(item);

                        // The progress value equals the count of hives analyzed so far, so it
                        // reaches Maximum on the last hive. The status reads, for example,
                        // "Analyzed: 3/5".
                        pbOptimizeRegistryDefragmenter.Value = i;
                        pbOptimizeRegistryDefragmenter.Invalidate();

                        lblOptimizeRegistryDefragmenterStatus.Text = String.Format("Analyzed: {0}/{1}",
                            pbOptimizeRegistryDefragmenter.Value, DataContext.Hives.Count);
                    }

                    lblOptimizeRegistryDefragmenterTotalOldHiveSize.Text = new FileSizeFormatProvider().Format("fsu", oldHiveSizeTotal, null);
                    lblOptimizeRegistryDefragmenterTotalNewHiveSize.Text = new FileSizeFormatProvider().Format("fsu", newHiveSizeTotal, null);
                    lblOptimizeRegistryDefragmenterTotal.Visible = true;
                    lblOptimizeRegistryDefragmenterTotalOldHiveSize.Visible = true;
                    lblOptimizeRegistryDefragmenterTotalNewHiveSize.Visible = true;
                }

                // The flag is reached only when the whole read and analysis finished without an
                // exception, and it is what stops a second analysis.
                _optimizeRegistryDefragmenterIsAnalyzed = true;

            }
            finally
            {
                this.OptimizeRegistryDefragmenterSetButtonsEnabled(true);

                this.Invoke(new MethodInvoker(delegate()
                {
                    this.Cursor = Cursors.Default;
                }));
            }
        }

        /// <summary>
        /// This compacts every hive in DataContext.Hives inside a restore point, reports the result
        /// and then asks Windows to restart. A failure on one hive marks it as skipped instead of
        /// stopping the loop.
        /// </summary>
        private void OptimizeRegistryDefragmenterOptimizeAction()
        {
            const string question = "Are you sure you want to compact your registry?";
            const string msgSuccess = "Successfully compacted the Windows Registry. ";
            const string msgSkipped = "Several Hives were not optimized.";
            const string restartWindows = "Windows will now restart";

            long sequence = 0;

            // The dialog offers only Yes or No, so anything other than No continues.
            if (MessageBox.Show(this, question, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            {
                return;
            }

            bool skipped = false;

            try
            {
                this.Invoke(new MethodInvoker(delegate()
                {
                    this.Cursor = Cursors.WaitCursor;
                }));

                // The progress bar and status are reset to zero out of the hive count before
                // compacting starts.
                this.pbOptimizeRegistryDefragmenter.Maximum = DataContext.Hives.Count;
                this.lblOptimizeRegistryDefragmenterStatus.Text = String.Format("Optimized: 0/{0}", DataContext.Hives.Count);

                // The return value is not checked here. The sequence it yields is passed to
                // EndRestore once every hive has been handled.
                SysRestore.StartRestore(String.Format("Before {0} Optimization", Application.ProductName), SysRestore.RestoreType.Restore, out sequence);

                this.OptimizeRegistryDefragmenterSetButtonsEnabled(false);

                int i = 0;
                foreach (Hive hive in DataContext.Hives)
                {
                    i++;
             
                    try
                    {
                        // A Win32Exception from one hive is logged and the next hive is tried. Any
                        // other exception leaves the loop, runs the finally block and skips
                        // EndRestore, the messages and the restart below.
                        hive.CompactHive();
                    }
                    catch (Win32Exception ex)
                    {
                        CLogger.WriteLog(ELogLevel.Error, ex.ToString());

                        skipped = true;
                    }

                    pbOptimizeRegistryDefragmenter.Value = i;
                    pbOptimizeRegistryDefragmenter.Invalidate();                   

                    lblOptimizeRegistryDefragmenterStatus.Text = String.Format("Optimized: {0}/{1}", 
                        pbOptimizeRegistryDefragmenter.Value, DataContext.Hives.Count);
                }

                SysRestore.EndRestore(sequence);
            }
            finally
            {
                this.OptimizeRegistryDefragmenterSetButtonsEnabled(true);

                this.Invoke(new MethodInvoker(delegate()
                {
                    this.Cursor = Cursors.Default;
                }));
            }

            // The success text is always shown. For example, with one failed hive the message
            // reads "Successfully compacted the Windows Registry. Several Hives were not
            // optimized."
            string message = msgSuccess;

            if (skipped)
            {
                message += msgSkipped;
            }

            MessageBox.Show(this, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);

            // _forceClose is raised before the restart message and the final Close call.
            _forceClose = true;

            MessageBox.Show(this, restartWindows, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);

            // reboot; planned, operating system, reconfiguration
            PInvoke.ExitWindowsEx(
                0x00000002,
                0x80020004);

            // Close runs after the restart request has been issued.
            this.Close();
        }

        /// <summary>
        /// The Analyze button is not in this set; it stays enabled. Only the Optimize button and
        /// the four tab buttons are toggled.
        /// </summary>
        private void OptimizeRegistryDefragmenterSetButtonsEnabled(bool bValue)
        {
            btnOptimizeRegistryDefragmenterOptimize.Enabled = bValue;

            this.tabMain.pbbHome.Enabled = bValue;
            this.tabMain.pbbDisk.Enabled = bValue;
            this.tabMain.pbbOptimize.Enabled = bValue;
            this.tabMain.pbbSettings.Enabled = bValue;
        }

        /// <summary>
        /// This can be called from any thread. Off the UI thread it re-invokes itself through
        /// Invoke, and that second call takes the else branch. Errors in either path are logged,
        /// not thrown.
        /// </summary>
        public void OptimizeRegistryDefragmenterRefreshGui()
        {
            if (this.InvokeRequired)
            {
                try
                {
                    this.Invoke(new MethodInvoker(delegate()
                    {
                        OptimizeRegistryDefragmenterRefreshGui();
                    }));
                }
                catch (Exception ex)
                {
                    CLogger.WriteLog(ELogLevel.Error, ex.ToString());
                }
            }
            else
            {
                try
                {
                    lvOptimizeRegistryDefragmenter.PerformLayout();
                    // The rows are rebuilt in full from DataContext.Hives, so repeated refreshes
                    // do not duplicate them.
                    lvOptimizeRegistryDefragmenter.Items.Clear();

                    foreach (Hive hive in DataContext.Hives)
                    {
                        ListViewItem item = new ListViewItem(new string[] {hive.HivePath, 
                            new FileSizeFormatProvider().Format("fsu", hive.OldHiveSize, null),
                            new FileSizeFormatProvider().Format("fsu", hive.NewHiveSize, null)});
                        lvOptimizeRegistryDefragmenter.Items.Add(item);
                    }

                    lvOptimizeRegistryDefragmenter.ResumeLayout();
                }
                catch (Exception ex)
                {
                    CLogger.WriteLog(ELogLevel.Fatal, ex.ToString());
                }
            }
        }

        private void btnDiskUninstallManagerRemoveEntry_Click(object sender, EventArgs e)
        {
            RemoveProgramFromRegistry();
        }

        private void btnDiskUninstallManagerUninstall_Click(object sender, EventArgs e)
        {
            UninstallProgram();
        }

        /// <summary>
        /// The list view is rebuilt from DataContext.ProgramsToUninstall, keeping only named,
        /// top-level, non-system programs whose shown name matches the search box.
        /// </summary>
        private void FillLvDiskUninstallManager()
        {
            lvDiskUninstallManager.Items.Clear();

            // Rebuilding drops the selection, so both action buttons start disabled until the user
            // picks a row again.
            btnDiskUninstallManagerUninstall.Enabled = false;
            btnDiskUninstallManagerRemoveEntry.Enabled = false;

            // The empty pattern matches every name. It is used while the box shows its gray
            // placeholder text.
            Regex regex = new Regex("", RegexOptions.IgnoreCase);

            // A gray ForeColor is how the placeholder is told apart from real input; the Enter and
            // Leave handlers below switch it.
            if (txtDiskUninstallManagerSearchFilter.ForeColor != System.Drawing.SystemColors.GrayText)
            {
                StringBuilder sb = new StringBuilder();

                // Each space-separated word is escaped and followed by ".*", and matching is
                // unanchored and case-insensitive. For example, "micro off" becomes
                // "micro.*off.*", which matches "Microsoft Office" because the words appear in
                // that order anywhere in the name.
                foreach (string str in txtDiskUninstallManagerSearchFilter.Text.Split(' '))
                {
                    sb.Append(Regex.Escape(str));
                    sb.Append(".*");
                }

                regex = new Regex(sb.ToString(), RegexOptions.IgnoreCase);
            }

            // The image list is emptied along with the rows, so icon indices are reassigned from
            // zero on every rebuild.
            ilDiskUninstallManager.Images.Clear();

            foreach (ProgramInfo pi in DataContext.ProgramsToUninstall)
            {
                ListViewItem lvi = new ListViewItem();
                // The shown name falls back from DisplayName to QuietDisplayName to the registry
                // key name. The filter below matches against this text.
                if (!String.IsNullOrEmpty(pi.DisplayName))
                    lvi.Text = pi.DisplayName;
                else if (!String.IsNullOrEmpty(pi.QuietDisplayName))
                    lvi.Text = pi.QuietDisplayName;
                else
                    lvi.Text = pi.Key;

                // The publisher is shown only for entries that have a DisplayName.
                lvi.SubItems.Add(String.IsNullOrEmpty(pi.DisplayName) ? "" : pi.Publisher);

                // InstallSize is preferred. Otherwise EstimatedSize is multiplied by 1024 before
                // formatting, so 2048 becomes 2097152. If neither is positive, the cell is left
                // blank.
                if (pi.InstallSize > 0)
                    lvi.SubItems.Add(RegistryHelper.ConvertSizeToString(pi.InstallSize));
                else if (pi.EstimatedSize > 0)
                    lvi.SubItems.Add(RegistryHelper.ConvertSizeToString(pi.EstimatedSize * 1024));
                else
                    lvi.SubItems.Add("");

                lvi.SubItems.Add(pi.InstallLocation);
                lvi.SubItems.Add(pi.DisplayVersion);
                lvi.SubItems.Add(pi.Contact);
                lvi.SubItems.Add(pi.HelpLink);
                lvi.SubItems.Add(pi.InstallSource);
                lvi.SubItems.Add(pi.URLInfoAbout);

                // Icons are added for every program that has one, including rows that the filter
                // drops. ImageIndex is taken as the last index right after the add, so it always
                // points at this program's icon.
                if (pi.Icon != null)
                {
                    ilDiskUninstallManager.Images.Add(pi.Icon);
                    lvi.ImageIndex = ilDiskUninstallManager.Images.Count - 1;
                }

                if (!String.IsNullOrEmpty(pi.DisplayName) && // should have name
                    String.IsNullOrEmpty(pi.ParentKeyName) && // should not have parent
                    pi.SystemComponent == false) // should not be system component
                {
                    // Tag is set only on rows that can be shown. The selection, uninstall and
                    // remove handlers cast it back to ProgramInfo.
                    lvi.Tag = pi;
                    // check against filter
                    if (regex.IsMatch(lvi.Text))
                    {
                        lvDiskUninstallManager.Items.Add(lvi);
                    }
                }
            }

            // Columns are sized to their headers only when at least one row is present.
            if (lvDiskUninstallManager.Items.Count > 0)
            {
                lvDiskUninstallManager.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
            }
        }

        private void txtDiskUninstallManagerSearchFilter_TextChanged(object sender, EventArgs e)
        {
            // While Enter or Leave swap placeholder text, this flag is raised so that those swaps
            // do not trigger a refill.
            if (_disableCheckedChangedHandler == true)
            {
                return;
            }

            FillLvDiskUninstallManager();
        }

        /// <summary>
        /// On focus, placeholder text is cleared and the color switched to WindowText, so later
        /// typing counts as a real filter.
        /// </summary>
        private void txtDiskUninstallManagerSearchFilter_Enter(object sender, EventArgs e)
        {
            try
            {
                _disableCheckedChangedHandler = true;

                if (txtDiskUninstallManagerSearchFilter.ForeColor == System.Drawing.SystemColors.GrayText)
                {
                    txtDiskUninstallManagerSearchFilter.ForeColor = System.Drawing.SystemColors.WindowText;
                    txtDiskUninstallManagerSearchFilter.Text = "";
                }
            }
            finally
            {
                _disableCheckedChangedHandler = false;
            }
        }

        /// <summary>
        /// On leaving an empty or blank box, the gray placeholder from Resources.umSearchText is
        /// restored. The gray color makes FillLvDiskUninstallManager ignore it.
        /// </summary>
        private void txtDiskUninstallManagerSearchFilter_Leave(object sender, EventArgs e)
        {
            try
            {
                _disableCheckedChangedHandler = true;

                if (txtDiskUninstallManagerSearchFilter.Text.Trim() == "")
                {
                    txtDiskUninstallManagerSearchFilter.ForeColor = System.Drawing.SystemColors.GrayText;
                    txtDiskUninstallManagerSearchFilter.Text = Resources.umSearchText;
                }
            }
            finally
            {
                _disableCheckedChangedHandler = false;
            }
        }

        /// <summary>
        /// Only the first selected row is uninstalled, and only after the user confirms.
        /// </summary>
        private void UninstallProgram()
        {
            if (lvDiskUninstallManager.SelectedItems.Count > 0)
            {
                // The count taken before uninstalling is compared with the count after reloading
                // to decide whether the program really went away.
                int iCount = DataContext.ProgramsToUninstall.Count;
                ListViewItem lvi = lvDiskUninstallManager.SelectedItems[0];
                ProgramInfo pi = lvi.Tag as ProgramInfo;

                if (MessageBox.Show(this, Resources.umUninstall, Application.ProductName,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    bool bReturn = pi.Uninstall();

                    // The program list is re-read through UninstallManagerLogic.List, so the
                    // rebuilt view reflects what the registry now holds.
                    DataContext.ProgramsToUninstall = UninstallManagerLogic.List();

                    int iCountNew = DataContext.ProgramsToUninstall.Count;

                    // Success is reported only when Uninstall returned true and the reloaded list
                    // is shorter. For example, going from 120 to 120 entries reports failure even
                    // if Uninstall returned true.
                    MessageBox.Show(bReturn && iCountNew < iCount ? "Program was sucessfully uninstalled" : "Program was not uninstalled",
                        Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);

                    FillLvDiskUninstallManager();
                }
            }
        }

        /// <summary>
        /// This removes only the selected program's uninstall entry, after confirmation, then
        /// reloads and rebuilds the list the same way as an uninstall.
        /// </summary>
        private void RemoveProgramFromRegistry()
        {
            if (lvDiskUninstallManager.SelectedItems.Count > 0)
            {
                ListViewItem lvi = lvDiskUninstallManager.SelectedItems[0];
                ProgramInfo pi = lvi.Tag as ProgramInfo;

                if (MessageBox.Show(this, Resources.umForceUninstall, Application.ProductName,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    pi.RemoveFromRegistry();

                    DataContext.ProgramsToUninstall = UninstallManagerLogic.List();

                    FillLvDiskUninstallManager();
                }
            }
        }

        private void lvDiskUninstallManager_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Determine whether the column is the same as the last column clicked.
            if (lvDiskUninstallManager.Tag == null || e.Column != (int)lvDiskUninstallManager.Tag)
            {
                // The ListView's Tag stores the last sorted column index as a boxed int. Clicking
                // a new column starts ascending; clicking the same column again toggles the order.
                lvDiskUninstallManager.Tag = e.Column;
                lvDiskUninstallManager.Sorting = SortOrder.Ascending;
            }
            else
            {
                // Determine what the last sort order was and change it.
                if (lvDiskUninstallManager.Sorting == SortOrder.Ascending)
                    lvDiskUninstallManager.Sorting = SortOrder.Descending;
                else
                    lvDiskUninstallManager.Sorting = SortOrder.Ascending;
            }

            // Set the ListViewItemSorter property to a new ListViewItemComparer
            // object. Setting this property immediately sorts the
            // ListView using the ListViewItemComparer object.
            this.lvDiskUninstallManager.ListViewItemSorter = new ListViewItemComparer(e.Column,
                                                              lvDiskUninstallManager.Sorting);

            // Sort is called explicitly after the comparer has been assigned.
            lvDiskUninstallManager.Sort();
        }

        private void lvDiskUninstallManager_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lvDiskUninstallManager.SelectedItems.Count > 0)
            {
                ListViewItem lvi = lvDiskUninstallManager.SelectedItems[0];
                ProgramInfo pi = lvi.Tag as ProgramInfo;

                // Uninstall depends on the program's Uninstallable flag, while removing the entry
                // is allowed for any selected program.
                btnDiskUninstallManagerUninstall.Enabled = pi.Uninstallable;
                btnDiskUninstallManagerRemoveEntry.Enabled = true;
            }
            else
            {
                btnDiskUninstallManagerUninstall.Enabled = false;
                btnDiskUninstallManagerRemoveEntry.Enabled = false;
            }
        }

        private void btnDiskDiskCleanerScanDisks_Click(object sender, EventArgs e)
        {
            DiskDiskCleanerScanDisksAction();
        }

        private void btnDiskDiskCleanerCleanFiles_Click(object sender, EventArgs e)
        {
            DiskDiskCleanerCleanFilesAction();
        }

        private void btnDiskDiskCleanerOpenFile_Click(object sender, EventArgs e)
        {
            DiskDiskCleanerOpenFileAction();
        }

        private void btnDiskDiskCleanerProperties_Click(object sender, EventArgs e)
        {
            DiskDiskCleanerPropertiesAction();
        }

        private void btnDiskDiskCleanerOptions_Click(object sender, EventArgs e)
        {
            // The options dialog is modal and is disposed once it closes.
            OptionsForm oForm = new OptionsForm();

            oForm.ShowDialog(this);
            oForm.Dispose();
        }

        private void lvDiskDiskCleaner_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Open and Properties, on both the context menu and the buttons, need a selected file.
            tsmiDiskDiskCleanerOpenFile.Enabled = lvDiskDiskCleaner.SelectedItems.Count > 0;
            tsmiDiskDiskCleanerProperties.Enabled = lvDiskDiskCleaner.SelectedItems.Count > 0;
            btnDiskDiskCleanerOpenFile.Enabled = lvDiskDiskCleaner.SelectedItems.Count > 0;
            btnDiskDiskCleanerProperties.Enabled = lvDiskDiskCleaner.SelectedItems.Count > 0;

            if (lvDiskDiskCleaner.SelectedItems.Count > 0)
            {
                // Each row's Tag holds the FileInfo the details panel shows; with no selection the
                // panel is reset.
                fileInfoCtrl1.UpdateInfo(lvDiskDiskCleaner.SelectedItems[0].Tag as FileInfo);
            }
            else
            {
                fileInfoCtrl1.ResetInfo();
            }
        }

        #region Context Menu
        private void cmnuDiskDiskCleaner_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            cmnuDiskDiskCleaner.Hide();

            if (e.ClickedItem == this.tsmiDiskDiskCleanerSelectAll)
            {
                DiskDiskCleanerSelectAllAction();
            }
            else if (e.ClickedItem == this.tsmiDiskDiskCleanerSelectNone)
            {
                DiskDiskCleanerSelectNoneAction();
            }
            else if (e.ClickedItem == this.tsmiDiskDiskCleanerInvertSelection)
            {
                DiskDiskCleanerInvertSelectionAction();
            }
            else if (e.ClickedItem == this.tsmiDiskDiskCleanerOpenFile)
            {
                DiskDiskCleanerOpenFileAction();
            }
            else if (e.ClickedItem == this.tsmiDiskDiskCleanerProperties)
            {
                DiskDiskCleanerPropertiesAction();
            }
        }
        #endregion

        /// <summary>
        /// This rescans the drives that are checked in the disk cleaner settings and fills the list
        /// with what AnalyzeForm found. With no drive checked, it stops with an error before
        /// clearing anything further.
        /// </summary>
        private void DiskDiskCleanerScanDisksAction()
        {
            try
            {
                _disableCheckedChangedHandler = true;
            
                fileInfoCtrl1.ResetInfo();

                this.lvDiskDiskCleaner.Items.Clear();

                List<DriveInfo> driveList = new List<DriveInfo>();

                // The settings keep the drives as list view items whose Tag is a DriveInfo; only
                // checked ones are scanned.
                foreach (ListViewItem lvi in Options.Instance.DiskCleanerSettings.diskDrives)
                {
                    if (lvi.Checked)
                    {
                        driveList.Add(lvi.Tag as DriveInfo);
                    }
                }

                if (driveList.Count == 0)
                {
                    MessageBox.Show(this, "No drives selected", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // AnalyzeForm runs modally and leaves its results in the static
                // AnalyzeForm.fileList, which is read once the dialog closes.
                AnalyzeForm analyzeForm = new AnalyzeForm(driveList);

                analyzeForm.ShowDialog(this);
     
                foreach (FileInfo fi in AnalyzeForm.fileList)
                {
                    string name = fi.Name;
                    string path = fi.DirectoryName;
                    string size = RegistryHelper.ConvertSizeToString(fi.Length);

                    ListViewItem lvi = new ListViewItem(new string[] {name, path, size});
                    // Every found file starts checked, so by default all of them are removed by a
                    // clean.
                    lvi.Checked = true;
                    lvi.Tag = fi;

                    lvDiskDiskCleaner.Items.Add(lvi);
                }

                this.lvDiskDiskCleaner.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);

                // With autoClean on, cleaning starts immediately and skips its confirmation;
                // otherwise the Clean button is enabled for the user.
                if (Options.Instance.DiskCleanerSettings.autoClean)
                {
                    btnDiskDiskCleanerCleanFiles_Click(this, new EventArgs());
                }
                else
                {
                    btnDiskDiskCleanerCleanFiles.Enabled = true;
                }
            }
            finally
            {
                _disableCheckedChangedHandler = false;
            }
        }

        /// <summary>
        /// This removes every checked file in the list inside a restore point. Rows whose file was
        /// removed, or that were already gone, are then dropped from the view. The list, the static
        /// file list and the buttons are reset afterwards.
        /// </summary>
        private void DiskDiskCleanerCleanFilesAction()
        {
            try
            {
                _disableCheckedChangedHandler = true;

                if (lvDiskDiskCleaner.Items.Count > 0)
                {
                    // The confirmation is asked only when cleaning was started by hand, not by
                    // autoClean.
                    if (!Options.Instance.DiskCleanerSettings.autoClean)
                    {
                        if (MessageBox.Show(this, "Are you sure you want to remove these files?", Application.ProductName,
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                        {
                            return;
                        }
                    }

                    long sequence = 0;
                    SysRestore.StartRestore("Before Disk Cleaner Cleaning", out sequence);
                    bool failed = false;

                    foreach (ListViewItem lvi in lvDiskDiskCleaner.Items)
                    {
                        // Files are touched only when Config.EnableFixing is true and the row is
                        // checked.
                        if (Config.EnableFixing && lvi.Checked)
                        {
                            try
                            {
                                FileInfo fi = lvi.Tag as FileInfo;

                                // A file that no longer exists is skipped without error. Its row
                                // stays checked, so it is removed from the list below.
                                if (!fi.Exists)
                                {
                                    continue;
                                }

                                // removeMode 0 deletes the file, 1 sends it to the Recycle Bin,
                                // and any other value moves it into moveFolder, which is created
                                // first if needed.
                                if (Options.Instance.DiskCleanerSettings.removeMode == 0)
                                {
                                    fi.Delete();
                                }
                                else if (Options.Instance.DiskCleanerSettings.removeMode == 1)
                                {
                                    Utils.SendFileToRecycleBin(fi.FullName);
                                }
                                else
                                {
                                    if (!Directory.Exists(Options.Instance.DiskCleanerSettings.moveFolder))
                                    {
                                        Directory.CreateDirectory(Options.Instance.DiskCleanerSettings.moveFolder);
                                    }

                                    // The target is moveFolder joined with the file name. For
                                    // example, "D:\Trash" and "a.tmp" give "D:\Trash\a.tmp".
                                    // File.Move throws if that file already exists, which lands in
                                    // the catch below.
                                    File.Move(fi.FullName, String.Format("{0}\\{1}", Options.Instance.DiskCleanerSettings.moveFolder, fi.Name));
                                }
                            }
                            catch (Exception ex)
                            {
                                CLogger.WriteLog(ELogLevel.Error, String.Format("Error while disk cleaning.\r\n{0}", ex));

                                // The file is still on disk, so its row is unchecked and stays.
                                lvi.Checked = false;
                                failed = true;
                            }
                        }
                    }

                    // EndRestore is called only when StartRestore left a non-zero sequence.
                    if (sequence != 0)
                    {
                        SysRestore.EndRestore(sequence);
                    }

                    MessageBox.Show(this, failed ? "Some files could not be removed" : "Successfully cleaned files from disk", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);

                    int itemCount = lvDiskDiskCleaner.Items.Count;

                    // Rows are removed from the end backward so that the indices not yet visited
                    // stay valid. Unchecked rows, including failed ones, remain.
                    for (int i = itemCount - 1; i >= 0; i--)
                    {
                        if (lvDiskDiskCleaner.Items[i].Checked)
                        {
                            lvDiskDiskCleaner.Items.RemoveAt(i);
                        }
                    }

                    // The static results are cleared, so the next scan starts from an empty list.
                    AnalyzeForm.fileList.Clear();

                    fileInfoCtrl1.ResetInfo();

                    btnDiskDiskCleanerCleanFiles.Enabled = false;
                    btnDiskDiskCleanerOpenFile.Enabled = false;
                    btnDiskDiskCleanerProperties.Enabled = false;  
                }
            }
            finally
            {
                _disableCheckedChangedHandler = false;
            }
        }

        /// <summary>
        /// The first selected file is opened through the shell with its default handler. Any launch
        /// error is shown in a Windows dialog owned by this form.
        /// </summary>
        private void DiskDiskCleanerOpenFileAction()
        {
            if (lvDiskDiskCleaner.SelectedItems.Count > 0)
            {
                FileInfo fi = lvDiskDiskCleaner.SelectedItems[0].Tag as FileInfo;
                System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo(fi.FullName);
                psi.ErrorDialog = true;
                psi.ErrorDialogParentHandle = this.Handle;

                System.Diagnostics.Process.Start(psi);
            }
        }
    }
    #endregion
}
