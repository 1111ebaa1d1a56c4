/*
 * Extension that returns an enum value's DescriptionAttribute text. It looks up the attribute by
 * reflection on the member named by ToString and falls back to that name when there is no
 * attribute.
 */
using System;
using System.ComponentModel;

namespace CaltaNia.Helpers
{
    public static class EnumDescription
    {
        public static string GetDescription(this System.Enum enumElement)
        {
            var type = enumElement.GetType();
            // A flags combination such as "A, B" or an undefined numeric value matches no member,
            // so the empty result leads to the plain ToString fallback.
            var memInfo = type.GetMember(enumElement.ToString());
            if (memInfo != null && memInfo.Length > 0)
            {
                var attrs = memInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (attrs != null && attrs.Length > 0)
                    return ((DescriptionAttribute)attrs[0]).Description;
            }
            return enumElement.ToString();
        }
    }
}
