/*
 * Shared base for the view models. It stores the navigation and API services, creates a
 * ValidationHelper and takes the YandexMetrica implementation. It exposes bindable Title and
 * IsBusy through BindableBase.SetProperty, which raises PropertyChanged only when the value
 * actually changes. Prism's initialize, navigation and destroy hooks are empty virtual methods, so
 * subclasses override only the ones they need. ViewToPageViewModel adds nothing beyond the base
 * constructor.
 */
using MvvmValidation;
using Prism.Mvvm;
using Prism.Navigation;
using CaltaNia.Models;
using CaltaNia.Services.Interfaces;
using YandexMetricaPCL;

namespace CaltaNia.ViewModels
{
    public class ViewModelBase : BindableBase,IInitialize,INavigationAware, IDestructible
    {
        private string title;
        private bool isBusy;
        protected ValidationHelper Validator { get; private set; }
        protected IYandexMetrica YandexMetrica { get; private set; }

        /// <summary> 
        /// Сервис навигации
        /// </summary>
        public INavigationService NavigationService { get; private set; }
        
        /// <summary> 
        /// Сервис для работы с API
        /// </summary>
        public IApiService ApiService { get;  }

        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        /// <summary>
        /// One flag shared by all the work a view model does, so the last assignment wins. An
        /// operation that clears it in its finally ends the busy state even while another is still
        /// running.
        /// </summary>
        public bool IsBusy
        {
            get => isBusy;
            set => SetProperty(ref isBusy, value);
        }

        public ViewModelBase(INavigationService navigationService,IApiService apiService)
        {
            NavigationService = navigationService;
            ApiService = apiService;       
            Validator = new ValidationHelper();
            // Read from the library's static Implementation property once per view model.
            YandexMetrica = YandexMetricaPCL.YandexMetrica.Implementation;
         
        }

        public virtual void Initialize(INavigationParameters parameters)
        {
            
        }

        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
         
        }

        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
            
        }

        /// <summary>
        /// Евент для страниц, который отслеживает событие о закрытии страницы (Например: НАЖАТИЕ НА КНОПКУ НАЗАД И ПЕРЕХОД НА ДРУГУЮ СТРАНИЦУ БЕЗ БЭКНАВИГАЦИИ)
        /// </summary>
        public virtual void Destroy()
        {
        
        }

       
    }

    /// <summary>
    /// Concrete view model with only the base behavior, for views that need no logic of their own.
    /// </summary>
    public class ViewToPageViewModel : ViewModelBase
    {
        public ViewToPageViewModel(INavigationService navigationService,IApiService apiService) : base(navigationService, apiService)
        {
            
        }
    }
}
