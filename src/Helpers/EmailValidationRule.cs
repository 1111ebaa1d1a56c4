/*
 * A validation rule that accepts a string only when it matches an email pattern, ignoring case. It
 * returns RequireDataError for null input and for text that does not match.
 */
using System;
using System.Text.RegularExpressions;
using CaltaNia.Helpers;

namespace CaltaNia.Helpers
{
    public class EmailValidationRule : AbstractRule<string>
    {
        /// <summary>
        /// The local part is either quoted, or letters, digits and listed symbols with no
        /// consecutive dots that end on a letter or digit. The domain is either a bracketed dotted
        /// IPv4 address or dot-separated labels ending in 2 to 6 letters.
        /// </summary>
        private readonly string expression = @"^(?("")(""[^""]+?""@)|(([0-9a-zA-Z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-zA-Z])@))" + @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-zA-Z][-\w]*[0-9a-zA-Z]\.)+[a-zA-Z]{2,6}))$";

        public override IRuleResult Validate(String target)
        {
            IRuleResult result = null;

            if (target != null)
            {
                // A new Regex is built on every call.
                Regex regex = new Regex(expression, RegexOptions.IgnoreCase);

                if (regex.Matches(target).Count > 0)
                {
                    result = SuccessResult();
                } 
                else
                {
                    result = RequireDataError();
                }
            }
            else
            {
                result = RequireDataError();
            }
            
            return result;
        }
    }
}
