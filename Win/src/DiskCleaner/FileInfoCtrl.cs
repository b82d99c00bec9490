using System;
using System.IO;
using System.Windows.Forms;
using Data;
using Data.Registry;

namespace Win.DiskCleaner
{
    /// <summary>
    /// The details of the file selected in the Disk Cleaner.
    /// </summary>
    public class FileInfoCtrl : UserControl
    {
        private readonly Label lblInfo = new Label();

        public FileInfoCtrl()
        {
            lblInfo.Dock = DockStyle.Fill;
            Controls.Add(lblInfo);
        }

        /// <summary>
        /// Times use Config.DateTimeFormat and the size comes from ConvertSizeToString, so 1536
        /// bytes shows as "1.50 KB".
        /// </summary>
        public void UpdateInfo(FileInfo fi)
        {
            lblInfo.Text = String.Format("Name: {0}\nFolder: {1}\nSize: {2}\nCreated: {3}\nModified: {4}\nAccessed: {5}",
                fi.Name, fi.DirectoryName, RegistryHelper.ConvertSizeToString(fi.Length),
                fi.CreationTime.ToString(Config.DateTimeFormat), fi.LastWriteTime.ToString(Config.DateTimeFormat),
                fi.LastAccessTime.ToString(Config.DateTimeFormat));
        }

        public void ResetInfo()
        {
            // Empties the panel when no file is selected.
            lblInfo.Text = "";
        }
    }
}
