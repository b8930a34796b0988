/*
 * Extension helpers for a NumberPicker: one replaces the selection divider drawable through Java
 * reflection on a private framework field, the other makes plain EditText children unfocusable so
 * the value can't be typed.
 */
using Android.Views;
using Android.Widget;
using Java.Lang.Reflect;
using Xamarin.Forms.Platform.Android;

namespace Syrovio.Bt.Core.Droid.Controls
{
	public static class ControlUtils
	{
		public static void SetDividerColor(this NumberPicker picker)
		{
			try
			{
				Android.Graphics.Drawables.ColorDrawable div =
					new Android.Graphics.Drawables.ColorDrawable(Styles.DividerColor.ToAndroid());
				 
				Field pickerFields = picker.Class.GetDeclaredField("mSelectionDivider");
				pickerFields.Accessible = true;
				pickerFields.Set(picker, div);
			}
			catch (Java.Lang.Exception e)
			{
				e.PrintStackTrace();
			}
		}

		public static void SetNumberPickerEditTextDisabled(this NumberPicker picker)
		{
			for (var i = 0; i < picker.ChildCount; i++)
			{
				var child = picker.GetChildAt(i);
				// Exact type match, so subclasses of EditText are skipped.
				if (child.GetType() == typeof(EditText))
				{
					((EditText)child).Focusable = false;
				}
			}
		}
	}
}
