using System.Windows.Forms;

namespace Win
{
    /// <summary>
    /// The strip of buttons that switches the main window's pages.
    /// </summary>
    public class TabMain : UserControl
    {
        public Button pbbHome = new Button();
        public Button pbbDisk = new Button();
        public Button pbbOptimize = new Button();
        public Button pbbSettings = new Button();

        public TabMain()
        {
            FlowLayoutPanel panel = new FlowLayoutPanel();
            panel.Dock = DockStyle.Fill;

            pbbHome.Text = "Home";
            pbbDisk.Text = "Disk";
            pbbOptimize.Text = "Optimize";
            pbbSettings.Text = "Settings";

            foreach (Button button in new Button[] { pbbHome, pbbDisk, pbbOptimize, pbbSettings })
            {
                button.AutoSize = true;
                panel.Controls.Add(button);
            }

            Controls.Add(panel);
            Height = 36;
        }
    }
}
