namespace CaltaNia.Helpers
{
    /// <summary>
    /// Outcome of a validation rule.
    /// </summary>
    public interface IRuleResult
    {
        bool IsValid { get; }
    }

    /// <summary>
    /// A check of one value that answers success or a missing-data error.
    /// </summary>
    public abstract class AbstractRule<T>
    {
        public abstract IRuleResult Validate(T target);

        protected IRuleResult SuccessResult() => new RuleResult(true);

        protected IRuleResult RequireDataError() => new RuleResult(false);

        class RuleResult : IRuleResult
        {
            public RuleResult(bool isValid) => IsValid = isValid;

            public bool IsValid { get; }
        }
    }
}
