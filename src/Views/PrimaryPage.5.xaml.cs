using CaltaNia.Models;
using System.Windows.Input;
using Prism.Services.Dialogs.Xaml;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;



namespace CaltaNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PrimaryPage : ContentView
	{
        private DataTemplate CreatePaymentTemplate()
        {
            // The factory runs each time the template is inflated, so every instance gets its own
            // controls and its own command.
            return new DataTemplate(() =>
            {
                var root = new StackLayout();

                var grid = new Grid
                {
                    Margin = new Thickness(0, 30, 0, 10)
                };
                // The Auto column fits the width of the price text, and the Star column takes the
                // rest, where the button is aligned to the end.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var priceStack = new StackLayout();
                Grid.SetColumn(priceStack, 0);

                var captionLabel = new Label
                {
                    FontSize = 12,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Text = "Стоимость",
                    TextColor = (Color)Application.Current.Resources["Gray-700"]
                };
                captionLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Regular");
                priceStack.Children.Add(captionLabel);

                var priceLabel = new Label
                {
                    FontSize = 22,
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = (Color)Application.Current.Resources["Gray-700"]
                };
                priceLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Bold");
                // The binding resolves "Price" against the BindingContext that the template
                // inherits. With the G0 format, a price of 150 shows as "150 бонусов".
                priceLabel.SetBinding(Label.TextProperty, "Price", stringFormat: "{0:G0} бонусов");
                priceStack.Children.Add(priceLabel);

                grid.Children.Add(priceStack);

                var payButton = new Button
                {
                    CornerRadius = 12,
                    HeightRequest = 46,
                    HorizontalOptions = LayoutOptions.End,
                    Text = "Оплатить",
                    WidthRequest = 130
                };
                Grid.SetColumn(payButton, 1);

                // ProvideValue is called by hand here instead of through XAML, so the extension
                // needs the target object chain a XAML parser would normally supply, with the
                // button first and then its parents.
                var serviceProvider = new XamlServiceProvider();
                // The target is the button's CommandProperty, so the extension yields an ICommand.
                // That command opens the "BuyTicketPage" dialog when the button is tapped.
                serviceProvider.Add(typeof(IProvideValueTarget),
                    new SimpleValueTargetProvider(new object[] { payButton, grid, root }, Button.CommandProperty, null));
                var showDialog = new ShowDialogExtension { Name = "BuyTicketPage" };
                payButton.Command = ((IMarkupExtension<ICommand>)showDialog).ProvideValue(serviceProvider);

                grid.Children.Add(payButton);
                root.Children.Add(grid);

                return root;
            });
        }
    }
}
