using SQLite;

namespace WelmeVel.Core.Entities
{
    /// <summary>
    /// One app setting as text under its key.
    /// </summary>
    public class Setting
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string Key { get; set; }

        public string Value { get; set; }
    }
}
