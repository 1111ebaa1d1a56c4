using Xamarin.Forms;


namespace CaltaNia.Views
{
    public partial class SeasonTicketDetailPage : ContentPage
    {
    }
}
