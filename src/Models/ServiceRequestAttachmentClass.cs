using Newtonsoft.Json;
using Prism.Commands;
using CaltaNia.Enum;
using Xamarin.Forms;

namespace CaltaNia.Models
{
    /// <summary>
    /// Attachment for sending and display; only the three file fields are serialized.
    /// </summary>
    public class ServiceRequestAttachmentClass
    {
        //ActivityFileBuffer -- Файл
        public string ActivityFileBuffer { get; set; }

        //ActivityFileExt -- Формат файла
        public string ActivityFileExt { get; set; }

        //ActivityFileName -- Имя файла
        public string ActivityFileName { get; set; }


        /// <summary>
        /// UI-only members are excluded from Newtonsoft.Json output so the request body keeps the
        /// file data alone.
        /// </summary>
        [JsonIgnore]
        public ImageSource Image { get; set; }
        [JsonIgnore]
        public TypeFile Type { get; set; }

        /// <summary>
        /// Open url with any app in installed
        /// </summary>
        [JsonIgnore]
        public DelegateCommand OpenDocumentCommand { get; set; }

    }
}
