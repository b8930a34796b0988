// Stand-in for Plugin.Geolocator.Abstractions.PositionEventArgs.
using System;

namespace Plugin.Geolocator.Abstractions
{
    public class PositionEventArgs : EventArgs
    {
        /// <summary>
        /// Never set here, so it is always null; the library sets it from its constructor.
        /// </summary>
        public Position Position { get; }
    }
}
