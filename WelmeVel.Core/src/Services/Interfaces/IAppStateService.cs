namespace WelmeVel.Core.Services.Interfaces
{
    public interface IAppStateService
    {
        bool IsBebionicMode { get; set; }
    }
}
