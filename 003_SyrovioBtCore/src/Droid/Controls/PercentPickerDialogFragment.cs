/*
 * Dialog fragment that lets the user pick a whole percent between a minimum and maximum on a
 * NumberPicker, optionally labelling the minimum as disabled. ShowAsync builds the fragment, and
 * InternalShowAsync creates a TaskCompletionSource before showing it, so callers await a
 * (confirmed, value) tuple. OK completes it with true and the picker value; Cancel, dismissal and
 * cancellation complete it with (false, 0). The title follows the selection through the
 * ValueChanged handler, which is unhooked again in Dismiss and OnCancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using Syrovio.Bt.Core.Resources;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;

namespace Syrovio.Bt.Core.Droid.Controls
{
    public class PercentPickerDialogFragment : AppCompatDialogFragment
    {
        private readonly int _maxValue;
        private readonly int _minValue;
        private readonly bool _isMinValueShownAsDisabled;
        private int _percent;
        /// <summary>
        /// Created only by InternalShowAsync; the null-conditional calls let the fragment run
        /// without a waiting caller.
        /// </summary>
        private TaskCompletionSource<Tuple<bool, int>> _taskCompletionSource;

        public PercentPickerDialogFragment() : base()
        {
            // Without arguments the range is 0 to 100 and _percent stays 0.
            this._minValue = 0;
            this._maxValue = 100;
            this._isMinValueShownAsDisabled = false;
        }

        public PercentPickerDialogFragment(int percent, int minValue = 0, int maxValue = 100, bool isMinValueShownAsDisabled = false) : base()
        {
            this._percent = percent;
            this._isMinValueShownAsDisabled = isMinValueShownAsDisabled;
            this._minValue = minValue;
            this._maxValue = maxValue;
        }

        public NumberPicker PercentPicker { get; private set; }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new AndroidX.AppCompat.App.AlertDialog.Builder(Activity).SetView(CreateView())
                .SetPositiveButton(AppResources.Ok, (sender, args) =>
                {
                    // The true result is set before Dismiss, whose own TrySetResult of (false, 0)
                    // is then ignored.
                    _taskCompletionSource?.TrySetResult(new Tuple<bool, int>(true, PercentPicker.Value));
                    Dismiss();
                })
                .SetNegativeButton(AppResources.Cancel, (s, args) => { Dismiss(); })
                .SetTitle(GetTitle())
                .Create();
        }

        public View CreateView()
        {
            View view = Activity.LayoutInflater.Inflate(Resource.Layout.PercentPickerDialog, null);
            PercentPicker = (NumberPicker) view.FindViewById(Resource.Id.percentPicker);
            PercentPicker.SetDividerColor();
            PercentPicker.SetNumberPickerEditTextDisabled();
            PercentPicker.MinValue = this._minValue;
            PercentPicker.MaxValue = this._maxValue;
            List<string> values = new List<string>();
            // One label per picker value, as SetDisplayedValues needs: the default 0 to 100 gives
            // 101 labels from "0 %" to "100 %", with the first replaced by the disabled text when
            // that flag is set.
            for (int i = this._minValue; i <= this._maxValue; i++)
            {
                if (i == this._minValue && this._isMinValueShownAsDisabled)
                {
                    values.Add(AppResources.PercentPickerDisabled);
                }
                else
                {
                    values.Add(string.Format("{0} %", i));
                }
            }

            PercentPicker.SetDisplayedValues(values.ToArray());
            // A percent above the maximum falls back to the picker's current value rather than to
            // the maximum; values below the minimum are not adjusted here.
            if (this._percent > PercentPicker.MaxValue)
            {
                this._percent = PercentPicker.Value;
            }

            PercentPicker.Value = this._percent;
            PercentPicker.ValueChanged += PercentPicker_ValueChanged;
            return view;
        }

        private void PercentPicker_ValueChanged(object sender, EventArgs e)
        {
            this._percent = PercentPicker.Value;
            this.Dialog.SetTitle(this.GetTitle());
        }

        private string GetTitle()
        {
            // Matches the picker's first label, so title and wheel agree for the minimum.
            if (this._percent == this._minValue && this._isMinValueShownAsDisabled)
            {
                return AppResources.PercentPickerDisabled;
            }
            return string.Format("{0} %", this._percent);
        }

        public override void Dismiss()
        {
            PercentPicker.ValueChanged -= PercentPicker_ValueChanged;
            base.Dismiss();
            // Completes with (false, 0) unless OK already set a result.
            this._taskCompletionSource?.TrySetResult(new Tuple<bool, int>(false, 0));
        }

        public override void OnCancel(IDialogInterface dialog)
        {
            PercentPicker.ValueChanged -= PercentPicker_ValueChanged;
            base.OnCancel(dialog);
            // Same cancelled result when the dialog is cancelled instead of dismissed.
            this._taskCompletionSource?.TrySetResult(new Tuple<bool, int>(false, 0));
        }

        private Task<Tuple<bool, int>> InternalShowAsync(FragmentManager fragmentManager)
        {
            this._taskCompletionSource = new TaskCompletionSource<Tuple<bool, int>>();
            this.Show(fragmentManager, "dialog_percent_picker");
            // Returned at once; it completes only when the user confirms or closes the dialog.
            return this._taskCompletionSource.Task;
        }

        public static Task<Tuple<bool, int>> ShowAsync(FragmentManager fragmentManager, int initialPercent, int minValue = 0, int maxValue = 100, bool isMinValueShownAsDisabled = false)
        {
            var fragment = new PercentPickerDialogFragment(initialPercent, minValue, maxValue, isMinValueShownAsDisabled);
            return fragment.InternalShowAsync(fragmentManager);
        }
    }
}
