namespace WelmeVel.Core.Services.Interfaces
{
    public interface ITextParsingService
    {
        string BuildInvalidInputErrorString(string limitParam);

        string BuildInvalidPasswordErrorString(string minPasswordLen);

        string BuildInvalidStringInputError(string minLimit, string maxLimit);
    }
}
