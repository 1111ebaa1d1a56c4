/*
 * Shows a text passed as the "Description" navigation parameter. The auto-property raises no
 * change itself, so Initialize raises it by hand after setting it.
 */
namespace CaltaNia.ViewModels
{
    using Prism.Navigation;
    using CaltaNia.Services.Interfaces;

    public class SeasonTicketDescriptionPageViewModel : ViewModelBase
    {
        public string Description { get; set; }

        public SeasonTicketDescriptionPageViewModel(INavigationService navigationService, IApiService apiService)
        : base(navigationService, apiService)
        {
        }

        public override void Initialize(INavigationParameters parameters)
        {
            Description = parameters.GetValue<string>("Description");
            RaisePropertyChanged(nameof(Description));
        }
    }
}
