using Xamarin.Forms;

namespace CaltaNia.Models
{
    /// <summary>
    /// Display state for one stamp. Percent is set only when there are more than 7 stamps.
    /// </summary>
    public class ItemDiscount
    {
        public string ItemText { get; set; }

        public double Opacity { get; set; }

        public bool IsLastElement { get; set; }

        public bool IsBoldElement { get; set; }

        public string ImgSource { get; set; }

        public FlexBasis Percent { get; set; }

        public bool IsMore6 { get; set; }

        public bool IsLessOrEqual3 { get; set; }

        public string LastElementColor { get; set; }
    }
}
