namespace WelmeVel.Core.Services.Interfaces
{
    public interface IAppLanguageService
    {
        string GetAppLanguage();
    }
}
