using System;

namespace CaltaNia.Events
{
    /// <summary>
    /// Raised before the visible card of a card layout changes; Cancel keeps the current card.
    /// </summary>
    public class VisibleCardIndexChangingEventArgs : EventArgs
    {
        public object NewCard { get; set; }

        public bool Cancel { get; set; }
    }
}
