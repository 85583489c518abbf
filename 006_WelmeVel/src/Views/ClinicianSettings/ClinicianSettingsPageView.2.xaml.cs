namespace WelmeVel.Views.ClinicianSettings
{
    using WelmeVel.ViewModels.ClinicianSettings;
    using WelmeVel.Views.Base;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Clinician settings page view
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClinicianSettingsPageView : BasicView
    {
    }
}
