/*
 * Code-behind for a XAML view whose markup is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.HomeView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HomeView : BasicView
	{
        public HomeView()
        {
            // Builds the elements declared in the matching XAML markup.
            InitializeComponent();
        }
	}
}
