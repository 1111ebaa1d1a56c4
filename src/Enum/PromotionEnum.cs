using System.ComponentModel;

namespace CaltaNia.Enum
{
    /// <summary>
    /// Promotion sections; each description is the partnerCategory the backend sends.
    /// </summary>
    public enum PromotionEnum
    {
        [Description("Персональные")]
        Personal,
        [Description("Накопительные")]
        Accumulative,
        [Description("Предложения партнеров")]
        PartnerOffers,
        [Description("Другие")]
        Default
    }
}
