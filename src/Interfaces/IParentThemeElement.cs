/*
 * Extends the theme callbacks with access to a resource dictionary.
 */
using Xamarin.Forms;

namespace CaltaNia.Interfaces
{
    public interface IParentThemeElement : IThemeElement
    {
        ResourceDictionary GetThemeDictionary();
    }
}
