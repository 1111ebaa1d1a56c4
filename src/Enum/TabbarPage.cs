namespace CaltaNia.Enum
{
    /// <summary>
    /// Index of a tab in the main tab view.
    /// </summary>
    public enum TabbarPage
    {
        Requests = 5
    }
}
