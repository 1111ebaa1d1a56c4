// Stand-in for Prism.Forms / Prism.DryIoc.Forms: the application base that builds the container and starts the app.
using System;
using System.Diagnostics;
using Prism.Common;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services.Dialogs;
using Xamarin.Forms;

namespace Prism
{
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }

    public abstract class PrismApplicationBase : Application
    {
        protected PrismApplicationBase(IPlatformInitializer platformInitializer)
        {
            var container = new Container();
            Container = container;
            container.RegisterInstance(typeof(IContainerProvider), container);
            container.RegisterInstance(typeof(IContainerRegistry), container);
            // Only these services and the container are registered ahead of the platform and app
            // types, while Prism.Forms also registers services such as IPageDialogService and
            // IDeviceService.
            container.Register(typeof(INavigationService), typeof(PageNavigationService));
            container.RegisterSingleton(typeof(IDialogService), typeof(DialogService));
            container.RegisterSingleton(typeof(IEventAggregator), typeof(EventAggregator));

            platformInitializer?.RegisterTypes(container);
            RegisterTypes(container);

            ViewModelLocator.ViewModelFactory = CreateViewModel;
            ModalPopped += OnModalPopped;

            NavigationService = (INavigationService)container.Resolve(typeof(INavigationService));
            OnInitialized();
        }

        public static new PrismApplicationBase Current => Application.Current as PrismApplicationBase;

        public IContainerProvider Container { get; }

        protected INavigationService NavigationService { get; }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();

        private object CreateViewModel(BindableObject view, Type viewModelType)
        {
            if (!(view is Page page))
            {
                return Container.Resolve(viewModelType);
            }

            var navigationService = (INavigationService)Container.Resolve(typeof(INavigationService));
            if (navigationService is IPageAware pageAware)
            {
                pageAware.Page = page;
                return Container.Resolve(viewModelType, (typeof(INavigationService), navigationService), (typeof(IPageAware), pageAware));
            }

            return Container.Resolve(viewModelType, (typeof(INavigationService), navigationService));
        }

        // A modal page popped by the host (the hardware back button) leaves the stack without the
        // navigation service, so its lifecycle calls are made here.
        private void OnModalPopped(object sender, ModalPoppedEventArgs e)
        {
            try
            {
                if (PageUtilities.IsPoppedByService(e.Modal))
                {
                    return;
                }

                if (e.Modal is DialogHostPage dialogHost)
                {
                    dialogHost.Close(null);
                    return;
                }

                var parameters = new NavigationParameters();
                PageUtilities.OnNavigatedFrom(e.Modal, parameters);
                PageUtilities.OnNavigatedTo(PageUtilities.GetCurrentPage(null), parameters);
                PageUtilities.Destroy(e.Modal);
            }
            catch (Exception ex)
            {
                Trace.TraceError("Prism: handling the popped modal page {0} failed: {1}", e.Modal?.GetType().FullName, ex);
            }
        }
    }
}

namespace Prism.DryIoc
{
    public abstract class PrismApplication : PrismApplicationBase
    {
        protected PrismApplication(IPlatformInitializer initializer) : base(initializer)
        {
        }
    }
}
