/*
 * Backs a screen that lists the user's service requests for a month and holds a form for creating
 * new ones. When a tab event reports the requests tab, ShowContent resets the period and calls
 * LoadData. LoadData loads the request types and stations, then fetches the month's requests into
 * the shared apiResponse and shows the newest 15. LoadDataWithCounter pages further through that
 * same cached response, five at a time, and fetches each item's files through ConcatFileRequest.
 * Month and year commands shift the period and refetch through PeriodChanged. OnCreatedRequest
 * validates the form, posts it with any picked photos, clears the form and reloads the list.
 */
using Plugin.Connectivity;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Prism;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services.Dialogs;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CaltaNia.Enum;
using CaltaNia.Extensions;
using CaltaNia.Helpers;
using CaltaNia.Interfaces;
using CaltaNia.Models;
using CaltaNia.Services.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;

namespace CaltaNia.ViewModels
{
    /// <summary>
    /// IsBusy is not declared here, so it is inherited from ViewModelBase, which also receives the
    /// injected services.
    /// </summary>
    public class AppealsPageViewModel : ViewModelBase
    {
        /// <summary>
        /// PeriodChanged reads only the Year of this value, so it and CurrentMonth act as two
        /// independent halves of one period.
        /// </summary>
        private DateTime currentYear = DateTime.Now;
        public DateTime CurrentYear
        {
            get => currentYear;
            set => SetProperty(ref currentYear, value);
        }

        /// <summary>
        /// PeriodChanged reads only the Month of this value. Stepping from December by +1 gives
        /// January of the next year here, but CurrentYear is unchanged, so the period becomes
        /// January of CurrentYear's year.
        /// </summary>
        private DateTime currentMonth = DateTime.Now;
        public DateTime CurrentMonth
        {
            get => currentMonth;
            set => SetProperty(ref currentMonth, value);
        }

        private DelegateCommand<object> addYearCommand;
        private DelegateCommand<object> addMonthCommand;
        private DelegateCommand<object> deleteImgCommand;
        private readonly INavigationService navigationService;
        private readonly IDialogService DialogService;
        private readonly IApiService apiService;
        private DelegateCommand createRequest;
        private ObservableCollection<SrType> typeRequestList;
        private DelegateCommand addAttachmentCommand;
        /// <summary>
        /// Held as object so any picker item can bind here. OnCreatedRequest casts it with as
        /// SrType, and a value of another type counts as no selection.
        /// </summary>
        private object selectedType;
        /// <summary>
        /// Cast with as GasStationInfo when a request is created. Anything else, including null,
        /// sends the request without a store.
        /// </summary>
        private object selectedGasStation;
        private string description;
        /// <summary>
        /// Cleared when LoadData starts and set true after each fetch finishes, so the not-found
        /// text appears only once loading is over.
        /// </summary>
        private bool isVisibleNotData;
        public bool IsVisibleNotData
        {
            get => isVisibleNotData;
            set => SetProperty(ref isVisibleNotData, value);
        }
        private DelegateCommand<object> openImage;
        /// <summary>
        /// Returns false unconditionally.
        /// </summary>
        public bool IsVisibleMoreButton()
        {
            return false;
        }
        /// <summary>
        /// Matches a station when search occurs anywhere in its Address or Name, ignoring case
        /// under the current culture. Non-station items give false. A null Address, Name or search
        /// makes IndexOf throw, which is recorded and treated as no match.
        /// </summary>
        public bool ContainingSpaceFilter(string search, object item)
        {
            if (item is GasStationInfo str)
            {
                try
                {
                    return
                    str.Address.IndexOf(search, StringComparison.CurrentCultureIgnoreCase) >= 0 ||
                    str.Name.IndexOf(search, StringComparison.CurrentCultureIgnoreCase) >= 0;
                }
                catch (Exception exception)
                {
                    exception.RecordException();
                    return false;
                }
            }
            return false;
        }
        private ObservableCollection<GasStationInfo> listGasStation;
        public ObservableCollection<GasStationInfo> ListGasStation
        {
            get => listGasStation;
            set => SetProperty(ref listGasStation, value);
        }

        public string Description
        {
            get => description;
            set => SetProperty(ref description, value);
        }

        public object SelectedType
        {
            get => selectedType;
            set => SetProperty(ref selectedType, value);
        }

        public object SelectedGasStation
        {
            get => selectedGasStation;
            set => SetProperty(ref selectedGasStation, value);
        }
        public ObservableCollection<SrType> TypeRequestList
        {
            get => typeRequestList;
            set => SetProperty(ref typeRequestList, value);
        }

        /// <summary>
        /// Starts empty but is set to null at the start of LoadData, so readers must cope with null
        /// until a fetch succeeds.
        /// </summary>
        private ObservableCollection<ServiceRequest> serviceRequestList = new ObservableCollection<ServiceRequest>();
        public ObservableCollection<ServiceRequest> ServiceRequestList
        {
            get => serviceRequestList;
            set => SetProperty(ref serviceRequestList, value);
        }
        /// <summary>
        /// Photos picked for the request being composed. OnDeleteImg removes from it, and
        /// OnCreatedRequest sends it and then replaces it.
        /// </summary>
        private ObservableCollection<ServiceRequestAttachmentClass> listAttachments = new ObservableCollection<ServiceRequestAttachmentClass>();
        public ObservableCollection<ServiceRequestAttachmentClass> ListAttachments
        {
            get => listAttachments;
            set => SetProperty(ref listAttachments, value);
        }

        /// <summary>
        /// The full, unpaged result of the last period fetch. LoadData and PeriodChanged write it,
        /// and LoadDataWithCounter reads it to page without another call.
        /// </summary>
        private ApiResponse<ObservableCollection<ServiceRequest>> apiResponse;
        private DelegateCommand loadDataWithCounter;
        private DelegateCommand refreshViewCommand;
        /// <summary>
        /// Set true by OnRefreshCommand and reset to false by both loaders, including in their
        /// finally blocks.
        /// </summary>
        private bool isUpdateContent;

        /// <summary>
        /// The services used in this class are resolved from the application container, not taken
        /// from the parameters, which go only to the base constructor. The subscription uses a weak
        /// reference (keepSubscriberReferenceAlive is false) and a filter, so ShowContent runs only
        /// when the published index equals TabbarPage.Requests.
        /// </summary>
        public AppealsPageViewModel(IEventAggregator eventAggregator, INavigationService navigationService, IApiService apiService) : base(navigationService, apiService)
        {
            this.navigationService = Prism.Ioc.IContainerProviderExtensions.Resolve<INavigationService>(PrismApplicationBase.Current.Container);
            this.apiService = Prism.Ioc.IContainerProviderExtensions.Resolve<IApiService>(PrismApplicationBase.Current.Container); ;
            this.DialogService = Prism.Ioc.IContainerProviderExtensions.Resolve<IDialogService>(PrismApplicationBase.Current.Container); ;
            eventAggregator.GetEvent<IContentViewPresenter>().Subscribe(ShowContent, ThreadOption.PublisherThread, false, indexpage => indexpage == (int)TabbarPage.Requests);
        }

        /// <summary>
        /// Replaced by the loading text while LoadData runs and restored after each fetch.
        /// </summary>
        private string templateString = "За указанный период обращений не найдено";
        public string TemplateString
        {
            get => templateString;
            set => SetProperty(ref templateString, value);
        }

        /// <summary>
        /// Each command is created on first access and cached through ??=, so bindings always get
        /// the same instance.
        /// </summary>
        public DelegateCommand RefreshViewCommand => refreshViewCommand ??= new DelegateCommand(OnRefreshCommand);

        public DelegateCommand<object> AddYearCommand => addYearCommand ??= new DelegateCommand<object>(OnAddYearCommand);
        public DelegateCommand<object> AddMonthCommand => addMonthCommand ??= new DelegateCommand<object>(OnAddMonthCommand);
        public DelegateCommand<object> OpenImage => openImage ??= new DelegateCommand<object>(OpenImageClicked);
        public DelegateCommand<object> DeleteImgCommand => deleteImgCommand ??= new DelegateCommand<object>(OnDeleteImg);
        public DelegateCommand AddAttachmentCommand => addAttachmentCommand ??= new DelegateCommand(OnAttachmentFile);
        public DelegateCommand CreateRequestCommand => createRequest ??= new DelegateCommand(OnCreatedRequest);
        public bool IsUpdateContent
        {
            get => isUpdateContent;
            set => SetProperty(ref isUpdateContent, value);
        }
        /// <summary>
        /// Appends the next page of requests from the cached response.
        /// </summary>
        public DelegateCommand LoadDataWithCounterCommand => loadDataWithCounter ??= new DelegateCommand(LoadDataWithCounter);
        /// <summary>
        /// The command parameter goes through Convert.ToInt32, so a XAML string such as "1" or "-1"
        /// works. The month moves by that amount, and then the new period is fetched.
        /// </summary>
        private async void OnAddMonthCommand(object month)
        {
            IsBusy = true;
            CurrentMonth = CurrentMonth.AddMonths(Convert.ToInt32(month));
            await PeriodChanged();
        }

        /// <summary>
        /// Same as the month command, applied to the year half of the period.
        /// </summary>
        private async void OnAddYearCommand(object year)
        {
            IsBusy = true;
            CurrentYear = this.CurrentYear.AddYears(Convert.ToInt32(year));
            await PeriodChanged();
        }

        /// <summary>
        /// Builds the first and last day of the chosen month. For year 2024 and month 2 that is
        /// 2024-02-01 to 2024-02-29. The fetch runs on the thread pool. Unlike LoadData, the list
        /// is not cleared first, so a failed response leaves the previous list in place.
        /// </summary>
        private async Task PeriodChanged(bool isrefresh = false)
        {
            try
            {
                DateTime startDate = new DateTime(CurrentYear.Year, CurrentMonth.Month, 1);
                int daysInMonth = DateTime.DaysInMonth(CurrentYear.Year, CurrentMonth.Month);
                DateTime endDate = new DateTime(CurrentYear.Year, CurrentMonth.Month, daysInMonth);
                if (startDate.Month == CurrentMonth.Month && endDate.Month == CurrentMonth.Month)
                {
                    await Task.Run(async () =>
                    {
                        apiResponse = await apiService.ServiceRequest().GetServiceRequest(new ServiceRequestParams
                        {
                            DateFrom = startDate.ToString(Constants.DateFormat),
                            DateTo = endDate.ToString(Constants.DateFormat)
                        }
                        , isrefresh
                        );

                        if (apiResponse.Success)
                        {
                            // Shows only the newest 15. LoadDataWithCounter continues from this
                            // count with the same descending OpeningDateValue order.
                            ServiceRequestList = new ObservableCollection<ServiceRequest>(apiResponse.Data.OrderByDescending(q => q.OpeningDateValue).Take(15));
                            RaisePropertyChanged(nameof(ServiceRequestList));

                        }
                        // Set whether or not the call succeeded.
                        IsVisibleNotData = true;
                        TemplateString = "За указанный период обращений не найдено";
                    });
                }

            }
            catch (Exception exception)
            {
                exception.RecordException();
            }
            finally
            {
                // Runs even after an exception, so busy and refresh indicators never stay on.
                IsUpdateContent = false;
                IsBusy = false;
            }
        }
        /// <summary>
        /// Online, it reloads with the refresh flag and skips types and stations. LoadData is not
        /// awaited, so this returns immediately. The reload covers the month of DateTime.Now, not
        /// the selected period.
        /// </summary>
        private async void OnRefreshCommand()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                IsUpdateContent = true;
                LoadData(true);
            }
            else
            {
                await App.Current.MainPage.DisplayAlert("Что-то пошло не так!", "Проверьте подключение к интернету", "OK");
            }
        }

        /// <summary>
        /// Pages through the cached apiResponse, skipping what is already shown. With 15 items
        /// shown it takes the 16th to 20th newest. Each item gets its files through
        /// ConcatFileRequest one at a time before it is added. A null list or response throws,
        /// which is caught and recorded.
        /// </summary>
        private async void LoadDataWithCounter()
        {
            IsBusy = true;
            try
            {
                var currentCount = ServiceRequestList.Count;
                if (apiResponse.Success)
                {
                    foreach (var item in apiResponse.Data.OrderByDescending(q => q.OpeningDateValue).Skip(currentCount).Take(5))
                    {

                        var itemSR = await ConcatFileRequest(item);
                        ServiceRequestList.Add(itemSR);
                    }
                }
            }
            catch (Exception exception)
            {
                exception.RecordException();
            }
            finally
            {

                IsBusy = false;
            }
        }

        /// <summary>
        /// The index argument is ignored because the subscription filter has already matched it.
        /// Both period fields go back to now, so the arrow commands start from the current month.
        /// LoadData is not awaited.
        /// </summary>
        private void ShowContent(int obj)
        {
            CurrentYear = CurrentMonth = DateTime.Now;
            IsBusy = true;
            LoadData(false);
        }

        /// <summary>
        /// Expects an ImageSource, passed under the key "Image" to the dialog registered as
        /// "OpenFullScreenImage". A null argument does nothing. The dialog call is not awaited.
        /// </summary>
        private void OpenImageClicked(object obj)
        {

            if (obj == null)
                return;
            DialogParameters parameters = new DialogParameters
            {
                { "Image", (ImageSource)obj }
            };
            DialogService.ShowDialogAsync("OpenFullScreenImage", parameters);
            
        }

        /// <summary>
        /// Fetches files only while ServiceRequestAttachment is null. ConcatFileRequest fills that
        /// only when image files exist, so a request with only documents, or without the "Y" flag,
        /// is fetched again on every call.
        /// </summary>
        public async Task<ServiceRequest> OnGetAttachments(ServiceRequest serviceRequest)
        {
            if (serviceRequest.ServiceRequestAttachment == null)
            {
                return await ConcatFileRequest(serviceRequest);
            }
            return serviceRequest;
        }


        /// <summary>
        /// Removes by reference. A parameter of another type becomes null through as, and removing
        /// null leaves the list unchanged.
        /// </summary>
        private void OnDeleteImg(object obj)
        {
            ListAttachments.Remove(obj as ServiceRequestAttachmentClass);
        }

        /// <summary>
        /// Lets the user pick one photo, scaled so its larger side is at most 1000 px, at quality
        /// 80. The rotated stream is read into bytes once. Base64 text goes into the upload and the
        /// raw bytes into the preview. For "IMG_1.jpg" the name is "IMG_1" and the extension "jpg".
        /// A cancelled pick returns null and adds nothing.
        /// </summary>
        private async void OnAttachmentFile()
        {
            try
            {
                await CrossMedia.Current.Initialize();
                
                MediaFile file = null;
                try
                {
                    file = await CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions
                    {
                        PhotoSize = Plugin.Media.Abstractions.PhotoSize.MaxWidthHeight,
                        CompressionQuality = 80,
                        MaxWidthHeight = 1000,
                    });
                    if (file != null)
                    {
                        // The using declaration closes this stream at the end of the if block,
                        // before the finally disposes the file.
                        using var s = file.GetStreamWithImageRotatedForExternalStorage();
                        var byteImg = Stream2ByteArray(s);
                        string base64 = Convert.ToBase64String(byteImg);
                        ListAttachments.Add(new ServiceRequestAttachmentClass()
                        {
                            ActivityFileBuffer = base64,
                            ActivityFileName = Path.GetFileNameWithoutExtension(file.Path),
                            ActivityFileExt = Path.GetExtension(file.Path).TrimStart('.'),
                            Image = ImageSource.FromStream(() => new MemoryStream(byteImg))
                        });
                    }
                }
                catch (Exception exception)
                {
                    exception.RecordException();
                }
                finally
                {
                    // Disposes the media file whether or not reading or encoding succeeded.
                    file?.Dispose();
                }
                if (file == null)
                    return;
            }
            catch (Exception exception)
            {
                exception.RecordException();
            }
        }

        /// <summary>
        /// Checks run in order: connectivity, then type, then description. The first failure shows
        /// an alert and stops. The station is optional.
        /// </summary>
        async void OnCreatedRequest()
        {
            IsBusy = true;
            try
            {
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await Application.Current.MainPage.DisplayAlert("Ошибка", "Не удалось сохранить Ваш запрос. Проверьте подключение к интернету", "OK");
                    return;
                }
                SrType srType = SelectedType as SrType;
                if (srType == null)
                {
                    await Application.Current.MainPage.DisplayAlert("Ошибка валидации", "Заполните поле: Тип обращения", "OK");
                    return;
                }
                GasStationInfo station = SelectedGasStation as GasStationInfo;
                // Whitespace-only text counts as empty.
                if (string.IsNullOrWhiteSpace(Description))
                {
                    await Application.Current.MainPage.DisplayAlert("Ошибка валидации", "Заполните поле: Текст обращения", "OK");
                    return;
                }
                var newObj = new ServiceRequestForCreate
                {
                    Type = srType?.Name,
                    Description = Description,
                    ServiceRequestAttachment = listAttachments?.Count > 0 ? listAttachments?.ToArray() : null
                };
                // Store name and station id are sent only when a station is selected.
                if (station != null)
                {
                    newObj.Store = station?.Name;
                    newObj.Gasstationid = station?.GasStationId;
                }
                var response = await apiService.ServiceRequest().CreateServiceRequest(newObj);
                if (response.Success)
                {
                    SelectedType = null;
                    SelectedGasStation = null;
                    Description = "";
                    // A new collection replaces the old one, so any view bound to ListAttachments
                    // drops the sent previews.
                    ListAttachments = new ObservableCollection<ServiceRequestAttachmentClass>();
                    await Application.Current.MainPage.DisplayAlert(
                        "Спасибо за ваше обращение",
                        "Ваш запрос передан в службу поддержки. Актуальный статус запроса будет отображаться в этом разделе.\nОбработка жалоб может занимать до 7 рабочих дней.",
                        "OK");
                    IsBusy = true;
                    LoadData(true);
                }
                else
                {
                    string message = "Не удалось сохранить ваш запрос. Попробуйте отправить его позже";
                    // The server text replaces the generic message only if it has no digits and
                    // does not contain a fixed keyword, compared in lower case. "Invalid type"
                    // would be shown, but "Error 500" falls back to the generic text.
                    if (response != null)
                    {
                        if (response.ErrorShort?.ErrorMessage != null)
                        {
                            string errorMessage = response?.ErrorShort?.ErrorMessage;
                            var containsSiebel = errorMessage.ToLower().Contains("siebel");
                            if (!(errorMessage.Any(q => char.IsDigit(q)) || containsSiebel))
                            {
                                message = errorMessage;
                            }
                        }
                    }
                    await Application.Current.MainPage.DisplayAlert("Ошибка", $"Не удалось сохранить Ваш запрос.Подробнее: {message}", 
                        "ОK");
                }
            }
            catch (Exception exception)
            {
                exception.RecordException();
            }
            finally
            {
                IsBusy = false;
            }
        }


        /// <summary>
        /// When refresh is false, the request types and station list are loaded too, and they
        /// are set only if both calls succeed. When it is true, it is passed on to the service as
        /// the refresh flag.
        /// </summary>
        public async Task LoadData(bool refresh = false)
        {
            try
            {
                // Hides the not-found text and shows the loading text until the fetch below
                // completes.
                IsVisibleNotData = false;
                TemplateString = "Загрузка данных...";
                if (!refresh)
                {
                    // The two calls run one after the other. Both lists update only if both
                    // succeed, otherwise the earlier lists remain.
                    var apiResponseGetType = await apiService.ServiceRequest().GetServiceRequestType();
                    var stations = await apiService.GasStationService().GetGasStationList(false);
                    if (apiResponseGetType.Success && stations.Success)
                    {
                        ListGasStation = stations.Data;
                        TypeRequestList = apiResponseGetType.Data;
                    }
                    
                }
                IsUpdateContent = false;
                // The range always comes from DateTime.Now, not from CurrentYear or CurrentMonth.
                // On a day in April it spans April 1 to April 30 of the current year.
                DateTime startDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                int daysInMonth = DateTime.DaysInMonth(startDate.Year, startDate.Month);
                DateTime endDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, daysInMonth);
                // Cleared before the fetch, so an unsuccessful response leaves the list null.
                ServiceRequestList = null;

                await Task.Run(async () =>
                {
                    apiResponse = await apiService.ServiceRequest().GetServiceRequest(new ServiceRequestParams
                    {
                        DateFrom = startDate.ToString(Constants.DateFormat),
                        DateTo = endDate.ToString(Constants.DateFormat)
                    }, refresh);

                    if (apiResponse.Success)
                    {
                        // Shows the first page of the 15 newest requests. Further pages come from
                        // LoadDataWithCounter.
                        ServiceRequestList = new ObservableCollection<ServiceRequest>(apiResponse.Data.OrderByDescending(q => q.OpeningDateValue).Take(15));
                        RaisePropertyChanged(nameof(ServiceRequestList));
                    }
                    IsVisibleNotData = true;
                    TemplateString = "За указанный период обращений не найдено";
                });
            }
            catch (Exception exception)
            {
                exception.RecordException();
            }
            finally
            {
                IsUpdateContent = false;
                IsBusy = false;
            }
        }

        /// <summary>
        /// Changes and returns the same item. Only items flagged "Y" trigger a file fetch. Image
        /// files go to ServiceRequestAttachment and all others to ServiceRequestAttachmentForFile,
        /// and each list is set only when it would be non-empty.
        /// </summary>
        private async Task<ServiceRequest> ConcatFileRequest(ServiceRequest item)
        {
            if (item.AttachmentFlg == "Y")
            {
                var attachmentsResponse = await apiService.ServiceRequest().GetServiceRequestFilesAsync(item.ServiceRequestId);
                if (attachmentsResponse.Success && attachmentsResponse.Data != null)
                {
                    var attachments = new ObservableCollection<ServiceRequestAttachmentClass>();
                    // The counter advances only after a document entry, yet every entry takes its
                    // current value as its name. For files [doc, img, doc] the names are "1", "2"
                    // and "2".
                    int i = 1;
                    foreach (var attachmentItem in attachmentsResponse.Data?.ServiceRequestAttachmentOut)
                    {
                        try
                        {
                            attachments.Add(new ServiceRequestAttachmentClass()
                            {
                                ActivityFileName = i.ToString(),
                                Image = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(attachmentItem.Attachment))),
                                Type = CheckFileType(attachmentItem.AttachmentExt),
                                OpenDocumentCommand = new DelegateCommand(() =>
                                {
                                    var bytes = Convert.FromBase64String(attachmentItem.Attachment);
                                    string path = System.IO.Path.Combine(FileSystem.CacheDirectory, $"{attachmentItem.AttachmentId}.{attachmentItem.AttachmentExt}");
                                    File.WriteAllBytes(path, bytes);
                                    Launcher.OpenAsync(new OpenFileRequest { File = new ReadOnlyFile(path) });
                                })
                            });

                        }
                        catch (Exception)
                        {
                            // An entry whose construction throws, for example because its
                            // extension is null, is skipped and does not advance the counter.
                            continue;
                        }
                        if (CheckFileType(attachmentItem.AttachmentExt) == TypeFile.Document)
                        {
                            i++;
                        }
                    }
                    if (attachments.Where(q => q.Type == TypeFile.Image).Any())
                    {
                        item.ServiceRequestAttachment = new ObservableCollection<ServiceRequestAttachmentClass>(attachments.Where(q => q.Type == TypeFile.Image));
                    }
                    if (attachments.Where(q => q.Type == TypeFile.Document).Any())
                    {
                        item.ServiceRequestAttachmentForFile = new ObservableCollection<ServiceRequestAttachmentClass>(attachments.Where(q => q.Type == TypeFile.Document));
                    }
                }
            }

            return item;
        }
        /// <summary>
        /// Copies from the stream's current position in 16 KiB chunks until Read returns 0, then
        /// returns all the bytes read.
        /// </summary>
        public static byte[] Stream2ByteArray(Stream input)
        {
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Takes an extension without the dot and compares it in lower case, so "JPG" is an image
        /// and "pdf" is a document. Anything not listed, including an empty string, counts as a
        /// document. A null value throws.
        /// </summary>
        private TypeFile CheckFileType(string typeFormat)
        {
            var type = typeFormat.ToLower();
            switch(type)
            {
                case "png":
                case "jpg":
                case "jpeg":
                case "heic":
                case "bmp":
                case "svg":
                case "webp":
                case "gif":
                    return TypeFile.Image;
            }
            return TypeFile.Document;
        }
    }
}
