/*
 * Drives a phone-based sign-in and registration screen. The user enters a phone number, picks SMS
 * or call verification, and types the received code into a PinView, which is then sent to the API.
 * OnValidPhoneCommand or OnRegisterCommand checks the number with ValidateLogin.
 * OnSelectAuthMethodCommand asks for a code, or in registration mode only sets up code entry, and
 * starts a one-second countdown in OnTimerTick. CheckDone then passes a code of the right length
 * to Login or Register. The commands share currentPinView, regBlock, maxLength, loginMethod and
 * typeAuth, so OnSelectAuthMethodCommand has to run before CheckDone.
 */
using MonkeyCache.FileStore;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Threading.Tasks;
using CaltaNia.Extensions;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using Xamarin.Forms;
using static CaltaNia.Helpers.Settings;
using static Xamarin.Forms.DependencyService;
using Point = Xamarin.Forms.Point;
using Size = Xamarin.Forms.Size;
using System.Windows.Input;
using Prism.Commands;
using CaltaNia.Controls;
using Prism.Common;
using System.Text.RegularExpressions;
using CaltaNia.Helpers;
using CaltaNia.Interfaces;
using CaltaNia.Models;
using CaltaNia.Services.Interfaces;
using CaltaNia.Enum;
using CaltaNia.ViewModels;

namespace CaltaNia.ViewModels
{
    public class LoginPageViewModel : ViewModelBase
    {
        #region ICommand
        /// <summary>
        /// Each command is created on first read and cached in its backing field, so every later
        /// read returns the same instance.
        /// </summary>
        public DelegateCommand<object> OpenPolicy => openPolicy ?? (openPolicy = new DelegateCommand<object>(OnOpenPolicy));
        public DelegateCommand<object> CallDispatcherCommand => callDispatcher ?? (callDispatcher = new DelegateCommand<object>(OnCallDispatcherCommand));
        public DelegateCommand<object> OpenSmsClientCommand => openSmsClient ?? (openSmsClient = new DelegateCommand<object>(OnOpenSmsClientCommand));
        public DelegateCommand<object> OpenWebSiteCommand => openWebSite ?? (openWebSite = new DelegateCommand<object>(OnOpenWebSiteCommand));
        public DelegateCommand<object> CheckRootCommand => checkRootCommand ?? (checkRootCommand = new DelegateCommand<object>(OnCheckRootCommand));
        public DelegateCommand ValidPhoneCommand => validPhoneCommand ?? (validPhoneCommand = new DelegateCommand(OnValidPhoneCommand));
        public DelegateCommand<object> SelectAuthMethodCommand => selectAuthMethodCommand ?? (selectAuthMethodCommand = new DelegateCommand<object>(OnSelectAuthMethodCommand));
        public DelegateCommand<object> BackPressedCommand => backPressedCommand ?? (backPressedCommand = new DelegateCommand<object>(OnBackPressedCommand));
        public DelegateCommand<object> RegisterCommand => registerCommand ?? (registerCommand = new DelegateCommand<object>(OnRegisterCommand));

        /// <summary>
        /// The command parameter is turned into a Uri through ToString and opened in the system's
        /// preferred browser.
        /// </summary>
        private async void OnOpenPolicy(object uri)
        {
            await Browser.OpenAsync(new Uri(uri.ToString()), BrowserLaunchMode.SystemPreferred);
        }
        #endregion

        #region Свойства
        /// <summary>
        /// Регистрация/Авторизация
        /// </summary>
        public bool IsRegistration { get => isRegistration; set => SetProperty(ref isRegistration, value); }
        /// <summary>
        /// Заголовок формы
        /// </summary>
        public string TitleForm { get => titleForm; set => SetProperty(ref titleForm, value); }
        /// <summary>
        /// Цвет текста
        /// </summary>
        public Color TextColor { get => textColor; set => SetProperty(ref textColor, value); }

        /// <summary>
        /// Holds the code taken from the pin view once CheckDone sees a full-length key; the
        /// CardNumber setter empties it again.
        /// </summary>
        private string shortKey = "";
        /// <summary>
        /// Starting button text, shown until OnTimerTick or OnSelectAuthMethodCommand rewrites it
        /// with typeAuth and the current TimerTick.
        /// </summary>
        private string buttonSendText = "Выслать повторно через 60 сек.";

        /// <summary>
        /// Текст сообщения о выслании СМС
        /// </summary>
        public string SentText { get => sentText; set => SetProperty(ref sentText, value); }
        /// <summary>
        /// Показать СМС выслан
        /// </summary>
        public bool IsVisibleAuthFromSms { get => isVisibleAuthFromSms; set => SetProperty(ref isVisibleAuthFromSms, value); }
        /// <summary>
        /// Показать высланное сообщение/высылать сообщение и таймаут
        /// </summary>
        public bool IsVisibleResentRegister { get => isVisibleResentRegister; set => SetProperty(ref isVisibleResentRegister, value); }
        /// <summary>
        /// Показать звонок
        /// </summary>
        public bool IsVisibleAuthFromCall { get => isVisibleAuthFromCall; set => SetProperty(ref isVisibleAuthFromCall, value); }
        /// <summary>
        /// Показать выбор типа авторизации
        /// </summary>
        public bool IsVisibleSelectAuthFrame { get => isVisibleSelectAuthFrame; set => SetProperty(ref isVisibleSelectAuthFrame, value); }
        /// <summary>
        /// Показать ввод номера карты
        /// </summary>
        public bool IsVisibleAuthFrame { get => isVisibleAuthFrame; set => SetProperty(ref isVisibleAuthFrame, value); }
        /// <summary>
        /// Показать ошибку
        /// </summary>
        public bool IsVisibleErrorMessage { get => isVisibleErrorMessage; set { SetProperty(ref isVisibleErrorMessage, value); if (!value) TextColor = Color.Black; } }
        /// <summary>
        /// Показать ошибку  авторизации по звонку
        /// </summary>
        public bool IsVisibleErrorCallMessage { get => isVisibleErrorCallMessage; set => SetProperty(ref isVisibleErrorCallMessage, value); }
        /// <summary>
        /// Текст ошибки
        /// </summary>
        public string ErrorMessage { get => errorMessage; set => SetProperty(ref errorMessage, value); }
        /// <summary>
        /// Таймер
        /// </summary>
        public int TimerTick { get => timerTick; set => SetProperty(ref timerTick, value); }
        /// <summary>
        /// Кнопка выслать доступна
        /// </summary>
        public bool ButtonSendEnabled { get => buttonSendEnabled; set => SetProperty(ref buttonSendEnabled, value); }
        /// <summary>
        /// Номер карты
        /// </summary>
        public string CardNumber { get => cardNumber; set { SetProperty(ref cardNumber, value); TimerTick = 0; ShortKey = string.Empty; TextColor = Color.Black; } }
        /// <summary>
        /// Короткий ключ
        /// </summary>
        public string ShortKey { get => shortKey; set => SetProperty(ref shortKey, value); }
        /// <summary>
        /// Текст кнопки отправки
        /// </summary>
        public string ButtonSendText { get => buttonSendText; set => SetProperty(ref buttonSendText, value); }
        #endregion

        #region -- Public constructor --

        /// <summary>
        /// Before storing its services, marks the user as not signed in and empties the MonkeyCache
        /// barrel, so no cached entries remain when the screen opens.
        /// </summary>
        public LoginPageViewModel(INavigationService navigationService, IApiService apiService, IEnvironment environment, IToast toast, IDevice device)
            : base(navigationService, apiService)
        {
            Helpers.Settings.IsAuth = false;
            // Removes every cached barrel entry; OnRegisterCommand does the same again when
            // registration starts.
            Barrel.Current.EmptyAll();
            this.navigationService = navigationService;
            this.environment = environment;
            this.toast = toast;
            this.apiService = apiService;
            this.device = device;
            // Because of the null-conditional call, the status bar is left unchanged when no
            // environment is injected.
            environment?.SetStatusBarColor(Color.White, true);
            Helpers.Settings.IsAuth = false;
        }

        #endregion




        /// <summary>
        /// Receives the code typed so far and acts only once it reaches maxLength: 6 digits after
        /// an SMS, 4 after a call. For example, "12345" only hides the error blocks, while "123456"
        /// in SMS mode calls Login. An exception is recorded instead of reaching the caller.
        /// </summary>
        public void CheckDone(string key)
        {
            try
            {
                // isStarted stops a second call from running this block while the current one is
                // still between its first and last statements.
                if (!isStarted)
                {
                    isStarted = true;
                    IsVisibleErrorMessage = false;
                    IsVisibleErrorCallMessage = false;
                    // A shorter or longer key clears the error blocks and leaves ShortKey
                    // unchanged.
                    if (key.Length == maxLength)
                    {
                        ShortKey = key;
                        // Login and Register set IsBusy before their first await, so a full key
                        // typed while a request is still pending is ignored.
                        if (!IsBusy)
                            if (IsRegistration)
                            {
                                Register();
                                isStarted = false;
                            }
                            else
                                Login();

                    }
                    // Login and Register are async void and return to this method at their first
                    // await, so the flag is cleared while the request may still be running; IsBusy
                    // guards that period.
                    isStarted = false;
                }
            }
            catch (Exception ex)
            {
                ex.RecordException();

            }

        }


        /// <summary>
        /// Sends the entered code and stores tokens and user data on success. It then moves to
        /// AccountPage when the client status is not active, or to LoadingPage when it is. Every
        /// failure shows a message or the call-error block.
        /// </summary>
        private async void Login()
        {
            IsBusy = true;
            IsVisibleErrorCallMessage = false;
            IsVisibleErrorMessage = false;

            try
            {
                (bool valid, string login, _) = ValidateLogin(CardNumber);

                // Only the normalized number from ValidateLogin is used; for example "8 (912)
                // 345-67-89" becomes "79123456789". It goes to GetToken together with ShortKey and
                // the method chosen in OnSelectAuthMethodCommand.
                var apiResponse = await ApiService.AuthService().GetToken(UserDto.From(login, ShortKey, loginMethod), 0);


                if (apiResponse.Success)
                {
                    // The refresh token saved under "TokenRefresh" is the one Initialize revokes
                    // the next time this page opens.
                    await SecureStorage.SetAsync("TokenApi", apiResponse.Data?.AccessToken);
                    await SecureStorage.SetAsync("TokenRefresh", apiResponse.Data?.RefreshToken);
                    UserId = apiResponse.Data?.UserId;
                    Helpers.Settings.Login = login;
                    DateRefresh = Convert.ToDateTime(apiResponse.Data?.RefreshTokenExpires);

                    // Only the first client record and its first loyalty card are checked below.
                    var apiRespUserInfo = await apiService.ClientService().GetClientInfo(true);
                    // A reply with no client or no loyalty card takes the failed-reply branch
                    // below, so the user sees an error.
                    if (apiRespUserInfo.Success && apiRespUserInfo.Data?.FirstOrDefault()?.ListOfLoyMembershipCard?.Any() == true)
                    {
                        var user = apiRespUserInfo.Data.FirstOrDefault();
                        // Item1 of GetActionForReasonBlock decides whether the card's block reason
                        // still allows sign-in; when it is false, the blocked-card message is
                        // shown and no navigation happens.
                        if (GetActionForReasonBlock(user.ListOfLoyMembershipCard.FirstOrDefault().TatReasonBlock).Item1)
                        {
                            UserBonus = DeclinationValueHelper.StrToDecimal(user?.Point1Value, 0);
                            UserName = user?.FirstName;

                            // The status is compared as an exact string; any value other than
                            // "Активный" sends the user to AccountPage marked as a first launch
                            // and leaves IsAuth false.
                            if (user.Status != "Активный")
                            {
                                NavigationParameters param = new NavigationParameters { { "IsFirstLaunch", true } };
                                // The navigation task is discarded, not awaited, so the finally
                                // block clears IsBusy without waiting for the page change.
                                _ = navigationService.NavigateAsync("AccountPage", param);
                                IsAuth = false;
                            }
                            else
                            {
                                NavigationParameters param = new NavigationParameters { { "password", true } };
                                // The leading slash makes Prism navigate by absolute path, which
                                // replaces the navigation stack with LoadingPage.
                                _ = navigationService.NavigateAsync("/LoadingPage", param);
                                IsAuth = true;
                            }
                        }
                        else
                        {
                            ErrorMessage = $"Ваша карта лояльности была заблокированна.{Environment.NewLine}" +
                                $" Для получения подробной информации {Environment.NewLine}" +
                                $" обратитесь в службу поддержки";
                            IsVisibleErrorMessage = true;
                        }
                    }
                    else if (string.IsNullOrWhiteSpace(apiRespUserInfo?.ErrorShort?.ErrorMessage))
                    {
                        ErrorMessage = "Не удалось войти. Попробуйте позже";
                        IsVisibleErrorMessage = true;
                    }
                    else
                    {
                        string errorMessage = "Произошла системная ошибка. Попробуйте авторизоваться позже";
                        if (apiRespUserInfo != null)
                        {
                            if (apiRespUserInfo.ErrorShort?.ErrorMessage != null)
                            {
                                var text = apiRespUserInfo?.ErrorShort.ErrorMessage;
                                // Server text is replaced by the generic message if it contains
                                // any digit or "siebel" in any letter case. For example, "Неверный
                                // код" is shown as it is, while "Ошибка 500" is hidden. The same
                                // rule is used in Register, SendRegisterSms and
                                // OnSelectAuthMethodCommand.
                                var hideServerText = text.Any(q => char.IsDigit(q)) || text.ToLower().Contains("siebel");
                                if (!hideServerText)
                                {
                                    errorMessage = text;
                                }
                            }
                        }
                        ErrorMessage = errorMessage;
                        IsVisibleErrorMessage = true;
                    }
                }
                else
                {
                    // Uses the pin view saved by OnSelectAuthMethodCommand and empties it so the
                    // code can be typed again.
                    currentPinView.ClearEntry();
                    var showErrorMessage = true;

                    if (string.IsNullOrWhiteSpace(apiResponse?.ErrorShort?.ErrorMessage))
                    {
                        ErrorMessage = "Не удалось войти. Попробуйте позже";
                        IsVisibleErrorMessage = true;
                    }
                    else
                    {
                        string errorMessage = "Произошла системная ошибка. Попробуйте авторизоваться позже";
                        if (apiResponse?.ErrorShort?.ErrorMessage != null)
                        {
                            var text = apiResponse?.ErrorShort?.ErrorMessage;
                            var hideServerText = text.Any(q => char.IsDigit(q)) || text.ToLower().Contains("siebel");
                            if (!hideServerText)
                            {
                                errorMessage = text;
                            }
                            // For codes 2 and 5, showErrorMessage stays false, so only the call-error block is
                            // shown and the general message is not.
                            if (apiResponse?.ErrorShort?.ErrorCode == 2 || apiResponse?.ErrorShort?.ErrorCode == 5)
                            {
                                showErrorMessage = false;
                                IsVisibleErrorCallMessage = true;
                            }
                        }
                        if (showErrorMessage)
                        {
                            ErrorMessage = errorMessage;
                            IsVisibleErrorMessage = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception is only recorded; no message is shown to the user.
                ex.RecordException();

            }
            finally
            {
                // Runs after all awaits finish or an exception is caught, so IsBusy stays true for
                // the whole request.
                IsBusy = false;
            }


        }

        /// <summary>
        /// Checks the SMS code against the phone number. On success it opens AccountPage with the
        /// phone and code and resets this form to the phone-entry state.
        /// </summary>
        private async void Register()
        {
            IsBusy = true;
            IsVisibleErrorCallMessage = false;
            IsVisibleErrorMessage = false;

            try
            {
                (bool valid, string login, _) = ValidateLogin(CardNumber);

                // An empty code is rejected before any request; the return still passes through
                // the finally block.
                if (ObjectExtensions.IsNullOrEmptyOrWhiteSpace(ShortKey))
                {
                    currentPinView.ClearEntry();
                    ErrorMessage = "Ошибка: неверный код авторизации";
                    IsVisibleErrorMessage = true;
                    IsBusy = false;
                    return;
                }

                // Passing the code makes this a check of the code; SendRegisterSms calls the same
                // method without a code to ask for the SMS.
                var apiResponse = await ApiService.RegistrationService().PhoneValidation(login, ShortKey);

                if (apiResponse.Success)
                {
                    // AccountPage receives the phone and validation code as parameters together
                    // with the first-launch and registration flags.
                    NavigationParameters parameters = new NavigationParameters { { "IsFirstLaunch", true }, { "IsRegister", true }, { "Phone", login }, { "ValidationCode", ShortKey } };

                    _ = navigationService.NavigateAsync("AccountPage", parameters);

                    // Reports an analytics event after navigation has been started.
                    YandexMetrica.ReportEvent("event_registration_authorization_call_number");
                    currentPinView.ClearEntry();
                    currentPinView.UnFocusEntry();
                    IsAuth = false;
                    // Calling the back handler with null hides the code blocks and error messages
                    // and shows the phone frame again while AccountPage opens.
                    OnBackPressedCommand(null);
                }
                else
                {
                    currentPinView.ClearEntry();
                    string errorMessage = "Произошла системная ошибка. Попробуйте зарегистрироваться позже";
                    if (apiResponse != null)
                    {
                        if (apiResponse.ErrorShort?.ErrorMessage != null)
                        {
                            var text = apiResponse?.ErrorShort.ErrorMessage;
                            var hideServerText = text.Any(q => char.IsDigit(q)) || text.ToLower().Contains("siebel");
                            if (!hideServerText)
                            {
                                errorMessage = text;
                            }
                        }
                    }
                    ErrorMessage = errorMessage;
                    IsVisibleErrorMessage = true;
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
        /// Регистрация
        /// </summary>
        /// <param name="type">Блок ввода кода</param>
        private async void OnRegisterCommand(object type)
        {
            // IsBusy covers the number check and the SMS request, and the finally block clears it.
            IsBusy = true;
            try
            {
                // Switches the form to registration mode; OnSelectAuthMethodCommand and
                // OnTimerTick behave differently while IsRegistration is true.
                TitleForm = "Регистрация";
                IsRegistration = true;
                Barrel.Current.EmptyAll();
                IsVisibleErrorMessage = false;
                IsVisibleErrorCallMessage = false;
                (bool valid, string login, _) = ValidateLogin(CardNumber);
                // Only an 11 to 13 digit number passes ValidateLogin; anything else shows the
                // format hint and stops before any request.
                if (!valid)
                {
                    ErrorMessage =
                        $"Введите номер мобильного телефона{Environment.NewLine}в формате 7 XXX XXXXXXX";
                    IsVisibleErrorMessage = true;
                    // The hint text turns dark red; the CardNumber setter or hiding the error sets
                    // it back to black.
                    TextColor = Color.FromHex("B00000");
                    return;
                }

                // isReset is false, so a failed request leaves the user on the phone frame with
                // the error shown. The analytics event below is still reported in that case,
                // because a failed reply does not throw.
                await SendRegisterSms(login, false, type);
                YandexMetrica.ReportEvent("event_registration_flash_call");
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
        /// Регистрация - отправка СМС
        /// </summary>
        /// <param name="login">Логин</param>
        /// <param name="isReset">Сброс при ошибке</param>
        /// <param name="type">Блок ввода кода</param>
        /// <returns></returns>
        public async Task SendRegisterSms(string login, bool isReset = false, object type = null)
        {
            // Asks the server to send a registration SMS. On success it passes the code block to
            // OnSelectAuthMethodCommand, which in registration mode only prepares code entry and
            // the timer. On failure, a true isReset also returns the form to phone entry.
            try
            {
                var apiResponse = await ApiService.RegistrationService().PhoneValidation(login);
                if (apiResponse.Success)
                {
                    // Setting CardNumber also zeroes TimerTick, empties ShortKey and resets the
                    // text colour.
                    CardNumber = login;
                    IsVisibleAuthFrame = false;
                    OnSelectAuthMethodCommand(type);
                }
                else
                {
                    string errorMessage = "Произошла системная ошибка. Попробуйте зарегистрироваться позже";

                    if (apiResponse != null)
                    {
                        if (apiResponse.ErrorShort?.ErrorMessage != null)
                        {
                            var text = apiResponse?.ErrorShort.ErrorMessage;
                            var hideServerText = text.Any(q => char.IsDigit(q)) || text.ToLower().Contains("siebel");
                            if (!hideServerText)
                            {
                                errorMessage = text;
                            }
                        }
                    }
                    ErrorMessage = errorMessage;
                    IsVisibleErrorMessage = true;
                    if (isReset)
                        OnBackPressedCommand(null);
                }
            }
            catch (Exception ex)
            {
                ex.RecordException();
            }
        }

        /// <summary>
        /// Проверка номера телефона
        /// </summary>
        private void OnValidPhoneCommand()
        {
            // Switches to sign-in mode, checks the number and, when it is valid, shows the
            // SMS-or-call choice. No code is requested until the user picks one.
            TitleForm = "Авторизация";
            IsRegistration = false;

            IsBusy = true;
            IsVisibleErrorMessage = false;
            IsVisibleErrorCallMessage = false;
            // Zeroing TimerTick makes any countdown still running stop at its next tick.
            TimerTick = 0;
            try
            {
                (bool valid, string login, _) = ValidateLogin(CardNumber);
                if (!valid)
                {
                    ErrorMessage =
                        $"Введите номер мобильного телефона{Environment.NewLine}в формате 7 XXX XXXXXXX";
                    IsVisibleErrorMessage = true;
                    TextColor = Color.FromHex("B00000");
                }
                else
                {
                    // Replaces what the user typed with the normalized digits that Login and
                    // OnSelectAuthMethodCommand will send.
                    CardNumber = login;
                    IsVisibleAuthFrame = false;
                    IsVisibleSelectAuthFrame = true;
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
        /// Таймер
        /// </summary>
        /// <returns></returns>
        private bool OnTimerTick()
        {
            // Device.StartTimer calls this once a second; returning true keeps the timer going and
            // false stops it. Starting from 60, the button reads "… повторно через 60 сек." down
            // to 1 sec. The next tick enables the button, resets TimerTick to 60 for the next run
            // and stops.
            if (TimerTick > 0)
            {
                // In registration mode, the third and fourth children of the saved regBlock grid
                // swap visibility while counting down and swap back when the countdown ends.
                if (IsRegistration)
                    regBlock.Children[2].IsVisible = false;
                if (IsRegistration)
                    regBlock.Children[3].IsVisible = true;
                ButtonSendText = $"{typeAuth} повторно через {TimerTick} сек.";
                ButtonSendEnabled = false;
                // An outside reset of TimerTick to 0, from the CardNumber setter or the back
                // handler, ends the countdown at the next tick.
                TimerTick--;
                return true;
            }
            else
            {
                ButtonSendEnabled = true;
                ButtonSendText = typeAuth + " повторно";
                TimerTick = 60;
                if (IsRegistration)
                    regBlock.Children[2].IsVisible = true;
                if (IsRegistration)
                    regBlock.Children[3].IsVisible = false;
                return false;
            }
        }
        /// <summary>
        /// Отправка СМС/запрос звоноку
        /// </summary>
        /// <param name="type">Тип авторизации</param>
        private async void OnSelectAuthMethodCommand(object type)
        {
            // Takes the tapped Frame as its parameter. The Frame's content grid holds the PinView
            // as its second child, and its AutomationId picks SMS or call.
            IsBusy = true;
            IsVisibleErrorMessage = false;
            IsVisibleErrorCallMessage = false;
            try
            {
                (bool valid, string login, _) = ValidateLogin(CardNumber);

                try
                {
                    // If the parameter is not a Frame with a Grid content, the exception is
                    // recorded and currentPinView keeps its previous value; a second child of
                    // another type sets it to null.
                    currentPinView = ((((type as Frame).Content as Grid).Children[1]) as PinView);
                }
                catch (Exception ex)
                {
                    ex.RecordException();
                }

                if (IsRegistration)
                {
                    // Saved for OnTimerTick, which toggles two of this grid's children in
                    // registration mode.
                    regBlock = ((type as Frame).Content as Grid);
                    // Formats the digits from the right, so "79123456789" shows as "7(912)
                    // 345-67-89"; the digits-only login from ValidateLogin keeps Convert.ToInt64
                    // from failing on letters.
                    string number = $"{Convert.ToInt64(login):#(###) ###-##-##}";
                    SentText = $"Введите код из СМС, отправленный{Environment.NewLine} на номер +{number}";
                    TimerTick = 60;
                    ButtonSendEnabled = false;
                    typeAuth = "Выслать";
                    // A registration code is always entered from SMS, so CheckDone waits for six
                    // digits.
                    maxLength = 6;
                    IsVisibleAuthFromSms = true;
                    Device.StartTimer(TimeSpan.FromSeconds(1), OnTimerTick);

                    if (currentPinView != null)
                    {
                        currentPinView.FocusEntry();
                    }
                        

                    // The registration SMS was already requested in SendRegisterSms, so GetToken
                    // is skipped here.
                    return;
                }

                // SMS is the default; only a Frame whose AutomationId is "AuthFromCall" selects a
                // call.
                loginMethod = LoginMethod.SMS;
                if ((type as Frame).AutomationId == "AuthFromCall")
                {
                    loginMethod = LoginMethod.Call;
                }

                // Calling GetToken without a key asks the server to send the code. Login later
                // calls the same method with ShortKey to exchange the code for tokens.
                var apiResponse = await ApiService.AuthService().GetToken(UserDto.From(login, loginMethod: loginMethod), 0);

                if (apiResponse.Success)
                {
                    TimerTick = 60;
                    IsVisibleSelectAuthFrame = false;
                    ButtonSendEnabled = false;
                    if (loginMethod == LoginMethod.SMS)
                    {
                        SentText = $"Мы выслали SMS на номер{Environment.NewLine}{$"{Convert.ToInt64(login):+#(###) ###-##-##}"}{Environment.NewLine}Введите полученный код";
                        IsVisibleAuthFromSms = true;
                        typeAuth = "Выслать";
                        // An SMS code is six digits long, and the button prefix becomes "Выслать".
                        maxLength = 6;
                    }
                    else
                    {
                        SentText = $"Звоним {$"{Convert.ToInt64(login):+#(###) ###-##-##}"}" +
                            $"{Environment.NewLine}Введите 4 последние цифры {Environment.NewLine} из номера входящего звонка";
                        IsVisibleAuthFromCall = true;
                        typeAuth = "Перезвонить";
                        // A call code is the last four digits of the incoming number, as the
                        // prompt says, so CheckDone waits for four.
                        maxLength = 4;
                    }
                    if (currentPinView != null)
                    {
                        currentPinView.FocusEntry();
                    }
                        
                    ButtonSendText = $"{typeAuth} повторно через {TimerTick} сек.";
                    // A new timer starts on every successful request; OnTimerTick stops it by
                    // returning false.
                    Device.StartTimer(TimeSpan.FromSeconds(1), OnTimerTick);

                }
                else
                {
                    bool showErrorMessage = true;
                    string errorMessage = $"Не удалось отправить проверочный код.{Environment.NewLine}Попробуйте отправить его позже";
                    if (apiResponse != null)
                    {
                        if (apiResponse.ErrorShort?.ErrorMessage != null)
                        {
                            var text = apiResponse?.ErrorShort?.ErrorMessage;
                            var hideServerText = text.Any(q => char.IsDigit(q)) || text.ToLower().Contains("siebel");
                            if (!hideServerText)
                            {
                                errorMessage = $"Не удалось отправить проверочный код.{Environment.NewLine}Подробнее: {text}";
                            }

                            // For error codes 2 and 5, only the call-error block is shown and the
                            // general message stays hidden.
                            if (apiResponse?.ErrorShort?.ErrorCode == 2 || apiResponse?.ErrorShort?.ErrorCode == 5)
                            {
                                showErrorMessage = false;
                                IsVisibleErrorCallMessage = true;
                            }
                        }
                    }
                    if (showErrorMessage)
                    {
                        ErrorMessage = errorMessage;
                        IsVisibleErrorMessage = true;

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
        /// Returns the form to phone entry in sign-in mode. The optional PinView is cleared if one
        /// is passed, and zeroing TimerTick makes any running countdown stop at its next tick.
        /// </summary>
        private void OnBackPressedCommand(object pinView)
        {
            TitleForm = "Авторизация";
            TimerTick = 0;
            IsRegistration = false;
            (pinView as PinView)?.ClearEntry();
            // The chained assignment hides all five blocks; hiding the error also resets TextColor
            // to black through its setter.
            IsVisibleErrorMessage = IsVisibleErrorCallMessage = IsVisibleSelectAuthFrame = IsVisibleAuthFromCall = IsVisibleAuthFromSms = false;
            IsVisibleAuthFrame = true;
        }

        /// <summary>
        /// Проверка на рут
        /// </summary>
        /// <param name="entry"></param>
        private async void OnCheckRootCommand(object entry)
        {
            // When the parameter is a BorderlessEntry, it is focused and then unfocused before the
            // root check runs.
            if (entry != null)
            {

                (entry as BorderlessEntry)?.Focus();
                (entry as BorderlessEntry)?.Unfocus();
            }

            // The root check itself and the toast it may show are handled by RootHelper.
            await RootHelper.CheckRoot(environment, toast);
        }

        /// <summary>
        /// Проверка логина
        /// </summary>
        /// <param name="login">Логин</param>
        /// <returns></returns>
        private (bool valid, string login, LoginType type) ValidateLogin(string login)
        {
            // Null, empty or whitespace input is returned unchanged as Unknown and not valid.
            if (string.IsNullOrWhiteSpace(login))
            {
                return (false, login, LoginType.Unknown);
            }

            // Input containing "@" loses only its leading "+" signs and all spaces; any other
            // input keeps only its digits.
            login = login.Contains("@")
                ? login.TrimStart('+').Replace(" ", "")
                : Regex.Replace(login, @"[^\d]", "");

            Regex regex = new(@"^\d+$");

            Regex regexMail = new (@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,3})+)$");

            // Only an 11 to 13 digit number counts as valid; a number starting with "89" gets its
            // leading 8 swapped for 7, so "89123456789" becomes "79123456789". Callers use only
            // the valid flag and the login.
            if (regex.IsMatch(login) && new[] { 11, 12, 13 }.Contains(login.Length))
            {
                return (true, login.StartsWith("89") ? "7" + login.TrimStart('8') : login, LoginType.Phone);
            }

            // A 17-digit value is recognised as a card number but reported as not valid, so it
            // cannot be used to sign in here.
            if (regex.IsMatch(login) && login.Length == 17)
            {
                return (false, login, LoginType.CardNumber);
            }

            // An address matching the mail pattern is also reported as not valid.
            if (regexMail.IsMatch(login))
            {
                return (false, login, LoginType.Email);
            }

            return (false, login, LoginType.Unknown);
        }

        /// <summary>
        /// Позвонить
        /// </summary>
        /// <param name="phone">Номер телефона</param>
        private void OnCallDispatcherCommand(object phone)
        {
            // A null parameter returns at once; any other value is dialed through its ToString
            // text.
            if (phone == null)
            {
                return;
            }
            try
            {
                // PhoneDialer throws FeatureNotSupportedException on devices without a dialer;
                // that and every other exception are only recorded.
                PhoneDialer.Open(phone.ToString());
            }
            catch (ArgumentNullException anEx)
            {
                anEx.RecordException();
            }
            catch (FeatureNotSupportedException ex)
            {
                ex.RecordException();
            }
            catch (Exception ex)
            {
                ex.RecordException();
            }
        }

        /// <summary>
        /// Открыть СМС
        /// </summary>
        /// <param name="phone">Номер телефона</param>
        private async void OnOpenSmsClientCommand(object phone)
        {
            if (phone == null)
            {
                return;
            }

            try
            {
                // Opens an SMS composer with an empty body, addressed to the given number.
                var message = new SmsMessage(string.Empty, phone.ToString());
                await Sms.ComposeAsync(message);
            }
            catch (Exception ex)
            {
                ex.RecordException();
            }
        }

        /// <summary>
        /// Открыть страницу сайта 
        /// </summary>
        /// <param name="webSite"></param>
        private async void OnOpenWebSiteCommand(object webSite)
        {
            if (webSite == null)
            {
                return;
            }

            try
            {
                // A string that is not a valid absolute URI makes the Uri constructor throw, and
                // the exception is recorded.
                await Browser.OpenAsync(new Uri(webSite.ToString()), BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
                ex.RecordException();
            }
        }

        /// <summary>
        /// Срабатывает при переходе на страницу
        /// </summary>
        /// <param name="parameters"></param>
        public override async void Initialize(INavigationParameters parameters)
        {
            // Runs when the page is navigated to. When a refresh token is stored, the push device
            // id is sent as "Delete" and the token is revoked.
            var TokenRefresh = await SecureStorage.GetAsync("TokenRefresh");
            if (!ObjectExtensions.IsNullOrEmptyOrWhiteSpace(TokenRefresh))
            {
                try
                {
                    await ApiService.ClientService().SaveClientInfo(new ClientInfo { PushDeviceId = "Delete" });
                    await ApiService.AuthService().RevokeToken(TokenRefresh);
                }
                catch (Exception ex)
                {
                    ex.RecordException();
                }
                // Secure storage is cleared even when the calls above failed and their exceptions
                // were recorded.
                SecureStorage.RemoveAll();
            }
            // Fills the phone field with the last saved login; the CardNumber setter also resets
            // the timer, code and text colour.
            CardNumber = Helpers.Settings.Login;
        }

        #region -- Private helpers --    
        /// <summary>
        /// Set by OnSelectAuthMethodCommand; Login and Register clear it after a failed check, and
        /// Register also unfocuses it after a successful one.
        /// </summary>
        private CaltaNia.Controls.PinView currentPinView;
        private readonly Prism.Navigation.INavigationService navigationService;

        private readonly CaltaNia.Interfaces.IEnvironment environment;
        private readonly CaltaNia.Interfaces.IToast toast;
        private readonly CaltaNia.Services.Interfaces.IApiService apiService;
        private readonly CaltaNia.Interfaces.IDevice device;
        private readonly CaltaNia.Interfaces.IPayAuthorizer payAuthorizer;

        private DelegateCommand<object> openPolicy;
        private DelegateCommand<object> callDispatcher;
        private DelegateCommand<object> openSmsClient;
        private DelegateCommand<object> openWebSite;
        private DelegateCommand<object> checkRootCommand;
        private DelegateCommand validPhoneCommand;
        private DelegateCommand<object> selectAuthMethodCommand;
        private DelegateCommand<object> backPressedCommand;
        private DelegateCommand<object> registerCommand;
        /// <summary>
        /// The registration code grid, saved by OnSelectAuthMethodCommand and used only by
        /// OnTimerTick.
        /// </summary>
        private Grid regBlock;

        /// <summary>
        /// Required code length for CheckDone; OnSelectAuthMethodCommand sets it to 6 for SMS or 4
        /// for a call.
        /// </summary>
        private int maxLength = 4;
        /// <summary>
        /// Starts as Call but is set again on each non-registration run of
        /// OnSelectAuthMethodCommand before GetToken is called.
        /// </summary>
        private LoginMethod loginMethod = LoginMethod.Call;

        private string cardNumber;

        private bool buttonSendEnabled;

        private Color textColor = Color.Black;
        private string errorMessage;
        private string titleForm = "Авторизация";
        /// <summary>
        /// Prefix of the resend button text: "Выслать" for SMS and "Перезвонить" for a call.
        /// </summary>
        private string typeAuth = "Перезвонить";
        private int timerTick = 60;
        /// <summary>
        /// The phone-entry frame is the only block shown when the page opens.
        /// </summary>
        private bool isVisibleAuthFrame = true;
        private bool isVisibleErrorMessage;
        private bool isVisibleErrorCallMessage;
        private bool isVisibleSelectAuthFrame;
        private bool isVisibleResentRegister;
        private bool isVisibleAuthFromSms;
        private bool isVisibleAuthFromCall;
        private string sentText;
        private bool isRegistration;
        /// <summary>
        /// Re-entry flag for CheckDone, set and cleared within each call.
        /// </summary>
        private bool isStarted;

        #endregion
    }
}
