using System.Windows.Forms;

namespace Win
{
    /// <summary>
    /// Common base of the app's forms; it adds nothing to Form.
    /// </summary>
    public class BaseForm : Form
    {
    }
}
