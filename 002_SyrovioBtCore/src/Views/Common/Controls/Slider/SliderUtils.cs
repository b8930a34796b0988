/*
 * Math helpers for round sliders: angle conversion, the touch angle around a center, hit testing
 * by distance, and clamping a value into range.
 */
using System;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Views.Common.Controls.Slider
{
	/// <summary>
	/// Utility methods for slider control
	/// </summary>
	public static class SliderUtils
	{
		public static double ConvertToDegrees(double val)
		{
			return val * (180 / Math.PI);
		}

		public static double ConvertToRadians(double rad)
		{
			return rad * Math.PI / 180;
		}

		/// <summary>
		/// Y grows downward on screen, so Atan2 angles rise clockwise, and negating X mirrors them.
		/// Negative results wrap into 0–360. A touch 10 below center gives 90°, or 0° when
		/// relativeToCenter is set.
		/// </summary>
		public static double GetTouchDegrees(Point pos, Point cPos, bool clockWise = true, bool relativeToCenter = false)
		{
			var val = pos.X - cPos.X;

			var val2 = pos.Y - cPos.Y;

			val = clockWise ? val : -val;

			var radians = Math.Atan2(val2, val);

			var degRes = ConvertToDegrees(relativeToCenter ? radians - (Math.PI / 2) : radians);

			if (degRes < 0)
			{
				degRes = 360 + degRes;
			}

			return degRes;
		}

		public static ControlAreas GetAreaInPosition(Point point, Point controlCenterPosition, double controlRadix, bool hasSlider, bool hasButton)
		{
			var touchDistanceFromCenter = point.Distance(controlCenterPosition);

			// The button is checked first, so the inner half of the radius wins over the slider
			// ring.
			if (hasButton && touchDistanceFromCenter <= controlRadix * 0.5)
			{
				return ControlAreas.MiddleButton;
			}
			else if (hasSlider && touchDistanceFromCenter <= controlRadix)
			{
				return ControlAreas.Slider;
			}
			return ControlAreas.OutOfControl;
		}

		public static double NormalizeValue(double value, double minValue, double maxValue, bool acceptOff = true)
		{
			if (value < minValue)
			{
				// A value below min snaps to 0 when it is nearer 0 than min: with min 10, a value
				// of 4 gives 0 and a value of 6 gives 10.
				value = acceptOff && value < (minValue - value) ? 0 : minValue;
			}
			if (value > maxValue)
			{
				value = maxValue;
			}

			return value;
		}
	}
}
