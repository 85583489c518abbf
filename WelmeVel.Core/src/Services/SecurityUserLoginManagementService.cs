/*
 * Counts login attempts per user name in the user-login list of the prosthesis's transparent
 * memory, taken from the device service's driver when the service is constructed.
 * IncreaseUserCounter increments a known user's attempts or adds a new user, making room first
 * when the list is full, then writes the list back. DeleteUser removes a named user and writes.
 * Both change the in-memory list before writing it.
 */
namespace WelmeVel.Core.Services
{
	using System.Threading.Tasks;
	using WelmeVel.Core.Services.Interfaces;
	using BrivaNex;
	using BrivaNex.TaskHandling;
	using BrivaNex.TransparentMemory.UserLogin;

	public class SecurityUserLoginManagementService : ISecurityUserLoginManagementService
	{
		private readonly BrivaNex deviceDriver;

		public SecurityUserLoginManagementService(IMyonicDeviceService deviceService)
		{
			this.deviceDriver = deviceService.Driver;
		}

		public async Task<bool> IncreaseUserCounter(string userName)
		{
			UserLogin userLogin = this.deviceDriver.Prosthesis.MyoPlusMaster.TransparentMemory.UserLogin;

			User user = userLogin.GetUserByUserName(userName);
			if (user != null)
			{
				user.LoginAttemts++;
			}
			else
			{
				if (userLogin.MaximumUsersReached)
				{
					// Removes the entry at index 0 to make room before the new user is appended.
					this.DeleteFirstUser();
				}

				user = new User(userName);
				userLogin.Users.Add(user);
			}

			// The returned flag comes from the user object, not from the write's result.
			await userLogin.WriteAsync(6000);
			return user.HasNotExceededMaxLoginAttempts;
		}

		public async Task<bool> DeleteUser(string userName)
		{
			UserLogin userLogin = this.deviceDriver.Prosthesis.MyoPlusMaster.TransparentMemory.UserLogin;

			User user = userLogin.GetUserByUserName(userName);
			if (user != null)
			{
				userLogin.Users.Remove(user);
				return (await userLogin.WriteAsync(6000)).ResultType == TaskResultType.Success;
			}

			// An unknown name returns false without writing anything.
			return false;
		}

		private void DeleteFirstUser()
		{
			UserLogin userLogin = this.deviceDriver.Prosthesis.MyoPlusMaster.TransparentMemory.UserLogin;

			if (userLogin.Users.Count > 0)
			{
				userLogin.Users.RemoveAt(0);
			}
		}
	}
}
