/*
 * View whose layout and controls come entirely from its XAML markup, compiled at build time.
 */
using MELTAZA.LANLEBEX.StandardControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.MyEvvodorLogin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyEvvodorLoginPageView : BasicView
    {
        public MyEvvodorLoginPageView()
        {
            // Builds the markup's controls; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
