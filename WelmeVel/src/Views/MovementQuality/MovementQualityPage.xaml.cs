/*
 * Sets up a root status page titled "Movement Quality" that shows a new MovementQualityView as its
 * main content.
 */
using WelmeVel.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.MovementQuality
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class MovementQualityPage : BasicStatusPage
    {

        public MovementQualityPage()
        {

            Title = "Movement Quality";
            IsRoot = true;
            MainContentView = new MovementQualityView();
        }

    }
}
