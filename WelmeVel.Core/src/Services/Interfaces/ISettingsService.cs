using System;
using System.Threading.Tasks;

namespace WelmeVel.Core.Services.Interfaces
{
    public interface ISettingsService
    {
        event EventHandler<bool> MyEvvodorFeatureEnabled;

        Task LoadSettingsAsync();

        Task SaveChangesAsync();

        bool EulaAccepted { get; set; }

        string SelectedCountryCode { get; set; }

        bool MyEvvodorFeaturesActive { get; set; }

        int MyEvvodorReminderCounter { get; set; }

        int MyEvvodorReminderMaxCounter { get; }

        int MyEvvodorReminderDays { get; }

        bool MyEvvodorReminderDisabled { get; set; }

        bool AppFirstStart { get; set; }

        DateTime AppLastStartDate { get; set; }

        int LoggedInStartUpCounter { get; set; }
    }
}
