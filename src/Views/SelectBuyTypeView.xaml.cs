/*
 * Code-behind for a bordered view whose entry edits the view model's used bonus; non-empty text is
 * replaced by SetUsedBonus's result, formatted "N0" (1234 becomes "1,234" under en-US culture).
 */
using CaltaNia.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaltaNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectBuyTypeView : Controls.SfBorder
    {
        public SelectBuyTypeView()
        {
            InitializeComponent();
        }

        private void InputView_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (e.NewTextValue != e.OldTextValue)
            {
                // Empty text resets the bonus to zero without calling SetUsedBonus or rewriting
                // the entry.
                if (string.IsNullOrEmpty(e.NewTextValue))
                {
                    (BindingContext as ViewModels.SelectBuyTypeViewModel).UsedBonus = decimal.Zero;
                    return;
                }
                ((sender as Controls.BorderlessEntry) as InputView).Text = (BindingContext as ViewModels.SelectBuyTypeViewModel).SetUsedBonus(e.NewTextValue).ToString("N0");
            }
        }
    }
}
