namespace CaltaNia.Enum
{
    /// <summary>
    /// Animation drawn by BusyIndicator.
    /// </summary>
    public enum AnimationTypes
    {
        Ball
    }
}
