/*
 * Builds SQLite connections whose file location comes from a subclass and whose encryption key
 * comes from an optional security service. GetConnectionAsync resolves the key first: it asks the
 * service for an existing key and generates one only when none comes back, then opens a connection
 * on the composed path. DeleteDatabase resets the connection pool before removing the file. The
 * security service can be replaced at any time, which affects only connections opened afterwards.
 */
using SQLite;
using System.IO;
using System;
using System.Threading.Tasks;

namespace MELTAZA.LANLEBEX.Storage.Core
{
    public abstract class BaseDatabaseConnection : IDatabaseConnection
    {
        private IDatabaseSecurityService databaseSecurityService;

        public BaseDatabaseConnection(IDatabaseSecurityService databaseSecurityService)
        {
            this.databaseSecurityService = databaseSecurityService;
        }

        public BaseDatabaseConnection()
        {
        }

        /// <summary>
        /// Returns a new instance of a <see cref="SQLiteAsyncConnection" />.
        /// </summary>
        /// <param name="databaseName">Name of the database.</param>
        /// <returns>A new connection instance.</returns>
        public async Task<SQLiteAsyncConnection> GetConnectionAsync(string databaseName)
        {

            var encryptionKey = await GetEncryptionKey();

            // The second argument makes sqlite-net store DateTime values as ticks.
            return new SQLiteAsyncConnection(
                new SQLiteConnectionString(
                    GetDatabasePath(databaseName),
                    true,
                    key: encryptionKey
                ));
        }

        private async Task<string> GetEncryptionKey()
        {

            if (databaseSecurityService == null)
            {
                return string.Empty;
            }

            var encryptionKey = await databaseSecurityService.GetEncryptionKey();

            if (string.IsNullOrEmpty(encryptionKey))
            {
                encryptionKey = await databaseSecurityService.GenerateEncryptionKey();
            }

            return encryptionKey;
        }

        /// <summary>
        /// Permanently deletes the database.
        /// </summary>
        /// <param name="databaseName">Name of the database.</param>
        public bool DeleteDatabase(string databaseName)
        {
            // Pooled connections are closed first so they release the database file before it is
            // deleted; the method returns false when no file exists at the path.
            SQLiteAsyncConnection.ResetPool();

            var path = GetDatabasePath(databaseName);

            if (File.Exists(path))
            {
                File.Delete(path);

                return true;
            }

            return false;
        }

        public string GetDatabasePath(string databaseName)
        {
            return ComposePathInternal(databaseName);
        }

        /// <summary>
        /// Subclasses decide where a named database lives, and every path lookup, including the one
        /// for deletion, goes through this method.
        /// </summary>
        protected abstract string ComposePathInternal(string databaseName);

        public void SetEncryptionProvider(IDatabaseSecurityService securityService)
        {
            databaseSecurityService = securityService;
        }
    }
}
