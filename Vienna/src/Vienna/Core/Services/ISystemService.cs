/*
 * Gathers platform-level operations in one interface: build and bundle identity, an idle-setting
 * flag, moving the app to the background, opening URLs and PDFs, saving streams to files and
 * showing toasts.
 */
using System.IO;

namespace Vienna.Core.Services
{
    public interface ISystemService
    {
        bool OnIdleSettingIsApplied { get; set; }
        void MoveTaskToBackground(bool nonRoot);
        string BuildNumber { get; }
        string BuildVersion { get; }
        string BundleIdentifier { get; }
        string ApplicationName { get; }
        void OpenUrlWithBrowser(string url);
        bool OpenPdf(string filePath, Stream stream = null);
        string SaveStreamToFile(string filePath, Stream stream);
        void ShowToast(string message, bool shortDuration = false);
    }
}
