using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using SQLite;

namespace MELTAZA.LANLEBEX.Storage.Core
{
	/// <summary>
	/// Builds connections to one named database file and can delete that file.
	/// </summary>
	[SuppressMessage("ReSharper", "InconsistentNaming")]
	public interface IDatabaseConnection
	{
		/// <summary>
		///     Returns a new instance of a <see cref="SQLiteAsyncConnection" />.
		/// </summary>
		/// <returns>A new connection instance.</returns>
		Task<SQLiteAsyncConnection> GetConnectionAsync(string databaseName);

		/// <summary>
		///     Permanently deletes the database.
		/// </summary>
		bool DeleteDatabase(string databaseName);

		/// <summary>
		///     Return the path to this DB
		/// </summary>
		/// <param name="databaseName">The name of the database file</param>
		string GetDatabasePath(string databaseName);

		/// <summary>
		///     Sets the Encryption provider after the database connection was initialized.
		/// </summary>
		/// <param name="securityService">The Security Service. </param>
		void SetEncryptionProvider(IDatabaseSecurityService securityService);
	}
}
