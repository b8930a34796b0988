/*
 * Declares the bindable state for a bar-style view: integer Min, Max, Default and Current, an
 * IsValid flag and an OnGestureFinished command, with a light grey background set in the
 * constructor. Every property is one-way and has no validation or change callback, and nothing
 * here clamps Current, reads the values, draws or invokes OnGestureFinished. Except for
 * OnGestureFinished, each CLR setter calls SetValue and then OnPropertyChanged again.
 */
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syrovio.T4TField.Maui.Controls
{
    public class TouchedBarLayout : View
    {
        public TouchedBarLayout()
        {
            // Six hex digits parse as an opaque RGB colour. A BackgroundColor set in XAML is
            // applied after the constructor and replaces it.
            this.BackgroundColor = Color.FromArgb("#eeeeee");
        }
        /// <summary>
        /// One-way, so a Current changed on the control is never pushed back to a bound source. The
        /// default is 0, which equals Min's default.
        /// </summary>
        public static readonly BindableProperty CurrentProperty =
           BindableProperty.Create("Current",
                                    typeof(int),
                                    typeof(TouchedBarLayout),
                                    defaultValue: 0,
                                    defaultBindingMode: BindingMode.OneWay,
                                    validateValue: null,
                                    propertyChanged: null);

       
        public static readonly BindableProperty MinProperty =
            BindableProperty.Create("Min",
                                     typeof(int),
                                     typeof(TouchedBarLayout),
                                     defaultValue: 0,
                                     defaultBindingMode: BindingMode.OneWay,
                                     validateValue: null,
                                     propertyChanged: null);

        /// <summary>
        /// With the defaults Min 0, Max 100 and Default 0, the range is 0..100. No code here keeps
        /// Min &lt;= Current &lt;= Max, so setting Current to 150 is stored as is.
        /// </summary>
        public static readonly BindableProperty MaxProperty =
            BindableProperty.Create("Max",
                                     typeof(int),
                                     typeof(TouchedBarLayout),
                                     defaultValue: 100,
                                     defaultBindingMode: BindingMode.OneWay,
                                     validateValue: null,
                                     propertyChanged: null);

        public static readonly BindableProperty DefaultProperty =
            BindableProperty.Create("Default",
                                     typeof(int),
                                     typeof(TouchedBarLayout),
                                     defaultValue: 0,
                                     defaultBindingMode: BindingMode.OneWay,
                                     validateValue: null,
                                     propertyChanged: null);

        /// <summary>
        /// The default is true; setting it false does nothing in this class.
        /// </summary>
        public static readonly BindableProperty IsValidProperty =
            BindableProperty.Create("IsValid",
                                     typeof(bool),
                                     typeof(TouchedBarLayout),
                                     defaultValue: true,
                                     defaultBindingMode: BindingMode.OneWay,
                                     validateValue: null,
                                     propertyChanged: null);

        /// <summary>
        /// Holds a command with a null default; this class never executes it, so whatever invokes
        /// it must handle null.
        /// </summary>
        public static readonly BindableProperty OnGestureFinishedProperty =
            BindableProperty.Create("OnGestureFinished",
                                     typeof(ICommand),
                                     typeof(TouchedBarLayout),
                                     defaultValue: null,
                                     defaultBindingMode: BindingMode.OneWay,
                                     validateValue: null,
                                     propertyChanged: null);

        public int Min
        {
            get
            {
                return (int)GetValue(MinProperty);
            }

            set
            {
                // SetValue already raises PropertyChanged when the value changes, so setting
                // through this property raises "Min" twice on a change and once when the value is
                // unchanged. Bindings that call SetValue directly skip the extra event. The same
                // holds for Max, Default, IsValid and Current.
                SetValue(MinProperty, value);
                this.OnPropertyChanged("Min");
            }
        }

        public int Max
        {
            get
            {
                return (int)GetValue(MaxProperty);
            }

            set
            {
                SetValue(MaxProperty, value);
                this.OnPropertyChanged("Max");
            }
        }

        public int Default
        {
            get
            {
                return (int)GetValue(DefaultProperty);
            }

            set
            {
                SetValue(DefaultProperty, value);
                this.OnPropertyChanged("Default");
            }
        }

        public bool IsValid
        {
            get
            {
                return (bool)GetValue(IsValidProperty);
            }

            set
            {
                SetValue(IsValidProperty, value);
                this.OnPropertyChanged("IsValid");
            }
        }


        public int Current
        {
            get
            {
                return (int)GetValue(CurrentProperty);
            }

            set
            {
                SetValue(CurrentProperty, value);
                this.OnPropertyChanged("Current");
            }
        }

        public ICommand OnGestureFinished
        {
            get
            {
                return (ICommand)GetValue(OnGestureFinishedProperty);
            }

            set
            {
                // Unlike the other setters, this one raises no extra PropertyChanged, so only the
                // SetValue notification occurs on a change.
                SetValue(OnGestureFinishedProperty, value);
            }
        }
    }



}
