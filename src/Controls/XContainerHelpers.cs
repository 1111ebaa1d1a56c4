using System.Linq;
using Xamarin.Forms;

namespace CaltaNia.Controls
{
    /// <summary>
    /// Finds an element inside a view by its StyleId.
    /// </summary>
    public static class XContainerHelpers
    {
        public static bool TryFindById(Element container, string id, out Element element)
        {
            element = null;
            if (container.StyleId == id)
                element = container;
            foreach (var child in ((IElementController)container).LogicalChildren.ToList())
                if (element == null)
                    TryFindById(child, id, out element);
            return element != null;
        }
    }

    public static class XAMLViewHelpers
    {
        /// <summary>
        /// StyleId of the part of an item template that takes taps.
        /// </summary>
        public const string TappableViewId = "TappableView";
    }

    public static class LayoutExtensions
    {
        public static void UpdateLayout(this Layout layout) => layout.ForceLayout();

        /// <summary>
        /// A read-only copy of the editor's text, shown for the selected item.
        /// </summary>
        public static View ToEditorPreview(this Editor editor) =>
            new Label { Text = editor.Text, TextColor = editor.TextColor, BindingContext = editor.BindingContext };
    }
}
