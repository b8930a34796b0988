/*
 * Dialog fragment for choosing a value from a minimum to a maximum in fixed steps, labelled with a
 * " K" suffix. The NumberPicker runs over indexes 0 to count, and each index stands for min +
 * index * step; _twValue holds the converted value and drives the title. ShowAsync builds the
 * fragment and awaits a TaskCompletionSource. OK completes it with true and the picker value,
 * while Cancel, dismissal and cancellation complete it with (false, 0).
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
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Resources;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;

namespace Syrovio.Bt.Core.Droid.Controls
{
    public class TwPickerDialogFragment : AppCompatDialogFragment
    {
        private readonly int _maxValue;
        private readonly int _minValue;
        private readonly int _step;
        private int _twValue;
        private TaskCompletionSource<Tuple<bool, int>> _taskCompletionSource;

        /// <summary>
        /// Without arguments the defaults are 2400 to 7000 in steps of 50, and _twValue stays 0.
        /// </summary>
        public TwPickerDialogFragment() : base()
        {
            this._minValue = 2400;
            this._maxValue = 7000;
            this._step = 50;
        }

        public TwPickerDialogFragment(int twValue, int minValue = 2400, int maxValue = 7000, int step = 50) : base()
        {
            this._step = step;
            this._twValue = twValue;
            this._minValue =minValue;
            this._maxValue = maxValue;
        }

        public NumberPicker TwPicker { get; private set; }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new AndroidX.AppCompat.App.AlertDialog.Builder(this.Activity).SetView(CreateView())
                .SetPositiveButton(AppResources.Ok, (sender, args) =>
                    {
                        // This is the picker's index, not the converted value: with the defaults,
                        // index 3 stands for 2550. It is set before Dismiss, whose (false, 0) is
                        // then ignored.
                        this._taskCompletionSource?.TrySetResult(new Tuple<bool, int>(true, this.TwPicker.Value));
                        this.Dismiss();
                    })
                .SetNegativeButton(AppResources.Cancel, (s, args) => { this.Dismiss(); })
                .SetTitle(this.GetTitle())
                .Create();
        }

        public View CreateView()
        {
            View view = this.Activity.LayoutInflater.Inflate(Resource.Layout.TwPickerDialog, null);
            this.TwPicker = (NumberPicker) view.FindViewById(Resource.Id.twPicker);
            this.TwPicker.SetDividerColor();
            this.TwPicker.SetNumberPickerEditTextDisabled();
            // Integer division: the defaults give (7000 - 2400) / 50 = 92, so 93 labels from 2400
            // to 7000; a range that is not a multiple of the step stops below the maximum.
            int count = (this._maxValue - this._minValue) / this._step;
            this.TwPicker.MinValue = 0;
            this.TwPicker.MaxValue = count;
            List<string> values = new List<string>();
            for (int i = 0; i <= count; i++)
            {
                values.Add(string.Format("{0} K", this._minValue + i * this._step));
            }

            this.TwPicker.SetDisplayedValues(values.ToArray());
            // Values above the highest label are clamped to it, for example 8000 becomes 7000 and
            // index 92.
            if (this._twValue > this.TwPicker.MaxValue * this._step + this._minValue)
            {
                this._twValue = this.TwPicker.MaxValue * this._step + this._minValue;
            }

            // Integer division rounds toward zero, so 2475 selects index 1, shown as 2450.
            this.TwPicker.Value = (this._twValue - this._minValue) / this._step;
            this.TwPicker.ValueChanged += TwPicker_ValueChanged;
            return view;
        }

        private void TwPicker_ValueChanged(object sender, EventArgs e)
        {
            // Inverse mapping, for example index 2 gives 2400 + 2 * 50 = 2500.
            this._twValue = this.TwPicker.Value * this._step + this._minValue;
            this.Dialog.SetTitle(this.GetTitle());
        }

        private string GetTitle()
        {
            // Before any change this is the initial value, only clamped from above, so it can
            // differ from the selected label, such as 2475 against 2450.
            return string.Format("{0} K", this._twValue);
        }

        public override void Dismiss()
        {
            this.TwPicker.ValueChanged -= TwPicker_ValueChanged;
            base.Dismiss();
            this._taskCompletionSource?.TrySetResult(new Tuple<bool, int>(false, 0));
        }

        public override void OnCancel(IDialogInterface dialog)
        {
            this.TwPicker.ValueChanged -= TwPicker_ValueChanged;
            base.OnCancel(dialog);
            this._taskCompletionSource?.TrySetResult(new Tuple<bool, int>(false, 0));
        }

        private Task<Tuple<bool, int>> InternalShowAsync(FragmentManager fragmentManager)
        {
            this._taskCompletionSource = new TaskCompletionSource<Tuple<bool, int>>();
            this.Show(fragmentManager, "dialog_tw_picker");
            return this._taskCompletionSource.Task;
        }

        public static Task<Tuple<bool, int>> ShowAsync(
            FragmentManager fragmentManager, int initialTw, int minValue = 2400, int maxValue = 7000, int step = 50)
        {
            var fragment = new TwPickerDialogFragment(initialTw, minValue, maxValue, step);
            return fragment.InternalShowAsync(fragmentManager);
        }
    }
}
