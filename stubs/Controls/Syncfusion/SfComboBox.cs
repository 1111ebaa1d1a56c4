// Stand-in for Syncfusion's SfComboBox: for now only the filter the app sets on it.
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.ComboBox
{
    public class SfComboBox : View
    {
        // Tells whether an item matches the typed text.
        public Func<string, object, bool> Filter { get; set; }
    }
}
