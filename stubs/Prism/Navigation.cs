// Stand-in for Prism.Navigation (Prism.Core / Prism.Forms): navigation by page name, parameters and the page lifecycle interfaces.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public interface INavigationService
    {
        Task<INavigationResult> NavigateAsync(string name);

        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters);

        Task<INavigationResult> GoBackAsync();

        Task<INavigationResult> GoBackAsync(INavigationParameters parameters);
    }

    public interface INavigationResult
    {
        bool Success { get; }

        Exception Exception { get; }
    }

    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        void Add(string key, object value);

        bool ContainsKey(string key);

        T GetValue<T>(string key);
    }

    public interface IInitialize
    {
        void Initialize(INavigationParameters parameters);
    }

    public interface INavigationAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);

        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface IDestructible
    {
        void Destroy();
    }

    public class NavigationParameters : ParametersBase, INavigationParameters
    {
        public NavigationParameters()
        {
        }

        // Reads a query such as "a=b&c=d" (a leading '?' is skipped); values stay strings.
        public NavigationParameters(string query)
        {
            if (string.IsNullOrEmpty(query))
            {
                return;
            }

            foreach (var pair in query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var separator = pair.IndexOf('=');
                var key = Uri.UnescapeDataString(separator < 0 ? pair : pair.Substring(0, separator));
                var value = separator < 0 ? null : Uri.UnescapeDataString(pair.Substring(separator + 1));
                Add(key, value);
            }
        }
    }

    internal class NavigationResult : INavigationResult
    {
        public NavigationResult(Exception exception)
        {
            Success = exception == null;
            Exception = exception;
        }

        public bool Success { get; }

        public Exception Exception { get; }
    }

    // Navigates from its page, or, with no page, from the page the application shows.
    public class PageNavigationService : INavigationService, IPageAware
    {
        private readonly IContainerProvider container;

        public PageNavigationService(IContainerProvider container)
        {
            this.container = container;
        }

        public Page Page { get; set; }

        public Task<INavigationResult> NavigateAsync(string name)
        {
            return NavigateAsync(name, null);
        }

        // "/Name" replaces the main page and destroys the old pages; "Name" pushes onto the
        // NavigationPage the current page is in, else modally.
        public async Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(name))
                {
                    throw new ArgumentException("A page name is required.", nameof(name));
                }

                var queryStart = name.IndexOf('?');
                var path = queryStart < 0 ? name : name.Substring(0, queryStart);
                var navigationParameters = new NavigationParameters(queryStart < 0 ? null : name.Substring(queryStart + 1));
                foreach (var parameter in parameters ?? Enumerable.Empty<KeyValuePair<string, object>>())
                {
                    navigationParameters.Add(parameter.Key, parameter.Value);
                }

                var application = Application.Current ?? throw new InvalidOperationException("There is no application.");
                // The whole path with its slashes trimmed is looked up as one registered name, so
                // "/NavigationPage/Main" resolves a page named "NavigationPage/Main". Prism
                // instead builds one page per segment and nests Main inside a NavigationPage.
                var page = (Page)container.Resolve(typeof(Page), path.Trim('/'));
                if (ViewModelLocator.GetAutowireViewModel(page) == null)
                {
                    ViewModelLocator.SetAutowireViewModel(page, true);
                }

                PageUtilities.Initialize(page, navigationParameters);
                // No page is asked whether it may be left, so this stub navigates straight away.
                // Prism first consults IConfirmNavigation and IConfirmNavigationAsync on the
                // current page and cancels the navigation if they refuse.
                var current = PageUtilities.GetCurrentPage(Page);

                if (path.StartsWith("/"))
                {
                    var oldPages = new List<Page>();
                    oldPages.AddRange(PageUtilities.GetModalStack().Reverse());
                    if (application.MainPage != null)
                    {
                        oldPages.Add(application.MainPage);
                    }

                    PageUtilities.OnNavigatedFrom(current, navigationParameters);
                    while (PageUtilities.GetModalStack().Count > 0)
                    {
                        await PageUtilities.PopModalAsync();
                    }

                    application.MainPage = page;
                    PageUtilities.OnNavigatedTo(page, navigationParameters);
                    foreach (var oldPage in oldPages)
                    {
                        PageUtilities.Destroy(oldPage);
                    }
                }
                else
                {
                    if (current == null)
                    {
                        throw new InvalidOperationException($"There is no page to push {path} from.");
                    }

                    var navigationPage = PageUtilities.FindNavigationPage(current);
                    PageUtilities.OnNavigatedFrom(current, navigationParameters);
                    if (navigationPage != null)
                    {
                        // Both the push here and the modal push below pass animated false, as do
                        // the pops in GoBackAsync. Prism animates these transitions unless it is
                        // told not to.
                        await navigationPage.PushAsync(page, false);
                    }
                    else
                    {
                        await application.MainPage.Navigation.PushModalAsync(page, false);
                    }

                    PageUtilities.OnNavigatedTo(page, navigationParameters);
                }

                return new NavigationResult(null);
            }
            catch (Exception e)
            {
                Trace.TraceError("Prism: navigation to '{0}' failed: {1}", name, e);
                return new NavigationResult(e);
            }
        }

        public Task<INavigationResult> GoBackAsync()
        {
            return GoBackAsync(null);
        }

        // Pops this service's page (or the page shown) from its NavigationPage or the modal stack.
        public async Task<INavigationResult> GoBackAsync(INavigationParameters parameters)
        {
            try
            {
                var navigationParameters = new NavigationParameters();
                foreach (var parameter in parameters ?? Enumerable.Empty<KeyValuePair<string, object>>())
                {
                    navigationParameters.Add(parameter.Key, parameter.Value);
                }

                var page = PageUtilities.GetCurrentPage(Page) ?? throw new InvalidOperationException("There is no page to go back from.");
                var navigationPage = PageUtilities.FindNavigationPage(page);
                var root = PageUtilities.GetRootPage(page);
                var modalStack = PageUtilities.GetModalStack();
                Page leaving;

                if (navigationPage != null && navigationPage.CurrentPage == page && navigationPage.Navigation.NavigationStack.Count > 1)
                {
                    PageUtilities.OnNavigatedFrom(page, navigationParameters);
                    await navigationPage.PopAsync(false);
                    leaving = page;
                }
                else if (modalStack.Contains(root))
                {
                    if (modalStack.Last() != root)
                    {
                        throw new InvalidOperationException($"{root.GetType().FullName} is not the top modal page.");
                    }

                    PageUtilities.OnNavigatedFrom(page, navigationParameters);
                    await PageUtilities.PopModalAsync();
                    leaving = root;
                }
                else
                {
                    throw new InvalidOperationException($"There is no page to go back to from {page.GetType().FullName}.");
                }

                PageUtilities.OnNavigatedTo(PageUtilities.GetCurrentPage(null), navigationParameters);
                PageUtilities.Destroy(leaving);
                return new NavigationResult(null);
            }
            catch (Exception e)
            {
                Trace.TraceError("Prism: going back failed: {0}", e);
                return new NavigationResult(e);
            }
        }
    }
}
