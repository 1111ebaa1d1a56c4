/*
 * Parses loosely formatted decimal strings and picks the Russian noun form that agrees with a
 * count.
 */
using System;
using System.Globalization;

namespace CaltaNia.Helpers
{
    public static class DeclinationValueHelper
    {
        public static decimal StrToDecimal(string str, int precision = 2, string rounding = "")
        {
            if (string.IsNullOrWhiteSpace(str))
            {
                return decimal.Zero;
            }

            // A comma becomes the decimal point, so "1,5" gives 1.5. A string that still fails to
            // parse, such as "1,234.5", leaves res at zero.
            decimal.TryParse(str.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out var res);
            // The default branch rounds half to even: 2.345 becomes 2.34.
            res = rounding.ToLower() switch
            {
                "ceil" => Math.Ceiling(res),
                "floor" => Math.Floor(res),
                _ => Math.Round(res, precision),
            };

            return res;
        }

        public static string DeclensionSendBonusConform(double number, string s1, string s2, string s3)
        {
            var result = s1;
            // Only the last two digits count: 111 becomes 11 and picks s3, 21 picks s1, 22 picks
            // s2, 25 picks s3. A fractional count like 1.5 matches no case and gets s3.
            number %= 100;
            if (number >= 11 && number <= 19)
            {
                result = s3;
            }
            else
            {
                switch ((number % 10).ToString())
                {
                    case "1":
                        result = s1;
                        break;
                    case "2":
                    case "3":
                    case "4":
                        result = s2;
                        break;
                    default:
                        result = s3;
                        break;
                }
            }

            return result;
        }
    }
}
