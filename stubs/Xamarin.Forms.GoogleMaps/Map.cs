// Stand-in for Xamarin.Forms.GoogleMaps' Map and its UiSettings: keeps the pins (built from ItemsSource), the selected pin and the camera; the host plays the renderer through SendPinClicked/SendInfoWindowClicked.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Xamarin.Forms.GoogleMaps
{
    public sealed class UiSettings
    {
        public bool ZoomControlsEnabled { get; set; } = true;

        public bool CompassEnabled { get; set; } = true;

        public bool MyLocationButtonEnabled { get; set; } = true;
    }

    public class Map : View
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(Map), null,
                propertyChanged: (bindable, oldValue, newValue) => ((Map)bindable).OnItemsSourceChanged((IEnumerable)oldValue, (IEnumerable)newValue));

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(Map), null,
                propertyChanged: (bindable, oldValue, newValue) => ((Map)bindable).RebuildPins());

        public static readonly BindableProperty ItemTemplateSelectorProperty =
            BindableProperty.Create(nameof(ItemTemplateSelector), typeof(DataTemplateSelector), typeof(Map), null,
                propertyChanged: (bindable, oldValue, newValue) => ((Map)bindable).RebuildPins());

        public static readonly BindableProperty SelectedPinProperty =
            BindableProperty.Create(nameof(SelectedPin), typeof(Pin), typeof(Map), null, BindingMode.TwoWay);

        public static readonly BindableProperty HasZoomEnabledProperty =
            BindableProperty.Create(nameof(HasZoomEnabled), typeof(bool), typeof(Map), true);

        public static readonly BindableProperty MyLocationEnabledProperty =
            BindableProperty.Create(nameof(MyLocationEnabled), typeof(bool), typeof(Map), false);

        private readonly ObservableCollection<Pin> pins = new ObservableCollection<Pin>();
        private CameraUpdate initialCameraUpdate;
        private CameraPosition cameraPosition = new CameraPosition(new Position(0, 0), 0, 0, 0);

        public event EventHandler<PinClickedEventArgs> PinClicked;

        public event EventHandler<InfoWindowClickedEventArgs> InfoWindowClicked;

        public IList<Pin> Pins => pins;

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public DataTemplateSelector ItemTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(ItemTemplateSelectorProperty); }
            set { SetValue(ItemTemplateSelectorProperty, value); }
        }

        public Pin SelectedPin
        {
            get { return (Pin)GetValue(SelectedPinProperty); }
            set { SetValue(SelectedPinProperty, value); }
        }

        public bool HasZoomEnabled
        {
            get { return (bool)GetValue(HasZoomEnabledProperty); }
            set { SetValue(HasZoomEnabledProperty, value); }
        }

        public bool MyLocationEnabled
        {
            get { return (bool)GetValue(MyLocationEnabledProperty); }
            set { SetValue(MyLocationEnabledProperty, value); }
        }

        public UiSettings UiSettings { get; } = new UiSettings();

        /// <summary>
        /// The camera the map starts at; setting it moves the camera there.
        /// </summary>
        public CameraUpdate InitialCameraUpdate
        {
            get { return initialCameraUpdate; }
            set
            {
                initialCameraUpdate = value;
                if (value != null)
                {
                    MoveCamera(value);
                }
            }
        }

        public CameraPosition CameraPosition
        {
            get { return cameraPosition; }
            private set
            {
                cameraPosition = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Centres the camera on the region and zooms so that its longitude span fills the map
        /// (zoom z shows 360 / 2^z degrees); bearing and tilt stay as they are.
        /// </summary>
        public void MoveToRegion(MapSpan mapSpan, bool animate = true)
        {
            // The animate argument is ignored here, and CameraPosition changes at once. In
            // Xamarin.Forms.GoogleMaps, MoveToRegion hands the move to the platform renderer,
            // which animates it when asked, and CameraPosition is updated only after the map
            // reports that its camera moved.
            var zoom = Math.Log(360 / mapSpan.LongitudeDegrees, 2);
            CameraPosition = new CameraPosition(mapSpan.Center, zoom, CameraPosition.Bearing, CameraPosition.Tilt);
        }

        /// <summary>
        /// The user tapped a pin: raises PinClicked and, unless a handler marked it handled,
        /// selects the pin.
        /// </summary>
        public void SendPinClicked(Pin pin)
        {
            var args = new PinClickedEventArgs(pin);
            PinClicked?.Invoke(this, args);
            if (!args.Handled)
            {
                SelectedPin = pin;
            }
        }

        /// <summary>
        /// The user tapped a pin's info window.
        /// </summary>
        public void SendInfoWindowClicked(Pin pin)
        {
            InfoWindowClicked?.Invoke(this, new InfoWindowClickedEventArgs(pin));
        }

        internal void MoveCamera(CameraUpdate cameraUpdate)
        {
            // Here the new position is taken straight from the update. In the library, a camera
            // move goes to the renderer, and CameraPosition follows from the renderer's later
            // camera-change report.
            CameraPosition = cameraUpdate.CameraPosition;
        }

        private void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (oldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= OnItemsCollectionChanged;
            }

            if (newValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += OnItemsCollectionChanged;
            }

            ResetPins();
        }

        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    for (var i = 0; i < e.NewItems.Count; i++)
                    {
                        var pin = CreatePin(e.NewItems[i]);
                        if (pin == null)
                        {
                            continue;
                        }

                        if (e.NewStartingIndex >= 0 && e.NewStartingIndex + i < pins.Count)
                        {
                            pins.Insert(e.NewStartingIndex + i, pin);
                        }
                        else
                        {
                            pins.Add(pin);
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    foreach (var item in e.OldItems)
                    {
                        var pin = pins.FirstOrDefault(p => Equals(p.BindingContext, item));
                        if (pin != null)
                        {
                            RemovePin(pin);
                        }
                    }
                    break;

                default:
                    ResetPins();
                    break;
            }
        }

        /// <summary>
        /// The template changed: every pin is made anew.
        /// </summary>
        private void RebuildPins()
        {
            SelectedPin = null;
            pins.Clear();
            ResetPins();
        }

        /// <summary>
        /// Makes Pins match ItemsSource, in its order, keeping the pin already made for an item.
        /// </summary>
        private void ResetPins()
        {
            var oldPins = pins.ToList();
            pins.Clear();
            if (ItemsSource != null)
            {
                foreach (var item in ItemsSource)
                {
                    var pin = oldPins.FirstOrDefault(p => Equals(p.BindingContext, item));
                    if (pin != null)
                    {
                        oldPins.Remove(pin);
                    }
                    else
                    {
                        pin = CreatePin(item);
                    }

                    if (pin != null)
                    {
                        pins.Add(pin);
                    }
                }
            }

            if (SelectedPin != null && !pins.Contains(SelectedPin))
            {
                SelectedPin = null;
            }
        }

        private void RemovePin(Pin pin)
        {
            pins.Remove(pin);
            if (SelectedPin == pin)
            {
                SelectedPin = null;
            }
        }

        private Pin CreatePin(object item)
        {
            var template = ItemTemplateSelector != null ? ItemTemplateSelector.SelectTemplate(item, this) : ItemTemplate;
            if (!(template?.CreateContent() is Pin pin))
            {
                return null;
            }

            pin.BindingContext = item;
            return pin;
        }
    }
}
