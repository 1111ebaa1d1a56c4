/*
 * Two callbacks, each given the previous and the new theme names.
 */
namespace CaltaNia.Interfaces
{
    public interface IThemeElement
    {
        void OnControlThemeChanged(string oldTheme, string newTheme);
        void OnCommonThemeChanged(string oldTheme, string newTheme);
    }
}
