/*
 * Dialog view model that shows a single image. OnDialogOpened copies an ImageSource passed under
 * the 'Image' key into ImageS; when none is given, it raises RequestClose instead.
 * CloseDialogCommand closes the dialog with null parameters. CanCloseDialog always allows closing.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services.Dialogs;
using System;
using CaltaNia.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace CaltaNia.ViewModels
{
    public class OpenFullScreenImageViewModel : BindableBase, IDialogAware
    {
        private ImageSource imageS;

        public event Action<IDialogParameters> RequestClose;

        public ImageSource ImageS
        {
            get => imageS;
            set { SetProperty(ref imageS, value); }
        }

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            try
            {
                var image = parameters.GetValue<ImageSource>("Image");
                if (image != null)
                {
                    ImageS = image;
                }
                else
                {
                    RequestClose.Invoke(null);
                }

                // Raised even when no image arrived, so bindings re-read ImageS, which then keeps
                // its previous value.
                RaisePropertyChanged(nameof(ImageS));
            }
            catch (Exception e)
            {
                e.RecordException();
            }
        }


        DelegateCommand closeDialogCommand;

        public DelegateCommand CloseDialogCommand => closeDialogCommand ?? (closeDialogCommand = new DelegateCommand(OnCloseDialogCommand));

        private void OnCloseDialogCommand()
        {
            RequestClose.Invoke(null);
        }
    }
}
