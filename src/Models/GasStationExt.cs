/*
 * Extends GasStation with number, branch, phone, store type and an Active string, and keeps
 * coordinates as decimal rather than nullable double.
 */
namespace CaltaNia.Models
{
    public class GasStationExt : GasStation
    {
        public string GasStationNumber { get; set; }

        public string Branch { get; set; }

        public string Phone { get; set; }

        public string StoreType { get; set; }

        public string Active { get; set; }

        public decimal Latitude { get; set; }
        public decimal Longitude { get; set; }
    }
}
