namespace CaltaNia.Models
{
    /// <summary>
    /// What changed for the client when IUpdateClientInfo is published.
    /// </summary>
    public static class UpdateClientType
    {
        public const int BONUS = 1;
    }
}
