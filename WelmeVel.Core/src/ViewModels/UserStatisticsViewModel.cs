/*
 * Synchronizes a device's motion activity log with a web service, then turns the returned
 * per-period counters into chart data: grip and rotation totals per period for two bar charts,
 * per-motion totals for a doughnut chart, and a date-range label. OnAppearing checks the login,
 * stores the user and device ids, resets the granularity to monthly and calls
 * GetNewLogFromDeviceAndSynchronize, which reads the device log, syncs it and then loads the
 * activity data. LoadActivityDataFromWebService and UpdateBarChart both fetch for the current
 * selection and a date range and hand the result to CreateCharts, which runs the daily, weekly,
 * monthly or yearly builders. userId, deviceId, selection and selectedDates are shared by every
 * fetch, so OnAppearing has to run before a fetch can use real ids. The two motion dictionaries
 * built in the constructor decide which counter keys are read and in what order doughnut slices
 * and colors appear.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using AsyncAwaitBestPractices.MVVM;
using WelmeVel.Api.ActivityDataModels;
using WelmeVel.Api.ActivityDataService;
using WelmeVel.Api.AuthService;
using WelmeVel.Core.Enumerations;
using WelmeVel.Core.Extensions;
using WelmeVel.Core.Helper;
using WelmeVel.Core.Models;
using WelmeVel.Core.Services.Interfaces;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Trace;
using Vienna.Core.Services;
using Xamarin.Forms;

namespace WelmeVel.Core.ViewModels
{
    public class UserStatisticsViewModel : ReconnectionBaseViewModel
    {
        private readonly IActivityDataService activityDataService;
        private readonly IAuthService authService;
        private readonly IDeviceDataHelperService deviceDataHelperService;
        private readonly IMyonicDeviceService deviceService;
        private readonly IOBDialogService dialogService;
        /// <summary>
        /// Maps each grip counter key ("last" plus a motion name) to its translated label and
        /// color. The keys choose which counters are summed into the grip bars, and the enumeration
        /// order fixes both the doughnut slice order and the order of ColorList.
        /// </summary>
        private readonly Dictionary<string, ChartModel> gripListWithColor;
        private readonly IOBNavigationService navigationService;
        /// <summary>
        /// Same shape as gripListWithColor but for the two rotation motions; these counters feed
        /// the rotation bar chart and the slices that follow the grip slices.
        /// </summary>
        private readonly Dictionary<string, ChartModel> rotationListWithColor;
        private readonly ITranslationService translationService;
        private readonly IWebSyncService webSyncService;
        private readonly IDispatcherService dispatcherService;

        public UserStatisticsViewModel(
            IAuthService authService,
            IActivityDataService activityDataService,
            IMyonicDeviceService deviceService,
            IDeviceDataHelperService deviceDataHelperService,
            IWebSyncService webSyncService,
            IOBDialogService dialogService,
            ITranslationService translationService,
            IOBNavigationService navigationService,
            INavigationServiceExtension navigationServiceExtension,
            IDispatcherService dispatcherService,
            ITrace trace) : base(navigationServiceExtension, deviceService, dispatcherService, trace, dialogService)
        {
            this.authService = authService;
            this.activityDataService = activityDataService;
            this.deviceService = deviceService;
            this.deviceDataHelperService = deviceDataHelperService;
            this.webSyncService = webSyncService;
            this.translationService = translationService;
            this.dialogService = dialogService;
            this.navigationService = navigationService;
            this.dispatcherService = dispatcherService;

            // The default range is the 30 days ending now. Index 0 is the start and index 1 the
            // end, and every fetch and every fallback label reads exactly these two positions, so
            // the list needs at least two entries in this order.
            this.selectedDates.Add(DateTime.Now.AddDays(-30));
            this.selectedDates.Add(DateTime.Now);

            // Gives the view a label before any data arrives; CreateCharts replaces it after each
            // fetch through the SetRangeFor methods.
            this.DateRangeString = this.FormatDateRangeString(this.selectedDates[0], this.selectedDates[1]);

            // Each key must equal a counter key sent by the activity service exactly, for example
            // "lastRotateLeft". Number stays 0 here; later code only reads Name for slice labels
            // and ChartColor for ColorList.
            this.rotationListWithColor = new Dictionary<string, ChartModel>
            {
                {
                    "last" + BrivaNex.Enumerations.MotionId.RotateLeft.ToString(),
                    new ChartModel
                    {
                        Name = translationService.Translate("user_statistics_RotateLeft"), Number = 0,
                        ChartColor = BrivaNex.Enumerations.MotionId.RotateLeft.ToMotionClassColor()
                    }
                },
                {
                    "last" + BrivaNex.Enumerations.MotionId.RotateRight.ToString(),
                    new ChartModel
                    {
                        Name = translationService.Translate("user_statistics_RotateRight"), Number = 0,
                        ChartColor = BrivaNex.Enumerations.MotionId.RotateRight.ToMotionClassColor()
                    }
                }
            };
            // The five grip motions: their counters are added together for each grip bar, and each
            // motion also gets its own doughnut slice.
            this.gripListWithColor = new Dictionary<string, ChartModel>
            {
                {
                    "last" + BrivaNex.Enumerations.MotionId.PowerGrip.ToString(),
                    new ChartModel
                    {
                        Name = translationService.Translate("user_statistics_PowerGrip"), Number = 0,
                        ChartColor = BrivaNex.Enumerations.MotionId.PowerGrip.ToMotionClassColor()
                    }
                },
                {
                    "last" + BrivaNex.Enumerations.MotionId.TripodGrip.ToString(),
                    new ChartModel
                    {
                        Name = translationService.Translate("user_statistics_TripodGrip"), Number = 0,
                        ChartColor = BrivaNex.Enumerations.MotionId.TripodGrip.ToMotionClassColor()
                    }
                },
                {
                    "last" + BrivaNex.Enumerations.MotionId.ActiveIndex.ToString(),
                    new ChartModel
                    {
                        Name = translationService.Translate("user_statistics_ActiveIndex"), Number = 0,
                        ChartColor = BrivaNex.Enumerations.MotionId.ActiveIndex.ToMotionClassColor()
                    }
                },
                {
                    "last" + BrivaNex.Enumerations.MotionId.PrecisionOpen.ToString(),
                    new ChartModel
                    {
                        Name = translationService.Translate("user_statistics_PrecisionOpen"), Number = 0,
                        ChartColor = BrivaNex.Enumerations.MotionId.PrecisionOpen.ToMotionClassColor()
                    }
                },
                {
                    "last" + BrivaNex.Enumerations.MotionId.PrecisionClose.ToString(),
                    new ChartModel
                    {
                        Name = translationService.Translate("user_statistics_PrecisionClose"), Number = 0,
                        ChartColor = BrivaNex.Enumerations.MotionId.PrecisionClose.ToMotionClassColor()
                    }
                }
            };
        }

        private ActivityCounterDto activityData;

        /// <summary>
        /// Holds the first element of the most recent fetch result. Both fetch methods set it to
        /// null before requesting, so a request that throws leaves it null instead of showing data
        /// from the previous range.
        /// </summary>
        public ActivityCounterDto ActivityData
        {
            get => this.activityData;
            private set => this.Set(ref this.activityData, value);
        }

        private ObservableCollection<ChartModel> barChartDataGrips = new ObservableCollection<ChartModel>();

        public ObservableCollection<ChartModel> BarChartDataGrips
        {
            get => this.barChartDataGrips;
            set => this.Set(ref this.barChartDataGrips, value);
        }

        private ObservableCollection<ChartModel> barChartDataRotations = new ObservableCollection<ChartModel>();

        public ObservableCollection<ChartModel> BarChartDataRotations
        {
            get => this.barChartDataRotations;
            set => this.Set(ref this.barChartDataRotations, value);
        }

        /// <summary>
        /// Grip colors followed by rotation colors. Values enumerate in the same order as Keys for
        /// the same dictionary, and the doughnut builders add grip slices before rotation slices by
        /// walking Keys, so the color at position i belongs to slice i.
        /// </summary>
        public List<Color> ColorList => this.gripListWithColor.Values.Select(x => x.ChartColor)
            .ToList()
            .Concat(this.rotationListWithColor.Values.Select(x => x.ChartColor)
                .ToList())
            .ToList();

        private string dateRangeString;

        public string DateRangeString
        {
            get => this.dateRangeString;
            set => this.Set(ref this.dateRangeString, value);
        }

        private ObservableCollection<ChartModel> doughnutChartData = new ObservableCollection<ChartModel>();

        public ObservableCollection<ChartModel> DoughnutChartData
        {
            get => this.doughnutChartData;
            set => this.Set(ref this.doughnutChartData, value);
        }

        private AsyncCommand<string> filterButtonCommand;

        /// <summary>
        /// Created lazily on first access; the parameter is the name of a ChartModelSelection
        /// member, and exceptions thrown by FilterButton go to DebugExceptionHelper.OnException.
        /// </summary>
        public AsyncCommand<string> FilterButtonCommand => this.filterButtonCommand ??=
            new AsyncCommand<string>(this.FilterButton, onException: DebugExceptionHelper.OnException);

        private async Task FilterButton(string selectionId)
        {
            // On a string that does not parse, TryParse still writes selection, setting it to the
            // enum's zero value instead of keeping the previous choice. A numeric string is
            // accepted as well.
            _ = Enum.TryParse(selectionId, out this.selection);

            // A new granularity needs a new request, because the service is asked for the
            // selection name and each granularity reads its own counter list.
            await this.UpdateBarChart();
        }

        private DateTime firstUploadDate;

        public DateTime FirstUploadDate
        {
            get => this.firstUploadDate;
            set => this.Set(ref this.firstUploadDate, value);
        }

        private bool isViewVisible;

        public bool IsViewVisible
        {
            get => this.isViewVisible;
            set => this.Set(ref this.isViewVisible, value);
        }

        private string lastSyncDate;

        public string LastSyncDate
        {
            get => this.lastSyncDate;
            set => this.Set(ref this.lastSyncDate, value);
        }

        private List<DateTime> selectedDates = new List<DateTime>();

        public List<DateTime> SelectedDates
        {
            get => this.selectedDates;
            set => this.Set(ref this.selectedDates, value);
        }

        /// <summary>
        /// Granularity of the charts. Its name is sent to the service on each fetch and
        /// CreateCharts uses it to pick the builders; OnAppearing sets it back to Monthly each
        /// time.
        /// </summary>
        private WelmeVel.Core.Enumerations.ChartModelSelection selection;

        private bool showCharts;

        public bool ShowCharts
        {
            get => this.showCharts;
            set => this.Set(ref this.showCharts, value);
        }

        private string synchronizationError;

        public string SynchronizationError
        {
            get => this.synchronizationError;
            set => this.Set(ref this.synchronizationError, value);
        }

        private ICommand synchronizeCommand;

        /// <summary>
        /// Runs the same device-read, sync and load sequence as OnAppearing, but without the login
        /// check and without refreshing userId or deviceId.
        /// </summary>
        public ICommand SynchronizeCommand => this.synchronizeCommand ??= new AsyncCommand(() =>
            this.GetNewLogFromDeviceAndSynchronize(), onException: DebugExceptionHelper.OnException);

        private string userId;

        /// <summary>
        /// Because this is async void, an exception that escaped would not reach the caller as a
        /// Task; the catch below ends the method quietly instead, which leaves the view in whatever
        /// state it had reached.
        /// </summary>
        public async void OnAppearing()
        {
            // The view stays hidden until the login check passes, so a logged-out user never sees
            // charts from an earlier session.
            this.IsViewVisible = false;

            try
            {
                if (!await this.authService.CheckIsLoggedIn())
                {
                    // Returns before userId and deviceId are set, so no synchronization runs for a
                    // logged-out user.
                    await this.navigationService.NavigateTo("MyEvvodor Login");

                    return;
                }

                this.IsViewVisible = true;

                this.userId = await this.authService.GetCurrentUserId();

                // The trimmed discovered name of the selected device serves as the device id in
                // every activity request.
                this.deviceId = this.deviceService.SelectedDevice.DiscoveredName.Trim();

                // Each appearance starts from the monthly view, whatever filter was chosen before.
                this.selection = ChartModelSelection.Monthly;
                await this.GetNewLogFromDeviceAndSynchronize();
            }
            catch (Exception)
            {
                //Gracefull catch exception and do nothing
            }
        }

        /// <summary>
        /// Despite its name this returns void and does not await the load. The dates passed in are
        /// only used for this one fetch; they are not written to selectedDates, so a later filter
        /// change or synchronize goes back to the range held there.
        /// </summary>
        public void SelectionChangedAsync(DateTime startDate, DateTime endDate)
        {
            // The load sets bound properties and the loader, so it is marshalled onto the UI
            // thread.
            this.dispatcherService.InvokeOnUiThread(async () =>
            {
                await this.LoadActivityDataFromWebService(startDate, endDate);
            });

        }

        /// <summary>
        /// Builds the bar charts, then the doughnut chart (which alone can set ShowCharts to true),
        /// then the range label. A value outside the four cases changes nothing, leaving the
        /// previous chart collections with ShowCharts still false from the caller.
        /// </summary>
        private void CreateCharts(ChartModelSelection sel)
        {
            switch (sel)
            {
                case ChartModelSelection.Daily:
                    this.CreateDailyBarChart();
                    this.CreateDailyDoughnutChart();
                    this.SetRangeForDaily();
                    break;
                case ChartModelSelection.Weekly:
                    this.CreateWeeklyBarChart();
                    this.CreateWeeklyDoughnutChart();
                    this.SetRangeForWeekly();
                    break;
                case ChartModelSelection.Monthly:
                    this.CreateMonthlyBarChart();
                    this.CreateMonthlyDoughnutChart();
                    this.SetRangeForMonthly();
                    break;
                case ChartModelSelection.Yearly:
                    this.CreateYearlyBarChart();
                    this.CreateYearlyDoughnutChart();
                    this.SetRangeForYearly();
                    break;
                default:
                    break;
            }
        }

        private string deviceId;

        /// <summary>
        /// Formats both ends with the current culture's short date pattern and joins them with " -
        /// "; the time of day is dropped through Date.
        /// </summary>
        private string FormatDateRangeString(DateTime startDate, DateTime endDate)
        {
            return startDate.Date.ToString("d", CultureInfo.CurrentCulture) + " - " + endDate.Date.ToString("d", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Full refresh: reads the device log, syncs it and reloads the charts for the stored range
        /// and selection, all under the loader.
        /// </summary>
        private async Task GetNewLogFromDeviceAndSynchronize()
        {
            try
            {
                //Start Loader
                this.ShowLoader(this.translationService.Translate("lbl_spinner_text"));

                // The device data has to be read and saved first so that the following
                // synchronization has the newest log to upload.
                await this.deviceDataHelperService.RetrieveAndSaveDeviceDataAsync(this.deviceService);
                // Syncing before the load means the fetch below already includes what was just
                // read from the device.
                await this.webSyncService.OneTimeSynchronization();
                // This call catches and reports its own exceptions, so the catch below only sees
                // failures from reading the device or from the synchronization.
                await this.LoadActivityDataFromWebService(this.selectedDates[0], this.selectedDates[1]);
            }
            catch (Exception ex)
            {
                // Unlike the handlers in the fetch methods, this one has no callback, so device
                // and sync failures are not written to SynchronizationError.
                var exH = new ExceptionHandler(
                    this.translationService,
                    this.dialogService,
                    this.translationService.Translate("msg_internal_error"));

                // The handler's result is discarded; the method always ends normally and the
                // finally block hides the loader.
                _ = await exH.ConfigureAspException().ConfigureException().HandleExceptions(ex);
            }
            finally
            {
                //Stop Loader
                this.HideLoader();
            }
        }

        /// <summary>
        /// Fetches the activity counters for the given range and the current selection, rebuilds
        /// every chart, and refreshes the first-upload and last-sync values. A nested call from
        /// GetNewLogFromDeviceAndSynchronize shows and hides the loader itself, and the caller
        /// hides it again.
        /// </summary>
        private async Task LoadActivityDataFromWebService(DateTime startDate, DateTime endDate)
        {
            try
            {
                // Charts stay hidden until a doughnut builder finds a non-zero total.
                this.ShowCharts = false;
                //Start Loader
                this.ShowLoader(this.translationService.Translate("lbl_spinner_text"));

                // Cleared first so a request that throws leaves no data from the previous range
                // behind.
                this.ActivityData = null;
                // Only the first element of the returned collection is used; an empty result
                // throws inside the try and goes through the exception handler below.
                this.ActivityData = (await this.activityDataService.GetActivityDataAsync(this.userId, this.deviceId, startDate, endDate, this.selection.ToString()))[0];

                // The builders tolerate a null ActivityData for their counter lists by producing
                // empty collections.
                this.CreateCharts(this.selection);

                if (this.ActivityData != null)
                {
                    // Upload times are converted to local time; LastSyncDate uses the current
                    // culture's general date and long time pattern and becomes null when there is
                    // no last upload date.
                    this.FirstUploadDate = (DateTime)this.ActivityData.FirstUploadDate?.ToLocalTime();
                    this.LastSyncDate = this.ActivityData.LastUploadDate?.ToLocalTime().ToString("G");
                }
            }
            catch (Exception ex)
            {
                // The callback copies the handler's ErrorMessage into SynchronizationError so the
                // view can show it, and reports the exception as handled.
                var exH = new ExceptionHandler(
                    this.translationService,
                    this.dialogService,
                    exH =>
                    {
                        this.SynchronizationError = exH.ErrorMessage;
                        return Task.FromResult(true);
                    },
                    this.translationService.Translate("msg_internal_error"));

                // The handler's result is discarded; the method returns normally in every case.
                _ = await exH.ConfigureAspException().ConfigureException().HandleExceptions(ex);
            }
            finally
            {
                //Stop Loader
                this.HideLoader();
            }
        }

        /// <summary>
        /// Used by the filter buttons: same request as LoadActivityDataFromWebService, but for the
        /// stored selectedDates. It rebuilds the bar charts, the doughnut chart and the label, but
        /// leaves FirstUploadDate and LastSyncDate as they were.
        /// </summary>
        private async Task UpdateBarChart()
        {
            try
            {
                this.ShowCharts = false;
                //Start Loader
                this.ShowLoader(this.translationService.Translate("lbl_spinner_text"));

                this.ActivityData = null;
                this.ActivityData = (await this.activityDataService.GetActivityDataAsync(this.userId, this.deviceId, this.selectedDates[0], this.selectedDates[1], this.selection.ToString()))[0];

                this.CreateCharts(this.selection);
            }
            catch (Exception ex)
            {
                var exH = new ExceptionHandler(
                    this.translationService,
                    this.dialogService,
                    exH =>
                    {
                        this.SynchronizationError = exH.ErrorMessage;
                        return Task.FromResult(true);
                    },
                    this.translationService.Translate("msg_internal_error"));

                _ = await exH.ConfigureAspException().ConfigureException().HandleExceptions(ex);
            }
            finally
            {
                // Runs on success and on failure, so the loader shown at the start is always
                // hidden.
                this.HideLoader();
            }
        }

        #region Bar Chart

        /// <summary>
        /// One grip bar and one rotation bar per daily entry, in the order the service returns
        /// them. Example: a day with lastPowerGrip 3, lastTripodGrip 2 and the other grips 0 gives
        /// a grip bar of 5; lastRotateLeft 4 and lastRotateRight 1 give a rotation bar of 5.
        /// </summary>
        private void CreateDailyBarChart()
        {
            var listGrip = new ObservableCollection<ChartModel>();
            var listRotation = new ObservableCollection<ChartModel>();

            if (this.ActivityData?.DailyCounter != null)
            {
                foreach (var day in this.ActivityData.DailyCounter)
                {
                    var gripCount = 0;
                    foreach (var grip in this.gripListWithColor.Keys)
                    {
                        // Looks up the counter entry whose key equals the grip key and adds its
                        // value to the day's total.
                        gripCount += day.ActivityCounter.FirstOrDefault(t => t.Key == grip).Value;
                    }

                    // Both bars of a day share the same label, the entry's date in the current
                    // culture's short date pattern, so the two charts line up by position.
                    listGrip.Add(new ChartModel() { Name = day.CreateDate.ToString("d", CultureInfo.CurrentCulture), Number = gripCount });

                    var rotateCount = 0;
                    foreach (var rotation in this.rotationListWithColor.Keys)
                    {
                        rotateCount += day.ActivityCounter.FirstOrDefault(t => t.Key == rotation).Value;
                    }

                    listRotation.Add(new ChartModel() { Name = day.CreateDate.ToString("d", CultureInfo.CurrentCulture), Number = rotateCount });
                }
            }

            // Both collections are replaced as a whole; if ActivityData or its daily list is null,
            // both bar charts become empty.
            this.BarChartDataGrips = new ObservableCollection<ChartModel>(listGrip);
            this.BarChartDataRotations = new ObservableCollection<ChartModel>(listRotation);
        }

        /// <summary>
        /// Same summing as the daily builder, over the weekly counters.
        /// </summary>
        private void CreateWeeklyBarChart()
        {
            var listGrip = new ObservableCollection<ChartModel>();
            var listRotation = new ObservableCollection<ChartModel>();

            if (this.ActivityData?.WeeklyCounter != null)
            {
                foreach (var week in this.ActivityData.WeeklyCounter)
                {
                    var gripCount = 0;
                    foreach (var grip in this.gripListWithColor.Keys)
                    {
                        gripCount += week.ActivityCounter.FirstOrDefault(t => t.Key == grip).Value;
                    }

                    // The label joins the calendar week and the year with a slash.
                    listGrip.Add(new ChartModel() { Name = week.CalenderWeek + "/" + week.Year, Number = gripCount });

                    var rotateCount = 0;
                    foreach (var rotation in this.rotationListWithColor.Keys)
                    {
                        rotateCount += week.ActivityCounter.FirstOrDefault(t => t.Key == rotation).Value;
                    }

                    listRotation.Add(new ChartModel() { Name = week.CalenderWeek + "/" + week.Year, Number = rotateCount });
                }
            }

            this.BarChartDataGrips = new ObservableCollection<ChartModel>(listGrip);
            this.BarChartDataRotations = new ObservableCollection<ChartModel>(listRotation);
        }

        /// <summary>
        /// Same summing as the daily builder, over the monthly counters.
        /// </summary>
        private void CreateMonthlyBarChart()
        {
            var listGrip = new ObservableCollection<ChartModel>();
            var listRotation = new ObservableCollection<ChartModel>();

            if (this.ActivityData?.MonthlyCounter != null)
            {
                foreach (var month in this.ActivityData.MonthlyCounter)
                {
                    var gripCount = 0;
                    foreach (var grip in this.gripListWithColor.Keys)
                    {
                        gripCount += month.ActivityCounter.FirstOrDefault(t => t.Key == grip).Value;
                    }
                    // The label joins the month and the year with a slash, with no zero padding
                    // added here.
                    listGrip.Add(new ChartModel() { Name = month.Month + "/" + month.Year, Number = gripCount });

                    var rotateCount = 0;
                    foreach (var rotation in this.rotationListWithColor.Keys)
                    {
                        rotateCount += month.ActivityCounter.FirstOrDefault(t => t.Key == rotation).Value;
                    }

                    listRotation.Add(new ChartModel() { Name = month.Month + "/" + month.Year, Number = rotateCount });
                }
            }

            this.BarChartDataGrips = new ObservableCollection<ChartModel>(listGrip);
            this.BarChartDataRotations = new ObservableCollection<ChartModel>(listRotation);
        }

        /// <summary>
        /// Same summing as the daily builder, over the yearly counters.
        /// </summary>
        private void CreateYearlyBarChart()
        {
            var listGrip = new ObservableCollection<ChartModel>();
            var listRotation = new ObservableCollection<ChartModel>();

            if (this.ActivityData?.YearlyCounter != null)
            {
                foreach (var year in this.ActivityData.YearlyCounter)
                {
                    var gripCount = 0;
                    foreach (var grip in this.gripListWithColor.Keys)
                    {
                        gripCount += year.ActivityCounter.FirstOrDefault(t => t.Key == grip).Value;
                    }
                    // Year is assigned to the label directly, without formatting.
                    listGrip.Add(new ChartModel() { Name = year.Year, Number = gripCount });

                    var rotateCount = 0;
                    foreach (var rotation in this.rotationListWithColor.Keys)
                    {
                        rotateCount += year.ActivityCounter.FirstOrDefault(t => t.Key == rotation).Value;
                    }

                    listRotation.Add(new ChartModel() { Name = year.Year, Number = rotateCount });
                }
            }

            this.BarChartDataGrips = new ObservableCollection<ChartModel>(listGrip);
            this.BarChartDataRotations = new ObservableCollection<ChartModel>(listRotation);
        }

        #endregion Bar Chart

        #region Doughnut Chart

        /// <summary>
        /// One slice per motion, grips first and then rotations, each summed over all daily entries
        /// in the fetched range.
        /// </summary>
        private void CreateDailyDoughnutChart()
        {
            var list = new ObservableCollection<ChartModel>();

            if (this.ActivityData?.DailyCounter != null)
            {
                foreach (var grip in this.gripListWithColor.Keys)
                {
                    // Adds this motion's counter over every day. Example: three days with
                    // lastPowerGrip 10, 0 and 5 give a PowerGrip slice of 15.
                    var totalCount = this.ActivityData.DailyCounter.Sum(x => x.ActivityCounter.FirstOrDefault(t => t.Key == grip).Value);

                    list.Add(new ChartModel() { Name = this.gripListWithColor[grip].Name, Number = totalCount });
                }

                foreach (var grip in this.rotationListWithColor.Keys)
                {
                    var totalCount = this.ActivityData.DailyCounter.Sum(x => x.ActivityCounter.FirstOrDefault(t => t.Key == grip).Value);

                    list.Add(new ChartModel() { Name = this.rotationListWithColor[grip].Name, Number = totalCount });
                }
            }

            // Slice labels come from the translated names in the dictionaries, not from the
            // counter keys.
            this.DoughnutChartData = new ObservableCollection<ChartModel>(list);

            // Charts are shown only when at least one motion has a count, so a range with no
            // activity keeps them hidden.
            if (list.Sum(x => x.Number) > 0)
                this.ShowCharts = true;
        }

        /// <summary>
        /// Same per-motion totals as the daily doughnut, summed over the weekly counters.
        /// </summary>
        private void CreateWeeklyDoughnutChart()
        {
            var list = new ObservableCollection<ChartModel>();

            if (this.ActivityData?.WeeklyCounter != null)
            {
                foreach (var grip in this.gripListWithColor.Keys)
                {
                    var totalCount = this.ActivityData.WeeklyCounter.Sum(x => x.ActivityCounter.FirstOrDefault(t => t.Key == grip).Value);

                    list.Add(new ChartModel() { Name = this.gripListWithColor[grip].Name, Number = totalCount });
                }

                foreach (var grip in this.rotationListWithColor.Keys)
                {
                    var totalCount = this.ActivityData.WeeklyCounter.Sum(x => x.ActivityCounter.FirstOrDefault(t => t.Key == grip).Value);

                    list.Add(new ChartModel() { Name = this.rotationListWithColor[grip].Name, Number = totalCount });
                }
            }

            this.DoughnutChartData = new ObservableCollection<ChartModel>(list);

            if (list.Sum(x => x.Number) > 0)
                this.ShowCharts = true;
        }

        /// <summary>
        /// Same per-motion totals as the daily doughnut, summed over the monthly counters.
        /// </summary>
        private void CreateMonthlyDoughnutChart()
        {
            var list = new ObservableCollection<ChartModel>();

            if (this.ActivityData?.MonthlyCounter != null)
            {
                foreach (var grip in this.gripListWithColor.Keys)
                {
                    var totalCount = this.ActivityData.MonthlyCounter.Sum(x => x.ActivityCounter.FirstOrDefault(t => t.Key == grip).Value);

                    list.Add(new ChartModel() { Name = this.gripListWithColor[grip].Name, Number = totalCount });
                }

                foreach (var grip in this.rotationListWithColor.Keys)
                {
                    var totalCount = this.ActivityData.MonthlyCounter.Sum(x => x.ActivityCounter.FirstOrDefault(t => t.Key == grip).Value);

                    list.Add(new ChartModel() { Name = this.rotationListWithColor[grip].Name, Number = totalCount });
                }
            }

            this.DoughnutChartData = new ObservableCollection<ChartModel>(list);

            if (list.Sum(x => x.Number) > 0)
                this.ShowCharts = true;
        }

        /// <summary>
        /// Same per-motion totals as the daily doughnut, summed over the yearly counters.
        /// </summary>
        private void CreateYearlyDoughnutChart()
        {
            var list = new ObservableCollection<ChartModel>();

            if (this.ActivityData?.YearlyCounter != null)
            {
                foreach (var grip in this.gripListWithColor.Keys)
                {
                    var totalCount = this.ActivityData.YearlyCounter.Sum(x => x.ActivityCounter.FirstOrDefault(t => t.Key == grip).Value);

                    list.Add(new ChartModel() { Name = this.gripListWithColor[grip].Name, Number = totalCount });
                }

                foreach (var grip in this.rotationListWithColor.Keys)
                {
                    var totalCount = this.ActivityData.YearlyCounter.Sum(x => x.ActivityCounter.FirstOrDefault(t => t.Key == grip).Value);

                    list.Add(new ChartModel() { Name = this.rotationListWithColor[grip].Name, Number = totalCount });
                }
            }

            this.DoughnutChartData = new ObservableCollection<ChartModel>(list);

            if (list.Sum(x => x.Number) > 0)
                this.ShowCharts = true;
        }

        #endregion Doughnut Chart

        /// <summary>
        /// When there are daily entries, the label spans the first and last entry in the order the
        /// service returned them; otherwise it falls back to the stored selectedDates range.
        /// </summary>
        private void SetRangeForDaily()
        {
            if (this.ActivityData?.DailyCounter.Count != 0)
            {
                this.DateRangeString =
                  this.ActivityData?.DailyCounter.First().CreateDate.Date.ToString(
                    "d",
                    CultureInfo.CurrentCulture) + " - " +
                  this.ActivityData?.DailyCounter.Last().CreateDate.Date.ToString(
                    "d",
                    CultureInfo.CurrentCulture);
            }
            else
            {
                this.DateRangeString = this.FormatDateRangeString(this.selectedDates[0], this.selectedDates[1]);
            }
        }

        /// <summary>
        /// The weekly label spans the first and last week, each written as week/year.
        /// </summary>
        private void SetRangeForWeekly()
        {
            if (this.ActivityData?.WeeklyCounter.Count != 0)
            {
                this.DateRangeString =
                  this.ActivityData?.WeeklyCounter.First().CalenderWeek + "/" +
                  this.ActivityData?.WeeklyCounter.First().Year + " - " +
                  this.ActivityData?.WeeklyCounter.Last().CalenderWeek + "/" +
                  this.ActivityData?.WeeklyCounter.Last().Year;
            }
            else
            {
                this.DateRangeString = this.FormatDateRangeString(this.selectedDates[0], this.selectedDates[1]);
            }
        }

        /// <summary>
        /// The monthly label spans the first and last month, each written as month/year.
        /// </summary>
        private void SetRangeForMonthly()
        {
            if (this.ActivityData?.MonthlyCounter.Count != 0)
            {
                this.DateRangeString =
                  this.ActivityData?.MonthlyCounter.First().Month + "/" +
                  this.ActivityData?.MonthlyCounter.First().Year + " - " +
                  this.ActivityData?.MonthlyCounter.Last().Month + "/" +
                  this.ActivityData?.MonthlyCounter.Last().Year;
            }
            else
            {
                this.DateRangeString = this.FormatDateRangeString(this.selectedDates[0], this.selectedDates[1]);
            }
        }

        /// <summary>
        /// The yearly label spans the first and last year only.
        /// </summary>
        private void SetRangeForYearly()
        {
            if (this.ActivityData?.YearlyCounter.Count != 0)
            {
                this.DateRangeString =
                  this.ActivityData?.YearlyCounter.First().Year + " - " +
                  this.ActivityData?.YearlyCounter.Last().Year;
            }
            else
            {
                this.DateRangeString = this.FormatDateRangeString(this.selectedDates[0], this.selectedDates[1]);
            }
        }

        #region Mockdata

        /// <summary>
        /// Fills all three charts with random values for twelve month labels and then hides the
        /// loader; it never fetches anything.
        /// </summary>
        private void CreateMockData()
        {
            var random = new Random();

            //BarChartDataGrips
            var listGrip = new ObservableCollection<ChartModel>();
            var listRotation = new ObservableCollection<ChartModel>();

            for (var i = 1; i <= 12; i++)
            {
                var gripNumber = 0;
                foreach (var btn in this.gripListWithColor)
                {
                    // Next excludes its upper bound, so each term lies between 1 and 999. With
                    // five grips a grip bar lies between 5 and 4995, and with two rotations a
                    // rotation bar lies between 2 and 1998.
                    gripNumber += random.Next(1, 1000);
                }
                // Labels run 01/2022 to 12/2022, padded to two digits by the "00" format.
                listGrip.Add(new ChartModel() { Name = i.ToString("00") + "/2022", Number = gripNumber });

                var rotationNumber = 0;
                foreach (var btn in this.rotationListWithColor)
                {
                    rotationNumber += random.Next(1, 1000);
                }
                listRotation.Add(new ChartModel() { Name = i.ToString("00") + "/2022", Number = rotationNumber });
            }

            this.BarChartDataGrips = new ObservableCollection<ChartModel>(listGrip);
            this.BarChartDataRotations = new ObservableCollection<ChartModel>(listRotation);

            //DoughnutChartData
            var list = new ObservableCollection<ChartModel>();

            foreach (var btn in this.gripListWithColor.Keys)
            {
                // Each doughnut slice lies between 50000 and 99999.
                var randomNumber = random.Next(50000, 100000);
                list.Add(new ChartModel() { Name = this.gripListWithColor[btn].Name, Number = randomNumber });
            }

            foreach (var btn in this.rotationListWithColor.Keys)
            {
                var randomNumber = random.Next(50000, 100000);
                list.Add(new ChartModel() { Name = this.rotationListWithColor[btn].Name, Number = randomNumber });
            }

            this.DoughnutChartData = new ObservableCollection<ChartModel>(list);

            // Every slice is at least 50000, so this branch always shows the charts.
            if (list.Sum(x => x.Number) > 0)
                this.ShowCharts = true;

            this.HideLoader();
        }

        #endregion Mockdata
    }
}
