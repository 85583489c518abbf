/*
 * Tracks the app-side state of a myoelectric prosthesis's classifier. The driver's
 * MyoSignalsReceived event feeds MyoPlusMaster_OnMyoSignalsReceived, which normalizes each frame
 * into Signals, updates electrode counts and, while calibration runs, queues remaining preparation
 * and recording times. Each classifier class's mean electrode template is copied into Overlays by
 * class Id, and OverlaySelection decides which of them OverlaysFiltered returns. Classifier work
 * runs through UpdateClassifierAsync, which calls either CreateFinalSetAsync or
 * CreateClassifierAsync; these read templates, write the default motion mapping, refresh overlays
 * and raise ClassifierUpdated. InitializeDriverAsync subscribes to signals, may swap out the
 * standard classifier, reconciles recordings with the transparent memory, and then fills the
 * overlays.
 */
namespace WelmeVel.Core.Services
{
	using System;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using Microsoft.AppCenter.Analytics;
	using Microsoft.AppCenter.Crashes;
	using WelmeVel.Core.Models;
	using WelmeVel.Core.Services.Interfaces;
	using BrivaNex.Classifier;
	using BrivaNex.Enumerations;
	using BrivaNex.Prosthesis.MyoPlusMaster;
	using BrivaNex.Recordings;
	using BrivaNex.TaskHandling;
	using MELTAZA.LANLEBEX.Bluetooth;
	using MELTAZA.LANLEBEX.Core.Services;
	using MELTAZA.LANLEBEX.Core.Services.Dialogs;
	using MELTAZA.LANLEBEX.Core.Trace;
	using StandardControls.Models;
	using Vienna.Core.Model;
	using Vienna.Core.Services;
	using Xamarin.Forms.Internals;

	public class MyonicDeviceService : DeviceService, IMyonicDeviceService
	{
		#region Properties
		private readonly IDispatcherService dispatcherService;
		private readonly IUserManagementService userManagementService;
		private readonly ITrace trace;
		private readonly IOBDialogService dialogService;
		private readonly IDeviceDataHelperService deviceDataHelperService;
		private readonly ISystemService systemService;

		private const byte DEFAULT_QUANTIFIER = 1;

		// Selection model (gets to the GUI plot)
		public bool?[] OverlaySelection { get; } = { false, false, null, null, null, null, null, null, null, null, null, null, null };

		/// <summary>
		/// Manual controlled scaling parameter for MyoPlus Classification.
		/// Set to 40.
		/// </summary>
		public const float MAX_NORM_SCALE = 40f;

		/// <summary>
		/// Manual controlled scaling parameter for MyoPlus Classification.
		/// Set to 0.2 by default.
		/// </summary>
		public const float MIN_NORM_SCALE = 0.2f;

		/// <summary>
		/// Threshold used by NormalizeCurve: input sums above it are scaled by their maximum,
		/// smaller sums by a fixed factor. It starts at MIN_NORM_SCALE (0.2).
		/// </summary>
		public float NormScale { get; private set; } = MIN_NORM_SCALE;

		/// <summary>
		/// Electrode Signals is used to store the received signals from hand. Size of this array should be greater or equals <see cref="MAX_NUMBER_OF_AXIS"/>.
		/// </summary>
		public float[] Signals { get; set; } = new float[MAX_NUMBER_OF_AXIS];

		/// <summary>
		/// Contains the normalized signals
		/// </summary>
		public float[][] Overlays { get; set; } =
		{
			new float[MAX_NUMBER_OF_AXIS], new float[MAX_NUMBER_OF_AXIS], new float[MAX_NUMBER_OF_AXIS],
			new float[MAX_NUMBER_OF_AXIS], new float[MAX_NUMBER_OF_AXIS], new float[MAX_NUMBER_OF_AXIS],
			new float[MAX_NUMBER_OF_AXIS], new float[MAX_NUMBER_OF_AXIS], new float[MAX_NUMBER_OF_AXIS],
			new float[MAX_NUMBER_OF_AXIS], new float[MAX_NUMBER_OF_AXIS], new float[MAX_NUMBER_OF_AXIS],
			new float[MAX_NUMBER_OF_AXIS],
		};

		public byte Quantifier { get; set; } = DEFAULT_QUANTIFIER;

		/// <summary> Used number of axis for spider-plot. </summary>
		private const byte MAX_NUMBER_OF_AXIS = 8;

		/// <summary>
		/// Minimum number of axis on spider-plot
		/// </summary>
		private const int MIN_NUMBER_OF_SPIDER_PLOT_AXIS = 3;

		/// <summary>
		/// Maximum number of axis on spider-plot.
		/// </summary>
		private const int MAX_NUMBER_OF_SPIDER_PLOT_AXIS = 8;

		/// <summary>
		/// While this is null, the signal handler queues no remaining times; when set, its token is
		/// passed to each TryAdd.
		/// </summary>
		private CancellationTokenSource remainingTimesCancellationTokenSource;

		/// <summary>
		/// Each item holds three values: preparation time and recording time in tenths of a second,
		/// then 1 or 0 for the recording flag. After CompleteAdding is called in the handler's
		/// catch, later adds throw again.
		/// </summary>
		private readonly BlockingCollection<uint[]> remainingTimes = new BlockingCollection<uint[]>();

		/// <summary>
		/// True by default, so InitializeDriverAsync replaces an active standard classifier with
		/// the stored one. EnableStandardClassifierAsync clears it around its own reinitialization;
		/// otherwise that reinitialization would swap a just-loaded standard classifier straight
		/// back out.
		/// </summary>
		private bool disableStandardClassifier = true;

		/// <summary>
		/// Public  property to get the normalized signals after filter options are taken into account
		/// </summary>
		public float[][] OverlaysFiltered
		{
			// Builds 13 fresh zeroed arrays on every read and fills only the selected class slots,
			// so callers never get the live Overlays arrays.
			get
			{
				var displayedResults = new[]
				{
					new float[MAX_NUMBER_OF_AXIS], new float[MAX_NUMBER_OF_AXIS], new float[MAX_NUMBER_OF_AXIS],
					new float[MAX_NUMBER_OF_AXIS], new float[MAX_NUMBER_OF_AXIS], new float[MAX_NUMBER_OF_AXIS],
					new float[MAX_NUMBER_OF_AXIS], new float[MAX_NUMBER_OF_AXIS], new float[MAX_NUMBER_OF_AXIS],
					new float[MAX_NUMBER_OF_AXIS], new float[MAX_NUMBER_OF_AXIS], new float[MAX_NUMBER_OF_AXIS],
					new float[MAX_NUMBER_OF_AXIS],
				};

				// Only slots whose selection is true are normalized; slots that are false or null
				// stay all zeros. Slots 0 and 1 are skipped here and dropped by Skip(2).
				for (var i = 2; i < this.OverlaySelection.Length; i++)
				{
					if (this.OverlaySelection[i] != null && this.OverlaySelection[i].Value)
					{
						displayedResults[i] = NormalizeCurve(this.Overlays[i]);
					}
				}

				// Returns 11 arrays where index k belongs to class Id k+2. For example,
				// OverlaySelection[5] = true yields the normalized Overlays[5] at result[3].
				return displayedResults.Skip(2).ToArray();
			}
		}

		/// <summary>
		/// Represents the number of activated electrodes
		/// </summary>
		public int NumberOfElectrodes { get; private set; }

		private int numberOfAttachedElectrodes;

		private int NumberOfAttachedElectrodes
		{
			get => numberOfAttachedElectrodes;
			set
			{
				// An equal value returns early, so the event fires only when the attached count
				// actually changes and not on every signal frame.
				if (value.Equals(numberOfAttachedElectrodes))
				{
					return;
				}

				numberOfAttachedElectrodes = value;
				OnNumbersOfActiveElectrodesChanged(value);
			}
		}

		/// <summary>
		/// Switches between normalization scales
		/// </summary>
		/// <param name="min">Param to switch between max and min scale</param>
		public void SwitchNormScale(bool min)
		{
			if (min)
			{
				NormScale = MIN_NORM_SCALE;
				return;
			}

			NormScale = MAX_NORM_SCALE;
		}

		/// <summary>
		/// Sets the desired number of Electrodes for a classification.
		/// </summary>
		/// <param name="numberOfElectrodes">The desired number of electrodes. This value should be between <code>3</code> and <code>8</code>.</param>
		/// <returns>true if the number of electrodes was set, false if the electrode count was &lt; 3 or &gt; 8</returns>
		public bool SetNumberOfElectrodes(int numberOfElectrodes)
		{
			// The range is inclusive 3..8. For example, 2 or 9 returns false and leaves
			// NumberOfElectrodes unchanged. The signal handler also overwrites this value on every
			// frame.
			if (MIN_NUMBER_OF_SPIDER_PLOT_AXIS <= numberOfElectrodes && numberOfElectrodes <= MAX_NUMBER_OF_SPIDER_PLOT_AXIS)
			{
				NumberOfElectrodes = numberOfElectrodes;
			}
			else
			{
				return false;
			}

			return true;
		}

		public async Task<bool> EnableStandardClassifierAsync(bool enabled)
		{
			TaskResult result;
			// True loads the standard classifier; false loads the classifier through LoadAsync.
			// Only a successful load leads to reinitialization and the ClassifierUpdated event.
			if (enabled)
			{
				result = await Driver.Prosthesis.MyoPlusMaster.Classifier.LoadStandardClassifierAsync();
			}
			else
			{
				result = await Driver.Prosthesis.MyoPlusMaster.Classifier.LoadAsync();
			}

			if (result.ResultType == TaskResultType.Success)
			{
				// Cleared only for this reinitialization so the check in InitializeDriverAsync
				// does not load the stored classifier over the one just loaded. It is restored to
				// true right after.
				this.disableStandardClassifier = false;
				await InitializeDriverAsync(null);
				this.disableStandardClassifier = true;
				this.RaiseClassifierUpdated();
			}

			return false;
		}

		public async Task<bool> SetAmputationSideAndDefaultMotionMappingAsync(AmputationSide amputationSide, bool mappingIsPermanent)
		{
			// Nothing is written when the side already matches. The mapping is written only after
			// the side write succeeds.
			if (amputationSide == Driver.Prosthesis.AmputationSide)
			{
				return false;
			}

			TaskResult sideResult = await this.Driver.Prosthesis.SetAmputationSideAndUpdateTransparentMemoryAsync(amputationSide);
			if (sideResult.ResultType != TaskResultType.Success)
			{
				return false;
			}

			// The first argument is true only for a left side.
			TaskResult mappingResult = await this.Driver.Prosthesis.MyoPlusMaster.Classifier.MotionMapping.WriteDefaultMappingAsync(amputationSide == AmputationSide.Left, true, mappingIsPermanent);

			return mappingResult.ResultType == TaskResultType.Success;
		}
		#endregion Properties

		public MyonicDeviceService(IDispatcherService dispatcherService, IObDeviceDbService databaseService,
			IUserManagementService userManagementService, ITrace trace, IOBDialogService dialogService, IDeviceDataHelperService deviceDataHelperService, IBluetoothManager bluetoothManager, ISystemService systemService, IBluetoothAdapterService bluetoothAdapterService, IAppLifeCycleService appLifeCycleService)
			: base(appLifeCycleService, dispatcherService, databaseService, bluetoothManager, bluetoothAdapterService, trace)
		{
			this.dispatcherService = dispatcherService;
			this.userManagementService = userManagementService;
			this.trace = trace;
			this.dialogService = dialogService;
			this.deviceDataHelperService = deviceDataHelperService;
			this.systemService = systemService;

		}

		/// <summary>
		/// Uses the master's proportion when it is positive, e.g. 64 gives 0.5. Otherwise it uses
		/// the largest normalized signal clamped to 0..1.
		/// </summary>
		public float CurrentContraction
			=> this.Driver.Prosthesis.MyoPlusMaster.CurrentProportion > 0 ? this.Driver.Prosthesis.MyoPlusMaster.CurrentProportion / 128f : Math.Max(0, Math.Min(this.Signals.Max(), 1));

		public event ClassifierUpdatedEventHandler ClassifierUpdated;

		#region Functions

		private void SwitchMovementTemplateFilter(int id)
		{
			// Null entries mark slots without a trained class and stay null; only true and false
			// entries are flipped. The id indexes OverlaySelection directly.
			if (OverlaySelection[id].HasValue)
			{
				OverlaySelection[id] = !OverlaySelection[id];
			}
		}

		/// <summary>
		/// Looks up the class whose Id equals id and toggles its enabled state on the device.
		/// Returns false when no such class exists or the device call fails.
		/// </summary>
		private async Task<bool> SwitchMovement(int id)
		{
			//Define task result
			TaskResult result;

			//Get Class with ID id
			ClassifierClass movement = Driver.Prosthesis.MyoPlusMaster.Classifier.ClassifierClasses.FirstOrDefault(x => (int)x.Id == id);


			//If a proper class is found, send command
			if (movement != null)
			{
				if (movement.Enabled)
				{
					result = await movement.DisableAsync();

				}
				else
				{
					result = await movement.EnableAsync();
				}
				if (result.ResultType == TaskResultType.Success)
				{
					return true;
				}
			}

			return false;
		}

		public async Task<bool> SwitchMovementStateAsync(int id)
		{
			var result = await SwitchMovement(id);
			if (result)
			{
				// The plot selection is flipped only after the device accepted the change, which
				// keeps OverlaySelection in step with each class's Enabled state.
				SwitchMovementTemplateFilter(id);
			}
			return result;
		}

		/// <summary>
		/// Iterates all Basic and User records and gives back the result
		/// </summary>
		/// <returns>All Basic (currently enums) and User records.</returns>
		public IEnumerable<Recording> GetIdsOfAllUserAndBasicRecordings()
		{
			// Groups the basic-set recordings and takes only each group's non-null
			// ActiveRecording. User recordings come first in the result.
			var basicSets = BasicSets.FromRecordings(Driver.Prosthesis.MyoPlusMaster.BasicSet.Recordings);
			var userSets = Driver.Prosthesis.MyoPlusMaster.UserSet.Recordings;

			var recordings = from rwb in basicSets.AllRecordings
							 where rwb.ActiveRecording != null
							 select rwb.ActiveRecording;
			return userSets.Concat(recordings);
		}

		/// <summary>
		/// Checks, if the prosthesis is already defined by messuring data. This is e.g. sampled by doing basic and user sets discovery files.
		/// </summary>
		/// <returns></returns>
		public async Task<bool> ProsthesisIsAlreadyDefinedAsync()
		{
			if (!this.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.CustomInformation.ProsthesisIsConfigured)
			{
				// When the flag is unset but the basic set is complete, the flag is set and
				// written to the transparent memory. True is returned after the write.
				if (this.Driver.Prosthesis.MyoPlusMaster.BasicSet.IsCompleted)
				{
					this.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.CustomInformation.ProsthesisIsConfigured = true;
					await this.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.CustomInformation.WriteAsync();
					return true;
				}

				return false;
			}
			return true;
		}

		public bool CalibrationWasStarted { get; private set; } = false;

		/// <summary>
		/// Stops dumping and awaits the end of the dump.
		/// </summary>
		private async void StopDumpAndWait()
		{
			await this.Driver.StopDumpingAsync();
			await Task.Delay(100);
		}

		private void RaiseClassifierUpdated()
		{
			this.ClassifierUpdated?.Invoke(this, EventArgs.Empty);
		}

		protected override async Task<bool> InitializeDriverAsync(ObDevice device)
		{
			// Subscribes before the driver initializes. A failed initialization returns false
			// before any classifier or overlay steps run.
			Driver.Prosthesis.MyoPlusMaster.MyoSignalsReceived += MyoPlusMaster_OnMyoSignalsReceived;
			if (!await this.Driver.InitializeAsync())
			{
				return false;
			}

			// The stored classifier is loaded instead. That call reinitializes through this method
			// with the flag cleared, which performs the remaining steps, so this call returns
			// here.
			if (this.Driver.Prosthesis.MyoPlusMaster.IsStandardClassifierActive && this.disableStandardClassifier)
			{
				await this.EnableStandardClassifierAsync(false);
				return true;
			}

			// Recordings are reconciled first so that the templates, selection and saved device
			// data reflect the cleaned-up classifier.
			await this.DoClassifierGarbageCollection();

			this.WriteElectrodePatternTemplateToOverlay();
			this.ActivateOverlaysForTrainedClassifications();
			await this.deviceDataHelperService.RetrieveAndSaveDeviceDataAsync(this);

			return true;
		}


		/// <summary>
		/// Runs only with a completed basic set. It compares the sorted recording ids held in
		/// transparent memory with those on the master. Equal lists do nothing. For example, TM
		/// {1,4} with master {1,2} has 4 missing, so the classifier is rebuilt. TM {1,2} with
		/// master {1,2,3} deletes recording 3.
		/// </summary>
		private async Task DoClassifierGarbageCollection()
		{
			var prosthesis = this.Driver.Prosthesis.MyoPlusMaster;
			if (prosthesis?.BasicSet == null || !prosthesis.BasicSet.IsCompleted)
			{
				return;
			}

			List<int> recordingsStoredInTransparentMem = prosthesis.TransparentMemory.RecentlyUsedRecordingIds.UsedRecordingIds
				.OrderBy(x => x)
				.ToList();
			List<int> recordingsInMaster = prosthesis.BasicSet.Recordings
			   .Concat(prosthesis.UserSet.Recordings)
			   .Select(x => x.Id)
			   .OrderBy(x => x)
			   .ToList();

			// Both lists are sorted first because SequenceEqual compares by position; duplicate
			// ids make the lists differ.
			if (recordingsStoredInTransparentMem.SequenceEqual(recordingsInMaster))
			{
				return;
			}

			// Ids listed in transparent memory but absent on the master take priority: the
			// classifier is rebuilt and nothing is deleted.
			if (recordingsStoredInTransparentMem.Except(recordingsInMaster).Any())
			{
				await this.UpdateClassifierAsync();
				Analytics.TrackEvent($"Updating classifier due to missing record, although transparent memory lists it. IDs in Master:{string.Join(",", recordingsInMaster)}  IDs in TM:{string.Join(",", recordingsStoredInTransparentMem)}");
				return;
			}

			List<int> recordIdsToDelete = recordingsInMaster.Except(recordingsStoredInTransparentMem).ToList();
			if (recordIdsToDelete.Any())
			{
				List<Recording> recordings = prosthesis.BasicSet.Recordings
					.Concat(prosthesis.UserSet.Recordings)
					.Where(x => recordIdsToDelete.Contains(x.Id))
					.ToList();

				await this.DeleteUnusedRecordings(recordings);
				Analytics.TrackEvent(
					$"Delete recordings due to mismatch in TM. IDs in Master:{string.Join(",", recordingsInMaster)}  IDs in TM:{string.Join(",", recordingsStoredInTransparentMem)}");
			}
		}

		/// <summary>
		/// Sums the inputs and tracks their maximum. With NormScale 0.2, {2, 1} (sum 3) becomes {1,
		/// 0.5}, while {0.1, 0.05} (sum 0.15) becomes {0.08, 0.04}, scaled by 0.8 and capped at 1.
		/// Empty input returns an empty array.
		/// </summary>
		public float[] NormalizeCurve(float[] inVec)
		{
			float meanElectrodeValuesSum = 0;
			var normalizedSignals = new float[inVec.Length];
			float max = float.MinValue;

			for (var ids = 0; ids < inVec.Length; ids++)
			{
				meanElectrodeValuesSum += inVec[ids];
				max = max < inVec[ids] ? inVec[ids] : max;
			}

			if (meanElectrodeValuesSum > this.NormScale)
			{
				for (var ids = 0; ids < inVec.Length; ids++)
				{
					normalizedSignals[ids] = inVec[ids] / max;
				}
			}
			else
			{
				for (var ids = 0; ids < inVec.Length; ids++)
				{
					normalizedSignals[ids] = Math.Min((inVec[ids] / 5f) * 4f, 1);
				}
			}

			return normalizedSignals;
		}

		/// <summary>
		/// Holds the times from the last queued frame; frames that repeat both times are not queued
		/// again.
		/// </summary>
		private TimeSpan LastRemainingPrepTime { get; set; }
		private TimeSpan LastRemainingRecTime { get; set; }

		/// <summary>
		/// Decodes input channels
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="myoSignals">The myo signals.</param>
		/// <param name="remainingRecordingTime">The remaining recording time.</param>
		/// <param name="remainingPreparationTime">The remaining preparation time.</param>
		/// <param name="electrodeSignalNoiseMask">The electrode signal noise mask.</param>
		/// <param name="activeElectrodes">The active electrodes.</param>
		/// <param name="remainingClassesToRecord"></param>
		private void MyoPlusMaster_OnMyoSignalsReceived(object sender, float[] myoSignals, TimeSpan remainingRecordingTime, TimeSpan remainingPreparationTime, byte electrodeSignalNoiseMask, byte activeElectrodes, byte remainingClassesToRecord)
		{
			// Replaces Signals with a new array on each frame rather than writing into the old
			// one.
			this.Signals = NormalizeCurve(myoSignals);

			if (this.CalibrationWasStarted && remainingRecordingTime.TotalSeconds > 0)
			{
				if (this.LastRemainingPrepTime != remainingPreparationTime ||
					this.LastRemainingRecTime != remainingRecordingTime)
				{
					// Is true only when both times grew since the last queued frame, e.g. from (0
					// s, 0 s) to (3 s, 5 s). During a countdown it is false.
					bool isRecording = this.LastRemainingPrepTime < remainingPreparationTime &&
									   this.LastRemainingRecTime < remainingRecordingTime;

					this.LastRemainingPrepTime = remainingPreparationTime;
					this.LastRemainingRecTime = remainingRecordingTime;

					// Dividing TotalMilliseconds by 100 and casting gives tenths of a second, so
					// 2.35 s becomes 23. A timeout of 0 keeps the add from blocking the signal
					// thread.
					if (this.remainingTimesCancellationTokenSource != null)
					{
						try
						{
							// List content: 0 - prep time, 1 - rec time, 2 - state
							this.remainingTimes.TryAdd(
								new[]
								{
									(uint)(remainingPreparationTime.TotalMilliseconds / 100),
									(uint)(remainingRecordingTime.TotalMilliseconds / 100),
									(uint)(isRecording ? 1 : 0),
								},
								0,
								this.remainingTimesCancellationTokenSource.Token);
						}
						catch (InvalidOperationException e)
						{
							// Logs the failure and marks the queue as complete for adding.
							Analytics.TrackEvent($"DeviceDriver_SignalsReceived {e.Message}");
							Crashes.TrackError(e);
							this.remainingTimes.CompleteAdding();
						}
					}
				}
			}

			// Decoded from the frame's bit mask, replacing any value set through
			// SetNumberOfElectrodes. The attached count comes from the driver and goes through the
			// change-detecting setter.
			this.NumberOfElectrodes = this.DecodeActiveInputs(activeElectrodes);
			this.NumberOfAttachedElectrodes = this.Driver.Prosthesis.MyoPlusMaster.NumberOfElectrodes;
		}


		public async Task<TaskResult> UpdateClassifierAsync(IEnumerable<Recording> recordings = null)
		{
			// Null means all user recordings plus the active basic-set recordings.
			if (recordings == null)
			{
				recordings = GetIdsOfAllUserAndBasicRecordings();
			}

			TaskResult result;
			// A completed basic set builds, stores and cleans up through CreateFinalSetAsync;
			// otherwise the classifier is only built.
			if (this.Driver.Prosthesis.MyoPlusMaster.BasicSet.IsCompleted)
			{
				result = await this.CreateFinalSetAsync(recordings);
				this.trace.LogInfo($"[>>Finishing<<]CreateFinalSetAsync-Result = {result.ResultType}");
			}
			else
			{
				result = await this.CreateClassifierAsync(recordings);
				this.trace.LogInfo($"[>>Finishing<<]CreateTestSetAsync-Result = {result.ResultType}");
			}

			return result;
		}

		public async Task<TaskResult> CreateFinalSetAsync(IEnumerable<Recording> recordings)
		{
			// The input is materialized once because it is used both to build the classifier and
			// to choose which basic-set recordings to delete.
			List<Recording> recordingList = recordings.ToList();

			TaskResult result = await this.CreateClassifierAsync(recordingList, true);
			if (!result.IsSuccess)
			{
				return result;
			}

			result = await this.Driver.Prosthesis.MyoPlusMaster.Classifier.StoreAsync();
			if (!result.IsSuccess)
			{
				return result;
			}

			// Only after the classifier is stored are basic-set recordings not in the list deleted
			// from the master.
			var recordsToDelete = this.Driver.Prosthesis.MyoPlusMaster.BasicSet.Recordings.Except(recordingList).ToList();
			await DeleteUnusedRecordings(recordsToDelete);
			
			// In OT mode the user, time, app name and build are written to system information, and
			// that write's result becomes the return value.
			if (this.userManagementService.IsOtMode)
			{
				this.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.SystemInformation.OtName = this.userManagementService.CurrentUserName;
				this.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.SystemInformation.Timestamp = DateTime.Now;
				this.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.SystemInformation.AppName = this.systemService.ApplicationName;
				this.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.SystemInformation.Version = this.systemService.BuildVersion;
				result = await this.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.SystemInformation.WriteAsync();
			}

			return result;
		}

		/// <summary>
		/// Each step runs only if the previous one succeeded, and the first failing result is
		/// returned. Templates must be read before they are copied to the overlays.
		/// ClassifierUpdated fires only after the mapping write succeeds.
		/// </summary>
		public async Task<TaskResult> CreateClassifierAsync(IEnumerable<Recording> recordings, bool isStoredClassifier = false)
		{
			TaskResult result = await this.Driver.Prosthesis.MyoPlusMaster.Classifier.BuildClassifierAsync(recordings, isStoredClassifier);
			if (result.ResultType != TaskResultType.Success)
			{
				return result;
			}

			result = await this.Driver.Prosthesis.MyoPlusMaster.Classifier.ReadTrainedClassificationsAsync();
			if (result.ResultType != TaskResultType.Success)
			{
				return result;
			}

			foreach (var classifierClass in this.Driver.Prosthesis.MyoPlusMaster.Classifier.ClassifierClasses)
			{
				result = await classifierClass.ReadElectrodePatternTemplateAsync();
				if (result.ResultType != TaskResultType.Success)
				{
					return result;
				}
			}

			WriteElectrodePatternTemplateToOverlay();
			result = await this.Driver.Prosthesis.MyoPlusMaster.Classifier.MotionMapping.WriteDefaultMappingAsync(
						 Driver.Prosthesis.AmputationSide == AmputationSide.Left, true, true);
			if (result.ResultType != TaskResultType.Success)
			{
				return result;
			}

			this.ActivateOverlaysForTrainedClassifications();
			this.RaiseClassifierUpdated();

			return result;
		}

		private async Task DeleteUnusedRecordings(List<Recording> recordsToDelete)
		{
			// Deletes one id per device call, so a failure is recorded for that recording and the
			// loop continues with the rest. The local BasicSet entry is removed only after a
			// successful delete.
			foreach (Recording recording in recordsToDelete)
			{
				TaskResult result = await this.Driver.Prosthesis.MyoPlusMaster
					.DeleteRecordingsAsync(new List<int> { recording.Id });
				if (result.IsSuccess)
				{
					this.Driver.Prosthesis.MyoPlusMaster.BasicSet.RemoveRecording(recording);
				}
				else
				{
					Crashes.TrackError(
						new Exception($"Deleting Record failed while creating classifier - record ID {recording.Id}"));
				}
			}
		}

		private void WriteElectrodePatternTemplateToOverlay()
		{
			foreach (ClassifierClass classifierClass in this.Driver.Prosthesis.MyoPlusMaster.Classifier.ClassifierClasses)
			{
				// The class Id indexes Overlays, which has 13 slots. The slot's array is replaced,
				// so its length follows the template's.
				this.Overlays[(int)classifierClass.Id] = classifierClass.PatternTemplate.MeanElectrodeValues.ToArray();
			}
		}

		private void ActivateOverlaysForTrainedClassifications()
		{
			// Covers slots 2..12. With the standard classifier active every slot is true.
			// Otherwise a slot takes its class's Enabled state, or null when no class has that Id,
			// which makes it untoggleable and hidden.
			for (byte classificationId = 2; classificationId < OverlaySelection.Length; classificationId++)
			{
				if (!Driver.Prosthesis.MyoPlusMaster.IsStandardClassifierActive)
				{
					if (Driver.Prosthesis.MyoPlusMaster.Classifier.ClassifierClasses.Any(x => (int)x.Id == classificationId))
					{
						var sampleClass = Driver.Prosthesis.MyoPlusMaster.Classifier.ClassifierClasses.FirstOrDefault(x => (int)x.Id == classificationId);
						this.OverlaySelection[classificationId] = (sampleClass).Enabled;
					}
					else
					{
						OverlaySelection[classificationId] = null;
					}
				}
				else
				{
					OverlaySelection[classificationId] = true;
				}
			}
		}

		/// <summary>
		/// Decodes the active inputs byte stream to active electrode count.
		/// One bit indicates on channel.
		/// </summary>
		/// <param name="activeInputs">The active inputs.</param>
		/// <returns></returns>
		private byte DecodeActiveInputs(byte activeInputs)
		{
			// Bit i-1 of the mask sets electrode i, so 0b00001011 flags electrodes 1, 2 and 4. An
			// exception while adding, or an error reported by the channels, returns 8.
			var channels = new ElectrodeInputChannels();

			var bit = 0x01;
			for (var i = 1; i <= 8; i++)
			{
				try
				{
					channels.Add(new Electrode(i, (activeInputs & bit) != 0));
				}
				catch (Exception)
				{
					return 8;
				}

				bit <<= 1;
			}

			if (channels.HasError)
			{
				return 8;
			}

			return (byte)channels.NumberOfActiveChannels;
		}
		#endregion Functions


		public event NumbersOfActiveElectrodesChangedEventHandler NumbersOfActiveElectrodesChanged;

		/// <summary>
		/// Called by the NumberOfAttachedElectrodes setter with the new count.
		/// </summary>
		protected virtual void OnNumbersOfActiveElectrodesChanged(int numberOfActiveElectrodes)
		{
			this.NumbersOfActiveElectrodesChanged?.Invoke(this, numberOfActiveElectrodes);
		}

		/// <summary>
		/// Exposes the base class's driver through the interface, which
		/// SecurityUserLoginManagementService reads.
		/// </summary>
		BrivaNex.BrivaNex IMyonicDeviceService.Driver => base.Driver;
	}
}
