using Xamarin.Forms;

namespace CaltaNia.Interfaces
{
    /// <summary>
    /// Platform window and process controls: status bar colour, keyboard, closing the app.
    /// </summary>
    public interface IEnvironment
    {
        void SetStatusBarColor(Color color, bool darkStatusBarTint);
        void HideKeyboard();
        void CloseApplication();
    }
}
