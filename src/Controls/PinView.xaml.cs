/*
 * Shows a PIN as a row of one-character boxes that are built when PinLength changes. Each box is a
 * Grid with a Frame and a HideClipboardEntry, found later by the Grid's TabIndex and by
 * Children[1]. Setting Pin first hands the value to CheckDone on a LoginPageViewModel, if the
 * parent Grid's BindingContext is one. It then writes the newest character into its box and blanks
 * the boxes after it. FocusEntry and UnFocusEntry act on the control named Entry, not on the
 * generated boxes.
 */
using System;
using System.Linq;
using CaltaNia.Behaviors;
using CaltaNia.Extensions;
using CaltaNia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaltaNia.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PinView : ContentView
    {
        /// <summary>
        /// The box updates run only through the Pin property setter. A binding that calls SetValue
        /// directly changes the value without touching the boxes.
        /// </summary>
        public static readonly BindableProperty PinProperty = BindableProperty.Create(nameof(Pin), typeof(string),
            typeof(PinView), "", BindingMode.OneWay);

        /// <summary>
        /// The callback fires only when the value changes, so leaving the default of 1 builds no
        /// boxes.
        /// </summary>
        public static readonly BindableProperty PinLengthProperty = BindableProperty.Create(
            nameof(PinLength), typeof(int), typeof(PinView), 1, 
            propertyChanged: PropertyChanged);


        /// <summary>
        /// Setting PinLength to the value it already holds raises no second change. CreatePinView
        /// then appends boxes after any children already present.
        /// </summary>
        static void PropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            (bindable as PinView).PinLength = (int)newvalue;
            (bindable as PinView).CreatePinView((int)newvalue);
        }

        private int prevLength { get; set; }


        public string Pin
        {
            get => (string) GetValue(PinProperty);
            set
            {
                SetValue(PinProperty, value);

                (((RealParent as Grid)?.BindingContext) as LoginPageViewModel)?.CheckDone(value);

                // No boxes exist until PinLength has changed. For length n, box n-1 gets character
                // n-1, and boxes from n onward are blanked. Deleting a digit, as in "123" to "12",
                // rewrites '2' into box 1 and blanks box 2. Lengths above 6 match no case.
                if (Content.Children.Count > 0)
                {
                    switch (value.Length)
                    {
                        case 0:
                            ClearEntryWithCounter(0);
                            break;
                        case 1:
                            var item1 = (((Content.Children.FirstOrDefault(q => (q as Grid).TabIndex == 0) as Grid)
                                .Children[1]) as HideClipboardEntry);
                            item1.Text = value[0].ToString();
                            ClearEntryWithCounter(1);
                            break;
                        case 2:
                            var item2 = (((Content.Children.FirstOrDefault(q => (q as Grid).TabIndex == 1) as Grid)
                                .Children[1]) as HideClipboardEntry);
                            item2.Text = value[1].ToString();
                            ClearEntryWithCounter(2);
                            break;
                        case 3:
                            var item3 = (((Content.Children.FirstOrDefault(q => (q as Grid).TabIndex == 2) as Grid)
                                .Children[1]) as HideClipboardEntry);
                            item3.Text = value[2].ToString();
                            ClearEntryWithCounter(3);
                            break;
                        case 4:
                            var item4 = (((Content.Children.FirstOrDefault(q => (q as Grid).TabIndex == 3) as Grid)
                                .Children[1]) as HideClipboardEntry);
                            item4.Text = value[3].ToString();
                            ClearEntryWithCounter(4);
                            break;
                        // With a PinLength below 5 there is no box at index 4, so the lookup
                        // yields null; the catch records that error instead of letting it end the
                        // setter.
                        case 5:
                            try
                            {
                                var item5 = (((Content.Children.FirstOrDefault(q => (q as Grid).TabIndex == 4) as Grid)
                                .Children[1]) as HideClipboardEntry);
                                item5.Text = value[4].ToString();
                                ClearEntryWithCounter(5);
                            }
                            catch (Exception ex)
                            {
                                ex.RecordException();
                            }
                           
                            break;
                        // With a six-digit view, box 5 is the last one, so nothing after it needs
                        // blanking.
                        case 6:
                            try
                            {
                                var item6 = (((Content.Children.FirstOrDefault(q => (q as Grid).TabIndex == 5) as Grid)
                               .Children[1]) as HideClipboardEntry);
                                item6.Text = value[5].ToString();
                            }
                            catch (Exception ex)
                            {
                                ex.RecordException();
                            }
                             
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Blanks the boxes from index up to PinLength-1; index 0 clears them all. A missing box
        /// throws a NullReferenceException.
        /// </summary>
        public void ClearEntryWithCounter(int index)
        {
            // FirstOrDefault runs at once, so each pass of the loop looks up the box for its own
            // i.
            for (int i = index; i < PinLength; i++)
            {
                ((((Content.Children.FirstOrDefault(q => (q as Grid).TabIndex == i) as Grid)
                    .Children[1]) as HideClipboardEntry).Text) = "";
            }

        }

        public int PinLength
        {
            get => (int) GetValue(PinLengthProperty);
            set => SetValue(PinLengthProperty, value);
        }

        public PinView()
        {
            InitializeComponent();

            // The view binds to itself, so Pin and PinLength in the XAML refer to this control's
            // own properties.
            BindingContext = this;
        }

        public void FocusEntry()
        {
            Entry.Focus();
        }

        public void UnFocusEntry()
        {
            Entry.Unfocus();
        }

        /// <summary>
        /// Going through the Pin setter, "" takes case 0, which blanks every box and also passes ""
        /// to CheckDone.
        /// </summary>
        public void ClearEntry()
        {
            Pin = "";
        }

        /// <summary>
        /// Within each box, the Frame is added first and the entry second. The Pin setter and
        /// ClearEntryWithCounter depend on that order to reach the entry at Children[1], and they
        /// depend on TabIndex to find the box.
        /// </summary>
        private void CreatePinView(int pinLength)
        {
            
            for (var i = 0; i < pinLength; i++)
            {
                var grid = new Grid()
                {
                    TabIndex = i,
                    WidthRequest = 30,
                    HeightRequest = 50
                };
                var rec = new Frame()
                {
                    TabIndex = i,
                    CornerRadius = 4,
                    HasShadow = false,
                    BorderColor = Color.Transparent,
                    WidthRequest = 8,
                    HeightRequest = 8,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    BackgroundColor = Color.SlateGray,
                };
                var entry = new HideClipboardEntry()
                {
                    IndexItem = i,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = 26,
                    BackgroundColor = Color.Transparent,
                    TextColor = (Color) Application.Current.Resources["Green"],
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    Keyboard = Keyboard.Numeric,
                };
                // A one-character limit matches the single character that the Pin setter writes
                // into each box.
                entry.Behaviors.Add(new EntryLengthValidatorBehavior() { MaxLength = 1 });
                entry.TextChanged += EntryPinOnTextChanged;
                grid.Children.Add(rec);
                grid.Children.Add(entry);
                Content.Children.Add(grid);
            }

            // Forces a layout pass so the newly added grids get measured and placed.
            UpdateChildrenLayout();
        }

        
        /// <summary>
        /// Only changes colour: empty boxes turn transparent, and filled ones get a light fill. The
        /// text itself is left alone.
        /// </summary>
        private void EntryPinOnTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = sender as HideClipboardEntry;
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                entry.BackgroundColor = Color.Transparent;
                return;
            }

            entry.BackgroundColor = Color.FromHex("#F7F7FB");
        }
    }
}
