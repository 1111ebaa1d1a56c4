/*
 * Shows the details of one gas station passed in through navigation. It splits the station's
 * products into fuel and other services and can open the device's map app at the station's
 * coordinates. Initialize must run first, because it sets GasStationInfo, which LaunchMapAppAsync
 * depends on, and it also picks a top margin for the platform.
 */
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CaltaNia.Extensions;
using CaltaNia.Helpers;
using CaltaNia.Models;
using CaltaNia.Services.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CaltaNia.ViewModels
{
    public class DetailGasStationViewModel : ViewModelBase
    {
        //  Отступ для IOS-мобил
        public Thickness Margin { get => margin; set => SetProperty(ref margin, value); }

        public GasStationInfo GasStationInfo { get => gasStation; set => SetProperty(ref gasStation, value); }

        public ObservableCollection<ProductAtGasStation> ListGasType { get => listProductsType; set => SetProperty(ref listProductsType, value); }

        public ObservableCollection<ProductAtGasStation> ServiceProducts { get => serviceProducts; set => SetProperty(ref serviceProducts, value); }

        private ObservableCollection<ProductAtGasStation> listProductsType = null;
        private GasStationInfo gasStation = null;
        private ObservableCollection<ProductAtGasStation> serviceProducts = null;

        /// <summary>
        /// The default top margin, kept on iOS models for which Settings.MarginForIOS returns false
        /// and on platforms other than iOS and Android.
        /// </summary>
        Thickness margin = new Thickness(0, 20, 0, 0);

        public DetailGasStationViewModel(INavigationService navigationService, IApiService apiService) : base(navigationService, apiService)
        {
        }

        public DelegateCommand OpenLocalMap => openLocalMap ?? (openLocalMap = new DelegateCommand(LaunchMapAppAsync));

        private DelegateCommand openLocalMap;

        public async void LaunchMapAppAsync()
        {
            try
            {
                // Does nothing until Initialize has set a station. A station without a latitude or
                // longitude throws on Value, and the error is recorded.
                if (GasStationInfo != null)
                {
                    var location = new Location
                    (
                        GasStationInfo.Latitude.Value,
                        GasStationInfo.Longitude.Value
                    );
                    // Android opens the map at the bare location; other platforms also pass
                    // driving mode and the station name.
                    if (Device.RuntimePlatform == Device.Android)
                        await Map.OpenAsync(location);
                    else
                    {
                        var options = new MapLaunchOptions { NavigationMode = Xamarin.Essentials.NavigationMode.Driving, Name = GasStationInfo.Name };
                        await Map.OpenAsync(location, options);
                    }
                }
            }
            catch (Exception exception)
            {
                exception.RecordException();
            }
        }

        public override void Initialize(INavigationParameters parameters)
        {
            try
            {
                // A missing parameter leaves GasStationInfo null, so the next line throws and
                // every later step is skipped, including the margin.
                GasStationInfo = parameters.GetValue<GasStationInfo>("GasStationInfo");
                // StoreType is overwritten with the text of the distance from Constants.defPos to
                // the station's position.
                GasStationInfo.StoreType = Constants.defPos.DistanceBetween(GasStationInfo.Position).ToString();
                // The two filters are complements, so every product lands in exactly one of the
                // lists, including products whose category is null.
                List<ProductAtGasStation> fuelProducts = GasStationInfo.ProductsGasStation.Where(q => q.ProductCategory == "Топливо").ToList();
                List<ProductAtGasStation> otherProducts = GasStationInfo.ProductsGasStation.Where(q => q.ProductCategory != "Топливо").ToList();

                ListGasType = new ObservableCollection<ProductAtGasStation>(fuelProducts);
                ServiceProducts = new ObservableCollection<ProductAtGasStation>(otherProducts);

                // Raised again because StoreType was changed after the setter had already sent its
                // notification.
                RaisePropertyChanged(nameof(GasStationInfo));
                if (Device.RuntimePlatform == Device.iOS && Settings.MarginForIOS(DeviceInfo.Model))
                    Margin = new Thickness(0, 40, 0, 0);
                else if (Device.RuntimePlatform == Device.Android)
                    Margin = new Thickness(0, 10, 0, 0);
            }
            catch (Exception exception)
            {
                exception.RecordException();
            }
        }
    }
}
