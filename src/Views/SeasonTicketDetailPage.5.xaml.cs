using CaltaNia.Controls;


using Prism.DryIoc;

using CaltaNia.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace CaltaNia.Views
{
 public partial class SeasonTicketDetailPage : ContentPage
 {
  private object LoadDataTemplate()
  {
   var priceCaptionLabel = new Label()
   {
    FontSize = 14,
    HorizontalTextAlignment = TextAlignment.Start,
    Text = "Стоимость:",
    TextColor = (Color)FindStaticResource("Gray-700")
   };
   // A dynamic resource follows later changes to the font key; the buy label below reads its font
   // once as a static value.
   priceCaptionLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Regular");

   var priceLabel = new Label()
   {
    FontSize = 22,
    HorizontalTextAlignment = TextAlignment.Start,
    TextColor = (Color)FindStaticResource("Gray-700")
   };
   priceLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Bold");
   // G0 prints the price in general format with no forced decimals, e.g. 1500 shows as "1500 ₽".
   priceLabel.SetBinding(Label.TextProperty, new Binding("Price", stringFormat: "{0:G0} ₽"));

   var priceLayout = new StackLayout()
   {
    Children = { priceCaptionLabel, priceLabel }
   };
   Grid.SetColumn(priceLayout, 0);

   var buyLabel = new Label()
   {
    FontSize = 16,
    HorizontalTextAlignment = TextAlignment.Center,
    Text = "Оплатить",
    TextColor = Color.White,
    VerticalTextAlignment = TextAlignment.Center
   };
   buyLabel.SetValue(Label.FontFamilyProperty, FindStaticResource("Roboto-Medium"));

   var tapGesture = new TapGestureRecognizer();
   // The recognizer's context is bound to the page's own BindingContext, not the card's item, so
   // the command binding below resolves on the page view model rather than on the ticket.
   tapGesture.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: this));
   tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("OpenBuyTicketPageCommand"));

   var buyButton = new Frame()
   {
    BackgroundColor = (Color)FindStaticResource("Green"),
    CornerRadius = 12,
    HasShadow = false,
    HeightRequest = 46,
    HorizontalOptions = LayoutOptions.End,
    WidthRequest = 130,
    StyleId = "BuyButton",
    Content = buyLabel,
    GestureRecognizers = { tapGesture }
   };
   Grid.SetColumn(buyButton, 1);

   var border = new SfBorder()
   {
    BackgroundColor = Color.White,
    BorderWidth = 0,
    CornerRadius = new Thickness(12),
    HasShadow = true,
    HeightRequest = 73,
    Padding = new Thickness(15, 2),
    ShadowColor = (Color)FindStaticResource("Gray-400"),

    Content = new Grid()
    {
     ColumnDefinitions =
     {
      new ColumnDefinition { Width = GridLength.Auto },
      new ColumnDefinition { Width = GridLength.Star }
     },
     Margin = new Thickness(5, 0, 0, 0),
     VerticalOptions = LayoutOptions.Center,
     Children = { priceLayout, buyButton }
    }
   };

   // The card gets its own name scope so "BuyButton" can be registered per card without clashing
   // across repeated list items.
   var nameScope = new NameScope();
   NameScope.SetNameScope(border, nameScope);
   ((INameScope)nameScope).RegisterName("BuyButton", buyButton);

   return border;
  }

  /// <summary>
  /// Page resources take precedence; otherwise the lookup falls back to application resources.
  /// </summary>
  private object FindStaticResource(string key)
  {
   if (Resources.TryGetValue(key, out var value))
    return value;
   // A key missing from both dictionaries makes this indexer throw.
   return Application.Current.Resources[key];
  }
 }
}
