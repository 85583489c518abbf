/*
 * Uploads locally stored device data logs of the current user to a web service, marks each
 * uploaded log as synchronized and records when a loop pass last succeeded. App start and resume
 * (re)start a background loop and sleep stops it; the loop runs a pass, then waits SyncLoopDelay
 * milliseconds or until the wait is cut short. One token source ends the loop, the other only ends
 * the current wait, and a semaphore keeps loop passes and OneTimeSynchronization from overlapping.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using WelmeVel.Api.AuthService;
using WelmeVel.Api.DeviceDataModels;
using WelmeVel.Api.DeviceDataService;
using WelmeVel.Core.Entities;
using WelmeVel.Core.Services.Interfaces;
using Newtonsoft.Json;
using OBApiClients.ConsentService;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Trace;
using MELTAZA.LANLEBEX.StandardControls.Localization;
using MELTAZA.LANLEBEX.Storage.Core;

namespace WelmeVel.Core.Services
{
  public class WebSyncService : IWebSyncService
  {
    private const string LAST_SYNC_DATABASE_KEY = "LastSyncDate";
    private readonly IAuthService authService;
    private readonly IStorageService storageService;
    private readonly IConsentApiClient consentApiClient;
    private readonly IDeviceDataService deviceDataHelperService;
    private readonly ILocalize localizer;
    private readonly ITrace traceService;

    private Setting lastSyncDateSetting;

    /// <summary>
    /// Cancelling this source ends only the current Task.Delay in the loop; the loop creates a new
    /// one before its next wait whenever it is null.
    /// </summary>
    private CancellationTokenSource syncDelayCancellationTokenSource;
    private CancellationTokenSource syncronisationCancellationTokenSource;
    /// <summary>
    /// Only one SyncLogs pass may run at a time, so a pass waits for any pass still running.
    /// </summary>
    private readonly SemaphoreSlim syncLogsLock = new SemaphoreSlim(1, 1);

    /*
     * The delay between two attempts of syncing in loop mode
     */
    public int SyncLoopDelay { get; set; } = 10000;

    public WebSyncService(IAppLifeCycleService appLifeCycleService,
      IStorageService storageService,
      IAuthService authService,
      IDeviceDataService deviceDataHelperService,
      ITrace traceService,
      IConsentApiClient consentApiClient,
      ILocalize localizer)
    {
      this.storageService = storageService;
      this.authService = authService;
      this.deviceDataHelperService = deviceDataHelperService;
      this.traceService = traceService;
      this.consentApiClient = consentApiClient;
      this.localizer = localizer;
      appLifeCycleService.AppEnteringModeResume += AppLifeCycleServiceOnAppEnteringModeResume;
      appLifeCycleService.AppEnteringModeStart += AppLifeCycleServiceOnAppEnteringModeStart;
      appLifeCycleService.AppEnteringModeSleep += AppLifeCycleServiceOnAppEnteringModeSleep;
    }

    public event EventHandler WebSyncSuccess;
    public bool IsSyncRunning { get; private set; }
    public DateTime LatestSyncDate { get; private set; }

    /// <summary>
    /// Cancels only the wait, so a waiting loop starts its next pass at once. A call made while a
    /// pass runs just clears the source, so the loop creates a fresh one and still waits the full
    /// delay afterwards.
    /// </summary>
    public void TriggerSynchronization()
    {
      syncDelayCancellationTokenSource?.Cancel();
      syncDelayCancellationTokenSource?.Dispose();
      syncDelayCancellationTokenSource = null;
    }

    /// <summary>
    /// The loop is cancelled first so this pass runs alone, and the finally block restarts the loop
    /// whether the pass succeeded or threw; the pass result is discarded, so LatestSyncDate is not
    /// updated here.
    /// </summary>
    public async Task OneTimeSynchronization()
    {
      try
      {
        CancelSynchronizationLoop();
        await SyncLogs();
      }
      catch (Exception x)
      {
        traceService.LogInfo(x.Message);
      }
      finally
      {
        DetachSynchronizationLoop();
      }
    }

    protected virtual void OnWebSyncSuccess()
    {
      WebSyncSuccess?.Invoke(this, EventArgs.Empty);
    }

    private void AppLifeCycleServiceOnAppEnteringModeResume(object sender, EventArgs eventArgs)
    {
      DetachSynchronizationLoop();
    }

    private void AppLifeCycleServiceOnAppEnteringModeSleep(object sender, EventArgs eventArgs)
    {
      CancelSynchronizationLoop();
    }

    /// <summary>
    /// The stored value is written with the round-trip "O" format, which ParseExact needs to read
    /// it back; the loop starts only after this read so a later success updates the loaded row.
    /// </summary>
    private async void AppLifeCycleServiceOnAppEnteringModeStart(object sender, EventArgs eventArgs)
    {
      lastSyncDateSetting =
        await storageService.ReadFromDatabaseAsync<Setting>(_ => _.Key == LAST_SYNC_DATABASE_KEY);

      if (lastSyncDateSetting != null)
      {
        LatestSyncDate = DateTime.ParseExact(lastSyncDateSetting.Value, "O",
          System.Globalization.CultureInfo.InvariantCulture);
      }

      DetachSynchronizationLoop();
    }

    private void CancelSynchronizationLoop()
    {
      syncronisationCancellationTokenSource?.Cancel();
      syncronisationCancellationTokenSource?.Dispose();
      syncronisationCancellationTokenSource = null;

      syncDelayCancellationTokenSource?.Cancel();
      syncDelayCancellationTokenSource?.Dispose();
      syncDelayCancellationTokenSource = null;
    }

    /// <summary>
    /// Any running loop is cancelled before a new token source is made, so at most one loop holds a
    /// live token. Being async void, this cannot hand errors to a caller, so they are reported to
    /// App Center Crashes with a tag.
    /// </summary>
    private async void DetachSynchronizationLoop()
    {
      try
      {
        CancelSynchronizationLoop();

        syncronisationCancellationTokenSource = new CancellationTokenSource();

        await SyncronisationLoop(syncronisationCancellationTokenSource.Token);
      }
      catch (Exception ex)
      {
        Microsoft.AppCenter.Crashes.Crashes.TrackError(ex,
          new Dictionary<string, string>
          {
            { "async-void", nameof(WebSyncService) }
          });
      }
    }

    private async Task<WebSyncResult> SyncLogs()
    {
      // The finally block releases the semaphore, so every early return and caught exception frees
      // it for the next waiting pass.
      await syncLogsLock.WaitAsync();
      try
      {
        var currentUserid = await authService.GetCurrentUserId();
        // get unsynchronized logs
        var unsyncronisedDataLogs =
          (List<LocalDeviceData>)await storageService.ReadAllFromDatabaseAsync<LocalDeviceData>(x =>
            x.IsSynchronized == false && x.UserId == currentUserid);

        var syncronizedAnyData = false;

        // Check if user has the Myo+ consent. If yes we do upload the data.
        if (unsyncronisedDataLogs.Count > 0)
        {
          var consentResult = await consentApiClient.GetAgreementContentsForUserAsync(
            currentUserid,
            localizer.Language,
            "CA_MYO_PLUS");

          // A failed request or any returned agreement content ends the pass with
          // ConsentNotAccepted before any upload; with no pending logs the consent service is not
          // called.
          if (consentResult.IsSuccessStatusCode == false || consentResult.Content.Count > 0)
          {
            return WebSyncResult.ConsentNotAccepted;
          }
        }

        foreach (var log in unsyncronisedDataLogs)
        {
          // Login is checked before each upload, so a session lost partway returns LoginFailed
          // while logs already uploaded stay marked.
          if (!await authService.CheckIsLoggedIn())
          {
            return WebSyncResult.LoginFailed;
          }

          var deserializedLog = JsonConvert.DeserializeObject<DeviceDataModel>(log.Data);
          var synced = await deviceDataHelperService.CreateDeviceDataAsync(deserializedLog);

          // A log whose upload returns false stays unsynchronized for a later pass; if every
          // upload fails the result is NothingToSync, not Failed.
          if (synced)
          {
            syncronizedAnyData = true;
            log.IsSynchronized = true;
            await storageService.WriteToDatabaseAsync(log);
          }
        }

        return syncronizedAnyData ? WebSyncResult.Success : WebSyncResult.NothingToSync;
      }
      catch (Exception ex)
      {
        traceService.LogInfo(ex.Message);
        return WebSyncResult.Failed;
      }
      finally
      {
        syncLogsLock.Release();
      }
    }

    private Task SyncronisationLoop(CancellationToken token)
    {
      return Task.Run(async () =>
        {
          IsSyncRunning = true;
          try
          {
            while (!token.IsCancellationRequested)
            {
              var syncronisationResult = await SyncLogs();
              // Checked after the pass so a loop cancelled while SyncLogs ran neither records a
              // success nor waits again; the exception it throws is logged below.
              token.ThrowIfCancellationRequested();

              if (syncronisationResult == WebSyncResult.Success)
              {
                LatestSyncDate = DateTime.Now;
                var syncDateString =
                  LatestSyncDate.ToString("O", System.Globalization.CultureInfo.InvariantCulture);

                if (lastSyncDateSetting != null)
                {
                  lastSyncDateSetting.Value = syncDateString;
                  await storageService.WriteToDatabaseAsync(lastSyncDateSetting);
                }
                else
                {
                  await storageService.WriteToDatabaseAsync(
                    new Setting { Key = LAST_SYNC_DATABASE_KEY, Value = syncDateString });
                  // Re-reading after the first write keeps lastSyncDateSetting pointing at the
                  // stored row, so later successes update it instead of adding rows.
                  lastSyncDateSetting = await storageService.ReadFromDatabaseAsync<Setting>(
                    _ => _.Key == LAST_SYNC_DATABASE_KEY);
                }
                OnWebSyncSuccess();
              }
              else
              {
                traceService.LogInfo("Didn't synchronize log: " + syncronisationResult);
              }

              if (syncDelayCancellationTokenSource == null)
              {
                syncDelayCancellationTokenSource = new CancellationTokenSource();
              }

              try
              {
                // A cancelled or disposed delay source ends the wait early; the exception is
                // swallowed and the while condition decides whether another pass runs.
                await Task.Delay(SyncLoopDelay, syncDelayCancellationTokenSource.Token);
              }
              catch (Exception)
              {
                // ignored, it's only to stop delay
              }
            }
          }

          catch (TaskCanceledException ex)
          {
            traceService.LogInfo(ex.Message);
          }
          catch (Exception ex)
          {
            traceService.LogInfo(ex.Message);
          }

          // Reached after either catch as well as a normal exit, so IsSyncRunning returns to false
          // however the loop ends.
          IsSyncRunning = false;
        },
        token);
    }

    /// <summary>
    /// Only Success makes the loop store a date and raise WebSyncSuccess; every other value is just
    /// logged.
    /// </summary>
    private enum WebSyncResult
    {
      LoginFailed,
      NothingToSync,
      Failed,
      ConsentNotAccepted,
      Success
    }
  }
}
