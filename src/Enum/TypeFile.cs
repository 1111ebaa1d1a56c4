namespace CaltaNia.Enum
{
    /// <summary>
    /// Kind of a service request attachment, told by its extension.
    /// </summary>
    public enum TypeFile
    {
        Image,
        Document
    }
}
