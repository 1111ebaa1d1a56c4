using System.Threading.Tasks;

namespace CaltaNia.ViewModels.Base
{
    /// <summary>
    /// A page that can fade itself in.
    /// </summary>
    public interface IPagePrimary
    {
        Task FadeToPage();
    }
}
