namespace ATVK2SketchViewBusiness.Properties
{
    /// <summary>The part's strings (Resources.resx), looked up by name in the current UI culture.</summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                return resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager("ATVK2SketchViewBusiness.Properties.Resources", typeof(Resources).Assembly));
            }
        }

        /// <summary>The title of the IP master settings page.</summary>
        internal static string Title_Ip_Master_Settings
        {
            get { return ResourceManager.GetString("Title_Ip_Master_Settings"); }
        }
    }
}
