/*
 * Backs an account form that either registers a new client or edits the profile of an existing
 * one. Initialize reads the navigation parameters and starts LoadData. LoadData either seeds a
 * blank record with the phone number or fetches the client from the API, turns its birth date into
 * the editable dd.MM.yyyy text, and keeps a clone as a baseline. ClientInfo_PropertyChanged
 * compares the live record with that baseline to keep IsChanged current, and the reset command
 * restores it. The save command checks name, birth date, email and consent in turn, stopping at
 * the first alert, then runs the validator and sends either a field diff or a full registration.
 */
using MvvmValidation;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using CaltaNia.Extensions;
using CaltaNia.Helpers;
using CaltaNia.Models;
using CaltaNia.Services.Interfaces;
using CaltaNia.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using static MvvmValidation.ValidationHelperExtensions;

namespace CaltaNia.ViewModels
{
    public class AccountPageViewModel : ViewModelBase
    {
        private readonly INavigationService navigationService;
        private readonly IApiService apiService;
        private bool isVisibleBackButton = true;
        /// <summary>
        /// Starting record until LoadData replaces it or, when registering, adds the phone to it;
        /// BirthDate starts as an empty string, not null.
        /// </summary>
        private ClientInfo clientInfo = new ClientInfo { Status = "NonActive", Mf = "Мужской", BirthDate = string.Empty };

        /// <summary>
        /// Baseline that ClientInfo_PropertyChanged compares against and ExecuteResetDataCommand
        /// copies back; LoadData sets it to an empty record when registering, or to a clone of the
        /// fetched record otherwise.
        /// </summary>
        private ClientInfo savedClientInfo;

        private DelegateCommand resetDataCommand;

        private DelegateCommand<object> saveDataCommand;
        private DelegateCommand<object> openPolicy;
        /// <summary>
        /// Consent flag; save compares it with "Y" when the privacy block is visible, and any other
        /// value blocks the save.
        /// </summary>
        private string isCheckPrivacyPolicyBlock = "N";

        public AccountPageViewModel(INavigationService navigationService, IApiService apiService) : base(navigationService, apiService)
        {
            this.navigationService = navigationService;
            this.apiService = apiService;
        }
        public DelegateCommand<object> OpenPolicy => openPolicy ?? (openPolicy = new DelegateCommand<object>(OnOpenPolicy));

        /// <summary>
        /// Birth date text in dd.MM.yyyy form; every assignment, including the one LoadData makes,
        /// marks ClientInfo as having an edited date, so the save re-parses it.
        /// </summary>
        public string DtBirth
        {
            get => dtBirth;
            set {
                SetProperty(ref dtBirth, value);  
                ClientInfo.IsEditDateTime = true; }
        }

        public bool IsVisibleBackButton
        {
            get => isVisibleBackButton;
            set => SetProperty(ref isVisibleBackButton, value);
        }

        /// <summary>
        /// When set, a successful save navigates to the loading page instead of going back.
        /// </summary>
        public bool IsFirstLaunch { get; set; }

        /// <summary>
        /// Selects the registration path in LoadData and in the save command, and the wording of
        /// the success message.
        /// </summary>
        public bool IsRegister { get; set; }

        public ClientInfo ClientInfo
        {
            get => clientInfo;
            set => SetProperty(ref clientInfo, value);
        }

        public string IsCheckPrivacyPolicyBlock
        {
            get => isCheckPrivacyPolicyBlock;
            set => SetProperty(ref isCheckPrivacyPolicyBlock, value);
        }

        public DelegateCommand ResetDataCommand => resetDataCommand ?? (resetDataCommand = new DelegateCommand(ExecuteResetDataCommand));

        public DelegateCommand<object> SaveDataCommand => saveDataCommand ?? (saveDataCommand = new DelegateCommand<object>(ExecuteSaveDataCommand));


        /// <summary>
        /// The parameter's string form is passed to the Uri constructor, so it must be an absolute
        /// URI; the link opens in the system-preferred browser.
        /// </summary>
        private async void OnOpenPolicy(object uri)
        {
            await Browser.OpenAsync(new Uri(uri.ToString()), BrowserLaunchMode.SystemPreferred);
        }



        /// <summary>
        /// Each message starts with a newline so that the joined error list in the save command
        /// puts each field on its own line; LoadData calls this once per load.
        /// </summary>
        private void ConfigureValidationRules()
        {
            #region validation block
            Validator.AddRequiredRule(() => ClientInfo.FirstName, "\nИмя");
            Validator.AddRequiredRule(() => ClientInfo.LastName, "\nФамилия");
            Validator.AddRequiredRule(() => ClientInfo.Email, "\nEmail");
            Validator.AddRequiredRule(() => ClientInfo.BirthDate, "\nДата рождения");
            #endregion
        }



        /// <summary>
        /// The parameter is compared by its string form: "0" updates an existing client, and any
        /// other value registers a new one. Each failed check shows an alert and returns, and the
        /// finally block clears IsBusy on every path.
        /// </summary>
        private async void ExecuteSaveDataCommand(object type)
        {
            try
            {
                IsBusy = true;
                #region FIO check
                // Last name is checked before first name, so when both are empty only the
                // last-name alert appears.
                if (ClientInfo.LastName.IsNullOrEmptyOrWhiteSpace())
                {
                    await App.Current.MainPage.DisplayAlert("Внимание!",
                        "Для продолжения заполните поле Фамилия", "OK");
                    return;
                }
                if (ClientInfo.FirstName.IsNullOrEmptyOrWhiteSpace())
                {
                    await App.Current.MainPage.DisplayAlert("Внимание!",
                        "Для продолжения заполните поле Имя", "OK");
                    return;
                }
                // Only trailing whitespace is trimmed, and this happens before the content checks
                // and before the names are sent.
                if (ClientInfo.MiddleName != null)
                    ClientInfo.MiddleName = ClientInfo.MiddleName.TrimEnd();
                if (ClientInfo.FirstName != null)
                    ClientInfo.FirstName = ClientInfo.FirstName.TrimEnd();
                if (ClientInfo.LastName != null)
                    ClientInfo.LastName = ClientInfo.LastName.TrimEnd();
                // The three parts are joined without separators, and a null part adds nothing:
                // "Ivanov" + "Ivan" + null is checked as "IvanovIvan".
                if ((ClientInfo.LastName + ClientInfo.FirstName + ClientInfo.MiddleName).IsDigits() || (ClientInfo.LastName + ClientInfo.FirstName + ClientInfo.MiddleName).IsMaliciousContent() || (ClientInfo.LastName + ClientInfo.FirstName + ClientInfo.MiddleName).IsSpecialCharacters())
                {
                    await App.Current.MainPage.DisplayAlert("Внимание!",
                        "Проверьте правильность ввода ФИО:\n"+ClientInfo.LastName+" "+ClientInfo.FirstName+" "+ClientInfo.MiddleName, "OK");
                    return;
                }
                #endregion


                // Only an edited date is re-parsed. DtBirth is read as dd.MM.yyyy and stored in
                // BirthDate as MM/dd/yyyy, so "05.03.1990" becomes "03/05/1990".
                // ClientInfo.IsValidDateTime decides whether the text is accepted.
                if (ClientInfo.IsEditDateTime)
                {
                    if (DtBirth.IsNullOrEmptyOrWhiteSpace())
                    {
                        await App.Current.MainPage.DisplayAlert("Внимание!",
                            "Для продолжения заполните поле Дата рождения", "OK");
                        return;
                    }

                    if (ClientInfo.IsValidDateTime)
                    {
                        DateTime.TryParseExact(DtBirth, "dd.MM.yyyy",
                            CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var dt);
                        ClientInfo.BirthDate = dt.Date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
                        // Clearing the flag means a later save with no new edit skips re-parsing
                        // and keeps the stored BirthDate.
                        ClientInfo.IsEditDateTime = false;

                    }
                    else
                    {
                        await App.Current.MainPage.DisplayAlert("Внимание!",
                            $"Проверьте правильность ввода даты:\n{DtBirth}", "OK");
                        return;

                    }
                }
                // This check runs even when the date was not edited; on failure it also clears
                // BirthDate.
                if (!ClientInfo.IsValidDateTime)
                {
                    await App.Current.MainPage.DisplayAlert("Внимание!",
                        $"Проверьте правильность ввода даты:\n{DtBirth}", "OK");
                    ClientInfo.BirthDate = string.Empty;
                    return;

                }

                if (string.IsNullOrWhiteSpace(ClientInfo.Email))
                {
                    await App.Current.MainPage.DisplayAlert("Внимание!",
                        "Для продолжения заполните поле Email", "OK");
                    return;
                }
                ClientInfo.Email = ClientInfo.Email.Replace(" ", "");
                if (!string.IsNullOrWhiteSpace(ClientInfo.Email))
                {
                    var isEmail = ClientInfo.Email.Replace(" ", "").IsEmail();
                    if (!isEmail)
                    {
                        await App.Current.MainPage.DisplayAlert("Внимание!",
                            "Email имеет неверный формат", "OK");
                        return;
                    }
                }

                // Consent is required only when the privacy block is shown.
                if (ClientInfo.IsVisiblePrivacyPolicyBlock&&IsCheckPrivacyPolicyBlock!="Y")
                {
                    await App.Current.MainPage.DisplayAlert("Внимание!",
                        "Для продолжения подтвердите согласие на обработку персональных данных", "OK");
                    return;
                }


                // Runs the required rules added by ConfigureValidationRules, after all the manual
                // checks have passed.
                var validationResult = await Validator.ValidateAllAsync();
                if (validationResult.IsValid)
                {
                    
                    // Unset notification flags default to "Y", the same defaults LoadData applies.
                    if (ClientInfo.MailingFlag == null)
                        ClientInfo.MailingFlag = "Y";
                    if (ClientInfo.SmsFlag == null)
                        ClientInfo.SmsFlag = "Y";
                    if (ClientInfo.PushFlag == null)
                        ClientInfo.PushFlag = "Y";
                    ApiResponse<bool> saveResult = new ApiResponse<bool> { };
                    // Update path: fetches the current server record and sends what
                    // DetailedCompare returns for it and ClientInfo. Gender and the device fields
                    // are then set on that result explicitly.
                    if (type.ToString() == "0")
                    {
                        var dataClient = (await apiService.ClientService().GetClientInfo()).Data
                            .FirstOrDefault();
                        var diffClient = dataClient.DetailedCompare(ClientInfo, new ClientInfo()) as ClientInfo;
                        diffClient.Mf = ClientInfo.Mf;
                        // Device details are best effort: a failure is recorded and the save goes
                        // on without them.
                        try {
                            diffClient.PushDeviceId = Settings.PushUserId;
                            diffClient.DeviceOS = Device.RuntimePlatform;

                        } catch (Exception ex) {
                            ex.RecordException();
                        }
                        saveResult = await apiService.ClientService().SaveClientInfo(diffClient);
                    }
                    else
                    {
                        // Registration sends the whole record along with the validation code
                        // received through navigation.
                        ClientInfo.ValidationCode = validationCode;
                        try {
                            ClientInfo.PushDeviceId = Settings.PushUserId;
                            ClientInfo.DeviceOS = Device.RuntimePlatform;
                        } catch (Exception ex) {
                            ex.RecordException();
                        }

                        var saveResultRegistration = await apiService.RegistrationService().CreateClientInfo(ClientInfo);
                        // On success, stores the login phone, both tokens in secure storage, the
                        // user id and the refresh expiry before the shared handling below.
                        if (saveResultRegistration.Success)
                        {
                            Settings.Login = phone;
                            await SecureStorage.SetAsync("TokenApi", saveResultRegistration.Data?.AccessToken);
                            await SecureStorage.SetAsync("TokenRefresh", saveResultRegistration.Data?.RefreshToken);
                            Settings.UserId = saveResultRegistration.Data?.UserId;
                            Settings.DateRefresh = Convert.ToDateTime(saveResultRegistration.Data?.RefreshTokenExpires);
                            YandexMetrica.ReportEvent("event_registration_finished");

                        }

                        // Copies the code, raw JSON and error texts into saveResult so that the
                        // shared success and failure handling below works for both paths.
                        saveResult.Code = saveResultRegistration.Code;
                        saveResult.RawJson = saveResultRegistration.RawJson;
                        saveResult.ErrorShort = saveResultRegistration.ErrorShort;
                        saveResult.Error = saveResultRegistration.Error;
                    }
                    if (saveResult.Success)
                    {
                        // IsChangeStatus records that the status was switched here, so a failed
                        // save later sets the status to "Новый".
                        if (ClientInfo.Status != "Активный")
                        {
                            IsChangeStatus = true;
                            ClientInfo.Status = "Активный";
                        }

                        Settings.UserName = ClientInfo?.FirstName;
                        await apiService.ClientService().GetClientInfo(true);
                        ClientInfo.IsChanged = false;
                        var wordChange = "изменены";

                        if (IsRegister)
                        {
                            wordChange = "сохранены";
                        }
                            
                       
                        // The message reads "сохранены" for a registration and "изменены" for an
                        // edit.
                        await App.Current.MainPage.DisplayAlert("Сохранено","Данные успешно "+wordChange, "OK");


                        // The leading slash in "/LoadingPage" makes Prism reset the navigation
                        // stack. Neither navigation call is awaited, so Settings.IsAuth is set
                        // while navigation is still running.
                        if (IsFirstLaunch)
                        {
                            navigationService.NavigateAsync("/LoadingPage");
                            
                        }

                        else
                        {
                            navigationService.GoBackAsync();
                        }
                        Settings.IsAuth = true;
                    }
                    else
                    {
                        if (IsChangeStatus)
                            ClientInfo.Status = "Новый";
                        // Reads the error from the raw JSON, or uses an empty TokenErrValue when
                        // that gives null. The generic "try later" text replaces the message when
                        // ErrorCode is 0 or the message is all digits.
                        var saveError = Newtonsoft.Json.JsonConvert.DeserializeObject<TokenErrValue>(saveResult.RawJson) ?? new TokenErrValue();
                        if (saveError?.ErrorCode != 0)
                        {
                            if (saveError.ErrorMessage.IsDigits())
                            {
                                saveError.ErrorMessage = "Не удалось сохранить данные. Попробуйте позже";
                            }
                        }
                        else
                        {
                            saveError.ErrorMessage = "Не удалось сохранить данные. Попробуйте позже";
                        }
                        await App.Current.MainPage.DisplayAlert("Ошибка",
                            saveError.ErrorMessage, "OK");
                    }
                }
                else
                {
                    if (IsChangeStatus)
                        ClientInfo.Status = "Новый";
                    // The texts are joined with an empty separator; because each starts with a
                    // newline, "\nИмя" and "\nEmail" appear on separate lines.
                    var errors = validationResult.ErrorList.Select(q=> q.ErrorText);
                    var errorsString = "";
                    errorsString= string.Join(errorsString, errors.ToArray());

                    await App.Current.MainPage.DisplayAlert("Не заполнены обязательные поля",
                         "Заполните все обязательные поля:" + errorsString, "OK");
                }
            }
            catch (Exception ex)
            {
                // Any exception is recorded and then shown to the user as serialized JSON.
                ex.RecordException();
                await App.Current.MainPage.DisplayAlert("Не заполнены обязательные поля",
                    JsonConvert.SerializeObject(ex) ?? "", "OK");
            }
            finally
            {
                IsBusy = false;
            }



            

        }

        private void ExecuteResetDataCommand()
        {
            // A copy, so edits after the reset leave the baseline as it was.
            ClientInfo = (ClientInfo)savedClientInfo.Clone();
            // Subscribes to the new clone, because the replaced object held the old subscription.
            ClientInfo.PropertyChanged += ClientInfo_PropertyChanged;
        }

        /// <summary>
        /// Async void, started by Initialize without awaiting, so the page can appear before the
        /// data arrives; failures are only recorded.
        /// </summary>
        public async void LoadData()
        {
            try
            {

               
                if (ClientInfo.MailingFlag == null)
                    ClientInfo.MailingFlag = "Y";
                if (ClientInfo.SmsFlag == null)
                    ClientInfo.SmsFlag = "Y";
                if (ClientInfo.PushFlag == null)
                    ClientInfo.PushFlag = "Y";
                // Registration starts from the record built in the field initializer, with the
                // phone from navigation and an empty baseline.
                if (IsRegister)
                {
                    ClientInfo.Phone = phone;
                    ConfigureValidationRules();
                    ClientInfo.PropertyChanged += ClientInfo_PropertyChanged;
                    savedClientInfo = new ClientInfo();
                }
                else
                {
                    var response = await apiService.ClientService().GetClientInfo();
                    if (response.Success)
                    {
                        // Only the first record returned is used.
                        ClientInfo = response.Data.FirstOrDefault();
                        ClientInfo.PropertyChanged += ClientInfo_PropertyChanged;
                        // The server sends MM/dd/yyyy, so "03/05/1990" is shown as "05.03.1990". A
                        // failed parse leaves DateTime.MinValue, which fails the 120-year test, so
                        // DtBirth stays empty.
                        var isDateParsed = DateTime.TryParseExact(ClientInfo.BirthDate, "MM/dd/yyyy",
                            CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var dtParsed);
                        if (dtParsed > DateTime.Now.AddYears(-120))
                        {
                            DtBirth = dtParsed.Date.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);
                            ClientInfo.IsValidDateTime = true;
                        }
                        ConfigureValidationRules();
                        // The clone is taken after the date fields are set, so the baseline
                        // includes them.
                        savedClientInfo = (ClientInfo)ClientInfo.Clone();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.RecordException();
            }

            
        }

        /// <summary>
        /// Detaches itself while it sets IsChanged, so that assignment does not run this handler
        /// again; equality comes from ClientInfo.Equals.
        /// </summary>
        private void ClientInfo_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ClientInfo.PropertyChanged -= ClientInfo_PropertyChanged;

            if (savedClientInfo.Equals(ClientInfo))
            {
                ClientInfo.IsChanged = false;
            }
            else
            {
                ClientInfo.IsChanged = true;
            }

            ClientInfo.PropertyChanged += ClientInfo_PropertyChanged;
        }

        /// <summary>
        /// Set by the save command when it switches the status to "Активный" itself.
        /// </summary>
        public bool IsChangeStatus;
        private string dtBirth;
        private string phone;
        private string validationCode;

        public override void Initialize(INavigationParameters parameters)
        {
            try
            {
                // IsFirstLaunch is read without checking for the key, unlike the other parameters.
                IsFirstLaunch = parameters.GetValue<bool>("IsFirstLaunch");
                if (parameters.ContainsKey("IsRegister"))
                {
                    IsRegister = parameters.GetValue<bool>("IsRegister");
                    // Registration hides the back button.
                    if (IsRegister)
                        IsVisibleBackButton = false;
                }

                if (parameters.ContainsKey("Phone"))
                {
                    phone = parameters.GetValue<string>("Phone");
                }
                if (parameters.ContainsKey("ValidationCode"))
                    validationCode = parameters.GetValue<string>("ValidationCode");
                // Called last, so phone and validationCode are already stored when LoadData and a
                // later registration use them.
                LoadData();
            }
            catch (Exception ex)
            {
                ex.RecordException();
            }

        }
    }
}
