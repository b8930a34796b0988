/*
 * RelativeLayout that measures itself as a square sized by the smaller side the parent offers. A
 * zero side is filled from the other, both are cut to the smaller, and the base layout is measured
 * with exact specs of that size; when both sides are zero it measures normally.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Runtime;
using Android.Widget;

namespace Syrovio.Bt.Core.Droid.Controls
{
    public class SquareLayout: RelativeLayout
    {
        protected SquareLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public SquareLayout(Context context): base(context) { }

        public SquareLayout(Context context, IAttributeSet attrs): base(context, attrs) { }

        public SquareLayout(Context context, IAttributeSet attrs, int defStyle): base(context, attrs, defStyle) { }

        /// <summary>
        /// Integer division happens before conversion to float, so an odd width of 101 gives an x
        /// of 50.
        /// </summary>
        protected PointF Center => new PointF(Width / 2, Height / 2);

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var width = MeasureSpec.GetSize(widthMeasureSpec);
            var height = MeasureSpec.GetSize(heightMeasureSpec);

            // If both measurements are 0 -> measure normally
            if (height == 0 && width == 0)
            {
                base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
                return;
            }

            if (height == 0)
            {
                // if height is unknown -> set it to width
                height = width;
            }
            else if (width == 0)
            {
                // if width is unknown -> set it to height
                width = height;
            }

            // For example 300 by 200 becomes 200 by 200, and 0 by 150 first becomes 150 by 150.
            if (width > height)
            {
                // set both to height
                width = height;
            }
            else
            {
                // set both to width
                height = width;
            }

            base.OnMeasure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly),
                MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly));
        }
    }
}
