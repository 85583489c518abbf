namespace WelmeVel.Core.Services.Interfaces
{
    public interface IPlatformService
    {
        string Sha512StringHash(string input, string salt);
    }
}
