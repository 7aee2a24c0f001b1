namespace AtsOptimumSketchViewBusiness.Properties
{
   [global::System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
   [global::System.Diagnostics.DebuggerNonUserCode]
   internal class Resources
   {
      private static global::System.Resources.ResourceManager resourceMan;
      private static global::System.Globalization.CultureInfo resourceCulture;

      internal Resources()
      {
      }

      [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
      internal static global::System.Resources.ResourceManager ResourceManager
      {
         get
         {
            if (resourceMan == null)
            {
               resourceMan = new global::System.Resources.ResourceManager("AtsOptimumSketchViewBusiness.Properties.Resources", typeof(Resources).Assembly);
            }
            return resourceMan;
         }
      }

      [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
      internal static global::System.Globalization.CultureInfo Culture
      {
         get
         {
            return resourceCulture;
         }
         set
         {
            resourceCulture = value;
         }
      }

      internal static string Message_AssemblyProfile
      {
         get
         {
            return ResourceManager.GetString("Message_AssemblyProfile", resourceCulture);
         }
      }

      internal static string Message_SelectDfbProfile
      {
         get
         {
            return ResourceManager.GetString("Message_SelectDfbProfile", resourceCulture);
         }
      }

      internal static string Title_Ip_Master_Settings
      {
         get
         {
            return ResourceManager.GetString("Title_Ip_Master_Settings", resourceCulture);
         }
      }
   }
}
