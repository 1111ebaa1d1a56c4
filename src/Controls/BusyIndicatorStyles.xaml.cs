/*
 * Resource dictionary that BusyIndicator returns as its theme dictionary; constructing it loads
 * its XAML-defined resources through InitializeComponent.
 */
using CaltaNia.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace CaltaNia.Controls
{
    [Preserve(AllMembers = true)]
    public partial class BusyIndicatorStyles : ResourceDictionary
    {
        public BusyIndicatorStyles()
        {
            InitializeComponent();
        }

    }

}
