/*
 * Captures the current screen with Xamarin.Essentials and returns a readable stream of the image.
 * On any exception it logs the message to analytics and returns null instead of throwing.
 */
namespace WelmeVel.Core.Services
{
	using System;
	using System.IO;
	using System.Threading.Tasks;
	using Microsoft.AppCenter.Analytics;
	using Vienna.Core.Services;
	using Xamarin.Essentials;

	public class ScreenshotService : IScreenshotService
	{
		public async Task<Stream> CaptureScreenshot()
		{
			Stream screenshotFile = null;
			try
			{
				IScreenshotResult screenshotResult = await Screenshot.CaptureAsync();
				screenshotFile = await screenshotResult.OpenReadAsync();
			}
			catch (Exception e)
			{
				Analytics.TrackEvent("CaptureScreenshot ScreenshotService" + e.Message);
			}

			return screenshotFile;
		}
	}
}
