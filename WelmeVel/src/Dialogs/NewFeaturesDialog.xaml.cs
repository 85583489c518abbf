/*
 * Builds a consent dialog that renders caller-supplied HTML in its web view; null or empty HTML
 * leaves the source's existing Html value untouched.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewFeaturesDialog : ConsentDialog
    {
        public NewFeaturesDialog(string html)
        {
            InitializeComponent();
            if (!string.IsNullOrEmpty(html))
            {
                controlWebViewSource.Html = html;
            }
        }
    }
}
