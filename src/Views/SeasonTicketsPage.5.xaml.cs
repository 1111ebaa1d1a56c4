using CaltaNia.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaltaNia.Views;

public partial class SeasonTicketsPage : ContentView
{
}
