/*
 * Backs a gas-station map page: it loads stations and their products from the API service, exposes
 * them as bindable collections, and drives the map camera through a bound MoveCameraRequest. Two
 * aggregator events start a load: a switch to page index 3 reloads the list, and a
 * selected-station id reloads and then centres on that station. Constants.defPos is shared state:
 * GetUserLocation writes the device position there, and LoadData and MoveToNearStation read it to
 * place the camera. Filters replace ListGasStation, while ListGasStationHistory keeps the full
 * list from the last successful load so FocusStation can restore it. The zoom and location
 * commands take the map itself as their parameter.
 */
using Prism.Commands;
using Prism.DryIoc;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CaltaNia.Extensions;
using CaltaNia.Helpers;
using CaltaNia.Interfaces;
using CaltaNia.Models;
using CaltaNia.Services.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.GoogleMaps.Bindings;
using Xamarin.Forms.Internals;
using PermissionStatus = Xamarin.Essentials.PermissionStatus;
using Map = Xamarin.Forms.GoogleMaps.Map;

namespace CaltaNia.ViewModels
{
    public class GasStationPageViewModel : ViewModelBase
    {
        private readonly INavigationService navigationService;
        private readonly IApiService apiService;
        /// <summary>
        /// Working zoom level. Each zoom command overwrites it from the map's rounded camera zoom
        /// before stepping, so the starting value of 10 only stands until the first press.
        /// </summary>
        private double nZoom = 10;
        private ObservableCollection<GasStationInfo> listGasStationHistory;
        private DelegateCommand<InfoWindowClickedEventArgs> infoWindowClickedCommand;
        private DelegateCommand<PinClickedEventArgs> pinClickedCommand;
        private GasStationInfo selectedStationInfo;
        private DelegateCommand<object> moveToPlace;
        /// <summary>
        /// Initialised here so MoveCamera has an instance even before any binding replaces it.
        /// </summary>
        private MoveCameraRequest moveCameraRequest = new MoveCameraRequest();
        private ObservableCollection<ProductInfo> listProductsType;
        private DelegateCommand<object> getUserLocation;
        private DelegateCommand<object> zoomMapMinusCommand;
        private DelegateCommand<object> zoomMapPlusCommand;
        private ObservableCollection<GasStationInfo> listGasStation;
        private bool isVisibleBackButton;
        /// <summary>
        /// Top margin of the page: 30 on non-Android platforms while a selected station is shown
        /// with the back button, 5 on Android in both states, and 0 otherwise.
        /// </summary>
        private Thickness _margin;

        public Thickness MarginPage
        {
            get { return _margin; }
            set { SetProperty(ref _margin, value); }
        }

        public bool IsVisibleBackButton
        {
            get { return isVisibleBackButton; }
            set { SetProperty(ref isVisibleBackButton, value); }
        }

        public ObservableCollection<GasStationInfo> ListGasStation
        {
            get { return listGasStation; }
            set { SetProperty(ref listGasStation, value); }
        }

        /// <summary>
        /// Last filter selection handed in by GetGasStationWithFilter. This class only stores it
        /// for binding.
        /// </summary>
        List<string> filterList = new List<string>();

        public List<string> FilterList
        {
            get
            {
                return filterList;
            }
            set
            {
                SetProperty(ref filterList, value);
            }
        }

        public ObservableCollection<ProductInfo> ListProductsType
        {
            get
            {
                return listProductsType;
            }
            set
            {
                SetProperty(ref listProductsType, value);
            }
        }

        public MoveCameraRequest MoveCameraRequest
        {
            get
            {
                return moveCameraRequest;
            }
            set
            {
                SetProperty(ref moveCameraRequest, value);
            }
        }

        public GasStationInfo SelectedStation
        {
            get { return selectedStationInfo; }
            set { SetProperty(ref selectedStationInfo, value); }
        }

        public ObservableCollection<GasStationInfo> ListGasStationHistory
        {
            get { return listGasStationHistory; }
            set { SetProperty(ref listGasStationHistory, value); }
        }

        public GasStationPageViewModel(IEventAggregator eventAggregator, INavigationService navigationService, IApiService apiService)
            : base(navigationService, apiService)
        {
            // The fields are filled from the application's Prism container, not from the
            // constructor parameters. Those parameters only go to the base class.
            this.navigationService = (Application.Current as PrismApplication).Container.Resolve<INavigationService>();
            this.apiService = (Application.Current as PrismApplication).Container.Resolve<IApiService>();

            // Subscribes on the UI thread with a weak subscriber reference. The filter lets
            // ShowContent run only for page index 3.
            eventAggregator.GetEvent<IContentViewPresenter>().Subscribe(ShowContent, ThreadOption.UIThread, false, indexpage => indexpage == 3);
            // Receives a station id string. OnSelectedItem reloads the data and centres on that
            // station.
            eventAggregator.GetEvent<ISelectedGasStation>().Subscribe(OnSelectedItem);
        }

        /// <summary>
        /// The property builds a new command on every read. Going back resets the page to its list
        /// state: no back button and a top margin of 0, or 5 on Android. Navigation then pops
        /// without being awaited.
        /// </summary>
        public DelegateCommand GoBackCommand => new DelegateCommand(() =>
        {
            Thickness marginPage = new Thickness(0);
            if (Device.RuntimePlatform == Device.Android)
            {
                marginPage = new Thickness(0, 5, 0, 0);
            }

            MarginPage = marginPage;
            IsVisibleBackButton = false;
            navigationService.GoBackAsync();
        });

        /// <summary>
        /// The commands below are created on first read and cached in their fields.
        /// </summary>
        public DelegateCommand<object> GetUserLocationCommand => getUserLocation ??
               (getUserLocation = new DelegateCommand<object>(GetUserLocation));

        public DelegateCommand<object> MoveToPlace => moveToPlace ??
               (moveToPlace = new DelegateCommand<object>(OnMoveToPlace));

        public DelegateCommand<InfoWindowClickedEventArgs> InfoWindowClickedCommand => infoWindowClickedCommand
          ?? (infoWindowClickedCommand = new DelegateCommand<InfoWindowClickedEventArgs>(OnInfoWindowClickedCommand));

        public DelegateCommand<PinClickedEventArgs> PinClickedCommand => pinClickedCommand ??
           (pinClickedCommand = new DelegateCommand<PinClickedEventArgs>(OnPinClickedCommand));

        public DelegateCommand<object> ZoomMapPlusCommand => zoomMapPlusCommand ??
           (zoomMapPlusCommand = new DelegateCommand<object>(OnZoomMapPlusCommand));

        public DelegateCommand<object> ZoomMapMinusCommand => zoomMapMinusCommand ??
                (zoomMapMinusCommand = new DelegateCommand<object>(OnZoomMapMinusCommand));

        /// <summary>
        /// Handles a station picked elsewhere: it shows the back button, reloads everything, then
        /// focuses the station with the matching id. For example, an obj equal to a loaded
        /// station's GasStationId, with both coordinates set, moves the camera to that station at
        /// zoom 17.
        /// </summary>
        private async void OnSelectedItem(string obj)
        {
            try
            {
                IsVisibleBackButton = true;
                Thickness marginPage = new Thickness(0, 30, 0, 0);
                if (Device.RuntimePlatform == Device.Android)
                {
                    marginPage = new Thickness(0, 5, 0, 0);
                }

                MarginPage = marginPage;
                await LoadData();
                // LoadData clears IsBusy in its finally block, so the flag is raised again here
                // for the lookup and cleared after it.
                IsBusy = true;
                try
                {
                    // LoadData finishes before this lookup, so ListGasStation holds fresh data. If
                    // the load failed, the list can be null or stale, and the inner catch records
                    // the failure.
                    var currentItem = ImTools.ArrayTools.FindFirst(ListGasStation, q => q.GasStationId == obj);
                    if (currentItem != null)
                    {
                        // Stations without coordinates are found but not focused, because
                        // FocusStation needs both values.
                        if (currentItem.Latitude != null && currentItem.Longitude != null)
                        {
                            FocusStation(currentItem);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ex.RecordException();
                }
                IsBusy = false;
            }
            catch (Exception ex)
            {
                ex.RecordException();
            }
        }

        /// <summary>
        /// Reached only for page index 3. LoadData starts without being awaited, so this returns
        /// before the data arrives, and any failures are recorded inside LoadData.
        /// </summary>
        private void ShowContent(int obj)
        {
            IsVisibleBackButton = false;
            Thickness marginPage = new Thickness(0);
            if (Device.RuntimePlatform == Device.Android)
            {
                marginPage = new Thickness(0, 5, 0, 0);
            }

            MarginPage = marginPage;
            LoadData();
        }

        /// <summary>
        /// Sets the selection, restores the full station list when the counts differ, and centres
        /// the camera at zoom 17 on the station. The station must have both coordinates, since
        /// Value on an empty nullable throws.
        /// </summary>
        public void FocusStation(GasStationInfo obj)
        {
            SelectedStation = obj;

            if (SelectedStation == null) return;
            // A count mismatch means a filter has narrowed the bound list, so the unfiltered
            // history is bound again.
            if (ListGasStation.Count != listGasStationHistory.Count)
            {
                ListGasStation = ListGasStationHistory;
            }
            MoveCameraRequest.MoveCamera(CameraUpdateFactory.NewCameraPosition(new CameraPosition(new Position(SelectedStation.Latitude.Value, SelectedStation.Longitude.Value), 17, 0, 0)));
        }

        /// <summary>
        /// Zooms out one whole level from the rounded camera zoom, with 1 as the floor. A camera at
        /// 5.6 rounds to 6 and moves to level 5. A camera at 1.4 rounds to 1, and nothing happens.
        /// </summary>
        private void OnZoomMapMinusCommand(object map)
        {
            nZoom = Math.Round((map as Map).CameraPosition.Zoom);
            if (nZoom <= 1) return;

            nZoom -= 1;

            setMapZoom(nZoom, map as Map);
        }

        private void OnZoomMapPlusCommand(object map)
        {
            // At the upper bound of 18, a plus press does nothing. The level is read back from
            // the map's camera, rounded to a whole step, so pinch gestures and camera moves at
            // level 17 are taken into account.
            nZoom = Math.Round((map as Map).CameraPosition.Zoom);
            if (nZoom >= 18) return;

            nZoom += 1;

            setMapZoom(nZoom, map as Map);
        }

        /// <summary>
        /// Converts a zoom level to a square span in degrees around the current camera target,
        /// halving it per level. Level 10 gives 360 / 1024, about 0.35 degrees, and level 5 gives
        /// 11.25 degrees. The move is animated.
        /// </summary>
        private void setMapZoom(double nZoom, Map mainMap)
        {
            var visible = 360 / Math.Pow(2, nZoom);
            mainMap.MoveToRegion(new MapSpan(mainMap.CameraPosition.Target, visible, visible), true);
        }

        /// <summary>
        /// Command entry for the location button. It turns off the map's built-in zoom controls,
        /// compass, my-location layer and my-location button, then runs the permission and location
        /// flow. Errors are recorded.
        /// </summary>
        private async void GetUserLocation(object obj)
        {
            var mainMap = obj as Map;
            try
            {
                mainMap.UiSettings.ZoomControlsEnabled = false;
                mainMap.UiSettings.CompassEnabled = false;
                mainMap.MyLocationEnabled = false;
                mainMap.UiSettings.ZoomControlsEnabled = false;
                mainMap.UiSettings.MyLocationButtonEnabled = false;

                await GetUserLocation();

            }
            catch (Exception ex)
            {
                ex.RecordException();
            }
        }

        /// <summary>
        /// Asks for location-when-in-use permission. If the first request is refused, it shows an
        /// alert and asks once more. With permission granted, it reads the last known location,
        /// stores it in Constants.defPos for LoadData and MoveToNearStation, and centres the camera
        /// there at zoom 17.
        /// </summary>
        public async Task GetUserLocation()
        {
            try
            {
                var status = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.LocationWhenInUse>();
                if (status != PermissionStatus.Granted)
                {
                    status = await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.LocationWhenInUse>();
                    if (status != PermissionStatus.Granted)
                    {
                        await (Application.Current as PrismApplication).MainPage.DisplayAlert("Запрос разрешений", "Для поиска ближайших АЗС нужно включить GPS/ГЛОНАСС", "OK");

                        status = await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.LocationWhenInUse>();
                    }
                }

                if (status == PermissionStatus.Granted)
                {
                    try
                    {
                        var location = await Xamarin.Essentials.Geolocation.GetLastKnownLocationAsync();

                        // A location with a zero latitude or a zero longitude is ignored, so
                        // defPos and the camera keep their previous values.
                        if (location != null && (location != null ? location.Latitude != 0 : false) && (location != null ? location.Longitude != 0 : false))
                        {
                            Constants.defPos = new Position(location.Latitude, location.Longitude);
                            await MoveCameraRequest.MoveCamera(CameraUpdateFactory.NewCameraPosition(new CameraPosition(new Position(location.Latitude, location.Longitude), 17, 0, 0)));
                        }
                    }
                    catch (FeatureNotSupportedException fnsEx)
                    {
                        // Handle not supported on device exception
                        fnsEx.RecordException();
                        await (Application.Current as PrismApplication).MainPage.DisplayAlert("Местоположение", fnsEx.Message, "OK");
                    }
                    catch (FeatureNotEnabledException fneEx)
                    {
                        // Handle not enabled on device exception
                        fneEx.RecordException();
                        await (Application.Current as PrismApplication).MainPage.DisplayAlert("Местоположение", fneEx.Message, "OK");
                    }
                    catch (PermissionException pEx)
                    {
                        // Handle permission exception
                        pEx.RecordException();
                        await (Application.Current as PrismApplication).MainPage.DisplayAlert("Местоположение", pEx.Message, "OK");
                    }
                    catch (Exception ex)
                    {
                        // Unable to get location
                        ex.RecordException();
                        await (Application.Current as PrismApplication).MainPage.DisplayAlert("Местоположение", ex.Message, "OK");
                    }
                }
                else if (status != PermissionStatus.Unknown)
                {
                    await (Application.Current as PrismApplication).MainPage.DisplayAlert("Местоположение недоступно", "Не можем показать ближайшие АЗС, потому что Вы не говорите где Вы. Придётся долго скролить карту", "OK");
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Ignores its argument and centres at zoom 17 on SelectedStation, which must be non-null
        /// with both coordinates set.
        /// </summary>
        private void OnMoveToPlace(object sender)
        {
            MoveCameraRequest.MoveCamera(CameraUpdateFactory.NewCameraPosition(new CameraPosition(
                new Position(SelectedStation.Latitude.Value, SelectedStation.Longitude.Value), 17, 0, 0)));
        }

        /// <summary>
        /// Opens the detail page with the tapped pin's bound station under the key GasStationInfo,
        /// so the detail page must read that key. Navigation is not awaited.
        /// </summary>
        private void OnInfoWindowClickedCommand(InfoWindowClickedEventArgs args)
        {
            var gasStationInfo = args.Pin.BindingContext as GasStationInfo;

            var navParams = new NavigationParameters();
            navParams.Add("GasStationInfo", gasStationInfo);

            navigationService.NavigateAsync("DetailGasStation", navParams);
            return;
        }

        /// <summary>
        /// A pin tap selects the station bound to that pin and moves the camera to it. The pin's
        /// BindingContext must be a GasStationInfo with coordinates.
        /// </summary>
        private void OnPinClickedCommand(PinClickedEventArgs args)
        {
            SelectedStation = args.Pin.BindingContext as GasStationInfo;
            OnMoveToPlace(SelectedStation);
        }

        /// <summary>
        /// Fetches stations, products and product types one after another. The collections are
        /// rebuilt only when the station and product calls both succeed; otherwise the previous
        /// data stays. In both cases the camera then goes to Constants.defPos and the user's
        /// location is requested, which can move the camera again.
        /// </summary>
        public async Task LoadData()
        {
            IsBusy = true;

            try
            {
                var apiResponseGasStation = await apiService.GasStationService().GetGasStationList(false);
                var apiResponseListProduct = await apiService.GasStationService().GetProductListAtGasStation();
                var apiResponseListProductType = await apiService.GasStationService().GetProductTypeListAtGasStation();
                if (apiResponseGasStation.Success && apiResponseListProduct.Success)
                {
                    ListGasStation = apiResponseGasStation.Data;

                    var listProduct = apiResponseListProduct.Data;

                    foreach (var item in ListGasStation)
                    {
                        // Products are attached by GasStationId, so a station with no matching
                        // product gets an empty list, not null.
                        item.ProductsGasStation = listProduct.Where(q => q.GasStationId == item.GasStationId).ToList();
                    }

                    var distinctItem = listProduct.Select(i => new ProductInfo() { ProductCategory = i.ProductCategory, ProductName = i.ProductName }).Distinct().ToList();

                    ListProductsType = new ObservableCollection<ProductInfo>();

                    foreach (var item in distinctItem)
                    {
                        // Every category other than "Топливо" is folded into "Услуги", so
                        // ListProductsType holds at most those two category values.
                        if (item.ProductCategory != "Топливо")
                        {
                            item.ProductCategory = "Услуги";
                        }
                        ListProductsType.Add(item);
                    }

                    // A separate collection holds the full, unfiltered list. Filters replace
                    // ListGasStation and leave this one as the restore point for FocusStation.
                    ListGasStationHistory = new ObservableCollection<GasStationInfo>(ListGasStation);

                    // An explicit notification once every station item has its products attached.
                    RaisePropertyChanged(nameof(ListGasStation));
                }

                try
                {
                    // The default position is shown first, so the camera has a place while the
                    // permission and location steps are awaited. A failure here is recorded
                    // without undoing the data load.
                    await MoveCameraRequest.MoveCamera(CameraUpdateFactory.NewCameraPosition(new CameraPosition(Constants.defPos, 17, 0, 0)));
                    await GetUserLocation();
                }
                catch (Exception ex)
                {
                    ex.RecordException();
                }
            }
            catch (Exception ex)
            {
                ex.RecordException();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Applies a filter result: it stores the selected filter items, binds a copy of the given
        /// list as ListGasStation, then starts MoveToNearStation without awaiting it.
        /// ListGasStationHistory is left unchanged.
        /// </summary>
        public async Task GetGasStationWithFilter(List<string> items, ObservableCollection<GasStationInfo> list)
        {
            IsBusy = true;
            try
            {
                await Task.Run(() =>
                {
                    FilterList = items;
                    ListGasStation = new ObservableCollection<GasStationInfo>(list);
                });

                MoveToNearStation();
            }
            catch (Exception ex)
            {
                ex.RecordException();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Centres on the station closest to Constants.defPos among those with coordinates. If
        /// defPos has a zero latitude or longitude, the first station is selected instead, and the
        /// same fallback runs after any exception.
        /// </summary>
        public async void MoveToNearStation()
        {
            try
            {
                // Starting bound: a station whose distance is not below 1e6 is never chosen. A
                // list holding only such stations leaves the camera where it is.
                double minDist = 1e6;
                GasStationInfo closestStation = null;

                if (Constants.defPos.Latitude != 0 && Constants.defPos.Longitude != 0)
                {
                    // Stations missing either coordinate are skipped, because Value would throw
                    // for them.
                    foreach (var station in ListGasStation.Where(x => x.Latitude.HasValue && x.Longitude.HasValue))
                    {
                        var dist = ObjectExtensions.DistanceBetween(Constants.defPos, new Position(station.Latitude.Value, station.Longitude.Value));

                        if (dist < minDist)
                        {
                            minDist = dist;
                            closestStation = station;
                        }
                    }

                    //В филтрах был полностью очищен список АЗС, в таком случае менять центор метри не нужно. После того как отчистился список АЗС, были очищены фильтры и пользоватлеь нажимает кнопку применить, где не нужно менять положение камеры, список и так будет пустым
                    if (closestStation != null)
                    {
                        await MoveCameraRequest.MoveCamera(CameraUpdateFactory.NewCameraPosition(new CameraPosition(new Position(closestStation.Latitude.Value, closestStation.Longitude.Value), 17, 0, 0)));
                    }
                }
                else
                {
                    // Without a known position the first listed station is chosen. An empty list
                    // leaves SelectedStation null and the camera unchanged.
                    SelectedStation = ListGasStation.FirstOrDefault();

                    if (SelectedStation != null)
                    {
                        OnMoveToPlace(null);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.RecordException();

                SelectedStation = ListGasStation.FirstOrDefault();

                if (SelectedStation != null)
                {
                    OnMoveToPlace(null);
                }
            }
        }
    }
}
