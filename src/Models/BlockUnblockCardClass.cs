/*
 * Request body naming a card operation. BlockUnblockCardOperation supplies the "block" and
 * "unblock" strings for Operation.
 */
namespace CaltaNia.Models
{
    public class BlockUnblockCardClass
    {
        public string Operation { get; set; }
    }

    internal static class BlockUnblockCardOperation
    {
        public static string Block = "block";
        public static string Unblock = "unblock";
    }
}
