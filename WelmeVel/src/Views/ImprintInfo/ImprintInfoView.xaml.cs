/*
 * Code-behind for a page whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.ImprintInfo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImprintInfoView : BasicView
    {
        public ImprintInfoView()
        {
            InitializeComponent();
        }
    }
}
