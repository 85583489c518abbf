/*
 * Builds a dialog page, binds it to a view model taken from the MvvmLight SimpleIoc container,
 * then has that view model set up the dialog.
 */
using GalaSoft.MvvmLight.Ioc;
using WelmeVel.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CountdownTimerDialog : CustomDialogBase
    {
        public CountdownTimerDialog()
        {
            InitializeComponent();
            
            // SimpleIoc's keyless GetInstance returns one cached instance, so every open of this
            // dialog shares the same view model.
            var viewModel = SimpleIoc.Default.GetInstance<CountdownTimerDialogViewModel>();
            BindingContext = viewModel;
            viewModel.SetupDialog();
        }
    }
}
