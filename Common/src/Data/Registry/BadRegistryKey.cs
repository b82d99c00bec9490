using System.Windows.Forms;
using Aga.Controls.Tree;

namespace Data.Registry
{
	/// <summary>
	/// A key in the Registry Manager's tree; a section node has text and no path.
	/// </summary>
	public class BadRegistryKey : Node
	{
		public string RegKeyPath;
		public string ValueName;

		public BadRegistryKey( string text )
			: base( text )
		{
			CheckState = CheckState.Checked;
		}

		public BadRegistryKey( string regKeyPath, string valueName )
			: this( regKeyPath )
		{
			RegKeyPath = regKeyPath;
			ValueName = valueName;
		}

		/// <summary>
		/// Kept in the node's CheckState, so the tree shows it.
		/// </summary>
		public CheckState Checked
		{
			get { return CheckState; }
			set { CheckState = value; }
		}
	}
}
