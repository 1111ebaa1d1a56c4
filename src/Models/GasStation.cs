/*
 * Basic gas station record holding name, address and identifier strings.
 */
namespace CaltaNia.Models
{
    public class GasStation
    {
        public string Name { get; set; }

        public string Address { get; set; }

        public string GasStationId { get; set; }

    }    
}
