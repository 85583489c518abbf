/*
 * Captures the screen asynchronously and returns the image as a stream.
 */
using System.IO;
using System.Threading.Tasks;

namespace Vienna.Core.Services
{
    public interface IScreenshotService
    {
        Task<Stream> CaptureScreenshot();
    }
}
