/*
 * Stand-alone helpers with no shared state beyond the EARTH_RADIUS constant and the
 * Settings.JsonSettings default: JSON request bodies, dictionary formatting, copying changed
 * properties between objects, string checks for emails, keywords, digits and symbols, great-circle
 * distance between map positions, JWT claim reading and Unix time conversion. IsValidEmail and
 * UnixTimeStampToDateTime report the exceptions they catch to Crashlytics through RecordException
 * instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using JWT;
using JWT.Serializers;
using Newtonsoft.Json;
using CaltaNia.Helpers;
using Xamarin.Forms.GoogleMaps;
using static System.Math;

namespace CaltaNia.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// WGS-84 equatorial radius in kilometres, so DistanceBetween returns kilometres.
        /// </summary>
        private const double EARTH_RADIUS = 6378.137;

        /// <summary>
        /// Falls back to Settings.JsonSettings when no settings are passed. The body is always sent
        /// as UTF-8 "application/json".
        /// </summary>
        public static StringContent ToStringContent(this object obj, JsonSerializerSettings settings = null)
        {
            return new StringContent(JsonConvert.SerializeObject(obj, settings ?? Settings.JsonSettings), Encoding.UTF8, "application/json");
        }

        public static string ToStringDictionary<TKey, TValue>(this IDictionary<TKey, TValue> dictionary)
        {
            // An empty dictionary gives "||"; {a=1, b=2} gives "|a=1,b=2|". Keys and values use
            // their ToString and are not escaped.
            return '|' + string.Join(",", dictionary.Select(kv => kv.Key + "=" + kv.Value).ToArray()) + '|';
        }

        /// <summary>
        /// Copies into returnObj each property of val1's runtime type whose value in val2 is
        /// non-null and differs from val1's by Equals, then returns returnObj. A null in val2 never
        /// overwrites anything, and read-only target properties are skipped.
        /// </summary>
        public static object DetailedCompare<T>(this T val1, T val2, T returnObj)
        {
            var changedProperties = val1.GetType().GetProperties()
                .Select(f => new
                {
                    Property = f.Name,
                    Value = f.GetValue(val2),
                    ValueReference = f.GetValue(val1)
                })
                .Where(v => v.Value != null && !v.Value.Equals(v.ValueReference))
                .ToList();

            foreach (var changedProperty in changedProperties)
            {
                // A BirthDate is not copied when val2's text already contains val1's non-blank
                // text; a missing val1 date is always copied.
                if (changedProperty.Property.Contains("BirthDate"))
                {
                    if (changedProperty.ValueReference != null &&
                        changedProperty.Value.ToString().Contains(changedProperty.ValueReference.ToString()) &&
                        !string.IsNullOrWhiteSpace(changedProperty.ValueReference.ToString()))
                    {
                        continue;
                    }
                }

                // The target property is looked up by name on returnObj's own runtime type, not on
                // val1's.
                var prop = returnObj.GetType().GetProperty(changedProperty.Property);
                if (prop.CanWrite)
                {
                    prop.SetValue(returnObj, changedProperty.Value);
                }
            }

            return returnObj;
        }
        public static bool IsEmail(this string email)
        {
            return !string.IsNullOrWhiteSpace(email)
                   && Regex.IsMatch(email, @"^(([^<>()[\]\.,;:\s@\""]+(\.[^<>()[\]\.,;:\s@\""]+)*)|(\"".+\""))@(([^<>()[\]\.,;:\s@\""]+\.)+[^<>()[\]\.,;:\s@\""]{2,})$");
        }

        public static bool IsValidEmail(this string emailaddress)
        {
            try
            {
                // The MailAddress constructor does the parsing; a FormatException means the text
                // is not an address, and it is reported before false is returned.
                new System.Net.Mail.MailAddress(emailaddress);
                return true;
            }
            catch (FormatException fe)
            {
                fe.RecordException();
                return false;
            }
        }

        public static bool IsMaliciousContent(this string str)
        {
            // Upper-cases the text and looks for each keyword as a substring anywhere, so
            // "Dropdown" or a lone "from" returns true.
            return str.ToUpper().Contains("WHERE") || str.ToUpper().Contains("FROM")
                                                   || str.ToUpper().Contains("ALTER") || str.ToUpper().Contains("DELETE")
                                                   || str.ToUpper().Contains("GRANT") || str.ToUpper().Contains("REMOVE")
                                                   || str.ToUpper().Contains("INTERSECT") || str.ToUpper().Contains("UNION")
                                                   || str.ToUpper().Contains("OR '1") || str.ToUpper().Contains("='1")
                                                   || str.ToUpper().Contains("DROP") || str.ToUpper().Contains("DATABASE")
                                                   || str.ToUpper().Contains("= '1") || str.ToUpper().Contains("SELECT");
        }

        public static bool IsDigits(this string str)
        {
            // True when at least one digit occurs anywhere: "abc1" is true, "abc" is false.
            return str.Contains("0") ||
                   str.Contains("1") ||
                   str.Contains("2") ||
                   str.Contains("3") ||
                   str.Contains("4") ||
                   str.Contains("5") ||
                   str.Contains("6") ||
                   str.Contains("7") ||
                   str.Contains("8") ||
                   str.Contains("9");
        }

        public static bool IsSpecialCharacters(this string str)
        {
            // True when any one listed character occurs; space and hyphen are not listed, so "a-b
            // c" is false.
            return str.Contains("~")
                   || str.Contains("`")
                   || str.Contains("!")
                   || str.Contains("\"")
                   || str.Contains("@")
                   || str.Contains("#")
                   || str.Contains("№")
                   || str.Contains("$")
                   || str.Contains(";")
                   || str.Contains("%")
                   || str.Contains("^")
                   || str.Contains(":")
                   || str.Contains("&")
                   || str.Contains("?")
                   || str.Contains("*")
                   || str.Contains("(")
                   || str.Contains(")")
                   || str.Contains("_")
                   || str.Contains("+")
                   || str.Contains("=")
                   || str.Contains("\\")
                   || str.Contains("|")
                   || str.Contains("/")
                   || str.Contains("'")
                   || str.Contains("<")
                   || str.Contains(">")
                   || str.Contains(".")
                   || str.Contains(","); ;
        }

        public static bool IsNullOrEmptyOrWhiteSpace(this string str)
        {
            if (string.IsNullOrWhiteSpace(str) || string.IsNullOrEmpty(str))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Haversine distance in kilometres, rounded to one decimal. Example: two points one degree
        /// of latitude apart give sin(0.008727)² ≈ 7.615e-5, and atan2 ≈ 0.008727, which times 2 ×
        /// 6378.137 is about 111.3.
        /// </summary>
        public static double DistanceBetween(this Position p1, Position p2)
        {
            var l1 = DegreesToRadians(p1.Latitude);
            var l2 = DegreesToRadians(p2.Latitude);
            var g1 = DegreesToRadians(p1.Longitude);
            var g2 = DegreesToRadians(p2.Longitude);



            var sinDeltaLat = Math.Sin((l2 - l1) / 2);
            var sinDeltaLong = Math.Sin((g2 - g1) / 2);

            // result is the haversine term a, between 0 and 1; atan2(√a, √(1−a)) then gives half
            // the central angle.
            var result = Math.Pow(sinDeltaLat, 2) + (Math.Cos(l1) * Math.Cos(l2) * Math.Pow(sinDeltaLong, 2));
            result = EARTH_RADIUS * 2 * Math.Atan2(Math.Sqrt(result), Math.Sqrt(1 - result));
            return Math.Round(result, 1);
        }


        private static double DegreesToRadians(double degrees)
        {
            return (degrees * Math.PI) / 180.0;
        }

        public static string ExtractJwt(this string token, string claim)
        {
            string result = null;
            if (!string.IsNullOrWhiteSpace(token) && !string.IsNullOrWhiteSpace(claim))
            {
                // The payload is decoded into string values, and the claim is looked up by its
                // exact name.
                var dict = new JwtDecoder(new JsonNetSerializer(), new JwtBase64UrlEncoder()).DecodeToObject<Dictionary<string, string>>(token);
                result = dict.ContainsKey(claim) ? dict[claim] : null;
            }

            // Null when the token or claim is blank or the claim is absent.
            return result;
        }

        public static DateTime UnixTimeStampToDateTime(this string unixTimeStamp)
        {
            // Starts at the Unix epoch in UTC; a string that fails to parse leaves this value
            // unchanged, and it is returned after the error is reported.
            System.DateTime dtDateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
            try
            {
                // Fractional seconds are allowed: "90" yields 1 minute 30 seconds past the epoch.
                dtDateTime = dtDateTime.AddSeconds(double.Parse(unixTimeStamp));
            }
            catch (Exception e)
            {
                e.RecordException();
            }

            return dtDateTime;
        }
    }
}
