namespace CaltaNia.Enum
{
    /// <summary>
    /// How the one-time code reaches the user: an SMS with six digits, or a call whose number ends
    /// in four.
    /// </summary>
    public enum LoginMethod
    {
        SMS,
        Call
    }
}
