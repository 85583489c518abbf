/*
 * Creates random database keys and keeps them in Xamarin.Essentials SecureStorage. The public
 * encryption-key methods catch storage errors, report them to App Center and carry on. A failed
 * read returns an empty string, and a failed save still returns the new key even though it was not
 * stored. The salt path rethrows storage errors instead, and creates and saves a salt the first
 * time none is found.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using MELTAZA.LANLEBEX.Storage.Core;
using System;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace WelmeVel.Core.Services
{
    public class DatabaseSecurityService : IDatabaseSecurityService
    {
        private const string DB_ENCRYPTION_KEY = "db_encryption_key";
        private const string DB_SALT_KEY = "db_salt_key";

        public async Task<string> GetEncryptionKey()
        {
            var key = "";
            try
            {
                key = await Xamarin.Essentials.SecureStorage.GetAsync(DB_ENCRYPTION_KEY);

            }
            catch (Exception ex)
            {
                // Possible that device doesn't support secure storage on device.
                Analytics.TrackEvent("Unable to access SecureStorage, EncryptionKey could not be read! " + ex.Message);
                Crashes.TrackError(ex);
            }
            return key;
        }

        public async Task<string> GenerateEncryptionKey()
        {

            var key = GenerateKeyInternal();
            try
            {
                // If this save throws, the generated key is still returned, so a caller can use a
                // key that a later GetEncryptionKey cannot read back.
                await Xamarin.Essentials.SecureStorage.SetAsync(DB_ENCRYPTION_KEY, key);

            }
            catch (Exception ex)
            {
                // Possible that device doesn't support secure storage on device.
                Analytics.TrackEvent("Unable to access SecureStorage, EncryptionKey could not be saved! " + ex.Message);
                Crashes.TrackError(ex);
            }

            return key;
        }

        public async Task<string> GetSaltAsync()
        {
            var key = await GetKeyInternal(DB_SALT_KEY);
            // A missing entry (null) or an empty one leads to a new salt. That salt is stored
            // before it is returned, so later calls read the same value.
            if (string.IsNullOrEmpty(key))
            {
                key = await GenerateAndStoreDatabaseKey(DB_SALT_KEY);
            }

            return key;
        }

        private string GenerateKeyInternal()
        {
            using (var rngCsp = new RNGCryptoServiceProvider())
            {
                // 32 random bytes encode to a 44-character Base64 string: 11 groups of 4
                // characters, with one '=' of padding.
                var data = new byte[32];
                rngCsp.GetBytes(data);
                return Convert.ToBase64String(data);
            }
        }

        private async Task<string> GetKeyInternal(string dbStorage)
        {
            string key;
            try
            {
                key = await Xamarin.Essentials.SecureStorage.GetAsync(dbStorage);
            }
            catch (Exception ex)
            {
                Analytics.TrackEvent("Unable to access SecureStorage, EncryptionKey could not be read!" + ex.Message);
                // The rethrow means GetSaltAsync fails when storage cannot be read, rather than
                // making a new salt.
                throw;
            }

            return key;
        }

        private async Task<string> GenerateAndStoreDatabaseKey(string dbStorage)
        {
            var key = GenerateKeyInternal();

            try
            {
                await Xamarin.Essentials.SecureStorage.SetAsync(dbStorage, key);
            }
            catch (Exception ex)
            {
                Analytics.TrackEvent("Unable to access SecureStorage, EncryptionKey could not be saved!" + ex.Message);
                throw;
            }

            return key;
        }

    }
}
