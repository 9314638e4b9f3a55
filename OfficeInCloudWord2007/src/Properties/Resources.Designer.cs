namespace OfficeInCloudWord2007.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("OfficeInCloudWord2007.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static string AppUpdateName {
            get {
                return ResourceManager.GetString("AppUpdateName");
            }
        }
        
        internal static System.Drawing.Bitmap Loop {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Loop")));
            }
        }
        
        internal static System.Drawing.Bitmap update_version_128x128 {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("update_version_128x128")));
            }
        }
        
        internal static System.Drawing.Bitmap button_step3 {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("button_step3")));
            }
        }
    }
}
