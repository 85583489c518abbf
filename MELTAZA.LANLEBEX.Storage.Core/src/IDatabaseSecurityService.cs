using System.Threading.Tasks;

namespace MELTAZA.LANLEBEX.Storage.Core
{
	/// <summary>
	/// Source of the database encryption key. An empty key from GetEncryptionKey makes the caller
	/// request a new one.
	/// </summary>
	public interface IDatabaseSecurityService
	{
		/// <summary>
		/// Gets the encryption key.
		/// </summary>
		Task<string> GetEncryptionKey();

		/// <summary>
		/// Generates the encryption key.
		/// </summary>
		Task<string> GenerateEncryptionKey();

		/// <summary>
		/// Returns a salt string.
		/// </summary>
		Task<string> GetSaltAsync();
	}
}
