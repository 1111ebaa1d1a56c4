/*
 * Dialog view model for a three-step bonus transfer. The first step collects an amount in Bonuses,
 * the second shows a confirmation text, and the last shows the result. NextStepCommand validates
 * the amount and either moves from the first step to the second or, from the second, sends a
 * PointTransferRequest to the card number in Constants.TatCharityCard. CloseCommand steps back
 * from the second step and otherwise closes the dialog. OnDialogOpened needs a ClientInfo
 * parameter and requests closing without one.
 */
using System;
using System.Linq;
using CaltaNia.Views;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services.Dialogs;
using CaltaNia.Extensions;
using CaltaNia.Helpers;
using CaltaNia.Models;
using CaltaNia.Services.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using CaltaNia.Interfaces;
using Prism.Services;

namespace CaltaNia.ViewModels
{
    public class TransferBonusesPageViewModel : ViewModelBase, IDialogAware
    {

        /// <summary>
        /// Assigned in the constructor to run SendParam.
        /// </summary>
        public DelegateCommand CloseCommand { get; set; }

        DelegateCommand openUriCommand;
        private string numberBonus;
        private bool isVisibleTwoStep;
        private bool isVisibleLastStep;
        private DelegateCommand<object> nextStepCommand;
        public DelegateCommand OpenUriCommand =>
            openUriCommand ?? (openUriCommand = new DelegateCommand(OnOpenUriCommand));

        /// <summary>
        /// Opens Constants.CharitySite in the system-preferred browser; failures are recorded
        /// rather than thrown.
        /// </summary>
        async void OnOpenUriCommand()
        {
            try
            {
                await Browser.OpenAsync(new Uri(Constants.CharitySite), BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception e)
            {
                e.RecordException();
            }
        }

        IApiService apiService;
        /// <summary>
        /// Amount to transfer. Validation reads null as 0, and the word-form choice reads null as
        /// 1.
        /// </summary>
        private double? _bonuses;

        public TransferBonusesPageViewModel(INavigationService navigationService, IApiService apiService) : base(navigationService, apiService)
        {
            CloseCommand = new DelegateCommand(SendParam);
            this.apiService = apiService;
        }

        public double? Bonuses
        {
            get { return _bonuses; }
            set
            {
                SetProperty(ref _bonuses, value);
            }
        }
        public event Action<IDialogParameters> RequestClose;


        public bool CanCloseDialog()
        {
            return true;
        }

        public ClientInfo Client { get; set; }

        public string NumberBonus
        {

            get => numberBonus;
            set
            {
                SetProperty(ref numberBonus, value);
            }
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            // Looks up the client under the key "Client". Without it the dialog asks to close, and
            // Client change is raised either way.
            var client = parameters.GetValue<ClientInfo>(nameof(Client));

            if (client != null)
            {
                Client = client;
            }
            else
            {
                RequestClose.Invoke(null);
            }

            RaisePropertyChanged(nameof(Client));
        }

        public bool IsVisibleTwoStep
        {

            get { return isVisibleTwoStep; }
            set
            {
                SetProperty(ref isVisibleTwoStep, value);
            }
        }
        /// <summary>
        /// Only the first step is visible at the start. NextStepCommand and SendParam switch the
        /// three step flags.
        /// </summary>
        bool isVisibleFirstStep = true;
        public bool IsVisibleFirstStep
        {


            get { return isVisibleFirstStep; }
            set
            {
                SetProperty(ref isVisibleFirstStep, value);
            }
        }

        public bool IsVisibleLastStep
        {

            get { return isVisibleLastStep; }
            set
            {
                SetProperty(ref isVisibleLastStep, value);
            }
        }
        public DelegateCommand<object> NextStepCommand =>
             nextStepCommand ?? (nextStepCommand = new DelegateCommand<object>(OnNextStepCommand));
        async void OnNextStepCommand(object obj)
        {
            try
            {
                IsBusy = true;
                // Validation checks the text of Bonuses, with null read as 0, so a missing or zero
                // amount fails the leading-'0' test. Example: 150 passes, while 0, -3 and 2.5 fail
                // because '-' and the decimal separator are not digits.
                var text = Bonuses.GetValueOrDefault(0.0).ToString();

                // The command parameter must also be non-empty, digit-only text; otherwise the
                // same error alert is shown.
                if (obj == null || !text.All(c => char.IsDigit(c)) || !obj.ToString().All(c => char.IsDigit(c)) || text.StartsWith("0") ||
                    obj.ToString().IsNullOrEmptyOrWhiteSpace() || obj.ToString().Contains(",") || obj.ToString().Contains(",") ||
                    text.Contains(",") || string.IsNullOrEmpty(text) || text.Contains("-"))
                {
                    await Prism.PrismApplicationBase.Current.MainPage.DisplayAlert("Ошибка!", "Вы ввели некорректное количество бонусов", "OK");
                }
                else
                {
                    // One command covers both steps. From the first step it only switches views;
                    // from the second it performs the transfer.
                    if (IsVisibleTwoStep)
                    {
                        IsVisibleTwoStep = false;
                        // Points is sent as the text of Bonuses.
                        var transferRequest = new PointTransferRequest() { CardNum = Constants.TatCharityCard, Points = Bonuses.ToString() };
                        var response = await apiService.ClientService().PointTransfer(transferRequest);

                        if (response.Success)
                        {
                            IsVisibleLastStep = true;

                            // The success text pairs the amount with a word form chosen by
                            // DeclinationValueHelper. This step passes a different set of forms
                            // than the confirmation step.
                            NumberBonus = Bonuses.ToString() + " " + DeclinationValueHelper.DeclensionSendBonusConform(Bonuses.GetValueOrDefault(1), "бонус", "бонуса", "бонусов");
                        }
                        else
                        {
                            // The server message is used when present, but it is replaced with the
                            // generic text if it contains any digit, contains 'siebel' in any
                            // letter case, or is blank.
                            string error = response?.ErrorShort?.ErrorMessage != null
                                ? response?.ErrorShort.ErrorMessage
                                : "Произошла системная ошибка. Попробуйте авторизоваться позже";

                            if (error.Any(q => char.IsDigit(q)) || error.ToLower().Contains("siebel") ||
                                error.IsNullOrEmptyOrWhiteSpace())
                            {
                                error = "Произошла системная ошибка. Попробуйте авторизоваться позже";
                            }

                            // After a failed transfer the dialog returns to the first step; the
                            // second step was already hidden before the request.
                            IsVisibleFirstStep = true;
                            await Prism.PrismApplicationBase.Current.MainPage.DisplayAlert("Ошибка!", error, "OK");

                        }
                    }
                    else
                    {
                        IsVisibleFirstStep = false;
                        IsVisibleTwoStep = true;
                        NumberBonus = Bonuses.ToString() + " " + DeclinationValueHelper.DeclensionSendBonusConform(Bonuses.GetValueOrDefault(1), "бонуса", "бонусов", "бонусов");
                    }
                }
            }
            catch (Exception ex)
            {
                ex.RecordException();
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// From the second step, this goes back to the first without closing. Otherwise it closes
        /// the dialog, passing Success=true only when the last step is showing and null parameters
        /// otherwise.
        /// </summary>
        public void SendParam()
        {
            try
            {
                if (isVisibleTwoStep)
                {
                    IsVisibleTwoStep = false;
                    IsVisibleFirstStep = true;
                }
                else
                {
                    DialogParameters parameter = null;
                    if (IsVisibleLastStep)
                    {
                        parameter = new DialogParameters
                        {
                             { "Success", true }
                        };
                    }

                    RequestClose.Invoke(parameter);
                }            
            }
            catch(Exception e)
            {
                e.RecordException();
            }
        }

        public void OnDialogClosed()
        {
        }
    }
}
