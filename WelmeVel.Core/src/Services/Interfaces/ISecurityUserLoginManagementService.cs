using System.Threading.Tasks;

namespace WelmeVel.Core.Services.Interfaces
{
    public interface ISecurityUserLoginManagementService
    {
        Task<bool> IncreaseUserCounter(string userName);

        Task<bool> DeleteUser(string userName);
    }
}
