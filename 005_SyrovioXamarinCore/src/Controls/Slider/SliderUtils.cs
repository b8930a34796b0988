/*
 * Static helpers for round sliders that turn a touch point into an angle, choose the touched zone
 * by distance from the center, and clamp values.
 */
using System;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Controls.Slider
{
	public static class SliderUtils
	{
		public static double ConvertToDegrees(double val)
		{
			return val * 180 / Math.PI;
		}

		public static double ConvertToRadians(double rad)
		{
			return (Math.PI / 180) * rad;
		}

		/// <summary>
		/// Gives 0 to 360 degrees. A touch at (0,10) from the center gives atan2 of 90 degrees, or
		/// 0 with relativeToCenter. A touch at (0,-10) gives -90, which wraps to 270.
		/// </summary>
		public static double GetTouchDegrees(Point pos, Point cPos, bool clockWise = true, bool relativeToCenter = false)
		{
			var X = pos.X - cPos.X;
			var Y = pos.Y - cPos.Y;
			X = clockWise ? X : -X;
			var rads = Math.Atan2(Y, X);
			var deg = ConvertToDegrees(relativeToCenter ? rads - Math.PI / 2 : rads);

			if (deg < 0)
			{
				deg = 360 + deg;
			}
			return deg;
		}

		public static ControlAreas GetAreaInPosition(Point point, Point controlCenterPosition, double controlRadix, bool hasSlider, bool hasButton)
		{
			var distance = point.Distance(controlCenterPosition);

			// The inner half of the radius is checked first, so the button wins over the slider.
			if (hasButton && distance <= controlRadix * 0.5)
			{
				return ControlAreas.MiddleButton;
			}

			if (hasSlider && distance <= controlRadix)
			{
				return ControlAreas.Slider;
			}

			return ControlAreas.OutOfControl;
		}

		public static double NormalizeValue(double value, double minValue, double maxValue, bool acceptOff = true)
		{
			if (value < minValue)
			{
				// The test holds when value is below half of minValue. With min 10, 4 becomes 0
				// (off) and 6 becomes 10.
				value = (acceptOff && value < minValue - value) ? 0 : minValue;
			}

			if (value > maxValue)
			{
				value = maxValue;
			}

			return value;
		}
	}
}
