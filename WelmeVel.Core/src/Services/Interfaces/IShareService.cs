using System.Threading.Tasks;

namespace WelmeVel.Core.Services.Interfaces
{
    public interface IShareService
    {
        Task ShareFilesAsync(string[] cacheFiles);
    }
}
