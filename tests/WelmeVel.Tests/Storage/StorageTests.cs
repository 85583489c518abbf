using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Storage.Core;
using MELTAZA.LANLEBEX.Storage.Core.Entities;
using SQLite;
using Xunit;

namespace WelmeVel.Tests.Storage
{
    [Collection("Database")]
    public class StorageTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "welmevel-" + Guid.NewGuid().ToString("N"));

        private sealed class FolderConnection : BaseDatabaseConnection
        {
            private readonly string folder;

            public FolderConnection(string folder) => this.folder = folder;

            protected override string ComposePathInternal(string databaseName) => Path.Combine(folder, databaseName + ".db3");
        }

        public class Reading
        {
            [PrimaryKey]
            public int Id { get; set; }

            public string Name { get; set; }
        }

        public class Payload
        {
            public string Text { get; set; }

            public int[] Values { get; set; }
        }

        public StorageTests() => Directory.CreateDirectory(folder);

        public void Dispose()
        {
            SQLiteAsyncConnection.ResetPool();
            Directory.Delete(folder, true);
        }

        private async Task<OBStorageService> OpenAsync()
        {
            var storage = new OBStorageService(new OBDatabaseService(new FolderConnection(folder)));
            Assert.True(await storage.Initialize());
            return storage;
        }

        [Fact]
        public async Task RecordsAreWrittenReadAndDeletedInTheDatabaseFile()
        {
            var storage = await OpenAsync();
            Assert.Null(await storage.ReadAllFromDatabaseAsync<Reading>());

            await storage.WriteToDatabaseAsync(new Reading { Id = 1, Name = "first" });
            await storage.WriteToDatabaseAsync(new Reading { Id = 1, Name = "changed" });
            await storage.WriteToDatabaseAsync(new Reading { Id = 2, Name = "second" });

            Assert.True(File.Exists(Path.Combine(folder, OBStorageService.DefaultDatabaseName + ".db3")));
            Assert.Equal("changed", (await storage.ReadFromDatabaseAsync<Reading>(r => r.Id == 1)).Name);
            Assert.Equal(2, (await storage.ReadAllFromDatabaseAsync<Reading>()).Count());

            Assert.True(await storage.DeleteFromDatabaseAsync(new Reading { Id = 1 }));
            Assert.False(await storage.DatabaseContainsAsync(new Reading { Id = 1 }));
            Assert.True(await storage.DatabaseContainsAsync<Reading>(r => r.Name == "second"));
        }

        [Fact]
        public async Task BlobsKeepJsonAndSessionBlobsAreClearedWithTheCache()
        {
            var storage = await OpenAsync();
            await storage.WriteToBlobstorageAsync("kept", new Payload { Text = "a", Values = new[] { 1, 2 } });
            await storage.WriteToBlobstorageAsync("session", "temporary", hasSessionLifetime: true);

            var read = await storage.ReadFromBlobstorageAsync<Payload>("kept");
            Assert.Equal("a", read.Text);
            Assert.Equal(new[] { 1, 2 }, read.Values);
            Assert.Contains("\"Values\"", (await storage.Database.GetAsync<BlobStorageEntity>("kept")).Blob);

            await storage.ClearSessionCacheAsync();
            Assert.False(await storage.BlobstorageContainsKeyAsync("session"));
            Assert.True(await storage.DeleteFromBlobstorageAsync("kept"));
            Assert.False(await storage.BlobstorageContainsKeyAsync("kept"));
        }
    }
}
