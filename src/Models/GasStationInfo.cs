/*
 * Gas station record shaped for a Google Maps pin. Position turns the nullable coordinates into a
 * map position, and Icon loads the pin image from an embedded resource.
 */
using System.Collections.Generic;
using System.Reflection;
using Xamarin.Forms.GoogleMaps;

namespace CaltaNia.Models
{
    public class GasStationInfo
    {
        public string GasStationId { get; set; }

        public string GasStationNumber { get; set; }

        public string Name { get; set; }

        public string Branch { get; set; }

        public string Address { get; set; }

        public string Phone { get; set; }

        public string StoreType { get; set; }

        public string Active { get; set; }

        public double? Latitude { get; set; }
        public double? Longitude { get; set; }

        public BitmapDescriptor Icon
        {
            get
            {
                // Each read builds a new descriptor from a fresh resource stream; nothing is
                // cached.
                return CreatePinIcon();
            }
        }


        public Xamarin.Forms.GoogleMaps.Position Position
        {
            get
            {
                // Both coordinates must be present. Otherwise the default Position, with zero
                // latitude and longitude, is returned.
                if (this.Latitude.HasValue && this.Longitude.HasValue)
                    return new Position((double)this.Latitude, (double)this.Longitude);

                return new Position();
            }
        }

        private BitmapDescriptor CreatePinIcon()
        {
            // GasStationPage only serves to locate the assembly, and the resource name must match
            // the embedded file's manifest name exactly.
            return BitmapDescriptorFactory.FromStream(typeof(Views.GasStationPage).GetTypeInfo().Assembly
                                                                      .GetManifestResourceStream("CaltaNia.Resources.Image.Pin.png"));
        }

        /// <summary>
        /// Starts as an empty list, so it is null only if a caller assigns null.
        /// </summary>
        public List<ProductAtGasStation> ProductsGasStation { get; set; } = new List<ProductAtGasStation>();
    }
}
