/*
 * Plain record of one service request with all its text and dates as strings and an array of
 * attachment entries.
 */
using System;
namespace CaltaNia.Models
{
    //Класс для вывода ПОЛНОЙ ИНФОРМАЦИИ об одном обращении (включая прикрепленные файлы)
    public class ServiceRequestFiles
    {
        public string ServiceRequestId { get; set; }

        public string Header { get; set; }

        public string Description { get; set; }

        public string Store { get; set; }

        public string Type { get; set; }

        public string IntegrationId { get; set; }

        public string OpeningDate { get; set; }

        public string Status { get; set; }

        public string ClosingDate { get; set; }

        /// <summary>
        /// The array is null until assigned, and dates are left unparsed for whoever reads the
        /// record.
        /// </summary>
        public ServiceRequestAttachmentOut[] ServiceRequestAttachmentOut { get; set; }
    }
}
