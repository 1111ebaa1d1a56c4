/*
 * Single-method contract that takes only the message text to display.
 */
namespace CaltaNia.Interfaces
{
    public interface IToast
    {
        void ShowToast(string message);
    }
}
