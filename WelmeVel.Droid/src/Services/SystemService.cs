/*
 * Android implementation of ISystemService, built around the Context given at construction, that
 * gives shared code package metadata, the browser, a PDF viewer and toasts. Each of the four
 * metadata properties queries PackageManager afresh; on any exception it reports the error to App
 * Center and returns a dash. OpenPdf first writes the stream into the app's internal files
 * directory through SaveStreamToFile, then hands that file to a viewer through a FileProvider URI.
 * MoveTaskToBackground and OpenUrlWithBrowser do nothing unless the context is MainActivity.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.Widget;
using AndroidX.Core.Content;
using GalaSoft.MvvmLight.Ioc;
using Java.IO;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using MELTAZA.LANLEBEX.Core.Trace;
using MELTAZA.LANLEBEX.Vienna.Core.Services;
using System;
using System.IO;
using Vienna.Core.Services;
using Environment = System.Environment;

namespace WelmeVel.Droid.Services
{
    public class SystemService : ISystemService
    {
        private readonly Context context;
        private readonly ITrace trace;

        public SystemService(Context context)
        {
            this.context = context;
            // The logger is resolved from the MvvmLight container in the constructor, so ITrace
            // must be registered before this service is created.
            this.trace = SimpleIoc.Default.GetInstance<ITrace>();
        }

        #region ISystemService

        public bool OnIdleSettingIsApplied { get; set; }

        /// <summary>
        /// The null-conditional cast makes this a silent no-op when the context is not
        /// MainActivity.
        /// </summary>
        public void MoveTaskToBackground(bool nonRoot)
        {
            (context as MainActivity)?.MoveTaskToBack(nonRoot);
        }

        public string BuildNumber
        {
            get
            {
                try
                {
                    var packageInfo = context.PackageManager.GetPackageInfo(context.PackageName, Android.Content.PM.PackageInfoFlags.MetaData);
                    // VersionCode is an integer, so a code of 42 is returned as the string "42".
                    var versionNumber = packageInfo.VersionCode;
                    return versionNumber.ToString();
                }
                catch (Exception ex)
                {
                    Analytics.TrackEvent("BuildNumber SystemService " + ex.Message);
                    Crashes.TrackError(ex);
                }
                // Reached only after a failure; a dash is returned instead of null.
                return "—";
            }
        }

        public string BuildVersion
        {
            get
            {
                try
                {
                    var packageInfo = context.PackageManager.GetPackageInfo(context.PackageName, Android.Content.PM.PackageInfoFlags.MetaData);
                    var versionName = packageInfo.VersionName;
                    return versionName;
                }
                catch (Exception ex)
                {
                    Analytics.TrackEvent("BuildVersion SystemService " + ex.Message);
                    Crashes.TrackError(ex);
                }
                return "—";
            }
        }

        public string BundleIdentifier
        {
            get
            {
                try
                {
                    var packageInfo = context.PackageManager.GetPackageInfo(context.PackageName, Android.Content.PM.PackageInfoFlags.MetaData);
                    var packageName = packageInfo.PackageName;
                    return packageName;
                }
                catch (Exception ex)
                {
                    Analytics.TrackEvent("BundleIdentifier SystemService " + ex.Message);
                    Crashes.TrackError(ex);
                }
                return "—";
            }
        }

        public string ApplicationName
        {
            get
            {
                try
                {
                    var packageInfo = context.PackageManager.GetPackageInfo(context.PackageName, Android.Content.PM.PackageInfoFlags.MetaData);
                    // NonLocalizedLabel is null when the label is not a plain string, and ToString
                    // then throws, so the catch returns the dash.
                    var androidName = packageInfo.ApplicationInfo.NonLocalizedLabel.ToString();
                    return androidName;
                }
                catch (Exception ex)
                {
                    Analytics.TrackEvent("ApplicationName SystemService " + ex.Message);
                    Crashes.TrackError(ex);
                }
                return "—";
            }
        }

        public void OpenUrlWithBrowser(string url)
        {
            // The implicit view intent lets Android choose the app that handles the URI's scheme.
            Android.Net.Uri uri = Android.Net.Uri.Parse(url);
            Intent intent = new Intent(Intent.ActionView, uri);
            (context as MainActivity)?.StartActivity(intent);
        }

        public bool OpenPdf(string filePath, Stream stream = null)
        {
            try
            {
                // With a null stream nothing is written, and an existing file of the same name is
                // opened instead.
                this.SaveStreamToFile(filePath, stream);

                // Only the file-name part of filePath is kept, matching where SaveStreamToFile
                // wrote it; for example, "docs/a.pdf" resolves to FilesDir/a.pdf.
                var file = new Java.IO.File(context.FilesDir, System.IO.Path.GetFileName(filePath));


                if (context.ApplicationContext == null)
                {
                    trace.LogError("ApplicationContext is null. Error on opening a pdf file");
                    return false;
                }

                // The authority is the package name plus ".provider", so a FileProvider with that
                // authority must be declared; if it is not, the exception is caught and false is
                // returned.
                var uri = FileProvider.GetUriForFile(context, context.ApplicationContext.PackageName + ".provider", file);

                Intent intent = new Intent(Android.Content.Intent.ActionView);
                intent.SetDataAndType(uri, "application/pdf");
                // NewTask lets the start succeed from a non-activity context, and
                // GrantReadUriPermission lets the viewer read the content URI.
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearWhenTaskReset | ActivityFlags.GrantReadUriPermission);

                context.StartActivity(intent);
                return true;
            }
            catch (Exception ex)
            {
                trace.LogError(ex.Message);
                return false;
            }
        }

        public string SaveStreamToFile(string filePath, Stream stream)
        {
            // Only file.Name, the last path segment, is used for writing; OpenFileOutput with mode
            // 0 creates or overwrites that private file.
            var file = new Java.IO.File(context.FilesDir, filePath);

            // This if governs the whole using block; with a null stream the file name is still
            // returned.
            if (stream != null)

                using (var fileOutputStream = context.OpenFileOutput(file.Name, 0))
                {
                    // Copying starts at the stream's current position, and the caller's stream is
                    // closed here.
                    stream.CopyTo(fileOutputStream ?? throw new InvalidOperationException());
                    stream.Close();
                    fileOutputStream.Flush();
                    fileOutputStream.Close();
                }

            return file.Name;
        }

        public void ShowToast(string message, bool shortDuration = false)
        {
            if (!string.IsNullOrEmpty(message))
            {
                // Null or empty messages show nothing, and the toast is long unless shortDuration
                // is set.
                Toast.MakeText(Application.Context, message, shortDuration ? ToastLength.Short : ToastLength.Long).Show();
            }
        }

        #endregion
    }
}
