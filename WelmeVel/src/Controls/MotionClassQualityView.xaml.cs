/*
 * A Xamarin.Forms view whose content comes from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MotionClassQualityView : ContentView
    {
        /// <summary>
        /// InitializeComponent builds the XAML-declared children; without this call the view stays
        /// empty.
        /// </summary>
        public MotionClassQualityView() => InitializeComponent();
    }
}
