/*
 * Shows a list of gas stations and a page title, both passed in as navigation parameters. When the
 * list is empty, the page shows a fixed label for the whole network instead. IsAllAzsStat drives
 * that label.
 */
namespace CaltaNia.ViewModels
{
    using Prism.Navigation;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using CaltaNia.Extensions;
    using CaltaNia.Interfaces;
    using CaltaNia.Models;
    using CaltaNia.Services.Interfaces;

        public class ListItemForGasStationSeasonTicketPageViewModel : ViewModelBase
    {
        private readonly INavigationService navigationService;
        private IApiService apiService;

        /// <summary>
        /// Starts empty rather than null, so IsAllAzsStat can be read before Initialize and is then
        /// true.
        /// </summary>
        private ObservableCollection<GasStationExt> gasStations = new ObservableCollection<GasStationExt>();
        public ObservableCollection<GasStationExt> GasStations
        {
            get => gasStations;
            set => SetProperty(ref gasStations, value);
        }

        public string AllAzsStat => "Все АЗС сети \"Северойл\"";
        /// <summary>
        /// Computed on every read and raises no notification of its own, which is why Initialize
        /// raises it by hand.
        /// </summary>
        public bool IsAllAzsStat => !GasStations.Any();

        public ListItemForGasStationSeasonTicketPageViewModel(INavigationService navigationService, IApiService apiService)
            : base(navigationService, apiService)
        {
            this.navigationService = navigationService;
            this.apiService = apiService;
        }

        public override void Initialize(INavigationParameters parameters)
        {
            try
            {
                if (parameters.ContainsKey("GasStations"))
                {
                    GasStations = parameters.GetValue<ObservableCollection<GasStationExt>>("GasStations");
                }

                if (parameters.ContainsKey("Title"))
                {
                    this.Title = parameters.GetValue<string>("Title");
                }

                // Raised after both parameters are read, so the label's visibility matches the
                // list just received.
                RaisePropertyChanged(nameof(IsAllAzsStat));
            }
            catch (Exception e)
            {
                e.RecordException();
            }
        }
    }
}
