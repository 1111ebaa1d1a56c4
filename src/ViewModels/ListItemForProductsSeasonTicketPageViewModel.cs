/*
 * Shows a list of products and a title, both taken from navigation parameters in Initialize.
 * Unlike the gas-station list, Products starts null and stays null when no "Products" parameter is
 * passed. Nothing here catches exceptions from reading the parameters.
 */
namespace CaltaNia.ViewModels
{
    using Prism.Navigation;
    using System.Collections.ObjectModel;
    using CaltaNia.Interfaces;
    using CaltaNia.Models;
    using CaltaNia.Services.Interfaces;
    public class ListItemForProductsSeasonTicketPageViewModel : ViewModelBase
    {
        private readonly INavigationService navigationService;
        private IApiService apiService;

        private ObservableCollection<Product> products;
        public ObservableCollection<Product> Products
        {
            get => products;
            set => SetProperty(ref products, value);
        }

        public ListItemForProductsSeasonTicketPageViewModel(INavigationService navigationService, IApiService apiService)
            : base(navigationService, apiService)
        {
            this.navigationService = navigationService;
            this.apiService = apiService;
        }

        public override void Initialize(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("Products"))
            {
                Products = parameters.GetValue<ObservableCollection<Product>>("Products");
            }
            // Read independently of the list, so either parameter can be passed without the other.
            if (parameters.ContainsKey("Title"))
            {
                this.Title = parameters.GetValue<string>("Title");
            }
        }
    }
}
