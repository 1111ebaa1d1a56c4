using System.Linq;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CaltaNia.Extensions;

namespace CaltaNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrimaryPage : ContentView
    {
        public List<View> FlipList = new List<View>();
        public PrimaryPage()
        {
            InitializeComponent();
            // Both back views are listed before the first is moved onto the front face, so the
            // list keeps them after the back grid's children change.
            FlipList.Add((Flipper.BackView as Grid).Children.ElementAt(0));
            FlipList.Add((Flipper.BackView as Grid).Children.ElementAt(1));
            // Flipper is parented to this card before it receives the moved view.
            Flipper.Parent = this;
            (Flipper.FrontView as StackLayout).Children.Add((Flipper.BackView as Grid).Children.ElementAt(0));
        }
    }
}
