/*
 * Login payload created only through From, since the constructor is private; its lowercase
 * username and password names are written as they stand, and the method goes under login_method.
 */
using Newtonsoft.Json;
using CaltaNia.Enum;

namespace CaltaNia.Models
{
    public class UserDto
    {
        private UserDto()
        {
            
        }
        
        /// <summary>
        /// Omitted shortKey and loginMethod stay null, so a call with only a login yields a null
        /// password and method.
        /// </summary>
        public static UserDto From(
            string login, 
            string shortKey = null, 
            LoginMethod? loginMethod = null)
            => new UserDto
            {
                username = login,
                password = shortKey,
                LoginMethod = loginMethod
            };
        
        public string username { get; set; }
        public string password { get; set; }

        [JsonProperty("login_method")]
        public LoginMethod? LoginMethod { get; set; }
    }
}
