/*
 * Implements the database operations on a single async SQLite connection obtained from the
 * connection provider. OpenDatabaseAsync must run first; until then, or after CloseDatabase, most
 * operations return false, default or an empty list without touching the database. Row counts from
 * sqlite-net are turned into bools. The predicate lookup and the table probe swallow exceptions,
 * so callers see default or false instead.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SQLite;

namespace MELTAZA.LANLEBEX.Storage.Core
{
    public class OBDatabaseService : IDatabaseService
    {
        private readonly IDatabaseConnection _dbProvider;
        /// <summary>
        /// The field is null until OpenDatabaseAsync succeeds and again after CloseDatabase; every
        /// guarded method checks it.
        /// </summary>
        private SQLiteAsyncConnection _connection;

        public OBDatabaseService(IDatabaseConnection provider)
        {
            _dbProvider = provider;
        }

        public void SetEncryptionProvider(IDatabaseSecurityService securityService)
        {
            _dbProvider.SetEncryptionProvider(securityService);
        }

        public async Task<bool> DeleteDatabaseAsync(string databaseName)
        {
            // Closes this service's connection before the provider resets the pool and removes the
            // file; without an open connection it goes straight to deletion.
            if (_connection != null)
            {
                await _connection.CloseAsync();
            }
            
            return _dbProvider.DeleteDatabase(databaseName);
        }

        public async Task OpenDatabaseAsync(string dbName)
        {
            _connection = await _dbProvider.GetConnectionAsync(dbName);
        }

        public async Task CloseDatabase()
        {
            // Expects a connection opened earlier; clearing the field afterwards makes the guarded
            // methods fall back to their empty results.
            await _connection.CloseAsync();
            _connection = null;
        }

        public async Task<bool> CreateTableAsync<T>() where T : new()
        {
            if (_connection == null)
            {
                return false;
            }

            // True only when the library's result equals zero, which for sqlite-net's
            // CreateTableResult means Created, so a table that already existed reports false.
            return await _connection.CreateTableAsync<T>() == 0;
        }

        public async Task<bool> DeleteAsync<T>(T entity) where T : new()
        {
            if (_connection == null)
            {
                return false;
            }

            return await _connection.DeleteAsync(entity) > 0;
        }

        public Task<bool> DeleteAllAsync(IEnumerable items)
        {
            if (_connection == null)
            {
                return Task.FromResult(false);
            }

            if (items == null)
            {
                return Task.FromResult(false);
            }

            // The deletes run on a pool thread while holding the synchronous connection's lock, so
            // no other operation interleaves with them. Per-item row counts are summed, so true
            // means at least one row was removed, and an empty collection gives false.
            return Task.Factory.StartNew(() =>
            {
                var sqlConnection = _connection.GetConnection();

                using (sqlConnection.Lock())
                {
                    return items.Cast<object>().Sum(objectToDelete => sqlConnection.Delete(objectToDelete)) > 0;
                }
            });

        }

        public async Task<bool> DropTableAsync<T>() where T : new()
        {
            if (_connection == null)
            {
                return false;
            }

            // Compares the returned count with zero, so success here means the call reported zero
            // affected rows.
            return await _connection.DropTableAsync<T>() == 0;
        }

        public async Task<T> GetAsync<T>(object pk) where T : new()
        {
            if (_connection == null)
            {
                return default(T);
            }

            return await _connection.FindAsync<T>(pk);
        }

        public async Task<T> GetAsync<T>(Expression<System.Func<T, bool>> predicate) where T : new()
        {

            T ret = default(T);

            if (_connection == null)
            {
                return default(T);
            }

            // Any failure of the predicate lookup, such as a missing table, is swallowed and
            // yields default(T).
            try
            {
                ret = await _connection.FindAsync<T>(predicate);
            }
            catch (System.Exception)
            {
            }

            return ret;
        }

        public async Task<List<T>> GetAllAsync<T>() where T : new()
        {
            if (_connection == null)
            {
                return new List<T>();
            }

            return await _connection.Table<T>().ToListAsync();
        }

        public async Task<List<T>> GetAllAsync<T>(Expression<System.Func<T, bool>> func) where T : new()
        {
            if (_connection == null)
            {
                return new List<T>();
            }

            return await _connection.Table<T>().Where(func).ToListAsync();
        }

        public async Task<bool> InsertAsync(object item)
        {
            if (_connection == null)
            {
                return false;
            }

            return await _connection.InsertAsync(item) > 0;
        }

        public async Task<bool> InsertAllAsync(IEnumerable itemList)
        {
            if (_connection == null)
            {
                return false;
            }

            return await _connection.InsertAllAsync(itemList) > 0;
        }

        public async Task<bool> InsertOrReplaceAsync(object item)
        {
            if (_connection == null)
            {
                return false;
            }

            return await _connection.InsertOrReplaceAsync(item) > 0;
        }

        public async Task<bool> UpdateAsync(object item)
        {
            if (_connection == null)
            {
                return false;
            }

            // Exactly one updated row counts as success; an entity with no matching primary key
            // updates nothing and gives false.
            return await _connection.UpdateAsync(item) == 1;
        }

        public async Task<bool> UpdateAllAsync(IEnumerable items)
        {
            if (_connection == null)
            {
                return false;
            }

            return await _connection.UpdateAllAsync(items) > 0;
        }

        public async Task<bool> TableExistsAsync<T>() where T : new()
        {
            // Probes for the table by counting its rows; any exception, including one caused by a
            // null connection, is read as the table being absent.
            try
            {
                await _connection.Table<T>().CountAsync();

                return true;
            }
            catch (System.Exception)
            {
                return false;
            }

        }

    }
}
