/*
 * Code-behind for a view whose XAML is compiled at build time, adding nothing beyond loading that
 * markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace WelmeVel.Views.TestInterfacePage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TestInterfaceView : BasicView
    {
        public TestInterfaceView()
        {
            // Builds the controls declared in the XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
