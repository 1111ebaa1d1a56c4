/*
 * Client profile bound to the UI through Prism's BindableBase. The editable properties go through
 * an overridden SetProperty, which raises IsChanged once a non-null stored value is replaced by a
 * different one. Auto-properties such as Phone and Tier are outside this tracking. The three name
 * setters blank any value that contains "no data", and Mf falls back to a fixed value when empty.
 * Clone gives a shallow copy, and Equals compares only the ten editable fields, so a clone taken
 * before editing can be checked against the edited object. System.Text.Json skips properties
 * marked JsonIgnore in both directions.
 */
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using CaltaNia.Extensions;

namespace CaltaNia.Models
{
    public class ClientInfo : BindableBase, ICloneable, IEquatable<ClientInfo>
    {
        /// <summary>
        /// Only SetProperty sets this, and only ever to true; clearing it is left to whoever
        /// assigns IsChanged.
        /// </summary>
        private bool isChanged;
        private string birthDate;
        private string email;
        private string mf;
        private string streetAddress;
        private string mailingFlag;
        private string smsFlag;
        private string pushFlag;
        private string middleName;
        private string lastName;
        private string firstName;

        [JsonIgnore]
        public bool IsEditDateTime { get; set; } = true;

        [JsonPropertyName("id")]
        [JsonIgnore]
        public object Id { get; set; }

        /// <summary>
        /// Computed from BirthDate on each read: true for null or an empty string, and false for
        /// any other text, including text that is not a date.
        /// </summary>
        [JsonIgnore]
        public bool IsEditDate => string.IsNullOrEmpty(BirthDate);

        [JsonPropertyName("apartmentNumber")]
        [JsonIgnore]
        public object ApartmentNumber { get; set; }

        /// <summary>
        /// True for every Status except the exact string "Активный", so a null status or a
        /// differently cased one also gives true.
        /// </summary>
        [JsonIgnore] public bool IsVisiblePrivacyPolicyBlock => Status == "Активный" ? false : true;

        /// <summary>
        /// Stored as the raw string; Equals parses it only for comparison.
        /// </summary>
        [JsonPropertyName("birthDate")]
        public string BirthDate
        {
            get => birthDate;
            set => SetProperty(ref birthDate, value);
        }

        [JsonPropertyName("building")]
        public object Building { get; set; }

        [JsonPropertyName("city")]
        public object City { get; set; }

        [JsonPropertyName("district")]
        public object District { get; set; }

        [JsonPropertyName("email")]
        public string Email
        {
            get => email;
            set => SetProperty(ref email, value);
        }

        [JsonPropertyName("emailConfirmedFlag")]
        [JsonIgnore]
        public string EmailConfirmedFlag { get; set; }

        [JsonPropertyName("firstName")]
        public string FirstName
        {
            get => firstName;
            set
            {
                // Any value that contains "no data", in any case, is stored as empty. A null value
                // is stored as null.
                string valueData = value == null || value.ToLower().IndexOf("no data") == -1 ? value : string.Empty;
                SetProperty(ref firstName, valueData);
            }
        }

        [JsonPropertyName("lastName")]
        public string LastName
        {
            get => lastName;
            set
            {
                // Same rule as FirstName. "No Data" and "n/a (no data)" both become empty strings,
                // while "Nodata" is kept because the space is part of the match.
                string valueData = value == null || value.ToLower().IndexOf("no data") == -1 ? value : string.Empty;
                SetProperty(ref lastName, valueData);
            }
        }

        /// <summary>
        /// Null parts become empty strings in the concatenation, so a null MiddleName gives "Ann
        /// Lee" with two spaces.
        /// </summary>
        [JsonIgnore]
        public string FullName => FirstName + " " + MiddleName + " " + LastName;

        [JsonPropertyName("mf")]
        public string Mf
        {
            get => mf;
            // Null or empty is replaced before SetProperty runs. Setting "" over a stored
            // "Мужской" therefore compares equal and does not raise IsChanged.
            set => SetProperty(ref mf, string.IsNullOrEmpty(value) ? "Мужской" : value);
        }

        [JsonPropertyName("cardNumber")]
        [JsonIgnore]
        public string CardNumber { get; set; }

        [JsonPropertyName("middleName")]
        public string MiddleName
        {
            get => middleName;
            set
            {
                string valueData = value == null || value.ToLower().IndexOf("no data") == -1 ? value : string.Empty;
                SetProperty(ref middleName, valueData);
            }
        }

        /// <summary>
        /// As an auto-property, Phone bypasses SetProperty, so changing it never raises IsChanged;
        /// the same holds for every auto-property here.
        /// </summary>
        [JsonPropertyName("phone")]
        public string Phone { get; set; }

        [JsonPropertyName("point1Value")]
        [JsonIgnore]
        public string Point1Value { get; set; }

        [JsonPropertyName("point2Value")]
        [JsonIgnore]
        public string Point2Value { get; set; }

        [JsonPropertyName("postalCode")]
        public object PostalCode { get; set; }

        [JsonPropertyName("qualPeriodPoint2Qual")]
        public string QualPeriodPoint2Qual { get; set; }

        [JsonPropertyName("region")]
        public object Region { get; set; }

        [JsonPropertyName("status")]
        [JsonIgnore]
        public string Status { get; set; }

        [JsonPropertyName("streetAddress")]
        public string StreetAddress
        {
            get => streetAddress;
            set => SetProperty(ref streetAddress, value);
        }
        [JsonPropertyName("streetAddress2")]
        public object StreetAddress2 { get; set; }

        [JsonPropertyName("tatApplyDate")]
        [JsonIgnore]
        public string TatApplyDate { get; set; }

        [JsonPropertyName("mailingFlag")]
        public string MailingFlag
        {
            get => mailingFlag;
            set => SetProperty(ref mailingFlag, value);
        }

        [JsonPropertyName("lastMonthSpendings")]
        [JsonIgnore]
        public string LastMonthSpendings { get; set; }

        [JsonPropertyName("smsFlag")]
        public string SmsFlag
        {
            get => smsFlag;
            set => SetProperty(ref smsFlag, value);
        }

        [JsonPropertyName("tier")]
        public string Tier { get; set; }

        [JsonPropertyName("pushFlag")]
        public string PushFlag
        {
            get => pushFlag;
            set => SetProperty(ref pushFlag, value);
        }

        [JsonPropertyName("silverAccrualPercent")]
        [JsonIgnore]
        public string SilverAccrualPercent { get; set; }

        [JsonPropertyName("goldAccrualPercent")]
        [JsonIgnore]
        public string GoldAccrualPercent { get; set; }

        [JsonPropertyName("platinumAccrualPercent")]
        [JsonIgnore]
        public string PlatinumAccrualPercent { get; set; }

        [JsonPropertyName("vipAccrualPercent")]
        [JsonIgnore]
        public string VipAccrualPercent { get; set; }

        [JsonPropertyName("referralCode")]
        [JsonIgnore]
        public string ReferralCode { get; set; }

        [JsonPropertyName("bankCardState")]
        [JsonIgnore]
        public string BankCardState { get; set; }

        [JsonPropertyName("pushDeviceId")]
        public string PushDeviceId { get; set; }

        /// <summary>
        /// With no attribute, System.Text.Json uses the C# names DeviceOS, ValidationCode and
        /// AppVersion, unless the serializer options apply a naming policy.
        /// </summary>
        public string DeviceOS { get; set; }

        public string ValidationCode { get; set; }

        [JsonPropertyName("listOfLoyMembershipCard")]
        [JsonIgnore]
        public List<LoyMembershipCard> ListOfLoyMembershipCard { get; set; }

        [JsonIgnore]
        public bool IsChanged
        {
            get => isChanged;
            set
            {
                // Raises PropertyChanged on every assignment, even when the value is unchanged.
                isChanged = value;
                RaisePropertyChanged(nameof(IsChanged));
            }
        }

        [JsonIgnore]
        public bool IsValidDateTime { get; set; }

        public string AppVersion { get; set; }


        /// <summary>
        /// IsChanged is set only when the old value was not null and the new one differs from it,
        /// null included. An exception is recorded and the value is still stored.
        /// </summary>
        protected override bool SetProperty<T>(ref T storage, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            try
            {
                // The first assignment after construction, while the field is still null, never
                // flags an edit. Strings compare ordinally, so changing "Anna" to "anna" counts as
                // a change.
                if (storage != null && !storage.Equals(value))
                    IsChanged = true;
            }
            catch (Exception ex)
            {
                ex.RecordException();
            }

            // Prism's base stores the value and raises PropertyChanged only when it differs, so
            // the IsChanged check above runs even for sets that change nothing.
            return base.SetProperty(ref storage, value, propertyName);
        }

        /// <summary>
        /// MemberwiseClone copies fields one level deep. The copy shares ListOfLoyMembershipCard
        /// and the object-typed values, and it also carries over isChanged and the base class's
        /// PropertyChanged subscribers.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// other must not be null, because GetType is called on it before anything else.
        /// </summary>
        public bool Equals(ClientInfo other)
        {
            // Requires an exact runtime type match, so an instance of a subclass never equals a
            // plain ClientInfo.
            if (other.GetType() != GetType())
            {
                return false;
            }
            else
            {
                // A failed parse leaves DateTime.MinValue, so two null or unparseable dates are
                // equal. Two strings written differently are also equal if they parse to the same
                // moment under the current culture.
                DateTime.TryParse(other.BirthDate, out DateTime birthDateOther);
                DateTime.TryParse(BirthDate, out DateTime birthDateThis);

                // Phone, Tier, Id, the status fields and the card list are not compared, and
                // string fields must match exactly, case included.
                if (birthDateOther == birthDateThis &&
                   MailingFlag == other.MailingFlag &&
                   FirstName == other.FirstName &&
                   MiddleName == other.MiddleName &&
                   LastName == other.LastName &&
                   PushFlag == other.PushFlag &&
                   SmsFlag == other.SmsFlag &&
                   Mf == other.Mf &&
                   StreetAddress == other.StreetAddress &&
                   Email == other.Email)
                {
                    return true;
                }

                return false;
            }
        }
    }
}
