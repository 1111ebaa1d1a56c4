/*
 * System.Text.Json model for an ordered content item with a title, a description and an image that
 * may arrive as a URL or as base64 SVG data.
 */
using Prism.Ioc;
using System;
using System.Text.Json.Serialization;
using Xamarin.Essentials;

namespace CaltaNia.Models
{
    public class StartContent
    {
        [JsonPropertyName("sequence")]
        public int Sequence { get; set; }
        [JsonPropertyName("title")]
        public string Title { get; set; }
        [JsonPropertyName("description")]
        public string Description { get; set; }

        /// <summary>
        /// Prefers the base64 data URI and falls back to ImgUrl only while ImgBase64 is null.
        /// </summary>
        [JsonIgnore]
        public string Image => ImgBase64 == null ? ImgUrl : ImgBase64;

        [JsonPropertyName("imgUrl")]
        public string ImgUrl { get; set; }

        string imgBase64;
        [JsonPropertyName("imgBase64")]
        public string ImgBase64
        {
            get
            {
                return imgBase64;
            }

            set
            {
                // A null value is ignored, so an earlier value survives; "abc" is stored as
                // "data:image/svg+xml;base64,abc", while text already containing that prefix is
                // kept as is.
                if (value != null)
                {
                    imgBase64 = value.Contains("data:image/svg+xml;base64,") ? value : "data:image/svg+xml;base64," + value;
                }
            }
        }
    }
}
