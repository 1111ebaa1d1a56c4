/*
 * Builds, in code rather than XAML templates, the item views for a list of service requests, a
 * list of image attachments and a gas station combo box, and forwards taps on them to the page's
 * view model. The view model is always read by casting BindingContext to AppealsPageViewModel, and
 * its IsBusy flag is raised while a card's attachments load. Each request card is an SfBorder
 * holding an Expander. When the expander's IsExpanded changes, the handler fetches the request's
 * attachments and swaps them in as the card's binding context. Colors come from the view's own
 * resources first and then from the application's resources.
 */
using System;
using CaltaNia.ViewModels;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using System.ComponentModel;
using CaltaNia.Extensions;
using CaltaNia.Controls;
using FFImageLoading.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Svg;
using CaltaNia.Converters;
using CaltaNia.Resources;
using Expander = Xamarin.CommunityToolkit.UI.Views.Expander;
using CaltaNia.Services;

namespace CaltaNia.Views
{
    public partial class AppealsPage : ContentView
    {
        /// <summary>
        /// Each DataTemplate below wraps a factory method, so every list item gets its own freshly
        /// built view tree.
        /// </summary>
        public AppealsPage()
        {
            // Must run first: RequestList, AttachmentList and GasStationComboBox are the named
            // XAML elements, and InitializeComponent assigns them.
            InitializeComponent();
            BindableLayout.SetItemTemplate(RequestList, new DataTemplate(CreateAppealItem));
            BindableLayout.SetItemTemplate(AttachmentList, new DataTemplate(LoadImageItemTemplate));
            GasStationComboBox.ItemTemplate = new DataTemplate(LoadGasStationItemTemplate);
        }

        /// <summary>
        /// The button sits in a Grid inside the SfBorder built by LoadImageItemTemplate, so
        /// Parent.Parent is that border. Its BindingContext is the attachment item that gets passed
        /// to DeleteImgCommand.
        /// </summary>
        private void ImageButton_OnClicked(object sender, EventArgs e)
        {
            (BindingContext as AppealsPageViewModel).DeleteImgCommand.Execute((sender as ImageButton).Parent.Parent.BindingContext);
        }

        /// <summary>
        /// The sender is the tappable Image from CreateAttachmentItem, and its current Source is
        /// handed to OpenImage.
        /// </summary>
        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            (BindingContext as AppealsPageViewModel).OpenImage.Execute((sender as Image).Source);
        }

        /// <summary>
        /// Reassigns the filter from the view model each time the drop-down opens, on whichever
        /// combo box raised the event.
        /// </summary>
        private void SfComboBox_DropDownOpen(object sender, EventArgs e)
        {
            (sender as SfComboBox).Filter = (BindingContext as AppealsPageViewModel).ContainingSpaceFilter;
        }

        /// <summary>
        /// The Expander raises PropertyChanged for every property, so only IsExpanded changes go on
        /// to load attachments; this happens on both expand and collapse.
        /// </summary>
        async void Expander_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName == "IsExpanded")
                {
                    // Relies on CreateAppealItem's layout, where the expander is the direct
                    // Content of the card's SfBorder, so the border holds the request as its
                    // binding context.
                    var border = (sender as Xamarin.CommunityToolkit.UI.Views.Expander).Parent as SfBorder;
                    var item = border.BindingContext as Models.ServiceRequest;
                    // Requests whose AttachmentFlg is anything other than "Y", or cards whose
                    // context is not a ServiceRequest, skip the fetch and keep their current
                    // content.
                    if (item != null && item.AttachmentFlg == "Y")
                    {
                        var vm = BindingContext as AppealsPageViewModel;
                        // Raises the busy flag before the await; the success path and the catch
                        // block both lower it again.
                        vm.IsBusy = true;
                        var itemObj = await vm.OnGetAttachments(item);
                        // Replacing the border's context makes every binding in the card,
                        // including the attachment lists, re-evaluate against the object the view
                        // model returned.
                        border.BindingContext = itemObj;
                        (BindingContext as AppealsPageViewModel).IsBusy = false;
                        (sender as Xamarin.CommunityToolkit.UI.Views.Expander).ForceUpdateSize();
                    }
                }
            } catch(Exception ex)
            {
                // The exception is only recorded and not rethrown, because this async void handler
                // has no caller that could catch it; IsBusy is reset so the busy state does not
                // stay on.
                ex.RecordException();
                (BindingContext as AppealsPageViewModel).IsBusy = false;
            }
        }

    /// <summary>
    /// Builds one station row: bold name, wrapped address, then a faint divider, stacked in three
    /// grid rows.
    /// </summary>
    private object LoadGasStationItemTemplate ( )
      {
      // Bound to the station item's Name and Address properties; the divider has no binding.
      Label nameLabel = new Label ( );
      Label addressLabel = new Label ( );
      BoxView divider = new BoxView ( );
      Grid grid = new Grid ( );
      // Vertical margin of 5 on each side, and horizontal-only padding of 10.
      grid.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0, 5));
      grid.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(10, 0));
      grid.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.Transparent);
      grid.SetValue(global::Xamarin.Forms.Grid.ColumnSpacingProperty, 10d);
      // A fixed 40-unit height: the Auto divider row is measured first, and the two star rows
      // split whatever height remains equally.
      grid.SetValue(global::Xamarin.Forms.VisualElement.HeightRequestProperty, 40d);
      // The string is parsed the same way XAML would parse it: two equal star rows, then one Auto
      // row for the divider.
      grid.SetValue(global::Xamarin.Forms.Grid.RowDefinitionsProperty, new global::Xamarin.Forms.RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("*,*,Auto"));

      nameLabel.SetValue(Grid.RowProperty, 0);
      // Uses a dynamic resource lookup, so the font follows any later change to the "Roboto-Bold"
      // resource. The color set a few lines below is read once, when the item is built.
      nameLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Bold");
      nameLabel.SetValue(Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("14"));
      nameLabel.SetValue(Label.HorizontalTextAlignmentProperty, new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Start"));
      nameLabel.SetBinding(Label.TextProperty, "Name");
      // FindStaticResource returns object, so the cast throws if the resource under this key is
      // not a Color.
      nameLabel.TextColor = (global::Xamarin.Forms.Color)FindStaticResource( "Gray-700" );
      nameLabel.SetValue(Label.VerticalTextAlignmentProperty, new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"));
      grid.Children.Add(nameLabel);

      addressLabel.SetValue(Grid.RowProperty, 1);
      addressLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Regular");
      addressLabel.SetValue(Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("14"));
      addressLabel.SetValue(Label.HorizontalTextAlignmentProperty, new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Start"));
      // Word wrapping lets a long address use more than one line within its star row.
      addressLabel.SetValue(Label.LineBreakModeProperty, LineBreakMode.WordWrap);
      addressLabel.SetBinding(Label.TextProperty, "Address");
      addressLabel.TextColor = (global::Xamarin.Forms.Color)FindStaticResource( "Gray-700" );
      addressLabel.SetValue(Label.VerticalTextAlignmentProperty, new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"));
      grid.Children.Add(addressLabel);

      divider.SetValue(Grid.RowProperty, 2);
      // The divider row is Auto, so it takes the 1-unit height plus this 5-unit top margin.
      divider.SetValue(View.MarginProperty, new global::Xamarin.Forms.Thickness(0,5,0,0));
      divider.BackgroundColor = (global::Xamarin.Forms.Color)FindStaticResource( "Blue" );
      divider.SetValue(VisualElement.HeightRequestProperty, 1d);
      // The low opacity makes the "Blue" resource show as a faint line.
      divider.SetValue(View.OpacityProperty, 0.1d);
      grid.Children.Add(divider);
      return grid;
      }

    /// <summary>
    /// Looks in the view's own dictionary first and falls back to the application's dictionary. The
    /// Xamarin.Forms ResourceDictionary indexer throws if the key is missing there too.
    /// </summary>
    private object FindStaticResource ( string key )
      {
      if ( Resources != null && Resources.TryGetValue( key, out object value ) )
        return value;
      return Application.Current.Resources[ key ];
      }

		/// <summary>
		/// Builds an 80 by 80 shadowed thumbnail for each entry in AttachmentList: the image bound
		/// to "Image", with a trash button in the top-right corner.
		/// </summary>
		private object LoadImageItemTemplate()
		{
			var container = new SfBorder();
			// The "Conteiner" spelling is kept as is, since the same StyleId is also set in
			// CreateAttachmentItem.
			container.StyleId = "Conteiner";
			container.SetValue(View.MarginProperty, new Thickness(5d));
			container.BorderColor = FindColorResource("Gray-White");
			container.SetValue(SfBorder.HasShadowProperty, true);
			container.SetValue(VisualElement.HeightRequestProperty, 80d);
			container.ShadowColor = FindColorResource("Gray-400");
			container.SetValue(VisualElement.WidthRequestProperty, 80d);

			var grid = new Grid();

			var image = new Image();
			// AspectFit keeps the whole picture inside the 80-unit box, so it may leave empty
			// bands. The card thumbnails use AspectFill instead.
			image.SetValue(Image.AspectProperty, Aspect.AspectFit);
			image.SetBinding(Image.SourceProperty, new Binding("Image"));
			image.SetValue(View.VerticalOptionsProperty, LayoutOptions.FillAndExpand);
			grid.Children.Add(image);

			var deleteButton = new ImageButton();
			deleteButton.SetValue(View.MarginProperty, new Thickness(0d, 5d, 2d, 0d));
			// Deletion goes through ImageButton_OnClicked, which climbs two parents to this
			// container to find the item.
			deleteButton.Clicked += ImageButton_OnClicked;
			deleteButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("BindingContext", source: container));
			// Placing the button End/Start in the same single-cell grid puts it over the image's
			// top-right corner; the margin insets it slightly.
			deleteButton.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
			deleteButton.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);

			var trashIcon = new SvgImageSource();
			// Loaded as an embedded SVG resource path and tinted with the "Blue" color.
			trashIcon.SetValue(SvgImageSource.SourceProperty, "Resources.Image.Trash.svg");
			trashIcon.Color = FindColorResource("Blue");
			deleteButton.SetValue(ImageButton.SourceProperty, trashIcon);
			grid.Children.Add(deleteButton);

			container.SetValue(ContentView.ContentProperty, grid);
			return container;
		}

		/// <summary>
		/// Does the same lookup as FindStaticResource but casts to Color, so a resource of another
		/// type throws InvalidCastException.
		/// </summary>
		private Color FindColorResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
			{
				return (Color)value;
			}
			return (Color)Application.Current.Resources[key];
		}
	

        /// <summary>
        /// Builds one request card: a bordered Expander whose header shows the date, status, number
        /// and an arrow, and whose body shows type, store, description, attachments and result.
        /// </summary>
        private object CreateAppealItem()
        {
            var item = new SfBorder
            {
                StyleId = "item",
                Margin = new Thickness(10)
            };
            item.SetValue(SfBorder.BorderColorProperty, Color.White);
            item.SetValue(SfBorder.CornerRadiusProperty, new Thickness(12));
            item.SetValue(SfBorder.HasShadowProperty, true);
            item.ShadowColor = (Color)GetResource("Gray-500");

            var expander = new Expander
            {
                StyleId = "Expander",
                CollapseAnimationLength = 200u,
                ExpandAnimationLength = 200u
            };
            // This hook is what triggers the lazy attachment load in Expander_PropertyChanged.
            expander.PropertyChanged += Expander_PropertyChanged;

            var header = new Grid
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };

            var openingDateLabel = new Label { VerticalTextAlignment = TextAlignment.Center };
            // Formats the opening date as two-digit day, two-digit month and four-digit year,
            // separated by dots.
            openingDateLabel.SetBinding(Label.TextProperty, new Binding("OpeningDateValue", stringFormat: "{0:dd.MM.yyyy}"));
            Grid.SetColumn(openingDateLabel, 0);
            header.Children.Add(openingDateLabel);

            var separator = new BoxView
            {
                Margin = new Thickness(5, 0),
                BackgroundColor = (Color)GetResource("Gray-300"),
                HeightRequest = 10,
                WidthRequest = 1
            };
            Grid.SetColumn(separator, 1);
            header.Children.Add(separator);

            var statusLabel = new Label
            {
                TextColor = (Color)GetResource("Gray-700"),
                VerticalTextAlignment = TextAlignment.Center
            };
            statusLabel.SetBinding(Label.TextProperty, new Binding("Status"));
            // The status text turns green only when Status equals this exact literal; any other
            // value keeps the Gray-700 color.
            var openStatusTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("Status"),
                Value = "Открыто"
            };
            openStatusTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = GetResource("Green") });
            statusLabel.Triggers.Add(openStatusTrigger);
            Grid.SetColumn(statusLabel, 2);
            header.Children.Add(statusLabel);

            var numberLabel = new Label
            {
                Margin = new Thickness(0, 0, 10, 0),
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center
            };
            numberLabel.SetBinding(Label.TextProperty, new Binding("SrNumber"));
            Grid.SetColumn(numberLabel, 3);
            header.Children.Add(numberLabel);

            // The arrow starts flipped 180 degrees on X while collapsed; the trigger below sets
            // the rotation back to 0 while the expander is expanded.
            var arrow = new Triangle
            {
                Margin = new Thickness(0),
                RotationX = 180,
                Scale = 0.7,
                VerticalOptions = LayoutOptions.Center
            };
            var expandedTrigger = new DataTrigger(typeof(Triangle))
            {
                Binding = new Binding("IsExpanded", source: expander),
                Value = "True"
            };
            expandedTrigger.Setters.Add(new Setter { Property = VisualElement.RotationXProperty, Value = 0d });
            arrow.Triggers.Add(expandedTrigger);
            Grid.SetColumn(arrow, 4);
            header.Children.Add(arrow);

            expander.Header = header;

            // The converter is registered on the content stack and also passed directly to the
            // IsVisible bindings below.
            var objectBoolConverter = new ObjectBoolConverter();
            var content = new StackLayout
            {
                Resources = new ResourceDictionary
                {
                    { "ObjectBoolConverter", objectBoolConverter }
                }
            };

            var body = new Grid
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            var typeLabel = new Label
            {
                Margin = new Thickness(0, 5, 0, 10),
                VerticalTextAlignment = TextAlignment.Center
            };
            typeLabel.SetBinding(Label.TextProperty, new Binding("Type", stringFormat: "Тип обращения: {0}"));
            Grid.SetRow(typeLabel, 0);
            Grid.SetColumn(typeLabel, 0);
            body.Children.Add(typeLabel);

            var storeLabel = new Label
            {
                Margin = new Thickness(30, 0, 0, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = (Color)GetResource("Green"),
                VerticalTextAlignment = TextAlignment.Center
            };
            storeLabel.SetBinding(Label.TextProperty, new Binding("Store", stringFormat: "АЗС №{0}"));
            Grid.SetRow(storeLabel, 1);
            Grid.SetColumn(storeLabel, 0);
            body.Children.Add(storeLabel);

            var descriptionLabel = new Label
            {
                Margin = new Thickness(30, 0, 0, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
            Grid.SetRow(descriptionLabel, 2);
            Grid.SetColumn(descriptionLabel, 0);
            body.Children.Add(descriptionLabel);

            var messageIconSource = new SvgImageSource();
            messageIconSource.SetValue(SvgImageSource.SourceProperty, "Resources.Image.MessageUnion.svg");
            var messageIcon = new Image
            {
                Margin = new Thickness(0, 5, 0, 0),
                HorizontalOptions = LayoutOptions.Start,
                Source = messageIconSource
            };
            // Shares row 1 and column 0 with storeLabel, and sits to its left inside the label's
            // 30-unit margin.
            Grid.SetRow(messageIcon, 1);
            Grid.SetColumn(messageIcon, 0);
            body.Children.Add(messageIcon);

            var imageAttachments = new FlexLayout
            {
                AlignContent = FlexAlignContent.Start,
                Direction = FlexDirection.Row,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                JustifyContent = FlexJustify.Center,
                VerticalOptions = LayoutOptions.Start,
                Wrap = FlexWrap.Wrap
            };
            // ItemsSource and visibility both bind to ServiceRequestAttachment, which the expander
            // handler fills in when it replaces the binding context.
            imageAttachments.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("ServiceRequestAttachment"));
            imageAttachments.SetBinding(VisualElement.IsVisibleProperty, new Binding("ServiceRequestAttachment", converter: objectBoolConverter));
            // Reading the property creates a new DataTemplate each time, so each card gets its own
            // template.
            BindableLayout.SetItemTemplate(imageAttachments, CreateAttachmentItem);
            Grid.SetRow(imageAttachments, 3);
            Grid.SetColumn(imageAttachments, 0);
            Grid.SetColumnSpan(imageAttachments, 2);
            body.Children.Add(imageAttachments);

            // Lists document attachments as buttons, using the same bind-and-hide pattern as the
            // image row above.
            var fileAttachments = new StackLayout
            {
                Margin = new Thickness(0, 10, 0, 0)
            };
            fileAttachments.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("ServiceRequestAttachmentForFile"));
            fileAttachments.SetBinding(VisualElement.IsVisibleProperty, new Binding("ServiceRequestAttachmentForFile", converter: objectBoolConverter));
            BindableLayout.SetItemTemplate(fileAttachments, CreateFileAttachmentItem);
            Grid.SetRow(fileAttachments, 4);
            Grid.SetColumn(fileAttachments, 0);
            Grid.SetColumnSpan(fileAttachments, 2);
            body.Children.Add(fileAttachments);

            var resultGrid = new Grid
            {
                MinimumHeightRequest = 70,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            // Hides the whole result block when Result is the empty string.
            var emptyResultTrigger = new DataTrigger(typeof(Grid))
            {
                Binding = new Binding("Result"),
                Value = ""
            };
            emptyResultTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            resultGrid.Triggers.Add(emptyResultTrigger);
            Grid.SetRow(resultGrid, 5);
            Grid.SetColumnSpan(resultGrid, 2);

            var resultStoreLabel = new Label
            {
                Margin = new Thickness(0, 0, 30, 0),
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = (Color)GetResource("Green"),
                VerticalTextAlignment = TextAlignment.Center
            };
            // Shows the same Store value as storeLabel, with the same "АЗС №{0}" format, inside
            // the result block.
            resultStoreLabel.SetBinding(Label.TextProperty, new Binding("Store", stringFormat: "АЗС №{0}"));
            Grid.SetRow(resultStoreLabel, 0);
            Grid.SetColumn(resultStoreLabel, 1);
            resultGrid.Children.Add(resultStoreLabel);

            var resultLabel = new Label
            {
                Margin = new Thickness(0, 0, 30, 0),
                HorizontalTextAlignment = TextAlignment.End
            };
            resultLabel.SetBinding(Label.TextProperty, new Binding("Result"));
            Grid.SetRow(resultLabel, 1);
            Grid.SetColumn(resultLabel, 0);
            // Spans both columns so the result text can use the full width of the row under the
            // store label and icon.
            Grid.SetColumnSpan(resultLabel, 2);
            resultGrid.Children.Add(resultLabel);

            var resultIconSource = new SvgImageSource();
            resultIconSource.SetValue(SvgImageSource.SourceProperty, "Resources.Image.MessageUnion.svg");
            var resultIcon = new Image
            {
                Margin = new Thickness(0, 5, 0, 0),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = resultIconSource
            };
            Grid.SetRow(resultIcon, 0);
            Grid.SetColumn(resultIcon, 1);
            resultGrid.Children.Add(resultIcon);

            // Row 5 and the two-column span were set on resultGrid before its children were added.
            body.Children.Add(resultGrid);
            content.Children.Add(body);

            expander.Content = content;
            item.Content = expander;
            return item;
        }

        /// <summary>
        /// Does the same lookup as FindStaticResource; the callers in CreateAppealItem cast the
        /// returned value themselves.
        /// </summary>
        private object GetResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Builds a thumbnail for an image attachment on a card. Unlike the templates above, it
        /// reads its colors straight from the application resources.
        /// </summary>
        private DataTemplate CreateAttachmentItem => new DataTemplate(() =>
        {
            var mainImage = new Image
            {
                StyleId = "MainImage",
                Aspect = Aspect.AspectFill,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            mainImage.SetBinding(Image.SourceProperty, "Image");

            var tapGestureRecognizer = new TapGestureRecognizer();
            // Each tap hands the image's Source to the view model's OpenImage command.
            tapGestureRecognizer.Tapped += TapGestureRecognizer_OnTapped;
            mainImage.GestureRecognizers.Add(tapGestureRecognizer);

            var grid = new Grid();
            grid.Children.Add(mainImage);

            var container = new SfBorder
            {
                StyleId = "Conteiner",
                Margin = new Thickness(5),
                BorderColor = (Color)Application.Current.Resources["Gray-White"],
                HeightRequest = 80,
                ShadowColor = (Color)Application.Current.Resources["Gray-400"],
                WidthRequest = 80
            };
            container.SetValue(SfBorder.HasShadowProperty, true);
            container.Content = grid;
            return container;
        });

        /// <summary>
        /// Builds one button per file attachment; each item in ServiceRequestAttachmentForFile
        /// supplies its own OpenDocumentCommand through the binding.
        /// </summary>
        private DataTemplate CreateFileAttachmentItem => new DataTemplate(() =>
        {
            var button = new Button
            {
                Margin = new Thickness(0, 5),
                Padding = new Thickness(5),
                BackgroundColor = Color.Transparent,
                BorderColor = (Color)Application.Current.Resources["Green"],
                BorderWidth = 1,
                CornerRadius = 10,
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = (Color)Application.Current.Resources["Blue"],
                VerticalOptions = LayoutOptions.Center
            };
            button.SetBinding(Button.CommandProperty, "OpenDocumentCommand");
            // An ActivityFileName of "12" becomes the text "Открыть документ №12".
            button.SetBinding(Button.TextProperty, new Binding("ActivityFileName", stringFormat: "Открыть документ №{0}"));
            return button;
        });

        /// <summary>
        /// Toggles the second child of the tapped element's parent Grid. The grid needs at least
        /// two children and two row definitions, or the indexers throw.
        /// </summary>
        private void ToggleImage_OnTapped(object sender, EventArgs e)
        {
            if ((sender as VisualElement).Parent is Grid grid)
            {
                // Only a hidden Image in slot 1 gets shown. Any other case, including a non-Image
                // child, falls through to the hide branch.
                if (grid.Children[1] is Image image
                    && image.IsVisible == false)
                {
                    grid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Auto);
                    // A star height lets the revealed image take all the remaining height.
                    grid.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
                    image.IsVisible = true;
                }
                else
                {
                    grid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Auto);
                    // Collapses the row to 1 absolute unit rather than removing it, so the row
                    // definitions used by the next toggle stay in place.
                    grid.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Absolute);
                    grid.Children[1].IsVisible = false;
                }
            }
        }
    }
}
