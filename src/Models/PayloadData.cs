/*
 * Newtonsoft.Json model holding an image, a revoke token and a URL under snake_case keys.
 */
using Newtonsoft.Json;

namespace CaltaNia.Models
{
	public class PayloadData
	{
		[JsonProperty("image")]
		public string Image { get; set; }
		[JsonProperty("revoke_token")]
		public string RevokeToken { get; set; }
		[JsonProperty("open_url")]
		public string OpenUrl { get; set; }
	}
}
