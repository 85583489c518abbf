/*
 * Builds a fixed list of nine tutorial pages for a transradial prosthesis at construction and lets
 * the user step through them with next and back commands that move SelectedIndex. Stepping past
 * the last page, or skipping, leads to the demo-prosthesis connect page. On each resume,
 * UpdateTutorial reads the device's rotation flag and switches three pages between rotator and
 * coaxial-plug texts and images. Closing, skipping and finishing all reset the index before
 * navigating. The second page carries a link command that goes to configuration or to login,
 * depending on the user mode.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using AsyncAwaitBestPractices.MVVM;
using GalaSoft.MvvmLight.Command;
using WelmeVel.Core.Helper;
using WelmeVel.Core.Models;
using WelmeVel.Core.Services.Interfaces;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Trace;
using Vienna.Core.Services;

namespace WelmeVel.Core.ViewModels
{
    /// <summary>
    /// Pages through the cuff-and-cable tutorial, then moves on to connecting the demo prosthesis.
    /// </summary>
    public class GenericTutorialViewModel : ReconnectionBaseViewModel
    {
        /// <summary>
        /// Pages are addressed by name strings; it serves close, skip, finish and the configuration
        /// link.
        /// </summary>
        private readonly IOBNavigationService navigationService;

        /// <summary>
        /// Read at construction for the amputation level and on every resume for the rotation flag,
        /// so Driver and Prosthesis must be reachable at both points.
        /// </summary>
        private readonly IMyonicDeviceService deviceService;

        private readonly ITranslationService translationService;

        /// <summary>
        /// Only IsOtMode is read, to choose where the link on the second page leads.
        /// </summary>
        private readonly IUserManagementService userManagementService;

        /// <summary>
        /// The instance is created once and filled in place by Clear and Add, so views bound to it
        /// see item changes through the collection's own notifications.
        /// </summary>
        private ObservableCollection<TutorialItemModel> genericTutorialItemViewModels = new ObservableCollection<TutorialItemModel>();

        private ICommand backCommand;

        /// <summary>
        /// Bound to the back button's enabled state and kept in step by the SelectedIndex setter,
        /// not by Back.
        /// </summary>
        private bool canNavigate;

        private ICommand closePageCommand;

        private ICommand nextCommand;

        /// <summary>
        /// Ranges from 0 to Count, where Count is the past-the-end value that Next turns into
        /// navigation away from the page.
        /// </summary>
        private int selectedIndex;

        private ICommand skipCommand;

        /// <summary>
        /// Rotator state used for the last rewrite of the pages, compared on each resume to decide
        /// whether a rewrite is needed.
        /// </summary>
        private bool rotatorAttached;

        public GenericTutorialViewModel(ITrace trace, IOBNavigationService navigationService, ITranslationService translationService, IMyonicDeviceService deviceService,
            IUserManagementService userManagementService, INavigationServiceExtension navigationServiceExtension, IDispatcherService dispatcherService, IOBDialogService dialogService) : base(navigationServiceExtension, deviceService, dispatcherService, trace, dialogService)
        {
            this.navigationService = navigationService;
            this.translationService = translationService;
            this.deviceService = deviceService;
            this.userManagementService = userManagementService;

            // The items are built once, here. UpdateTutorial indexes items 1, 7 and 8, so it
            // relies on the nine-item list built for Transradial.
            SetupPage();
        }

        public ICommand BackCommand
        {
            get
            {
                // Created on first read and cached, so the view keeps one instance; Back is
                // synchronous, so a plain RelayCommand is used.
                return backCommand ??
                       (backCommand = new RelayCommand(Back));
            }
        }

        public bool CanNavigate
        {
            get => canNavigate;
            set
            {
                Set(ref canNavigate, value);
            }
        }

        public ICommand ClosePageCommand
        {
            get
            {
                // With a null can-execute delegate the command is always enabled; exceptions from
                // ClosePage are passed to DebugExceptionHelper.OnException.
                return closePageCommand ?? (closePageCommand =
                    new AsyncCommand(ClosePage, null, DebugExceptionHelper.OnException));

            }
        }

        public ObservableCollection<TutorialItemModel> GenericTutorialItemViewModels
        {
            get => genericTutorialItemViewModels;
            set => Set(ref genericTutorialItemViewModels, value);
        }

        public ICommand NextCommand
        {
            get
            {
                return nextCommand ?? (nextCommand =
                          new AsyncCommand(Next, null, DebugExceptionHelper.OnException));
            }
        }

        /// <summary>
        /// CanNavigate is false only on the first page, which enables back navigation from every
        /// later page.
        /// </summary>
        public int SelectedIndex
        {
            get => selectedIndex;
            set
            {
                // The branch below runs after every assignment, even one that leaves the value
                // unchanged, so CanNavigate always matches the field afterwards.
                Set(ref selectedIndex, value);

                if (selectedIndex == 0)
                {
                    CanNavigate = false;
                }
                else
                {
                    CanNavigate = true;
                }
            }
        }

        public ICommand SkipCommand
        {
            get
            {
                // Leaves from any page for the same destination as finishing the last page.
                return skipCommand ?? (skipCommand =
                          new AsyncCommand(Skip, null, DebugExceptionHelper.OnException));

            }
        }

        /// <summary>
        /// Steps back only from a valid index above 0, so the index never goes below 0.
        /// </summary>
        private void Back()
        {
            // The upper bound excludes the past-the-end index, so with 9 items, index 5 steps to 4
            // while index 9 stays 9.
            if (selectedIndex > 0 && selectedIndex < GenericTutorialItemViewModels.Count)
            {
                // Goes through the property so CanNavigate follows; stepping from 1 to 0 disables
                // back.
                SelectedIndex--;
            }
        }

        private async Task ClosePage()
        {
            // Resetting first means a later visit to this page starts again on the first page.
            ResetTutorial();
            await navigationService.NavigateTo("User Training");
        }

        /// <summary>
        /// Index can reach Count, one past the last page. With 9 items, Next on index 8 sets 9,
        /// which triggers the navigation below.
        /// </summary>
        private async Task Next()
        {
            // With an empty list, Count - 1 is -1, so index 0 is not raised; the next check then
            // sees 0 == 0 and navigates at once.
            if (selectedIndex <= GenericTutorialItemViewModels.Count - 1)
            {
                SelectedIndex++;
            }

            // Reached only on the step from the last page, since the guard above stops the index
            // at Count.
            if (selectedIndex == GenericTutorialItemViewModels.Count)
            {
                // Only the field is reset here, after the property has already announced Count to
                // the view.
                ResetTutorial();
                await navigationService.NavigateTo("ConnectDemoProsthesis");
            }
        }

        private async Task Skip()
        {
            // Resets the index so returning to the tutorial starts on its first page.
            ResetTutorial();
            await navigationService.NavigateTo("ConnectDemoProsthesis");
        }

        /// <summary>
        /// Writes the backing field, so no PropertyChanged is raised and CanNavigate keeps its
        /// value. Bindings see 0 only after a later assignment through the property.
        /// </summary>
        private void ResetTutorial()
        {
            selectedIndex = 0;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Runs after the base resume on every visit, so the pages follow the currently
            // connected prosthesis.
            UpdateTutorial();
        }

        private void UpdateTutorial()
        {
            // Pages are rewritten only when the rotator state differs from the cached one. The
            // cache starts false, which matches the coaxial-plug texts built at setup, so a resume
            // with rotation deactivated changes nothing.
            if (genericTutorialItemViewModels.Count > 8 && rotatorAttached != !deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.CustomInformation
                .RotationIsDeactivated)
            {
                // The cache is written before the pages, so a later resume with the same flag
                // skips the rewrite. Example: RotationIsDeactivated false gives true here, which
                // differs from the initial false, so the rotator texts are set; a flag of true on
                // a later resume switches back.
                rotatorAttached = !deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.CustomInformation
                    .RotationIsDeactivated;

                // Index 1 is the coaxial-plug page with the configuration link, 7 is the
                // connect-plug page and 8 is connecting the hand. This follows the insertion order
                // in GenerateTurtorialDescriptionsForTR.
                genericTutorialItemViewModels[1].Title = rotatorAttached
                    ? translationService.Translate("tutorial_myocuff_rotator")
                    : translationService.Translate("tutorial_myocuff_coaxial_plug");

                // A new one-entry list replaces the old content, so the model's ContentText setter
                // sees the change.
                genericTutorialItemViewModels[1].ContentText = new List<string>
                {
                    rotatorAttached
                        ? translationService.Translate("tutorial_myocuff_rotator_text")
                        : translationService.Translate("tutorial_myocuff_coaxial_plug_text")
                };
                
                // The rotator image on this page differs from the one used on page 7.
                genericTutorialItemViewModels[1].TitleImage = rotatorAttached
                    ? "electric_wrist_rotator_neu.png"
                    :  "Koaxialstecker_Seitlich.png";

                // Page 7 uses the same title keys as page 1, with its own text and image keys
                // below.
                genericTutorialItemViewModels[7].Title = rotatorAttached
                    ? translationService.Translate("tutorial_myocuff_rotator")
                    : translationService.Translate("tutorial_myocuff_coaxial_plug");

                genericTutorialItemViewModels[7].ContentText = new List<string>
                {
                    rotatorAttached
                        ? translationService.Translate("tutorial_myocuff_connect_rotator")
                        : translationService.Translate("tutorial_myocuff_connect_coaxial_plug")
                };

                genericTutorialItemViewModels[7].TitleImage = rotatorAttached
                    ? "electric_wrist_rotator.png"
                    : "Coaxial_Plug.png";

                // Page 8 keeps its title; only its image and text switch.
                genericTutorialItemViewModels[8].TitleImage = rotatorAttached
                    ? "Connecting_the_hand.png"
                    : "Connecting_the_hand_coaxial_plug.png";
                
                
                genericTutorialItemViewModels[8].ContentText = new List<string>
                {
                    rotatorAttached
                        ? translationService.Translate("tutorial_myocuff_connecting_hand_rotation")
                        : translationService
                            .Translate("tutorial_myocuff_connecting_hand_coaxial_plug")
                };

                // Raised for the whole collection property so the view re-reads the rewritten
                // items.
                RaisePropertyChanged("GenericTutorialItemViewModels");
            }
        }


        /// <summary>
        /// Public, so it can be called again. For levels other than Transradial it does not clear
        /// the list, so any pages already present stay.
        /// </summary>
        public void SetupPage()
        {
            // Only Transradial fills the list. Any other level leaves it empty.
            switch (deviceService.Driver.Prosthesis.AmputationLevel)
            {
                case BrivaNex.Enumerations.AmputationLevel.Transradial:
                    GenerateTurtorialDescriptionsForTR();
                    break;
            }
        }

        private async Task NavigateToConfiguration()
        {
            // OT mode leads straight to prosthesis configuration; otherwise the user is sent to
            // login.
            if (userManagementService.IsOtMode)
            {
                await navigationService.NavigateTo("Prosthesis configuration");
            }
            else
            {
                await navigationService.NavigateTo("Login");
            }
        }

        /// <summary>
        /// Each read creates a new command instance.
        /// </summary>
        public ICommand LinkButtonCommand
        {
            get
            {
                // Read once, while the second page is built, so that page holds its own instance.
                return new AsyncCommand(NavigateToConfiguration, null, DebugExceptionHelper.OnException);
            }
        }

        /// <summary>
        /// Page order is fixed here. Reordering pages shifts the indices used by UpdateTutorial.
        /// </summary>
        private void GenerateTurtorialDescriptionsForTR()
        {
            // Clearing first keeps a repeated call from appending a second set of nine pages.
            genericTutorialItemViewModels.Clear();

            // Index 0. This page, the second and the fifth pass an info text and true; the rest
            // use the shorter constructor.
            genericTutorialItemViewModels.Add(new TutorialItemModel(
                translationService.Translate("tutorial_myocuff_title"), new List<string>
                {
                    translationService.Translate("tutorial_myocuff_text")
                }, "Konus_mit_Manschette_Freigestellt.png", translationService.Translate("tutorial_myocuff_infotext"), true));

            // Index 1, the only page with a link; UpdateTutorial replaces its title, text and
            // image but keeps the link.
            genericTutorialItemViewModels.Add(new TutorialItemModelWithLink(
                translationService.Translate("tutorial_myocuff_coaxial_plug"), new List<string>
                {
                    translationService.Translate("tutorial_myocuff_coaxial_plug_text")
                },"Koaxialstecker_Seitlich.png",
                translationService.Translate("tutorial_myocuff_configuration"),
                LinkButtonCommand,
                translationService.Translate("tutorial_myocuff_configuration_text"), true));
            
            genericTutorialItemViewModels.Add(new TutorialItemModel(
                translationService.Translate("tutorial_myocuff_2pole_cable"), new List<string>
                {
                    translationService.Translate("tutorial_myocuff_2pole_cable_text")
                }, "poliges_Kabel.png"));

            genericTutorialItemViewModels.Add(new TutorialItemModel(
                translationService.Translate("tutorial_myocuff_ycable"), new List<string>
                {
                    translationService.Translate("tutorial_myocuff_ycable_text")
                }, "Y_Kabel.png"));

            genericTutorialItemViewModels.Add(new TutorialItemModel(
                translationService.Translate("tutorial_myocuff_extension_cable"), new List<string>
                {
                    translationService.Translate("tutorial_myocuff_extension_cable_text")
                }, "extension_cable.png", translationService.Translate("tutorial_myocuff_extension_cable_info_text"), true));

            // Index 5 shares the title key of index 4 and differs only in text and image.
            genericTutorialItemViewModels.Add(new TutorialItemModel(
                translationService.Translate("tutorial_myocuff_extension_cable"), new List<string>
                {
                    translationService.Translate("tutorial_myocuff_extension_cable_text1")
                }, "Stecker_Verbindung.png"));

            genericTutorialItemViewModels.Add(new TutorialItemModel(
                translationService.Translate("tutorial_myocuff_overview"), new List<string>
                {
                    translationService.Translate("tutorial_myocuff_overview_text")
                }, "zusammenfassung_kabel_manschette.png"));

            // Index 7, built with coaxial-plug content that UpdateTutorial may switch to the
            // rotator variant.
            genericTutorialItemViewModels.Add(new TutorialItemModel(
                translationService.Translate("tutorial_myocuff_coaxial_plug"), new List<string>
                {
                    translationService.Translate("tutorial_myocuff_connect_coaxial_plug")
                }, "Coaxial_Plug.png"));

            // Index 8, the last page, built with coaxial-plug content; Next from here reaches
            // Count and navigates on.
            genericTutorialItemViewModels.Add(new TutorialItemModel(
                translationService.Translate("tutorial_myocuff_connecting_hand"), new List<string>
                {
                    translationService.Translate("tutorial_myocuff_connecting_hand_coaxial_plug")
                }, "Connecting_the_hand_coaxial_plug.png"));
        }
    }
}
