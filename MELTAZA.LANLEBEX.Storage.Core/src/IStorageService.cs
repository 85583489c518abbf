/*
 * Declares the application-facing storage API, which combines a string-keyed blob store with typed
 * entity reads and writes on the underlying database service. Blob entries can be marked to last
 * only for a session. Callers can register cleanup callbacks and set the database name before
 * Initialize opens it.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace MELTAZA.LANLEBEX.Storage.Core
{
	public interface IStorageService
	{
		IDatabaseService Database { get; }

		string DatabaseName { get; set; }

		void AddCleanupTask(Func<Task> cleanup);

		Task<bool> BlobstorageContainsKeyAsync(string key);

		Task ClearSessionCacheAsync();

		Task<bool> DatabaseContainsAsync<T>(Expression<Func<T, bool>> predicate)
			where T : new();

		Task<bool> DatabaseContainsAsync<T>(T entity)
			where T : new();

		Task<bool> DeleteFromBlobstorageAsync(string key);

		Task<bool> DeleteFromDatabaseAsync<T>(T entity)
			where T : new();

		Task<bool> Initialize();

		Task<T> ReadFromBlobstorageAsync<T>(string key);

		Task<T> ReadFromDatabaseAsync<T>(Expression<Func<T, bool>> predicate)
			where T : new();

        Task<IEnumerable<T>> ReadAllFromDatabaseAsync<T>(Expression<Func<T, bool>> predicate)
            where T : new();

        Task<IEnumerable<T>> ReadAllFromDatabaseAsync<T>()
            where T : new();

		Task RecreateDatabaseAsync();

		/// <summary>
		/// hasSessionLifetime marks the entry for removal on the next session-cache clear.
		/// </summary>
		Task WriteToBlobstorageAsync<T>(string key, T obj, bool hasSessionLifetime = false);

		Task WriteToDatabaseAsync<T>(T entity)
			where T : new();
	}
}
