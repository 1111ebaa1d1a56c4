/*
 * A flat set of string fields: the ten profile fields that ClientInfo.Equals compares, plus Phone,
 * AppVersion and ValidationCode. It has no change tracking and no JSON naming attributes.
 */
namespace CaltaNia.Models
{
    public class ClientInfoForUpdate
    {
        public string BirthDate { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string PushFlag { get; set; }
        public string StreetAddress { get; set; }
        public string AppVersion { get; set; }
        public string ValidationCode { get; set; }
        public string Phone { get; set; }
        public string SmsFlag { get; set; }
        public string MailingFlag { get; set; }
        public string Mf { get; set; }
        public string Email { get; set; }
    }
}
