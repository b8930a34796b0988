/*
 * A dialog fragment that asks for a percentage on a NumberPicker and hands the answer back as an
 * awaitable Task. ShowAsync builds the fragment with its range, and InternalShowAsync creates the
 * TaskCompletionSource before showing it. OnCreateDialog then builds an AlertDialog around
 * CreateView. OK completes the task with (true, picker value), while Cancel, Dismiss and OnCancel
 * complete it with (false, 0). Results are set with TrySetResult, so whichever completes first
 * wins. The dialog title follows the current value through the picker's ValueChanged handler.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using AlertDialog = Android.Support.V7.App.AlertDialog;
using FragmentManager = Android.Support.V4.App.FragmentManager;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Droid.Controls;
using System.Threading.Tasks;

namespace Syrovio.Xamarin.Core.Droid.Controls
{
    public class PercentPickerDialogFragment : AppCompatDialogFragment
    {
        public NumberPicker PercentPicker { get; private set; }

        private readonly int _maxValue;
        private readonly int _minValue;
        private int _percent;

        /// <summary>
        /// This is only assigned in InternalShowAsync. A fragment shown any other way leaves it
        /// null, and the null-conditional calls then skip completing the task.
        /// </summary>
        private TaskCompletionSource<Tuple<bool, int>> _taskCompletionSource;

        /// <summary>
        /// The parameterless constructor uses the range 0 to 100 and a starting percent of 0. No
        /// task source is set up here.
        /// </summary>
        public PercentPickerDialogFragment()
        {
            _minValue = 0;
            _maxValue = 100;
        }

        public PercentPickerDialogFragment(int percent, int minValue = 0, int maxValue = 100)
        {
            _percent = percent;
            _minValue = minValue;
            _maxValue = maxValue;
        }

        #region Overrides

        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new AlertDialog.Builder(Activity)
                .SetView(CreateView())
                .SetPositiveButton(AppResources.Ok, (sender, args) =>
                {
                    // The accepted result is set before Dismiss runs. The (false, 0) that Dismiss
                    // tries to set afterwards is therefore ignored.
                    _taskCompletionSource?.TrySetResult(Tuple.Create(true, PercentPicker.Value));
                    Dismiss();
                })
                .SetNegativeButton(AppResources.Cancel, (s, args) =>
                {
                    Dismiss();
                })
                .SetTitle(GetTitle())
                .Create();
        }

        public View CreateView()
        {
            // The view is inflated with no parent, because the AlertDialog builder hosts it
            // through SetView.
            var view = Activity.LayoutInflater.Inflate(Resource.Layout.PercentPickerDialog, null);

            PercentPicker = view.FindViewById<NumberPicker>(Resource.Id.percentPicker);
            PercentPicker.SetDividerColor();
            PercentPicker.SetNumberPickerEditTextDisabed();

            PercentPicker.MinValue = _minValue;
            PercentPicker.MaxValue = _maxValue;

            var formatterValues = new List<string>();
            // One label is built for each value from min to max inclusive, so the labels line up
            // with the picker's range. For example, 0 to 100 gives 101 labels, from "0 %" to "100
            // %".
            for (int i = _minValue; i <= _maxValue; i++)
            {
                formatterValues.Add(string.Format("{0} %", i));
            }
            PercentPicker.SetDisplayedValues(formatterValues.ToArray());

            // A starting percent above the maximum is not clamped to the maximum. It is replaced
            // by whatever Value the picker holds at this point.
            if (_percent > PercentPicker.MaxValue)
            {
                _percent = PercentPicker.Value;
            }
            PercentPicker.Value = _percent;
            PercentPicker.ValueChanged += PercentPicker_ValueChanged;

            return view;
        }

        private void PercentPicker_ValueChanged(object sender, EventArgs e)
        {
            _percent = PercentPicker.Value;
            // This keeps the title in step with the scrolled value, for example "45 %".
            Dialog.SetTitle(GetTitle());
        }

        private string GetTitle()
        {
            return string.Format("{0} %", _percent);
        }

        public override void Dismiss()
        {
            // The handler is detached before the base dismissal, so no title update reaches a
            // dialog that is going away.
            PercentPicker.ValueChanged -= PercentPicker_ValueChanged;
            base.Dismiss();
            // This reports a cancel only when OK has not already completed the task.
            _taskCompletionSource?.TrySetResult(Tuple.Create(false, 0));
        }

        /// <summary>
        /// This is reached when the dialog is cancelled without pressing a button, and the task is
        /// completed with (false, 0).
        /// </summary>
        public override void OnCancel(IDialogInterface dialog)
        {
            PercentPicker.ValueChanged -= PercentPicker_ValueChanged;
            base.OnCancel(dialog);
            _taskCompletionSource?.TrySetResult(Tuple.Create(false, 0));
        }

        #endregion

        private Task<Tuple<bool, int>> InternalShowAsync(FragmentManager fragmentManager)
        {
            _taskCompletionSource = new TaskCompletionSource<Tuple<bool, int>>();
            // The task source must exist before Show, because the button handlers complete it.
            Show(fragmentManager, "dialog_percent_picker");

            return _taskCompletionSource.Task;
        }

        /// <summary>
        /// This is the entry point for callers. The awaited tuple holds whether OK was pressed and
        /// the chosen percent.
        /// </summary>
        public static Task<Tuple<bool, int>> ShowAsync(FragmentManager fragmentManager, int initialPercent, int minValue = 0, int maxValue = 100)
        {
            var fragment = new PercentPickerDialogFragment(initialPercent, minValue, maxValue);
            return fragment.InternalShowAsync(fragmentManager);
        }
    }
}
