/*
 * Computes a Base64 HMAC-SHA256 signature over request data, keyed with Constants.HmacSecret. The
 * input is flattened to name/value strings. Blank values are dropped, the pairs are sorted by name
 * and joined with & as lowercase-name=value. For example, {B=2, A=1, C=null} signs "a=1&b=2".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace CaltaNia.Helpers
{
    public static class DataSignatureHelper
    {
        internal static string HmacSha256Digest(string message, string secret)
        {
            var encoding = new UTF8Encoding();
            byte[] keyByte = encoding.GetBytes(secret);
            byte[] messageBytes = encoding.GetBytes(message);
            using (var hmacsha256 = new HMACSHA256(keyByte))
            {
                byte[] hashmessage = hmacsha256.ComputeHash(messageBytes);
                return Convert.ToBase64String(hashmessage);
            }
        }

        internal static string GetDataSignature(this object inputData)
        {
            try
            {
                IDictionary<string, string> requestDataDict = new Dictionary<string, string>();

                //если данные пришли в формате Dictionary => обработаем сразу
                if (inputData is Dictionary<string, object> dictData)
                {
                    // Only a Dictionary<string, object> takes this path. Other dictionary types
                    // fall to reflection over their own properties, such as Count.
                    requestDataDict = dictData.ToDictionary(prop => prop.Key, prop => (prop.Value ?? "" ).ToString());
                }
                //иначе публичные свойства объекта приводятся к Dictionary
                else
                {
                    requestDataDict = inputData.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
                        .ToDictionary(prop => prop.Name, prop => prop.GetValue(inputData)?.ToString());
                }

                var sign = requestDataDict
                    .Where(x => !String.IsNullOrWhiteSpace(x.Value))
                    .OrderBy(x => x.Key)
                    .Select(x => $"{x.Key.ToLower()}={x.Value}");

                // Keys are lowercased after sorting, so the order follows the original casing.
                return HmacSha256Digest(String.Join("&", sign), Constants.HmacSecret);
            }
            catch (Exception e)
            {
                // Any failure, such as an indexed property that throws on GetValue, is recorded
                // and yields null instead of a signature.
                Extensions.FirebaseExtensions.RecordException(e);
            }

            return null;
        }
    }
}
