#pragma warning disable 1591

namespace WelmeVel.Droid {
    
    
    /// <summary>
    ///  Fake resources class that looks like the R.cs generated class.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
    public partial class Resource {
        
        static Resource() {
            global::Android.Runtime.ResourceIdManager.UpdateIdValues();
        }
    }
}
