/*
 * Plain string parameters for an email request to a member; IntervalParam starts as "0" unless a
 * caller assigns it.
 */
namespace CaltaNia.Models
{
    public class SendEmailParams
    {
        public string EmailTo { get; set; }
        public string NameAndMiddleName { get; set; }
        public string MemberId { get; set; }

        public string IntervalParam { get; set; } = "0";
    }
}
