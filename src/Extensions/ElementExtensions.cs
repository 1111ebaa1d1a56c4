/*
 * Flattens an element's logical subtree by recursing over LogicalChildren. Each child comes before
 * its own descendants, the starting element is left out, and a leaf yields an empty list.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace CaltaNia.Extensions
{
    public static class ElementExtensions
    {
        /// <summary>
        /// Every element below this one, depth first.
        /// </summary>
        public static List<Element> GetAllChildren(this Element element)
        {
            var children = new List<Element>();
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                children.Add(child);
                children.AddRange(child.GetAllChildren());
            }

            return children;
        }
    }
}
