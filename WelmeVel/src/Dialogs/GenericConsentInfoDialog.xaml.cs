/*
 * A consent information dialog built only from its XAML layout and the ConsentDialog base class.
 */
using Xamarin.Forms.Xaml;

namespace WelmeVel.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GenericConsentInfoDialog : ConsentDialog
    {
        public GenericConsentInfoDialog()
        {
            InitializeComponent();
        }
    }
}
