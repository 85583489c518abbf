/*
 * Shows a modal page whose header image follows the document id of a consent view model taken from
 * App.ViewModelLocator. The agreement constructor stores its argument on that view model. The page
 * listens for the view model's property changes only between appearing and disappearing.
 */
using System.ComponentModel;
using WelmeVel.Core.ViewModels;
using OBApiClients.ConsentService.Dtos;
using MELTAZA.LANLEBEX.StandardControls.Navigation;

namespace WelmeVel.Views.GenericConsent
{
    public class GenericConsentPage : BasicStatusPage
    {
        private readonly GenericConsentViewModel consentViewModel;
        private readonly GenericConsentPageView genericConsentPageView;

        public GenericConsentPage()
        {
            Title = "GenericConsentPage";

            consentViewModel = App.ViewModelLocator.GenericConsentViewModel;

            TransitionType = TransitionType.ModalPush;

            genericConsentPageView = new GenericConsentPageView();
            MainContentView = genericConsentPageView;
        }

        public GenericConsentPage(object agreement) : this()
        {
            // The "as" cast gives null for any argument that is not an AgreementDto, so Agreement
            // is cleared instead of an exception being thrown.
            consentViewModel.Agreement = agreement as AgreementDto;
        }

        protected override void OnAppearing()
        {
            consentViewModel.OnAppearing();
            // The handler is attached after consentViewModel.OnAppearing, so any DocumentId change
            // raised during that call does not reach it.
            consentViewModel.PropertyChanged += ConsentViewModelOnPropertyChanged;
        }

        protected override void OnDisappearing()
        {
            // This removal pairs with the subscription in OnAppearing, so repeated cycles never
            // stack duplicate handlers.
            consentViewModel.PropertyChanged -= ConsentViewModelOnPropertyChanged;
        }

        private void ConsentViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(GenericConsentViewModel.DocumentId))
            {
                // Any other id, including null, sets the header image to an empty string.
                var imageString = string.Empty;
                switch (consentViewModel.DocumentId)
                {
                    case "T_MYOB":
                        imageString = "AGB_Confirmation.png";
                        break;
                    case "CA_MYO_PLUS":
                        imageString = "consent_connection_confirmation.png";
                        break;
                }
                genericConsentPageView.HeaderImageString = imageString;
            }
        }
    }
}
