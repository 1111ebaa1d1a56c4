// Stand-in for MvvmValidation: a helper holding rules, a required rule, and the result of checking them all.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MvvmValidation
{
    public class ValidationHelper
    {
        readonly List<Func<ValidationError>> rules = new List<Func<ValidationError>>();

        internal void AddRule(Func<ValidationError> rule)
        {
            rules.Add(rule);
        }

        public Task<ValidationResult> ValidateAllAsync()
        {
            var errors = rules.Select(rule => rule()).Where(error => error != null).ToList();
            return Task.FromResult(new ValidationResult(errors));
        }
    }

    public static class ValidationHelperExtensions
    {
        /// <summary>
        /// Fails when the value is null or a string that is empty or whitespace.
        /// </summary>
        public static void AddRequiredRule(this ValidationHelper validator, Func<object> property, string errorMessage)
        {
            validator.AddRule(() =>
            {
                var value = property();
                var missing = value == null || (value is string text && string.IsNullOrWhiteSpace(text));
                return missing ? new ValidationError(errorMessage) : null;
            });
        }
    }

    public class ValidationResult
    {
        internal ValidationResult(IReadOnlyList<ValidationError> errors)
        {
            ErrorList = errors;
        }

        public bool IsValid => ErrorList.Count == 0;

        public IReadOnlyList<ValidationError> ErrorList { get; }
    }

    public class ValidationError
    {
        internal ValidationError(string errorText)
        {
            ErrorText = errorText;
        }

        public string ErrorText { get; }
    }
}
