/*
 * Base for builders: takes one IRestQuery at construction and exposes it read-only to subclasses.
 */
using CaltaNia.Interfaces;

namespace CaltaNia.Helpers
{
    public abstract class BaseBuilder
    {
        protected IRestQuery RestQuery { get; }

        protected BaseBuilder(IRestQuery restQuery)
        {
            RestQuery = restQuery;
        }
    }
}
