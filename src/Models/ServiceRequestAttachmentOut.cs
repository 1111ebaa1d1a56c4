namespace CaltaNia.Models
{
    //Класс для вывода полученного от сервера
    public class ServiceRequestAttachmentOut
    {
        /// <summary>
        /// Attachment data as returned by the server, kept as a string.
        /// </summary>
        public string AttachmentId { get; set; }
        public string Attachment { get; set; }
        public string AttachmentExt { get; set; }
        public string AttachmentName { get; set; }
    }
}
