/*
 * Date range filter with both ends held as unparsed strings.
 */
namespace CaltaNia.Models
{
    public class ServiceRequestParams
    {
        public string DateFrom { get; set; }
        public string DateTo { get; set; }
    }
}
