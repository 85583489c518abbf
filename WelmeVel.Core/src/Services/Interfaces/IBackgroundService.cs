using System.Threading.Tasks;

namespace WelmeVel.Core.Services.Interfaces
{
    public interface IBackgroundService
    {
        Task CheckAgreementsAsync();

        Task ShowNotificationForMyEvvodor();
    }
}
