// Stand-in for MR.Gestures (event args): the touches of a gesture, in the element's coordinates.
using System;
using Xamarin.Forms;

namespace MR.Gestures
{
    /// <summary>
    /// Unlike MR.Gestures' event args, these carry only the touches; a null array becomes empty,
    /// giving zero touches.
    /// </summary>
    public class BaseGestureEventArgs : EventArgs
    {
        public BaseGestureEventArgs(Point[] touches)
        {
            Touches = touches ?? new Point[0];
        }

        public Point[] Touches { get; }

        public int NumberOfTouches => Touches.Length;
    }

    public class DownUpEventArgs : BaseGestureEventArgs
    {
        public DownUpEventArgs(Point[] touches) : base(touches)
        {
        }
    }

    public class TapEventArgs : BaseGestureEventArgs
    {
        public TapEventArgs(Point[] touches) : base(touches)
        {
        }
    }

    public class LongPressEventArgs : BaseGestureEventArgs
    {
        public LongPressEventArgs(Point[] touches) : base(touches)
        {
        }
    }

    public class PanEventArgs : BaseGestureEventArgs
    {
        public PanEventArgs(Point[] touches) : base(touches)
        {
        }
    }
}
