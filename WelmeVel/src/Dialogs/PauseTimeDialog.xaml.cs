/*
 * Builds the dialog's XAML view, gets a PauseTimeDialogViewModel from the SimpleIoc default
 * container, binds it as the BindingContext, then calls its SetupDialog.
 */
using GalaSoft.MvvmLight.Ioc;

using WelmeVel.Core.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PauseTimeDialog : CustomDialogBase
    {
        #region Constructors

        public PauseTimeDialog()
        {
            InitializeComponent();
            var viewModel = SimpleIoc.Default.GetInstance<PauseTimeDialogViewModel>();
            BindingContext = viewModel;
            // Runs only after BindingContext is assigned, so the view model is already bound when
            // it sets itself up.
            viewModel.SetupDialog();
        }

        #endregion
    }
}
