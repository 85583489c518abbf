/*
 * A reusable Xamarin.Forms view whose content comes entirely from its XAML, compiled at build
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsentLayout : ContentView
    {
        #region Constructor

        public ConsentLayout()
        {
            // Builds the XAML-declared children; named elements stay unset until this runs.
            InitializeComponent();
        }

        #endregion
    }
}
