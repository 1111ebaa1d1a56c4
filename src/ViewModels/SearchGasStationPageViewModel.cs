/*
 * Lets the user filter a list of gas stations received through navigation and pick one. Initialize
 * stores that list, keeps a separate full copy as the filter source, and keeps the parent page's
 * view model. The text-changed command rebuilds the displayed list from the full copy. Selecting a
 * station tells the parent to focus it and goes back with the station as a navigation parameter.
 */
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using CaltaNia.Extensions;
using CaltaNia.Helpers;
using CaltaNia.Models;
using CaltaNia.Services.Interfaces;
using CaltaNia.Views;
using Xamarin.Forms;

namespace CaltaNia.ViewModels
{
    public class SearchGasStationPageViewModel:ViewModelBase
    {
        private DelegateCommand<object> goBackCommand;
        private ObservableCollection<GasStationInfo> listGasStation;
        private DelegateCommand<object> selectedGasStation;
        private GasStationPageViewModel Parent;
        private readonly INavigationService navigationService;
        private readonly IApiService apiService;

        public SearchGasStationPageViewModel(INavigationService navigationService, IApiService apiService) : base(navigationService,apiService)
        {
            this.navigationService = navigationService;
            this.apiService = apiService;
        }
        private DelegateCommand<object> textChangedCommand;

        public ObservableCollection<GasStationInfo> ListGasStation
        {
            get => listGasStation;
            set { SetProperty(ref listGasStation, value); }
        }


        public DelegateCommand<object> TextChangedCommand => textChangedCommand ?? (textChangedCommand = new DelegateCommand<object>(OnTextChanged));

        public DelegateCommand<object> GoBackCommand => goBackCommand ?? (goBackCommand = new DelegateCommand<object>(OnGoBackCommand));
        public DelegateCommand<object> SelectedGasStation => selectedGasStation ?? (selectedGasStation = new DelegateCommand<object>(OnSelectedGasStation));



        /// <summary>
        /// Filtering starts at two characters and matches a case-insensitive substring of the name
        /// or the address: "ab" matches "Abc". A single character leaves the list unchanged, and
        /// empty text restores the full list.
        /// </summary>
        private void OnTextChanged(object sender)
        {
            if (sender.ToString().Length > 1)
            {
                var searchText = sender.ToString();
                var filteredData = ListGasStationHistory.Where(item => item.Name.ToLower().Contains(searchText.ToLower())  || item.Address.ToLower().Contains(searchText.ToLower()));
                ListGasStation = new ObservableCollection<GasStationInfo>(filteredData);
            }

            if (sender.ToString().Length == 0)
            {
                ListGasStation =new ObservableCollection<GasStationInfo>(ListGasStationHistory);
            }
        }

        /// <summary>
        /// Unfiltered copy that every search starts from, so narrowing and then widening the text
        /// still finds all stations.
        /// </summary>
        public ObservableCollection<GasStationInfo> ListGasStationHistory { get; set; }

        private void OnGoBackCommand(object obj)
        {
            try
            {

                navigationService.GoBackAsync();
            }
            catch (Exception ex)
            {
                ex.RecordException();
            }
        }


        /// <summary>
        /// The command parameter is the ListView itself. Its selected station goes to Parent
        /// directly and also travels back under the "GasStation" key.
        /// </summary>
        private void OnSelectedGasStation(object listView)
        {
            try
            {
                var parameters = new NavigationParameters { { "GasStation", (listView as ListView).SelectedItem as GasStationInfo } };
                Parent?.FocusStation((listView as ListView).SelectedItem as GasStationInfo);
                navigationService.GoBackAsync(parameters);
            }
            catch (Exception exception)
            {
                exception.RecordException();
            }
        }


        public override void Initialize(INavigationParameters parameters)
        {
            ListGasStation = parameters.GetValue<ObservableCollection<GasStationInfo>>("GasStations");
            // A separate collection, so the later reassignments of ListGasStation leave the search
            // source unchanged.
            ListGasStationHistory = new ObservableCollection<GasStationInfo>(ListGasStation);
            Parent = parameters.GetValue<GasStationPageViewModel>("Parent");
        }
    }
}
