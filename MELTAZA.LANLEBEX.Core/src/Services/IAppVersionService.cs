namespace MELTAZA.LANLEBEX.Core.Services
{
    public interface IAppVersionService
    {
        string GetVersionString();

        string GetBuildString();

        string GetBundleIdentifier();
    }
}
