using System.Diagnostics.CodeAnalysis;
using WelmeVel.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.StandardControls.Dialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Dialogs
{
    /// <summary>
    /// A login dialog which allows to input a password and its confirmation
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginDialog : IOBDialog
    {
        public static readonly BindableProperty CustomDialogResultProperty =
            BindableProperty.Create("DialogResult", typeof(DialogResult?), typeof(LoginDialog), null);

        public DialogResult? CustomDialogResult
        {
            get => (DialogResult?)GetValue(CustomDialogResultProperty);
            set => SetValue(CustomDialogResultProperty, value);
        }

        /// <summary>
        /// Creates a new login capture dialog
        /// </summary>
        public LoginDialog()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which sets BindingContext from the XAML. The source
            // is fixed here, so a later BindingContext change does not redirect this binding.
            SetBinding(CustomDialogResultProperty, new Binding { Source = BindingContext, Path = "CustomDialogResult" });
        }

        /// <summary>
        /// Invoked when the dialog has received a new result
        /// </summary>
        /// <param name="result">The new value</param>
        public void OnDialogResultAvailable(DialogResult result)
        {
            // We have to remove the data binding, otherwise all other dialogs using the same view model
            // will react to this result.
            RemoveBinding(CustomDialogResultProperty);
            DialogResultAvailable?.Invoke(result);
        }
        public event DialogResultEventHandler DialogResultAvailable;

        private void CancelButton_OnClicked(object sender, System.EventArgs e)
        {
            // Cancel reports directly, without going through the view model.
            OnDialogResultAvailable(DialogResult.Negative);
        }

        [SuppressMessage("ReSharper", "ExplicitCallerInfoArgument")]
        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName]string propertyName = null)
        {
            // Change notifications carry the registered name "DialogResult", so compare against
            // PropertyName, not the C# property name.
            if (propertyName == CustomDialogResultProperty.PropertyName)
            {
                // A null value, such as the initial one, does not report a result.
                if (CustomDialogResult != null)
                {
                    OnDialogResultAvailable(CustomDialogResult.Value);
                }
            }
            base.OnPropertyChanged(propertyName);
        }
    }
}
