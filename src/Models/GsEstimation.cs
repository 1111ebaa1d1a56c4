/*
 * Ties an estimation string to a gas station code and an order number.
 */
namespace CaltaNia.Models
{
    public class GsEstimation
    {
        public string GasStationCode { get; set; }
        public string Estimation { get; set; }

        public string OrderNumber { get; set; }
    }
}
