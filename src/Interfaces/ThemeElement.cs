using Xamarin.Forms;

namespace CaltaNia.Interfaces
{
    /// <summary>
    /// Gives a themed control the styles of its theme dictionary.
    /// </summary>
    public static class ThemeElement
    {
        public static void InitializeThemeResources(BindableObject element, string themeKey)
        {
            if (element is VisualElement visual && element is IParentThemeElement parent)
                visual.Resources.MergedDictionaries.Add(parent.GetThemeDictionary());
        }
    }
}
