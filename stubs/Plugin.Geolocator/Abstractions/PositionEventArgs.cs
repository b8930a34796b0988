// Stand-in for Plugin.Geolocator.Abstractions.PositionEventArgs.
using System;

namespace Plugin.Geolocator.Abstractions
{
    public class PositionEventArgs : EventArgs
    {
        public PositionEventArgs(Position position)
        {
            Position = position;
        }

        public Position Position { get; }
    }
}
