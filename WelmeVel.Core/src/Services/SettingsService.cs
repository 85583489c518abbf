/*
 * Keeps app settings in memory and persists them as key/value Setting rows through the storage
 * service. LoadSettingsAsync must run first: it reads each key, creates rows holding defaults for
 * the keys that have one, and fills the backing fields directly. Property setters then update a
 * field and queue its string form under its storage key. Nothing reaches storage until
 * SaveChangesAsync writes the queue. Changing the feature flag also raises
 * MyEvvodorFeatureEnabled.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using WelmeVel.Core.Entities;
using WelmeVel.Core.Services.Interfaces;
using MELTAZA.LANLEBEX.Storage.Core;

namespace WelmeVel.Core.Services
{
    public class SettingsService : ISettingsService
    {
        private readonly IStorageService storageService;
        
        /// <summary>
        /// Pending writes keyed by storage key, with one entry per key holding the string form of
        /// the latest value set.
        /// </summary>
        private readonly Dictionary<string, string> dirtyProperties;
        private bool appFirstStart;
        private DateTime appLastStartDate;
        
        private bool cpFeaturesActive;
        private bool eulaAccepted;
        private int loggedInStartUpCounter;
        private int myEvvodorReminderCounter;
        private string selectedCountryCode;

        private const int MY_EVVODOR_REMINDER_MAX_COUNTER = 5;
        /// <summary>
        /// Reminder interval in days for each counter value, read at index counter - 1: counter 1
        /// gives 0 and counter 4 gives 9. Its five entries match the max counter of 5.
        /// </summary>
        private static readonly List<int> myEvvodorReminderDays = new List<int>() {0, 1, 3, 9, 27};
        private bool myEvvodorReminderDisabled;

        public SettingsService(IStorageService storageService)
        {
            this.storageService = storageService;
            dirtyProperties = new Dictionary<string, string>();
        }

        public event EventHandler<bool> MyEvvodorFeatureEnabled;

        /// <summary>
        /// Writes each queued key through SaveSettingAsync, then empties the queue. If a write
        /// throws, Clear is not reached, so every entry stays queued for the next call.
        /// </summary>
        public async Task SaveChangesAsync()
        {
            foreach (var item in dirtyProperties)
            {
                await SaveSettingAsync(item.Key, item.Value);
            }

            dirtyProperties.Clear();
        }

        public string SelectedCountryCode
        {
            get => selectedCountryCode;
            set
            {
                selectedCountryCode = value;
                AddDirtyProperty("COUNTRYKEY", value);
            }
        }

        public int LoggedInStartUpCounter
        {
            get => loggedInStartUpCounter;
            set
            {
                loggedInStartUpCounter = value;
                AddDirtyProperty("LOGGED_IN_STARTUP_COUNTER", value.ToString());
            }
        }

        public int MyEvvodorReminderMaxCounter => MY_EVVODOR_REMINDER_MAX_COUNTER;
        /// <summary>
        /// Valid only while the counter is 1 to 5; any other value makes the list indexer throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public int MyEvvodorReminderDays => myEvvodorReminderDays[this.myEvvodorReminderCounter - 1];

        /// <summary>
        /// Assigns fields rather than properties, so loading queues no dirty entries and raises no
        /// event. Keys read with a default are created in storage with that default when absent.
        /// </summary>
        public async Task LoadSettingsAsync()
        {
            var countryCodeSetting = await GetSetting("COUNTRYKEY");
            // No default is passed, so a missing key leaves the code null and creates no row.
            selectedCountryCode = countryCodeSetting?.Value;

            var eulaAcceptedSetting = await GetSetting("TERMS_OF_USE_KEY", "false");
            // On a failed parse TryParse leaves eulaAccepted false, and that false is written back
            // at once, replacing the unreadable stored value.
            if (!bool.TryParse(eulaAcceptedSetting.Value, out eulaAccepted))
            {
                await SaveSettingAsync("TERMS_OF_USE_KEY", EulaAccepted.ToString());
            }

            var loggedInCounter = await GetSetting("LOGGED_IN_STARTUP_COUNTER", "0");
            if (!int.TryParse(loggedInCounter.Value, out this.loggedInStartUpCounter))
                this.loggedInStartUpCounter = 0;

            var myEvvodorFeaturesSetting = await GetSetting("MYEVVODOR_FEATURES_KEY", "false");
            if (!bool.TryParse(myEvvodorFeaturesSetting.Value, out this.cpFeaturesActive))
                this.cpFeaturesActive = false;

            // A missing counter is stored as 1, the first reminder step; an unparsable one becomes
            // 0 in memory only.
            var myEvvodorReminderConterSetting = await GetSetting("MY_OB_REMINDER_COUNTER_KEY", "1");
            if (!int.TryParse(myEvvodorReminderConterSetting.Value, out this.myEvvodorReminderCounter))
                this.myEvvodorReminderCounter = 0;
            
            // Dates are stored in the round-trip "O" format with invariant culture, matching the
            // AppLastStartDate setter, and a stored value in any other format makes ParseExact
            // throw FormatException. A missing key falls back to the current time without writing
            // a row.
            var appLastStartDateSetting = await GetSetting("APP_LAST_START_DATE_KEY");
            if (appLastStartDateSetting != null)
                this.appLastStartDate =
                    DateTime.ParseExact(appLastStartDateSetting.Value, "O", CultureInfo.InvariantCulture);
            else
                this.appLastStartDate = DateTime.Now;

            var appFirstStartSetting = await GetSetting("APP_FIRST_START_KEY", "true");
            if (!bool.TryParse(appFirstStartSetting.Value, out appFirstStart))
                appFirstStart = true;

            var myEvvodorReminderDisabled = await GetSetting("MY_OB_REMINDER_DISABLED", "false");
            if (!bool.TryParse(myEvvodorReminderDisabled.Value, out this.myEvvodorReminderDisabled))
                this.myEvvodorReminderDisabled = false;
        }

        public bool MyEvvodorFeaturesActive
        {
            get => cpFeaturesActive;
            set
            {
                cpFeaturesActive = value;
                AddDirtyProperty("MYEVVODOR_FEATURES_KEY", value.ToString());
                // Raises the event on every assignment, even when the value is unchanged, and
                // before SaveChangesAsync has persisted it.
                OnMyEvvodorFeatureEnabled(value);
            }
        }

        public int MyEvvodorReminderCounter
        {
            get => myEvvodorReminderCounter;
            set
            {
                myEvvodorReminderCounter = value;
                AddDirtyProperty("MY_OB_REMINDER_COUNTER_KEY", value.ToString());
            }
        }

        public bool MyEvvodorReminderDisabled
        {
            get => myEvvodorReminderDisabled;
            set
            {
                myEvvodorReminderDisabled = value;
                AddDirtyProperty("MY_OB_REMINDER_DISABLED", value.ToString());
            }
        }

        public bool EulaAccepted
        {
            get => eulaAccepted;
            set
            {
                eulaAccepted = value;
                AddDirtyProperty("TERMS_OF_USE_KEY", value.ToString());
            }
        }

        public DateTime AppLastStartDate
        {
            get => appLastStartDate;
            set
            {
                appLastStartDate = value;
                AddDirtyProperty("APP_LAST_START_DATE_KEY", value.ToString("O", CultureInfo.InvariantCulture));
            }
        }

        public bool AppFirstStart
        {
            get => appFirstStart;
            set
            {
                appFirstStart = value;
                AddDirtyProperty("APP_FIRST_START_KEY", value.ToString());
            }
        }

        /// <summary>
        /// Replaces the pending value when the key is already queued, so only the latest assignment
        /// before SaveChangesAsync gets saved.
        /// </summary>
        private void AddDirtyProperty(string key, string value)
        {
            if (dirtyProperties.ContainsKey(key))
            {
                dirtyProperties[key] = value;
            }
            else
                dirtyProperties.Add(key, value);
        }

        /// <summary>
        /// Returns the stored row when one exists. Otherwise it returns null if no default was
        /// given, or inserts a new row holding the default and returns that, so later reads find
        /// it.
        /// </summary>
        private async Task<Setting> GetSetting(string key, string defaultValue = null)
        {
            Setting mySetting = await storageService.ReadFromDatabaseAsync<Setting>(_ => _.Key == key);
            if (mySetting != null)
                return mySetting;

            if (defaultValue == null)
                return null;

            mySetting = new Setting {Key = key, Value = defaultValue};
            await storageService.WriteToDatabaseAsync(mySetting);
            return mySetting;
        }

        /// <summary>
        /// Upserts by key: it updates the value on an existing row, or inserts a new row when none
        /// matches.
        /// </summary>
        private async Task SaveSettingAsync(string key, string newValue)
        {
            Setting mySetting = await storageService.ReadFromDatabaseAsync<Setting>(_ => _.Key == key);
            if (mySetting != null)
            {
                mySetting.Value = newValue;
                await storageService.WriteToDatabaseAsync(mySetting);
            }
            else
                await storageService.WriteToDatabaseAsync(new Setting {Key = key, Value = newValue});
        }

        protected virtual void OnMyEvvodorFeatureEnabled(bool enabled)
        {
            MyEvvodorFeatureEnabled?.Invoke(this, enabled);
        }
    }
}
