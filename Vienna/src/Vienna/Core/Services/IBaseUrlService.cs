/*
 * Exposes one base URL string for callers to build on.
 */
namespace Vienna.Core.Services
{
    public interface IBaseUrlService
    {
        string Url { get; }
    }
}
