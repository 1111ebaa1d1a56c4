namespace CaltaNia.Enum
{
    /// <summary>
    /// What the text typed as a login was recognised as.
    /// </summary>
    public enum LoginType
    {
        Unknown,
        Phone,
        CardNumber,
        Email
    }
}
