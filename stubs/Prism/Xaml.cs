// Stand-in for the XAML parts of Prism.Forms: NavigateTo, GoBack, their parameters, DialogLayout and ShowDialog.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Common;
using Prism.Navigation;
using Prism.Services.Dialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Prism.Xaml
{
    public class Parameter : BindableObject
    {
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(object), typeof(Parameter));

        public string Key { get; set; }

        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }
    }
}

namespace Prism.Navigation.Xaml
{
    public class NavigationParameter : Prism.Xaml.Parameter
    {
    }

    public class NavigationParameters : List<NavigationParameter>
    {
    }

    // A command that navigates from the page of the element it is set on (or SourceElement's, or SourcePage).
    public abstract class NavigationExtensionBase : BindableObject, IMarkupExtension<ICommand>, ICommand
    {
        private Element targetElement;

        public Page SourcePage { get; set; }

        public Element SourceElement { get; set; }

        event EventHandler ICommand.CanExecuteChanged
        {
            add { }
            remove { }
        }

        ICommand IMarkupExtension<ICommand>.ProvideValue(IServiceProvider serviceProvider)
        {
            var valueTarget = serviceProvider?.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            targetElement = valueTarget?.TargetObject as Element;
            return this;
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ((IMarkupExtension<ICommand>)this).ProvideValue(serviceProvider);
        }

        /// <summary>
        /// CanExecute is always true and CanExecuteChanged ignores its handlers, so a second tap
        /// can start another navigation while one is still running. Prism's extension returns false
        /// while it is navigating and raises CanExecuteChanged when that state changes.
        /// </summary>
        bool ICommand.CanExecute(object parameter)
        {
            return true;
        }

        async void ICommand.Execute(object parameter)
        {
            try
            {
                var element = SourceElement ?? targetElement;
                var page = SourcePage ?? FindPage(element);
                var navigationService = (INavigationService)PrismApplicationBase.Current.Container.Resolve(typeof(INavigationService));
                if (navigationService is IPageAware pageAware)
                {
                    pageAware.Page = page;
                }

                await Navigate(navigationService, GetParameters(parameter, element ?? page));
            }
            catch (Exception e)
            {
                Trace.TraceError("Prism: {0} failed: {1}", GetType().Name, e);
            }
        }

        private protected abstract Task Navigate(INavigationService navigationService, INavigationParameters parameters);

        private static Page FindPage(Element element)
        {
            while (element != null && !(element is Page))
            {
                element = element.Parent;
            }

            return element as Page;
        }

        // XAML parameters take the source element's binding context so that their bindings resolve.
        private static INavigationParameters GetParameters(object parameter, Element source)
        {
            if (parameter is NavigationParameters xamlParameters)
            {
                var parameters = new Prism.Navigation.NavigationParameters();
                foreach (var xamlParameter in xamlParameters)
                {
                    xamlParameter.BindingContext = source?.BindingContext;
                    parameters.Add(xamlParameter.Key, xamlParameter.Value);
                }

                return parameters;
            }

            return parameter as INavigationParameters ?? new Prism.Navigation.NavigationParameters();
        }
    }

    public class NavigateToExtension : NavigationExtensionBase
    {
        public static readonly BindableProperty NameProperty =
            BindableProperty.Create(nameof(Name), typeof(string), typeof(NavigateToExtension));

        public string Name
        {
            get => (string)GetValue(NameProperty);
            set => SetValue(NameProperty, value);
        }

        private protected override Task Navigate(INavigationService navigationService, INavigationParameters parameters)
        {
            return navigationService.NavigateAsync(Name, parameters);
        }
    }

    public class GoBackExtension : NavigationExtensionBase
    {
        private protected override Task Navigate(INavigationService navigationService, INavigationParameters parameters)
        {
            return navigationService.GoBackAsync(parameters);
        }
    }
}

namespace Prism.Services.Dialogs.Xaml
{
    public static class DialogLayout
    {
        public static readonly BindableProperty MaskProperty =
            BindableProperty.CreateAttached("Mask", typeof(View), typeof(DialogLayout), null);

        public static readonly BindableProperty UseMaskProperty =
            BindableProperty.CreateAttached("UseMask", typeof(bool?), typeof(DialogLayout), null);

        public static readonly BindableProperty CloseOnBackgroundTappedProperty =
            BindableProperty.CreateAttached("CloseOnBackgroundTapped", typeof(bool?), typeof(DialogLayout), null);

        public static View GetMask(BindableObject bindable)
        {
            return (View)bindable.GetValue(MaskProperty);
        }

        public static void SetMask(BindableObject bindable, View value)
        {
            bindable.SetValue(MaskProperty, value);
        }

        public static bool? GetUseMask(BindableObject bindable)
        {
            return (bool?)bindable.GetValue(UseMaskProperty);
        }

        public static void SetUseMask(BindableObject bindable, bool? value)
        {
            bindable.SetValue(UseMaskProperty, value);
        }

        public static bool? GetCloseOnBackgroundTapped(BindableObject bindable)
        {
            return (bool?)bindable.GetValue(CloseOnBackgroundTappedProperty);
        }

        public static void SetCloseOnBackgroundTapped(BindableObject bindable, bool? value)
        {
            bindable.SetValue(CloseOnBackgroundTappedProperty, value);
        }
    }

    // A command that shows the named dialog, with the command parameter as its parameters when it is IDialogParameters.
    public class ShowDialogExtension : IMarkupExtension<ICommand>, ICommand
    {
        public string Name { get; set; }

        event EventHandler ICommand.CanExecuteChanged
        {
            add { }
            remove { }
        }

        ICommand IMarkupExtension<ICommand>.ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        bool ICommand.CanExecute(object parameter)
        {
            return true;
        }

        void ICommand.Execute(object parameter)
        {
            var dialogService = (IDialogService)PrismApplicationBase.Current.Container.Resolve(typeof(IDialogService));
            dialogService.ShowDialog(Name, parameter as IDialogParameters, null);
        }
    }
}
