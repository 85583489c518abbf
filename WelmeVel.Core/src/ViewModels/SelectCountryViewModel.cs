/*
 * Shows a searchable country picker. On appearing, it loads a country dictionary from the
 * translation service and shows it as CountryViewModel items sorted by description, and every
 * change of SearchTerm filters that list again. SelectedCountry keeps at most one item's
 * IsSelected flag true and enables the select command. Running the command stores the chosen code
 * in settings, asks for feature availability for that code, shows a notification, saves the
 * settings and navigates to DevicesPage, in that order.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using AsyncAwaitBestPractices.MVVM;
using WelmeVel.Core.Services.Interfaces;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Trace;
using Vienna.Core.Services;

namespace WelmeVel.Core.ViewModels
{
    public class SelectCountryViewModel : BaseViewModel, IPageLifeCycleListener
    {
        private readonly IOBNavigationService navigationService;
        private readonly ISettingsService settingsService;
        private readonly IFeaturesManagerService featuresManagerService;
        private readonly IBackgroundService backgroundService;
        private readonly ITranslationService translationService;
        private ObservableCollection<CountryViewModel> countryList;
        /// <summary>
        /// Filled by LoadCountryList; filtering reads it, so a search needs OnAppearing to have run
        /// first.
        /// </summary>
        private Dictionary<string, string> internalCountryDictionary;
        private string searchTerm;
        private AsyncCommand selectCountryCommand;
        private CountryViewModel selectedCountry;

        public SelectCountryViewModel(IOBDialogService dialogService, ITrace trace,
                                      ITranslationService translationService, IOBNavigationService navigationService,
                                      ISettingsService settingsService, IFeaturesManagerService featuresManagerService,
                                      IBackgroundService backgroundService)
            : base(dialogService, trace)
        {
            this.translationService = translationService;
            this.navigationService = navigationService;
            this.settingsService = settingsService;
            this.featuresManagerService = featuresManagerService;
            this.backgroundService = backgroundService;
        }

        /// <summary>
        /// Reloads the list each time the page appears and applies the current search term to it.
        /// </summary>
        public void OnAppearing()
        {
            LoadCountryList();
        }

        public void OnDisappearing()
        {
        }

        public ObservableCollection<CountryViewModel> CountryList
        {
            get => countryList;
            set => Set(ref countryList, value);
        }

        public string SearchTerm
        {
            get => searchTerm;
            set
            {
                // Filtering runs after every assignment, even when Set finds the value unchanged.
                Set(ref searchTerm, value);
                FilterCountryListBySearchTerm();
            }
        }

        public AsyncCommand SelectCountryCommand
        {
            get
            {
                return selectCountryCommand = selectCountryCommand ??
                                              new AsyncCommand(SelectCountryAsync,
                                                               canExecute: o => SelectedCountry != null,
                                                               continueOnCapturedContext: false);
            }
        }

        public CountryViewModel SelectedCountry
        {
            get => selectedCountry;
            set
            {
                // The old item is cleared before the new one is marked, so reassigning the same
                // item leaves it selected.
                if (selectedCountry != null)
                {
                    selectedCountry.IsSelected = false;
                }

                selectedCountry = value;

                if (selectedCountry != null)
                {
                    selectedCountry.IsSelected = true;
                }

                // Re-evaluates the can-execute check, which enables the command for a chosen
                // country and disables it for null.
                SelectCountryCommand.RaiseCanExecuteChanged();
            }
        }

        private void FilterCountryListBySearchTerm()
        {
            // Null, empty or whitespace-only terms show every entry.
            if (string.IsNullOrWhiteSpace(searchTerm))
            {
                CountryList = new ObservableCollection<CountryViewModel>(internalCountryDictionary
                                                                             .Select(CountryViewModel.FromKeyValuePair)
                                                                             .OrderBy(c => c.Description));
            }
            else
            {
                // Example: " Ger " becomes "ger" and matches any value containing it, such as
                // "Germany" and "Algeria"; both sides are lowered, so matching ignores case, but
                // only the term is trimmed.
                var loweredAndTrimmedSearchTerm = searchTerm.Trim().ToLower();
                CountryList = new ObservableCollection<CountryViewModel>(internalCountryDictionary
                                                                             .Where(entry => entry.Value.ToLower()
                                                                                                  .Contains(
                                                                                                      loweredAndTrimmedSearchTerm))
                                                                             .Select(CountryViewModel.FromKeyValuePair)
                                                                             .OrderBy(c => c.Description));
            }
        }

        private void LoadCountryList()
        {
            internalCountryDictionary = translationService.GetCountryList();
            FilterCountryListBySearchTerm();
        }

        /// <summary>
        /// Any exception from the check is swallowed, so MyEvvodorFeaturesActive keeps its earlier
        /// value and the selection continues.
        /// </summary>
        private async Task CheckForMyEvvodorFeatureAvailabilityAsync()
        {
            try
            {
                settingsService.MyEvvodorFeaturesActive = await featuresManagerService.GetMyEvvodorFeaturesCountryAvailability(settingsService.SelectedCountryCode);
            }
            catch (System.Exception)
            {
            }
        }

        private async Task SelectCountryAsync()
        {
            // Stored first because the availability check reads the code back from settings;
            // canExecute ensures SelectedCountry is not null here.
            settingsService.SelectedCountryCode = SelectedCountry.CountryCode;
            await CheckForMyEvvodorFeatureAvailabilityAsync();
            await backgroundService.ShowNotificationForMyEvvodor();
            // Saved after the availability check, so the saved settings include the updated
            // feature flag.
            await settingsService.SaveChangesAsync();
            await navigationService.NavigateTo("DevicesPage");
        }
    }
}
