/*
 * Defines a ConsentDialog subclass whose layout comes entirely from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyEvvodorReminderDialog : ConsentDialog
    {
        public MyEvvodorReminderDialog()
        {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
