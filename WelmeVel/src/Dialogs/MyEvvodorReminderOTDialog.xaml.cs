/*
 * Dialog whose layout comes from its compiled XAML and adds no logic beyond ConsentDialog.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyEvvodorReminderOTDialog : ConsentDialog
    {
        public MyEvvodorReminderOTDialog()
        {
            // Builds the controls declared in the paired XAML file.
            InitializeComponent();
        }
    }
}
