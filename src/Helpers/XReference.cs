namespace CaltaNia.Helpers
{
    /// <summary>
    /// The x:Name of an element in the same name scope.
    /// </summary>
    public class XReference
    {
        public string Name { get; set; }
    }
}
