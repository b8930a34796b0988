/*
 * Turns a StackLayout into a tappable button. The constructor hooks a tap recognizer onto the XAML
 * child Button, and each tap runs Exec, which forwards to the bindable ClickCommand only while
 * IsBtnEnabled is true. IsBtnEnabled and IsFeatureSelected are two-way bindable flags whose change
 * callbacks show or hide the DisabledBox and SelectedBox overlays. TextColor and TextControl pass
 * straight through to the Text label. InitializeComponent has to run first, because Button, Text
 * and both boxes come from it.
 */
using System;
using System.Windows.Input;
using Syrovio.T4TField.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.T4TField.Controls
{
    public partial class StackLayoutButton : StackLayout
    {
        public StackLayoutButton()
        {
            InitializeComponent();
            var tapGestureRecognizer = new TapGestureRecognizer();
            // The ExecuteCommand getter builds a new Command on every read, so this recognizer
            // keeps the one built here. Because Exec reads ClickCommand at tap time, a command
            // bound after construction still fires.
            tapGestureRecognizer.Command = ExecuteCommand;
            Button.GestureRecognizers.Add(tapGestureRecognizer);
        }

        /// <summary>
        /// The default is true, so the button acts until it is bound or set false. The callback
        /// runs only when the value actually changes. It casts BindingContext to
        /// ViewModels.ImageButton, so BindingContext must be null or of that type whenever this
        /// flag changes.
        /// </summary>
        public static readonly BindableProperty IsBtnEnabledProperty =
            BindableProperty.Create("IsBtnEnabled",
                                     typeof(bool),
                                     typeof(StackLayoutButton),
                                     defaultValue: true,
                                     defaultBindingMode: BindingMode.TwoWay,
                                     validateValue: null,
                                     propertyChanged: (bindable, value, newValue) =>
                                     {
                                         var s = (StackLayoutButton)bindable;
                                         var btvm = (ViewModels.ImageButton)s.BindingContext;
                                         // When enabled, the overlay is hidden and ForceLayout
                                         // requests a new layout pass; disabling only makes the
                                         // overlay visible.
                                         if ((bool)newValue)
                                         {
                                             s.DisabledBox.IsVisible = false;
                                             s.ForceLayout();
                                         }
                                         else
                                         {
                                             s.DisabledBox.IsVisible = true;
                                         }
                                     });
        /// <summary>
        /// Works the other way round from IsBtnEnabled: the default is false, true shows
        /// SelectedBox and forces layout, and false hides it. The same BindingContext cast rule
        /// applies.
        /// </summary>
        public static readonly BindableProperty IsFeatureSelectedProperty =
            BindableProperty.Create("IsFeatureSelected",
                                     typeof(bool),
                                     typeof(StackLayoutButton),
                                     defaultValue: false,
                                     defaultBindingMode: BindingMode.TwoWay,
                                     validateValue: null,
                                     propertyChanged: (bindable, value, newValue) =>
                                     {
                                         var s = (StackLayoutButton)bindable;
                                         var btvm = (ViewModels.ImageButton)s.BindingContext;
                                         if ((bool)newValue)
                                         {
                                             s.SelectedBox.IsVisible = true;
                                             s.ForceLayout();
                                         }
                                         else
                                         {
                                             s.SelectedBox.IsVisible = false;
                                         }
                                     });

        public bool IsFeatureSelected
        {
            get
            {
                return (bool)GetValue(IsFeatureSelectedProperty);
            }

            set
            {
                SetValue(IsFeatureSelectedProperty, value);
            }
        }
        /// <summary>
        /// Not a bindable property: it reads and writes the Text label's TextColor directly and
        /// raises no change notification.
        /// </summary>
        public Color TextColor
        {
            get
            {
                return this.Text.TextColor;
            }
            set
            {
                this.Text.TextColor = value;
            }
        }



        public bool IsBtnEnabled
        {
            get
            {
                return (bool)GetValue(IsBtnEnabledProperty);
            }

            set
            {
                SetValue(IsBtnEnabledProperty, value);
            }
        }



        /// <summary>
        /// The setter only reassigns the Text reference that TextColor and this getter use
        /// afterward.
        /// </summary>
        public Label TextControl
        {
            get
            {
                return this.Text;
            }
            set
            {
                this.Text = value;
            }
        }


        /// <summary>
        /// Ignores any bindable that is not a StackLayoutButton, since the attached property below
        /// can be set on other objects.
        /// </summary>
        static void OnCommandPropertyChanged(BindableObject bindable, ICommand oldValue, ICommand newValue)
        {
            var s = bindable as StackLayoutButton;
            if (s == null)
                return;
            s.OnCommandChanged();
        }

        void OnCommandChanged()
        {
            // Re-raises PropertyChanged under the name "ClickCommand" so listeners on this control
            // see the new command.
            this.OnPropertyChanged(ClickCommandPropertyName);
        }


        public const string ClickCommandPropertyName = "ClickCommand";

        /// <summary>
        /// Registered as an attached property with a null default. A change on any object is routed
        /// through OnCommandPropertyChanged, which acts only on StackLayoutButton instances.
        /// </summary>
        public static readonly BindableProperty ClickCommandProperty = BindableProperty.CreateAttached(ClickCommandPropertyName, typeof(ICommand), typeof(StackLayoutButton), null, BindingMode.Default, null, propertyChanged: (bindable, oldValue, newValue) =>
        {
            OnCommandPropertyChanged(bindable, (ICommand)oldValue, (ICommand)newValue);
        });

        public ICommand ClickCommand
        {
            get
            {
                ICommand command = (ICommand)base.GetValue(ClickCommandProperty);
                return command;
            }
            set
            {
                base.SetValue(ClickCommandProperty, value);
            }
        }

        /// <summary>
        /// Wraps Exec with no CanExecute, so the enabled check lives inside Exec and not in the
        /// command's state.
        /// </summary>
        public ICommand ExecuteCommand
        {
            get
            {
                return new Command(ExecuteAction());
            }
        }

        private Action ExecuteAction()
        {
            return Exec;
        }

        private void Exec()
        {
            // A tap does nothing when ClickCommand is null or IsBtnEnabled is false. Otherwise the
            // command runs with a null parameter, and its own CanExecute is not consulted.
            if (ClickCommand != null)
            {
                if (IsBtnEnabled)
                {
                    ClickCommand.Execute(null);
                }
            }
        }
    }
}
