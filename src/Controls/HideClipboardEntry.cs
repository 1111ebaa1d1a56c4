/*
 * Extends BorderlessEntry with a DonePressed action that defaults to a no-op, so callers can
 * invoke it without a null check.
 */
using System;

using Xamarin.Forms;

namespace CaltaNia.Controls
{
    public class HideClipboardEntry : BorderlessEntry
    {
        public HideClipboardEntry() : base() { }
        public Action DonePressed = () => { };
    }
}
