/*
 * Subclasses Entry with no added behavior; Preserve keeps all its members through linking.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace CaltaNia.Controls
{
    [Preserve(AllMembers = true)]
    public class EntryWithoutSpace : Entry
    {
        public EntryWithoutSpace()
        {
        }
    }
}
