using SQLite;

namespace WelmeVel.Api.Persistence
{
    /// <summary>
    /// Model that will be stored as table.
    /// </summary>
    class PersistenceModel
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [Unique]
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
