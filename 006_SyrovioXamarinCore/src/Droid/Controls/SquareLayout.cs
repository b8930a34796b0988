/*
 * A RelativeLayout that always measures itself as a square. The side is the smaller of the two
 * sizes it is given, or the non-zero one when the other is zero. Both sizes are passed to the base
 * measure as exact sizes, so children are laid out inside that square. Center gives subclasses the
 * middle point in pixels.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using System;

namespace Syrovio.Xamarin.Core.Droid.Controls
{
    public class SquareLayout : RelativeLayout
    {
        #region ctors

        protected SquareLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public SquareLayout(Context context) : base(context)
        {
        }

        public SquareLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public SquareLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        #endregion

        protected PointF Center
        {
            // Integer division happens before the PointF is built, so a width of 101 gives an x of
            // 50, not 50.5.
            get { return new PointF(Width / 2, Height / 2); }
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var width = MeasureSpec.GetSize(widthMeasureSpec);
            var height = MeasureSpec.GetSize(heightMeasureSpec);
            // The sizes are read from the specs whatever their mode. When both are zero, there is
            // nothing to square, so default measuring is used.
            if (height == 0 && width == 0)
            {
                base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
                return;
            }
            // A missing side copies the other one. For example, a width of 300 and a height of 0
            // become 300 by 300.
            if (height == 0)
            {
                height = width;
            }
            else if (width == 0)
            {
                width = height;
            }

            // The larger side is cut down to the smaller one. For example, 400 by 300 becomes 300
            // by 300.
            if (width > height)
            {
                width = height;
            }
            else
            {
                height = width;
            }

            var widthSpec = MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly);
            var heightSpec = MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly);
            base.OnMeasure(widthSpec, heightSpec);
        }
    }
}
