namespace Common
{
	/// <summary>
	/// The kind a process is put in; Other is the enum's default value.
	/// </summary>
	public enum ProcessInfoTypeEnum
	{
		Other,
		System,
		Application,
		Malware
	}
}
