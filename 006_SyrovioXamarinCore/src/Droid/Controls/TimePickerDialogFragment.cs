/*
 * A dialog fragment that wraps the custom TimePicker in an AlertDialog and returns the answer as a
 * Task of (accepted, TimeSpan). ShowAsync builds a retained fragment holding the starting time,
 * the minimum seconds and the "∞" option. InternalShowAsync creates the task source and then shows
 * the fragment. CreateView passes these settings to the picker, and TimeChanged keeps the title up
 * to date. OK completes the task with the picker's CurrentTime. Cancel, Dismiss and OnCancel
 * complete it with (false, TimeSpan.Zero), and only the first completion counts.
 */
using System;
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
using Object = Java.Lang.Object;
using Syrovio.Xamarin.Core.Resources;
using System.Threading.Tasks;

namespace Syrovio.Xamarin.Core.Droid.Controls
{
    public class TimePickerDialogFragment : AppCompatDialogFragment
    {
        private readonly TimeSpan _time;
        private readonly int _minValueInSeconds;
        private readonly bool _withInfinity;

        public TimePickerDialogFragment()
        {
        }

        public TimePickerDialogFragment(TimeSpan initialTime, int minValueInSeconds, bool withInfinity)
        {
            _time = initialTime;
            _minValueInSeconds = minValueInSeconds;
            _withInfinity = withInfinity;
            // The retained fragment keeps its fields and its task source across configuration
            // changes. The parameterless constructor leaves these at their defaults and does not
            // retain.
            RetainInstance = true;
        }

        private TaskCompletionSource<Tuple<bool, TimeSpan>> _taskCompletionSource;

        public TimePicker TimePicker { get; set; }

        #region Overrides

        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new AlertDialog.Builder(Activity)
                .SetView(CreateView())
                .SetPositiveButton(AppResources.Ok, (sender, args) =>
                {
                    // The accepted time is set before Dismiss, so the (false, Zero) that Dismiss
                    // sets afterwards is ignored.
                    _taskCompletionSource?.TrySetResult(Tuple.Create(true, TimePicker.CurrentTime));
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
            var view = Activity.LayoutInflater.Inflate(Resource.Layout.TimePickerDialog, null);

            TimePicker = view.FindViewById<TimePicker>(Resource.Id.timePicker);
            // The minimum seconds and the "∞" option are set before CurrentTime. That way the time
            // is applied against the final seconds bound and the final hour range.
            TimePicker.MinValueInSeconds = _minValueInSeconds;
            TimePicker.WithInfinity = _withInfinity;
            TimePicker.CurrentTime = _time;
            TimePicker.TimeChanged += TimePicker_TimeChanged;

            return view;
        }

        private void TimePicker_TimeChanged(object sender, EventArgs e)
        {
            Dialog.SetTitle(GetTitle());
        }

        private string GetTitle()
        {
            // The title shows the hours unpadded and the minutes and seconds as two digits. For
            // example, 1 hour 5 minutes 9 seconds gives "Time: 1:05:09".
            return TimePicker.IsInfinity
                ? "Time: ∞"
                : string.Format("Time: {0}:{1:D2}:{2:D2}", TimePicker.CurrentTime.Hours, TimePicker.CurrentTime.Minutes,
                    TimePicker.CurrentTime.Seconds);
        }

        public override void Dismiss()
        {
            TimePicker.TimeChanged -= TimePicker_TimeChanged;
            base.Dismiss();
            _taskCompletionSource?.TrySetResult(Tuple.Create(false, TimeSpan.Zero));
        }

        public override void OnDestroyView()
        {
            // A retained fragment's dialog has its dismiss message cleared. This stops the
            // platform from dismissing the dialog when its view is destroyed, such as on a
            // configuration change.
            if (Dialog != null && RetainInstance)
            {
                Dialog.SetDismissMessage(null);
            }
            base.OnDestroyView();
        }

        public override void OnCancel(IDialogInterface dialog)
        {
            TimePicker.TimeChanged -= TimePicker_TimeChanged;
            base.OnCancel(dialog);
            _taskCompletionSource?.TrySetResult(Tuple.Create(false, TimeSpan.Zero));
        }
        
        #endregion

        private Task<Tuple<bool, TimeSpan>> InternalShowAsync(FragmentManager fragmentManager)
        {
            _taskCompletionSource = new TaskCompletionSource<Tuple<bool, TimeSpan>>();
            // The task source has to be in place before Show, because the button handlers complete
            // it.
            Show(fragmentManager, "dialog_picker");

            return _taskCompletionSource.Task;
        }

        public static Task<Tuple<bool, TimeSpan>> ShowAsync(FragmentManager fragmentManager, TimeSpan initialSpan, int minValueInSeconds, bool withInfinity)
        {
            var fragment = new TimePickerDialogFragment(initialSpan, minValueInSeconds, withInfinity);
            return fragment.InternalShowAsync(fragmentManager);
        }
    }
}
