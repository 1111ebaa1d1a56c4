using System;
using CaltaNia.ViewModels;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using System.ComponentModel;
using CaltaNia.Extensions;
using CaltaNia.Controls;
using FFImageLoading.Forms;

namespace CaltaNia.Views
{
    public partial class AppealsPage : ContentView
    {
        public AppealsPage()
        {
            InitializeComponent();
        }

        private void ImageButton_OnClicked(object sender, EventArgs e)
        {
            (BindingContext as AppealsPageViewModel).DeleteImgCommand.Execute((sender as ImageButton).Parent.Parent.BindingContext);
        }

        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            (BindingContext as AppealsPageViewModel).OpenImage.Execute((sender as Image).Source);
        }

        private void SfComboBox_DropDownOpen(object sender, EventArgs e)
        {
            (sender as SfComboBox).Filter = (BindingContext as AppealsPageViewModel).ContainingSpaceFilter;
        }

        async void Expander_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // PropertyChanged fires for every property, and this check passes on both
                // expanding and collapsing.
                if (e.PropertyName == "IsExpanded")
                {
                    var x = (sender as Xamarin.CommunityToolkit.UI.Views.Expander).Parent as SfBorder;
                    var item = x.BindingContext as Models.ServiceRequest;
                    if (item != null && item.AttachmentFlg == "Y")
                    {
                        var vm = BindingContext as AppealsPageViewModel;
                        vm.IsBusy = true;
                        var itemObj = await vm.OnGetAttachments(item);
                        // Swapping the border's binding context to the returned item lets the
                        // expanded content show the loaded attachments.
                        x.BindingContext = itemObj;
                        (BindingContext as AppealsPageViewModel).IsBusy = false;
                        (sender as Xamarin.CommunityToolkit.UI.Views.Expander).ForceUpdateSize();
                    }
                }
            } catch(Exception ex)
            {
                // Clear the busy state here too, or a failed load would leave the page busy.
                ex.RecordException();
                (BindingContext as AppealsPageViewModel).IsBusy = false;
            }
        }
    }
}
