/*
 * Extension methods that restyle an Android NumberPicker. SetDividerColor reads the picker's
 * private selection-divider field through Java reflection and swaps in a drawable of the shared
 * divider color. SetNumberPickerEditTextDisabed stops the picker's text box from taking focus, so
 * a value can only be scrolled to and not typed.
 */
using Android.Graphics.Drawables;
using Android.Widget;
using Xamarin.Forms.Platform.Android;
using Android.Runtime;
using Android.Graphics;

namespace Syrovio.Xamarin.Core.Droid.Controls
{
    public static class ControlUtils
    {
        public static void SetDividerColor(this NumberPicker picker)
        {
            try
            {
                var divider = new ColorDrawable(Styles.DividerColor.ToAndroid());
                // The field is looked up by its private name. If it cannot be found or set, the
                // Java exception is caught and printed, and the picker keeps its default divider.
                var dividerField = picker.Class.GetDeclaredField("mSelectionDivider");
                dividerField.Accessible = true;
                dividerField.Set(picker, divider);
            }
            catch (Java.Lang.Exception ex)
            {
                ex.PrintStackTrace();
            }
        }

        public static void SetNumberPickerEditTextDisabed(this NumberPicker picker)
        {
            for (int i = 0; i < picker.ChildCount; i++)
            {
                var child = picker.GetChildAt(i);
                // This is an exact type match, so only children whose managed type is EditText
                // itself are changed, not subclasses of it.
                if (child.GetType() == typeof(EditText))
                    ((EditText)child).Focusable = false;
            }
        }
     }
}
