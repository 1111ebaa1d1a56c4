/*
 * Plain token set for one user, keeping the refresh expiry as an unparsed string.
 */
namespace CaltaNia.Models
{
    public class Token
    {
        public string UserId { get; set; }
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public string RefreshTokenExpires { get; set; }
    }
}
