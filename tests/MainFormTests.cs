using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Aga.Controls.Tree;
using Data;
using Microsoft.Win32;
using Win;
using Win.DiskCleaner;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // Each job as a user does it in the main window, on Mono's registry in a temporary folder.
    public class MainFormTests
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        private static T Get<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, Members).GetValue(owner);
        }

        // Raises a control's event through its protected On... method, as a user's action does.
        private static void Raise(object control, string method, EventArgs e)
        {
            control.GetType().GetMethod(method, Members).Invoke(control, new object[] { e });
        }

        private static void Click(MainForm form, string menuItem)
        {
            ToolStripItem item = Get<ToolStripItem>(form, menuItem);
            Raise(item.Owner, "OnItemClicked", new ToolStripItemClickedEventArgs(item));
        }

        // Handles the next modal dialogs but the scan's progress, one step each.
        private static Timer Answer(params Action<Form>[] steps)
        {
            Queue<Action<Form>> queue = new Queue<Action<Form>>(steps);
            Timer timer = new Timer();
            timer.Tick += delegate
            {
                Form dialog = Application.OpenForms.Cast<Form>().ToList().LastOrDefault(f => f.Modal && !(f is AnalyzeForm));
                if (dialog != null)
                    queue.Dequeue()(dialog);
                if (queue.Count == 0)
                    timer.Stop();
            };
            timer.Start();
            return timer;
        }

        private static Timer Answer(params DialogResult[] results)
        {
            return Answer(results.Select(result => (Action<Form>)(dialog => dialog.DialogResult = result)).ToArray());
        }

        private static MainForm ShowMainForm(string tabButton)
        {
            MainForm form = new MainForm();
            form.Show();
            Get<Button>(Get<TabMain>(form, "tabMain"), tabButton).PerformClick();
            return form;
        }

        private static void CreateKey(string path, params object[] namesAndValues)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(path))
                for (int i = 0; i < namesAndValues.Length; i += 2)
                    key.SetValue((string)namesAndValues[i], namesAndValues[i + 1]);
        }

        private static string[] Names(ListView list)
        {
            return list.Items.Cast<ListViewItem>().Select(item => item.Text).ToArray();
        }

        [Fact]
        public void WindowOpensOnHomeAndSwitchesPages()
        {
            MainForm form = ShowMainForm("pbbHome");
            Control[] pages = { Get<Control>(form, "pnlHome"), Get<Control>(form, "scDisk"), Get<Control>(form, "scOptimize") };
            Assert.Equal(new[] { true, false, false }, pages.Select(page => page.Visible));
            Get<TabMain>(form, "tabMain").pbbOptimize.PerformClick();
            Assert.Equal(new[] { false, false, true }, pages.Select(page => page.Visible));

            Form shown = null;
            Answer(dialog => { shown = dialog; dialog.Close(); });
            Get<TabMain>(form, "tabMain").pbbSettings.PerformClick();
            Assert.IsType<OptionsForm>(shown);
            form.Close();
        }

        [Fact]
        public void UninstallManagerListsFiltersSortsUninstallsAndRemoves()
        {
            const string uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "A Tool")).FullName;
            string uninstaller = Path.Combine(folder, "un install.sh");
            File.WriteAllText(uninstaller, "#!/bin/sh\necho $@ > \"$(dirname \"$0\")/ran\"\nrm -r $MONO_REGISTRY_PATH/LocalMachine/software/microsoft/windows/currentversion/uninstall/alpha\n");
            System.Diagnostics.Process.Start("chmod", "+x \"" + uninstaller + "\"").WaitForExit();
            CreateKey(uninstall + "Alpha", "DisplayName", "Alpha Tool", "UninstallString", "\"" + uninstaller + "\" /S");
            CreateKey(uninstall + "Beta", "DisplayName", "Beta Suite", "UninstallString", "/bin/true");
            CreateKey(uninstall + "Hidden", "DisplayName", "Hidden Part", "SystemComponent", 1);
            CreateKey(uninstall + "Update", "DisplayName", "Beta Update", "ParentKeyName", "Beta");
            CreateKey(uninstall + "NoName", "Publisher", "Nobody");

            MainForm form = ShowMainForm("pbbDisk");
            ListView list = Get<ListView>(form, "lvDiskUninstallManager");
            TextBox search = Get<TextBox>(form, "txtDiskUninstallManagerSearchFilter");
            Raise(list, "OnColumnClick", new ColumnClickEventArgs(0));
            Assert.Equal(new[] { "Alpha Tool", "Beta Suite" }, Names(list));
            Raise(list, "OnColumnClick", new ColumnClickEventArgs(0));
            Assert.Equal(new[] { "Beta Suite", "Alpha Tool" }, Names(list));

            Raise(search, "OnEnter", EventArgs.Empty);
            search.Text = "suite";
            Assert.Equal(new[] { "Beta Suite" }, Names(list));
            search.Text = " ";
            Raise(search, "OnLeave", EventArgs.Empty);
            Assert.Equal(new[] { "Search programs", "Beta Suite", "Alpha Tool" }, new[] { search.Text }.Concat(Names(list)));

            list.Items[1].Selected = true;
            Answer(DialogResult.Yes, DialogResult.OK);
            Get<Button>(form, "btnDiskUninstallManagerUninstall").PerformClick();
            Assert.Equal("/S", File.ReadAllText(Path.Combine(folder, "ran")).Trim());
            Assert.Equal(new[] { "Beta Suite" }, Names(list));

            list.Items[0].Selected = true;
            Answer(DialogResult.Yes);
            Get<Button>(form, "btnDiskUninstallManagerRemoveEntry").PerformClick();
            Assert.Empty(list.Items);
            Assert.Null(Registry.LocalMachine.OpenSubKey(uninstall + "Beta"));
            form.Close();
        }

        [Fact]
        public void DiskCleanerScansAndMovesCheckedJunkFiles()
        {
            string junk = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            foreach (string name in new[] { "a.tmp", "b.OLD", "~c.txt", "keep.txt" })
                File.WriteAllText(Path.Combine(junk, name), name);

            MainForm form = ShowMainForm("pbbDisk");
            Answer(dialog =>
            {
                Get<RadioButton>(dialog, "rbMove").Checked = true;
                Get<TextBox>(dialog, "txtMoveFolder").Text = junk + "/moved";
                Get<Button>(dialog, "btnOK").PerformClick();
            });
            Get<Button>(form, "btnDiskDiskCleanerOptions").PerformClick();
            Get<Button>(form, "btnDiskDiskCleanerScanDisks").PerformClick();
            ListView list = Get<ListView>(form, "lvDiskDiskCleaner");
            ListViewItem[] mine = list.Items.Cast<ListViewItem>().Where(item => ((FileInfo)item.Tag).DirectoryName == junk).OrderBy(item => item.Text, StringComparer.Ordinal).ToArray();
            Assert.Equal(new[] { "a.tmp", "b.OLD", "~c.txt" }, mine.Select(item => item.Text));

            Click(form, "tsmiDiskDiskCleanerSelectNone");
            Click(form, "tsmiDiskDiskCleanerInvertSelection");
            Assert.All(list.Items.Cast<ListViewItem>(), item => Assert.True(item.Checked));
            Click(form, "tsmiDiskDiskCleanerSelectNone");
            mine[0].Checked = mine[1].Checked = true;

            Answer(DialogResult.Yes, DialogResult.OK);
            Get<Button>(form, "btnDiskDiskCleanerCleanFiles").PerformClick();
            Assert.Equal(new[] { "keep.txt", "~c.txt" }, Directory.GetFiles(junk).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
            Assert.Equal(new[] { "a.tmp", "b.OLD" }, Directory.GetFiles(junk + "/moved").Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
            Assert.Equal(new[] { -1, -1 }, new[] { list.Items.IndexOf(mine[0]), list.Items.IndexOf(mine[1]) });
            Assert.NotEqual(-1, list.Items.IndexOf(mine[2]));
            form.Close();
        }

        [Fact]
        public void RegistryManagerShowsBadAppPathsAndExcludesThem()
        {
            const string appPaths = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\";
            CreateKey(appPaths + "gone.exe", "", "\"/no/such/gone.exe\"");
            CreateKey(appPaths + "there.exe", "", "/bin/sh");

            MainForm form = ShowMainForm("pbbOptimize");
            Node key = Assert.Single(Assert.Single(Get<TreeModel>(form, "tmOptimizeRegistryManager").Nodes).Nodes);
            Assert.EndsWith(@"app paths\gone.exe", key.Text);
            Click(form, "tsmiOptimizeRegistryManagerSelectNone");
            Click(form, "tsmiOptimizeRegistryManagerInvertSelection");
            Assert.Equal(CheckState.Checked, key.CheckState);

            TreeView tree = Get<TreeView>(Get<TreeViewAdv>(form, "tvaOptimizeRegistryManager"), "_tree");
            tree.SelectedNode = tree.Nodes[0].Nodes[0];
            Click(form, "tsmiOptimizeRegistryManagerViewinRegEdit");
            using (RegistryKey regedit = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Applets\Regedit"))
                Assert.Equal(@"Computer\" + key.Text, regedit.GetValue("LastKey"));

            Answer(DialogResult.OK);
            Click(form, "tsmiOptimizeRegistryManagerExcludeSelected");
            Assert.Equal(CheckState.Unchecked, key.CheckState);
            form.Close();
            Assert.Contains(key.Text, File.ReadAllText(Path.Combine(Config.UserDataFolder, "options.xml")));
            Assert.Empty(Get<TreeModel>(ShowMainForm("pbbOptimize"), "tmOptimizeRegistryManager").Nodes);
        }

        [Fact]
        public void RegistryDefragmenterAnalyzesAndCompactsHives()
        {
            string hiveFile = Path.GetTempFileName();
            File.WriteAllBytes(hiveFile, new byte[100000]);
            CreateKey(@"SOFTWARE\Tests\Hive", "Setting", "value");
            CreateKey(@"SYSTEM\CurrentControlSet\Control\hivelist", @"\REGISTRY\MACHINE\SOFTWARE", hiveFile);

            MainForm form = ShowMainForm("pbbOptimize");
            MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0);
            // Optimize before Analyze, with the warning cancelled, neither compacts nor restarts.
            Timer answering = Answer(DialogResult.Cancel, DialogResult.Yes, DialogResult.OK, DialogResult.OK);
            Raise(Get<Button>(form, "btnOptimizeRegistryDefragmenterOptimize"), "OnMouseClick", click);
            answering.Stop();
            Assert.False(form.IsDisposed);

            Answer(DialogResult.OK);
            Raise(Get<Button>(form, "btnOptimizeRegistryDefragmenterAnalyze"), "OnMouseClick", click);
            ListViewItem row = Assert.Single(Get<ListView>(form, "lvOptimizeRegistryDefragmenter").Items.Cast<ListViewItem>());
            Assert.Equal(new[] { hiveFile, "97.66 KB" }, new[] { row.Text, row.SubItems[1].Text });
            Assert.EndsWith(" B", row.SubItems[2].Text);
            Assert.True(Get<Label>(form, "lblOptimizeRegistryDefragmenterTotal").Visible);

            Answer(DialogResult.Yes, DialogResult.OK, DialogResult.OK);
            Raise(Get<Button>(form, "btnOptimizeRegistryDefragmenterOptimize"), "OnMouseClick", click);
            Assert.True(form.IsDisposed);
        }
    }
}
