namespace WelmeVel.Core.Services.Interfaces
{
    /// <summary>
    /// The side menu (implemented by AppMenuService); it keeps itself in step with the app state.
    /// </summary>
    public interface IAppMenuService
    {
    }
}
