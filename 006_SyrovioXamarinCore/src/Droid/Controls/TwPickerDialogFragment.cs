/*
 * A dialog fragment for choosing a value between a minimum and a maximum in fixed steps, shown as
 * "{value} K" labels. The NumberPicker works with step indices starting at 0, and CreateView
 * converts between indices and values. ShowAsync builds the fragment, and InternalShowAsync
 * creates the task source before showing it. OK completes the task with true. Cancel, Dismiss and
 * OnCancel complete it with (false, 0), and the first completion wins. The title follows the
 * selection through ValueChanged.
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
using DialogFragment = Android.Support.V4.App.DialogFragment;
using AlertDialog = Android.Support.V7.App.AlertDialog;
using FragmentManager = Android.Support.V4.App.FragmentManager;
using Syrovio.Xamarin.Core.Resources;
using System.Threading.Tasks;

namespace Syrovio.Xamarin.Core.Droid.Controls
{
    public class TwPickerDialogFragment : AppCompatDialogFragment
    {
        public NumberPicker TwPicker { get; private set; }

        private readonly int _maxValue;
        private readonly int _minValue;
        private readonly int _step;
        private int _twValue;

        private TaskCompletionSource<Tuple<bool, int>> _taskCompletionSource;

        public TwPickerDialogFragment()
        {
            // The parameterless constructor uses the default range of 2400 to 7000 in steps of 50,
            // with a starting value of 0.
            _minValue = 2400;
            _maxValue = 7000;
            _step = 50;
        }

        public TwPickerDialogFragment(int twValue, int minValue = 2400, int maxValue = 7000, int step = 50)
        {
            _step = step;
            _twValue = twValue;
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
                    _taskCompletionSource?.TrySetResult(Tuple.Create(true, TwPicker.Value));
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
            var view = Activity.LayoutInflater.Inflate(Resource.Layout.TwPickerDialog, null);

            TwPicker = view.FindViewById<NumberPicker>(Resource.Id.twPicker);
            TwPicker.SetDividerColor();
            TwPicker.SetNumberPickerEditTextDisabed();

            // This is the highest step index. With the defaults, (7000 - 2400) / 50 = 92, so there
            // are indices 0 to 92. If the span is not a whole number of steps, the top label falls
            // below the maximum. A step of 0 throws DivideByZeroException.
            var maxStepValue = (_maxValue - _minValue) / _step;
            TwPicker.MinValue = 0;
            TwPicker.MaxValue = maxStepValue;

            var formatterValues = new List<string>();
            for (var i = 0; i <= maxStepValue; i++)
            {
                // The label for index i is min + i * step. For example, index 2 shows "2500 K".
                formatterValues.Add(string.Format("{0} K", _minValue + i * _step));
            }

            TwPicker.SetDisplayedValues(formatterValues.ToArray());

            // A starting value above the top label is clamped to it. With the defaults, the top is
            // 92 * 50 + 2400 = 7000. Values below the minimum are not adjusted here.
            if (_twValue > TwPicker.MaxValue * _step + _minValue)
            {
                _twValue = TwPicker.MaxValue * _step + _minValue;
            }
            // The value is turned into an index with integer division, so it rounds down. For
            // example, 2475 gives (75) / 50 = 1, which is the 2450 entry.
            TwPicker.Value = (_twValue - _minValue) / _step;
            TwPicker.ValueChanged += TwPicker_ValueChanged;
          
            return view;
        }

        private void TwPicker_ValueChanged(object sender, EventArgs e)
        {
            // The index is turned back into a value for the title. For example, index 3 gives
            // 2550.
            _twValue = TwPicker.Value*_step + _minValue;
            Dialog.SetTitle(GetTitle());
        }

        private string GetTitle()
        {
            return string.Format("{0} K", _twValue);
        }

        public override void Dismiss()
        {
            TwPicker.ValueChanged -= TwPicker_ValueChanged;
            base.Dismiss();
            // This reports a cancel unless OK has already completed the task.
            _taskCompletionSource?.TrySetResult(Tuple.Create(false, 0));
        }

        public override void OnCancel(IDialogInterface dialog)
        {
            TwPicker.ValueChanged -= TwPicker_ValueChanged;
            base.OnCancel(dialog);
            _taskCompletionSource?.TrySetResult(Tuple.Create(false, 0));
        }

        #endregion

        private Task<Tuple<bool, int>> InternalShowAsync(FragmentManager fragmentManager)
        {
            _taskCompletionSource = new TaskCompletionSource<Tuple<bool, int>>();
            // The task source has to exist before Show, because the button handlers complete it.
            Show(fragmentManager, "dialog_tw_picker");

            return _taskCompletionSource.Task;
        }

        public static Task<Tuple<bool, int>> ShowAsync(FragmentManager fragmentManager, int initialTw, int minValue = 2400, int maxValue = 7000, int step = 50)
        {
            var fragment = new TwPickerDialogFragment(initialTw, minValue, maxValue, step);
            return fragment.InternalShowAsync(fragmentManager);
        }
    }
}
