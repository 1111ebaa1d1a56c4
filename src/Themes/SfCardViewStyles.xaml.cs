/*
 * Loads the XAML-declared styles into this resource dictionary when it is constructed.
 */
using CaltaNia.Controls;
using Xamarin.Forms;

namespace CaltaNia.Themes
{
    public partial class SfCardViewStyles : ResourceDictionary
    {
        public SfCardViewStyles()
        {
            InitializeComponent();
        }
    }
}
