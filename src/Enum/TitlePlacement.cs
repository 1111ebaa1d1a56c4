namespace CaltaNia.Enum
{
    /// <summary>
    /// Where BusyIndicator puts its title.
    /// </summary>
    public enum TitlePlacement
    {
        Bottom
    }
}
