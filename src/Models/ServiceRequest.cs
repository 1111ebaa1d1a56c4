/*
 * Service request record whose text fields are plain auto-properties raising no change
 * notifications; only the two attachment collections go through Prism's SetProperty.
 * OpeningDateValue is computed from the OpeningDate string on every read, so it follows whatever
 * text that property currently holds.
 */
using System;
using System.Collections.ObjectModel;
using Prism.Mvvm;

namespace CaltaNia.Models
{
    public class ServiceRequest : BindableBase
    {
        //srNumber ServiceRequestId
        public string ServiceRequestId
        {
            get; set;
        }

        //IntegrationId CRM
        public string IntegrationId
        {
            get; set;
        }

        //SRNumber
        public string SrNumber
        {
            get; set;
        }

        //Store
        public string Store
        {
            get; set;
        }

        //Status
        public string Status
        {
            get; set;
        }

        //Type
        public string Type
        {
            get; set;
        }

        //Header
        public string Description
        {
            get; set;
        }

        //OpeningDate
        public string OpeningDate
        {
            get; set;
        }
        /// <summary>
        /// Parsed on each read with the current culture: a null OpeningDate yields
        /// DateTime.MinValue, while text the culture cannot read throws FormatException, and the
        /// same text may parse differently on devices with other regional settings.
        /// </summary>
        public DateTime OpeningDateValue => Convert.ToDateTime(OpeningDate);

        //ClosingDate
        public string ClosingDate
        {
            get; set;
        }

        //Result
        public string Result
        {
            get; set;
        }

        //AttachmentFlg
        public string AttachmentFlg
        {
            get; set;
        }

        /// <summary>
        /// SetProperty raises PropertyChanged only when a different collection instance is
        /// assigned; adding or removing items inside the collection is reported through its own
        /// CollectionChanged, not through this property.
        /// </summary>
        private ObservableCollection<ServiceRequestAttachmentClass> serviceRequestAttachmentClasses;
        public ObservableCollection<ServiceRequestAttachmentClass> ServiceRequestAttachment
        {
            get => serviceRequestAttachmentClasses;
            set => SetProperty(ref serviceRequestAttachmentClasses, value);
        }
        /// <summary>
        /// A second attachment collection kept beside the first, with its own backing field, so
        /// each one is replaced and notified independently.
        /// </summary>
        private ObservableCollection<ServiceRequestAttachmentClass> serviceRequestAttachmentClassesForFile;
        public ObservableCollection<ServiceRequestAttachmentClass> ServiceRequestAttachmentForFile
        {
            get => serviceRequestAttachmentClassesForFile;
            set => SetProperty(ref serviceRequestAttachmentClassesForFile, value);
        }
    }
}
