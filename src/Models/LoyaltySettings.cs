/*
 * Two numeric thresholds, one for gold and one for platinum.
 */
namespace CaltaNia.Models
{
    public class LoyaltySettings
    {
        public double GoldThreshold { get; set; }
        public double PlatinumThreshold { get; set; }
    }
}
