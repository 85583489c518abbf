using System.Threading.Tasks;

namespace MELTAZA.LANLEBEX.Core.Services
{
    /// <summary>
    /// Page navigation by page key; the parameter goes to the page's constructor.
    /// </summary>
    public interface IOBNavigationService
    {
        Task NavigateTo(string pageKey);

        Task NavigateTo(string pageKey, object parameter);

        Task GoBack();
    }
}
