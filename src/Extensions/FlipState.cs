namespace CaltaNia.Extensions
{
    /// <summary>
    /// The face of a flip card that is shown.
    /// </summary>
    public enum FlipState
    {
        Front,
        Back
    }
}
