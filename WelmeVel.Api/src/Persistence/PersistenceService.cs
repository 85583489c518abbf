using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Storage.Core;

namespace WelmeVel.Api.Persistence
{
    /// <summary>
    /// Persistence Service
    /// </summary>
    public class PersistenceService : IPersistenceService
    {
        private readonly IStorageService storageService;

        public PersistenceService(IStorageService storageService)
        {
            this.storageService = storageService;
        }

        /// <summary>
        /// Save an string value with an key inside the sqlite database.
        /// </summary>
        /// <param name="key">The key of the stored element.</param>
        /// <param name="value">The string value which have to be saved inside the database.</param>
        public async Task SaveAsync(string key, string value)
        {
            PersistenceModel existingObject =
                await storageService.ReadFromDatabaseAsync<PersistenceModel>(_ => _.Key == key);

            if (existingObject != null)
            {
                existingObject.Value = value;
                await storageService.WriteToDatabaseAsync(existingObject);
                return;
            }

            PersistenceModel model = new PersistenceModel
            {
                Key = key,
                Value = value
            };

            await storageService.WriteToDatabaseAsync(model);
        }

        /// <summary>
        /// Load an item from the sqlite database.
        /// </summary>
        /// <param name="key">The key of the stored element.</param>
        /// <returns>The found value for the key, otherwise null.</returns>
        public async Task<string> LoadAsync(string key)
        {
            PersistenceModel model = await storageService.ReadFromDatabaseAsync<PersistenceModel>(_ => _.Key == key);
            return model?.Value;
        }

        /// <summary>
        /// Function to initialize the persistence table.
        /// </summary>
        public async Task InitializeAsync()
        {
            await storageService.Database.CreateTableAsync<PersistenceModel>();
        }
    }
}
