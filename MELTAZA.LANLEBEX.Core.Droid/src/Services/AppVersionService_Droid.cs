/*
 * Reads the running app's version data from the Android package manager, looking up package info
 * for the application context's own package name with no flags on every call.
 */
using MELTAZA.LANLEBEX.Core.Services;

namespace MELTAZA.LANLEBEX.Core.Droid.Services
{
    public class AppVersionService_Droid : IAppVersionService
    {
        public string GetVersionString()
        {
            var context = Android.App.Application.Context;
            return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
        }

        public string GetBuildString()
        {
            var context = Android.App.Application.Context;
            // VersionCode is an integer returned as decimal text, e.g. 42 becomes "42".
            return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionCode.ToString();
        }
        
        public string GetBundleIdentifier()
        {
            var context = Android.App.Application.Context;
            return context.PackageManager.GetPackageInfo(context.PackageName, 0).PackageName;
        }
    }
}
