/*
 * Drives a filter page where the user picks fuel and service products, and narrows the parent
 * page's gas stations to those that offer every picked product. Initialize reads the current
 * selection, the parent view model and the product list from navigation parameters, then splits
 * the products into fuel and non-fuel groups. If a selection already exists, Initialize replays it
 * onto the page's buttons. Each product button tap toggles its highlight and its name in
 * dynamicFilterList. The filter command then matches stations against that list and hands the
 * result to the parent after navigating back.
 */
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using RedCorners.Forms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CaltaNia.Controls;
using CaltaNia.Extensions;
using CaltaNia.Models;
using CaltaNia.Services.Interfaces;
using CaltaNia.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CaltaNia.ViewModels
{
    public class FilterGasStationPageViewModel : ViewModelBase
    {
        public FilterGasStationPageViewModel(IPageAware pageAware, INavigationService navigationService, IApiService apiService)
            : base(navigationService, apiService) 
        {
            this.pageAware = pageAware;

            this.navigationService = navigationService;
            this.apiService = apiService;
        }

        #region -- Private helpers --
        /// <summary>
        /// Names of the selected products. Initialize replaces it with the "FilterList" navigation
        /// value, and toggling, clearing and filtering all read or change this list.
        /// </summary>
        private List<string> dynamicFilterList = new List<string>();
        /// <summary>
        /// True only while Initialize replays an existing selection, which flips the toggle logic
        /// in OnFilterElementButtonCommand so buttons are highlighted without their names being
        /// added twice.
        /// </summary>
        private bool isLoaded = default;
        #endregion
        #region -- Public properties --
        /// <summary>
        /// Supplies the station history to filter and receives the filtered result.
        /// </summary>
        public GasStationPageViewModel Parent { get => parent; set => SetProperty(ref parent, value); }

        public ObservableCollection<ProductInfo> ListProductsType { get => listProductsType; set => SetProperty(ref listProductsType, value); }

        public ObservableCollection<ProductInfo> ServiceProducts { get => serviceProducts; set => SetProperty(ref serviceProducts, value); }

        #endregion
        #region -- private propety and command

        DelegateCommand<object> filterContentCommand;
        ObservableCollection<ProductInfo> listProductsType;
        ObservableCollection<ProductInfo> serviceProducts;
        DelegateCommand<object> filterButtonCommand;
        GasStationPageViewModel parent;
        private readonly IPageAware pageAware;
        INavigationService navigationService { get; }
        IApiService apiService { get; }
        DelegateCommand<object> clearFilter;
        DelegateCommand<object> refreshCommand;

        public DelegateCommand<object> RefreshCommand =>
           refreshCommand ?? (refreshCommand = new DelegateCommand<object>(OnRefreshCommand));

        private void OnRefreshCommand(object obj)
        {
            // Refreshing does nothing here except reset the busy flag.
            IsBusy = false;
        }

        public DelegateCommand<object> ClearFilter =>
           clearFilter ?? (clearFilter = new DelegateCommand<object>(OnClearFilter));

        public DelegateCommand<object> FilterContentCommand => 
            filterContentCommand ?? (filterContentCommand = new DelegateCommand<object>(OnFilterContentCommand));

        public DelegateCommand<object> FilterElementButtonCommand => 
            filterButtonCommand ?? (filterButtonCommand = new DelegateCommand<object>(OnFilterElementButtonCommand));

        /// <summary>
        /// A new command is built on each read of this property; it clears both the highlights and
        /// the list before leaving, so the selection is not kept on going back this way.
        /// </summary>
        public DelegateCommand GoBackCommand => new DelegateCommand(() =>
        {
            OnClearFilter(pageAware.Page);
            navigationService.GoBackAsync();
        });
        #endregion

        /// <summary>
        /// Walks the buttons in the "ServiceFilter" and "GasFilter" layouts, each expected to be
        /// the first child of an SfBorder, and passes those whose text is selected to the toggle
        /// handler to be highlighted.
        /// </summary>
        public void OnLoadContent(object obj)
        {
            try
            {
                FilterGasStationPage contentPage = obj as FilterGasStationPage;

                // With no selection there is nothing to repaint.
                if (dynamicFilterList.Count == 0)
                    return;

                FlexLayout parentLayout = contentPage.FindByName("ServiceFilter") as FlexLayout;
                contentPage.GetAllChildren();

                foreach (View item in parentLayout?.Children)
                {
                    Button button = (item as SfBorder)?.Children?.FirstOrDefault() as Button;
                    if (dynamicFilterList.Contains(button.Text))
                        OnFilterElementButtonCommand(button);
                }

                FlexLayout gasLayout = contentPage.FindByName("GasFilter") as FlexLayout;
                foreach (View item in gasLayout?.Children)
                {
                    Button button = (item as SfBorder)?.Children?.FirstOrDefault() as Button;
                    if (dynamicFilterList.Contains(button.Text))
                        OnFilterElementButtonCommand(button);
                }
            }
            catch (Exception ex) { ex.RecordException(); }
        }

        /// <summary>
        /// Navigation back happens before the parent applies the filter, so the parent updates its
        /// own page; when nothing matches, an alert is shown and the user stays on the filter page.
        /// </summary>
        async void OnFilterContentCommand(object obj)
        {
            try
            {
                ObservableCollection<GasStationInfo> gasStationInfo = GetFilteredGasStations(dynamicFilterList);

                if (gasStationInfo.Any())
                {
                    await navigationService.GoBackAsync();
                    await Parent.GetGasStationWithFilter(dynamicFilterList, gasStationInfo);
                    return;
                }

                await Application.Current.MainPage.DisplayAlert("Поиск АЗС", "Подходящих АЗС не найдено, измените фильтр", "OK");
            }
            catch (Exception e) { e.RecordException(); }
        }

        /// <summary>
        /// Keeps each history station whose product names cover all of items. For example, a
        /// station with {A, B, C} passes for items {A, C} but not for {A, D}. An empty items list
        /// matches every station, since any set is a superset of the empty set. If an exception
        /// occurs, the stations collected so far are returned.
        /// </summary>
        public ObservableCollection<GasStationInfo> GetFilteredGasStations(List<string> items)
        {
            ObservableCollection<GasStationInfo> gasStation = new ObservableCollection<GasStationInfo>();

            try 
            {
                foreach (GasStationInfo item in Parent.ListGasStationHistory)
                {
                    var gasHashSet = new HashSet<string>(item.ProductsGasStation.Select(x => x.ProductName));
                    if (gasHashSet.IsSupersetOf(items))
                        gasStation.Add(item);
                }
            }
            catch (Exception e) { e.RecordException(); }
            return gasStation;
        }

        /// <summary>
        /// Resets every button in both layouts to the unselected look, a "Gray-White" border and
        /// regular font, then empties the selection.
        /// </summary>
        void OnClearFilter(object obj)
        {
            try
            {
                FilterGasStationPage contentPage = obj as FilterGasStationPage;
                contentPage.GetAllChildren();

                FlexLayout parentLayout = contentPage.FindByName("ServiceFilter") as FlexLayout;
                foreach (View item in parentLayout?.Children)
                {
                    (item as SfBorder).BorderColor = (Color)Application.Current.Resources["Gray-White"];
                    Button button = (item as SfBorder)?.Children?.FirstOrDefault() as Button;
                    button.FontFamily = (OnPlatform<string>)Application.Current.Resources["Roboto-Regular"];
                }

                FlexLayout gasLayout = contentPage.FindByName("GasFilter") as FlexLayout;
                foreach (View item in gasLayout?.Children)
                {
                    (item as SfBorder).BorderColor = (Color)Application.Current.Resources["Gray-White"];
                    Button button = (item as SfBorder)?.Children?.FirstOrDefault() as Button;
                    button.FontFamily = (OnPlatform<string>)Application.Current.Resources["Roboto-Regular"];
                }

                // Removes every non-empty name; only empty strings would remain.
                dynamicFilterList.RemoveAll(q => q.Length > 0);
            }
            catch (Exception e) { e.RecordException(); }
        }

        /// <summary>
        /// A normal tap on "A" when it is unselected yields selected = true, so it turns green and
        /// bold and is added; a second tap finds "A" in the list, so it is greyed and removed.
        /// During replay the list already holds "A", so the false result is inverted to true and
        /// the button is highlighted without adding "A" again.
        /// </summary>
        void OnFilterElementButtonCommand(object obj)
        {
            try 
            {
                Button button = obj as Button;
                // The border that gets recoloured is the button's parent, so each button must sit
                // directly inside an SfBorder.
                SfBorder parent = button.Parent as SfBorder;
                bool selected = dynamicFilterList.Contains(button.Text) == false;
                selected = isLoaded == true ? !selected : selected;

                if (selected)
                {
                    parent.BorderColor = (Color)Application.Current.Resources["Green"];
                    button.FontFamily = (OnPlatform<string>)Application.Current.Resources["Roboto-Bold"];
                    if (!isLoaded)
                        dynamicFilterList.Add(button.Text);
                }
                else
                {
                    parent.BorderColor = (Color)Application.Current.Resources["Gray-White"];
                    button.FontFamily = (OnPlatform<string>)Application.Current.Resources["Roboto-Regular"];
                    dynamicFilterList.Remove(button.Text);
                }
            }
            catch (Exception e) { e.RecordException(); }
        }

        public override void Initialize(INavigationParameters parameters)
        {
            try
            {
                dynamicFilterList = parameters.GetValue<List<string>>("FilterList");
                Parent = parameters.GetValue<GasStationPageViewModel>("Parent");

                // Products are de-duplicated by ProductName, so repeated names yield one button
                // each.
                IEnumerable<ProductInfo> res = parameters.GetValue<ObservableCollection<ProductInfo>>("TypeProducts").Distinct(new GenericEqualityComparer<ProductInfo>(q => q.ProductName));

                // Fuel products are chosen by an exact category match, and every other category
                // lands in ServiceProducts; the distinct query runs once for each of the two
                // collections.
                ListProductsType = new ObservableCollection<ProductInfo>(res.Where(q => q.ProductCategory == "Топливо"));
                ServiceProducts = new ObservableCollection<ProductInfo>(res.Where(q => q.ProductCategory != "Топливо"));

                // The flag brackets the replay so OnFilterElementButtonCommand paints the existing
                // selection instead of toggling it off.
                isLoaded = true;

                if (dynamicFilterList.Count > 0)
                    OnLoadContent(pageAware.Page);

                isLoaded = false;
            }
            catch (Exception e) { e.RecordException(); }
        }
    }
}
