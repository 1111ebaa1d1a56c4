/*
 * A list of Xamarin.Forms colors, hidden from COM, with only a parameterless constructor.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Xamarin.Forms;

namespace CaltaNia.Themes {
    [ComVisible( false )]
    public class SfChartColors : List<Color> {
        public SfChartColors() {
        }
    }
}
