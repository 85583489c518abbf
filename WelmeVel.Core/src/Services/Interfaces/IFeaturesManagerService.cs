using System.Threading.Tasks;

namespace WelmeVel.Core.Services.Interfaces
{
    public interface IFeaturesManagerService
    {
        Task<bool> GetMyEvvodorFeaturesCountryAvailability(string countryCode);

        Task<string> GetMyEvvodorReminderDescriptionHtml(string lang);
    }
}
