/*
 * One blob-store row holds a string key, its serialized value and a session-lifetime flag.
 */
using SQLite;

namespace MELTAZA.LANLEBEX.Storage.Core.Entities
{
    public class BlobStorageEntity
    {

        [PrimaryKey]
        public string Key { get; set; }

        [NotNull]
        public string Blob { get; set; }

        public bool HasSessionLifetime { get; set; }
    }
}
