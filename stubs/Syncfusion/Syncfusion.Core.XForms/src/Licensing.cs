// Stand-in for Syncfusion.Licensing: no licence key is valid here, so every key is refused.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static void RegisterLicense(string licenseKey)
        {
            // Every key is refused; the controls stay unlicensed.
            System.Diagnostics.Debug.WriteLine("Syncfusion licence key refused");
        }
    }
}
