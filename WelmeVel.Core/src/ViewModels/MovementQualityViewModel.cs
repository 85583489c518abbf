/*
 * Shows the classifier's per-pattern movement quality as star-rated items and shares the results
 * as images. On resume the view model subscribes to the device's online and initialized event and
 * computes quality. A computation shows a loader, awaits the classifier, rebuilds the item list on
 * the UI thread and hides the loader. Sharing captures the screen, then the spider plot with all
 * templates, then one plot per item, each rendered through the view-supplied
 * UpdateSpiderPlotStream callback into CurrentStream. The paths of saved files are collected and
 * handed to the share service.
 */
using System;
using WelmeVel.Core.Services.Interfaces;
using Vienna.Core.Services;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Trace;
using System.Collections.ObjectModel;
using AsyncAwaitBestPractices.MVVM;
using BrivaNex.Prosthesis.Hand;
using System.Threading.Tasks;
using BrivaNex.Enumerations;
using BrivaNex.TaskHandling;
using AsyncAwaitBestPractices;
using Xamarin.Forms;
using WelmeVel.Core.Common;
using System.IO;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using System.Collections.Generic;
using System.Linq;
using WelmeVel.Core.Helper;
using Xamarin.Essentials;
using System.Globalization;

namespace WelmeVel.Core.ViewModels
{
    public class MovementQualityViewModel : ReconnectionBaseViewModel
    {
        /// <summary>
        /// Both file name prefixes are translated once in the constructor, and date is fixed there
        /// too, so every file shared by one instance carries the same timestamp.
        /// </summary>
        private readonly string fileNameQualitySummary;
        private readonly string fileNameAllTemplates;

        private readonly IOBNavigationService navigationService;
        private readonly IMyonicDeviceService deviceService;

        private readonly IDispatcherService dispatcher;
        private readonly IOBDialogService dialogService;
        private readonly ITranslationService translationService;

        private readonly IShareService shareService;
        private readonly IScreenshotService screenshotService;
        private readonly IFileService fileService;

        private bool isSpiderPlotVisible;

        private string date;

        private AsyncCommand showMovementQualityInfoDialogCommand;
        private AsyncCommand shareTemplatesAndRatingCommand;
        /// <summary>
        /// Holds the paths of images saved during one share; it is cleared at the start of each
        /// share.
        /// </summary>
        private List<string> files = new List<string>();
        private Stream currentStream;
        private static readonly string snapshopFileExtension = ".png";

        public MovementQualityViewModel(
            IOBNavigationService navigationService,
            IMyonicDeviceService deviceService,
            ITranslationService translationService,
            IDispatcherService dispatcher,
            ITrace trace,
            INavigationServiceExtension navigationServiceExtension,
            IOBDialogService dialogService,
            IShareService shareService,
            IScreenshotService screenshotService,
            IFileService fileService) : base(navigationServiceExtension, deviceService, dispatcher, trace, dialogService)
        {
            this.navigationService = navigationService;
            this.deviceService = deviceService;
            this.translationService = translationService;
            this.dispatcher = dispatcher;
            this.dialogService = dialogService;
            this.shareService = shareService;
            this.screenshotService = screenshotService;
            this.fileService = fileService;
            fileNameQualitySummary = translationService.Translate("quality_summary");
            fileNameAllTemplates = translationService.Translate("full");
            date = DateTime.Now.ToString("g", CultureInfo.CurrentCulture);
        }

        #region Commands
        public AsyncCommand ShowMovementQualityInfoDialogCommand
        {
            get
            {
                return showMovementQualityInfoDialogCommand ??
                       (showMovementQualityInfoDialogCommand = new AsyncCommand(ShowMovementQualityInfoDialog));
            }
        }
        private async Task ShowMovementQualityInfoDialog()
        {
            await dialogService.ShowInfoIconDialog(
                translationService.Translate("title_movement_quality_info_dialog"),
                translationService.Translate("body_movement_quality_info_dialog"),
                translationService.Translate("lbl_HelpCloseButton"),
                true,
                true);
        }

        public bool IsBeBionic => deviceService.Driver.Prosthesis.ProstheticHand is BebionicHand;
        public bool IsRightHand => deviceService.Driver.Prosthesis.AmputationSide == AmputationSide.Right;

        public AsyncCommand ShareTemplatesAndRatingCommand
        {
            get
            {
                return shareTemplatesAndRatingCommand ??
                       (shareTemplatesAndRatingCommand = new AsyncCommand(ShareTemplatesAndRating));
            }
        }
        public bool IsSpiderPlotVisible
        {
            set => Set(ref isSpiderPlotVisible, value);
            get => isSpiderPlotVisible;
        }

        public byte NumberOfElectrodes => (byte)deviceService.NumberOfElectrodes;
        public ObservableCollection<MovementQualityItemViewModel> MovementQualityItemViewModels { get; set; } =
            new ObservableCollection<MovementQualityItemViewModel>();

        /// <summary>
        /// Input for the spider plot: eleven rows of eight values, all zero at first. Each snapshot
        /// replaces it.
        /// </summary>
        public float[][] CurrentTemplates { get; private set; } = new float[][]
        {
            new float[8],new float[8],new float[8],new float[8],
            new float[8],new float[8],new float[8],new float[8],
            new float[8],new float[8],new float[8]
        };

        public Stream CurrentStream
        {
            get => currentStream;
            set => Set(ref currentStream, value);
        }
        #endregion

        #region SpiderPlot Sharing
        public override void OnSuspend()
        {
            base.OnSuspend();
            deviceService.AppIsOnlineAndDriverIsInitializedStateChanged -= DeviceService_OnAppIsOnlineAndDriverIsInitializedStateChanged;
        }

        /// <summary>
        /// Subscribing before the first calculation lets a later change of the device state trigger
        /// a recalculation as well.
        /// </summary>
        public override async void OnResume()
        {
            base.OnResume();
            deviceService.AppIsOnlineAndDriverIsInitializedStateChanged += DeviceService_OnAppIsOnlineAndDriverIsInitializedStateChanged;
            await CalculateMovementQualityAsync();
        }

        /// <summary>
        /// The bool argument is not read. When the classifier type is Undefined the app navigates
        /// to "User Training" instead of computing; otherwise CalculateMovementQualityAsync checks
        /// the online and initialized state itself.
        /// </summary>
        private async void DeviceService_OnAppIsOnlineAndDriverIsInitializedStateChanged(object sender, bool e)
        {
            if (deviceService.Driver.Prosthesis.MyoPlusMaster.Classifier.ClassifierType == ClassifierType.Undefined)
            {
                await navigationService.NavigateTo("User Training");
                return;
            }
            await CalculateMovementQualityAsync();
        }

        private async Task CalculateMovementQualityAsync()
        {
            // Returns before any loader is shown when the device is offline or not initialized.
            if (!deviceService.AppIsOnlineAndDriverIsInitialized) return;
            dispatcher.InvokeOnUiThread(() =>
            {
                ShowLoader(translationService.Translate("calculating_quality"),
                    translationService.Translate("connecting_dialog_detail"), (Color)Application.Current.Resources["MiddleGrey"]);
            });
            var taskResult = await deviceService.Driver.Prosthesis.MyoPlusMaster.Classifier.CalculateMovementQualityAsync();
            // On a non-success result the existing items stay as they are; the loader is hidden in
            // both cases.
            if (taskResult.ResultType == TaskResultType.Success)
            {
                UpdateUiWithQualityResult(taskResult.Payload);
            }
            dispatcher.InvokeOnUiThread(HideLoader);
        }
        /// <summary>
        /// The collection is bound to the view, so it is cleared and refilled on the UI thread.
        /// </summary>
        private void UpdateUiWithQualityResult(Dictionary<ClassId, double> qualityResults)
        {
            dispatcher.InvokeOnUiThread(() =>
            {
                MovementQualityItemViewModels.Clear();
                foreach (var classIdResultPair in qualityResults)
                {
                    // Unknown and Relax results are skipped and get no item.
                    if (classIdResultPair.Key == ClassId.Unknown ||
                        classIdResultPair.Key == ClassId.Relax) continue;
                    MovementQualityItemViewModels.Add(new MovementQualityItemViewModel
                    {
                        IsBebionic = IsBeBionic,
                        IsRightHandAmputation = IsRightHand,
                        MovementPatternId = classIdResultPair.Key,
                        MovementQuality = classIdResultPair.Value
                    });
                }
            });
        }

        /// <summary>
        /// Set by the view to render the spider plot into CurrentStream. When it is null, nothing
        /// refreshes CurrentStream and the previous stream is saved.
        /// </summary>
        public Func<Task> UpdateSpiderPlotStream { get; set; }
        private async Task UpdateSpiderPlotStreamAsync()
        {
            if (UpdateSpiderPlotStream == null)
                return;
            await UpdateSpiderPlotStream();
        }

        /// <summary>
        /// The quality screenshot is taken first, while the plot is hidden. The plot is then shown
        /// for the template snapshots and hidden again. Only files whose save succeeded are shared.
        /// </summary>
        private async Task ShareTemplatesAndRating()
        {
            files.Clear();
            await CreateSnapshotOfMovementQuality();
            IsSpiderPlotVisible = true;
            await CreateSnapshotOfSpiderplot();
            await CreateSnaptshotOfEachTemplate();
            IsSpiderPlotVisible = false;
            await shareService.ShareFilesAsync(files.ToArray());
        }

        private async Task CreateSnapshotOfSpiderplot()
        {
            // All filtered overlays are copied in, the change is raised on the UI thread, and the
            // callback is awaited so CurrentStream holds the new rendering before it is saved.
            CurrentTemplates = deviceService.OverlaysFiltered.ToArray();
            dispatcher.InvokeOnUiThread(() => RaisePropertyChanged(() => CurrentTemplates));
            await UpdateSpiderPlotStreamAsync();

            // The name is prefix_date.png; because the culture-dependent date can contain
            // characters unsuitable for a file name, the file service adjusts it.
            string fileName = fileNameAllTemplates + "_" + date + snapshopFileExtension;
            fileName = fileService.GetFileSystemFriendlyName(fileName);
            if (fileService.SaveFile(CurrentStream, FileSystem.CacheDirectory, fileName))
            {
                files.Add(Path.Combine(FileSystem.CacheDirectory, fileName));
            }
        }
        private async Task CreateSnapshotOfMovementQuality()
        {
            var stream = await screenshotService.CaptureScreenshot();
            string fileName = fileNameQualitySummary + "_" + date + snapshopFileExtension;
            fileName = fileService.GetFileSystemFriendlyName(fileName);
            if (fileService.SaveFile(stream, FileSystem.CacheDirectory, fileName))
            {
                files.Add(Path.Combine(FileSystem.CacheDirectory, fileName));
            }
        }
        private async Task CreateSnaptshotOfEachTemplate()
        {
            foreach (var templateViewmodel in MovementQualityItemViewModels)
            {
                // Each item gets a fresh all-zero set of rows with only its own template filled,
                // so the plot shows that one pattern. The row is the pattern id minus 2: an item
                // whose id casts to 4 fills row 2 from OverlaysFiltered[2].
                int index = (int)templateViewmodel.MovementPatternId;
                CurrentTemplates = new float[][]
                {
                    new float[8],new float[8],new float[8],new float[8],
                    new float[8],new float[8],new float[8],new float[8],
                    new float[8],new float[8],new float[8]
                };
                CurrentTemplates[index-2] = deviceService.OverlaysFiltered[index-2];
                dispatcher.InvokeOnUiThread(() => RaisePropertyChanged(() => CurrentTemplates));
                await UpdateSpiderPlotStreamAsync();

                StringKeys keys = new StringKeys();
                // The file name comes from the translated resource string found under the same
                // pattern id.
                string fileName = translationService.Translate(keys.MotionClassIdToResourceStringDictionary[index]) + "_" + date + snapshopFileExtension;
                fileName = fileService.GetFileSystemFriendlyName(fileName);
                if (fileService.SaveFile(CurrentStream, FileSystem.CacheDirectory, fileName))
                {
                    files.Add(Path.Combine(FileSystem.CacheDirectory, fileName));
                }
            }
        }
        #endregion
    }
}
