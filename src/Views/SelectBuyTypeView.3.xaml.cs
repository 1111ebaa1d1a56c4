using CaltaNia.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaltaNia.Views
{
    public partial class SelectBuyTypeView : SfBorder
    {
    }
}
