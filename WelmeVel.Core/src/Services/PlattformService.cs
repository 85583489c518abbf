/*
 * Hashes the input with the salt appended using SHA-512 and returns the 64-byte digest as 128 hex
 * characters.
 */
namespace WelmeVel.Core.Services
{
	using System.Security.Cryptography;
	using System.Text;
	using WelmeVel.Core.Services.Interfaces;
	public class PlattformService : IPlatformService
	{
		public string Sha512StringHash(string input, string salt)
		{
			var sha512 = new SHA512Managed();
			byte[] bytes = sha512.ComputeHash(Encoding.UTF8.GetBytes(input + salt));
			var builder = new System.Text.StringBuilder();

			foreach (byte b in bytes)
			{
				// "x2" gives two lowercase hex digits per byte, so 10 becomes "0a".
				builder.Append(b.ToString("x2"));
			}

			input = builder.ToString();
			return input;
		}
	}
}
