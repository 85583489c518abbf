/*
 * Layers a key-value blob store and typed entity access over the database service. Blob values are
 * kept as BlobStorageEntity rows: strings are stored as is, and anything else is stored as JSON
 * via Newtonsoft.Json. Initialize opens the database named by DatabaseName, makes sure the blob
 * table exists and then clears the session cache. Clearing the cache deletes session-scoped blobs
 * and runs every registered cleanup callback. Entity writes create their table on demand and
 * choose between insert and update by looking the entity up through its primary key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using MELTAZA.LANLEBEX.Storage.Core.Entities;
using MELTAZA.LANLEBEX.Storage.Core.Extensions;

namespace MELTAZA.LANLEBEX.Storage.Core
{
    public class OBStorageService : IStorageService
    {
        public const string DefaultDatabaseName = "myonic_db";

        private readonly IDatabaseService _databaseService;

        /// <summary>
        /// Callbacks are only added, never removed, so each one runs on every session-cache clear,
        /// including the one inside Initialize.
        /// </summary>
        private readonly List<Func<Task>> _cleanups = new List<Func<Task>>();

        public IDatabaseService Database
        {
            get { return _databaseService; }
        }

        public string DatabaseName { get; set; } = DefaultDatabaseName;

        public OBStorageService(IDatabaseService databaseService)
        {
            _databaseService = databaseService;
        }

        public void AddCleanupTask(Func<Task> cleanup)
        {
            _cleanups.Add(cleanup);
        }

        public async Task<bool> BlobstorageContainsKeyAsync(string key)
        {
            // Uses the predicate lookup, so a missing blob table reads as false instead of
            // throwing.
            return (await _databaseService.GetAsync<BlobStorageEntity>(e => e.Key == key)) != null;
        }

        public async Task<bool> DatabaseContainsAsync<T>(Expression<Func<T, bool>> predicate) where T : new()
        {
            return await ReadFromDatabaseAsync(predicate) != null;
        }

        public async Task<bool> DatabaseContainsAsync<T>(T entity) where T : new()
        {
            if (!(await _databaseService.TableExistsAsync<T>()))
            {
                return false;
            }

            // Checking for the table first keeps a missing table from failing the primary-key
            // lookup.
            return (await _databaseService.GetAsync<T>(entity.GetPrimaryKey())) != null;
        }

        public async Task<bool> DeleteFromBlobstorageAsync(string key)
        {
            var entity = await _databaseService.GetAsync<BlobStorageEntity>(e => e.Key == key);

            if (entity == null)
            {
                return false;
            }

            await _databaseService.DeleteAsync<BlobStorageEntity>(entity);
            return true;
        }

        public async Task<bool> DeleteFromDatabaseAsync<T>(T entity) where T : new()
        {
            if (!await DatabaseContainsAsync(entity))
            {
                return false;
            }

            await _databaseService.DeleteAsync(entity);
            return true;
        }

        public async Task<T> ReadFromBlobstorageAsync<T>(string key)
        {
            // Looks the blob up by primary key. A string target gets the stored text directly, and
            // any other type is deserialized from JSON; for example, a stored "[1,2]" read as
            // List<int> gives two items.
            var blob = await _databaseService.GetAsync<BlobStorageEntity>(key);

            if (blob == null)
            {
                return default(T);
            }

            if (typeof(T) == typeof(string))
            {
                return (T) Convert.ChangeType(blob.Blob, typeof(T));
            }

            return JsonConvert.DeserializeObject<T>(blob.Blob);
        }

        public async Task<T> ReadFromDatabaseAsync<T>(Expression<Func<T, bool>> predicate) where T : new()
        {
            if (await _databaseService.TableExistsAsync<T>())
            {
                return await _databaseService.GetAsync(predicate);
            }

            return default(T);
        }

        public async Task<IEnumerable<T>> ReadAllFromDatabaseAsync<T>(Expression<Func<T, bool>> predicate) where T : new()
        {
            if(await _databaseService.TableExistsAsync<T>())
            {
                return await _databaseService.GetAllAsync<T>(predicate);
            }

            // Null, not an empty list, signals that the table does not exist.
            return null;
        }

        public async Task<IEnumerable<T>> ReadAllFromDatabaseAsync<T>() where T : new()
        {
            if (await _databaseService.TableExistsAsync<T>())
            {
                return await _databaseService.GetAllAsync<T>();
            }

            return null;
        }

        public async Task WriteToBlobstorageAsync<T>(string key, T obj, bool hasSessionLifetime = false)
        {
            var blob = new BlobStorageEntity
            {
                Key = key,
                HasSessionLifetime = hasSessionLifetime
            };

            if (typeof (T) == typeof (string))
            {
                blob.Blob = obj as string;
            }
            else
            {
                blob.Blob = JsonConvert.SerializeObject(obj);
            }

            // If a row already exists under the same key, it is overwritten through UpdateAsync
            // with the new blob; otherwise a new row is inserted.
            if (await _databaseService.GetAsync<BlobStorageEntity>(key) != null)
            {
                await _databaseService.UpdateAsync(blob);
            }
            else
            {
                await _databaseService.InsertAsync(blob);
            }
        }

        public async Task WriteToDatabaseAsync<T>(T entity) where T : new()
        {
            // Any entity not found by its primary key triggers CreateTableAsync, so the first
            // write of a type creates its table, and later writes of new entities issue the call
            // again for the existing table.
            if (!(await DatabaseContainsAsync(entity)))
            {
                await _databaseService.CreateTableAsync<T>();
                await _databaseService.InsertAsync(entity);
            }
            else
            {
                await _databaseService.UpdateAsync(entity);
            }
        }

        public async Task RecreateDatabaseAsync()
        {
            // Deleting the file first means Initialize starts from an empty database with a fresh
            // blob table and no session entries.
            await _databaseService.DeleteDatabaseAsync(DatabaseName);

            await Initialize();
        }

        public async Task ClearSessionCacheAsync()
        {
            // Session-scoped blobs are removed as one locked batch before the callbacks run.
            var tasks = await
                _databaseService.GetAllAsync<BlobStorageEntity>(e => e.HasSessionLifetime);

            await _databaseService.DeleteAllAsync(tasks);

            // Waits until every registered cleanup finishes; a fault in any of them is rethrown
            // to the caller.
            await Task.WhenAll(_cleanups.Select(c => c()).ToArray());
        }

        public async Task<bool> Initialize()
        {
            await _databaseService.OpenDatabaseAsync(DatabaseName);

            // The result reports whether the blob table was newly created, so reopening an
            // existing database returns false.
            var success = await _databaseService.CreateTableAsync<BlobStorageEntity>();

            await ClearSessionCacheAsync();

            return success;
        }
    }
}
