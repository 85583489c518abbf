/*
 * Content view for the test page; its constructor loads the XAML-defined layout through
 * InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.DataTestPage {
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class DataTestPageView : BasicView
    {
        public DataTestPageView ()
        {
            InitializeComponent ();
        }
    }
}
