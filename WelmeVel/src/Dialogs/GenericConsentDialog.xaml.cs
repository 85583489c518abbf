/*
 * Shows a consent dialog that picks its title image from the bound view model's document id.
 * Setting the binding context chooses the image, and the Accept click raises a success result only
 * once consent is accepted.
 */
using WelmeVel.Controls;
using WelmeVel.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GenericConsentDialog : ConsentDialog
    {

        public GenericConsentDialog()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            ConsentLayoutViewModel viewModel = this.BindingContext as ConsentLayoutViewModel;

            // A context that is not a ConsentLayoutViewModel, including null, leaves the title
            // image untouched.
            if (viewModel is null)
            {
                return;
            }

            this.SetImage(viewModel.DocumentId);
        }

        private void SetImage(string documentId)
        {
            // Other document ids keep whatever image the layout already set.
            switch (documentId)
            {
                case "T_MyoPlus_App":
                    this.controlTitleImage.TitleImage = "AGB_Confirmation.png";
                    break;
                case "CA_MYO_PLUS":
                    this.controlTitleImage.TitleImage = "consent_connection_confirmation.png";
                    break;
            }
        }

        protected override void Accept_OnClicked(object sender, System.EventArgs e)
        {
            // The direct cast throws if the context is not a ConsentLayoutViewModel, and
            // unaccepted consent raises no result.
            if (((ConsentLayoutViewModel)this.BindingContext).IsConsentAccepted)
            {
                this.OnDialogResultAvailable(MELTAZA.LANLEBEX.Core.Services.Dialogs.DialogResult.Success);
            }
        }
    }
}
