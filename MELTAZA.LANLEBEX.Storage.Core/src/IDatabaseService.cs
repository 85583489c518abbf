/*
 * Declares the table-level operations behind the storage service: opening, closing and deleting a
 * named database file, creating, dropping and probing tables, and reading and writing rows by
 * primary key, by predicate or as a collection.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace MELTAZA.LANLEBEX.Storage.Core
{
	using System;

	public interface IDatabaseService
	{
		Task<bool> DeleteDatabaseAsync(string databaseName);

		Task OpenDatabaseAsync(string databaseName);

		Task CloseDatabase();

		Task<bool> CreateTableAsync<T>()
			where T : new();

		Task<bool> DeleteAsync<T>(T entity)
			where T : new();

		Task<bool> DeleteAllAsync(IEnumerable items);

		Task<bool> DropTableAsync<T>()
			where T : new();

		Task<T> GetAsync<T>(object pk)
			where T : new();

		Task<T> GetAsync<T>(Expression<System.Func<T, bool>> predicate)
			where T : new();

		Task<List<T>> GetAllAsync<T>()
			where T : new();

		Task<List<T>> GetAllAsync<T>(Expression<System.Func<T, bool>> func)
			where T : new();

		Task<bool> InsertAsync(object item);

		Task<bool> InsertAllAsync(IEnumerable itemList);

		Task<bool> InsertOrReplaceAsync(object item);

		Task<bool> UpdateAsync(object item);

		Task<bool> UpdateAllAsync(IEnumerable items);

		Task<bool> TableExistsAsync<T>()
			where T : new();

		/// <summary>
		/// Lets an encryption key source be supplied after construction; the implementation passes
		/// it on to the connection provider.
		/// </summary>
		void SetEncryptionProvider(IDatabaseSecurityService securityService);
	}
}
