namespace Data.Registry
{
	/// <summary>
	/// One exclusion. The scan matches only RegistryPath, without case.
	/// </summary>
	public class RegistryExcludeItem
	{
		public string RegistryPath;
		public string ValueName;
		public string FilePath;

		/// <summary>
		/// XmlSerializer needs a parameterless constructor.
		/// </summary>
		public RegistryExcludeItem()
		{
		}

		public RegistryExcludeItem( string registryPath, string valueName, string filePath )
		{
			RegistryPath = registryPath;
			ValueName = valueName;
			FilePath = filePath;
		}
	}
}
