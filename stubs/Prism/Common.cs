// Stand-in for Prism.Common (Prism.Forms): IPageAware, the resource lookup extension and the page lifecycle helpers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Common
{
    public interface IPageAware
    {
        Page Page { get; set; }
    }

    public static class ResourceDictionaryExtensions
    {
        public static T GetValue<T>(this ResourceDictionary resources, string key)
        {
            if (!resources.TryGetValue(key, out var value))
            {
                throw new KeyNotFoundException($"The resource '{key}' is not in the dictionary.");
            }

            return (T)value;
        }
    }

    // The keyed values that navigation and dialogs hand on.
    public abstract class ParametersBase : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        // A key added again keeps the last value.
        public void Add(string key, object value)
        {
            values[key] = value;
        }

        public bool ContainsKey(string key)
        {
            return values.ContainsKey(key);
        }

        public T GetValue<T>(string key)
        {
            return values.TryGetValue(key, out var value) ? ParameterValue.Convert<T>(value) : default;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    internal static class ParameterValue
    {
        public static T Convert<T>(object value)
        {
            if (value == null)
            {
                return default;
            }

            if (value is T typed)
            {
                return typed;
            }

            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type.IsEnum)
            {
                return (T)(value is string text ? Enum.Parse(type, text, true) : Enum.ToObject(type, value));
            }

            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
            {
                return (T)System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }

            return (T)value;
        }
    }

    internal static class PageUtilities
    {
        private static readonly HashSet<Page> poppedByService = new HashSet<Page>();

        public static bool IsPoppedByService(Page page)
        {
            lock (poppedByService)
            {
                return poppedByService.Contains(page);
            }
        }

        // Pops the top modal page, marked so that the application's ModalPopped handler leaves it alone.
        public static async Task<Page> PopModalAsync()
        {
            var navigation = Application.Current.MainPage.Navigation;
            var top = navigation.ModalStack.Last();
            lock (poppedByService)
            {
                poppedByService.Add(top);
            }

            try
            {
                return await navigation.PopModalAsync(false);
            }
            finally
            {
                lock (poppedByService)
                {
                    poppedByService.Remove(top);
                }
            }
        }

        public static IReadOnlyList<Page> GetModalStack()
        {
            return Application.Current?.MainPage?.Navigation.ModalStack ?? new Page[0];
        }

        // The page shown: the given page, or the top modal page, or the main page; inside a
        // NavigationPage, its current page.
        public static Page GetCurrentPage(Page page)
        {
            page = page ?? GetModalStack().LastOrDefault() ?? Application.Current?.MainPage;
            // Only NavigationPage is looked through here; Prism's page utilities also go into a
            // tabbed or carousel page's current page and a master-detail page's detail.
            while (page is NavigationPage navigationPage && navigationPage.CurrentPage != null)
            {
                page = navigationPage.CurrentPage;
            }

            return page;
        }

        public static NavigationPage FindNavigationPage(Page page)
        {
            for (Element element = page; element != null; element = element.Parent)
            {
                if (element is NavigationPage navigationPage)
                {
                    return navigationPage;
                }
            }

            return null;
        }

        // The page that sits directly on the application: the main page or a modal page.
        public static Page GetRootPage(Page page)
        {
            Element element = page;
            while (element?.Parent != null && !(element.Parent is Application))
            {
                element = element.Parent;
            }

            return element as Page;
        }

        // A page with the pages it holds (a NavigationPage's stack).
        public static IEnumerable<Page> GetPages(Page page)
        {
            if (page == null)
            {
                yield break;
            }

            // Only a NavigationPage's stack is walked, so Destroy reaches no other children; Prism
            // also destroys the children of tabbed, carousel and master-detail pages.
            if (page is NavigationPage navigationPage)
            {
                foreach (var child in navigationPage.Navigation.NavigationStack.Reverse())
                {
                    yield return child;
                }
            }

            yield return page;
        }

        public static void Initialize(Page page, INavigationParameters parameters)
        {
            // Only IInitialize is called here; Prism also calls IInitializeAsync and fills
            // IAutoInitialize targets from the parameters.
            foreach (var target in PageAndViewModel(page))
            {
                (target as IInitialize)?.Initialize(parameters);
            }
        }

        public static void OnNavigatedFrom(Page page, INavigationParameters parameters)
        {
            foreach (var target in PageAndViewModel(GetCurrentPage(page)))
            {
                (target as INavigationAware)?.OnNavigatedFrom(parameters);
            }
        }

        public static void OnNavigatedTo(Page page, INavigationParameters parameters)
        {
            foreach (var target in PageAndViewModel(GetCurrentPage(page)))
            {
                (target as INavigationAware)?.OnNavigatedTo(parameters);
            }
        }

        public static void Destroy(Page page)
        {
            foreach (var child in GetPages(page))
            {
                foreach (var target in PageAndViewModel(child))
                {
                    (target as IDestructible)?.Destroy();
                }
            }
        }

        private static IEnumerable<object> PageAndViewModel(Page page)
        {
            if (page == null)
            {
                yield break;
            }

            yield return page;
            if (page.BindingContext != null && page.BindingContext != page)
            {
                yield return page.BindingContext;
            }
        }
    }
}
