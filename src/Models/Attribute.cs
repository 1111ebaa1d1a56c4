/*
 * A name and value pair that Newtonsoft fills from the JSON keys "name" and "value".
 */
using Newtonsoft.Json;
using System;

namespace CaltaNia.Models
{
    public class Attribute
    {
        [JsonProperty("name")]
        public string Name;

        [JsonProperty("value")]
        public string Value;
    }
}
