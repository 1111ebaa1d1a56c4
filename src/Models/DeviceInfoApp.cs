/*
 * Device and session description mapped with Newtonsoft. Properties with JsonProperty use
 * snake_case keys, while Source, Login and Version keep their C# names unless the serializer
 * settings apply a naming strategy.
 */
using Newtonsoft.Json;
using System;

namespace CaltaNia.Models
{
    public class DeviceInfoApp
    {
        public string Source { get; set; }
        public string Login { get; set; }

        [JsonProperty("device_type")]
        public string DeviceType { get; set; }

        [JsonProperty("model_browse")]
        public string ModelBrowse { get; set; }
        public string Version { get; set; }

        [JsonProperty("scr_height")]
        public string ScrHeight { get; set; }

        [JsonProperty("scr_width")]
        public string ScrWidth { get; set; }

        [JsonProperty("member_id")]
        public string MemberId { get; set; }

        [JsonProperty("app_version")]
        public string AppVersion { get; set; }

        [JsonProperty("device_id")]
        public string DeviceId { get; set; }

        [JsonProperty("login_method")]
        public string LoginMethod { get; set; }
    }
}
