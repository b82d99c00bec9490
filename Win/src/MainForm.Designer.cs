using System.Drawing;
using System.Windows.Forms;
using Aga.Controls.Tree;
using Win.DiskCleaner;
using Win.Properties;

namespace Win
{
    partial class MainForm
    {
        private void InitializeComponent()
        {
            tabMain = new TabMain();
            pnlHome = new Panel();
            lblHome = new Label();
            scDisk = new SplitContainer();
            scOptimize = new SplitContainer();

            cmnuDiskDiskCleaner = new ContextMenuStrip();
            tsmiDiskDiskCleanerSelectAll = new ToolStripMenuItem("Select All");
            tsmiDiskDiskCleanerSelectNone = new ToolStripMenuItem("Select None");
            tsmiDiskDiskCleanerInvertSelection = new ToolStripMenuItem("Invert Selection");
            tsmiDiskDiskCleanerOpenFile = new ToolStripMenuItem("Open File");
            tsmiDiskDiskCleanerProperties = new ToolStripMenuItem("Properties");
            lvDiskDiskCleaner = new ListView();
            fileInfoCtrl1 = new FileInfoCtrl();
            btnDiskDiskCleanerScanDisks = new Button();
            btnDiskDiskCleanerCleanFiles = new Button();
            btnDiskDiskCleanerOpenFile = new Button();
            btnDiskDiskCleanerProperties = new Button();
            btnDiskDiskCleanerOptions = new Button();

            txtDiskUninstallManagerSearchFilter = new TextBox();
            lvDiskUninstallManager = new ListView();
            ilDiskUninstallManager = new ImageList();
            btnDiskUninstallManagerUninstall = new Button();
            btnDiskUninstallManagerRemoveEntry = new Button();

            cmnuOptimizeRegistryManager = new ContextMenuStrip();
            tsmiOptimizeRegistryManagerSelectAll = new ToolStripMenuItem("Select All");
            tsmiOptimizeRegistryManagerSelectNone = new ToolStripMenuItem("Select None");
            tsmiOptimizeRegistryManagerInvertSelection = new ToolStripMenuItem("Invert Selection");
            tsmiOptimizeRegistryManagerExcludeSelected = new ToolStripMenuItem("Exclude Selected");
            tsmiOptimizeRegistryManagerViewinRegEdit = new ToolStripMenuItem("View in RegEdit");
            tmOptimizeRegistryManager = new TreeModel();
            tvaOptimizeRegistryManager = new TreeViewAdv();

            lvOptimizeRegistryDefragmenter = new ListView();
            pbOptimizeRegistryDefragmenter = new ProgressBar();
            lblOptimizeRegistryDefragmenterStatus = new Label();
            lblOptimizeRegistryDefragmenterTotal = new Label();
            lblOptimizeRegistryDefragmenterTotalOldHiveSize = new Label();
            lblOptimizeRegistryDefragmenterTotalNewHiveSize = new Label();
            btnOptimizeRegistryDefragmenterAnalyze = new Button();
            btnOptimizeRegistryDefragmenterOptimize = new Button();

            // tabMain
            tabMain.Dock = DockStyle.Top;

            // Home
            pnlHome.Dock = DockStyle.Fill;
            lblHome.Dock = DockStyle.Fill;
            lblHome.Font = new Font(Font.FontFamily, 20F);
            lblHome.Text = Application.ProductName;
            lblHome.TextAlign = ContentAlignment.MiddleCenter;
            pnlHome.Controls.Add(lblHome);

            // Disk: Disk Cleaner above, Uninstall Manager below
            scDisk.Dock = DockStyle.Fill;
            scDisk.Orientation = Orientation.Horizontal;
            scDisk.Visible = false;

            cmnuDiskDiskCleaner.Items.AddRange(new ToolStripItem[] { tsmiDiskDiskCleanerSelectAll, tsmiDiskDiskCleanerSelectNone,
                tsmiDiskDiskCleanerInvertSelection, tsmiDiskDiskCleanerOpenFile, tsmiDiskDiskCleanerProperties });
            cmnuDiskDiskCleaner.ItemClicked += cmnuDiskDiskCleaner_ItemClicked;
            tsmiDiskDiskCleanerOpenFile.Enabled = false;
            tsmiDiskDiskCleanerProperties.Enabled = false;

            lvDiskDiskCleaner.CheckBoxes = true;
            lvDiskDiskCleaner.ContextMenuStrip = cmnuDiskDiskCleaner;
            lvDiskDiskCleaner.Columns.Add("Name");
            lvDiskDiskCleaner.Columns.Add("Path");
            lvDiskDiskCleaner.Columns.Add("Size");
            lvDiskDiskCleaner.SelectedIndexChanged += lvDiskDiskCleaner_SelectedIndexChanged;
            fileInfoCtrl1.Dock = DockStyle.Right;
            fileInfoCtrl1.Width = 300;

            btnDiskDiskCleanerScanDisks.Text = "Scan Disks";
            btnDiskDiskCleanerScanDisks.Click += btnDiskDiskCleanerScanDisks_Click;
            btnDiskDiskCleanerCleanFiles.Text = "Clean Files";
            btnDiskDiskCleanerCleanFiles.Enabled = false;
            btnDiskDiskCleanerCleanFiles.Click += btnDiskDiskCleanerCleanFiles_Click;
            btnDiskDiskCleanerOpenFile.Text = "Open File";
            btnDiskDiskCleanerOpenFile.Enabled = false;
            btnDiskDiskCleanerOpenFile.Click += btnDiskDiskCleanerOpenFile_Click;
            btnDiskDiskCleanerProperties.Text = "Properties";
            btnDiskDiskCleanerProperties.Enabled = false;
            btnDiskDiskCleanerProperties.Click += btnDiskDiskCleanerProperties_Click;
            btnDiskDiskCleanerOptions.Text = "Options";
            btnDiskDiskCleanerOptions.Click += btnDiskDiskCleanerOptions_Click;

            AddGroup(scDisk.Panel1, "Disk Cleaner", lvDiskDiskCleaner, fileInfoCtrl1,
                btnDiskDiskCleanerScanDisks, btnDiskDiskCleanerCleanFiles, btnDiskDiskCleanerOpenFile,
                btnDiskDiskCleanerProperties, btnDiskDiskCleanerOptions);

            // The gray prompt is set before the handlers, so it does not filter the list.
            txtDiskUninstallManagerSearchFilter.ForeColor = SystemColors.GrayText;
            txtDiskUninstallManagerSearchFilter.Text = Resources.umSearchText;
            txtDiskUninstallManagerSearchFilter.Width = 250;
            txtDiskUninstallManagerSearchFilter.TextChanged += txtDiskUninstallManagerSearchFilter_TextChanged;
            txtDiskUninstallManagerSearchFilter.Enter += txtDiskUninstallManagerSearchFilter_Enter;
            txtDiskUninstallManagerSearchFilter.Leave += txtDiskUninstallManagerSearchFilter_Leave;

            lvDiskUninstallManager.MultiSelect = false;
            lvDiskUninstallManager.SmallImageList = ilDiskUninstallManager;
            foreach (string column in new string[] { "Name", "Publisher", "Size", "Location", "Version", "Contact", "Help Link", "Install Source", "About" })
                lvDiskUninstallManager.Columns.Add(column);
            lvDiskUninstallManager.ColumnClick += lvDiskUninstallManager_ColumnClick;
            lvDiskUninstallManager.SelectedIndexChanged += lvDiskUninstallManager_SelectedIndexChanged;
            ilDiskUninstallManager.ColorDepth = ColorDepth.Depth32Bit;

            btnDiskUninstallManagerUninstall.Text = "Uninstall";
            btnDiskUninstallManagerUninstall.Enabled = false;
            btnDiskUninstallManagerUninstall.Click += btnDiskUninstallManagerUninstall_Click;
            btnDiskUninstallManagerRemoveEntry.Text = "Remove Entry";
            btnDiskUninstallManagerRemoveEntry.Enabled = false;
            btnDiskUninstallManagerRemoveEntry.Click += btnDiskUninstallManagerRemoveEntry_Click;

            AddGroup(scDisk.Panel2, "Uninstall Manager", lvDiskUninstallManager, null,
                txtDiskUninstallManagerSearchFilter, btnDiskUninstallManagerUninstall, btnDiskUninstallManagerRemoveEntry);

            // Optimize: Registry Manager above, Registry Defragmenter below
            scOptimize.Dock = DockStyle.Fill;
            scOptimize.Orientation = Orientation.Horizontal;
            scOptimize.Visible = false;

            cmnuOptimizeRegistryManager.Items.AddRange(new ToolStripItem[] { tsmiOptimizeRegistryManagerSelectAll, tsmiOptimizeRegistryManagerSelectNone,
                tsmiOptimizeRegistryManagerInvertSelection, tsmiOptimizeRegistryManagerExcludeSelected, tsmiOptimizeRegistryManagerViewinRegEdit });
            cmnuOptimizeRegistryManager.ItemClicked += cmnuOptimizeRegistryManager_ItemClicked;
            tsmiOptimizeRegistryManagerExcludeSelected.Enabled = false;
            tsmiOptimizeRegistryManagerViewinRegEdit.Enabled = false;

            tvaOptimizeRegistryManager.Model = tmOptimizeRegistryManager;
            tvaOptimizeRegistryManager.ContextMenuStrip = cmnuOptimizeRegistryManager;
            tvaOptimizeRegistryManager.SelectionChanged += tvaOptimizeRegistryManager_SelectionChanged;

            AddGroup(scOptimize.Panel1, "Registry Manager", tvaOptimizeRegistryManager, null);

            lvOptimizeRegistryDefragmenter.Columns.Add("Hive", 300);
            lvOptimizeRegistryDefragmenter.Columns.Add("Old Size", 100);
            lvOptimizeRegistryDefragmenter.Columns.Add("New Size", 100);

            btnOptimizeRegistryDefragmenterAnalyze.Text = "Analyze";
            btnOptimizeRegistryDefragmenterAnalyze.MouseClick += btnOptimizeRegistryDefragmenterAnalyze_ClickButtonArea;
            btnOptimizeRegistryDefragmenterOptimize.Text = "Optimize";
            btnOptimizeRegistryDefragmenterOptimize.MouseClick += btnOptimizeRegistryDefragmenterOptimize_ClickButtonArea;
            lblOptimizeRegistryDefragmenterTotal.Text = "Total:";
            lblOptimizeRegistryDefragmenterTotal.Visible = false;
            lblOptimizeRegistryDefragmenterTotalOldHiveSize.Visible = false;
            lblOptimizeRegistryDefragmenterTotalNewHiveSize.Visible = false;

            AddGroup(scOptimize.Panel2, "Registry Defragmenter", lvOptimizeRegistryDefragmenter, null,
                btnOptimizeRegistryDefragmenterAnalyze, btnOptimizeRegistryDefragmenterOptimize, pbOptimizeRegistryDefragmenter,
                lblOptimizeRegistryDefragmenterStatus, lblOptimizeRegistryDefragmenterTotal,
                lblOptimizeRegistryDefragmenterTotalOldHiveSize, lblOptimizeRegistryDefragmenterTotalNewHiveSize);

            // MainForm
            ClientSize = new Size(1000, 700);
            Text = Application.ProductName;
            Controls.Add(pnlHome);
            Controls.Add(scDisk);
            Controls.Add(scOptimize);
            Controls.Add(tabMain);
        }

        /// <summary>
        /// A group box filling the panel: the tools in a row at the top, the list filling the rest
        /// and, where there is one, a side control on its right.
        /// </summary>
        private static void AddGroup(Control parent, string text, Control list, Control side, params Control[] tools)
        {
            GroupBox group = new GroupBox();
            group.Dock = DockStyle.Fill;
            group.Text = text;

            FlowLayoutPanel toolbar = new FlowLayoutPanel();
            toolbar.Dock = DockStyle.Top;
            toolbar.AutoSize = true;
            foreach (Control tool in tools)
            {
                tool.AutoSize = !(tool is TextBox || tool is ProgressBar);
                tool.Anchor = AnchorStyles.Left;
                toolbar.Controls.Add(tool);
            }

            list.Dock = DockStyle.Fill;
            if (list is ListView)
            {
                ((ListView)list).View = View.Details;
                ((ListView)list).FullRowSelect = true;
                ((ListView)list).HideSelection = false;
            }

            group.Controls.Add(list);
            if (side != null)
                group.Controls.Add(side);
            group.Controls.Add(toolbar);
            parent.Controls.Add(group);
        }

        private TabMain tabMain;
        private Panel pnlHome;
        private Label lblHome;
        private SplitContainer scDisk;
        private SplitContainer scOptimize;

        private ContextMenuStrip cmnuDiskDiskCleaner;
        private ToolStripMenuItem tsmiDiskDiskCleanerSelectAll;
        private ToolStripMenuItem tsmiDiskDiskCleanerSelectNone;
        private ToolStripMenuItem tsmiDiskDiskCleanerInvertSelection;
        private ToolStripMenuItem tsmiDiskDiskCleanerOpenFile;
        private ToolStripMenuItem tsmiDiskDiskCleanerProperties;
        private ListView lvDiskDiskCleaner;
        private FileInfoCtrl fileInfoCtrl1;
        private Button btnDiskDiskCleanerScanDisks;
        private Button btnDiskDiskCleanerCleanFiles;
        private Button btnDiskDiskCleanerOpenFile;
        private Button btnDiskDiskCleanerProperties;
        private Button btnDiskDiskCleanerOptions;

        private TextBox txtDiskUninstallManagerSearchFilter;
        private ListView lvDiskUninstallManager;
        private ImageList ilDiskUninstallManager;
        private Button btnDiskUninstallManagerUninstall;
        private Button btnDiskUninstallManagerRemoveEntry;

        private ContextMenuStrip cmnuOptimizeRegistryManager;
        private ToolStripMenuItem tsmiOptimizeRegistryManagerSelectAll;
        private ToolStripMenuItem tsmiOptimizeRegistryManagerSelectNone;
        private ToolStripMenuItem tsmiOptimizeRegistryManagerInvertSelection;
        private ToolStripMenuItem tsmiOptimizeRegistryManagerExcludeSelected;
        private ToolStripMenuItem tsmiOptimizeRegistryManagerViewinRegEdit;
        private TreeModel tmOptimizeRegistryManager;
        private TreeViewAdv tvaOptimizeRegistryManager;

        private ListView lvOptimizeRegistryDefragmenter;
        private ProgressBar pbOptimizeRegistryDefragmenter;
        private Label lblOptimizeRegistryDefragmenterStatus;
        private Label lblOptimizeRegistryDefragmenterTotal;
        private Label lblOptimizeRegistryDefragmenterTotalOldHiveSize;
        private Label lblOptimizeRegistryDefragmenterTotalNewHiveSize;
        private Button btnOptimizeRegistryDefragmenterAnalyze;
        private Button btnOptimizeRegistryDefragmenterOptimize;
    }
}
