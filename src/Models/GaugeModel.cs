/*
 * Gauge data for loyalty tiers, with percent labels as strings and current and maximum values as
 * doubles. Its auto-properties raise no change notifications despite the BindableBase base.
 */
using Prism.Mvvm;

namespace CaltaNia.Models
{
    public class GaugeModel : BindableBase
    {
        public string SilverPercent { get; set; }
        public string GoldPercent { get; set; }
        public string PlatinumPercent { get; set; }

        public double CurrentValue { get; set; }
        public double SilverMax { get; set; }
        public double GoldMax { get; set; }
        public double PlatinumMax { get; set; }
    }
}
