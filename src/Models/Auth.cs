/*
 * Pairs a Token with a TokenErr, each set and read independently of the other.
 */
namespace CaltaNia.Models
{
    public class Auth
    {
        public Token Token { get; set; }

        public TokenErr Err { get; set; }
    }
}
