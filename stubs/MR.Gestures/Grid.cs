// Stand-in for MR.Gestures (Grid): a Xamarin.Forms Grid with the gesture events its users handle.
// Gestures come from the platform's touch renderer, which is not here: the events are never raised.
using System;

namespace MR.Gestures
{
    public class Grid : Xamarin.Forms.Grid
    {
        public event EventHandler<DownUpEventArgs> Down;
        public event EventHandler<DownUpEventArgs> Up;
        public event EventHandler<TapEventArgs> DoubleTapped;
        public event EventHandler<LongPressEventArgs> LongPressing;
        public event EventHandler<PanEventArgs> Panning;
    }
}
