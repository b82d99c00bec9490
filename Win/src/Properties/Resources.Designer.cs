namespace Win.Properties
{
    /// <summary>
    /// The strings of Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("Win.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static string mainAddExcludeEntry
        {
            get { return ResourceManager.GetString("mainAddExcludeEntry"); }
        }

        internal static string umUninstall
        {
            get { return ResourceManager.GetString("umUninstall"); }
        }

        internal static string umForceUninstall
        {
            get { return ResourceManager.GetString("umForceUninstall"); }
        }

        internal static string umSearchText
        {
            get { return ResourceManager.GetString("umSearchText"); }
        }
    }
}
