/*
 * Consent dialog whose Accept button reports an Ok result only once the bound view model records
 * that consent was accepted.
 */
using System;
using WelmeVel.Core.ViewModels;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrganisationDialog : ConsentDialog
    {
        public OrganisationDialog()
        {
            InitializeComponent();
        }

        protected override void Accept_OnClicked(object sender, EventArgs e)
        {
            // BindingContext must be a ConsentLayoutViewModel when Accept is clicked, or this cast
            // throws; without accepted consent the click produces no result.
            if (((ConsentLayoutViewModel)BindingContext).IsConsentAccepted)
            {
                OnDialogResultAvailable(DialogResult.Ok);
            }
        }
    }
}
