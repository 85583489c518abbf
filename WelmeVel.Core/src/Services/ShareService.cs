/*
 * Hands a set of file paths to the platform share sheet through Xamarin.Essentials, wrapping each
 * path in a ShareFile and sending them all in one multi-file request.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using WelmeVel.Core.Services.Interfaces;
using Xamarin.Essentials;

namespace WelmeVel.Core.Services
{
    public class ShareService : IShareService
    {
        public async Task ShareFilesAsync(string[] cacheFiles)
        {
            // An empty array yields a request with no files, and the list keeps the order of the
            // given paths.
            var filesList = new List<ShareFile>();
            foreach (string f in cacheFiles)
                filesList.Add(new ShareFile(f));

            ShareMultipleFilesRequest shareM = new ShareMultipleFilesRequest
            {
                Files = filesList
            };

            // needed for iPad https://github.com/xamarin/Essentials/blob/master/Xamarin.Essentials/Share/Share.ios.cs#L119
            shareM.PresentationSourceBounds =
                DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Idiom == DeviceIdiom.Tablet
                    ? new Rectangle(0, 20, 0, 0)
                    : System.Drawing.Rectangle.Empty;
            
            await Share.RequestAsync(shareM);
        }
    }
}
