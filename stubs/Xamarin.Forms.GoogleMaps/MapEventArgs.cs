// Stand-in for Xamarin.Forms.GoogleMaps' PinClickedEventArgs and InfoWindowClickedEventArgs: the pin the user tapped.
using System;

namespace Xamarin.Forms.GoogleMaps
{
    public sealed class PinClickedEventArgs : EventArgs
    {
        public PinClickedEventArgs(Pin pin)
        {
            Pin = pin;
        }

        public Pin Pin { get; }

        /// <summary>
        /// Set by a handler to keep the map from selecting the pin.
        /// </summary>
        public bool Handled { get; set; }
    }

    public sealed class InfoWindowClickedEventArgs : EventArgs
    {
        public InfoWindowClickedEventArgs(Pin pin)
        {
            Pin = pin;
        }

        public Pin Pin { get; }
    }
}
