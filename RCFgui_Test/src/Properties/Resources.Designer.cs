namespace RCFgui_Test.Properties
{
    /// <summary>
    /// The application's own resources (Properties/Resources.resx).
    /// </summary>
    internal static class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("RCFgui_Test.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Icon OrbIcon
        {
            get { return (global::System.Drawing.Icon)ResourceManager.GetObject("OrbIcon"); }
        }
    }
}
