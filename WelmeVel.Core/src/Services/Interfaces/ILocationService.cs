namespace WelmeVel.Core.Services.Interfaces
{
    public interface ILocationService
    {
        bool IsLocationProviderEnabled();

        void OpenLocationProviderSettings();
    }
}
