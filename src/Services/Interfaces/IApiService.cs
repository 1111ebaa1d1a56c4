
/*
 * Groups seven accessors, each returning its own builder for one service area such as clients,
 * authentication, promotions or logging.
 */
namespace CaltaNia.Services.Interfaces
{
    public interface IApiService
    {
        /// <summary>
        /// Every accessor follows this pattern, so adding a service area means adding another
        /// builder-returning method here.
        /// </summary>
        ClientServiceBuilder ClientService();

        AuthServiceBuilder AuthService();

        GasStationServiceBuilder GasStationService();

        ServiceRequestBuilder ServiceRequest();

        PromotionServiceBuilder PromotionService();

        LogServiceBuilder LogService();

        RegistrationServiceBuilder RegistrationService();
    }
}
