/*
 * Holds methods whose bodies only reference Android widget members, collection and property change
 * events, commands and several MvvmCross types, so that a linker that strips unreferenced code
 * keeps them. Each Include takes an instance and touches an event, a property getter and setter,
 * or a constructor. The lambdas and assignments exist only to create those references, and no
 * method returns or stores anything.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Input;
using Android.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Syrovio.BT.Control.Droid
{
    /// <summary>
    /// This class is never actually executed, but when Xamarin linking is enabled it does how to ensure types and properties
    /// are preserved in the deployed app
    /// </summary>
    public class LinkerPleaseInclude
    {
        public void Include(Button button)
        {
            // Reading Text and assigning it back references both of its accessors, and the handler
            // keeps the Click event's add method.
            button.Click += (s, e) => { button.Text = button.Text + ""; };
        }

        public void Include(CheckBox checkBox)
        {
            // Toggling Checked inside the handler references its getter and setter along with
            // CheckedChange.
            checkBox.CheckedChange += (sender, args) => { checkBox.Checked = !checkBox.Checked; };
        }

        public void Include(Switch @switch)
        {
            @switch.CheckedChange += (sender, args) => { @switch.Checked = !@switch.Checked; };
        }

        public void Include(View view)
        {
            view.Click += (s, e) => { view.ContentDescription = view.ContentDescription + ""; };
        }

        public void Include(TextView text)
        {
            text.TextChanged += (sender, args) => { text.Text = text.Text + ""; };
            // Hint is touched outside any handler, so its getter and setter are referenced
            // directly.
            text.Hint = text.Hint + "";
        }

        public void Include(CheckedTextView text)
        {
            text.TextChanged += (sender, args) => { text.Text = text.Text + ""; };
            text.Hint = text.Hint + "";
        }

        public void Include(CompoundButton cb)
        {
            cb.CheckedChange += (sender, args) => { cb.Checked = !cb.Checked; };
        }

        public void Include(SeekBar sb)
        {
            // Adding one to Progress references both of its accessors.
            sb.ProgressChanged += (sender, args) => { sb.Progress = sb.Progress + 1; };
        }

        public void Include(RadioGroup radioGroup)
        {
            radioGroup.CheckedChange += (sender, args) => { radioGroup.Check(args.CheckedId); };
        }

        public void Include(RadioButton radioButton)
        {
            radioButton.CheckedChange += (sender, args) => { radioButton.Checked = args.IsChecked; };
        }

        public void Include(RatingBar ratingBar)
        {
            ratingBar.RatingBarChange += (sender, args) => { ratingBar.Rating = 0.0f + ratingBar.Rating; };
        }

        public void Include(Activity act)
        {
            act.Title = act.Title + "";
        }

        public void Include(INotifyCollectionChanged changed)
        {
            // Concatenating every argument property keeps their getters, and the discard avoids an
            // unused local.
            changed.CollectionChanged +=
                (s, e) => { _ = "" + e.Action + e.NewItems + e.NewStartingIndex + e.OldItems + e.OldStartingIndex; };
        }

        public void Include(ICommand command)
        {
            command.CanExecuteChanged += (s, e) =>
            {
                // Calling CanExecute before Execute references both methods of ICommand.
                if (command.CanExecute(null))
                    command.Execute(null);
            };
        }

        public void Include(INotifyPropertyChanged changed)
        {
            changed.PropertyChanged += (sender, e) => { var s = e.PropertyName; };
        }

        public void Include(MvxPropertyInjector injector)
        {
            // Assigning a new instance to the parameter references the parameterless constructor.
            injector = new MvxPropertyInjector();
        }

        public void Include(MvxTaskBasedBindingContext context)
        {
            // Both an existing context's Dispose and the parameterless constructor are referenced.
            context.Dispose();
            (new MvxTaskBasedBindingContext()).Dispose();
        }

        public void Include(MvxNavigationService service, IMvxViewModelLoader loader)
        {
            // The null first argument is passed only to name this two-argument constructor.
            service = new MvxNavigationService(null, loader);
        }
    }
}
