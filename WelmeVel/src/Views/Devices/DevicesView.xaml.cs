/*
 * Code-behind for a XAML-compiled page whose constructor only loads its markup-defined layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.Devices
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesView : BasicView
    {
        public DevicesView ()
        {
            // Builds the elements declared in the XAML; named element fields stay null until this
            // runs.
            InitializeComponent ();
        }
    }
}
