using Syncfusion.SfRangeSlider.XForms;
using WelmeVel.ViewModels.ManualControl;
using WelmeVel.ViewModels.Shared.SharedValueObjects;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.ManualControl
{
    public partial class ManualControlView : BasicView
    {
        /// <summary>
        /// Parses this type's embedded XAML at runtime, so markup errors appear only when called.
        /// </summary>
        private void __InitComponentRuntime()
        {
            this.LoadFromXaml(typeof(ManualControlView));
        }
    }
}
