/*
 * Pairs a sender with an untyped event value, both held as object.
 */
namespace CaltaNia.Models
{
    public class EventModel
    {
        public object Sender {get;set;}
        public object EventProperty { get; set; }
    }

}
