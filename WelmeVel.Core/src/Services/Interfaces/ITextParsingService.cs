namespace WelmeVel.Core.Services.Interfaces
{
    public interface ITextParsingService
    {
        string BuildInvalidStringInputError(string minLimit, string maxLimit);
    }
}
