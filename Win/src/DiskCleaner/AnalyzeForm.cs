using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace Win.DiskCleaner
{
    /// <summary>
    /// Looks for junk files on the drives while it is shown, and closes itself when done; the files
    /// found are in fileList.
    /// </summary>
    public class AnalyzeForm : BaseForm
    {
        /// <summary>
        /// Static, so it is shared by every instance and cleared at each show. The scan thread adds
        /// to it while the timer reads Count.
        /// </summary>
        public static List<FileInfo> fileList = new List<FileInfo>();

        private static readonly string[] JunkExtensions = { ".tmp", ".temp", ".bak", ".old", ".chk" };

        private readonly List<DriveInfo> _drives;
        private readonly Label lblFolder = new Label();
        private readonly Label lblCount = new Label();
        private readonly System.Windows.Forms.Timer tmrProgress = new System.Windows.Forms.Timer();
        /// <summary>
        /// Volatile, so the timer on the UI thread sees the latest folder set by the scan thread.
        /// </summary>
        private volatile string _folder = "";

        public AnalyzeForm(List<DriveInfo> drives)
        {
            _drives = drives;

            Text = "Scanning disks";
            Width = 500;
            Height = 120;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            lblFolder.Dock = DockStyle.Top;
            lblCount.Dock = DockStyle.Top;
            Controls.Add(lblCount);
            Controls.Add(lblFolder);

            // The labels are refreshed every 200 ms on the UI thread, because the scan thread
            // cannot touch controls.
            tmrProgress.Interval = 200;
            tmrProgress.Tick += delegate
            {
                lblFolder.Text = _folder;
                lblCount.Text = String.Format("Files found: {0}", fileList.Count);
            };
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // Cleared before the thread starts, so results of an earlier scan are dropped.
            fileList.Clear();
            tmrProgress.Start();

            Thread thread = new Thread(Analyze);
            // A background thread does not keep the process alive if the app exits mid-scan.
            thread.IsBackground = true;
            thread.Start();
        }

        private void Analyze()
        {
            try
            {
                foreach (DriveInfo drive in _drives)
                    AnalyzeFolder(drive.RootDirectory);
            }
            finally
            {
                // Runs on the scan thread, so closing goes through BeginInvoke. The finally block
                // closes the form even when the scan throws.
                BeginInvoke(new MethodInvoker(delegate
                {
                    tmrProgress.Stop();
                    Close();
                }));
            }
        }

        private void AnalyzeFolder(DirectoryInfo folder)
        {
            _folder = folder.FullName;

            // A folder that cannot be read ends its own scan. Files it already added stay, and the
            // other folders go on.
            try
            {
                foreach (FileInfo fi in folder.GetFiles())
                {
                    // Names starting with ~ or ending in a listed extension, compared in lower
                    // case, so "A.TMP" counts.
                    if (fi.Name.StartsWith("~") || Array.IndexOf(JunkExtensions, fi.Extension.ToLower()) >= 0)
                        fileList.Add(fi);
                }

                // Junctions and links are not followed: they lead to folders seen elsewhere or to loops.
                foreach (DirectoryInfo subFolder in folder.GetDirectories())
                {
                    if ((subFolder.Attributes & FileAttributes.ReparsePoint) == 0)
                        AnalyzeFolder(subFolder);
                }
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (IOException)
            {
            }
        }
    }
}
